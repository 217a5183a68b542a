/*
 * Shows the children of one explorer item in a WPF ListView that can switch between list, detail
 * and thumbnail styles. Assigning CurrentItem rebuilds ContentList with folders first and then
 * files that pass the extension filter, and subscribes to the item's child-enumeration event so
 * the list is rebuilt when loading finishes. Routed sort commands go through SortBy, which
 * installs an ExplorerItemComparer on ContentListView and saves the choice to ExplorerSettings.
 * The mouse handlers share a drag start point, a box-selection flag, a drag-start item and rename
 * flags, and these decide whether a gesture is a box selection, a drag and drop, a selection
 * change, a rename or a double-click action. Ctrl plus the wheel zooms thumbnails or steps between
 * the three view styles.
 */
using CalsaVel.RaldaVo.FileExplorer;
using System;
using System.Runtime.CompilerServices;

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Data;
using System.Windows.Shapes;
using CalsaVel.Vegas.VegasControls;
using System.Threading;
using System.Timers;
using WpfToolkit.Controls;
using System.Resources;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    /// <summary >
    /// Interaction logic for FileSystemContentView.xaml
    /// </summary>
    public partial class FileSystemContentView : UserControl, INotifyPropertyChanged, IViewMenuProvider
    {
        #region Properties

        /// <summary>
        /// Menu exposed through ViewMenu; SortBy and SwitchView keep its checked sort member,
        /// direction and view style in step with this view.
        /// </summary>
        private FileSystemViewMenu _viewMenu = new FileSystemViewMenu();

        /// <summary>
        /// Backing field read by the connect, disconnect and thumbnail-clearing helpers through
        /// CurrentItem, so those helpers act on whichever item is assigned here at the time they
        /// run.
        /// </summary>
        private ExplorerItem m_currentItem;
        public ExplorerItem CurrentItem
        {
            get { return m_currentItem; }
            set
            {
                // Compares references, so assigning the same item again does not rebuild the list
                // or re-subscribe.
                if (m_currentItem == value)
                    return;

                // These two calls must run before the field is replaced, because both read
                // CurrentItem and have to act on the outgoing item: its pending thumbnail jobs are
                // dropped and its ChildEnumerationCompleted handler is removed.
                ClearPendingThumbnailJobs();
                DisconnectCurrentItem();
                // Raised on the incoming item before it becomes current.
                value.RaiseContentMediaInfoPriority();
                m_currentItem = value;
                CreateListView(m_currentItem);
                // Subscribes only after the assignment, so the handler is attached to the new
                // item; a later enumeration completion rebuilds the list a second time.
                ConnectCurrentItem();
                // Refreshes the media-use counts right away for the new content list instead of
                // waiting for the next track event change.
                Vegas_TrackEventCountChanged(this, EventArgs.Empty);
                NotifyPropertyChanged();
            }
        }

        public System.Windows.Controls.Menu ViewMenu
        {
            get { return _viewMenu; }
        }

        /// <summary>
        /// Backing collection for the view; CreateListView clears and refills it under a lock on
        /// the collection itself.
        /// </summary>
        public ObservableCollection<ExplorerItem> ContentList { get; set; }
        /// <summary>
        /// Wraps ContentList; SortBy sets its CustomSort.
        /// </summary>
        public ListCollectionView ContentListView { get; set; }

        private ExplorerDragAndDrop ExplorerDragAndDrop { get; } = new ExplorerDragAndDrop();

        /// <summary>
        /// Built once in the constructor from the control's font, so later font changes are not
        /// reflected.
        /// </summary>
        public IItemSizeProvider ListViewItemSizeProvider { get; }

        /// <summary>
        /// Thumbnail size plus fixed padding: 8 extra pixels of width and 48 + 6 of height. At zoom
        /// 0 the thumbnail is 96 x 54, giving a 104 x 108 item.
        /// </summary>
        public Size ThumbnailViewItemSize => new Size(ThumbnailWidth + 8, ThumbnailHeight + 48 + 6);

        #endregion

        #region ConnectCurrentItem

        /// <summary>
        /// Subscribed in the CurrentItem setter after the new item is stored; paired with
        /// DisconnectCurrentItem so each item has at most one subscription from this view.
        /// </summary>
        private void ConnectCurrentItem()
        {
            if (CurrentItem != null)
                CurrentItem.ChildEnumerationCompleted += CurrentItem_ChildEnumerationCompleted;
        }

        private void DisconnectCurrentItem()
        {
            if (CurrentItem != null)
                CurrentItem.ChildEnumerationCompleted -= CurrentItem_ChildEnumerationCompleted;
        }

        /// <summary>
        /// Runs when the current item finishes enumerating its children. It uses the sender rather
        /// than CurrentItem, and it drops queued thumbnail jobs before rebuilding, because the
        /// rebuild replaces every list entry.
        /// </summary>
        private void CurrentItem_ChildEnumerationCompleted(object sender, EventArgs e)
        {
            ClearPendingThumbnailJobs();
            CreateListView(sender as ExplorerItem);
        }
        #endregion

        public FileSystemContentView()
        {
            // The collection and its view are created before InitializeComponent so that bindings
            // set up by the XAML find them.
            ContentList = new ObservableCollection<ExplorerItem>();
            ContentListView = new ListCollectionView(ContentList);

            InitializeComponent();

            // Created after InitializeComponent so that the FontFamily and FontSize set in XAML
            // are used, with the size taken as pixels.
            ListViewItemSizeProvider = new ListViewItemSizeProvider(new System.Drawing.Font(FontFamily.ToString(), (float)FontSize, System.Drawing.GraphicsUnit.Pixel));

            // Lets the XAML bind directly to this control's properties, such as ContentListView
            // and the thumbnail sizes.
            DataContext = this;
        }

        /// <summary>
        /// Builds a fresh list from lvFiles.SelectedItems on every read, so callers get a snapshot
        /// that later selection changes do not alter.
        /// </summary>
        public List<ExplorerItem> SelectedItems
        {
            get
            {
                List<ExplorerItem> selectedItems = new List<ExplorerItem>();

                foreach (ExplorerItem item in lvFiles.SelectedItems)
                {
                    var newItem = item;
                    selectedItems.Add(newItem);
                }

                return selectedItems;
            }
        }

        #region View
        /// <summary>
        /// False means the next SortBy call sorts ascending; SortBy flips the value after each
        /// call.
        /// </summary>
        public static readonly DependencyProperty SortDirectionProperty = DependencyProperty.Register(nameof(SortDirection), typeof(bool), typeof(FileSystemContentView), new UIPropertyMetadata(false));
        public bool SortDirection
        {
            get => (bool)GetValue(SortDirectionProperty);
            set => SetValue(SortDirectionProperty, value);
        }

        /// <summary>
        /// Keeps a file only if its lower-cased extension is in ExplorerUserControl.FileExtensions,
        /// so "clip.MP4" is tested as ".mp4". If anything throws, for example a null Location
        /// making ToLower fail, the file is kept.
        /// </summary>
        private bool PassesFilter(ExplorerItem item)
        {
            try
            {
                string path = item.Location;
                string extension = System.IO.Path.GetExtension(path).ToLower();
                bool isAllowed = ExplorerUserControl.FileExtensions.Contains(extension);
                return isAllowed;
            }
            catch (Exception)
            { }

            return true;
        }

        /// <summary>
        /// Forwards to the current item; does nothing while none is set.
        /// </summary>
        private void ClearPendingThumbnailJobs()
        {
            if (CurrentItem != null)
                CurrentItem.ClearPendingThumbnailJobs();
        }

        /// <summary>
        /// Folders from Items are added first and unfiltered, then FileItems that pass
        /// PassesFilter. A null item leaves the list empty. The scroll position is reset either way
        /// so a new folder starts at the top-left.
        /// </summary>
        private void CreateListView(ExplorerItem selectedItem)
        {
            lock (ContentList)
            {
                ContentList.Clear();

                if (selectedItem != null)
                {
                    // Add Folders
                    foreach (ExplorerItem folder in selectedItem.Items)
                    {
                        ContentList.Add(folder);
                    }

                    // Add Files (filtered)
                    foreach (ExplorerItem file in selectedItem.FileItems.Where(PassesFilter))
                    {
                        ContentList.Add(file);
                    }
                }

                ScrollToTopLeft();
            }
        }

        /// <summary>
        /// Restores the saved sort. SortDirection is set to true for "Descending", which SortBy
        /// then reads as the direction to use before flipping it.
        /// </summary>
        public void SetDefaultSort()
        {
            SortDirection = ExplorerSettings.Instance.SortDirection == "Descending";
            SortBy(ExplorerSettings.Instance.SortBy);
        }

        /// <summary>
        /// Replaces all sort descriptions on the ListView items with one per factor in the given
        /// order, all in the same direction, and turns on live sorting for the same properties so
        /// edits to them re-sort the list.
        /// </summary>
        public void SortList(List<string> sortFactors, ListSortDirection direction)
        {
            lvFiles.Items.SortDescriptions.Clear();
            lvFiles.Items.LiveSortingProperties.Clear();

            foreach (string sortFactor in sortFactors)
            {
                lvFiles.Items.SortDescriptions.Add(new SortDescription(sortFactor, direction));
                lvFiles.Items.LiveSortingProperties.Add(sortFactor);
            }

            lvFiles.Items.IsLiveSorting = true;
        }

        /// <summary>
        /// Each routed command below passes one fixed member name to SortBy; a repeated command
        /// reverses the direction because SortBy toggles SortDirection.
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

        /// <summary>
        /// Reads the direction from SortDirection and then inverts it, so calling this twice with
        /// the same member alternates ascending and descending. The key list always starts with
        /// "FileType", adds Member unless it is already there, and ends with "Title" unless
        /// present: SortBy("Date") gives FileType, Date, Title, while SortBy("Title") gives
        /// FileType, Title. The member and direction are then shown in the view menu and saved to
        /// ExplorerSettings.
        /// </summary>
        public void SortBy(string Member)
        {
            ListSortDirection direction = SortDirection ? ListSortDirection.Descending : ListSortDirection.Ascending;
            SortDirection = !SortDirection;

            List<string> sortFactors = new List<string>();
            sortFactors.Add("FileType");
            if (!sortFactors.Contains(Member))
                sortFactors.Add(Member);

            if (!sortFactors.Contains("Title"))
                sortFactors.Add("Title");

            ContentListView.CustomSort = new ExplorerItemComparer(sortFactors, direction);
            string sortDir = direction == ListSortDirection.Descending ? "Descending" : "Ascending";
            _viewMenu.UpdateViewMenu(Member, sortDir);
            ExplorerSettings.Instance.SortBy = Member;
            ExplorerSettings.Instance.SortDirection = sortDir;
        }

        /// <summary>
        /// Enables every command bound to this handler unconditionally.
        /// </summary>
        private void CmdCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        #region NameEditor
        /// <summary>
        /// Shared by Enter and both lost-focus events. It commits the editor text to the bound
        /// item, and when a folder rename succeeds it copies the folder's new location into the
        /// toolbar's location box.
        /// </summary>
        void NameEditor_Refresh(object sender)
        {
            if (!(sender is TextBox nameEditor))
                return;

            if (nameEditor.DataContext is ExplorerItem item)
            {
                if (item.CommitNameEdit(nameEditor.Text))
                {
                    if (item.IsFolder)
                    {
                        ExplorerUserControl.Windows.Toolbar.LocationTextBox.Text = item.Location;
                    }
                }
            }
        }

        void NameEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            NameEditor_Refresh(sender);
        }

        void NameEditor_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            NameEditor_Refresh(sender);
        }

        /// <summary>
        /// Enter commits the edit and Escape discards it through CancelNameEdit; both are marked
        /// handled so the list does not also react. Other keys pass through.
        /// </summary>
        void NameEditor_KeyDown(object sender, KeyEventArgs e)
        {
            var nameEditor = sender as TextBox;
            switch (e.Key)
            {
                case Key.Enter:
                    NameEditor_Refresh(sender);
                    e.Handled = true;
                    break;
                case Key.Escape:
                    if (nameEditor != null)
                    {
                        if (nameEditor.DataContext is ExplorerItem item)
                        {
                            item.CancelNameEdit();
                        }
                    }
                    e.Handled = true;
                    break;
            }
        }

        /// <summary>
        /// Loads the item's current title into the editor and selects all of it, so typing replaces
        /// the whole name.
        /// </summary>
        void NameEditor_GotFocus(object sender, RoutedEventArgs e)
        {
            if (sender is TextBox nameEditor)
            {
                if (nameEditor.DataContext is ExplorerItem item)
                {
                    nameEditor.Text = item.Title;
                    nameEditor?.SelectAll();
                }
            }
        }
        #endregion

        #region VisibleColumns
        /// <summary>
        /// Walks the context menu recursively and sets the check mark on the leaf item whose Tag
        /// matches the column header's Tag. A column counts as visible when its width is not 0, and
        /// the search stops at the first match in each menu level.
        /// </summary>
        private void Setup_VisibleColumnsContextMenu(GridViewColumn column, ItemCollection items)
        {
            var gridCol = column.Header as GridViewColumnHeader;
            foreach (var item in items)
            {
                if (item is MenuItem menuItem)
                {
                    if (menuItem.HasItems)
                    {
                        Setup_VisibleColumnsContextMenu(column, ((MenuItem)item).Items);
                    }
                    else
                    {
                        var menu = item as System.Windows.Controls.MenuItem;
                        if (gridCol.Tag?.ToString() == menu.Tag?.ToString())
                        {
                            ((System.Windows.Controls.MenuItem)item).IsChecked = column.Width != 0;
                            break;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Runs when the column context menu opens, so the check marks reflect the current column
        /// widths.
        /// </summary>
        private void Setup_VisibleColumnsContextMenu(object sender, System.Windows.Controls.ContextMenuEventArgs e)
        {
            ContextMenu contextMenu = (sender as Grid).ContextMenu;

            var view = lvFiles.View as GridView;
            foreach (var column in view.Columns)
            {
                var gridCol = column.Header as GridViewColumnHeader;
                Setup_VisibleColumnsContextMenu(column, contextMenu.Items);
            }
        }

        /// <summary>
        /// Finds the column whose header Tag matches the clicked item's Tag. Checking it sets Width
        /// to NaN, which lets the column size itself; unchecking sets 0, which hides it.
        /// </summary>
        private void VisibleColumnMenuItem_Click(object sender, RoutedEventArgs e)
        {
            var view = lvFiles.View as GridView;
            var menuItem = sender as MenuItem;
            foreach (var column in view.Columns)
            {
                var gridCol = column.Header as GridViewColumnHeader;
                if (gridCol.Tag?.ToString() == menuItem.Tag?.ToString())
                {
                    column.Width = menuItem.IsChecked ? double.NaN : 0;
                    break;
                }
            }
        }
        #endregion

        #region ListViewControl
        /// <summary>
        /// Identifies the style by reference against the two resources; any other style, including
        /// the thumbnail style, counts as Thumbnail.
        /// </summary>
        public ExplorerUserControl.Windows.ListViewStyle CurrentListViewStyle()
        {
            if (lvFiles.Style == this.Resources["ListViewListStyle"] as System.Windows.Style)
            {
                return ExplorerUserControl.Windows.ListViewStyle.List;
            }
            else if (lvFiles.Style == this.Resources["ListViewDetailsStyle"] as System.Windows.Style)
            {
                return ExplorerUserControl.Windows.ListViewStyle.Detail;
            }
            else
            {
                return ExplorerUserControl.Windows.ListViewStyle.Thumbnail;
            }
        }

        /// <summary>
        /// Applies the resource style for the view, syncs the view menu, then reloads the saved
        /// column state so the detail columns regain their stored widths.
        /// </summary>
        public void SwitchView(ExplorerUserControl.Windows.ListViewStyle view)
        {
            if (view == ExplorerUserControl.Windows.ListViewStyle.List)
            {
                lvFiles.Style = this.Resources["ListViewListStyle"] as System.Windows.Style;
            }
            if (view == ExplorerUserControl.Windows.ListViewStyle.Detail)
            {
                lvFiles.Style = this.Resources["ListViewDetailsStyle"] as System.Windows.Style;
            }
            if (view == ExplorerUserControl.Windows.ListViewStyle.Thumbnail)
            {
                lvFiles.Style = this.Resources["ListViewThumbnailsStyle"] as System.Windows.Style;
            }

            _viewMenu.SwitchView(view);

            ExplorerSettings.Instance.LoadColumnState(this);
        }

        #region mouse handling

        /// <summary>
        /// True while either Shift or Ctrl is held; used to leave multi-selection gestures to the
        /// ListView.
        /// </summary>
        private bool IsUnionKeyMod()
        {
            return Keyboard.IsKeyDown(System.Windows.Input.Key.LeftShift) || Keyboard.IsKeyDown(System.Windows.Input.Key.RightShift) || Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
        }

        private bool IsZoomMode()
        {
            return Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
        }

        private bool IsForcedSelectionMode()
        {
            return Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
        }

        /// <summary>
        /// Only left and right buttons are handled. The start point is captured after the reset,
        /// relative to the selection canvas. Box selection is enabled here only while Ctrl is held
        /// and the click is not on an empty "ButtonGrid". Clicking an item's "ButtonGrid" selects
        /// that item unless it is already part of the selection, so a multi-selection survives a
        /// press on one of its members.
        /// </summary>
        void lvFiles_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left && e.ChangedButton != MouseButton.Right)
                return;

            // as the follwing code uses "selectionCanvas" we need to reset it first
            HideAndResetSelectionRect();

            m_dragStartItem = null;
            m_enableNameEditorOnMouseUp = false;

            // 1. to get current mouse-position. necessary for box-selection (HideAndResetSelectionRect sets position to zero)
            // 2. remember if mouse was pressed
            m_dragStartPoint = e.GetPosition(selectionCanvas);

            // The data context of the clicked element identifies the item; an element without an
            // ExplorerItem context yields null.
            FrameworkElement element = e.OriginalSource as FrameworkElement;
            ExplorerItem item = element.DataContext as ExplorerItem;
            bool hitElement = element.Name == "ButtonGrid" && item != null;

            bool clickOutsideItem = element.Name == "ButtonGrid" && item == null;

            m_boxSelectionEnabled = false;

            if (IsForcedSelectionMode() && !clickOutsideItem)
                m_boxSelectionEnabled = true;

            if (hitElement)
            {
                if(!SelectedItems.Contains(item))
                    lvFiles.SelectedItem = item;
            }
        }

        /// <summary>
        /// A press whose source is not a Grid is treated as a press on empty list space: the list
        /// takes focus, box selection is enabled and the selection is cleared.
        /// </summary>
        private void lvFiles_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // ignore if mouse down on children
            Grid grid = e.OriginalSource as Grid;
            if (grid != null)
                return;

            lvFiles.Focus();
            m_boxSelectionEnabled = true;
            lvFiles.SelectedItems.Clear();

            if (e.ChangedButton == MouseButton.Right && CurrentItem != null)
            {
                // manually raise Explorer.MoreButton_Click on RightClick
                // workaround: as 'ListViewPanel' context menu is not accessible
                ExplorerUserControl.Windows.Explorer.MenuItems.MoreButton_Click(sender, e);
            }
        }

        /// <summary>
        /// Needs a pressed button and a start point from PreviewMouseDown. A left-button drag with
        /// box selection updates the rectangle and the selection. Otherwise, once the pointer has
        /// moved past the drag distance from a pressed item, a drag of the current selection
        /// starts, and the start point is cleared so that only one drag starts per press.
        /// </summary>
        void lvFiles_MouseMove(object sender, MouseEventArgs e)
        {
            if ((e.LeftButton != MouseButtonState.Pressed) && (e.RightButton != MouseButtonState.Pressed))
                return;

            if (!m_dragStartPoint.HasValue)
                return;

            Point mPos = e.GetPosition(selectionCanvas);
            // Start minus current position; ShowSelectionRect uses its sign to find the
            // rectangle's top-left corner.
            Vector diff = m_dragStartPoint.Value - mPos;

            if (e.LeftButton == MouseButtonState.Pressed && m_boxSelectionEnabled)
            {
                ShowSelectionRect(mPos, diff);
                SelectDuringDrag();
            }
            else if (ExplorerDragAndDrop.OutsideDragDistance(diff) && m_dragStartItem != null)
            {
                // Drag operation has to be initiated in "MainWindow::MouseMove" not "MouseDown".
                // The subsequent processed "MouseUp" event swallows the "Drop" event.
                // This is a known problem with MouseDown and MouseUp handling in WPF.
                m_dragAndDropWasTriggered = true;
                ExplorerDragAndDrop.DoDragAndDrop(this, SelectedItems);
                m_dragStartPoint = null;
            }
        }

        private void lvFiles_MouseLeave(object sender, MouseEventArgs e)
        {
            HideAndResetSelectionRect();
        }

        /// <summary>
        /// Ends any box selection and drops the start point, so further movement without a new
        /// press does nothing.
        /// </summary>
        void lvFiles_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            HideAndResetSelectionRect();
            m_dragStartPoint = null;
        }

        /// <summary>
        /// Ctrl plus the wheel zooms instead of scrolling. In list style the wheel scrolls
        /// horizontally: a delta of 120 moves the offset 120 pixels to the left.
        /// </summary>
        void lvFiles_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (IsZoomMode())
            {
                ZoomOrSwitchListView(e);
                e.Handled = true;
                return;
            }

            ExplorerUserControl.Windows.ListViewStyle listViewStyle = this.CurrentListViewStyle();
            if (listViewStyle == ExplorerUserControl.Windows.ListViewStyle.List)
            {
                // workaroud stop scroll to next item
                if (VisualTreeHelper.GetChildrenCount(lvFiles) == 0)
                    return;

                // The first visual child of the ListView is expected to be its ScrollViewer; if it
                // is not, the wheel event is left unhandled.
                if (VisualTreeHelper.GetChild(lvFiles, 0) is ScrollViewer sc)
                {
                    sc.ScrollToHorizontalOffset(sc.HorizontalOffset - e.Delta);
                    e.Handled = true;
                }
            }
        }
        #endregion

        #region scroll ListView to TopLeft
        /// <summary>
        /// Returns without scrolling if the ListView's visual tree has not been built yet.
        /// </summary>
        void ScrollToTopLeft()
        {
            if (VisualTreeHelper.GetChildrenCount(lvFiles) == 0)
                return;

            if (VisualTreeHelper.GetChild(lvFiles, 0) is ScrollViewer sc)
            {
                sc.ScrollToTop();
                sc.ScrollToLeftEnd();
            }
        }
        #endregion

        #region box selection
        /// <summary>
        /// Tests each generated container against the selection rectangle in ListView coordinates;
        /// containers not yet generated are skipped. An item is hit unless it lies wholly to one
        /// side of the rectangle.
        /// </summary>
        void SelectDuringDrag()
        {
            double left = Canvas.GetLeft(selectionRect);
            double top = Canvas.GetTop(selectionRect);
            double width = selectionRect.Width;
            double height = selectionRect.Height;

            List<ListViewItem> resultList = new List<ListViewItem>();
            for (int i = 0; i < lvFiles.ItemContainerGenerator.Items.Count; i++)
            {
                if (lvFiles.ItemContainerGenerator.ContainerFromIndex(i) is ListViewItem item)
                {
                    Point p = item.TransformToAncestor(lvFiles).Transform(new Point(0, 0));
                    double x = p.X;
                    double y = p.Y;
                    double w = item.ActualWidth;
                    double h = item.ActualHeight;

                    // if no intersection occurs to all selection box borders...
                    if (!((x + w) < left || (y + h) < top || (left + width) < x || (top + height) < y))
                        resultList.Add(item);
                }
            }

            // some border-cases
            if (resultList.Count == 0 || (resultList.Count == 1 && resultList[0].IsSelected))
                return;

            // Deselects every generated container so the rectangle's hits become the whole
            // selection.
            for (int i = 0; i < lvFiles.ItemContainerGenerator.Items.Count; i++)            //deselect all
            {
                if (lvFiles.ItemContainerGenerator.ContainerFromIndex(i) is ListViewItem item)
                    item.IsSelected = false;
            }
            foreach (var item in resultList)                                                //select matching items
                item.IsSelected = true;
        }

        /// <summary>
        /// Rectangle from the start point to the pointer in any direction. Start (100,50) and
        /// pointer (40,80) give diff (60,-30), so left = 40, top = 80 - 30 = 50, width 60 and
        /// height 30.
        /// </summary>
        void ShowSelectionRect(Point mpos, Vector diff)
        {
            selectionCanvas.Visibility = Visibility.Visible;
            Canvas.SetLeft(selectionRect, mpos.X + Math.Min(0, diff.X));
            Canvas.SetTop(selectionRect, mpos.Y + Math.Min(0, diff.Y));
            selectionRect.Width = System.Math.Abs(diff.X);
            selectionRect.Height = System.Math.Abs(diff.Y);
        }

        /// <summary>
        /// Zero size and hidden; called before each new press, on mouse up and when the pointer
        /// leaves the list.
        /// </summary>
        void HideAndResetSelectionRect()
        {
            selectionRect.Width = 0;
            selectionRect.Height = 0;
            selectionCanvas.Visibility = Visibility.Hidden;
        }
        #endregion
        #endregion

        #region selection handling
        /// <summary>
        /// Null when the toolbar's AutoPlay toggle is in its indeterminate state, which the caller
        /// treats as off.
        /// </summary>
        bool? IsAutoPlay
        {
            get { return ExplorerUserControl.Windows.Toolbar.AutoPlay.IsChecked; }
        }

        /// <summary>
        /// Starts a preview only when AutoPlay is checked, no Shift or Ctrl is held and exactly one
        /// item is selected; otherwise the preview stays stopped.
        /// </summary>
        void lvFiles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // this is important for switching between selected items
            // without it: preview is not switching anymore
            // we clear the chosen preview-setting, because it could be a different media type as the one it was used for before
            // instead we will start the preview-setting which is used when will start the preview later on (depending on selected items)
            ExplorerActions.PreviewStop();

            if (lvFiles.SelectedItem is ExplorerItem item)
            {
                if (!IsUnionKeyMod()) // start preview only when no modifier key is pressed
                {
                    if (IsAutoPlay == true && SelectedItems.Count() == 1)
                    {
                        ExplorerActions.PreviewStart(item);
                    }
                }
            }
        }
        #endregion

        #region keyboard
        /// <summary>
        /// True when the selected item's name editor is visible; with no selected item this is
        /// false.
        /// </summary>
        private bool IsNameEditorOpen()
        {
            if (!(lvFiles.SelectedItem is ExplorerItem selectedItem))
                return false;

            return selectedItem.NameEditorVisibilityLV == Visibility.Visible;
        }

        /// <summary>
        /// Type-ahead: a letter or digit without Shift or Ctrl jumps to the next matching item. The
        /// virtual key code of a letter key is its upper-case character, so pressing A searches for
        /// "A".
        /// </summary>
        void lvFiles_OnPreviewKeyDown(object sender, KeyEventArgs e)
        {
            // If the focus is set to the name editor, then no custom key handling must be done. e.g. Control + c - Copy.
            if (IsNameEditorOpen())
                return;
            
            if (ExplorerNavigation.IsAlphabetOrDigit(e) && !IsUnionKeyMod())
            {
                var charValue = (char)KeyInterop.VirtualKeyFromKey(e.Key);
                lvFiles_GotoNextItem(charValue.ToString());
                e.Handled = true;
            }
        }

        /// <summary>
        /// Searches ContentList rather than the sorted view, starting from the selected item; when
        /// a match is found it is selected and scrolled into view.
        /// </summary>
        void lvFiles_GotoNextItem(string searchChar)
        {
            ExplorerItem currentItem = lvFiles.SelectedItem as ExplorerItem;
            ExplorerItem nextSearchItem = ExplorerNavigation.GetNextSearchItem(ContentList.ToList(), currentItem, searchChar);

            if (nextSearchItem != null)
            {
                lvFiles.SelectedItem = nextSearchItem;
                lvFiles.ScrollIntoView(nextSearchItem);
            }
        }

        /// <summary>
        /// Stops the preview only when focus has left this control and all its children, not when
        /// it moves between children.
        /// </summary>
        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            if (!IsKeyboardFocusWithin)
            {
                ExplorerActions.PreviewStop();
            }
            base.OnLostKeyboardFocus(e);
        }
        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so the CurrentItem setter raises
        /// "CurrentItem" without passing it.
        /// </summary>
        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region ThumbnailZoom
        /// <summary>
        /// A change also notifies the three sizes derived from it, so thumbnail bindings refresh
        /// together.
        /// </summary>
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
                    NotifyPropertyChanged("ThumbnailZoom");
                    NotifyPropertyChanged("ThumbnailWidth");
                    NotifyPropertyChanged("ThumbnailHeight");
                    NotifyPropertyChanged("ThumbnailViewItemSize");
                }
            }
        }
        private int m_ThumbnailZoom;

        /// <summary>
        /// Width and height keep a 16:9 ratio: zoom 0 gives 96 x 54 and zoom 8 gives 224 x 126.
        /// </summary>
        public int ThumbnailWidth => (ThumbnailZoom + 6) * 16;
        public int ThumbnailHeight => (ThumbnailZoom + 6) * 9;

        /// <summary>
        /// Wheel up moves List to Detail to Thumbnail at zoom 0, then raises the zoom one step per
        /// notch up to 8. Wheel down lowers the zoom, and at zoom 0 steps back to Detail and then
        /// to List. A zero delta changes nothing.
        /// </summary>
        void ZoomOrSwitchListView(MouseWheelEventArgs e)
        {
            int zoomFactor = Math.Sign(e.Delta);

            switch (CurrentListViewStyle())
            {
                case ExplorerUserControl.Windows.ListViewStyle.List:
                    if (zoomFactor > 0)
                    {
                        SwitchView(ExplorerUserControl.Windows.ListViewStyle.Detail);
                    }
                    break;
                case ExplorerUserControl.Windows.ListViewStyle.Detail:
                    if (zoomFactor > 0)
                    {
                        SwitchView(ExplorerUserControl.Windows.ListViewStyle.Thumbnail);
                        ThumbnailZoom = 0;
                    }
                    else
                    {
                        SwitchView(ExplorerUserControl.Windows.ListViewStyle.List);
                    }
                    break;
                case ExplorerUserControl.Windows.ListViewStyle.Thumbnail:
                    if (zoomFactor < 0 && ThumbnailZoom == 0)
                    {
                        SwitchView(ExplorerUserControl.Windows.ListViewStyle.Detail);
                    }
                    else
                    {
                        ThumbnailZoom = Math.Min(8, ThumbnailZoom + zoomFactor); // Clamp to [0,8]
                    }
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Lets the item's own menu prepare its entries for that item before the context menu is
        /// shown.
        /// </summary>
        private void RootGrid_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            Grid grid = sender as Grid;
            if (grid is Grid)
            {
                if (grid.DataContext is ExplorerItem item)
                {
                    if (item.Menu is IExplorerItemMenu exMenu)
                    {
                        exMenu.SetupMenu(item);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the shortcut file at the item's location and navigates to its target; nothing
        /// happens if there is no navigation object.
        /// </summary>
        void NavigateToLink(ExplorerItem item)
        {
            if (item.IsLink())
            {
                var linkTarget = LinkHelper.ResolveShortcut(item.Location);
                ExplorerUserControl.Windows.Navigation?.NavigateToAsync(linkTarget);
            }
        }

        #region drag and drop
        /// <remarks>
        /// Drag operation has to be initiated in "MainWindow::MouseMove" not "MouseDown".
        /// The subsequent processed "MouseUp" event swallows the "Drop" event.
        /// This is a known problem with MouseDown and MouseUp handling in WPF.
        /// </remarks>
        private bool m_dragAndDropWasTriggered;
        /// <summary>
        /// Set when a press should start a rubber-band selection; it blocks the click-to-select
        /// logic in ItemRootGrid_MouseUpClick.
        /// </summary>
        private bool m_boxSelectionEnabled;
        /// <summary>
        /// Pointer position in selection-canvas coordinates at the last press; null when no drag is
        /// possible.
        /// </summary>
        private Point? m_dragStartPoint;
        /// <summary>
        /// Item under the last plain press; a drag and drop starts only when this is set.
        /// </summary>
        private object m_dragStartItem;
        /// <summary>
        /// Decided on mouse down: the rename editor should open only if the item was already the
        /// sole selection when it was clicked.
        /// </summary>
        private bool m_enableNameEditorOnMouseUp;
        /// <summary>
        /// Pending single-click timer; a double click stops and discards it so the rename editor
        /// does not open.
        /// </summary>
        private System.Timers.Timer m_dblClickTimer;

        /// <summary>
        /// Shift or Ctrl presses are left to the ListView. A double click stops the rename timer
        /// and then opens the item: links are followed, files go to the trimmer or the timeline
        /// according to the preference, and folders are expanded in the project explorer. A single
        /// click marks the event handled, decides whether a rename may follow, and selects and
        /// anchors the item unless it is already selected.
        /// </summary>
        private void ItemRootGrid_MouseDownClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left && e.ChangedButton != MouseButton.Right)
                return;

            var grid = sender as Grid;
            var item = grid.DataContext as ExplorerItem;
            if (item == null)
                return;

            if (IsUnionKeyMod())
                return;// no selection change if Ctrl or Shift

            m_dragStartItem = item;
            m_dragAndDropWasTriggered = false;

            if (e.ClickCount == 2)
            {
                // If we do not stop this timer. We have: 2x DblClick-Event
                m_dblClickTimer?.Stop();
                m_dblClickTimer = null;

                // The item is already selected on the first Mouse-Click. e.g.: Select item then AddToTimeline
                if (item.IsLink())
                {
                    NavigateToLink(item);
                }
                else if (item.IsFile)
                {
                    if(ExplorerUserControl.Windows.Vegas.GetPreference(TPreferenceBOOLType.bDoubleClickOpen2Trimmer))
                        ExplorerActions.OpenInTrimmer(item);
                    else
                        ExplorerActions.AddToTimeline(new List<ExplorerItem>() {item});
                }
                else // Is Folder
                {
                    // Expand & Select Item in ProjectExplorer
                    ExplorerNavigation.ExpandAndSelectItem(item);
                }
            }
            else
            {
                // Show NameEditor window on single mouse click, if the item is already selected and can be renamed.
                if (SelectedItems.Contains(item) && SelectedItems.Count == 1 && item.IsRenamable)
                    m_enableNameEditorOnMouseUp = item.NameEditorVisibilityLV != Visibility.Visible;

                lvFiles.Focus();
                e.Handled = true;

                if (!SelectedItems.Contains(item))
                {
                    lvFiles.SelectedItem = item;
                    lvFiles.AnchorItem = item;
                }
            }
        }

        /// <summary>
        /// A plain left click with no drag, no box selection and no modifier narrows the selection
        /// to this item. For a renamable item it starts a one-shot timer with the system
        /// double-click interval. If no double click stops the timer first, it shows or collapses
        /// the name editor according to the flag set on mouse down.
        /// </summary>
        private void ItemRootGrid_MouseUpClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left)
                return;

            var grid = sender as Grid;
            ExplorerItem senderItem = grid.DataContext as ExplorerItem;
            if (senderItem != null)
            {
                if (!m_dragAndDropWasTriggered && !m_boxSelectionEnabled && !IsUnionKeyMod()) // no selection change when dragging, ctrl or selectionbox
                {
                    lvFiles.SelectedItems.Clear();
                    lvFiles.SelectedItems.Add(senderItem);

                    // Non Rename-Enabled Items - i.e. PickList_Entry: Do not open NameEditor-Window.
                    if (e.ClickCount == 1 && senderItem.IsRenamable && !IsUnionKeyMod())
                    {
                        m_dblClickTimer = new System.Timers.Timer(System.Windows.Forms.SystemInformation.DoubleClickTime);
                        m_dblClickTimer.Elapsed += delegate (object timerSender, ElapsedEventArgs eventArgs)
                        {
                            senderItem.NameEditorVisibilityLV = m_enableNameEditorOnMouseUp ? Visibility.Visible : Visibility.Collapsed;
                        };
                        m_dblClickTimer.AutoReset = false;
                        m_dblClickTimer.Start();
                    }
                }
            }
        }
        #endregion

        #region track event count changed

        /// <summary>
        /// Hooks the application's track-event-count notification once the ListView has loaded.
        /// </summary>
        private void LvFiles_OnLoaded(object sender, RoutedEventArgs e)
        {
            ExplorerUserControl.Windows.Vegas.TrackEventCountChanged += Vegas_TrackEventCountChanged;
        }

        /// <summary>
        /// Runs only when the preference linking the media pool to the explorer is on, the
        /// application exists and the list has items. Every item's CountMediaOnTime is reset to 0
        /// and then set to the use count of the first media pool entry with the same location.
        /// </summary>
        void HandleTrackEventCountChanged()
        {
            bool showColumn = ExplorerUserControl.Windows.Vegas.GetPreference(TPreferenceBOOLType.bConnectMediaPoolWithExplorer);
            if (!showColumn)
                return;

            var app = ExplorerUserControl.Windows.Vegas;
            if (app == null)
                return;

            if (!ContentList.Any())
                return;

            // A method that returns a collection of used media (link .. used)
            List<UsedMedia> GetMediaPoolLinkedList(Vegas vegas)
            {
                // Returns null when there is no project or media pool; the caller replaces that
                // with an empty list.
                return vegas.Project?.MediaPool?
                    .OfType<Media>()
                    .ToList()
                    .Select(media => new UsedMedia
                    {
                        Location = media.FilePath,
                        Used = media.UseCount
                    }).ToList();
            }

            // A method that returns a collection of used media of the content list
            List<UsedMedia> GetContentList(ObservableCollection<ExplorerItem> contentList)
            {
                return contentList
                    .Select(item => new UsedMedia
                    {
                        Location = item.Location,
                        Used = item.CountMediaOnTime
                    })
                    .ToList();
            }

            // Get used media collections
            var itemList = GetMediaPoolLinkedList(app) ?? new List<UsedMedia>();
            var contentList = GetContentList(ContentList);

            // Collect the media pool entries to compare with
            var compareList = itemList.Except(contentList).ToList();

            // Set the current amount of used files
            foreach (var current in ContentList)
            {
                current.CountMediaOnTime = 0;

                foreach (var comp in compareList)
                {
                    if (comp.Location == current.Location)
                    {
                        current.CountMediaOnTime = comp.Used;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Entry point from the application event and from the CurrentItem setter; the refresh runs
        /// inside a PerformanceMeasurement scope that is disposed when it returns.
        /// </summary>
        private void Vegas_TrackEventCountChanged(object sender, EventArgs e)
        {
            using (new PerformanceMeasurement(nameof(HandleTrackEventCountChanged)))
                HandleTrackEventCountChanged();
        }

        #endregion

        /// <summary>
        /// Pairs a file path with a use count so that media pool entries and list items can be
        /// compared by location.
        /// </summary>
        private class UsedMedia
        {
            public string Location { get; set; }
            public int Used { get; set; }

            public UsedMedia()
            {
            }
        }
    }
}
