/*
 * Static registry that maps each IconType to a packaged image URI and to a XAML DataTemplate, plus
 * a factory that pairs the two into Icon instances. Both tables are filled lazily on the first
 * Request. Each Create method returns early once its table holds entries, so repeated calls do
 * nothing. The category types reuse the image of their parent media type but have their own XAML
 * templates.
 */
using System;
using System.Collections.Generic;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    static class Icons
    {
        private static Dictionary<IconType, Uri> _iconsLarge = new Dictionary<IconType, Uri>();
        private static Dictionary<IconType, System.Windows.DataTemplate> _xamlIcons = new Dictionary<IconType, System.Windows.DataTemplate>();

        public static void CreateDefaultIcons()
        {
            // The emptiness check makes repeated calls, including the ones Request makes each
            // time, return without adding anything.
            if (_iconsLarge.Count != 0)
                return;

            _iconsLarge.Add(IconType.Root, GetLocalRessource("Images/thumb_explorer_stock_content.png"));
            _iconsLarge.Add(IconType.Video, GetLocalRessource("Images/thumb_explorer_stock_video.png"));
            _iconsLarge.Add(IconType.Audio, GetLocalRessource("Images/thumb_explorer_stock_audio.png"));
            _iconsLarge.Add(IconType.Downloads, GetLocalRessource("Images/thumb_explorer_stock_downloads.png"));
            _iconsLarge.Add(IconType.DownloadsVideo, GetLocalRessource("Images/thumb_explorer_stock_downloads_video.png"));
            _iconsLarge.Add(IconType.DownloadsAudio, GetLocalRessource("Images/thumb_explorer_stock_downloads_audio.png"));
            _iconsLarge.Add(IconType.VideoItem, GetLocalRessource("Images/thumb_video.png"));
            _iconsLarge.Add(IconType.AudioItem, GetLocalRessource("Images/thumb_audio.png"));

            // Category icon types reuse the video and audio images; only their XAML templates
            // differ.
            _iconsLarge.Add(IconType.Footage, GetLocalRessource("Images/thumb_explorer_stock_video.png"));
            _iconsLarge.Add(IconType.MotionBackground, GetLocalRessource("Images/thumb_explorer_stock_video.png"));
            _iconsLarge.Add(IconType.Music, GetLocalRessource("Images/thumb_explorer_stock_audio.png"));
            _iconsLarge.Add(IconType.SoundEffects, GetLocalRessource("Images/thumb_explorer_stock_audio.png"));
        }

        private static Uri GetLocalRessource(string relativePath)
        {
            return new Uri("pack://application:,,,/UnifiedExplorer;component/" + relativePath);
        }

        /// <summary>
        /// Templates are looked up by key in the Explorer resource dictionary; the as-cast stores
        /// null for an entry that is not a DataTemplate.
        /// </summary>
        public static void CreateXamlIcons()
        {
            if (_xamlIcons.Count != 0)
                return;

            _xamlIcons.Add(IconType.Root, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_stock_content"] as System.Windows.DataTemplate);
            _xamlIcons.Add(IconType.Video, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_stock_video"] as System.Windows.DataTemplate);
            _xamlIcons.Add(IconType.Audio, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_stock_audio"] as System.Windows.DataTemplate);
            _xamlIcons.Add(IconType.Downloads, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_stock_downloads"] as System.Windows.DataTemplate);
            _xamlIcons.Add(IconType.DownloadsVideo, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_stock_downloads_video"] as System.Windows.DataTemplate);
            _xamlIcons.Add(IconType.DownloadsAudio, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_stock_downloads_audio"] as System.Windows.DataTemplate);
            _xamlIcons.Add(IconType.VideoItem, ExplorerUserControl.Windows.Explorer.Resources["ic_video_type"] as System.Windows.DataTemplate);
            _xamlIcons.Add(IconType.AudioItem, ExplorerUserControl.Windows.Explorer.Resources["ic_audio_type"] as System.Windows.DataTemplate);

            _xamlIcons.Add(IconType.Footage, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_stock_footage"] as System.Windows.DataTemplate);
            _xamlIcons.Add(IconType.MotionBackground, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_stock_motion_background"] as System.Windows.DataTemplate);
            _xamlIcons.Add(IconType.Music, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_stock_music"] as System.Windows.DataTemplate);
            _xamlIcons.Add(IconType.SoundEffects, ExplorerUserControl.Windows.Explorer.Resources["ic_explorer_stock_sfx"] as System.Windows.DataTemplate);
        }

        /// <summary>
        /// The type must be in both tables, or the dictionary indexer throws KeyNotFoundException.
        /// Each call returns a new Icon, so thumbnail caching is per instance. A null thumbnailUrl
        /// means the default large icon is never replaced.
        /// </summary>
        public static Icon Request(IconType type, string thumbnailUrl = null)
        {
            CreateDefaultIcons();
            CreateXamlIcons();

            return new Icon(_xamlIcons[type], _iconsLarge[type], thumbnailUrl);
        }
    }
}
