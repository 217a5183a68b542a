/*
 * Holds a width and height as optional LayoutValue objects, serialized as nullable width and
 * height XML elements.
 */
using System;
using System.Xml.Serialization;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.Layout
{
	public class LayoutSize : ICloneable
	{
		private LayoutValue lvWidth;
		private LayoutValue lvHeight;

		public LayoutSize()
		{
		}

		/// <summary>
		/// Both dimensions get the same unit and no offset.
		/// </summary>
		public LayoutSize(double width, double height, LayoutValue.UnitType type)
		{
			lvWidth = new LayoutValue(width, type);
			lvHeight = new LayoutValue(height, type);
		}

		/// <summary>
		/// Deep copy: each non-null dimension is cloned, so the copy shares no LayoutValue object
		/// with the original.
		/// </summary>
		public LayoutSize Clone()
		{
			LayoutSize size = new LayoutSize();
			size.lvWidth = (lvWidth == null) ? null : lvWidth.Clone();
			size.lvHeight = (lvHeight == null) ? null : lvHeight.Clone();
			return size;
		}

		#region ICloneable Members

		object ICloneable.Clone()
		{
			return Clone();
		}

		#endregion

		[XmlElement(ElementName = "width", IsNullable = true)]
		public LayoutValue Width
		{
			get
			{
				return lvWidth;
			}
			set
			{
				lvWidth = value;
			}
		}

		[XmlElement(ElementName = "height", IsNullable = true)]
		public LayoutValue Height
		{
			get
			{
				return lvHeight;
			}
			set
			{
				lvHeight = value;
			}
		}
	}
}
