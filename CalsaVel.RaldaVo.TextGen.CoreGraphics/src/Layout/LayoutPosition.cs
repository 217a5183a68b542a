/*
 * Holds a layout position as two optional LayoutValue coordinates plus a position type, mapped to
 * XML with x and y as nullable elements and the type as an attribute.
 */
using System;
using System.Xml.Serialization;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.Layout
{
	public class LayoutPosition : ICloneable
	{
		public enum PositionType
		{
			Default,
			Relative
		}

		private LayoutValue lvX;
		private LayoutValue lvY;

		/// <summary>
		/// Left unset, this is Default, the first enum member.
		/// </summary>
		private PositionType type;

		public LayoutPosition()
		{}

		public LayoutPosition(LayoutValue x, LayoutValue y)
		{
			lvX = x;
			lvY = y;
		}

		/// <summary>
		/// Deep copy: each non-null coordinate is cloned through LayoutValue.Clone, so editing the
		/// copy's coordinates does not change this instance; null coordinates stay null.
		/// </summary>
		public LayoutPosition Clone()
		{
			LayoutPosition pos = new LayoutPosition();
			pos.lvX = (lvX == null) ? null : lvX.Clone();
			pos.lvY = (lvY == null) ? null : lvY.Clone();
			pos.type = type;
			return pos;
		}

		#region ICloneable Members

		object ICloneable.Clone()
		{
			return this.Clone();
		}

		#endregion

		[XmlElement(ElementName = "x", IsNullable = true)]
		public LayoutValue X
		{
			get
			{
				return lvX;
			}
			set
			{
				lvX = value;
			}
		}

		[XmlElement(ElementName = "y", IsNullable = true)]
		public LayoutValue Y
		{
			get
			{
				return lvY;
			}
			set
			{
				lvY = value;
			}
		}

		[XmlAttribute("type")]
		public PositionType Type
		{
			get
			{
				return type;
			}
			set
			{
				type = value;
			}
		}
	}
}
