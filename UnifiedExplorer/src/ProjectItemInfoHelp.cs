/*
 * Supplies explorer icons for hub items: each VegasHubIcon pairs a relative bitmap path with a
 * XAML DataTemplate fetched by resource key from the explorer window's resources. VegasHubIcons
 * holds one shared icon per hub item kind. Large and small loads both build a BitmapImage from the
 * same path and hand it to the callback synchronously, so both sizes show the same image. The
 * template lookup runs in the constructor, so the explorer window's resources must exist before
 * the singleton is created.
 */
using CalsaVel.RaldaVo.FileExplorer;
using CalsaVel.Vegas;
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Drawing.Imaging;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

namespace CalsaVel.Vegas.UnifiedExplorer
{
	public class VegasHubIcon : IExplorerItemIcon
	{
		private string m_iconFilePath;

		private System.Windows.DataTemplate m_xamlIcon;

		public VegasHubIcon(string iconFilePath, string xamlIconRessourceName)
		{
			this.m_iconFilePath = iconFilePath;
			// The as cast leaves m_xamlIcon null when the key is missing or the resource is not a
			// DataTemplate, and GetXamlIcon then returns null.
			this.m_xamlIcon = ExplorerUserControl.Windows.Explorer.Resources[xamlIconRessourceName] as System.Windows.DataTemplate;
		}

		System.Windows.Media.Imaging.BitmapSource IExplorerItemIcon.GetDefaultIconLarge()
		{
			// A new BitmapImage is built on every call; nothing is cached between calls.
			return new System.Windows.Media.Imaging.BitmapImage(new System.Uri(this.m_iconFilePath, System.UriKind.Relative));
		}

		void IExplorerItemIcon.LoadIconLarge(System.Action<System.Windows.Media.Imaging.BitmapSource> completed)
		{
			lock (this)
			{
				// The callback runs synchronously on the calling thread while the lock on this
				// instance is held.
				completed(((IExplorerItemIcon)this).GetDefaultIconLarge());
			}
		}

		void IExplorerItemIcon.LoadIconSmall(System.Action<System.Windows.Media.Imaging.BitmapSource> completed)
		{
			lock (this)
			{
				string m_iconFilePath = this.m_iconFilePath;
				System.Uri uri = new System.Uri(m_iconFilePath, System.UriKind.Relative);
				System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage(uri);
				completed(bitmapImage);
			}
		}

		System.Windows.DataTemplate IExplorerItemIcon.GetXamlIcon()
		{
			return this.m_xamlIcon;
		}

		/// <summary>
		/// Loads finish synchronously, so no job is ever pending here.
		/// </summary>
		void IExplorerItemIcon.ClearPendingThumbnailJobs()
		{
		}
	}

	/// <summary>
	/// Singleton with one icon per hub item kind; AssetFile uses the generic unknown thumbnail and
	/// the ic_file template.
	/// </summary>
	internal class VegasHubIcons
	{
		public VegasHubIcon Root { get; } = new VegasHubIcon("Images/thumb_explorer.png", "ic_vegas_hub");
		public VegasHubIcon CollectionSet { get; } = new VegasHubIcon("Images/thumb_hub_collectionset.png", "ic_hub_collectionset");
		public VegasHubIcon Collection { get; } = new VegasHubIcon("Images/thumb_hub_collection.png", "ic_hub_collection");
		public VegasHubIcon AssetFile { get; } = new VegasHubIcon ("Images/thumb_unknown.png", "ic_file");
		public VegasHubIcon ProjectCollectionSet { get; } = new VegasHubIcon("Images/thumb_hub_project_collectionset.png", "ic_hub_project_collectionset");
		public VegasHubIcon ProjectCollection { get; } = new VegasHubIcon("Images/thumb_hub_project_collection.png", "ic_hub_project_collection");
		public VegasHubIcon VEGASContentCollection { get; } = new VegasHubIcon("Images/thumb_hub_stock_collection.png", "ic_hub_stock_collection");

		/// <summary>
		/// The private constructor leaves Instance as the only object of this type.
		/// </summary>
		private VegasHubIcons() { }

		public static VegasHubIcons Instance { get; private set; } = new VegasHubIcons();
	}
}
