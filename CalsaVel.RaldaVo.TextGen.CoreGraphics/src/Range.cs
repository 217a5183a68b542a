using System;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics
{
    /// <summary>
    /// Represents the range with two float number.
    /// </summary>
    public class Range : ICloneable
    {
        private double start = 0;

        private double length = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="Range"/> class.
        /// </summary>
        public Range()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="Range"/> class.
        /// </summary>
        /// <param name="start"></param>
        /// <param name="length"></param>
        public Range(double start, double length)
        {
            this.start = start;
            this.length = length;
        }

        /// <summary>
        /// Gets or sets the start.
        /// </summary>
        /// <value>The start.</value>
        [XmlAttribute("start")]
        [Display("_Start", 0)]
        public double Start
        {
            get
            {
                return this.start;
            }
            set
            {
                this.start = value;
            }
        }

        /// <summary>
        /// Gets or sets the length.
        /// </summary>
        /// <value>The length.</value>
        [XmlAttribute("length")]
        [Display("_Length", 1)]
        public double Length
        {
            get
            {
                return this.length;
            }
            set
            {
                this.length = value;
            }
        }

        /// <summary>
        /// Gets or sets the left.
        /// </summary>
        /// <value>The left.</value>
        [XmlIgnore]
        [Display("_Left", 2)]
        public double Left
        {
            get
            {
                return Math.Min(this.start, this.start + this.length);
            }
            set
            {
                // Setting Left keeps the current Right and reorders the pair, so a value past
                // Right swaps the ends and the result always has a non-negative length. Example:
                // start 10, length -4 (Left 6, Right 10); setting Left to 12 gives start 10,
                // length 2.
                double left = value;
                double right = this.Right;
                this.start = Math.Min(left, right);
                this.length = Math.Max(right, left) - this.start;
            }
        }

        /// <summary>
        /// Gets or sets the right.
        /// </summary>
        /// <value>The right.</value>
        [XmlIgnore]
        [Display("_Right", 3)]
        public double Right
        {
            get
            {
                return Math.Max(this.start, this.start + this.length);
            }
            set
            {
                // Mirrors the Left setter: the current Left is kept and the two ends are sorted,
                // so a negative length is normalized to positive on every write.
                double right = value;
                double left = this.Left;
                this.start = Math.Min(left, right);
                this.length = Math.Max(left, right) - this.start;
            }
        }

        /// <summary>
        /// Gets or sets the end.
        /// </summary>
        /// <value>The end.</value>
        [XmlIgnore]
        public double End
        {
            get { return this.start + this.length; }
            // Unlike Left and Right, End keeps Start fixed and may leave Length negative, so the
            // direction of the range is preserved.
            set { this.length = value - this.start; }
        }

        /// <summary>
        /// Get the positive range of this instance.
        /// </summary>
        /// <returns></returns>
        public Range GetBoundAndPositiveRange(double min, double max)
        {
            Range pr = this.GetPositiveRange();

            // Both ends are clamped on their own, so a range wholly outside min..max collapses to
            // zero length at the nearer bound. Example: 12..15 with bounds 0..10 gives start 10,
            // length 0.
            double left = Macro.bound(pr.Start, min, max);
            double right = Macro.bound(pr.Start + pr.Length, min, max);
            pr.start = left;
            pr.length = right - left;

            return pr;
        }

        /// <summary>
        /// Get the positive range of this instance.
        /// </summary>
        /// <returns></returns>
        public Range GetBoundAndPositiveRange(double min, double max, double lengthMax)
        {
            Range pr = this.GetPositiveRange();
            // Length is capped before clamping the start, so the result keeps its length where it
            // can instead of being cut at max. Example: range 8..14, min 0, max 10, lengthMax 5
            // gives length 5, right 13 > 10, so the result is 5..10.
            double resultLength = Math.Min(pr.length, lengthMax);

            double left = Macro.bound(pr.Start, min, max);
            double right = left + resultLength;
            if (right > max)
            {
                // Shifting left back by the length can move it below min when the length is larger
                // than max - min; no second clamp against min is done.
                left = max - resultLength;
                right = max;
            }

            pr.start = left;
            pr.length = right - left;

            return pr;
        }

        /// <summary>
        /// Get the positive range of this instance.
        /// </summary>
        /// <returns></returns>
        public Range GetPositiveRange()
        {
            double start, right;
            // A negative length means Start is the right end, so the ends are swapped to return a
            // copy with length >= 0; this instance is not changed.
            if (this.length < 0.0)
            {
                start = this.start + this.length;
                right = this.start;
            }
            else
            {
                start = this.start;
                right = this.start + this.length;
            }

            return new Range(start, right - start);
        }

        /// <summary>
        /// Check whether the range is empty.
        /// </summary>
        /// <value></value>
        /// <returns>True if this instance is empty; otherwise, false.</returns>
        public bool IsEmpty
        {
            // double.Epsilon is the smallest positive double, so this is true almost only for
            // exactly zero length; the Epsilon constant below is not used here.
            get { return Math.Abs(this.length) <= double.Epsilon; }
        }

        /// <summary>
        /// Union the two ranges.
        /// </summary>
        /// <param name="range0">First range.</param>
        /// <param name="range1">Second range.</param>
        /// <returns>Union range.</returns>
        public static Range Union(Range range0, Range range1)
        {
            // An empty operand returns a copy of the other unchanged, so a negative length is kept
            // in that case, while the general path below always gives a positive result.
            if (range0.IsEmpty)
            {
                return new Range(range1.start, range1.length);
            }
            else if (range1.IsEmpty)
            {
                return new Range(range0.start, range0.length);
            }

            range0 = range0.GetPositiveRange();
            range1 = range1.GetPositiveRange();
            double start = Math.Min(range0.start, range1.start);
            double end = Math.Max(range0.End, range1.End);

            return new Range(start, end - start);
        }

        /// <summary>
        /// Intersect the two ranges.
        /// </summary>
        /// <param name="range0">First range.</param>
        /// <param name="range1">Second range.</param>
        /// <returns>Intersect range, or a zero-length range if range0 and range1 don't intersect.</returns>
        public static Range Intersect(Range range0, Range range1)
        {
            // Range0 is clamped to range1, so disjoint ranges give a zero-length range at the
            // bound of range1 nearest to range0, not a null.
            Range pr1 = range1.GetPositiveRange();
            return range0.GetBoundAndPositiveRange(pr1.start, pr1.start + pr1.length);
        }

        /// <summary>
        /// Determines whether the specified System.Object is equal to the current System.Object.
        /// </summary>
        /// <param name="range">The range to compare.</param>
        /// <param name="epsilon">Epsilon.</param>
        /// <returns>
        /// true if the specified System.Object is equal to the current System.Object; otherwise, false.
        /// </returns>
        public bool Equals(Range range, double epsilon)
        {
            // Start and Length are compared as stored, so the same span written with opposite sign
            // (10,-4 versus 6,4) is not equal.
            return Macro.IsWithinEpsilon(this.start, range.start, epsilon) &&
                Macro.IsWithinEpsilon(this.length, range.length, epsilon);
        }

        /// <summary>
        /// Create a copy of this instance.
        /// </summary>
        /// <returns></returns>
        public Range Clone()
        {
            return new Range(this.start, this.length);
        }

        /// <summary>
        /// Create a copy of this instance.
        /// </summary>
        /// <returns></returns>
        object ICloneable.Clone()
        {
            // Explicit interface method so callers of the typed Clone get a Range without a cast.
            return this.Clone();
        }

        public const double Epsilon = 1E-09;
    }
}
