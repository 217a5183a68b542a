/*
 * A filter menu that owns a VideoSearchFilter and raises FilterChanged once, when the menu closes
 * after any filter change, instead of on each property change.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    public partial class VideoSearchFilterMenu : Menu
    {
        public VideoSearchFilter Filter { get; } = new VideoSearchFilter();

        public event Action FilterChanged;

        public VideoSearchFilterMenu()
        {
            DataContext = this;

            InitializeComponent();
            // Any filter notification, including the computed IsDefault, marks the menu dirty
            // until the next close.
            Filter.PropertyChanged += (s, e) => _isDirty = true;
        }

        bool _isDirty = false;
        private void FilterMenu_Closed(object sender, RoutedEventArgs e)
        {
            if (_isDirty)
            {
                FilterChanged?.Invoke();
                _isDirty = false;
            }
        }
    }
}
