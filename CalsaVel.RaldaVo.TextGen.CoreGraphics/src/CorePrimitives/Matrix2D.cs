using System;
using System.Drawing;

namespace CalsaVel.RaldaVo.TextGen.CorePrimitives
{
    /// <summary>
    /// A 2D affine transform in GDI+ element order. Translate, Scale and Rotate prepend, so the
    /// last call acts first on a point.
    /// </summary>
    public class Matrix2D
    {
        private float m11 = 1, m12, m21, m22 = 1, dx, dy;

        public void Translate(float x, float y)
        {
            Prepend(1, 0, 0, 1, x, y);
        }

        public void Scale(float x, float y)
        {
            Prepend(x, 0, 0, y, 0, 0);
        }

        /// <summary>Turns by degrees (clockwise on a y-down screen).</summary>
        public void Rotate(float degrees)
        {
            double r = degrees * Math.PI / 180.0;
            float c = (float)Math.Cos(r), s = (float)Math.Sin(r);
            Prepend(c, s, -s, c, 0, 0);
        }

        public PointF TransformPoint(PointF p)
        {
            return new PointF(m11 * p.X + m21 * p.Y + dx, m12 * p.X + m22 * p.Y + dy);
        }

        public System.Drawing.Drawing2D.Matrix ToMatrix()
        {
            return new System.Drawing.Drawing2D.Matrix(m11, m12, m21, m22, dx, dy);
        }

        private void Prepend(float a11, float a12, float a21, float a22, float ax, float ay)
        {
            float n11 = a11 * m11 + a12 * m21, n12 = a11 * m12 + a12 * m22;
            float n21 = a21 * m11 + a22 * m21, n22 = a21 * m12 + a22 * m22;
            float ndx = ax * m11 + ay * m21 + dx, ndy = ax * m12 + ay * m22 + dy;
            m11 = n11; m12 = n12; m21 = n21; m22 = n22; dx = ndx; dy = ndy;
        }
    }

    /// <summary>Hue, saturation and lightness amounts of the HSL adjust filter.</summary>
    public struct Hsl
    {
        public double hue;
        public double saturation;
        public double lightness;
    }
}
