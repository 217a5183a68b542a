/*
 * Supplies the still image page's localized title, read once from the key
 * MediaProperties.StillImagePage.Title.
 */
using System.Globalization;
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.MediaProperties.Localization
{
    public class StillImagePage
    {
        private static string Localize([CallerMemberName] string name = "")
        {
            return Vegas.LRZ($"MediaProperties.StillImagePage.{name}", (CultureInfo)null);
        }

        public static string Title { get; } = Localize();
    }
}
