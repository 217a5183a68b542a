/*
 * Holds four float margin widths, adds two margins side by side, and grows a rectangle outward by
 * the margin.
 */
namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.Layout
{
    public class CookedMargin
    {
        public float Top;
        public float Right;
        public float Bottom;
        public float Left;

        public CookedMargin(float top, float right, float bottom, float left)
        {
            Top = top;
            Right = right;
            Bottom = bottom;
            Left = left;
        }

        public CookedMargin()
        {
        }

        public static CookedMargin operator +(CookedMargin op1, CookedMargin op2)
        {
            return new CookedMargin(op1.Top + op2.Top, op1.Right + op2.Right,
                                    op1.Bottom + op2.Bottom, op1.Left + op2.Left);
        }

        public bool Defined
        {
            // Any nonzero side makes the margin defined, so a margin from the parameterless
            // constructor, with all four sides zero, is undefined.
            get { return (Top != 0) || (Right != 0) || (Bottom != 0) || (Left != 0); }
        }

        public System.Drawing.RectangleF ApplyToRectangle(System.Drawing.RectangleF rect)
        {
            // With Top 1, Right 2, Bottom 3, Left 4 on rectangle (10, 10, 100, 50), the result is
            // (6, 9, 106, 54). Negative sides shrink the rectangle instead.
            return new System.Drawing.RectangleF(rect.Left - Left, rect.Top - Top, rect.Width + Left + Right, rect.Height + Top + Bottom);
        }
    }

}
