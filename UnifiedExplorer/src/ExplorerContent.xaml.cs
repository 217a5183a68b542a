using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

using CalsaVel.RaldaVo.FileExplorer;
using Timer = System.Timers.Timer;

using WpfToolkit.Controls;

using CalsaVel.Vegas;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    /// <summary>
    /// Interaction logic for ExplorerContent.xaml
    /// </summary>
    public partial class ExplorerContent : UserControl, INotifyPropertyChanged
    {
        // holds all file explorer items shown in the list view, property from the datacontext
        public ObservableCollection<ExplorerItem> ContentList { get; set; }
        // the listview collection view, the sorting context
        public ListCollectionView ContentListView { get; set; }

        private ExplorerItem m_currentItem;
        /// <summary>
        /// Set once in the constructor and bound by the List view's wrap panel to size its items.
        /// </summary>
        public IItemSizeProvider ListViewItemSizeProvider { get; private set;}

        /// <summary>
        /// Example: zoom 0 gives 96 + 8 = 104 wide and 54 + 48 + 6 = 108 high. ThumbnailZoom raises
        /// a change for this property, which the thumbnail wrap panel uses as its ItemSize.
        /// </summary>
        public Size ThumbnailViewItemSize
        {
            get
            {
                // thumb pane size + button image height + symmetric padding
                return new Size(ThumbnailWidth + 8, ThumbnailHeight + 48 + 6);
            }
        }

        // property is fired when the left treeview element is being clicked -> Current changed
        // creates the listview corresponding to the current folder
        public ExplorerItem CurrentItem
        {
            get
            {
                return m_currentItem;
            }
            set
            {
                // Selecting the same item again does not clear thumbnail jobs or rebuild the list.
                if (ReferenceEquals(m_currentItem, value))
                {
                    return;
                }
                // Both calls act on CurrentItem, so they must run while it still refers to the old
                // item.
                ClearPendingThumbnailJobs();
                DisconnectCurrentItem();

                // The value must not be null; it is dereferenced unconditionally.
                value.RaiseContentMediaInfoPriority();
                m_currentItem = value;
                CreateListView(m_currentItem);

                ConnectCurrentItem();
                // The list was just refilled, so used counts are recomputed for the new items.
                Vegas_TrackEventCountChanged(this, EventArgs.Empty);

                NotifyPropertyChanged("CurrentItem");
            }
        }

        private void ConnectCurrentItem()
        {
            if (CurrentItem != null)
            {
                CurrentItem.ChildEnumerationCompleted += CurrentItem_ChildEnumerationCompleted;
            }
        }

        private void DisconnectCurrentItem()
        {
            if (CurrentItem != null)
            {
                CurrentItem.ChildEnumerationCompleted -= CurrentItem_ChildEnumerationCompleted;
            }
        }

        private void CurrentItem_ChildEnumerationCompleted(object sender, EventArgs e)
        {
            ClearPendingThumbnailJobs();
            // A sender that is not an ExplorerItem gives null, and CreateListView then leaves the
            // list empty.
            var senderItem = sender as ExplorerItem;
            CreateListView(senderItem);
        }

        /// <summary>
        /// Default false, so the first SortBy call sorts ascending.
        /// </summary>
        public static readonly DependencyProperty SortDirectionProperty =
            DependencyProperty.Register("SortDirection", typeof(bool), typeof(ExplorerContent), new UIPropertyMetadata(false));

        // sort direction true means descending, false means ascending
        public bool SortDirection
        {
            get { return (bool)GetValue(SortDirectionProperty); }
            set { SetValue(SortDirectionProperty, value); }
        }

        /// <summary>
        /// Each Executed handler passes the ExplorerItem property name that the matching column
        /// header Tag and menu item Tag also use. SortBy uses that name as a comparer criterion and
        /// as the saved setting.
        /// </summary>
        public static RoutedCommand SortNameCmd = new RoutedCommand();
        private void SortNameCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("Title");
        }

        public static RoutedCommand SortUsedMediaCmd = new RoutedCommand();
        private void SortUsedMediaCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("CountMediaOnTime");
        }

        public static RoutedCommand SortFileTypeCmd = new RoutedCommand();
        private void SortFileTypeCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("FileType");
        }

        public static RoutedCommand SortActionsCmd = new RoutedCommand();
        private void SortActionsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("Type");
        }

        public static RoutedCommand SortDateCmd = new RoutedCommand();
        private void SortDateCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("Date");
        }

        public static RoutedCommand SortResolutionCmd = new RoutedCommand();
        private void SortResolutionCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("PixelCount");
        }

        public static RoutedCommand SortFileSizeCmd = new RoutedCommand();
        private void SortFileSizeCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("FileSize");
        }

        public static RoutedCommand SortDurationCmd = new RoutedCommand();
        private void SortDurationCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("Duration");
        }

        public static RoutedCommand SortFileFormatCmd = new RoutedCommand();
        private void SortFileFormatCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("FileFormat");
        }

        public static RoutedCommand SortVideoFormatCmd = new RoutedCommand();
        private void SortVideoFormatCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("VideoFormat");
        }

        public static RoutedCommand SortFrameRateCmd = new RoutedCommand();
        private void SortFrameRateCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("FrameRate");
        }

        public static RoutedCommand SortFieldOrderCmd = new RoutedCommand();
        private void SortFieldOrderCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("FieldOrder");
        }

        public static RoutedCommand SortDisplayAspectRatioCmd = new RoutedCommand();
        private void SortDisplayAspectRatioCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("DisplayAspectRatio");
        }

        public static RoutedCommand SortBitRateCmd = new RoutedCommand();
        private void SortBitRateCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("BitRate");
        }

        public static RoutedCommand SortBitDepthCmd = new RoutedCommand();
        private void SortBitDepthCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("BitDepth");
        }

        public static RoutedCommand SortColorSpaceCmd = new RoutedCommand();
        private void SortColorSpaceCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("ColorSpace");
        }

        public static RoutedCommand SortChromaSubsamplingCmd = new RoutedCommand();
        private void SortChromaSubsamplingCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("ChromaSubsampling");
        }

        public static RoutedCommand SortAudioFormatCmd = new RoutedCommand();
        private void SortAudioFormatCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("AudioFormat");
        }

        public static RoutedCommand SortAudioChannelsCmd = new RoutedCommand();
        private void SortAudioChannelsCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("AudioChannels");
        }

        public static RoutedCommand SortAudioSampleRateCmd = new RoutedCommand();
        private void SortAudioSampleRateCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("AudioSampleRate");
        }

        public static RoutedCommand SortAudioBitRateCmd = new RoutedCommand();
        private void SortAudioBitRateCmdExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SortBy("AudioBitRate");
        }

        // called by the listview sorting value comparer -> ascending or descending given to live sorting
        public void SortBy(string Member)
        {
            // if true sort ascending
            ListSortDirection dir = this.SortDirection ? ListSortDirection.Descending : ListSortDirection.Ascending;

            // inverse sort direction
            this.SortDirection = !this.SortDirection;

            // set sorter criteria: primary folder/filetype seconday Member
            List<string> criteria = new List<string>();
            // Criteria order is FileType, then Member, then Title as the tie-breaker. Examples:
            // "Date" gives [FileType, Date, Title], "Title" gives [FileType, Title], and
            // "FileType" gives [FileType, Title].
            criteria.Add("FileType");
            if (!criteria.Contains(Member))
            {
                criteria.Add(Member);
            }
            //make sure it is sorted by title as secondary at least
            if (!criteria.Contains("Title"))
            {
                criteria.Add("Title");
            }
            // The direction used is the value stored before the toggle. It flips on every call
            // whatever Member is, so moving to another column continues the alternation instead of
            // starting ascending.
            ExplorerItemComparer ItemComparer = new ExplorerItemComparer(criteria, dir);
            // holds the comparer value -> is used as delegate in listview sorter
            this.ContentListView.CustomSort = ItemComparer;

            // update GUI
            var dirString = (dir == ListSortDirection.Descending ? "Descending" : "Ascending");
            // Toolbar may be null; the view menu is then not updated.
            ExplorerUserControl.Windows.Toolbar?.UpdateViewMenu(Member, dirString);
            
            // update settings for restart continuity
			ExplorerSettings.Instance.SortBy = Member;
			// Stored as the strings "Descending" and "Ascending". SetDefaultSort restores
			// SortDirection from this string before calling SortBy, so the saved direction is
			// applied again.
			ExplorerSettings.Instance.SortDirection = dirString;
        }

        // this is needed to make routed commands work, the CanExecute event is mandatory
        private void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Every sort command is always enabled.
            e.CanExecute = true;
        }

        // commits and triggers the renaming of a file or folder at hand
        private void NameEditor_Refresh(object sender)
        {
            // Only wired to the name editor TextBox in the item templates, so sender is a TextBox.
            var tb = sender as TextBox;
            var item = tb.DataContext as ExplorerItem;
            if (item != null)
            {
                item.NameEditorVisibilityLV = Visibility.Collapsed;
                // Title is assigned on every commit, even when the text is unchanged. Both
                // focus-loss events call this, so it can run twice for one edit.
                item.Title = tb.Text;

                // Update the explorer tree path if we renamed a folder
                if (item.IsFolder)
                {
                    ExplorerUserControl.Windows.Toolbar.LocationTextBox.Text = item.Location;
                }
            }
        }

        private void NameEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            NameEditor_Refresh(sender);
        }

        private void NameEditor_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            NameEditor_Refresh(sender);
        }

        private void NameEditor_KeyDown(object sender, KeyEventArgs e)
        {
            var tb = sender as TextBox;
            switch (e.Key)
            {
                case Key.Return:
                    this.NameEditor_Refresh(sender);
                    e.Handled = true;
                    break;
                case Key.Escape:
                    // Escape puts the current title back before closing, so the typed text is
                    // discarded.
                    var escapeItem = tb?.DataContext as ExplorerItem;
                    if (escapeItem != null)
                    {
                        tb.Text = escapeItem.Title;
                    }
                    this.NameEditor_Refresh(sender);
                    e.Handled = true;
                    break;
            }
        }

        private void NameEditor_GotFocus(object sender, RoutedEventArgs e)
        {
            var tb = sender as TextBox;
            if (tb != null)
            {
                var item = tb.DataContext as ExplorerItem;
                if (item != null)
                {
                    // Reloads the current title and selects all of it, so typing replaces the
                    // whole name.
                    tb.Text = item.Title;
                    tb?.SelectAll();
                }
            }
        }

        // search for the contextmenu element that corresponds to the current column header contextmenu - the click order is undefined
        private void Setup_VisibleColumnsContextMenu(GridViewColumn column, ItemCollection items)
        {
            // Every column header in the XAML is a GridViewColumnHeader whose Tag matches one menu
            // item Tag.
            var columnHeader = column.Header as GridViewColumnHeader;

            foreach (var cmItem in items)
            {
                var menuItem = cmItem as MenuItem;
                if (menuItem == null)
                {
                    continue;
                }
                if (menuItem.HasItems)
                {
                    Setup_VisibleColumnsContextMenu(column, menuItem.Items);
                }
                else
                {
                    // check whether this is the menu entry to the column header that has been captured in the outer loop
                    if (columnHeader.Tag?.ToString() == menuItem.Tag?.ToString())
                    {
                        // update the checkbox seen in context menu
                        menuItem.IsChecked = column.Width != 0;
                        // An auto width (NaN) counts as visible and only 0 as hidden. This return
                        // ends only the current recursion level; outer levels keep scanning.
                        return;
                    }
                }
            }
        }

        // called when the GridViewColumnHeader is right clicked
        private void Setup_VisibleColumnsContextMenu(object sender, ContextMenuEventArgs e)
        {
            var menu = (sender as Grid).ContextMenu;
            var gridView = lvFiles.View as System.Windows.Controls.GridView;
            // Check marks are synced from the actual widths each time the menu opens, so columns
            // resized to 0 by dragging show as unchecked.
            foreach (GridViewColumn column in gridView.Columns)
            {
                var columnHeader = column.Header as GridViewColumnHeader;
                // search for the contextmenu element that corresponds to the current column header
                Setup_VisibleColumnsContextMenu(column, menu.Items);
            }
        }

        // toggles the width/visibility of the gridview column -> called from the column header context menu
        private void VisibleColumnMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var gridView = lvFiles.View as System.Windows.Controls.GridView;
            var menuItem = sender as MenuItem;
            foreach (GridViewColumn column in gridView.Columns)
            {
                var columnHeader = column.Header as GridViewColumnHeader;
                if (columnHeader.Tag?.ToString() == menuItem.Tag?.ToString())
                {
                    // By the time Click fires, an IsCheckable item has already toggled IsChecked.
                    // NaN restores auto width and 0 hides the column.
                    column.Width = menuItem.IsChecked ? double.NaN : 0;
                    break;
                }
            }
        }

        // constructor
        public ExplorerContent()
        {
            // The collection and its view exist before InitializeComponent, so bindings never see
            // them missing.
            ContentList = new ObservableCollection<ExplorerItem>();
            ContentListView = new ListCollectionView(this.ContentList);
            InitializeComponent();

            // Registers this instance as the shared content view; a later instance replaces it.
            ExplorerUserControl.Windows.ExplorerContentView = this;

            // Built from the WPF font with pixel units, so text measured for list item sizes
            // matches the WPF FontSize.
            System.Drawing.Font font = new System.Drawing.Font(this.FontFamily.ToString(), (float)this.FontSize, System.Drawing.GraphicsUnit.Pixel);

            this.ListViewItemSizeProvider = new ListViewItemSizeProvider(font);
            // Binds ItemsSource to ContentListView and the template relative bindings to this
            // control's properties.
            this.DataContext = this;

            // Just to load the file extensions at startup.
            var fileExtensions = FileExtensions;
        }

        // holds the file extensions that shall be displayed in the explorer 
        public IList<string> FileExtensions
        {
            get
            {
                if (m_FileExtensions == null)
                {
                    string filters = string.Empty;
                    ExplorerUserControl.Windows.Vegas?.FileUtilities?.GetFileExtensions(out filters);
                    // Read once and cached; later changes to the host's extension list are not
                    // picked up. Splitting is on ',' only, so spaces around an entry stay part of
                    // it.
                    m_FileExtensions = filters.ToLower().Split(',').ToList();
                }
                return m_FileExtensions;
            }
        }

        // holds the selected list items
        public List<ExplorerItem> SelectedItems
        {
            get
            {
                // Builds a new list on every read, so callers that read it repeatedly copy the
                // selection each time.
                List<ExplorerItem> items = new List<ExplorerItem>();
                foreach (ExplorerItem itm in lvFiles.SelectedItems)
                {
                    ExplorerItem Item = itm;
                    items.Add(Item);
                }
                return items;
            }
        }

        // this is the event hook for (multiple) drag and drop operations 
        private ExplorerDragAndDrop ExplorerDragAndDrop { get; } = new ExplorerDragAndDrop();
        private System.Collections.Generic.List<string> m_FileExtensions;
        /// <summary>
        /// Null when no press is active. Set on press, cleared on release and after a drag starts.
        /// </summary>
        private System.Nullable<System.Windows.Point> m_dragStartPoint;
        /// <summary>
        /// Set only by an item press without Shift or Ctrl, and reset on every press.
        /// </summary>
        private object m_dragStartItem;
        /// <summary>
        /// Keeps the mouse up after a drag from collapsing the selection or arming a rename.
        /// </summary>
        private bool m_dragAndDropWasTriggered;
        // flag is set when mouse down occurs on an empty area of the grid
        private bool m_boxSelectionEnabled;
        /// <summary>
        /// Armed by a second press on the sole selected renamable item, and read when the rename
        /// timer fires.
        /// </summary>
        private bool m_enableNameEditorOnMouseUp;

        private bool PassesFilter(ExplorerItem item)
        {
            try
            {
                var location = item.Location;

                // Check if the file matches the preferences
                string ext = Path.GetExtension(location).ToLower();
                // Entries are compared with the Path.GetExtension result, so they must be
                // lowercase with the leading dot, e.g. ".mp4", to match.
                return FileExtensions.Contains(ext);
            }
            catch (Exception)
            {
                // error somewhere, show to be safe (and crash in the background probably)
            }

            // A null Location or a path that makes GetExtension throw ends here, and such an item
            // is shown.
            return true;
        }

        private void ClearPendingThumbnailJobs()
        {
            if (CurrentItem != null)
            {
                CurrentItem.ClearPendingThumbnailJobs();
            }
        }

        // this is the critical section that the incremental update goes through, all containers are cleared and reinitialized
        private void CreateListView(ExplorerItem selectedItem)
        {
            // The lock only excludes other code that locks ContentList. Change notifications are
            // still raised on the calling thread.
            lock (ContentList)
            {
                ContentList.Clear();
                if (selectedItem != null)
                {
                    // Folders are never filtered; only file items go through PassesFilter. The
                    // order shown comes from the view's CustomSort, not from insertion order.
                    foreach (var folder in selectedItem.Items)
                    {
                        ContentList.Add(folder);
                    }

                    // The filter runs over a copy of FileItems.
                    foreach (var file in selectedItem.FileItems.ToList().Where(PassesFilter))
                    {
                        ContentList.Add(file);
                    }
                }

                // Every rebuild scrolls back to the top-left corner.
                ScrollToTopLeft();
            }
        }

        // sorting is established over dependency property
        public void SetDefaultSort()
        {
            // sort order
            this.SortDirection = ExplorerSettings.Instance.SortDirection=="Descending" ? true : false;

            // sorting selection
            this.SortBy(ExplorerSettings.Instance.SortBy);
        }

        // this is just one way of sorting the list -> the oncoming live sorting approach could replace this method
        public void SortList(List<string> sortFactors, ListSortDirection direction)
        {
            // Each factor is both a sort key and a live-sorting property, so rows re-sort when
            // that property changes. All factors share one direction.
            lvFiles.Items.SortDescriptions.Clear();
            lvFiles.Items.LiveSortingProperties.Clear();
            foreach (string sortFactor in sortFactors)
            {
                lvFiles.Items.SortDescriptions.Add(new SortDescription(sortFactor, direction));
                lvFiles.Items.LiveSortingProperties.Add(sortFactor);
            }
            lvFiles.Items.IsLiveSorting = true;
        }

        public ExplorerUserControl.Windows.ListViewStyle CurrentListViewStyle()
        {
            // Styles are compared by reference with the resources; any other style is reported as
            // Thumbnail.
            if (lvFiles.Style == this.Resources["ListViewListStyle"] as Style)
            {
                return ExplorerUserControl.Windows.ListViewStyle.List;
            }
            if (lvFiles.Style == this.Resources["ListViewDetailsStyle"] as Style)
            {
                return ExplorerUserControl.Windows.ListViewStyle.Detail;
            }
            return ExplorerUserControl.Windows.ListViewStyle.Thumbnail;
        }

        // sets the lv layout style view, detail style is the default setting 
        public void SwitchView(ExplorerUserControl.Windows.ListViewStyle view)
        {
            if (view == ExplorerUserControl.Windows.ListViewStyle.List)
            {
                lvFiles.Style = this.Resources["ListViewListStyle"] as Style;
            }
            if (view == ExplorerUserControl.Windows.ListViewStyle.Detail)
            {
                lvFiles.Style = this.Resources["ListViewDetailsStyle"] as Style;
            }
            if (view == ExplorerUserControl.Windows.ListViewStyle.Thumbnail)
            {
                lvFiles.Style = this.Resources["ListViewThumbnailsStyle"] as Style;
            }
            ExplorerUserControl.Windows.Toolbar.SwitchView(view);
            ExplorerSettings.Instance.LoadColumnState();
        }

        #region "Mouse events"

        // mouse down, empty area in grid -> reset drag start position for implicit adorner, determine multiselection, 
        //             determine if this is the second click of a (slow) double click -> rename file
        //             grid item -> update position, etc.
        private bool IsUnionKeyMod()
        {
            return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift) || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
        }

        private bool IsZoomMode()
        {
            return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
        }

        private bool IsForcedSelectionMode()
        {
            return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
        }

        private void lvFiles_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // Middle and extra buttons leave the current selection and drag state untouched.
            if (e.ChangedButton != MouseButton.Left && e.ChangedButton != MouseButton.Right)
            {
                return;
            }

            // Runs on the tunnelling pass, before the item MouseDown handlers, so every left or
            // right press starts from a reset state.
            HideAndResetSelectionRect();
            this.m_dragStartItem = null;
            m_enableNameEditorOnMouseUp = false;
            m_dragStartPoint = e.GetPosition(this.selectionCanvas);

            FrameworkElement fe = e.OriginalSource as FrameworkElement;
            var clickedItem = fe.DataContext as ExplorerItem;

            // Both flags need the hit element itself to be named ButtonGrid, the root Grid of the
            // item templates. A hit on a child such as the title TextBlock sets neither.
            bool hasClickedOnGrid = fe.Name == "ButtonGrid" && clickedItem != null;
            bool isEmptySpace = fe.Name == "ButtonGrid" && clickedItem == null;

            // flag is set when mouse down occurs on an empty area of the grid
            this.m_boxSelectionEnabled = false;

            // Ctrl held over anything but empty space starts a box selection instead of a drag,
            // even when the press lands on an item.
            if (IsForcedSelectionMode() && !isEmptySpace)
            {
                m_boxSelectionEnabled = true;
            }
            if (hasClickedOnGrid)
            {
                // Pressing an unselected item selects it alone. Pressing one that is already
                // selected keeps the current selection so the whole group can be dragged.
                if (!SelectedItems.Contains(clickedItem))
                {
                    lvFiles.SelectedItem = clickedItem;
                }
            }
        }
 
        private void lvFiles_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Any Grid source, including item and header grids, is left to its own handlers.
            // Everything else counts as a click on empty space.
            var clickedItem = e.OriginalSource as Grid;
            if (clickedItem !=null)
            {
                return;
            }
            // this is necessary to guaratee keyboard events to be registered by the control
            lvFiles.Focus();
            m_boxSelectionEnabled = true;
            lvFiles.SelectedItems.Clear();
            if (e.ChangedButton == MouseButton.Right && CurrentItem!=null)
            {
                ExplorerUserControl.Windows.Explorer.MenuItems.MoreButton_Click(sender, e);
            }
        }

        // mouse move, mouse button pressed -> determine drag start point for drag adorner and box selection
        private void lvFiles_MouseMove(object sender, MouseEventArgs e)
        {
            // Moves without a pressed button never draw a box or start a drag.
            if (e.LeftButton != MouseButtonState.Pressed && e.RightButton != MouseButtonState.Pressed)
            {
                return;
            }

            if (m_dragStartPoint == null)
            {
                return;
            }
            Point position = e.GetPosition(selectionCanvas);
            // diff is the press point minus the current point, both in selectionCanvas
            // coordinates.
            Vector diff = (Point)m_dragStartPoint - position;

            // A box is drawn only with the left button and an enabled box selection. Every other
            // pressed move goes to the drag-and-drop path.
            if (e.LeftButton == MouseButtonState.Pressed && m_boxSelectionEnabled)
            {
                ShowSelectionRect(position, diff);
                SelectDuringDrag();
            }
            else
            {
                // implicit stray drag and drop
                if (ExplorerDragAndDrop.OutsideDragDistance(diff) && this.m_dragStartItem != null)
                {
                    // A drag starts only once the pointer is outside OutsideDragDistance from the
                    // press point and the press began on an item. The flag keeps the following
                    // mouse up from collapsing the selection.
                    m_dragAndDropWasTriggered = true;
                    ExplorerDragAndDrop.DoDragAndDrop(this, SelectedItems);
                    // Cleared so one press starts at most one drag.
                    m_dragStartPoint = null;
                }
            }
        }

        private void lvFiles_MouseLeave(object sender, MouseEventArgs e)
        {
            HideAndResetSelectionRect();
        }

        // mouse up, click -> update rect selection canvas
        private void lvFiles_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            HideAndResetSelectionRect();
            m_dragStartPoint = null;
       }

        // mouse wheel -> zoom of list view, keep the osd in view... 
        private void lvFiles_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Zooming if ctrl key is down
            if (IsZoomMode())
            {
                ZoomOrSwitchListView(e);
                e.Handled = true;
                return;
            }

            // horizontal scrolling in the list view
            if (CurrentListViewStyle() == ExplorerUserControl.Windows.ListViewStyle.List && VisualTreeHelper.GetChildrenCount(lvFiles) > 0)
            {
                // Relies on a ScrollViewer being the first visual child of lvFiles. If it is not,
                // the wheel event keeps its default handling.
                var scrollViewer = VisualTreeHelper.GetChild(lvFiles, 0) as ScrollViewer;
                if (scrollViewer != null)
                {
                    scrollViewer.ScrollToHorizontalOffset(scrollViewer.HorizontalOffset - e.Delta);
                    e.Handled = true;
                }
            }
        }

        private void ScrollToTopLeft()
        {
            if (VisualTreeHelper.GetChildrenCount(lvFiles) <= 0)
            {
                return;
            }

            var scrollViewer = VisualTreeHelper.GetChild(lvFiles, 0) as ScrollViewer;
            if (scrollViewer != null)
            {
                scrollViewer.ScrollToTop();
                scrollViewer.ScrollToLeftEnd();
            }
        }

        private void SelectDuringDrag()
        {
            var cx = Canvas.GetLeft(selectionRect);
            var cy = Canvas.GetTop(selectionRect);
            var width = selectionRect.Width;
            var height = selectionRect.Height;

            // Only realized containers are visited. Items that the virtualizing panel has not
            // generated keep their previous selection state.
            for (int i = 0; i < lvFiles.ItemContainerGenerator.Items.Count; i++)
            {
                // obtain position and size of visual item container
                var item = lvFiles.ItemContainerGenerator.ContainerFromIndex(i) as ListViewItem;
                if (item!=null)
                {
                    // Item positions are taken relative to lvFiles and compared with the canvas
                    // box. Both sit in the same Grid cell and share one origin.
                    var point = item.TransformToAncestor(lvFiles).Transform(new Point(0, 0));
                    var x = point.X;
                    var y = point.Y;
                    var w = item.ActualWidth;
                    var h = item.ActualHeight;

                    // Rectangle overlap test with strict comparisons, so an item whose edge merely
                    // touches the box counts as inside. Items outside are deselected, so the box
                    // replaces the selection rather than adding to it.
                    if (x + w < cx || y + h < cy || cx + width < x || cy + height < y)
                    {
                        item.IsSelected = false;
                    }
                    else
                    {
                        item.IsSelected = true;
                    }
                }
            }
        }

        // sets the selection canvas visible and at the current position
        private void ShowSelectionRect(Point mpos, Vector diff)
        {
            selectionCanvas.Visibility = Visibility.Visible;
            // Example: press at (100,50), pointer at (40,80) gives diff (60,-30), so left = 40,
            // top = 80 - 30 = 50, width 60, height 30. The box is normalised whatever the drag
            // direction.
            Canvas.SetLeft(selectionRect, mpos.X + Math.Min(0, diff.X));
            Canvas.SetTop(selectionRect, mpos.Y + Math.Min(0, diff.Y));
            selectionRect.Width = Math.Abs(diff.X);
            selectionRect.Height = Math.Abs(diff.Y);
        }

        // reset canvas rect and width
        private void HideAndResetSelectionRect()
        {
            selectionRect.Width = 0;
            selectionRect.Height = 0;
            selectionCanvas.Visibility = Visibility.Collapsed;
        }

        #endregion
        #region "keyboard events && override commands"


        // if autoplay is true holding the left mouse button down and moving the cursor to the next item will trigger
        // the startup of the preview media player
        private bool? IsAutoPlay => ExplorerUserControl.Windows.Toolbar.AutoPlay.IsChecked;
        
        // item selection changed
        private void lvFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Any selection change stops the preview, including one that leaves nothing selected.
            ExplorerActions.PreviewStop();

            var item = lvFiles.SelectedItem as ExplorerItem;
            if (item == null)
            {
                return;
            }
            // if no key modifier and single selection -> start preview player when autoplay is on
            if (!IsUnionKeyMod())
            {
                // A null AutoPlay state counts as off. Autoplay needs exactly one selected item
                // and no Shift or Ctrl.
                if (IsAutoPlay.GetValueOrDefault() && SelectedItems.Count() == 1)
                {
                    ExplorerActions.PreviewStart(item);
                }
            }
          }

        private bool IsNameEditorOpen()
        {
            var item = lvFiles.SelectedItem as ExplorerItem;
            if (item == null)
            {
                return false;
            }
            return item.NameEditorVisibilityLV == Visibility.Visible;
        }

        private void lvFiles_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Letters typed into an open name editor must reach its TextBox, not the type-ahead
            // search.
            if (IsNameEditorOpen())
            {
                // The name editor will handle key commands
                return;
            }

            if (ExplorerNavigation.IsAlphabetOrDigit(e) && !IsUnionKeyMod())
            {
                // For A to Z and 0 to 9 the virtual-key code equals the character code of the
                // uppercase letter or digit, e.g. Key.A gives 0x41, 'A'.
                char c = (char) KeyInterop.VirtualKeyFromKey(e.Key);
                this.lvFiles_GotoNextItem(c.ToString());
                e.Handled = true;
            }
        }

        private void lvFiles_GotoNextItem(string searchChar)
        {
            var item = lvFiles.SelectedItem as ExplorerItem;
            // The search runs over ContentList in insertion order, not in the sorted order of
            // ContentListView.
            var nextItem = ExplorerNavigation.GetNextSearchItem(this.ContentList.ToList(), item, searchChar);
            if (nextItem != null)
            {
                lvFiles.SelectedItem = nextItem;
                lvFiles.ScrollIntoView(nextItem);
            }
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Preview stops only when focus leaves the control entirely, not when it moves between
            // its children.
            if (!IsKeyboardFocusWithin)
            {
                ExplorerActions.PreviewStop();
            }

            base.OnLostKeyboardFocus(e);
        }

        #endregion

        #region "Thumbnails && Zoom"

        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName]string propertyName = "")
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Kept in the range 0 to 8 by ZoomOrSwitchListView.
        /// </summary>
        int m_ThumbnailZoom = 0;
        /// <summary>
        /// The pending slow-click rename timer; a double click stops it and sets it to null.
        /// </summary>
        Timer m_dblClickTimer;

        public int ThumbnailZoom
        {
            get
            {
                return m_ThumbnailZoom;
            }
            set
            {
                if (m_ThumbnailZoom != value)
                {
                    m_ThumbnailZoom = value;

                    // Width, height and item size all derive from the zoom, so each one is raised
                    // for its bindings.
                    NotifyPropertyChanged();
                    NotifyPropertyChanged("ThumbnailWidth");
                    NotifyPropertyChanged("ThumbnailHeight");
                    
                    NotifyPropertyChanged("ThumbnailViewItemSize");
                }
            }
        }

        public int ThumbnailWidth
        {
            get
            {
                // Keeps a 16:9 pane. Zoom 0 gives 96 x 54 and zoom 8 gives 224 x 126. The setter
                // does not clamp; the 0 to 8 range comes only from ZoomOrSwitchListView.
                return (ThumbnailZoom + 6) * 16;
            }
        }
     
        public int ThumbnailHeight
        {
            get
            {
                return (ThumbnailZoom + 6) * 9;
            }
        }

        private void ZoomOrSwitchListView(MouseWheelEventArgs e)
        {
            // Sign makes every wheel event one step whatever its magnitude. Zooming in goes List,
            // then Detail, then Thumbnail, then zoom 1 to 8; zooming out goes back the same way.
            int zoomDelta = Math.Sign(e.Delta);
            switch (CurrentListViewStyle())
            {
                case ExplorerUserControl.Windows.ListViewStyle.List:
                    if (zoomDelta > 0)
                        SwitchView(ExplorerUserControl.Windows.ListViewStyle.Detail);
                    break;

                case ExplorerUserControl.Windows.ListViewStyle.Detail:
                    if (zoomDelta > 0)
                    {
                        SwitchView(ExplorerUserControl.Windows.ListViewStyle.Thumbnail);
                        // Entering thumbnails always starts at the smallest size.
                        ThumbnailZoom = 0;
                    }
                    else
                        SwitchView(ExplorerUserControl.Windows.ListViewStyle.List);
                    break;

                case ExplorerUserControl.Windows.ListViewStyle.Thumbnail:
                    if (zoomDelta < 0 && ThumbnailZoom == 0)
                    {
                        SwitchView(ExplorerUserControl.Windows.ListViewStyle.Detail);
                    }
                    else
                    {
                        // Zooming out at zoom above 0 steps down by one; zooming in stops at 8.
                        ThumbnailZoom = Math.Min(8, ThumbnailZoom + zoomDelta);
                    }
                    break;

                default:
                    break;
            }
        }

        #endregion

        #region "context menu"

        // set at runtime if the item is a folder, media preview or media file
        // used also in items row preview
        private void RootGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var rootGrid = sender as Grid;
            if (rootGrid != null)
            {
                var item = rootGrid.DataContext as ExplorerItem;
                if (item != null)
                {
                    // The menu is filled for the clicked item each time it opens. Without an
                    // IExplorerItemMenu it opens unchanged.
                    var itemMenu = item.Menu as IExplorerItemMenu;
                    if (itemMenu != null)
                    {
                        itemMenu.SetupMenu(item);
                    }
                }
            }
        }

        #endregion
        #region "double click, select, drag & drop"

        // currently used to navigate to lnk targets
        private void NavigateToLink(ExplorerItem item)
        {
            if (item.IsLink())
            {
                var pidl = LinkHelper.ResolveShortcut(item.Location);
                // Without a Navigation instance the link is resolved but not followed.
                ExplorerUserControl.Windows.Navigation?.NavigateToAsync(pidl);
            }
        }

        // for any kind of cursor, store the clicked item from which a drag and drop may be triggered, double click
        // is evaluated, selection behaviour, etc. mouse left and right modes are supported
        private void ItemRootGrid_MouseDownClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left && e.ChangedButton != MouseButton.Right)
            {
                return;
            }

            var clickedItem = ((FrameworkElement)sender).DataContext as ExplorerItem;
            if (clickedItem == null)
            {
                return;
            }

            // do not deselect when modifier is used
            if (IsUnionKeyMod())
            {
                // With Shift or Ctrl the click is left unhandled for the ListView's own extended
                // selection. m_dragStartItem stays null, so such a press never starts a drag, and
                // double clicks are ignored.
                return;
            }
            this.m_dragStartItem = clickedItem;
            this.m_dragAndDropWasTriggered = false;
            
            if (e.ClickCount == 2)
            {
                // Stops a pending slow-click rename so a double click never opens the name editor.
                m_dblClickTimer?.Stop();
                m_dblClickTimer = null;
                
                if (clickedItem.IsLink())
                {
                    NavigateToLink(clickedItem);
                }
                else if (clickedItem.IsFile)
                {
                    // The host preference decides between opening the file in the trimmer and
                    // adding it to the timeline.
                    if (ExplorerUserControl.Windows.Vegas.GetPreference(TPreferenceBOOLType.kPrefBOOL_ExplorerFileDblClickOpensTrim))
                        ExplorerActions.OpenInTrimmer(clickedItem);
                    else 
                        ExplorerActions.AddToTimeline(new List<ExplorerItem>() { clickedItem });
                }
                else
                {
                    // Neither link nor file, so the item is treated as a folder and navigated
                    // into.
                    ExplorerNavigation.ExpandAndSelectItem(clickedItem);
                }
            }
            else
            {
                // Arms the rename for the next mouse up only when the press lands on the item that
                // is already the sole selection and is renamable. If its editor is already visible
                // it is not armed again.
                if (SelectedItems.Contains(clickedItem) && SelectedItems.Count == 1 && clickedItem.IsRenamable)
                {
                    m_enableNameEditorOnMouseUp = clickedItem.NameEditorVisibilityLV != Visibility.Visible;
                }
                
                lvFiles.Focus();
                // Marked handled so the bubbling lvFiles_MouseDown does not take this for an
                // empty-area click and clear the selection.
                e.Handled = true;
                if (!SelectedItems.Contains(clickedItem))
                {
                    lvFiles.SelectedItem = clickedItem;
                    lvFiles.AnchorItem   = clickedItem;
                }
            }
        }

        // for any kind of cursor, do a (slow) double click rename, update the item  position and selected state
        private void ItemRootGrid_MouseUpClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }
            var senderItem = (sender as Grid).DataContext as ExplorerItem;
            if (senderItem!=null && !m_dragAndDropWasTriggered && !m_boxSelectionEnabled && !IsUnionKeyMod())
            {
                // update position of selected element for drag and drop
                lvFiles.SelectedItems.Clear();
                lvFiles.SelectedItems.Add(senderItem);
                if (e.ClickCount == 1)
                {
                    if (senderItem.IsRenamable)
                    {
                        if (!IsUnionKeyMod())
                        {
                            // and double click rename
                            m_dblClickTimer = new Timer(System.Windows.Forms.SystemInformation.DoubleClickTime);
                            m_dblClickTimer.Elapsed += (timerSender, eventArgs) => 
                            {
                                // The flag is read when the timer fires, not at mouse up. Any
                                // press in between clears it in lvFiles_PreviewMouseDown, so the
                                // editor then stays closed.
                                senderItem.NameEditorVisibilityLV = m_enableNameEditorOnMouseUp ? Visibility.Visible : Visibility.Collapsed;
                            };
                            // One-shot: the editor is shown or collapsed at most once per release.
                            m_dblClickTimer.AutoReset = false;
                            m_dblClickTimer.Start();
                        }
                    }
                }
            }
        }

        #endregion

        private void LvFiles_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Used counts are refreshed whenever the host reports a change in the track event
            // count.
            ExplorerUserControl.Windows.Vegas.TrackEventCountChanged += (o, args) => Vegas_TrackEventCountChanged(o, args);
        }

        private void HandleTrackEventCountChanged()
        {
            if (!ExplorerUserControl.Windows.Vegas.GetPreference(TPreferenceBOOLType.kPrefBOOL_ExplorerShowUsedItems))
            {
                return;
            }
            var vegas = ExplorerUserControl.Windows.Vegas;

            if (vegas == null)
            {
                return;
            }

            if (!ContentList.Any())
            {
                return;
            }

            // Get a list of the current media in the media pool. These are the only ones that are in use.
            var mediaPoolMedia = vegas.Project?.MediaPool?.OfType<Media>().ToList()
                .Select(media => new UsedMedia {Location = media.FilePath, Used = media.UseCount}).ToList();

            // Get the media in the explorer list
            var explorerMedia = this.ContentList
                .Select(item => new UsedMedia {Location = item.Location, Used = item.CountMediaOnTime}).ToList();

            // First get any media which is in the media pool, but no longer in the explorer list. The explorer list only updates when
            // the media changes (if the explorer auto update settings are set) but the media pool changes on add/remove, which may not lead to the explorer list updating.
            var added = mediaPoolMedia.Except(explorerMedia).ToList();

            // Reset the used number, to clear any values which may no longer be in use
            foreach (var item in this.ContentList)
            {
                // Every item is reset first, so an item without a matching pool entry ends at 0.
                item.CountMediaOnTime = 0;

                // Update the explorer media with the new used count
                foreach (var observable in added)
                {
                    // Exact string comparison of FilePath and Location. The first match wins.
                    if (observable.Location == item.Location)
                    {
                        item.CountMediaOnTime = observable.Used;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Pairs a path with a use count so pool entries and list entries can be matched by
        /// Location.
        /// </summary>
        class UsedMedia
        {
            public string Location { get; set; }
            public int Used { get; set; }
        }

    private void Vegas_TrackEventCountChanged(object sender, System.EventArgs e)
    {
        // Timed under this name. The CurrentItem setter also calls it, with this control as
        // sender.
        using (new PerformanceMeasurement("HandleTrackEventCountChanged"))
        {
            HandleTrackEventCountChanged();
        }
    }
    }
}
