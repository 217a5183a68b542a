/*
 * Supplies the metadata page's localized title; Title passes its key suffix explicitly, which
 * yields the same key the caller name would.
 */
using System.Globalization;
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.MediaProperties.Localization
{
    public class MetaDataPage
    {
        private static string Localize([CallerMemberName] string name = "")
        {
            return Vegas.LRZ($"MediaProperties.MetaDataPage.{name}", (CultureInfo)null);
        }

        public static string Title { get; } = Localize("Title");
    }
}
