using System;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Web.WebView2.Core;

namespace CalsaVel.Vegas.Browser
{
    /// <summary>
    /// What an in-app browser window needs before it creates its web view: the WebView2 runtime present (else the
    /// user is told) and the browser profile folder in the host's local application data.
    /// </summary>
    public class WebView2Runtime
    {
        private readonly Vegas myVegas;
        private readonly string myTitle;

        public WebView2Runtime(Vegas vegas, string title)
        {
            myVegas = vegas;
            myTitle = title;
        }

        /// <summary>True when a WebView2 runtime is installed; otherwise tells the user and returns false.</summary>
        public bool EnsureWebView2RuntimeAvailable(Window owner)
        {
            string version = null;
            try
            {
                version = CoreWebView2Environment.GetAvailableBrowserVersionString();
            }
            catch (Exception)
            {
                // no runtime, or no WebView2 loader on this system
            }
            if (!string.IsNullOrEmpty(version))
                return true;
            VegasUtilities.InformationDialog.ShowDialogOk(myTitle, "The Microsoft Edge WebView2 Runtime is not installed. Install it to show this page.");
            return false;
        }

        /// <summary>The browser's user data folder, created if missing.</summary>
        public Task<string> GetCacheFolder()
        {
            return Task.Run(() =>
            {
                string root = myVegas != null ? myVegas.GetApplicationDataPath(Environment.SpecialFolder.LocalApplicationData)
                                               : Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string folder = Path.Combine(root, "WebView2Cache");
                Directory.CreateDirectory(folder);
                return folder;
            });
        }
    }
}
