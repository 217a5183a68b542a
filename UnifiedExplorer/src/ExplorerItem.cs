/*
 * Presents an IExplorerItemImpl as a bindable WPF tree node, forwarding most properties and file
 * operations to the implementation while managing children, renaming, icons and media details
 * itself. Child folders go into m_items and files into FileItems, both filled by Populate when
 * Impl reports each child; reading Items asks Impl to enumerate, and completion runs Populate
 * under a lock on Impl. Media details load lazily through MediaInfoLoader, guarded by m_lock and a
 * None, Loading, Ready state, and storing the result raises change notifications for every
 * dependent property. ExplorerItemComparer orders items by one named column or a list of them, and
 * TreeNodeComparer fixes that to ascending title order for ItemsCollectionView.
 */
using CalsaVel.RaldaVo.MediaInfo;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    /// <summary>
    /// Bindable node whose children, thumbnails and media details are fetched on demand, mostly as
    /// a side effect of property reads.
    /// </summary>
    public class ExplorerItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing implementation; nearly every public property and operation forwards to it, so it
        /// is set first in the constructor.
        /// </summary>
        public IExplorerItemImpl Impl { get; private set; }

        /// <summary>
        /// Cache of the display name, filled on first read of Title and replaced only by a
        /// successful rename.
        /// </summary>
        private string m_title;
        /// <summary>
        /// Two independent name editor flags, both collapsed at first; CommitNameEdit accepts an
        /// edit if either one is visible.
        /// </summary>
        private System.Windows.Visibility m_Visibility = System.Windows.Visibility.Collapsed;
        private System.Windows.Visibility m_VisibilityLV = System.Windows.Visibility.Collapsed;
        private bool m_IsExpanded;
        private int m_CountMediaOnTime;
        /// <summary>
        /// Seeded by IsNetworkDrive during Initialize and overwritten by Populate once children are
        /// known.
        /// </summary>
        private bool m_IsNetworkOrHasItems;
        private bool m_IsSelected;

        /// <summary>
        /// Moves from None to Loading in LoadMediaInfo and to Ready in the MediaInfo setter;
        /// nothing shown here sets it back to None.
        /// </summary>
        private LoadingState m_MediaInfoLoadingState;
        /// <summary>
        /// Guards m_MediaInfoLoadingState and m_MediaInfo, since the loader delegate may store
        /// results while bindings read them.
        /// </summary>
        private readonly object m_lock = new object();
        private CalsaVel.RaldaVo.MediaInfo.MediaInfo m_MediaInfo;
        /// <summary>
        /// Created once in Initialize, so Enqueue and RaisePriority are handed the same delegate
        /// instance for this item.
        /// </summary>
        private System.Action m_loadMediaInfo;
        
        /// <summary>
        /// Order matters: Impl must be set before Initialize because IsNetworkDrive reads Location
        /// through it, and preloading may enqueue the media job before any binding reads this item.
        /// </summary>
        public ExplorerItem(IExplorerItemImpl impl, ExplorerItem parent)
        {
            Impl = impl;
            Parent = parent;
            ToolTip = new ExplorerToolTip();

            Initialize();
            PreloadMediaInfo();

            // m_items already exists from its field initializer, so the view wraps the same
            // collection that Populate fills.
            ItemsCollectionView = new ListCollectionView(m_items);
        }

        private void Initialize()
        {
            // Runs from the loader queue; assigning MediaInfo marks the state Ready and raises all
            // media notifications.
            m_loadMediaInfo = () => { MediaInfo = Impl.RequestMediaInfo(); };
            // Lets a network drive report itself as expandable before anything has been enumerated
            // on it.
            m_IsNetworkOrHasItems = IsNetworkDrive();
            var incs = Impl as INotifyChildrenChanged;
            if (incs != null)
            {
                // Any change signalled by the implementation leads to a full Refresh, discarding
                // and rebuilding the children.
                incs.ChildrenChanged += (sender, args) => { Refresh(); };
            }
        }

        /// <summary>
        /// For a path like \\server\share\clip.mp4 the root is \\server\share, whose Uri is UNC, so
        /// the result is true; for C:\clip.mp4 the root C:\ is not UNC, so DriveInfo decides by its
        /// drive type. An empty Location, an empty root, or any exception from path parsing, Uri
        /// construction or DriveInfo gives false.
        /// </summary>
        private bool IsNetworkDrive()
        {
            bool isNetworkDrive = false;

            try
            {
                if (!string.IsNullOrEmpty(Location))
                {
                    string driveLetter = System.IO.Path.GetPathRoot(Location);
                    if (!string.IsNullOrEmpty(driveLetter))
                    {
                        isNetworkDrive = new Uri(driveLetter, UriKind.Absolute).IsUnc;
                        if (!isNetworkDrive)
                        {
                            var drive = new System.IO.DriveInfo(driveLetter);
                            if (drive.DriveType == System.IO.DriveType.Network)
                            {
                                isNetworkDrive = true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return isNetworkDrive;
        }

        public System.Windows.FrameworkElement ContentView => Impl.ContentView;

        public void PrepareForContentView() => Impl.PrepareForContentView(this);

        /// <summary>
        /// The children are cleared before Populate because Populate only fills when both child
        /// collections are empty; otherwise the old children would stay.
        /// </summary>
        public void Refresh()
        {
            Impl.Refresh();
            RemoveAllChildItems();
            Populate();
        }

        public void Delete(Action onFinished) => Impl.Delete(onFinished);

        public void Create(string name, Action onFinished) => Impl.Create(name, onFinished);

        public void Move(ExplorerItem source, Action onFinished) => Impl.Move(source.Impl, onFinished);

        public void Copy(ExplorerItem source, Action onFinished) => Impl.Copy(source.Impl, onFinished);

        /// <summary>
        /// Walks folder children and then file children depth first; reading Items here also passes
        /// through its getter, which may enqueue an enumeration.
        /// </summary>
        public void CleanUp()
        {
            foreach (var child in Items)
            {
                child.CleanUp();
            }

            foreach (var child in FileItems)
            {
                child.CleanUp();
            }
        }

        public bool Represents(object node) => Impl.Represents(node);

        public object RawData => Impl.RawData;        

        public ExplorerItem Parent { get; set; }

        /// <summary>
        /// UI automation identifies the node by its current title.
        /// </summary>
        public string AutomationId => Title;

        public string PathPartName => Impl.PathPartName;

        public bool IsRenamable => Impl.IsRenamable;
        public bool IsFile => FileType == ExplorerUserControl.FileType.File;
        /// <summary>
        /// Drives count as folders, so IsFolder and IsDrive are both true for a drive.
        /// </summary>
        public bool IsFolder => FileType == ExplorerUserControl.FileType.Folder || FileType == ExplorerUserControl.FileType.Drive;
        public bool IsDrive => FileType == ExplorerUserControl.FileType.Drive;        

        /// <summary>
        /// The extension is lowered before comparing, so "Clip.LNK" yields ".lnk" and true; an
        /// exception from GetExtension falls through to false.
        /// </summary>
        public bool IsLink()
        {
            try
            {
                if (!String.IsNullOrEmpty(Location))
                {
                    var fileExt = System.IO.Path.GetExtension(Location).ToLower();
                    
                    if (fileExt == ".lnk")
                    {
                        return true;
                    }
                }
            }
            catch
            {
            }

            return false;
        }

        public string Type => Impl.TypeName;

        public ExplorerUserControl.FileType FileType => Impl.FileType;

        public DateTime Date => Impl.Date;

        public long FileSize => Impl.FileSize; 

        public string FileFormat => Impl.FileFormat;

        /// <summary>
        /// Recurses up the Parent chain, so an item is a favorite when it or any ancestor is; a
        /// root with no parent contributes false.
        /// </summary>
        public bool IsFavorite => Impl.IsFavorite || (Parent?.IsFavorite ?? false);        

        public string Location => Impl.Location;

        public bool IsDeletable => Impl.IsDeletable;

        public bool CanCreate => Impl.CanCreate;

        /// <summary>
        /// Callbacks handed to the ItemIcon loaders; going through the setters raises
        /// PropertyChanged so bindings pick up the loaded image.
        /// </summary>
        private void IconLargeLoaded(BitmapSource icon) => Thumb = icon;
      
        private void IconSmallLoaded(BitmapSource icon) => Icon = icon;
       
        /// <summary>
        /// The getter asks Impl again on every read while the cached title is null or empty. The
        /// setter acts only on a different name for a renamable item; Rename returns the name
        /// actually stored, and PropertyChanged is raised even when the rename fails so bindings
        /// re-read and show the kept name.
        /// </summary>
        public string Title
        {
            get
            {
                if (string.IsNullOrEmpty(m_title))
                {
                    m_title = Impl.DisplayName;
                }
                return m_title;
            }
            set
            {
                if (value != m_title && IsRenamable)
                {
                    if (Impl.Rename(value, out var returnValue))
                    {
                        m_title = returnValue;
                    }
                    OnPropertyChanged(nameof(Title));
                }
            }
        }

        /// <summary>
        /// Depth-first preorder search: the predicate sees an item before its descendants, and a
        /// null item returns null. Children are read through Items and FileItems, so only children
        /// already populated are visited, while reading Items may enqueue an enumeration.
        /// </summary>
        public static ExplorerItem FindExplorerItem(ExplorerItem item, Func<ExplorerItem, bool> predicate)
        {
            if (item == null || predicate.Invoke(item))
            {
                return item;
            }

            return FindExplorerItem(item.Items, item.FileItems, predicate);
        }       
        
        /// <summary>
        /// Within one level folders are searched before files; non-ExplorerItem entries are skipped
        /// by OfType and the first match ends the search.
        /// </summary>
        public static ExplorerItem FindExplorerItem(IEnumerable folderItems, IEnumerable fileItems, Func<ExplorerItem, bool> predicate)
        {
            foreach (var item in folderItems.OfType<ExplorerItem>())
            {
                var result = FindExplorerItem(item, predicate);
                if (result != null)
                {
                    return result;
                }
            }

            foreach (var item in fileItems.OfType<ExplorerItem>())
            {
                var result = FindExplorerItem(item, predicate);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// Whenever the item is expanded, Items is read for its side effect: the getter enqueues
        /// enumeration, and for a network drive EnqueueEnumeration proceeds only once IsExpanded or
        /// IsSelected is true.
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return m_IsExpanded;
            }
            set
            {
                if (m_IsExpanded != value)
                {
                    m_IsExpanded = value;
                    OnPropertyChanged(nameof(IsExpanded));
                }

                if (m_IsExpanded)
                {
                    var count = Items.Count();
                }
            }
        }

        public int CountMediaOnTime
        {
            get { return m_CountMediaOnTime; }
            set
            {
                if (m_CountMediaOnTime != value)
                {
                    m_CountMediaOnTime = value;
                    OnPropertyChanged(nameof(CountMediaOnTime));
                }
            }
        }

        /// <summary>
        /// The getter also counts live folder children, so it stays true once any folder arrives
        /// even if the stored flag is false; reading Items may enqueue an enumeration.
        /// </summary>
        public bool IsNetworkOrHasItems
        {
            get
            {
                return m_IsNetworkOrHasItems || Items.Count > 0;
            }
            set
            {
                if (m_IsNetworkOrHasItems != value)
                {
                    m_IsNetworkOrHasItems = value;
                    OnPropertyChanged(nameof(IsNetworkOrHasItems));
                }
            }

        }

        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                if (m_IsSelected != value)
                {
                    m_IsSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// Raises PropertyChanged only on a real change, so repeated assignments of the same value
        /// stay silent.
        /// </summary>
        public System.Windows.Visibility NameEditorVisibility
        {
            get { return m_Visibility; }
            set
            {
                if (m_Visibility == value)
                {
                    return;
                }
                m_Visibility = value;
                OnPropertyChanged(nameof(NameEditorVisibility));
            }
        }

        public System.Windows.Visibility NameEditorVisibilityLV
        {
            get { return m_VisibilityLV; }
            set
            {
                if (m_VisibilityLV == value)
                {
                    return;
                }
                m_VisibilityLV = value;
                OnPropertyChanged(nameof(NameEditorVisibilityLV));
            }
        }

        /// <summary>
        /// Editors are closed before Title is assigned, and true is returned whenever an editor was
        /// open, even if the name is unchanged or Rename fails; with no editor open the typed name
        /// is ignored and false is returned.
        /// </summary>
        public bool CommitNameEdit(string typedName)
        {
            if (NameEditorVisibility == System.Windows.Visibility.Visible || NameEditorVisibilityLV == System.Windows.Visibility.Visible)
            {
                CancelNameEdit();
                Title = typedName;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the fields directly and always raises both notifications, even when both editors
        /// were already collapsed.
        /// </summary>
        public void CancelNameEdit()
        {
            m_Visibility = System.Windows.Visibility.Collapsed;
            m_VisibilityLV = System.Windows.Visibility.Collapsed;
            OnPropertyChanged(nameof(NameEditorVisibility));
            OnPropertyChanged(nameof(NameEditorVisibilityLV));
        }

        /// <summary>
        /// Folder children are handled before file children, each collection in reverse order; only
        /// children whose media job is still Loading are affected.
        /// </summary>
        public void RaiseContentMediaInfoPriority()
        {
            foreach (var child in Items.Reverse<ExplorerItem>())
            {
                child.RaiseMediaInfoJobPriority();
            }

            foreach (var child in FileItems.Reverse<ExplorerItem>())
            {
                child.RaiseMediaInfoJobPriority();
            }
        }

        // MediaInfo

        public static bool IsMediaInfoPreloadEnabled { get; set; }

        /// <summary>
        /// The static flag is read at construction, so items created while it is off load media
        /// details only when a media property is first read.
        /// </summary>
        private void PreloadMediaInfo()
        {
            if (IsMediaInfoPreloadEnabled)
            {
                LoadMediaInfo();
            }
        }

        /// <summary>
        /// Check and transition happen under one lock, so each item enqueues its job at most once
        /// even if several threads ask concurrently.
        /// </summary>
        private void LoadMediaInfo()
        {
            lock (m_lock)
            {
                if (m_MediaInfoLoadingState == LoadingState.None)
                {
                    m_MediaInfoLoadingState = LoadingState.Loading;
                    MediaInfoLoader.Enqueue(m_loadMediaInfo);
                }
            }
        }

        /// <summary>
        /// Returns null until the loader has stored a result; a read in state None starts the load
        /// and raises its priority, a read in state Loading only raises priority. The nested calls
        /// take m_lock again, which the Monitor-based lock allows on the same thread.
        /// </summary>
        private CalsaVel.RaldaVo.MediaInfo.MediaInfo RequestMediaInfo()
        {
            lock (m_lock)
            {
                switch (m_MediaInfoLoadingState)
                {
                    case LoadingState.None:
                        LoadMediaInfo();
                        RaiseMediaInfoJobPriority();
                        return null;
                    case LoadingState.Loading:
                        RaiseMediaInfoJobPriority();
                        return null;
                    case LoadingState.Ready:
                        return m_MediaInfo;
                }
            }
            return null;
        }

        /// <summary>
        /// Only a queued, unfinished job is reprioritised; in None or Ready this does nothing.
        /// </summary>
        private void RaiseMediaInfoJobPriority()
        {
            lock (m_lock)
            {
                if (m_MediaInfoLoadingState == LoadingState.Loading)
                {
                    MediaInfoLoader.RaisePriority(m_loadMediaInfo);
                }
            }
        }

        /// <summary>
        /// Every media getter goes through RequestMediaInfo, so simply binding Width or Duration
        /// starts the load. The setter marks Ready even for a null result, which leaves all media
        /// properties null without another load, and notifies after releasing the lock.
        /// </summary>
        private CalsaVel.RaldaVo.MediaInfo.MediaInfo MediaInfo
        {
            get { return RequestMediaInfo(); }
            set
            {
                lock (m_lock)
                {
                    m_MediaInfoLoadingState = LoadingState.Ready;
                    m_MediaInfo = value;
                }
                NotifyMediaInfoDependentProperties();
            }
        }

        /// <summary>
        /// Must list every property derived from MediaInfo, including PixelCount and Resolution; a
        /// property left out would keep showing the null it returned before loading finished.
        /// </summary>
        private void NotifyMediaInfoDependentProperties()
        {
            OnPropertyChanged(nameof(Width));
            OnPropertyChanged(nameof(Height));
            OnPropertyChanged(nameof(PixelCount));
            OnPropertyChanged(nameof(Resolution));
            OnPropertyChanged(nameof(Duration));
            OnPropertyChanged(nameof(VideoFormat));
            OnPropertyChanged(nameof(FrameRate));
            OnPropertyChanged(nameof(FieldOrder));
            OnPropertyChanged(nameof(DisplayAspectRatio));
            OnPropertyChanged(nameof(BitRate));
            OnPropertyChanged(nameof(BitDepth));
            OnPropertyChanged(nameof(ChromaSubsampling));
            OnPropertyChanged(nameof(ColorSpace));
            OnPropertyChanged(nameof(BitRateString));
            OnPropertyChanged(nameof(AudioFormat));
            OnPropertyChanged(nameof(AudioChannels));
            OnPropertyChanged(nameof(AudioSampleRate));
            OnPropertyChanged(nameof(AudioBitRate));
            OnPropertyChanged(nameof(AudioBitRateString));
        }
        
        /// <summary>
        /// Each media getter returns null until the state is Ready.
        /// </summary>
        public int? Width => MediaInfo?.Width;

        public int? Height => MediaInfo?.Height;

        /// <summary>
        /// Null when either dimension is unknown; a 1920 by 1080 clip gives 2073600.
        /// </summary>
        public int? PixelCount
        {
            get
            {
                int? width = Width;
                int? height = Height;
                return width == null || height == null ? (int?)null : width.GetValueOrDefault() * height.GetValueOrDefault();
            }
        }

        /// <summary>
        /// Null unless both dimensions are known; 1280 by 720 becomes a Size of 1280.0 by 720.0.
        /// </summary>
        public Size? Resolution
        {
            get
            {
                return Width == null || Height == null ? (Size?)null : new Size((double)Width, (double)Height);
            }
        }

        public int? Duration => MediaInfo?.Duration;

        public string VideoFormat => MediaInfo?.Format;

        public double? FrameRate => MediaInfo?.FrameRate;

        public string FieldOrder => MediaInfo?.FieldOrder;

        public double? DisplayAspectRatio => MediaInfo?.DisplayAspectRatio;

        public int? BitRate => MediaInfo?.BitRate;

        public int? BitDepth => MediaInfo?.BitDepth;

        public string ChromaSubsampling => MediaInfo?.ChromaSubsampling;

        public string ColorSpace => MediaInfo?.ColorSpace;

        public string BitRateString => MediaInfo?.BitRateString;

        public string AudioFormat => MediaInfo?.AudioFormat;

        public int? AudioChannels => MediaInfo?.AudioChannels;

        public int? AudioSampleRate => MediaInfo?.AudioSampleRate;

        public int? AudioBitRate => MediaInfo?.AudioBitRate;

        public string AudioBitRateString => MediaInfo?.AudioBitRateString;
        
        /// <summary>
        /// While no thumbnail is stored, each read asks for the large icon again and returns the
        /// default one meanwhile; the callback then sets Thumb and the notification makes bindings
        /// fetch the real image.
        /// </summary>
        public BitmapSource Thumb
        {
            get
            {
                if (m_thumbnail == null)
                {
                    Impl.ItemIcon.LoadIconLarge(IconLargeLoaded);
                    return Impl.ItemIcon.GetDefaultIconLarge();
                }
                else
                {
                    return m_thumbnail;
                }
            }
            set
            {
                m_thumbnail = value;
                OnPropertyChanged(nameof(Thumb));
            }
        }

        private BitmapSource m_thumbnail;

        /// <summary>
        /// Unlike Thumb, this returns null until the small icon callback has stored one.
        /// </summary>
        public BitmapSource Icon
        {
            get
            {
                if (m_icon == null)
                {
                    Impl.ItemIcon.LoadIconSmall(IconSmallLoaded);
                }
                return m_icon;
            }
            set
            {
                m_icon = value;
                OnPropertyChanged(nameof(Icon));
            }
        }

        public void ClearPendingThumbnailJobs()
        {
                Impl.ItemIcon.ClearPendingThumbnailJobs();
        }

        private BitmapSource m_icon;

        public DataTemplate XamlIcon => Impl.ItemIcon.GetXamlIcon();

        public ContextMenu Menu => Impl.Menu;

        public DataTemplate Buttons => Impl.Buttons;

        /// <summary>
        /// Header and footer are optional interfaces on the implementation; the Has flags tell the
        /// view whether to show them, and the content is null when absent.
        /// </summary>
        public bool HasContentHeader => Impl is IContentHeaderProvider;

        public FrameworkElement ContentHeader => (Impl as IContentHeaderProvider)?.ContentHeader;

        public bool HasContentFooter => Impl is IContentFooterProvider;

        public FrameworkElement ContentFooter => (Impl as IContentFooterProvider)?.ContentFooter;
        
        /// <summary>
        /// Holds every child whose IsFile is false, folders and drives alike.
        /// </summary>
        private ObservableCollection<ExplorerItem> m_items = new ObservableCollection<ExplorerItem>();

        /// <summary>
        /// Raised only when an enumeration produced at least one child.
        /// </summary>
        public event EventHandler ChildEnumerationCompleted;

        public ObservableCollection<ExplorerItem> FileItems { get; } = new ObservableCollection<ExplorerItem>();
        
        /// <summary>
        /// The emptiness guard makes Populate a no-op once children exist, so repeated completions
        /// cannot add the same children twice. Afterwards the stored flag reflects folders only, so
        /// a network share holding only files ends with it false.
        /// </summary>
        private void Populate()
        {
            if (m_items.Count == 0 && FileItems.Count == 0)
            {
                Impl.Populate(this, (item) =>
                    {
                        if (item.IsFile)
                        {
                            FileItems.Add(item);
                        }
                        else
                        {
                            m_items.Add(item);
                        }
                    }
                );

                if (m_items.Count > 0 || FileItems.Count > 0)
                    ChildEnumerationCompleted?.Invoke(this, EventArgs.Empty);

                IsNetworkOrHasItems = m_items.Count > 0;
            }          
        }

        /// <summary>
        /// A network drive is not enumerated just because a binding read Items; it waits until the
        /// node is expanded or selected. The drive check runs again on each call.
        /// </summary>
        private void EnqueueEnumeration()
        {
            if (IsNetworkDrive() && !IsExpanded && !IsSelected)
            {
                return;
            }
            Impl.EnqueueEnumeration(EnumerationComplete);
        }

        /// <summary>
        /// Locking on Impl serializes Populate calls made through this callback for the same
        /// implementation, keeping the emptiness check and the additions together.
        /// </summary>
        private void EnumerationComplete()
        {
            lock (Impl)
            {
                Populate();
            }
        }        

        /// <summary>
        /// Every read has the side effect of requesting an enumeration; the returned collection may
        /// still be empty and fill in later.
        /// </summary>
        public ObservableCollection<ExplorerItem> Items
        {
            get
            {
                EnqueueEnumeration();
                return m_items;
            }
            private set
            {
                m_items = value;
            }
        }

        /// <summary>
        /// Only folder children are cleaned and emptied recursively; entries in FileItems are
        /// removed from the collection without a CleanUp call.
        /// </summary>
        public void RemoveAllChildItems()
        {
            foreach (var item in Items)
            {
                item.CleanUp();
                item.RemoveAllChildItems();
            }
            Items.Clear();
            FileItems.Clear();
        }

        public ListCollectionView ItemsCollectionView { get; set; }

        /// <summary>
        /// Live sorting with TreeNodeComparer keeps the view in ascending natural title order as
        /// items are added.
        /// </summary>
        public void EnableSorting()
        {
            ItemsCollectionView.CustomSort = new TreeNodeComparer();
            ItemsCollectionView.IsLiveSorting = true;
        }

        public ExplorerToolTip ToolTip { get; set; }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// A null name, the default, signals that all properties changed.
        /// </summary>
        void OnPropertyChanged(string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }

    /// <summary>
    /// Compares items either by one named column or by an ordered list of columns, all in the same
    /// direction.
    /// </summary>
    public class ExplorerItemComparer : IComparer<ExplorerItem>, IComparer
    {
        /// <summary>
        /// Windows natural string comparison, which orders "clip2" before "clip10" by comparing
        /// digit runs as numbers.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("shlwapi.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        static extern int StrCmpLogicalW(string x, string y);

        private string SortBy { get; set; }
        private System.ComponentModel.ListSortDirection Direction { get; set; }
        private List<string> SortFactors { get; set; }
        public ExplorerItemComparer(string sortBy, System.ComponentModel.ListSortDirection direction)
        {
            Direction = direction;
            SortBy = sortBy;
        }

        public ExplorerItemComparer(List<string> sortFactors, System.ComponentModel.ListSortDirection direction)
        {
            Direction = direction;
            SortFactors = sortFactors;
        }

        /// <summary>
        /// An unknown factor or any exception, such as a null Type reaching CompareTo, leaves the
        /// result at 0. string.Compare and Nullable.Compare place null before any value, so a
        /// missing Duration against 5000 gives -1 ascending and 1 descending; reading media
        /// properties here can also start their loading.
        /// </summary>
        private int Compare(ExplorerItem x, ExplorerItem y, string factor, System.ComponentModel.ListSortDirection direction)
        {
            int result = 0;

            try
            {
                switch (factor)
                {
                    case "Title":
                        {
                            // Drives are compared by their path part instead of their display
                            // title.
                            var lhs = x.IsDrive ? x.PathPartName : x.Title;
                            var rhs = y.IsDrive ? y.PathPartName : y.Title;
                            result = StrCmpLogicalW(lhs, rhs);
                            break;
                        }

                    case "FileType":
                        result = x.FileType.CompareTo(y.FileType);
                        break;

                    case "FileSize":
                        result = x.FileSize.CompareTo(y.FileSize);
                        break;

                    case "Type":
                        result = x.Type.CompareTo(y.Type);
                        break;

                    case "Date":
                        result = x.Date.CompareTo(y.Date);
                        break;

                    case "CountMediaOnTime":
                        result =  x.CountMediaOnTime.CompareTo(y.CountMediaOnTime);
                        break;

                    // Streamsdetails

                    case "PixelCount":
                        result = Nullable.Compare(x.PixelCount, y.PixelCount);
                        break;

                    case "FileFormat":
                        result = string.Compare(x.FileFormat, y.FileFormat);
                        break;

                    case "VideoFormat":
                        result = string.Compare(x.VideoFormat, y.VideoFormat);
                        break;

                    case "Duration":
                        result = Nullable.Compare(x.Duration, y.Duration);
                        break;

                    case "FrameRate":
                        result = Nullable.Compare(x.FrameRate, y.FrameRate);
                        break;

                    case "FieldOrder":
                        result = string.Compare(x.FieldOrder, y.FieldOrder);
                        break;

                    case "DisplayAspectRatio":
                        result = Nullable.Compare(x.DisplayAspectRatio, y.DisplayAspectRatio);
                        break;

                    case "BitRate":
                        result = Nullable.Compare(x.BitRate, y.BitRate);
                        break;

                    case "BitDepth":
                        result = Nullable.Compare(x.BitDepth, y.BitDepth);
                        break;

                    case "ChromaSubsampling":
                        result = string.Compare(x.ChromaSubsampling, y.ChromaSubsampling);
                        break;

                    case "ColorSpace":
                        result = string.Compare(x.ColorSpace, y.ColorSpace);
                        break;

                    case "AudioFormat":
                        result = string.Compare(x.AudioFormat, y.AudioFormat);
                        break;

                    case "AudioChannels":
                        result = Nullable.Compare(x.AudioChannels, y.AudioChannels);
                        break;

                    case "AudioSampleRate":
                        result = Nullable.Compare(x.AudioSampleRate, y.AudioSampleRate);
                        break;

                    case "AudioBitRate":
                        result = Nullable.Compare(x.AudioBitRate, y.AudioBitRate);
                        break;

                    default:
                        break;
                }
            }
            catch (Exception)
            {
            }

            if (direction == System.ComponentModel.ListSortDirection.Descending)
            {
                return -result;
            }
            else
            {
                return result;
            }
        }

        private int CompareSortBy(ExplorerItem x, ExplorerItem y)
        {
            return Compare(x, y, SortBy, Direction);
        }

        /// <summary>
        /// The first factor giving a nonzero result decides; with factors FileType then Title, two
        /// items of the same type fall through to title order, and Direction applies to every
        /// factor.
        /// </summary>
        private int CompareSortFactors(ExplorerItem x, ExplorerItem y)
        {
            int result = 0;
            try
            {
                foreach (var s in SortFactors)
                {
                    result = Compare(x,y, s, Direction);
                    if (result != 0)
                    {
                        break;
                    }
                }
            }
            catch
            {
            }

            return result;
        }

        /// <summary>
        /// A factor list takes precedence over a single column; with neither set every pair counts
        /// as equal.
        /// </summary>
        public int Compare(ExplorerItem x, ExplorerItem y)
        {
            if (SortFactors != null)
            {
                return CompareSortFactors(x, y);
            }
            else if (!string.IsNullOrEmpty(SortBy))
            {
                return CompareSortBy(x, y);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Anything that is not an ExplorerItem is treated like null and sorts first; two such
        /// values compare equal, so an ExplorerItem against a string gives 1.
        /// </summary>
        public int Compare(object x, object y)
        {
            var lhs = x as ExplorerItem;
            var rhs = y as ExplorerItem;
            if (lhs != null && rhs != null)
            {
                return Compare(lhs, rhs);
            }
            if (lhs == null && rhs == null)
            {
                return 0;
            }
            return lhs == null ? -1 : 1;
        }
    }

    /// <summary>
    /// Non-generic comparer for ListCollectionView.CustomSort that always sorts ascending by title,
    /// with drives by path part.
    /// </summary>
    public class TreeNodeComparer : IComparer
    {
        public int Compare(object x, object y)
        {
            return explorerItemComparer.Compare(x, y);
        }

        private ExplorerItemComparer explorerItemComparer = new ExplorerItemComparer("Title", System.ComponentModel.ListSortDirection.Ascending);
    }
}
