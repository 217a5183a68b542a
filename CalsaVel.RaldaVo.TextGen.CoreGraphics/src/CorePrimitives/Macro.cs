/*
 * Clamps ints, floats and doubles into a range, and compares doubles with an inclusive tolerance.
 */
using System;

namespace CalsaVel.RaldaVo.TextGen.CorePrimitives
{
    public static class Macro
    {
        public static int bound(int value, int min, int max)
        {
            // The min test comes first, so if min exceeds max, bound(5, 10, 0) returns 10. A NaN
            // value fails both comparisons and is returned as is.
            return value < min ? min : (value > max ? max : value);
        }

        public static float bound(float value, float min, float max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static double bound(double value, double min, double max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static bool IsWithinEpsilon(double a, double b, double epsilon)
        {
            return Math.Abs(a - b) <= epsilon;
        }
    }
}
