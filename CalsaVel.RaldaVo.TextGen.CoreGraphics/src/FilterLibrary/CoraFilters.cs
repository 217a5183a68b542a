/*
 * Defines two image filters and a star shape built from parameters. HslAdjust and Opacity attach a
 * handler to the inherited ProcessCore event in their constructors; the handler receives an
 * ImageLock and returns the lock that holds the result, and HasEffect reports whether running the
 * filter changes anything. StarShape rebuilds an SVG-style path into a new PathNode whenever one
 * of its parameters changes and assigns it to ShapeDefinition.BaseNode. That setter raises
 * BaseNodeChanged, so listeners are told about every rebuild.
 */
using System;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;
using CalsaVel.RaldaVo.TextGen.CoreGraphics.NodeLibrary;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.FilterLibrary
{
	public class HslAdjust : StandardFilter
	{
		
		public enum AdjustmentMode {
			Rotate,
			Tint,
			ScaleOffset
		}

		private float		rotation	= 0.0F;
		private float		tintHue		= 0.0F;
		private float		tintSaturation	= 0.0F;
		private Hsl			offset;
		private Hsl			scale;
		/// <summary>
		/// New instances start in Tint mode, which with the default tint saturation of zero only
		/// applies the zero-saturation step in HslAdjust_ProcessCore.
		/// </summary>
		private AdjustmentMode mode = AdjustmentMode.Tint;

		public HslAdjust()
		{
			// Without this subscription the base filter has no handler to call, and none of the
			// mode settings would reach the image.
			ProcessCore += new ProcessCallback( HslAdjust_ProcessCore );
		}

		[CorePrimitives.DisplayAttribute("_Mode",0)]
		public AdjustmentMode Mode
		{
			get
			{
				return mode;
			}
			set
			{
				mode = value;
			}
		}

		[CorePrimitives.DisplayAttribute("_Tint_hue",1)]
		public float TintHue
		{
			get
			{
				return tintHue;
			}
			set
			{
				tintHue = value;
			}
		}
		
		[CorePrimitives.DisplayAttribute("_Tint_saturation",2)]
		public float TintSaturation
		{
			get
			{
				return tintSaturation;
			}
			set
			{
				tintSaturation = value;
			}
		}

		[CorePrimitives.DisplayAttribute("_Offset",3)]
		public Hsl Offset
		{
			get
			{
				return offset;
			}
			set
			{
				offset = value;
			}
		}
		[CorePrimitives.DisplayAttribute("_Scale",4)]
		public Hsl Scale
		{
			get
			{
				return scale;
			}
			set
			{
				scale = value;
			}
		}

		[CorePrimitives.DisplayAttribute("_Rotation",5)]
		public float Rotation
		{
			get
			{
				return rotation;
			}
			set
			{
				rotation = value;
			}
		}

		public override string ToString()
		{
			return CorePrimitives.ResManager.GetDisplayString( typeof( HslAdjust ), "_HSL_Adjust" );
		}

		public override bool HasEffect
		{
			get
			{
				return true;
			}
		}

		[DllImport("CoreGraphics.Native.dll",EntryPoint="HslScaleOffset")]
		static extern bool HslScaleOffsetNative(
			IntPtr ptr,int cbScan,
			int width,int height,
			// h = h * scale + offset
			double h_scale,double s_scale,double l_scale,
			double h_offset,double s_offset,double l_offset
			);


		/// <summary>
		/// Builds a colour matrix for the current mode and applies it to the source through
		/// TransformImage, so each mode only differs in how the matrix is set up.
		/// </summary>
		private ImageLock HslAdjust_ProcessCore( ImageLock imageSrc, double pixelAspect )
		{
			ColorMatrixClass myColor = new ColorMatrixClass( );
			switch( mode )
			{
				case AdjustmentMode.Rotate:
				{
					// Rotation is stored in degrees and converted to radians here; for example, 90
					// becomes PI/2, about 1.5708.
					myColor.HueRotate( (float)( rotation * Math.PI / 180.0 ), true );
					myColor.Saturation( 1.0f );
				} break;

				case AdjustmentMode.Tint:
				{
					myColor.Saturation( 0.0f );
					// The colorize step runs only for a positive saturation, so a zero or negative
					// TintSaturation leaves just the zero-saturation result.
					if( tintSaturation > 0.0 )
					{
						myColor.Colorize( tintHue, tintSaturation * 0.299F );
					}
				} break;

				case AdjustmentMode.ScaleOffset:
				{
					myColor.HueRotate( (float) ( Math.PI / 3.0 ), false );
				} break;

				default:
					break;
			}

			return myColor.TransformImage( imageSrc, true );
		}

		private void HslAdjust_InplaceProcessCore( CoreGraphics.ImageLock imageLock )
		{
			switch( mode )
			{
				case AdjustmentMode.Tint:
				{
					HslScaleOffsetNative(
						imageLock.Scan0,imageLock.Stride,
						imageLock.Width,imageLock.Height,
						// h = h * scale + offset
						0.0,0.0,1.0,
						tintHue,tintSaturation,0.0
						);
				}
					break;
				case AdjustmentMode.ScaleOffset:
				{
					HslScaleOffsetNative(
						imageLock.Scan0,imageLock.Stride,
						imageLock.Width,imageLock.Height,
						// h = h * scale + offset
						scale.hue,scale.saturation,scale.lightness,
						offset.hue,offset.saturation,offset.lightness
						);
				}
					break;
				default:
					break;
			}
		}
	};
	
	public class Opacity : StandardFilter
	{
		/// <summary>
		/// Defaults to 1.0, for which HasEffect is false, so a new Opacity filter reports that it
		/// has no effect until Value drops below 1.
		/// </summary>
		private double opacity = 1.0;
		public Opacity()
		{
			ProcessCore += new ProcessCallback( Opacity_ProcessCore );
		}

		public Opacity( double opacity ):this()
		{
			this.Value = opacity;
		}

		[CorePrimitives.DisplayAttribute("_Opacity",0)]
		public double Value
		{
			get
			{
				return opacity;
			}
			set
			{
				opacity = value;
			}
		}

		public override string ToString()
		{
			return CorePrimitives.ResManager.GetDisplayString( typeof( Opacity ), "_Opacity" );
		}

		public override bool HasEffect
		{
			get
			{
				return opacity < 1.0;
			}
		}

		private ImageLock Opacity_ProcessCore( ImageLock imageSrc, double pixelAspect )
		{
			// The source lock is passed to Composite.Multiply and then returned itself, so the
			// output is the same lock rather than a new image.
			Composite.Multiply( imageSrc, opacity, false );
			return imageSrc;
		}
	};


	[XmlInclude(typeof(StarShape))]
	public class ShapeDefinition
	{
		public delegate void NodeChangeHandler();
		public event NodeChangeHandler BaseNodeChanged;

		private ShapeNode shapeNode;

		public ShapeDefinition()
		{
		}

		public ShapeNode BaseNode
		{
			get
			{
				return shapeNode;
			}
			set
			{
				// The event fires on every assignment, even when the same node is set again, and
				// it also fires for each StarShape rebuild, because Load ends by setting BaseNode.
				shapeNode = value;
				if( BaseNodeChanged != null )
					BaseNodeChanged();
			}
		}

		[CorePrimitives.DisplayAttribute("",0)]
		public ShapeNodeStyle Style
		{
			get
			{
				return shapeNode.Style;
			}
			set
			{
				// Style reads through to the current node, so a node must be assigned first;
				// StarShape ensures this by calling Load in its constructor.
				shapeNode.Style = value;
				if( BaseNodeChanged != null )
					BaseNodeChanged();
			}
		}

	};

	public class StarShape:ShapeDefinition
	{
		/// <summary>
		/// Points is kept as a double but is rounded to the nearest integer before each Load, for
		/// example 4.6 becomes (int)5.1 = 5.
		/// </summary>
		private double points = 5;
		private double innerRadius = 0.38;
		private double variance = 0.0;
		private int	randSeed = 0;
		private bool polygonMode = false;

		[CorePrimitives.DisplayAttribute("Points",0)]
		[CorePrimitives.NumberAttribute( 2.0, 20.0, 5.0, 1.0, 1.0, DecimalDigits = 0 )]
		public double Points
		{
			get
			{
				return points;
			}
			set
			{
				// The new value is passed straight to Load before the field is stored, because
				// Load takes the point count as an argument.
				Load( (int)( value + .5 ), innerRadius, polygonMode );
				points = value;
			}
		}

		[CorePrimitives.DisplayAttribute("Inner Radius",0)]
		[CorePrimitives.NumberAttribute( 0.1, 1.0, .38, 0.0, 1.0 )]
		public double InnerRadius
		{
			get
			{
				return innerRadius;
			}
			set
			{
				Load( (int)( points + .5 ), value, polygonMode );
				innerRadius = value;
			}
		}

		public double Variance
		{
			get
			{
				return variance;
			}
			set
			{
				// Unlike Points, the field is stored before Load, because Load reads variance and
				// randSeed from the fields rather than from its arguments.
				variance = value;
				Load( (int)( points + .5 ), innerRadius, polygonMode );
			}
		}

		public int RandSeed
		{
			get
			{
				return randSeed;
			}
			set
			{
				randSeed = value;
				Load( (int)( points + .5 ), innerRadius, polygonMode );
			}
		}

		public bool PolygonMode
		{
			get
			{
				return polygonMode;
			}
			set
			{
				Load( (int)( points + .5 ), innerRadius, value );
				polygonMode = value;
			}
		}
		
		private string PointString( System.Drawing.PointF pt, System.Drawing.PointF offset )
		{
			float x = pt.X + offset.X;
			float y = pt.Y + offset.Y;
			// The invariant culture always writes '.' as the decimal mark, so the comma between x
			// and y can't be confused with a decimal comma.
			return " " + x.ToString(System.Globalization.CultureInfo.InvariantCulture ) + "," + y.ToString(System.Globalization.CultureInfo.InvariantCulture ) + " ";
		}


		private void Load( int points, double innerRadius, bool polygonMode )
		{
			PathNode pn = new PathNode();
			// Coordinates use a unit square centred at the origin and are shifted by 0.5 on
			// output; for example, the top point (0, -0.499) is written as 0.5,0.001.
			System.Drawing.PointF top = new System.Drawing.PointF( 0.0F, -0.499F );
			System.Drawing.PointF inner = new System.Drawing.PointF( 0.0F, -0.499F * (float)innerRadius );
			System.Drawing.PointF offset = new System.Drawing.PointF( 0.5F, 0.5F );
			Matrix2D m = new Matrix2D();
			// The inner vertex sits half a step between outer points; with 5 points it is rotated
			// 36 degrees, while the outer points are 72 degrees apart.
			m.Rotate( 180.0F / (float)points );
			inner = m.TransformPoint( inner );
			string path = "M " + PointString( top, offset ) + ( polygonMode ? string.Empty : ( "L " + PointString( inner, offset ) ) );

			System.Random rand = new Random( randSeed );

			// The first outer point is already in the path, so the loop adds the other points - 1
			// outer points, for example at 72, 144, 216 and 288 degrees for 5 points.
			for( int i = 0; i < points - 1; i++ )
			{
				Matrix2D t = new Matrix2D();

				t.Rotate( ( i + 1 ) * 360.0F / (float)points );

				System.Drawing.PointF t1;
				if( variance > 0.0 )
				{
					// d lies in [-1, 1); with variance 0.2 and d = 0.5 the radius grows by 0.0499,
					// moving the point to y = -0.5489, and the top point itself never varies.
					double d = ( rand.NextDouble() - 0.5 ) * 2.0;
					double y = variance * d * top.Y;
					t1 = new System.Drawing.PointF( 0.0F, (float)( top.Y + y ) );
				}
				else
					t1 = top;
				
				System.Drawing.PointF t2 = t.TransformPoint( inner );
				t1 = t.TransformPoint( t1 );

				path += PointString( t1, offset ) + ( polygonMode ? string.Empty : PointString( t2, offset ) );
			}

			path += "z ";

			pn.SVGFormattedPath = path;

			// The earlier node's style is carried over, so a rebuild keeps the fill and stroke the
			// user chose.
			if( BaseNode != null )
				pn.Style = BaseNode.Style;
			else
				pn.Style = new ShapeNodeStyle(
							System.Drawing.Color.FromArgb( 128, 64, 64, 128 ),
							System.Drawing.Color.FromArgb( 128, 0, 0, 0 ),
							0.013888889F );

			BaseNode = pn;
		}

		public StarShape()
		{
			// A new Random is seeded from randSeed on every Load, so the same seed and settings
			// produce the same jitter each time.
			Load( (int)( points + .5 ), innerRadius, polygonMode );
		}
	};
}
