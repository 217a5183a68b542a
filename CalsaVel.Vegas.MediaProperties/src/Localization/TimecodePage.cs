/*
 * Supplies localized timecode page labels, including the ModeFile and ModeUser mode choices, each
 * read once under MediaProperties.TimecodePage plus the property name.
 */
using System.Globalization;
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.MediaProperties.Localization
{
    public class TimecodePage
    {
        private static string Localize([CallerMemberName] string name = "")
        {
            return Vegas.LRZ($"MediaProperties.TimecodePage.{name}", (CultureInfo)null);
        }

        public static string Title { get; } = Localize();

        public static string Band { get; } = Localize();

        public static string Mode { get; } = Localize();

        public static string ModeFile { get; } = Localize();

        public static string ModeUser { get; } = Localize();
    }
}
