/*
 * Shared enums and a plain RGB value struct for the grading window; members without explicit
 * values number from 0 in declaration order, so inserting or reordering members changes their
 * integers.
 */
using CalsaVel.Vegas;
using CalsaVel.RaldaVo.VideoEffectsUI;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;

namespace ColorGradingWindow
{
    public enum AutoAdjust
    {
        /// <summary>
        /// Y_GroupEnd and RGB_GroupEnd each sit right after their group's members, so the Y_
        /// presets lie between None and Y_GroupEnd and the RGB_ presets between Y_GroupEnd and
        /// RGB_GroupEnd.
        /// </summary>
        None,
        Y_AutoContrast,
        Y_ReduceContrast,
        Y_IncreaseContrast,
        Y_BrightenBrights,
        Y_HighlightShadows,
        Y_GroupEnd,
        RGB_AutoColorBalance,
        RGB_AutoColorLevels,
        RGB_WarmColors,
        RGB_ColdColors,
        RGB_Night,
        RGB_GroupEnd
    }

    public enum ConversionMatrixRgb
    {
        CM_ACES2065_1,
        CM_CIE_RGB_E,
        CM_CIE_RGB_D50,
        CM_AdobeRGB_D50,
        CM_AdobeRGB_D65,
        CM_NTSC_RGB_C,
        CM_NTSC_RGB_D50,
        CM_PAL_RGB_D50,
        CM_PAL_RGB_D65,
        CM_sRGB_D50,
        CM_sRGB_D65,
        CM_WideGamut_RGB_D50
    }

    public enum DragObject
    {
        None,
        Dot,
        Subdot,
        Tangent,
        ViewFader
    }

    public enum FxLevels
    {
        /// <summary>
        /// NotAssigned is -1, so None takes 0 and the rest count up from it, Event 1 through
        /// BusTrack 4.
        /// </summary>
        NotAssigned = -1,
        None,
        Event,
        Track,
        Media,
        BusTrack
    }

    public enum LineSetting
    {
        All,
        Selected,
        Smooth,
        // the menus set All; the line and tangent controls read it under these names
        Show = All,
        Polyline = All
    }

    public enum Mode
    {
        HvH,
        HvS,
        HvL,
        SvH,
        SvS,
        SvL,
        LvH,
        LvS,
        LvL
    }

    public enum PickerType
    {
        Normal,
        ColorInverted
    }

    internal struct RGBTriple
    {
        /// <summary>
        /// Three independent doubles; no range is enforced.
        /// </summary>
        public double R;
        public double G;
        public double B;
    }
}
