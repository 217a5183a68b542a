/*
 * Exposes the open-project page's labels as static strings, each read once at static
 * initialization through Vegas.LRZ. The key is WelcomeDialog.OpenProjectPage. plus the property
 * name, so Browse reads WelcomeDialog.OpenProjectPage.Browse.
 */
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.WelcomeDialog.Localization
{
    public class OpenProjectPage
    {
        static private string Localize([CallerMemberName]string name = "")
        {
            return Vegas.LRZ("WelcomeDialog.OpenProjectPage." + name);
        }

        static public string Title { get; } = Localize();
        static public string OpenExistingProject { get; } = Localize();
        static public string OpenRecentProject { get; } = Localize();
        static public string LastOpened { get; } = Localize();
        static public string AutoSavedBackups { get; } = Localize();
        static public string Browse { get; } = Localize();
    }
}
