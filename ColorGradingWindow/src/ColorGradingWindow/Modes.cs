/*
 * Keeps nine groups of per-mode state as static fields, each named by a pairing of Hue, Sat and
 * Lum. Each group has a line setting, a view offset and a dot list.
 */
using System.Collections.Generic;

namespace ColorGradingWindow
{
    public class Modes
    {

        /// <summary>
        /// This starts at Mode.HvH. Nothing here ties the value to the named fields below, so each
        /// mode's fields are chosen by name.
        /// </summary>
        public static Mode currentMode = Mode.HvH;

        /// <summary>
        /// All nine settings start as Smooth, which matches the default of
        /// Current.currentLineSetting.
        /// </summary>
        public static LineSetting HvHLineSetting = LineSetting.Smooth;
        public static LineSetting HvSLineSetting = LineSetting.Smooth;
        public static LineSetting HvLLineSetting = LineSetting.Smooth;
        public static LineSetting SvHLineSetting = LineSetting.Smooth;
        public static LineSetting SvSLineSetting = LineSetting.Smooth;
        public static LineSetting SvLLineSetting = LineSetting.Smooth;
        public static LineSetting LvHLineSetting = LineSetting.Smooth;
        public static LineSetting LvSLineSetting = LineSetting.Smooth;
        public static LineSetting LvLLineSetting = LineSetting.Smooth;

        /// <summary>
        /// All nine offsets start at zero, which matches the default of Current.ViewOffset.
        /// </summary>
        public static double HvHViewOffset = 0;
        public static double HvSViewOffset = 0;
        public static double HvLViewOffset = 0;
        public static double SvHViewOffset = 0;
        public static double SvSViewOffset = 0;
        public static double SvLViewOffset = 0;
        public static double LvHViewOffset = 0;
        public static double LvSViewOffset = 0;
        public static double LvLViewOffset = 0;

        /// <summary>
        /// Each list starts empty and is its own instance, so adding or removing a dot in one mode
        /// leaves the other lists unchanged. A Dot added to two lists is still one shared object.
        /// </summary>
        public static List<Dot> HueVsHueList = new List<Dot>();
        public static List<Dot> HueVsSatList = new List<Dot>();
        public static List<Dot> HueVsLumList = new List<Dot>();
        public static List<Dot> SatVsHueList = new List<Dot>();
        public static List<Dot> SatVsSatList = new List<Dot>();
        public static List<Dot> SatVsLumList = new List<Dot>();
        public static List<Dot> LumVsHueList = new List<Dot>();
        public static List<Dot> LumVsSatList = new List<Dot>();
        public static List<Dot> LumVsLumList = new List<Dot>();



    }
}
