/*
 * Supplies localized audio page labels; each property calls Localize once when the class
 * initializes, and CallerMemberName turns the property's name into the key, so SamplingRate reads
 * MediaProperties.AudioPage.SamplingRate.
 */
using System.Globalization;
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.MediaProperties.Localization
{
    public class AudioPage
    {
        private static string Localize([CallerMemberName] string name = "")
        {
            return Vegas.LRZ($"MediaProperties.AudioPage.{name}", (CultureInfo)null);
        }

        public static string Title { get; } = Localize();

        public static string SamplingRate { get; } = Localize();

        public static string BitRate { get; } = Localize();

        public static string Channels { get; } = Localize();

        public static string BitDepth { get; } = Localize();
    }
}
