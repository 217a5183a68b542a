/*
 * Keeps the view menu's radio-style check marks for the listing style and for the sort field and
 * direction, and passes each choice on to FileSystemWrapper.ContentView. A view click checks its
 * entry through SwitchView and then switches the content view. A sort click builds the field and
 * direction from the clicked entry plus the current marks, redraws the marks through
 * UpdateViewMenu and then sorts through NotifySortBy. The two public methods only set marks, so
 * other code can bring the menu in line with the view without sorting or switching.
 */
using static CalsaVel.Vegas.UnifiedExplorer.ExplorerUserControl.Windows;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using CalsaVel.Vegas.Browser;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    /// <summary>
    /// Interaction logic for FileSystemViewMenu.xaml
    /// </summary>
    public partial class FileSystemViewMenu : Menu
    {
        public FileSystemViewMenu()
        {
            this.DataContext = this;

            InitializeComponent();

            this.ToolTip = "UnifiedExplorer.Navigation.ToolTip.View".LRZ();
        }

        private void ListViewMenuItem_Click(object sender, RoutedEventArgs e)
        {
            SwitchView(ListViewStyle.List);
            FileSystemWrapper.ContentView.SwitchView(ListViewStyle.List);
        }

        private void DetailsViewMenuItem_Click(object sender, RoutedEventArgs e)
        {
            SwitchView(ListViewStyle.Detail);
            FileSystemWrapper.ContentView.SwitchView(ListViewStyle.Detail);
        }

        private void ThumbViewMenuItem_Click(object sender, RoutedEventArgs e)
        {
            SwitchView(ListViewStyle.Thumbnail);
            FileSystemWrapper.ContentView.SwitchView(ListViewStyle.Thumbnail);
        }


        /// <summary>
        /// Sets the check marks to match a sort field and direction given as tag strings. A field
        /// that matches no entry's tag, including null, leaves the field marks untouched, and a
        /// direction equal to neither the Ascending nor the Descending tag leaves the direction
        /// marks untouched.
        /// </summary>
        public void UpdateViewMenu(string sortBy, string sortDirection)
        {
            // SortBy
            var sortByItems = SortBy.Items.OfType<MenuItem>().ToList();
            var sortByMenuItem = sortByItems.FirstOrDefault(item => item.Tag?.ToString() == sortBy);
            if (sortByMenuItem != null)
            {
                // Reset all other items to "unchecked"
                sortByItems.Where(item => item != SortShowMore && item != Ascending && item != Descending).ToList().ForEach(item =>
                {
                    item.IsChecked = false;
                });

                sortByMenuItem.IsChecked = true;
            }
            // Ascending/Descending 
            if (Ascending.Tag.ToString() == sortDirection)
            {
                Ascending.IsChecked = true;
                Descending.IsChecked = false;
            }
            else if (Descending.Tag.ToString() == sortDirection)
            {
                Ascending.IsChecked = false;
                Descending.IsChecked = true;
            }
        }

        /// <summary>
        /// Exactly one of the three view entries ends up checked for List, Detail or Thumbnail; any
        /// other style leaves all three as they were.
        /// </summary>
        public void SwitchView(ListViewStyle view)
        {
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

        /// <summary>
        /// SortBy reads the content view's SortDirection flag and then inverts it, so the chosen
        /// direction is written to the flag first, as SetDefaultSort does with the saved one.
        /// </summary>
        private void NotifySortBy(string sortBy, string sortDirection)
        {
            // make call
            FileSystemWrapper.ContentView.SortDirection = sortDirection == Descending.Tag.ToString();
            // Any direction other than the Descending tag, including null, sets the flag to false
            // before the sort runs.
            FileSystemWrapper.ContentView.SortBy(sortBy);
        }

        private void RadioMenuItem_Click(object sender, RoutedEventArgs e)
        {
            if (sender is MenuItem clickedItem)
            {
                string sortBy = clickedItem.Tag.ToString();
                // The direction starts as whichever direction entry is checked now, so picking a
                // new field keeps the current direction.
                string sortDirection = Ascending.IsChecked ? Ascending.Tag.ToString() : Descending.Tag.ToString();
                var itemsList = SortBy.Items.OfType<MenuItem>().ToList();
                var otherItemsList = itemsList.Where(item => item != SortShowMore && item != Ascending && item != Descending && item.Tag != null).ToList();

                // When a direction entry was clicked, its tag becomes the direction and the field
                // comes from the first checked field entry with a tag, or null if none is checked.
                // For example, with an entry tagged "Name" checked and Descending clicked, sortBy
                // becomes "Name" and sortDirection becomes "Descending"; a field click falls
                // through to default and keeps the pair built above.
                switch (clickedItem.Tag as string)
                {
                    case "Ascending":
                        sortBy = otherItemsList.FirstOrDefault(item => item.IsChecked)?.Tag.ToString();
                        sortDirection = clickedItem.Tag.ToString();
                        break;

                    case "Descending":
                        sortBy = otherItemsList.FirstOrDefault(item => item.IsChecked)?.Tag.ToString();
                        sortDirection = clickedItem.Tag.ToString();
                        break;

                    default:
                        break;                    
                }

                UpdateViewMenu(sortBy, sortDirection);
                NotifySortBy(sortBy, sortDirection);
            }
        }
    }
}
