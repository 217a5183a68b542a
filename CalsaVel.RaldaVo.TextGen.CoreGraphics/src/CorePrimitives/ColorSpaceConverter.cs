/*
 * Converts a colour between any two supported spaces in two steps: the input goes into CIE XYZ,
 * then out to the target space. Gamma-encoded sRGB passes through linear sRGB, and Lch passes
 * through Lab. Lab uses the white point Xn, Yn, Zn. The same call path applies even when both
 * spaces are equal, so such a conversion can still pick up rounding error.
 */
using System;

namespace CalsaVel.RaldaVo.TextGen.CorePrimitives
{
    /// <summary>
    /// Converts three-channel colours between spaces through CIE XYZ (D65).
    /// sRGBPrime is gamma-encoded sRGB 0..1, sRGB is linear 0..1, Lab/Lch use L 0..100 and h in degrees.
    /// </summary>
    public class ColorSpaceConverter
    {
        public enum ColorSpace
        {
            sRGBPrime,
            sRGB,
            XYZ,
            Lab,
            Lch
        }

        /// <summary>
        /// These values are the rows of the sRGB-to-XYZ matrix summed: white (1, 1, 1) maps to
        /// (0.95047, 1.0000001, 1.08883). Lab therefore gives white L 100 with a and b 0.
        /// </summary>
        private const double Xn = 0.95047, Yn = 1.0, Zn = 1.08883;
        private readonly ColorSpace from;
        private readonly ColorSpace to;

        public ColorSpaceConverter(ColorSpace from, ColorSpace to)
        {
            this.from = from;
            this.to = to;
        }

        /// <summary>
        /// Works in double precision and narrows to float only at the end. XYZ input or output
        /// takes the default branch unchanged.
        /// </summary>
        public void Convert(float a0, float a1, float a2, out float b0, out float b1, out float b2)
        {
            double x, y, z;
            ToXYZ(from, a0, a1, a2, out x, out y, out z);
            double c0, c1, c2;
            FromXYZ(to, x, y, z, out c0, out c1, out c2);
            b0 = (float)c0;
            b1 = (float)c1;
            b2 = (float)c2;
        }

        private static double ToLinear(double v)
        {
            // Below 0.04045 the curve is linear. Otherwise the power curve is used, so 0.5 becomes
            // about 0.214.
            return v <= 0.04045 ? v / 12.92 : Math.Pow((v + 0.055) / 1.055, 2.4);
        }

        private static double ToPrime(double v)
        {
            // The threshold 0.0031308 is 0.04045 / 12.92, so both branches meet. Negative values
            // take the linear branch and stay negative.
            return v <= 0.0031308 ? v * 12.92 : 1.055 * Math.Pow(v, 1 / 2.4) - 0.055;
        }

        private static double LabF(double t)
        {
            // 216/24389 is about 0.008856 and 24389/27 about 903.3. Below the threshold the cube
            // root is replaced by a straight line that meets it.
            return t > 216.0 / 24389.0 ? Math.Pow(t, 1.0 / 3.0) : (24389.0 / 27.0 * t + 16.0) / 116.0;
        }

        private static double LabFInv(double f)
        {
            double t = f * f * f;
            // Cubing first and comparing with the same threshold picks the branch LabF used.
            return t > 216.0 / 24389.0 ? t : (116.0 * f - 16.0) * 27.0 / 24389.0;
        }

        private static void ToXYZ(ColorSpace space, double a, double b, double c, out double x, out double y, out double z)
        {
            switch (space)
            {
                case ColorSpace.sRGBPrime:
                    ToXYZ(ColorSpace.sRGB, ToLinear(a), ToLinear(b), ToLinear(c), out x, out y, out z);
                    return;
                case ColorSpace.sRGB:
                    x = 0.4124564 * a + 0.3575761 * b + 0.1804375 * c;
                    y = 0.2126729 * a + 0.7151522 * b + 0.0721750 * c;
                    z = 0.0193339 * a + 0.1191920 * b + 0.9503041 * c;
                    return;
                case ColorSpace.Lab:
                    // For example, L 100 with a = b = 0 gives fy 1 and so returns the white point
                    // itself.
                    double fy = (a + 16.0) / 116.0;
                    x = Xn * LabFInv(fy + b / 500.0);
                    y = Yn * LabFInv(fy);
                    z = Zn * LabFInv(fy - c / 200.0);
                    return;
                case ColorSpace.Lch:
                    // Hue is in degrees. For example, C 50 at h 90 becomes a ≈ 0 and b = 50.
                    double h = c * Math.PI / 180.0;
                    ToXYZ(ColorSpace.Lab, a, b * Math.Cos(h), b * Math.Sin(h), out x, out y, out z);
                    return;
                default:
                    x = a; y = b; z = c;
                    return;
            }
        }

        private static void FromXYZ(ColorSpace space, double x, double y, double z, out double a, out double b, out double c)
        {
            switch (space)
            {
                case ColorSpace.sRGBPrime:
                    FromXYZ(ColorSpace.sRGB, x, y, z, out a, out b, out c);
                    a = ToPrime(a); b = ToPrime(b); c = ToPrime(c);
                    return;
                case ColorSpace.sRGB:
                    // These are the inverse of the matrix in ToXYZ. Colours outside the sRGB gamut
                    // come out below 0 or above 1, and nothing clamps them.
                    a = 3.2404542 * x - 1.5371385 * y - 0.4985314 * z;
                    b = -0.9692660 * x + 1.8760108 * y + 0.0415560 * z;
                    c = 0.0556434 * x - 0.2040259 * y + 1.0572252 * z;
                    return;
                case ColorSpace.Lab:
                    double fx = LabF(x / Xn), fy = LabF(y / Yn), fz = LabF(z / Zn);
                    a = 116.0 * fy - 16.0;
                    b = 500.0 * (fx - fy);
                    c = 200.0 * (fy - fz);
                    return;
                case ColorSpace.Lch:
                    double l, la, lb;
                    FromXYZ(ColorSpace.Lab, x, y, z, out l, out la, out lb);
                    a = l;
                    b = Math.Sqrt(la * la + lb * lb);
                    // Atan2 returns -180..180 degrees, and adding 360 moves the result into
                    // 0..360. Greys have la = lb = 0, so their hue is 0.
                    c = Math.Atan2(lb, la) * 180.0 / Math.PI;
                    if (c < 0) c += 360.0;
                    return;
                default:
                    a = x; b = y; c = z;
                    return;
            }
        }
    }
}
