/*
 * Code-behind for the plugin list, which switches between a thumbnail style, a narrow list style
 * and a wrapping list style. PluginsStyle is computed from the view style in the dialog settings
 * and from the list's current width. PropertyChanged for PluginsStyle is raised whenever either
 * input changes in a way that could alter the result, so bindings re-read it. Selection changes
 * are forwarded as a PluginInfo through SelectedPluginChanged.
 */
using CalsaVel.Vegas.PluginManager.Model;
using CalsaVel.Vegas.PluginManager.Wrapper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CalsaVel.Vegas.PluginManager.View
{
    /// <summary>
    /// Interaction logic for Plugins.xaml
    /// </summary>
    public partial class Plugins : UserControl, INotifyPropertyChanged
    {
        private PluginManagerConfig _config;

        /// <summary>
        /// Width below which list mode uses the plain list style instead of the wrapping one.
        /// </summary>
        private static readonly int _listViewStyleWidthThreshold = 400;

        public Plugins(PluginManagerConfig config)
        {
            _config = config;
            _config.DialogSettings.PropertyChanged += OnDialogSettingsPropertyChanged;
            InitializeComponent();
        }

        public Style PluginsStyle
        {
            get
            {
                if (_config.DialogSettings.PluginsViewStyle == ViewStyle.List)
                {
                    // Example: in list mode a list 350 wide gets ListViewListStyle, and one 400 or
                    // wider gets WrapListViewListStyle. Thumb mode ignores the width entirely.
                    if (PluginListView.ActualWidth < _listViewStyleWidthThreshold)
                    {
                        return this.Resources["ListViewListStyle"] as Style;
                    }
                    else
                    {
                        return this.Resources["WrapListViewListStyle"] as Style;
                    }
                }
                else
                {
                    return this.Resources["ThumbViewListStyle"] as Style;
                }
            }
        }

        public int ThumbnailWidth { get => 112; }

        public int ThumbnailHeight { get => 63; }

        public event Action<PluginInfo> SelectedPluginChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnDialogSettingsPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(DialogSettings.PluginsViewStyle):
                    NotifyPropertyChanged(nameof(PluginsStyle));
                    break;
            }
        }

        private void PluginListView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The XOR is true only when the width crosses the threshold, for example 390 to 410 or
            // 420 to 380. A resize from 420 to 500 keeps the same style and raises nothing.
            if ((e.PreviousSize.Width < _listViewStyleWidthThreshold) ^ (e.NewSize.Width < _listViewStyleWidthThreshold))
            {
                NotifyPropertyChanged(nameof(PluginsStyle));
            }
        }

        private void HorizontalScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                // A positive Delta (wheel rolled forward) moves the view left by 48 units,
                // whatever the size of Delta. Marking the event handled stops the normal wheel
                // handling from also running.
                int direction = (e.Delta > 0) ? -1 : 1;
                scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset + (direction * 48));
                e.Handled = true;
            }
        }

        private void PluginListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A selected item that is not a PluginInfo, or an empty selection, is reported as
            // null.
            SelectedPluginChanged?.Invoke(PluginListView.SelectedItem as PluginInfo);
        }
    }
}
