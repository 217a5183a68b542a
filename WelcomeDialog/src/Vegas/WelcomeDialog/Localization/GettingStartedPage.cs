/*
 * Holds the getting-started page's display text as static read-only strings. Each is resolved
 * once, during static initialization, by passing Vegas.LRZ a key made of
 * WelcomeDialog.GettingStartedPage. and the member's own name. Several results are then used as
 * format strings, where a {0} in the looked-up text is replaced by a fixed name.
 */
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.WelcomeDialog.Localization
{
    public class GettingStartedPage
    {
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so the Title initializer produces
        /// the key WelcomeDialog.GettingStartedPage.Title.
        /// </summary>
        static private string Localize([CallerMemberName]string name = "")
        {
            return Vegas.LRZ("WelcomeDialog.GettingStartedPage." + name);
        }

        static public string ProductName { get; } = "Vegas Pro";

        static public string VegasCreativeSoftwareName { get; } = "Vegas Creative Software";
        static public string BorisFXName { get; } = "Boris FX";

        static public string Title { get; } = Localize();
        static public string VideoTutorials { get; } = Localize();
        static public string OnlineHelp { get; } = Localize();
        static public string Community { get; } = Localize();
        static public string SocialMedia { get; } = Localize();
        static public string ProductTutorials { get; } = string.Format(Localize(), ProductName);
        /// <summary>
        /// This must stay above ByBorisFX. Static initializers run in textual order, so if it were
        /// moved below, ByCreator would still be null when string.Format reads it.
        /// </summary>
        static private string ByCreator { get; } = Localize();
        static public string ByBorisFX = string.Format(ByCreator, BorisFXName);
        static public string Help { get; } = Localize();
        static public string HelpSubText { get; } = string.Format(Localize(), ProductName);
        static public string ProductHomepage { get; } = string.Format(Localize(), ProductName);
        static public string ProductHomepageSubText { get; } = string.Format(Localize(), VegasCreativeSoftwareName);
        static public string Support { get; } = Localize();
        static public string SupportSubText { get; } = Localize();
        static public string CommunityForum { get; } = Localize();
        static public string CommunityForumSubText { get; } = Localize();
    }
}
