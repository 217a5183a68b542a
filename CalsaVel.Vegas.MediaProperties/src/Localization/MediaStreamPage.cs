/*
 * Supplies localized Format and Duration labels, each read once under
 * MediaProperties.MediaStreamPage plus the property name.
 */
using System.Globalization;
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.MediaProperties.Localization
{
    public class MediaStreamPage
    {
        private static string Localize([CallerMemberName] string name = "")
        {
            return Vegas.LRZ($"MediaProperties.MediaStreamPage.{name}", (CultureInfo)null);
        }

        public static string Format { get; } = Localize();

        public static string Duration { get; } = Localize();
    }
}
