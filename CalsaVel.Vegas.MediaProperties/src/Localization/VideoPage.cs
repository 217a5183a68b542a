/*
 * Supplies localized video page labels for scan type, frame rate and color range, each read once
 * under MediaProperties.VideoPage plus the property name, so renaming a property changes the key
 * it reads.
 */
using System.Globalization;
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.MediaProperties.Localization
{
    public class VideoPage
    {
        private static string Localize([CallerMemberName] string name = "")
        {
            return Vegas.LRZ($"MediaProperties.VideoPage.{name}", (CultureInfo)null);
        }

        public static string Title { get; } = Localize();

        /// <summary>
        /// Caption for the scan type setting, followed by labels for the default, progressive and
        /// the two field-order choices.
        /// </summary>
        public static string Scantype { get; } = Localize();

        public static string ScanDefault { get; } = Localize();

        public static string ScanProgressive { get; } = Localize();

        public static string ScanTopFieldFirst { get; } = Localize();

        public static string ScanBottomFieldFirst { get; } = Localize();

        /// <summary>
        /// Caption for the frame rate setting, followed by one label per named rate and a
        /// user-defined entry.
        /// </summary>
        public static string FrameRate { get; } = Localize();

        public static string FrameRateHalfFilm { get; } = Localize();

        public static string FrameRateHalfPALSecam { get; } = Localize();

        public static string FrameRateHalfNTSC { get; } = Localize();

        public static string FrameRateVideoForWindows { get; } = Localize();

        public static string FrameRateFilmIVTC { get; } = Localize();

        public static string FrameRateFilm { get; } = Localize();

        public static string FrameRatePALSecam { get; } = Localize();
        
        public static string FrameRateNTSC { get; } = Localize();

        public static string FrameRateDoublePALSecam { get; } = Localize();

        public static string FrameRateDoubleNTSC { get; } = Localize();
        
        public static string FrameRateUserDefined { get; } = Localize();
        
        /// <summary>
        /// ColorRangeLabelConverter maps the Undefined, Limited and Full range values to the three
        /// labels that follow this caption.
        /// </summary>
        public static string ColorRange { get; } = Localize();
        
        public static string ColorRangeUndefined { get; } = Localize();

        public static string ColorRangeFull { get; } = Localize();

        public static string ColorRangeLimited { get; } = Localize();
    }
}
