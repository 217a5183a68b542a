/*
 * Provides the new-project page's labels for use cases, resolutions, frame rates and buttons as
 * static strings, each looked up once through Vegas.LRZ. Each key is WelcomeDialog.NewProjectPage.
 * followed by the property name that CallerMemberName supplies, so FPS24p reads
 * WelcomeDialog.NewProjectPage.FPS24p. None of these values passes through string.Format, so
 * braces in the looked-up text stay as written.
 */
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.WelcomeDialog.Localization
{
    public class NewProjectPage
    {
        /// <summary>
        /// The key comes from the caller's member name rather than a literal, so renaming any
        /// property below changes the key it reads.
        /// </summary>
        static private string Localize([CallerMemberName]string name = "")
        {
            return Vegas.LRZ("WelcomeDialog.NewProjectPage." + name);
        }

        static public string Title { get; } = Localize();
        static public string Widescreen { get; } = Localize();
        static public string Fullscreen { get; } = Localize();
        static public string Portrait { get; } = Localize();
        static public string Square { get; } = Localize();
        static public string Scope { get; } = Localize();
        static public string CreateNewProject { get; } = Localize();

        static public string Resolution { get; } = Localize();
        static public string HD { get; } = Localize();
        static public string FullHD { get; } = Localize();
        static public string UHD { get; } = Localize();

        static public string Framerate { get; } = Localize();
        static public string FPS24p { get; } = Localize();
        static public string FPS25p { get; } = Localize();
        static public string FPS30p { get; } = Localize();
        static public string FPS48p { get; } = Localize();
        static public string FPS50p { get; } = Localize();
        static public string FPS60p { get; } = Localize();
        static public string FPS120p { get; } = Localize();
        static public string FullFrame { get; } = Localize();
        static public string DropFrame { get; } = Localize();

        static public string CreateProject { get; } = Localize();
        static public string AdvancedSettings { get; } = Localize();
    }
}
