/*
 * Keeps colour stops sorted by position and turns them into a table of packed ARGB colours, asking
 * Evaluator.GetSegment which stops bracket each sample.
 */
using System;
using System.Collections.Generic;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.ParamLibrary
{
    /// <summary>
    /// Colour stops at positions 0..1, sampled into lookup tables.
    /// </summary>
    public class Gradient
    {
        private SortedList<double, XmlColorFloat> points = new SortedList<double, XmlColorFloat>();

        public void AddGradientPoint(double position, XmlColorFloat color)
        {
            // The indexer replaces a stop already at that position instead of throwing.
            points[position] = color;
        }

        /// <summary>
        /// size evenly spaced samples from 0 to 1, linear between stops and held past the ends.
        /// </summary>
        public ARGBPACKED[] GetLUT(int size)
        {
            var lut = new ARGBPACKED[size];
            for (int i = 0; i < size; i++)
            {
                double progress;
                int ixNext;
                // Sample i sits at i/(size-1), so size 5 gives 0, 0.25, 0.5, 0.75 and 1. Size 1
                // samples 0 only, and size 0 returns an empty table.
                int ix = Evaluator.GetSegment<XmlColorFloat>(points, size > 1 ? i / (double)(size - 1) : 0, out ixNext, out progress);
                // Entries for which no segment is found keep the default value.
                if (ix < 0)
                    continue;
                XmlColorFloat c0 = points.Values[ix];
                XmlColorFloat c1 = ixNext < 0 ? c0 : points.Values[ixNext];
                Func<float, float, int> mix = (a, b) => (int)Math.Round((a + (b - a) * progress) * 255.0);
                lut[i] = ARGBPACKED.FromArgb(mix(c0.Alpha, c1.Alpha), mix(c0.Red, c1.Red), mix(c0.Green, c1.Green), mix(c0.Blue, c1.Blue));
            }
            return lut;
        }
    }
}
