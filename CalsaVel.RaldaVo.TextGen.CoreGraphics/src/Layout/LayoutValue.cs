/*
 * Represents one layout measurement as a number in pixels, ems or percent, plus an offset with its
 * own unit. XML serialization goes only through the two string properties, which format and parse
 * text such as "12px", "1.5em" or "50%"; the typed properties are ignored by the serializer.
 * GetValue converts both the main number and the offset into a requested unit, given the size of
 * one em in pixels and the reference dimension, and adds the results.
 */
using System;
using System.Xml.Serialization;
using System.Globalization;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.Layout
{
	public class LayoutValue : ICloneable
	{
		public enum UnitType
		{
			Pixel,
			Em,
			Percent

		}

		/// <summary>
		/// Percent values are stored as fractions, so 50% is kept as 0.5.
		/// </summary>
		private double val;
		private UnitType type;

		/// <summary>
		/// Left unset, the offset is 0 in Pixel units, so it adds nothing in GetValue.
		/// </summary>
		private double offset;
		private UnitType offsetType;

		public LayoutValue()
		{
		}

		public LayoutValue(double val, UnitType type)
		{
			this.val = val;
			this.type = type;
		}

		public LayoutValue(double val, UnitType type, double offset, UnitType offsetType)
		{
			this.val = val;
			this.type = type;
			this.offset = offset;
			OffsetType = offsetType;
		}

		public LayoutValue Clone()
		{
			return new LayoutValue(val, type, offset, offsetType);
		}

		#region ICloneable Members

		object ICloneable.Clone()
		{
			return Clone();
		}

		#endregion

		/// <summary>
		/// Percent is printed times 100, so a stored 0.5 becomes "50%"; the invariant culture keeps
		/// the decimal point independent of the machine locale, and an unknown unit falls back to
		/// px.
		/// </summary>
		private static string toString(double val, UnitType type)
		{
			switch (type)
			{
				case UnitType.Em:
					return val.ToString(CultureInfo.InvariantCulture) + "em";
				case UnitType.Percent:
					return (val * 100.0).ToString(CultureInfo.InvariantCulture) + "%";
				case UnitType.Pixel:
				default:
					return val.ToString(CultureInfo.InvariantCulture) + "px";
			}
		}

		/// <summary>
		/// Input is lowercased and trimmed, so " 12PX " parses as 12 pixels, and text without a
		/// known suffix is read as pixels; "50%" gives 0.5. A non-numeric remainder makes
		/// double.Parse throw, and the exception reaches the caller.
		/// </summary>
		private static double fromString(string str, out UnitType unit)
		{
			string s = str.ToLower().Trim();
			double factor = 1.0;
			unit = UnitType.Pixel;
			if (s.EndsWith("%"))
			{
				unit = UnitType.Percent;
				factor = 0.01; //das ist das selbe wie 1/100; hier ist der factor
				s = s.Substring(0, s.IndexOf("%"));
			}
			else if (s.EndsWith("em"))
			{
				unit = UnitType.Em;
				s = s.Substring(0, s.IndexOf("em"));
			}
			else if (s.EndsWith("px"))
			{
				unit = UnitType.Pixel;
				s = s.Substring(0, s.IndexOf("px"));
			}

			double v = 0.0;

			try
			{
				v = double.Parse(s, CultureInfo.InvariantCulture) * factor;
			}
			catch (Exception e)
			{
				throw e;
			}

			return v;
		}

		/// <summary>
		/// Setting this from XML replaces both the offset number and its unit.
		/// </summary>
		[XmlAttribute("offset")]
		public string _offset
		{
			get
			{
				return toString(offset, offsetType);
			}
			set
			{
				offset = fromString(value, out offsetType);
			}
		}

		[XmlText]
		public string _valuestring
		{
			get
			{
				return toString(val, type);
			}
			set
			{
				val = fromString(value, out type);
			}
		}

		[XmlIgnore]
		public UnitType Type
		{
			get
			{ return type;}
			set
			{ type = value;}
		}

		[XmlIgnore]
		public double Value
		{
			get
			{ return val;}
			set
			{ val = value;}
		}

		[XmlIgnore]
		public UnitType OffsetType
		{
			get
			{
				return offsetType;
			}
			set
			{
				offsetType = value;
			}
		}

		[XmlIgnore]
		public double Offset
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

		/// <summary>
		/// Converts val from type to targetType, where dimension is the length that percent refers
		/// to and unitEmInPixels is the size of one em. With an em of 16 and a dimension of 200:
		/// 0.5 percent to pixels is 100, 2em to pixels is 32, 50px to percent is 0.25, 2em to
		/// percent is 0.16, 32px to em is 2, and 0.5 percent to em is 6.25.
		/// </summary>
		private static double getValue(double val, UnitType type, UnitType targetType, double unitEmInPixels, double dimension)
		{
			double v = 0.0;
			switch (targetType)
			{
				case UnitType.Pixel:
					switch (type)
					{
						case UnitType.Pixel:
							v = val;
							break;
						case UnitType.Percent:
							// An infinite dimension is returned as it is, whatever val is.
							if (double.IsInfinity(dimension))
							{
								v = dimension;
							}
							else
							{
								v = val * dimension;
							}
							break;
						case UnitType.Em:
							v = val * unitEmInPixels;
							break;
					}
					break;
				case UnitType.Percent:
					switch (type)
					{
						case UnitType.Pixel:
							// Check if dimension is zero, which will crasch the calculation
							if (Math.Abs(dimension) <= double.Epsilon)
							{
								throw new DivideByZeroException("layout value:pixel");
							}
							if (double.IsInfinity(dimension))
							{
								v = 0.0; //val / infinite = 0 (zero)
							}
							else
							{
								v = val / dimension;
							}
							break;
						case UnitType.Percent:
							// Percent to percent skips the dimension checks, so a zero dimension
							// does not throw here.
							v = val;
							break;
						case UnitType.Em:
							// Check if dimension is zero, which will crasch the calculation
							if (Math.Abs(dimension) <= double.Epsilon)
							{
								throw new DivideByZeroException("layout value:em");
							}

							if (double.IsInfinity(dimension))
							{
								v = 0.0; //val / infinite = 0 (zero)
							}
							else
							{
								v = val * unitEmInPixels / dimension;
							}

							break;
					}
					break;
				case UnitType.Em:
					switch (type)
					{
						case UnitType.Pixel:
							// Check if unitEmInPixels is zero, which will crasch the calculation
							if (Math.Abs(unitEmInPixels) <= double.Epsilon)
							{
								throw new DivideByZeroException("layout value:em in pix");
							}
							v = val / unitEmInPixels;
							break;
						case UnitType.Percent:
							// Check if unitEmInPixels is zero, which will crasch the calculation
							if (Math.Abs(unitEmInPixels) <= double.Epsilon)
							{
								throw new DivideByZeroException("layout value:em in pix");
							}
							// Only the em size is guarded in this case; a zero dimension simply
							// yields 0.
							v = val * dimension / unitEmInPixels;
							break;
						case UnitType.Em:
							v = val;
							break;
					}
					break;
			}

			return v;
		}

		/// <summary>
		/// The main value and the offset are converted separately and then added: "50%" with offset
		/// "10px", a dimension of 200 and a pixel target gives 100 + 10 = 110. If either conversion
		/// throws, the whole call throws.
		/// </summary>
		public double GetValue(UnitType targetType, double unitEmInPixels, double dimension)
		{
			return getValue(this.val, this.type, targetType, unitEmInPixels, dimension) + getValue(this.offset, this.offsetType, targetType, unitEmInPixels, dimension);
		}
	}
}
