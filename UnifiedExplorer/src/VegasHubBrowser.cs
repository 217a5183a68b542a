/*
 * Hosts a WebView2 browser window for a hub page. The constructor stores the title, URL and help
 * id, then starts asynchronous setup: once the runtime check passes, an environment is created
 * with the cache folder as its user data folder. Only when CoreWebView2 initialization succeeds
 * are the status bar, default context menus and accelerator keys turned off and the stored URL
 * loaded. F1 opens context help for the stored id, and closing disposes the control.
 */
using CalsaVel.RaldaVo.FileExplorer;
using CalsaVel.Vegas;
using CalsaVel.Vegas.Browser;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace CalsaVel.Vegas.UnifiedExplorer
{
	/// <summary>
	/// Interaction logic for VegasHubBrowser.xaml
	/// </summary>
	public partial class VegasHubBrowser : Window
	{
		public static string LRZ(string id)
		{
			// Prefixes the id, so LRZ("Title") looks up "HubExplorer.Title".
			return Vegas.LRZ("HubExplorer." + id);
		}

		private Vegas Vegas { get; } = DomainManager.VegasDomainManager.GetVegas();

		private string Url { get; set; }

		private int HelpId { get; set; }

		private SolidColorBrush BackgroundColor { get; set; }

		private System.Drawing.Color DefaultBackgroundColor { get; set; }

		public VegasHubBrowser(string title, string url, int helpId)
		{
			this.InitializeComponent();
			this.Title = title;
			this.Url = url;
			this.HelpId = helpId;
			this.BackgroundColor = this.Resources["ColorBG"] as SolidColorBrush;
			this.DefaultBackgroundColor = this.SolidColorBrushToDrawingColor(this.Resources["ColorBG"] as SolidColorBrush);
			// InitializeAsync is async void: the constructor returns before setup ends and never
			// sees its outcome.
			this.InitializeAsync();
		}

		void NavigateTo(string url)
		{
			// The null-conditional calls make this do nothing until CoreWebView2 exists.
			this.WebBrowser?.CoreWebView2?.Navigate(url);
		}

		System.Drawing.Color SolidColorBrushToDrawingColor(System.Windows.Media.SolidColorBrush br)
		{
			return System.Drawing.Color.FromArgb(br.Color.A, br.Color.R, br.Color.G, br.Color.B);
		}

		async void InitializeAsync()
		{
			Browser.WebView2Runtime webViewServices = new Browser.WebView2Runtime(this.Vegas, this.Title);

			if (webViewServices.EnsureWebView2RuntimeAvailable(this))
			{
				// The handler is attached before EnsureCoreWebView2Async so the completion event
				// cannot be missed.
				this.WebBrowser.CoreWebView2InitializationCompleted += CoreWebView2InitializationCompleted;

				try
				{
					string CacheFolder = await webViewServices.GetCacheFolder();
					// The cache folder is given twice, as a --user-data-dir argument and as
					// userDataFolder below.
					var options = new Microsoft.Web.WebView2.Core.CoreWebView2EnvironmentOptions($"--user-data-dir=\"{CacheFolder}\"");
					var env = await Microsoft.Web.WebView2.Core.CoreWebView2Environment.CreateAsync(userDataFolder: CacheFolder, options: options);

					await this.WebBrowser.EnsureCoreWebView2Async(env);
				}
				catch (Exception e)
				{
				}
			}
		}

		private void CoreWebView2InitializationCompleted(object sender, Microsoft.Web.WebView2.Core.CoreWebView2InitializationCompletedEventArgs e)
		{
			if (e.IsSuccess)
			{
				this.WebBrowser.CoreWebView2.Settings.IsStatusBarEnabled = false;
				this.WebBrowser.CoreWebView2.Settings.AreDefaultContextMenusEnabled = false;
				this.WebBrowser.CoreWebView2.Settings.AreBrowserAcceleratorKeysEnabled = false;

				// Navigation waits for this point because CoreWebView2 exists only after
				// successful initialization.
				this.NavigateTo(this.Url);
			}
		}

		private void OnClose(object sender, EventArgs e)
		{
			if (this.WebBrowser != null)
			{
				this.WebBrowser.Dispose();
			}
		}

		private void Grid_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if( e.Key == System.Windows.Input.Key.F1)
			{
				// Marking the event handled stops F1 from being processed further up the tree.
				e.Handled = true;
				this.Vegas.ShowContextHelp(this.HelpId);
			}
		}
	}
}
