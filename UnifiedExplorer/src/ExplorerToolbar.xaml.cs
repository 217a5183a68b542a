/*
 * Runs the explorer toolbar: a recent-folder list built from the selected item's parent chain,
 * breadcrumb buttons, a location text box that navigates when editing ends, a command to step up
 * one folder, and localized tooltips. Navigation requests go through the shared Windows.Navigation
 * object. The constructor registers this instance as Windows.Toolbar, so other code can push each
 * new selection in through RefreshRecentFolder and LocationTextBox. The control is its own
 * DataContext and raises PropertyChanged for ViewMenu, and HasViewMenu is re-announced whenever
 * ViewMenu changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using Windows = CalsaVel.Vegas.UnifiedExplorer.ExplorerUserControl.Windows;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public partial class ExplorerToolbar : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Root-first chain of folders down to the current selection, exposed for binding; it is
        /// filled only by RefreshRecentFolder, after FolderItems is complete.
        /// </summary>
        public ObservableCollection<ExplorerItem> RecentFolderItems { get; private set; }
        /// <summary>
        /// Working list that UpdateRecentFolder builds; the previous-folder CanExecute check counts
        /// this list, not the bound collection.
        /// </summary>
        private LinkedList<ExplorerItem> FolderItems { get; set; }

        /// <summary>
        /// Must run before InitializeComponent so bindings and handlers find non-null collections.
        /// </summary>
        private void InitRecentFolder()
        {
            this.RecentFolderItems = new ObservableCollection<ExplorerItem>();
            this.FolderItems = new LinkedList<ExplorerItem>();
        }

        /// <summary>
        /// Rebuilds both lists from scratch, so earlier selections leave nothing behind. Example:
        /// selecting folder B inside A on drive C yields C, A, B; selecting a file inside B yields
        /// the same list, because files are skipped.
        /// </summary>
        public void RefreshRecentFolder(ExplorerItem selectedItem)
        {
            this.FolderItems.Clear();
            this.RecentFolderItems.Clear();

            UpdateRecentFolder(selectedItem);

            // Copies only once the chain is complete; each Add raises a collection change for
            // bound views.
            foreach (var item in this.FolderItems)
            {
                this.RecentFolderItems.Add(item);
            }
        }

        /// <summary>
        /// Recurses through Parent until null. AddFirst places each ancestor before its children,
        /// so the root ends up first. The recursion depth equals the item's depth in the hierarchy.
        /// </summary>
        private void UpdateRecentFolder(ExplorerItem selectedItem)
        {
            if (selectedItem == null)
            {
                return;
            }

            // Non-folder items are left out, but their parents are still visited.
            if (selectedItem.IsFolder)
            {
                this.FolderItems.AddFirst(selectedItem);
            }

            this.UpdateRecentFolder(selectedItem.Parent);
        }

        private void RecentFolderItem_Click(object sender, RoutedEventArgs e)
        {
            // The clicked entry comes from OriginalSource, and its DataContext is expected to be
            // the ExplorerItem to select.
            var item = e.OriginalSource as MenuItem;
            var explorerItem = item.DataContext as ExplorerItem;

            Windows.Navigation.SelectExplorerItem(explorerItem);
        }

        #region Location

        /// <summary>
        /// Takes only a sender, so it is not a WPF TextChanged handler. Navigation happens only
        /// when the focus and key handlers below call it, not as characters are typed or when Text
        /// is set from code.
        /// </summary>
        private void LocationTextBox_TextChanged(object sender)
        {
            Windows.Navigation.NavigateToAsync(this.LocationTextBox.Text);
        }

        private void LocationTextBox_LostFocus(object sender, RoutedEventArgs e)
        {
            // Brings the breadcrumbs back when the text box loses focus, then navigates to
            // whatever was typed.
            this.BreadcrumbsItemsControl.Visibility = System.Windows.Visibility.Visible;
            this.LocationTextBox_TextChanged(sender);
        }

        private void LocationTextBox_LostKeyboardFocus(object sender, System.Windows.Input.KeyboardFocusChangedEventArgs e)
        {
            this.LocationTextBox_TextChanged(sender);
        }

        private void LocationTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Enter pressed
                case Key.Return:
                    {
                        this.LocationTextBox_TextChanged(sender);
                        // Marks Enter as handled so it is not routed further; other keys pass
                        // through untouched.
                        e.Handled = true;
                        break;
                    }
            }
        }

        #endregion

        #region RecentFolder

        private void PreviousRecentFolderCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when the chain holds at least two folders, that is, when a folder
            // exists above the deepest one.
            e.CanExecute = this.FolderItems.Count > 1;
        }

        private void PreviousRecentFolderExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            try
            {
                // The second-to-last entry is the folder above the deepest one; with C, A, B this
                // selects A. Any exception, such as an out-of-range index, is swallowed, so the
                // command then does nothing.
                var item = this.RecentFolderItems.ElementAt(this.RecentFolderItems.Count - 2);
                Windows.Navigation.SelectExplorerItem(item);
            }
            catch (Exception) { }
        }

        #endregion

        #region Breadcrumbs

        /// <summary>
        /// The IBeam cursor shows that clicking here turns the breadcrumbs into an editable path.
        /// </summary>
        private void DismissBorder_MouseEnter(object sender, MouseEventArgs e)
        {
            (sender as Rectangle).Cursor = Cursors.IBeam;
        }

        private void DismissBorder_MouseLeave(object sender, MouseEventArgs e)
        {
            (sender as Rectangle).Cursor = Cursors.Arrow;

        }

        private void DismissBorder_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Swaps the breadcrumbs for the text box. Focus followed by SelectAll means typing
            // replaces the whole path at once.
            this.BreadcrumbsItemsControl.Visibility = System.Windows.Visibility.Collapsed;
            this.LocationTextBox.Visibility = System.Windows.Visibility.Visible;
            this.LocationTextBox.Focus();
            this.LocationTextBox.SelectAll();
        }

        /// <summary>
        /// Maps vertical wheel motion to horizontal scrolling. Delta is positive when the wheel
        /// rolls up, so an offset of 300 with a Delta of 120 becomes 180, which moves the view
        /// left.
        /// </summary>
        private void BreadcrumbsScrollViewer_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            (sender as ScrollViewer).ScrollToHorizontalOffset((sender as ScrollViewer).HorizontalOffset - e.Delta);
        }

        private void BreadcrumbsButton_Click(object sender, RoutedEventArgs e)
        {
            var button = sender as Button;
            // Each breadcrumb button's DataContext is the ExplorerItem it stands for.
            var explorerItem = button.DataContext as ExplorerItem;

            Windows.Navigation.SelectExplorerItem(explorerItem);
        }


        #endregion

        #region ToolTips

        /// <summary>
        /// Needs the named buttons, so it must run after InitializeComponent.
        /// </summary>
        private void InitToolTip()
        {
            this.BrowseBack.ToolTip = Vegas.LRZ("UnifiedExplorer.Navigation.ToolTip.BrowseBack");
            this.BrowseForward.ToolTip = Vegas.LRZ("UnifiedExplorer.Navigation.ToolTip.BrowseForward");
            this.PreviousPage.ToolTip = Vegas.LRZ("UnifiedExplorer.Navigation.ToolTip.PreviousPage");
            this.Refresh.ToolTip = Vegas.LRZ("UnifiedExplorer.Navigation.ToolTip.Refresh");
            this.AutoPlay.ToolTip = Vegas.LRZ("UnifiedExplorer.Navigation.ToolTip.AutoPlay");
        }
        #endregion

        #region constructor

        /// <summary>
        /// Order matters: the forwarding handler is attached first so no ViewMenu change is missed,
        /// the collections exist before XAML bindings are created, and the instance is registered
        /// in Windows.Toolbar last, once fully built.
        /// </summary>
        public ExplorerToolbar()
        {
            this.PropertyChanged += ForwardPropertyNotifications;

            this.InitRecentFolder();

            InitializeComponent();
            this.InitToolTip();

            this.DataContext = this;

            Windows.Toolbar = this;
        }

        #endregion

        #region INotifyPropertyChanged implemtation

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string memberName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
        }

        private void SetAndNotifyProperty<T>(ref T prop, T value, [CallerMemberName] string propertyName = "")
        {
            // Raises nothing when the value is unchanged, so assigning the same menu again fires
            // no events.
            if (!EqualityComparer<T>.Default.Equals(prop, value))
            {
                prop = value;
                this.NotifyPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// HasViewMenu is computed from ViewMenu and has no setter, so its change is announced here
        /// each time ViewMenu changes.
        /// </summary>
        private void ForwardPropertyNotifications(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(ViewMenu):
                    this.NotifyPropertyChanged(nameof(HasViewMenu));
                    break;
            }
        }

        #endregion

        #region ViewMenu

        private Menu _viewMenu;

        public Menu ViewMenu
        {
            get { return this._viewMenu; }
            set { this.SetAndNotifyProperty(ref this._viewMenu, value); }
        }

        /// <summary>
        /// False when the current content view offers no view menu.
        /// </summary>
        public bool HasViewMenu => this.ViewMenu != null;

        #endregion

        private void RefreshView_Click(object sender, RoutedEventArgs e)
        {
            Windows.Navigation.RefreshTreeView(null);
        }
    }
}
