/*
 * Lifts darker tones by deriving a tinted grey mask from the image's luminance and adding it onto
 * a copy of the image. FillLight_ProcessCore, hooked in the constructor, first desaturates the
 * source. It then maps grey levels through a bump curve coloured by Hue and Tint, blurs the result
 * by Softness, and either returns that mask or adds it to the copy, weighted by Strength.
 */
using CalsaVel.RaldaVo.TextGen.CorePrimitives;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.FilterLibrary
{
	public class FillLight : StandardFilter
	{
		[DllImport("CoreGraphics.Native.dll", EntryPoint = "ChannelMap")]
		private static extern bool ChannelMapNative(System.IntPtr ptr, int cbScan, int channel, int width, int height, ARGBPACKED[] lut);
		
		private double strength = 0.5;
		[Display("_Strength", 0)]
		[Number(0, 1, 0.5, 0, 100)]
		public double Strength
		{
			get { return strength; }
			set { strength = value; }
		}

		/// <summary>
		/// Multiplies Strength in the composite, so Strength 1 adds the mask at 0.5 and the default
		/// 0.5 adds it at 0.25.
		/// </summary>
		private double maxstrength = 0.5;
		private double bias;
		[Display("_Bias", 1)]
		[Number(-1, 1, 0, 0, 100, NumberAttribute.NumericCategory.Position)]
		public double Bias
		{
			get { return bias; }
			set { bias = value; }
		}

		private double softness;
		[Display("_Softness", 2)]
		[Number(0, 0.2, 0, 0, 500)]
		public double Softness
		{
			get { return softness; }
			set { softness = value; }
		}

		/// <summary>
		/// Bias moves the curve peak away from midpoint by up to biasRange. Bias -1, 0 and 1 put
		/// the peak at 0.17, 0.25 and 0.33.
		/// </summary>
		private double biasRange = 0.08;
		private double midpoint = 0.25;

    private double hue;
		[Display("_Hue", 0)]
		[Number(0, 1, 0, 0, 360, NumberAttribute.NumericCategory.Angle)]
		public double Hue
		{
			get { return hue; }
			set { hue = value; }
		}

		private double correction;
		/// <summary>
		/// Correction is scaled by this before Colorize, so Tint 1 passes 0.1.
		/// </summary>
		private double correctionRange = 0.1;
		[Display("_Tint", 2)]
		[Number(0, 1, 0, 0, 100)]
		public double Correction
		{
			get { return correction; }
			set { correction = value; }
		}

    private bool maskonly;
    [Display("Mask only(Dbg)", 2, Tags="Debug")]
    public bool MaskOnly
    {
      get { return maskonly; }
      set { maskonly = value; }
    }

    public FillLight()
		{
			ProcessCore +=new ProcessCallback(FillLight_ProcessCore);
		  FloatProcessingCapable = true;
		}

    public override string ToString()
    {
      return ResManager.GetDisplayString(typeof(FillLight), "_Fill_Light");
    }

    private ImageLock FillLight_ProcessCore(ImageLock imageSrc, double pixelAspect)
		{
		  ImageLock img = imageSrc;

			// With zero or negative strength, the source image is returned unchanged.
			if (strength > 0)
			{
        var imgBase = ImageManager.Instance.Clone(imageSrc);

        // The mask is built from 32-bit pixels. Float input is converted here, and the mask is
        // converted back further down.
        if (imageSrc.PixelFormat == PixelFormat.PArgbFloat)
          imageSrc = ImageManager.Instance.Convert(imageSrc, PixelFormat.PArgb32bpp);

				// mask
				var desat = new Desaturate();
				var mask = desat.Process(imageSrc, pixelAspect);
				
				ParamLibrary.Curve maskLI = new ParamLibrary.Curve();
				maskLI.AddValue(0, new ParamLibrary.BezierValue(0, 0, 0));
				// Grey levels of 0 and of 0.85 and above map to black. The curve rises to 0.3 at
				// the biased midpoint.
				maskLI.AddValue(midpoint + (bias * biasRange), new ParamLibrary.BezierValue(0.3, 0, 0));
				maskLI.AddValue(0.85, new ParamLibrary.BezierValue(0, 0, 0));

        ColorMatrixClass cmc = new ColorMatrixClass();
        cmc.Colorize((float)hue, (float)(correctionRange * correction));        

				ParamLibrary.Gradient gradient = new ParamLibrary.Gradient();

				// Samples the curve at 128 even steps (xf = i/127, from 0 to 1) and colours each
				// sample. The gradient is then expanded into a 256-entry lookup table.
				for (int i = 0; i < 128; i++)
				{
          double xf = i / 127.0;
					double h = maskLI.Evaluate(xf);
          XmlColorFloat c = XmlColorFloat.FromArgb(1, (float)h, (float)(h), (float)(h));
          c = cmc.TransformColor(c);
          gradient.AddGradientPoint(xf, c);
				}

				ARGBPACKED[] lut = gradient.GetLUT(256);

        ChannelMapNative(mask.Scan0, mask.Stride, 0, mask.Width, mask.Height, lut);

				// blur
				GaussianBlur gb = new GaussianBlur(softness, softness, ColorChannel.All);
				mask = gb.Process(mask, pixelAspect);

        // Matches the mask to a float base image so the two can be composited.
        if (imgBase.PixelFormat == PixelFormat.PArgbFloat)
        {
          var maskFloat = ImageManager.Instance.Convert(mask, PixelFormat.PArgbFloat);
          mask.Dispose();
          mask = maskFloat;
        }

        // Debug output: the blurred mask is returned and the copy is released.
        if (MaskOnly)
        {
          img = mask;
          imgBase.Dispose();
        }
        else
        {
          // The mask is added into imgBase, which becomes the result.
          Composite.CompositeOp(imgBase, mask, Composite.CompositeMode.Add, strength * maxstrength);
          mask.Dispose();
          img = imgBase;
        }
      }

			return img;
		}
	}
}
