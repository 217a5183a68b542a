using System;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics
{
    /// <summary>
    /// A colour transform rgb' = M * rgb + offset, built up from operations applied in call order.
    /// Luma weights are those of the SVG colour matrix (0.213, 0.715, 0.072).
    /// </summary>
    public class ColorMatrixClass
    {
        private double[,] m = { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
        private double[] offset = { 0, 0, 0 };

        private const double LR = 0.213, LG = 0.715, LB = 0.072;

        private void Apply(double[,] op, double[] opOffset)
        {
            var n = new double[3, 3];
            var o = new double[3];
            for (int r = 0; r < 3; r++)
            {
                for (int c = 0; c < 3; c++)
                    for (int k = 0; k < 3; k++)
                        n[r, c] += op[r, k] * m[k, c];
                for (int k = 0; k < 3; k++)
                    o[r] += op[r, k] * offset[k];
                o[r] += opOffset[r];
            }
            m = n;
            offset = o;
        }

        /// <summary>
        /// Turns hues by angle (radians): keeping luma, or as a plain turn about the grey axis.
        /// </summary>
        public void HueRotate(float angle, bool preserveLuminance)
        {
            double c = Math.Cos(angle), s = Math.Sin(angle);
            if (preserveLuminance)
            {
                Apply(new double[,] {
                    { LR + c * (1 - LR) - s * LR, LG - c * LG - s * LG, LB - c * LB + s * (1 - LB) },
                    { LR - c * LR + s * 0.143, LG + c * (1 - LG) + s * 0.140, LB - c * LB - s * 0.283 },
                    { LR - c * LR - s * (1 - LR), LG - c * LG + s * LG, LB + c * (1 - LB) + s * LB } }, new double[3]);
            }
            else
            {
                double t = (1 - c) / 3, q = s / Math.Sqrt(3);
                Apply(new double[,] {
                    { c + t, t - q, t + q },
                    { t + q, c + t, t - q },
                    { t - q, t + q, c + t } }, new double[3]);
            }
        }

        /// <summary>0 gives grey, 1 leaves the colour.</summary>
        public void Saturation(float saturation)
        {
            double s = saturation;
            Apply(new double[,] {
                { LR + (1 - LR) * s, LG - LG * s, LB - LB * s },
                { LR - LR * s, LG + (1 - LG) * s, LB - LB * s },
                { LR - LR * s, LG - LG * s, LB + (1 - LB) * s } }, new double[3]);
        }

        /// <summary>
        /// Pushes colours toward the fully saturated hue (0..1 round the wheel) by amount, keeping luma.
        /// </summary>
        public void Colorize(float hue, float amount)
        {
            double h = (hue - Math.Floor(hue)) * 6;
            double x = 1 - Math.Abs(h % 2 - 1);
            double[] rgb = h < 1 ? new[] { 1, x, 0 } : h < 2 ? new[] { x, 1, 0 } : h < 3 ? new[] { 0, 1, x }
                : h < 4 ? new[] { 0, x, 1 } : h < 5 ? new[] { x, 0, 1 } : new[] { 1, 0, x };
            double luma = LR * rgb[0] + LG * rgb[1] + LB * rgb[2];
            var identity = new double[,] { { 1, 0, 0 }, { 0, 1, 0 }, { 0, 0, 1 } };
            Apply(identity, new[] { amount * (rgb[0] - luma), amount * (rgb[1] - luma), amount * (rgb[2] - luma) });
        }

        public XmlColorFloat TransformColor(XmlColorFloat color)
        {
            double[] rgb = { color.Red, color.Green, color.Blue };
            var result = new double[3];
            for (int r = 0; r < 3; r++)
                result[r] = m[r, 0] * rgb[0] + m[r, 1] * rgb[1] + m[r, 2] * rgb[2] + offset[r];
            return XmlColorFloat.FromArgb(color.Alpha, (float)result[0], (float)result[1], (float)result[2]);
        }

        /// <summary>
        /// Applies the transform to a premultiplied image, in place or on a copy; results are held to 0..alpha.
        /// </summary>
        public ImageLock TransformImage(ImageLock image, bool inPlace)
        {
            ImageLock target = inPlace ? image : ImageManager.Instance.Clone(image);
            float[] px = ImageManager.ReadPixels(target);
            for (int i = 0; i < px.Length; i += 4)
            {
                double a = px[i + 3];
                double[] rgb = { px[i + 2], px[i + 1], px[i] };
                for (int r = 0; r < 3; r++)
                {
                    double v = m[r, 0] * rgb[0] + m[r, 1] * rgb[1] + m[r, 2] * rgb[2] + offset[r] * a;
                    px[i + 2 - r] = (float)Math.Max(0, Math.Min(a, v));
                }
            }
            ImageManager.WritePixels(target, px);
            return target;
        }
    }
}
