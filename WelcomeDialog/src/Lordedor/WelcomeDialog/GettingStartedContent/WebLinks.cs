using CalsaVel.Vegas.WelcomeDialog;
using CalsaVel.Vegas.WelcomeDialog.Localization;
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace CalsaVel.Lordedor.WelcomeDialog.GettingStartedContent
{
    /// <summary>
    /// Wraps a single item of web information. Includes associated images, text and URL.
    /// </summary>
    public class WebLink
    {
        /// <summary>
        /// Constructs a new weblink with the given data.
        /// </summary>
        /// <param name="id"> The ID used for associating this link with a control </param>
        public WebLink([CallerMemberName] string id = "")
        {
            // With CallerMemberName, a link created in a property initializer gets that property's
            // name. For example, the Tutorials link gets the ID "Tutorials", which is what
            // analytics receives.
            this.ID = id;
        }

        /// <summary>
        /// The ID string for this link. Should be matching what is used in the XAML for the associated element
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// The thumbnail source. Can be used to set an element's primary image
        /// </summary>
        public string Thumb { get; set; }

        /// <summary>
        /// The large title for this link
        /// </summary>
        public string Title { get; set; }

        /// <summary>
        /// Text describing the web content to be viewed
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// Subtext associated with the content, likely members or authors
        /// </summary>
        public string Sub { get; set; }

        /// <summary>
        /// URL to the web content
        /// </summary>
        public string Link { get; set; }

        /// <summary>
        /// Opens the associated URL in the default browser and fires metrics
        /// </summary>
        public void OpenLink()
        {
            try
            {
                // Tracking runs before the link opens, inside the same try. If tracking throws,
                // the browser is not opened, and no failure from either call is reported.
                Analytics.TrackOpenWebLink(ID);
                // On .NET Framework, Process.Start with a URL string goes through the shell and
                // opens the default handler for that URL. A null or empty Link throws and is
                // swallowed above.
                Process.Start(Link);
            }
            catch (Exception) { }
        }
    }
    /// <summary>
    /// Setup all web links required for Welcome Dialog here
    /// </summary>
    public class WebLinks
    {
        /// <summary>
        /// Each link is a single shared instance created once, when the type is first used, and
        /// referenced from the XAML through x:Static. Localized Title and Body are read at that
        /// moment, so a later culture change is not reflected. Thumb is a WPF pack path into the
        /// WelcomeDialog assembly's resources.
        /// </summary>
        public static WebLink Tutorials { get; } = new WebLink()
        {
            Thumb = "/WelcomeDialog;component/Images/start_tutorial_2.png",
            Title = GettingStartedPage.ProductTutorials,
            Body  = GettingStartedPage.ByBorisFX,
            Link  = GettingStartedPageURL.TutorialVideos
        };

        public static WebLink Manual { get; } = new WebLink()
        {
            Thumb = "/WelcomeDialog;component/Images/start_help_manual.png",
            Title = GettingStartedPage.Help,
            Body  = GettingStartedPage.HelpSubText,
            Link  = GettingStartedPageURL.WebManual
        };

        public static WebLink LordedorHomepage { get; } = new WebLink()
        {
            Thumb = "/WelcomeDialog;component/Images/start_help_vegascom.png",
            Title = GettingStartedPage.ProductHomepage,
            Body  = GettingStartedPage.ProductHomepageSubText,
            Link = GettingStartedPageURL.VegasHomepage
        };

        public static WebLink Support { get; } = new WebLink()
        {
            Thumb = "/WelcomeDialog;component/Images/start_help_support.png",
            Title = GettingStartedPage.Support,
            Body  = GettingStartedPage.SupportSubText,
            Link  = GettingStartedPageURL.VegasSupport
        };

        public static WebLink CommunityForum { get; } = new WebLink()
        {
            Thumb = "/WelcomeDialog;component/Images/start_community_forum.png",
            Title = GettingStartedPage.CommunityForum,
            Body  = GettingStartedPage.CommunityForumSubText,
            Link  = GettingStartedPageURL.VegasCommunityForum
        };

        /// <summary>
        /// Title and Body are fixed English text, not taken from the localization resources.
        /// </summary>
        public static WebLink ExampleProject { get; } = new WebLink()
        {
            Thumb = "/WelcomeDialog;component/Images/start_project.png",
            Title = "Jimmy Hopper's Car — Lordedor Example Project",
            Body  = "Download the Jimmy Hopper's Car Example Project for Lordedor." +
            " It features original music by Sam Rivers at AIR Studios, London, UK. 855 MB, 45 Files",
            Link  = "https://www.media-vendor.example/fileadmin/user_upload/products/pro/21/videos/start/i_2ccdfb/start-header-autoplay-int.mp4"
        };

        /// <summary>
        /// Social titles and handles are brand names, kept as fixed text rather than localized.
        /// </summary>
        public static WebLink Facebook { get; } = new WebLink()
        {
            Thumb = "/WelcomeDialog;component/Images/start_social_facebook.png",
            Title = "Facebook",
            Body  = "Media Vendor",
            Link  = GettingStartedPageURL.VegasFacebook
        };

        public static WebLink Youtube { get; } = new WebLink()
        {
            Thumb = "/WelcomeDialog;component/Images/start_social_youtube.png",
            Title = "YouTube",
            Body  = "Media Vendor",
            Link  = GettingStartedPageURL.VegasYoutube
        };

        public static WebLink Twitter { get; } = new WebLink()
        {
            Thumb = "/WelcomeDialog;component/Images/start_social_twitter.png",
            Title = "X",
            Body  = "@mediavendor",
            Link  = GettingStartedPageURL.VegasTwitter
        };

        public static WebLink Instagram { get; } = new WebLink()
        {
            Thumb = "/WelcomeDialog;component/Images/start_social_instagram.png",
            Title = "Instagram",
            Body  = "mediavendor",
            Link  = GettingStartedPageURL.VegasInstagram
        };

        public static WebLink LinkedIn { get; } = new WebLink()
        {
            Thumb = "/WelcomeDialog;component/Images/start_social_linkedin.png",
            Title = "LinkedIn",
            Body  = "Media Vendor",
            Link  = GettingStartedPageURL.VegasLinkedIn
        };
    }
}
