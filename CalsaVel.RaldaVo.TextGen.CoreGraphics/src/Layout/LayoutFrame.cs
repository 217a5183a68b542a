/*
 * Holds the four sides of a frame as LayoutValue objects, each of which may be null. Each side is
 * serialized as a nullable XML element named top, right, bottom or left. One constructor builds
 * every side from a number with one shared unit type. Another constructor stores the given values
 * as they are. Clone gives a copy whose sides can change without affecting the source.
 */
using System;
using System.Drawing.Design;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;
using System.Xml.Serialization;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.Layout
{
    public class LayoutFrame : ICloneable
    {
        #region Constructors

        /// <summary>
        /// Leaves all four sides null. XmlSerializer also needs this parameterless constructor to
        /// create the object.
        /// </summary>
        public LayoutFrame()
        {
        }

        public LayoutFrame(double top, double right, double bottom, double left, LayoutValue.UnitType type)
        {
            this.top = new LayoutValue(top, type);
            this.right = new LayoutValue(right, type);
            this.bottom = new LayoutValue(bottom, type);
            this.left = new LayoutValue(left, type);
        }

        /// <summary>
        /// Keeps the passed references without copying them, so later changes to those LayoutValue
        /// objects show through this frame. Use Clone when the frame must be independent.
        /// </summary>
        public LayoutFrame(LayoutValue top, LayoutValue right, LayoutValue bottom, LayoutValue left)
        {
            this.top = top;
            this.right = right;
            this.bottom = bottom;
            this.left = left;
        }

        #endregion

        #region ICloneable Members

        public LayoutFrame Clone()
        {
            LayoutFrame res = new LayoutFrame();
            // A null side stays null in the copy. A non-null side is copied with its own Clone.
            res.top = top == null ? null : top.Clone();
            res.right = right == null ? null : right.Clone();
            res.bottom = bottom == null ? null : bottom.Clone();
            res.left = left == null ? null : left.Clone();
            return res;
        }

        /// <summary>
        /// Lets code that only knows ICloneable get the same copy as the typed Clone.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        #endregion

        #region Public properties
        /// <summary>
        /// Because IsNullable is true, a null side is written as an element marked xsi:nil instead
        /// of being left out.
        /// </summary>
        [XmlElement(ElementName = "top", IsNullable = true)]
        public LayoutValue Top
        {
            get { return top; }
            set { top = value; }
        }
        [XmlElement(ElementName = "right", IsNullable = true)]
        public LayoutValue Right
        {
            get { return right; }
            set { right = value; }
        }
        [XmlElement(ElementName = "bottom", IsNullable = true)]
        public LayoutValue Bottom
        {
            get { return bottom; }
            set { bottom = value; }
        }
        [XmlElement(ElementName = "left", IsNullable = true)]
        public LayoutValue Left
        {
            get { return left; }
            set { left = value; }
        }
        #endregion

        #region Private data
        private LayoutValue top;
        private LayoutValue right;
        private LayoutValue bottom;
        private LayoutValue left;
        #endregion

    }

}
