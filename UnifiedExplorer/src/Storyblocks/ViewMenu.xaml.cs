/*
 * A view menu for choosing list, details or thumbnail layout. Each click handler first updates the
 * checkmarks through SwitchView, then tells the ContentView given to the constructor to switch its
 * layout. SwitchView only sets the checkmarks, so calling it directly changes the marks without
 * changing the content view.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CalsaVel.Vegas;
using static CalsaVel.Vegas.UnifiedExplorer.ExplorerUserControl.Windows;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    public partial class ViewMenu : Menu
    {
        ContentView _contentView = null;

        public ViewMenu(ContentView contentView)
        {
            _contentView = contentView;
            DataContext = this;
            
            InitializeComponent();
            // The localized tooltip is set after InitializeComponent, so it replaces any tooltip
            // the XAML assigns.
            ToolTip = Vegas.LRZ("UnifiedExplorer.Navigation.ToolTip.View");
        }

        private void ListViewMenuItem_Click(object sender, RoutedEventArgs e)
        {
            SwitchView(ListViewStyle.List);
            _contentView.SwitchView(ListViewStyle.List);
        }

        private void DetailsViewMenuItem_Click(object sender, RoutedEventArgs e)
        {
            SwitchView(ListViewStyle.Detail);
            _contentView.SwitchView(ListViewStyle.Detail);
        }

        private void ThumbViewMenuItem_Click(object sender, RoutedEventArgs e)
        {
            SwitchView(ListViewStyle.Thumbnail);
            _contentView.SwitchView(ListViewStyle.Thumbnail);
        }

        public void SwitchView(ListViewStyle view)
        {
            // Exactly one item ends checked for each of the three known styles; any other
            // ListViewStyle value leaves all checkmarks unchanged.
            if (view == ListViewStyle.List)
            {
                ListViewMenuItem.IsChecked = true;
                DetailsViewMenuItem.IsChecked = false;
                ThumbViewMenuItem.IsChecked = false;
            }

            if (view == ListViewStyle.Detail)
            {
                ListViewMenuItem.IsChecked = false;
                DetailsViewMenuItem.IsChecked = true;
                ThumbViewMenuItem.IsChecked = false;
            }

            if (view == ListViewStyle.Thumbnail)
            {
                ListViewMenuItem.IsChecked = false;
                DetailsViewMenuItem.IsChecked = false;
                ThumbViewMenuItem.IsChecked = true;
            }
        }
    }
}
