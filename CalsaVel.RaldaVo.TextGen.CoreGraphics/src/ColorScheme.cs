/*
 * Builds a palette from one primary color by working in Lch space. The primary's sRGB components
 * are converted to Lch once. Each hue offset then yields a row of shades that step down in
 * lightness and chroma, and optional extra rows are interpolated between neighbouring offsets.
 * Choosing a harmony preset fills in the offsets and step counts, so any custom values must be set
 * after it.
 */
using System;
using System.Text;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics
{
    public class ColorScheme
    {
        public enum HarmonyPreset
        {
            Monochromatic,
            Analogous,
            Complementary,
            SplitComplementary,
            Triadic,
            Tetrad
        }

        /// <summary>
        /// Both converters are instance fields reused on every Scheme read: this one runs once per
        /// read on the primary, and the other runs once per generated shade.
        /// </summary>
        ColorSpaceConverter lchConverter = new ColorSpaceConverter(ColorSpaceConverter.ColorSpace.sRGBPrime, ColorSpaceConverter.ColorSpace.Lch);
        ColorSpaceConverter rgbConverter = new ColorSpaceConverter(ColorSpaceConverter.ColorSpace.Lch, ColorSpaceConverter.ColorSpace.sRGBPrime);

        /// <summary>
        /// Offsets are multiples of this step, so six steps give 180, the opposite point of a 360
        /// hue wheel.
        /// </summary>
        private const float colorWheelStep = 30.0f;

        XmlColorFloat clrPrimary;
        float[] radialOffsets;
        HarmonyPreset harmony;
        int hueSteps;
        int valueSteps;
        int saturationSteps;

        public ColorScheme()
        {
            this.Harmony = HarmonyPreset.Complementary;
        }

        public XmlColorFloat PrimaryColor
        {
            get { return clrPrimary; }
            set { clrPrimary = value; }
        }

        public float[] RadialOffsets
        {
            get {return radialOffsets;}
            set {radialOffsets = value;}
        }

        public int SaturationSteps
        {
            get { return saturationSteps; }
            set { saturationSteps = value; }
        }

        public int ValueSteps
        {
            get { return valueSteps; }
            set { valueSteps = value; }
        }

        public int HueSteps
        {
            get { return hueSteps; }
            set { hueSteps = value; }
        }

        /// <summary>
        /// Rebuilt from the current fields on every read; nothing is cached between reads.
        /// </summary>
        public XmlColorFloat[][] Scheme
        {
            get
            {
                int harmonyClrs = radialOffsets.Length;
                // Each gap between adjacent offsets gets hueSteps extra rows: three offsets with
                // hueSteps 2 give 3 + 2*2 = 7 rows.
                int totalColors = harmonyClrs + (Math.Max(0, harmonyClrs - 1) * hueSteps);
                XmlColorFloat[][] schemeRows = new XmlColorFloat[totalColors][];
                
                float tl, tc, th;
                lchConverter.Convert(clrPrimary.Red, clrPrimary.Green, clrPrimary.Blue, out tl, out tc, out th);
                
                for (int i = 0; i < harmonyClrs; ++i)
                {
                    // Preset rows sit every (1 + hueSteps) slots, e.g. rows 0, 3 and 6 for that
                    // case, and interpolated rows fill the slots between them.
                    schemeRows[i * (1 + hueSteps)] = colorScheme(tl, tc, th + radialOffsets[i]);
                    if ((hueSteps > 0) && ((i + 1) < harmonyClrs))
                    {
                        // The gap is split into hueSteps+1 equal parts so the endpoints are not
                        // repeated: offsets 0 and 180 with hueSteps 2 give a step of 60 and hues
                        // +60 and +120.
                        float step = (radialOffsets[i + 1] - radialOffsets[i]) / (hueSteps+1);
                        for (int j = 0; j < hueSteps; ++j)
                        {
                            schemeRows[(1 + hueSteps)*i + j + 1] = colorScheme(tl, tc, th + radialOffsets[i] + (step * (j + 1)));
                        }
                    }
                }
                return schemeRows;
            }
        }

        /// <summary>
        /// Every known preset overwrites radialOffsets and resets the step counts (hue and
        /// saturation 0, value 3), discarding any earlier custom values.
        /// </summary>
        public HarmonyPreset Harmony
        {
            set
            {
                harmony = value;
                switch (harmony)
                {
                    case HarmonyPreset.Monochromatic:
                        radialOffsets = new float[] { 0 };
                        saturationSteps = 0;
                        hueSteps = 0;
                        valueSteps = 3;
                        break;
                    case HarmonyPreset.Analogous:
                        radialOffsets = new float[] { -colorWheelStep, colorWheelStep };
                        saturationSteps = 0;
                        hueSteps = 0;
                        valueSteps = 3;
                        break;
                    case HarmonyPreset.Complementary:
                        radialOffsets = new float[] { 0, colorWheelStep*6 };
                        saturationSteps = 0;
                        hueSteps = 0;
                        valueSteps = 3;
                        break;
                    case HarmonyPreset.SplitComplementary:
                        radialOffsets = new float[] { 0, colorWheelStep * 5, colorWheelStep * 7 };
                        saturationSteps = 0;
                        hueSteps = 0;
                        valueSteps = 3;
                        break;
                    case HarmonyPreset.Triadic:
                        radialOffsets = new float[] { 0, colorWheelStep * 4, colorWheelStep * 8 };
                        saturationSteps = 0;
                        hueSteps = 0;
                        valueSteps = 3;
                        break;
                    case HarmonyPreset.Tetrad:
                        radialOffsets = new float[] { 0, colorWheelStep*3, colorWheelStep*6, colorWheelStep*9 };
                        saturationSteps = 0;
                        hueSteps = 0;
                        valueSteps = 3;
                        break;
                    // An unlisted value is still stored in harmony, but the previous offsets and
                    // step counts stay as they were.
                    default:
                        break;
                }
            }
            get {return harmony;}
        }

        private XmlColorFloat[] colorScheme(float l, float c, float h)
        {
            // Both loops include zero and their step count, so valueSteps 3 and saturationSteps 0
            // give 4 * 1 = 4 shades.
            int elems = (saturationSteps + 1) * (valueSteps + 1);
            XmlColorFloat[] colorRow = new XmlColorFloat[elems];
        
            // Lightness is cut by equal fractions and never reaches zero: with valueSteps 3 the
            // factors are 1, 0.75, 0.5 and 0.25.
            float deltaLHalf = (1.0f / (valueSteps+1));
            float deltaCHalf = (1.0f / (saturationSteps+1));

            for (int i = 0; i <= valueSteps; ++i)
            {
                float intenseL = l * (1.0f - (i * deltaLHalf));
                for (int j = 0; j <= saturationSteps; ++j)
                {
                    float intenseC = c * (1.0f - (j * deltaCHalf));
                    float r, g, b;
                    rgbConverter.Convert(intenseL, intenseC, h, out r, out g, out b);
                    
                    // An Lch color with scaled lightness or chroma can land outside the sRGB
                    // range, so each channel is clamped to 0..1 before the color is built.
                    r = Macro.bound(r, 0, 1);
                    g = Macro.bound(g, 0, 1);
                    b = Macro.bound(b, 0, 1);
                    
                    // Shades are stored by lightness level first, with chroma variants of one
                    // level next to each other; alpha is always 1.
                    colorRow[i * (saturationSteps + 1) + j] = XmlColorFloat.FromArgb(1, r, g, b);
                }
            }
            return colorRow;
        }
    }
}
