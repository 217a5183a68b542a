/*
 * Supplies localized labels for visual settings such as resolution, bit depth, rotation, pixel
 * aspect ratio, alpha, background color and color space, plus OCIO and internal color tooltips.
 * Each property is read once when the class initializes, under MediaProperties.VisualPage plus the
 * property name. Because CallerMemberName builds the key, a renamed property silently reads a
 * different entry, so names here and resource keys must change together.
 */
using System.Globalization;
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.MediaProperties.Localization
{
    public class VisualPage
    {
        private static string Localize([CallerMemberName] string name = "")
        {
            return Vegas.LRZ($"MediaProperties.VisualPage.{name}", (CultureInfo)null);
        }

        public static string Resolution { get; } = Localize();

        public static string BitDepth { get; } = Localize();

        public static string ColorSubsampling { get; } = Localize();

        public static string Rotation { get; } = Localize();

        /// <summary>
        /// RotationLabelConverter returns these four for the Rotate0, Rotate90, Rotate180 and
        /// Rotate270 values.
        /// </summary>
        public static string Rotation0 { get; } = Localize();

        public static string Rotation90 { get; } = Localize();

        public static string Rotation180 { get; } = Localize();

        public static string Rotation270 { get; } = Localize();

        public static string PixelAspectRatio { get; } = Localize();
        
        /// <summary>
        /// Labels for the named pixel aspect presets, followed by a user-defined entry.
        /// </summary>
        public static string PixelAspectRatioSquare { get; } = Localize();

        public static string PixelAspectRatioHDV1080 { get; } = Localize();

        public static string PixelAspectRatioDVNTSC { get; } = Localize();
        
        public static string PixelAspectRatioDVNTSC16_9 { get; } = Localize();

        public static string PixelAspectRatioDVPAL { get; } = Localize();

        public static string PixelAspectRatioDVPAL16_9 { get; } = Localize();

        public static string PixelAspectRatioUserDefined { get; } = Localize();

        public static string AlphaChannel { get; } = Localize();
        
        public static string AlphaUndefined { get; } = Localize();

        public static string AlphaNone { get; } = Localize();

        public static string AlphaStraight { get; } = Localize();

        public static string AlphaPremultiplied { get; } = Localize();

        public static string BackgroundColor { get; } = Localize();

        public static string OcioColorSpace { get; } = Localize();

        public static string OcioTransfer { get; } = Localize();

        /// <summary>
        /// Tooltip text comes in enabled and disabled pairs for settings and device, with an extra
        /// ACES-disabled variant for the device.
        /// </summary>
        public static string OcioSettingsTooltipEnabled { get; } = Localize();

        public static string OcioSettingsTooltipDisabled { get; } = Localize();

        public static string OcioDeviceTooltipEnabled { get; } = Localize();

        public static string OcioDeviceTooltipDisabled { get; } = Localize();

        public static string OcioDeviceTooltipAcesDisabled { get; } = Localize();

        /// <summary>
        /// Labels for the three color description fields, followed by an enabled and disabled
        /// tooltip pair.
        /// </summary>
        public static string ColorPrimaries { get; } = Localize();
        
        public static string TransferCharacteristics { get; } = Localize();

        public static string MatrixCoefficients { get; } = Localize();

        public static string InternalColorTooltipEnabled { get; } = Localize();

        public static string InternalColorTooltipDisabled { get; } = Localize();

        /// <summary>
        /// Reads its own key, separate from the ColorSubsampling label above.
        /// </summary>
        public static string ChromaSubsampling { get; } = Localize();
    }
}
