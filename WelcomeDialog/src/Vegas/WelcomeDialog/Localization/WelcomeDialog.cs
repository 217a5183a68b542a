/*
 * Gives the dialog-wide strings, looked up under keys prefixed with WelcomeDialog.
 */
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.WelcomeDialog.Localization
{
    public class WelcomeDialog
    {
        static private string Localize([CallerMemberName]string name = "")
        {
            return Vegas.LRZ("WelcomeDialog." + name);
        }

        static public string ShowOnStartup { get; } = Localize();
        /// <summary>
        /// The explicit argument replaces the caller name, so the key is
        /// WelcomeDialog.Button.BuyVegas rather than WelcomeDialog.BuyButtonText.
        /// </summary>
        static public string BuyButtonText { get; } = Localize("Button.BuyVegas");
    }
}
