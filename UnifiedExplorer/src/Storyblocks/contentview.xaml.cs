/*
 * Shows the children of the current explorer item in a list view that can use a list, detail or
 * thumbnail style. Setting CurrentItem clears the old item's pending thumbnail jobs, moves the
 * ChildEnumerationCompleted subscription to the new item, and refills ContentList from its
 * FileItems. ContentListView wraps that same collection for binding. Ctrl+wheel steps through the
 * styles and the thumbnail zoom levels, and the zoom level sets ThumbnailWidth, ThumbnailHeight
 * and ThumbnailViewItemSize through change notifications. Selection changes stop the preview and
 * may restart it, and typed letters or digits jump to a matching item.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using System.Collections.ObjectModel;
using WpfToolkit.Controls;
using System.Runtime.CompilerServices;
using static CalsaVel.Vegas.UnifiedExplorer.ExplorerUserControl.Windows;
using System.Windows.Threading;
using CalsaVel.Vegas.UnifiedExplorer.Localization;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks {
    public partial class ContentView : UserControl, INotifyPropertyChanged, IViewMenuProvider {
        public bool SortDirection {
            get { return (bool)GetValue (SortDirectionProperty); }
            set { SetValue (SortDirectionProperty, value); }
        }
        // Using a DependencyProperty as the backing store for SortDirection.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty SortDirectionProperty =
            DependencyProperty.Register ("SortDirection", typeof (bool), typeof (ContentView), new UIPropertyMetadata (false));

        #region Columns ContextMenu

        /// <summary>
        /// Walks the menu tree depth-first, descending into submenus, and sets the check mark on
        /// the leaf whose Tag text equals the header's Tag text. The break only ends the loop at
        /// the current level.
        /// </summary>
        private void Setup_VisibleColumnsContextMenu (GridViewColumn column, ItemCollection items) {
            GridViewColumnHeader header = column.Header as GridViewColumnHeader;
            foreach (var item in items) {
                if (item is MenuItem menuItem) {
                    if (menuItem.HasItems) {
                        Setup_VisibleColumnsContextMenu (column, menuItem.Items);
                    }
                    else {
                        // Both sides go through ?.ToString(), so a header and a menu item that
                        // both have a null Tag also count as a match (null == null).
                        if (header.Tag?.ToString () == menuItem.Tag?.ToString ()) {
                            // A hidden column is stored as width 0, the same rule
                            // VisibleColumnMenuItem_Click uses when it hides a column.
                            menuItem.IsChecked = column.Width != 0;
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs before the column menu opens and syncs every leaf's check state against each column
        /// of lvFiles' GridView, so the marks reflect widths changed elsewhere.
        /// </summary>
        private void Setup_VisibleColumnsContextMenu (object sender, ContextMenuEventArgs e) {
            ContextMenu contextMenu = (sender as Grid).ContextMenu;
            GridView gridView = lvFiles.View as GridView;
            foreach (var item in gridView.Columns) {
                GridViewColumn column = item as GridViewColumn;
                GridViewColumnHeader header = column.Header as GridViewColumnHeader;
                Setup_VisibleColumnsContextMenu (column, contextMenu.Items);
            }
        }

        /// <summary>
        /// Finds the column whose header Tag matches the clicked menu item's Tag and shows or hides
        /// only the first such column.
        /// </summary>
        private void VisibleColumnMenuItem_Click (object sender, RoutedEventArgs e) {
            GridView gridView = lvFiles.View as GridView;
            MenuItem menuItem = sender as MenuItem;
            foreach (var item in gridView.Columns) {
                GridViewColumn column = item as GridViewColumn;
                GridViewColumnHeader header = column.Header as GridViewColumnHeader;
                if (header.Tag?.ToString () == menuItem.Tag?.ToString ()) {
                    // NaN makes a WPF GridViewColumn size itself to its content, and 0 hides it.
                    // The menu item's IsChecked is read as the wanted visibility.
                    column.Width = menuItem.IsChecked ? Double.NaN : 0;
                    break;
                }
            }
        }

        #endregion


        #region ViewData
        /// <summary>
        /// Refilled in place by CreateListView, so bindings to ContentListView, which wraps this
        /// instance, keep working.
        /// </summary>
        public ObservableCollection<ExplorerItem> ContentList { get; set; }
        public ListCollectionView ContentListView { get; set; }
        #endregion


        #region IViewMenuProvider
        private ViewMenu _viewMenu;
        public Menu ViewMenu { get { return _viewMenu; } }
        #endregion



        #region IListViewItemSizeProvider Members

        public IItemSizeProvider ListViewItemSizeProvider { get; private set; }

        /// <summary>
        /// Adds a margin of 8 to the width and 48+6 to the height for the label area. At zoom 0 the
        /// thumbnail is 96x54, so the item is 104x108.
        /// </summary>
        public Size ThumbnailViewItemSize => new Size (ThumbnailWidth + 8, ThumbnailHeight + 48 + 6);
        #endregion

        private ExplorerItem _currentItem;
        public ExplorerItem CurrentItem {
            get { return _currentItem; }
            set {
                // Assigning the item that is already current does nothing, so the list is not
                // rebuilt and no thumbnail jobs are cleared.
                if (_currentItem == value) {
                    return;
                }
                // Both calls act on _currentItem, which still holds the old item here. They must
                // run before the assignment so the old item's jobs and event handler are released.
                ClearPendingThumbnailJobs ();
                DisconnectCurrentItem ();

                value.RaiseContentMediaInfoPriority ();

                _currentItem = value;
                CreateListView (_currentItem);
                ConnectCurrentItem ();
                NotifyPropertyChanged (nameof (CurrentItem));
            }
        }

        private void ConnectCurrentItem () {
            if (CurrentItem != null) {
                CurrentItem.ChildEnumerationCompleted += CurrentItem_ChildEnumerationCompleted;
            }
        }

        private void DisconnectCurrentItem () {
            if (CurrentItem != null) {
                CurrentItem.ChildEnumerationCompleted -= CurrentItem_ChildEnumerationCompleted;
            }
        }

        /// <summary>
        /// Rebuilds the list from the sender once the current item has finished enumerating its
        /// children, so children that arrive late are shown.
        /// </summary>
        private void CurrentItem_ChildEnumerationCompleted (object sender, EventArgs e) {
            ClearPendingThumbnailJobs ();
            CreateListView (sender as ExplorerItem);
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public ContentView () {
            ContentList = new ObservableCollection<ExplorerItem> ();
            ContentListView = new ListCollectionView (ContentList);
            _viewMenu = new ViewMenu (this);

            InitializeComponent ();
            // Built after InitializeComponent so FontFamily and FontSize carry the values from
            // XAML. The size is given in pixels.
            ListViewItemSizeProvider = new ListViewItemSizeProvider (new System.Drawing.Font (FontFamily.ToString (), (float)FontSize, System.Drawing.GraphicsUnit.Pixel));
            // Bindings in the XAML resolve against this control, for example ContentList and
            // ThumbnailWidth.
            this.DataContext = this;
        }






        /// <summary>
        /// A new list is built on each read, so callers get a snapshot rather than a live view.
        /// </summary>
        public List<ExplorerItem> SelectedItems => lvFiles.SelectedItems.Cast<ExplorerItem> ().ToList ();

        private void ClearPendingThumbnailJobs () {
            if (CurrentItem != null) {
                CurrentItem.ClearPendingThumbnailJobs ();
            }
        }

        /// <summary>
        /// リストビューに子アイテムを表示
        /// </summary>
        private void CreateListView (ExplorerItem selectedItem) {
            // Clearing, scrolling and refilling happen under a lock on ContentList, so other code
            // that locks the same collection never sees it half filled. A null item leaves the
            // list empty.
            lock (ContentList) {
                ContentList.Clear ();
                ScrollToTopLeft ();

                if (selectedItem != null) {
                    foreach (var item in selectedItem.FileItems) {
                        ContentList.Add (item);
                    }
                }
            }
        }

        public ListViewStyle CurrentListViewStyle () {
            // Styles are compared by reference with the resource instances. Any other style, null
            // included, is reported as Thumbnail.
            if (lvFiles.Style == (Resources ["ListViewListStyle"] as Style)) {
                return ListViewStyle.List;
            }
            else if (lvFiles.Style == (Resources ["ListViewDetailsStyle"] as Style)) {
                return ListViewStyle.Detail;
            }
            else {
                var defaultStyle = lvFiles.Style;
                var style = Resources ["ListViewThumbnailsStyle"] as Style;
                return ListViewStyle.Thumbnail;
            }
        }

        /// <summary>
        /// Each branch replaces the whole ListView style. A value that matches no branch leaves the
        /// current style as it is.
        /// </summary>
        public void SwitchView (ListViewStyle view) {
            if (view == ListViewStyle.List) {
                lvFiles.Style = Resources ["ListViewListStyle"] as Style;
            }

            if (view == ListViewStyle.Detail) {
                lvFiles.Style = Resources ["ListViewDetailsStyle"] as Style;
            }

            if (view == ListViewStyle.Thumbnail) {
                lvFiles.Style = (Resources ["ListViewThumbnailsStyle"] as Style);
            }
        }

        /// <summary>
        /// Shift or Ctrl counts as a multi-select modifier. While either is held, auto preview and
        /// type-ahead are skipped.
        /// </summary>
        private bool IsUnionKeyMod () {
            return Keyboard.IsKeyDown (Key.LeftShift) || Keyboard.IsKeyDown (Key.RightShift)
                || Keyboard.IsKeyDown (Key.LeftCtrl) || Keyboard.IsKeyDown (Key.RightCtrl);
        }

        private bool IsZoomMode () {
            return Keyboard.IsKeyDown (Key.LeftCtrl) || Keyboard.IsKeyDown (Key.RightCtrl);
        }

        #region PreviewMouse
        /// <summary>
        /// Only left and right presses are handled. A press on an item's "ButtonGrid" selects that
        /// item first, so its buttons act on it.
        /// </summary>
        private void lvFiles_PreviewMouseDown (object sender, MouseButtonEventArgs e) {
            if (e.ChangedButton != MouseButton.Left & e.ChangedButton != MouseButton.Right) {
                return;
            }

            var fe = e.OriginalSource as FrameworkElement;

            var itemData = fe.DataContext as ExplorerItem;

            bool downItem = (fe.Name == "ButtonGrid" && itemData is ExplorerItem);
            bool notDownItem = (fe.Name == "ButtonGrid" && itemData == null);

            if (downItem) {
                lvFiles.SelectedItem = itemData;
            }
        }

        /// <summary>
        /// Presses whose original source is a Grid are ignored. A right press elsewhere prepares
        /// the current item's menu with SetupMenu and then opens it.
        /// </summary>
        private void lvFiles_MouseDown (object sender, MouseButtonEventArgs e) {
            var grid = e.OriginalSource as Grid;
            if (grid != null) {
                return;
            }

            if (e.ChangedButton == MouseButton.Right) {
                if (CurrentItem?.Menu != null) {
                    (CurrentItem.Menu as IExplorerItemMenu)?.SetupMenu (CurrentItem);
                    CurrentItem.Menu.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Ctrl+wheel zooms or switches the style and consumes the event. In the List style, the
        /// vertical wheel delta moves the horizontal offset instead: a delta of +120 moves 120
        /// units to the left.
        /// </summary>
        private void lvFiles_PreviewMouseWheel (object sender, MouseWheelEventArgs e) {
            if (IsZoomMode ()) {
                ZoomOrSwitchListView (e);
                e.Handled = true;
                return;
            }
            else if (CurrentListViewStyle () == ListViewStyle.List) {
                if (VisualTreeHelper.GetChildrenCount (lvFiles) == 0) // avoid App.exe crash in VirtualizingStackPanel.get_Orientation()
                    return;

                // The first visual child is expected to be a ScrollViewer. If it is not, the cast
                // yields null and the wheel event is left unhandled.
                ScrollViewer scrollView = VisualTreeHelper.GetChild (lvFiles, 0) as ScrollViewer;
                if (scrollView != null) {
                    scrollView.ScrollToHorizontalOffset (scrollView.HorizontalOffset - e.Delta);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Called while the list is being refilled, so new contents start at the origin. If no
        /// template is applied yet, it returns early.
        /// </summary>
        private void ScrollToTopLeft () {
            if (VisualTreeHelper.GetChildrenCount (lvFiles) == 0) // avoid App.exe crash in VirtualizingStackPanel.get_Orientation()
                return;

            ScrollViewer scrollView = VisualTreeHelper.GetChild (lvFiles, 0) as ScrollViewer;
            if (scrollView != null) {
                scrollView.ScrollToTop ();
                scrollView.ScrollToLeftEnd ();
            }
        }
        #endregion

        #region SelectionChanged
        /// <summary>
        /// Nullable, so the == true test below treats an indeterminate or null state as off.
        /// </summary>
        private bool? IsAutoPlay => Toolbar.AutoPlay.IsChecked;

        private void lvFiles_SelectionChanged (object sender, SelectionChangedEventArgs e) {
            // Stops the preview on every selection change, including a change to no selection,
            // before deciding whether to start a new one.
            ExplorerActions.PreviewStop ();

            var selectedItem = lvFiles.SelectedItem as ExplorerItem;

            if (selectedItem == null) {
                return;
            }

            if (!IsUnionKeyMod ()) {
                // Starts a preview only for a single selection made without Shift or Ctrl, and
                // only while auto play is checked.
                if (IsAutoPlay == true && SelectedItems.Count () == 1) {
                    ExplorerActions.PreviewStart (selectedItem);
                }
            }
        }
        #endregion

        private void lvFiles_OnPreviewKeyDown (object sender, KeyEventArgs e) {
            if (ExplorerNavigation.IsAlphabetOrDigit (e)) {
                if (!IsUnionKeyMod ()) {
                    // For letters and digits, the Win32 virtual-key code equals the uppercase
                    // ASCII code: Key.A gives 65, which is "A".
                    Char pressedKey = (Char)KeyInterop.VirtualKeyFromKey (e.Key);
                    lvFiles_GotoNextItem (pressedKey.ToString ());
                    e.Handled = true;
                }
            }
        }

        #region GotoNextItem
        /// <summary>
        /// Searches a copy of ContentList from the current selection onward. A null result leaves
        /// the selection and the scroll position unchanged.
        /// </summary>
        private void lvFiles_GotoNextItem (string searchChar) {
            ExplorerItem currentExplorerItem = lvFiles.SelectedItem as ExplorerItem;
            ExplorerItem nextExplorerItem = ExplorerNavigation.GetNextSearchItem (ContentList.ToList (), currentExplorerItem, searchChar);
            if (nextExplorerItem != null) {
                lvFiles.SelectedItem = nextExplorerItem;
                lvFiles.ScrollIntoView (nextExplorerItem);
            }
        }
        #endregion

        #region Override
        protected override void OnLostKeyboardFocus (KeyboardFocusChangedEventArgs e) {
            // Stops the preview only when focus leaves the control entirely, not when focus moves
            // between its own children.
            if (!IsKeyboardFocusWithin) {
                ExplorerActions.PreviewStop ();
            }
            base.OnLostKeyboardFocus (e);
        }

        #endregion


        #region Zoom


        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged ([CallerMemberName] string propertyName = "") {
            if (PropertyChanged != null) {
                PropertyChanged.Invoke (this, new PropertyChangedEventArgs (propertyName));
            }
        }

        /// <summary>
        /// Thumbnail zoom level. Changing it also raises notifications for the three values derived
        /// from it, so their bindings update.
        /// </summary>
        private int m_ThumbnailZoom;
        public int ThumbnailZoom {
            get {
                return m_ThumbnailZoom;
            }
            set {
                if (m_ThumbnailZoom != value) {
                    m_ThumbnailZoom = value;
                    NotifyPropertyChanged ("ThumbnailZoom");
                    NotifyPropertyChanged ("ThumbnailWidth");
                    NotifyPropertyChanged ("ThumbnailHeight");
                    NotifyPropertyChanged ("ThumbnailViewItemSize");
                }
            }
        }

        /// <summary>
        /// Keeps a 16:9 shape: zoom 0 gives 96x54 and zoom 8 gives 224x126.
        /// </summary>
        public int ThumbnailWidth => (ThumbnailZoom + 6) * 16;
        public int ThumbnailHeight => (ThumbnailZoom + 6) * 9;

        /// <summary>
        /// 拡大線小
        /// </summary>
        private void ZoomOrSwitchListView (MouseWheelEventArgs e) {
            //Ctrl + MouseWheel
            int zoomValue = Math.Sign (e.Delta);
            // Math.Sign reduces any wheel delta to a single step. In order from smallest to
            // largest: List, Detail, then Thumbnail zoom 0 to 8. Wheel up in List goes to Detail,
            // and wheel up in Detail goes to Thumbnail at zoom 0. In Detail, a step that is not
            // upward goes to List. In Thumbnail at zoom 0, wheel down goes back to Detail.
            switch (CurrentListViewStyle ()) {
                case ListViewStyle.List:
                    if (zoomValue > 0) {
                        SwitchView (ListViewStyle.Detail);
                    }
                    break;
                case ListViewStyle.Detail:
                    if (zoomValue > 0) {
                        SwitchView (ListViewStyle.Thumbnail);
                        ThumbnailZoom = 0;
                    }
                    else {
                        SwitchView (ListViewStyle.List);
                    }
                    break;
                case ListViewStyle.Thumbnail:
                    if (zoomValue < 0 && ThumbnailZoom == 0) {
                        SwitchView (ListViewStyle.Detail);
                    }
                    else {
                        // A negative step only reaches this line when the zoom is above 0, so
                        // steps from 0 keep the zoom within 0 to 8. For example, 8 plus 1 is
                        // clamped back to 8.
                        ThumbnailZoom = Math.Min (8, ThumbnailZoom + zoomValue);
                    }
                    break;

                default:
                    break;
            }
        }

        /// <summary>
        /// Prepares the menu of the item under the right-clicked grid with SetupMenu before WPF
        /// shows it.
        /// </summary>
        private void RootGrid_ContextMenuOpening (object sender, ContextMenuEventArgs e) {
            Grid rootGrid = sender as Grid;
            if (rootGrid != null) {
                ExplorerItem item = rootGrid.DataContext as ExplorerItem;
                if (item != null) {
                    IExplorerItemMenu menu = item.Menu as IExplorerItemMenu;
                    menu?.SetupMenu (item);
                }
            }
        }

        private void ItemRootGrid_MouseDownClick (object sender, MouseButtonEventArgs e) {
            if (e.ChangedButton != MouseButton.Left && e.ChangedButton != MouseButton.Right) {
                return;
            }

            // The sender is expected to be an item's root Grid, whose DataContext is its
            // ExplorerItem.
            ExplorerItem itemData = (sender as Grid).DataContext as ExplorerItem;
            if (itemData == null) {
                return;
            }

            if (e.ClickCount == 2 && !itemData.IsFile) {
                //フォルダであって、ダブルクリックであった場合、展開し、そのフォルダを選択する
                ExplorerNavigation.ExpandAndSelectItem (itemData);
            }
        }
        #endregion
    }
}
