/*
 * Supplies icons for explorer nodes in three forms: bitmap images from packed resources, XAML data
 * templates from the explorer control's resources, and thumbnails for media nodes. The two static
 * tables are filled on first use and shared by every instance. Media nodes get their images
 * asynchronously. The load method stores the caller's callback and starts a request with the file
 * system or the icon loader. Later, the private IconLoaded or LargeIconLoaded handler passes the
 * image to the stored callback under the same lock. Other node types get their default image
 * synchronously.
 */
using System.Collections.Generic;
using CalsaVel.Vegas.UnifiedExplorer;
using System.Windows.Media.Imaging;
using CalsaVel.RaldaVo.FileExplorer;
using System;
using CalsaVel.Vegas.UnifiedExplorer.Storyblocks;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    /// <summary>
    /// One instance serves one file system node. It holds at most one pending large callback and
    /// one pending small callback, and a newer request replaces the older one.
    /// </summary>
    class ExplorerItemIcon : IExplorerItemIcon
    {
        private FileIconsLoader m_iconLoader;
        private FileSystemNode m_fsNode;

        public static void CreateDefaultIcons()
        {
            // A non-empty table means it was already filled, so later calls return at once and
            // avoid duplicate-key errors from Add.
            if (m_IconsLarge.Count != 0) { return; }
            m_IconsLarge.Add(FileSystemNodeType.MyComputerFolder, GetLocalRessource("Images/thumb_explorer.png"));
            m_IconsLarge.Add(FileSystemNodeType.ThisPC, GetLocalRessource("Images/thumb_explorer_this_pc.png"));
            m_IconsLarge.Add(FileSystemNodeType.Favorites, GetLocalRessource("Images/thumb_explorer_favorites.png"));
            m_IconsLarge.Add(FileSystemNodeType.Libraries, GetLocalRessource("Images/thumb_explorer_library.png"));
            m_IconsLarge.Add(FileSystemNodeType.Recent, GetLocalRessource("Images/thumb_explorer_recent.png"));
            m_IconsLarge.Add(FileSystemNodeType.Network, GetLocalRessource("Images/thumb_explorer_network.png"));
            m_IconsLarge.Add(FileSystemNodeType.NetworkDrive, GetLocalRessource("Images/thumb_explorer_network_drive.png"));
            m_IconsLarge.Add(FileSystemNodeType.NetworkShare, GetLocalRessource("Images/thumb_explorer_network_drive.png"));
            m_IconsLarge.Add(FileSystemNodeType.LocalDrive, GetLocalRessource("Images/thumb_explorer_drive.png"));
            m_IconsLarge.Add(FileSystemNodeType.Device, GetLocalRessource("Images/thumb_explorer_device.png"));
            m_IconsLarge.Add(FileSystemNodeType.RemovableDrive, GetLocalRessource("Images/thumb_explorer_disc_drive.png"));
            m_IconsLarge.Add(FileSystemNodeType.Directory, GetLocalRessource("Images/thumb_explorer_folder.png"));
            m_IconsLarge.Add(FileSystemNodeType.Medium, GetLocalRessource("Images/thumb_video.png"));
        }

        private static Uri GetLocalRessource(string relativePath)
        {
            // Builds a WPF pack URI that resolves the relative path as a resource of the
            // UnifiedExplorer assembly, so the image is read from the assembly rather than from
            // disk.
            return new Uri("pack://application:,,,/UnifiedExplorer;component/" + relativePath);
        }

        public static void CreateXamlIcons()
        {
            // Requires the explorer control's resources to be available. A key that is missing or
            // is not a DataTemplate is stored as null rather than throwing.
            if (m_XamlIcons.Count != 0) { return; }
            m_XamlIcons.Add(FileSystemNodeType.MyComputerFolder, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer"] as System.Windows.DataTemplate);
            m_XamlIcons.Add(FileSystemNodeType.ThisPC, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_this_pc"] as System.Windows.DataTemplate);
            m_XamlIcons.Add(FileSystemNodeType.Favorites, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_favorites"] as System.Windows.DataTemplate);
            m_XamlIcons.Add(FileSystemNodeType.Libraries, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_library"] as System.Windows.DataTemplate);
            m_XamlIcons.Add(FileSystemNodeType.Recent, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_recent"] as System.Windows.DataTemplate);
            m_XamlIcons.Add(FileSystemNodeType.Network, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_network"] as System.Windows.DataTemplate);
            m_XamlIcons.Add(FileSystemNodeType.NetworkDrive, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_network_drive"] as System.Windows.DataTemplate);
            m_XamlIcons.Add(FileSystemNodeType.NetworkShare, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_network_drive"] as System.Windows.DataTemplate);
            m_XamlIcons.Add(FileSystemNodeType.LocalDrive, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_drive"] as System.Windows.DataTemplate);
            m_XamlIcons.Add(FileSystemNodeType.Device, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_device"] as System.Windows.DataTemplate);
            m_XamlIcons.Add(FileSystemNodeType.RemovableDrive, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_disc_drive"] as System.Windows.DataTemplate);
            m_XamlIcons.Add(FileSystemNodeType.Directory, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_folder"] as System.Windows.DataTemplate);
            m_XamlIcons.Add(FileSystemNodeType.Medium, ExplorerUserControl.Windows.Explorer.Resources["small_image_icon"] as System.Windows.DataTemplate);
        }

        public static Uri GetDefaultIconFilePath(FileSystemNodeType type)
        {
            CreateDefaultIcons();

            Uri fileName;
            // A type with no entry falls back to the plain folder image; this covers any type not
            // listed in CreateDefaultIcons.
            if (m_IconsLarge.TryGetValue(type, out fileName))
            {
                return (Uri)fileName;
            }
            return GetLocalRessource("Images/thumb_explorer_folder.png");
        }

        /// <summary>
        /// These tables are shared across instances, keyed by node type, and filled once by the
        /// Create methods.
        /// </summary>
        private static Dictionary<FileSystemNodeType, Uri> m_IconsLarge = new Dictionary<FileSystemNodeType, Uri>();
        private static Dictionary<FileSystemNodeType, System.Windows.DataTemplate> m_XamlIcons = new Dictionary<FileSystemNodeType, System.Windows.DataTemplate>();

        public ExplorerItemIcon(FileIconsLoader iconLoader, FileSystemNode fsNode)
        {
            m_iconLoader = iconLoader;
            m_fsNode = fsNode;
        }

        /// <summary>
        /// For media nodes the result arrives later through LargeIconLoaded. For other types the
        /// callback runs immediately on the calling thread with the default image.
        /// </summary>
        void IExplorerItemIcon.LoadIconLarge(Action<BitmapSource> completed)
        {
            lock (this)
            {
                if (m_fsNode.SpecialType == FileSystemNodeType.Medium)
                {
                    // Stored before the request starts so that LargeIconLoaded has a callback to
                    // invoke when the thumbnail is ready.
                    CompletedIconLargeLoaded = completed;

                    // Cache, Cloud and Provider are passed as the allowed thumbnail sources.
                    m_fsNode.System.RequestThumbnail(m_fsNode.FullPath, new FileSystem.IconLoaded(LargeIconLoaded), new List<FileSystem.ThumbnailSource>()
                    {
                        FileSystem.ThumbnailSource.Cache,
                        FileSystem.ThumbnailSource.Cloud,
                        FileSystem.ThumbnailSource.Provider,
                    });
                }
                else
                {
                    completed((this as IExplorerItemIcon).GetDefaultIconLarge());
                }
            }
        }

        BitmapSource IExplorerItemIcon.GetDefaultIconLarge()
        {
            Uri icon = GetDefaultIconFilePath(m_fsNode.SpecialType);

            return new BitmapImage(icon);
        }

        private Action<BitmapSource> CompletedIconLargeLoaded { get; set; }

        private Action<BitmapSource> CompletedIconSmallLoaded { get; set; }

        /// <summary>
        /// Follows the same pattern as LoadIconLarge. A media node's own CustomIcon is used
        /// directly when present; otherwise the icon loader queue supplies the image.
        /// </summary>
        void IExplorerItemIcon.LoadIconSmall(Action<BitmapSource> completed)
        {
            lock (this)
            {
                if (m_fsNode.SpecialType == FileSystemNodeType.Medium)
                {
                    CompletedIconSmallLoaded = completed;

                    // In this branch the callback is stored but also called right away, so
                    // IconLoaded is not involved.
                    if (m_fsNode.CustomIcon != null)
                    {
                        completed(m_fsNode.CustomIcon);
                    }
                    else
                    {
                        m_iconLoader.AddWorkItem(m_fsNode.FullPath, false, new FileIconsLoader.IconLoaded(IconLoaded));
                    }
                }
                else
                {
                    Uri path = GetDefaultIconFilePath(m_fsNode.SpecialType);
                    BitmapImage img = new BitmapImage(path);
                    completed(img);
                }
            }
        }

        System.Windows.DataTemplate IExplorerItemIcon.GetXamlIcon()
        {
            CreateXamlIcons();
            // Unlike GetDefaultIconFilePath there is no fallback here: a node type missing from
            // the table throws KeyNotFoundException.
            return m_XamlIcons[m_fsNode.SpecialType];
        }

        /// <summary>
        /// Delegates to the node's file system; no path is passed with the call.
        /// </summary>
        public void ClearPendingThumbnailJobs()
        {
            m_fsNode.System.ClearThumbnailWorkItems();
        }

        /// <summary>
        /// The icon loader calls this when a small icon is ready. It takes the same lock as
        /// LoadIconSmall so that it sees the callback stored there.
        /// </summary>
        private void IconLoaded(string filename, BitmapSource img)
        {
            lock (this)
            {
                CompletedIconSmallLoaded(img);
            }
        }

        /// <summary>
        /// Counterpart of IconLoaded for large thumbnails requested through the file system.
        /// </summary>
        private void LargeIconLoaded(string filename, BitmapSource img)
        {
            lock (this)
            {
                CompletedIconLargeLoaded(img);
            }
        }
    }
}
