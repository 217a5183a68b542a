/*
 * Icon contract for an item: a default large bitmap, large and small icons handed back through
 * completion callbacks, an optional XAML icon template, and a way to clear pending thumbnail jobs.
 */
using static CalsaVel.Vegas.UnifiedExplorer.ExplorerUserControl;
using CalsaVel.RaldaVo.MediaInfo;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public interface IExplorerItemIcon
    {
        void ClearPendingThumbnailJobs();
        BitmapSource GetDefaultIconLarge();
        void LoadIconLarge(Action<BitmapSource> completed);
        void LoadIconSmall(Action<BitmapSource> completed);

        DataTemplate GetXamlIcon();
    }
}
