/*
 * Supplies Getting Started web links, each read once from a config file chosen by the current UI
 * culture and located beside the executing assembly; every public property reads the key matching
 * its own name.
 */
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.WelcomeDialog.GettingStartedContent
{
    public class LocalCfg
    {
        private static string LanguageCode => CultureInfo.CurrentUICulture.Name;

        private static string LanguageFilePostfix => LanguageCode.Replace('-', '_');

        private static string AppPath => Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

        /// <summary>
        /// For culture en-US this gives &lt;assembly dir&gt;\language\local_en_US.cfg.
        /// </summary>
        private static string LocalCfgFilename => $"{AppPath}\\language\\local_{LanguageFilePostfix}.cfg";

        /// <summary>
        /// CallerMemberName fills key with the calling property's name, so VegasSupport reads key
        /// VegasSupport.
        /// </summary>
        private static string ReadWebEntry([CallerMemberName] string key = "") => Cfg.GetValue("GettingStarted", key);

        /// <summary>
        /// Must stay above the link properties: static initializers run in textual order, and if it
        /// were moved below them Cfg would still be null.
        /// </summary>
        private static IniReader Cfg { get; } = new IniReader(LocalCfgFilename);

        public static string IntroductionVideos { get; } = ReadWebEntry();
        public static string TutorialVideos { get; } = ReadWebEntry();
        public static string GettingStartedVideos { get; } = ReadWebEntry();
        public static string WebManual { get; } = ReadWebEntry();
        public static string VegasHomepage { get; } = ReadWebEntry();
        public static string VegasSupport { get; } = ReadWebEntry();
        public static string VegasCommunityForum { get; } = ReadWebEntry();
        public static string VegasCommunityTutorials { get; } = ReadWebEntry();
        public static string VegasFacebook { get; } = ReadWebEntry();
        public static string VegasYoutube { get; } = ReadWebEntry();
        public static string VegasTwitter { get; } = ReadWebEntry();
        public static string VegasInstagram { get; } = ReadWebEntry();
        public static string VegasLinkedIn { get; } = ReadWebEntry();
    }
}
