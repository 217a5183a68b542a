/*
 * Supplies the getting-started page's link addresses as static strings, each fetched once through
 * Vegas.LRZ. The key is WelcomeDialog.GettingStartedPage.URL. plus the property name, so renaming
 * a property changes the key it reads.
 */
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.WelcomeDialog.Localization
{
    public class GettingStartedPageURL
    {
        /// <summary>
        /// The extra URL. segment keeps these keys apart from the page-text keys, even where the
        /// member names match.
        /// </summary>
        static private string Localize([CallerMemberName]string name = "")
        {
            return Vegas.LRZ("WelcomeDialog.GettingStartedPage.URL." + name);
        }

        static public string TutorialVideos { get; } = Localize();
        static public string WebManual { get; } = Localize();
        static public string VegasHomepage { get; } = Localize();
        static public string VegasSupport { get; } = Localize();
        static public string VegasCommunityForum { get; } = Localize();
        static public string VegasFacebook { get; } = Localize();
        static public string VegasYoutube { get; } = Localize();
        static public string VegasTwitter { get; } = Localize();
        static public string VegasInstagram { get; } = Localize();
        static public string VegasLinkedIn { get; } = Localize();
    }
}
