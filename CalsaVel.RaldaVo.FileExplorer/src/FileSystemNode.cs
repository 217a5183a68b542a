/*
 * Keeps a tree of file-system entries, a bindable view model for each entry, a background queue
 * that fills the tree, and icon images sliced from embedded resources. FileSystemNode holds the
 * data and children for one entry, and creates its ViewModelFileNode on first use, chained to the
 * parent's view model. Expanding or selecting a view model queues an enumeration through
 * EnumerationWork. EnumerationWork runs FileSystem.Enumerate on a worker pool, merges repeated
 * requests for the same node or path, and posts callbacks through UIDispatcher; the node callback
 * then rebuilds the observable list of storage children. Work reaches the pool only after
 * Initialize has created it, and Quit stops callbacks and clears the pending lists.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Media.Imaging;
using System.Diagnostics;
using System.Security;
using System.Windows;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;

namespace CalsaVel.RaldaVo.FileExplorer
{
    /// <summary>
    /// One entry in the tree. Sorting uses CompareTo, which orders entries by DisplayName.
    /// </summary>
    public class FileSystemNode : IComparable<FileSystemNode>
    {
        public String Name { get; set; }
        /// <summary>
        /// Falls back to Name until a display name is set; assigning null brings the fallback back.
        /// </summary>
        public String DisplayName { get { if (m_DisplayName == null) return Name; else return m_DisplayName; } set { m_DisplayName = value; } }
        public String Text { get; set; }    // the text as shown in the User Interface
        /// <summary>
        /// The file system that enumerates and renames this node; AddChild stamps it on each new
        /// child.
        /// </summary>
        public FileSystem System;
        public List<FileSystemNode> Children;
        public FileSystemNode Parent;
        public FileSystemNodeType SpecialType;
        /// <summary>
        /// IsStorage marks an entry that can hold others: only such children appear in the tree,
        /// and the view model reports FileSize as -1 for them. HasStorage makes the view model add
        /// a placeholder expander child and lets FillChildrenList list storage children.
        /// </summary>
        public bool IsStorage = false;
        public bool HasStorage = false;
        /// <summary>
        /// Set by AddChildSimple; NetworkNode.FindChild reads it after enumerating a server to
        /// decide whether the server exists.
        /// </summary>
        public bool HasChildren = false;
        /// <summary>
        /// Surfaced to bindings as CanDelete, CanRename and CanExploreTo on the view model.
        /// </summary>
        public bool NoDelete = false;
        public bool NoRename = false;
        public bool NoInsert = false;
        public bool NoExploreTo = false;
        public IntPtr imgSmall;
        public int iSelectedImage;
        public string FileType { get; set; }
        public string FullPath;
        private string m_DisplayName;
        public object UserData;
        public DateTime ModifiedDate;
        public long FileSize;
        public Nullable<RiffCdda.TrackInfo> CDTrackInfo;
        public long DriveFreeSpace;
        public long DriveTotalSpace;
        /// <summary>
        /// FillChildrenList rebuilds the UI list only when this value differs from the stamp it
        /// consumed last time. An enumerator that changes Children must also change this value, or
        /// the tree will not refresh.
        /// </summary>
        public DateTime LastEnumerated;
        public bool JustAdded;
        public bool TagsDirty = false;
        public bool ImageDirty = false;
        /// <summary>
        /// Read by QueueEnumeration to choose between queuing work and reusing children already
        /// loaded; ClearForRefresh sets it back to false.
        /// </summary>
        public bool HasBeenEnumerated = false;
        /// <summary>
        /// Copied into IsExpanded when the view model is first created. A true value queues an
        /// enumeration at that moment.
        /// </summary>
        public bool DefaultExpand;
        public BitmapSource CustomIcon;
        ViewModelFileNode m_ViewModelNode;
        /// <summary>
        /// Shared counter; each constructor takes the next value as the node's NodeID, so IDs
        /// follow creation order.
        /// </summary>
        static int NextNodeID;
        int NodeID;

        /// <summary>
        /// Created lazily. The parent link points to the parent's view model, which is created on
        /// demand in turn, except when the parent is the Root node; in that case the link is null,
        /// so top-level entries have no view-model parent.
        /// </summary>
        public ViewModelFileNode ViewModelNode
        {
            get
            {
                if (m_ViewModelNode == null)
                {
                    m_ViewModelNode = new ViewModelFileNode(this, Parent != null && Parent.SpecialType != FileSystemNodeType.Root ? Parent.ViewModelNode : null);
                    m_ViewModelNode.IsExpanded = DefaultExpand;
                }
                return m_ViewModelNode;
            }
            set
            {
                // Adopts an existing view model and rebinds its Node and Parent to this node's
                // place in the tree.
                m_ViewModelNode = value;
                m_ViewModelNode.Node = this;
                m_ViewModelNode.Parent = Parent != null && Parent.SpecialType != FileSystemNodeType.Root ? Parent.ViewModelNode : null;
            }
        }

        public FileSystemNode()
        {
            NodeID = NextNodeID++;
        }

        /// <summary>
        /// Trailing backslashes are dropped so names match during lookups, e.g. "C:\" becomes "C:".
        /// </summary>
        public FileSystemNode(string name)
        {
            Name = name.TrimEnd(new char[] { '\\' });
            NodeID = NextNodeID++;
        }

        /// <summary>
        /// Case-insensitive match on Name over a snapshot from ToList. Any exception during the
        /// search is swallowed and gives null, as does a node with no child list.
        /// </summary>
        FileSystemNode FindChildUnlocked(string name)    // must lock node first !
        {
            try
            {
                if (Children == null)
                    return null;
                return Children.ToList().Find(node => string.Compare(node.Name, name, true) == 0);
            }
            catch
            {
            }
            return null;
        }

        /// <summary>
        /// Takes the node's own lock so the search does not run while another thread that locks the
        /// node changes the list.
        /// </summary>
        public virtual FileSystemNode FindChild(string name)
        {
            lock (this)
                return FindChildUnlocked(name);
        }

        /// <summary>
        /// Adds the node with no duplicate check, creating the list on first use and setting the
        /// back link to this parent.
        /// </summary>
        public void AddChildSimple(FileSystemNode node)
        {
            if (Children == null)
                Children = new List<FileSystemNode>();
            node.Parent = this;
            Children.Add(node);
            HasChildren = true;
        }

        /// <summary>
        /// A child whose Name matches case-insensitively makes this a no-op, so a repeated
        /// enumeration does not duplicate entries. The lookup takes no lock; NetworkNode.FindChild
        /// calls it while holding this node's lock.
        /// </summary>
        public void AddChild(FileSystem system, FileSystemNode node)
        {
            if (FindChildUnlocked(node.Name) != null)
                return;
            node.System = system;
            node.JustAdded = true;
            AddChildSimple(node);
        }

        /// <summary>
        /// Empties the list but keeps the instance, so Children stays non-null and HasChildren
        /// keeps its value.
        /// </summary>
        public void ClearChildren()
        {
            if (Children != null)
            {
                Children.Clear();
            }
        }

        /// <summary>
        /// Works depth-first: descendants are reset before this node's view-model children are
        /// cleared. Reading ViewModelNode creates a view model if none exists yet. Resetting
        /// HasBeenEnumerated makes the next expand or select queue a fresh enumeration.
        /// </summary>
        public void ClearForRefresh()
        {
            if (Children != null)
            {
                foreach (FileSystemNode node in Children)
                    node.ClearForRefresh();
                ViewModelNode.ClearChildren();
            }
            ClearChildren();
            HasBeenEnumerated = false;
        }

        /// <summary>
        /// Prefixes the ancestors in parentheses, root first. For example, root "Desktop", parent
        /// "C:" and node "Docs" give "(Desktop\C:\)Docs"; a node with no parent returns just its
        /// Name.
        /// </summary>
        public override string ToString()
        {
            if (Parent != null)
            {
                List<FileSystemNode> nodes = new List<FileSystemNode>();
                // Inserting at index 0 while climbing puts the list in root-to-node order.
                FileSystemNode parentNode = Parent;
                while (parentNode != null)
                {
                    nodes.Insert(0, parentNode);
                    parentNode = parentNode.Parent;
                }
                StringBuilder sb = new StringBuilder();
                foreach (FileSystemNode parNode in nodes)
                    sb.AppendFormat("{0}\\", parNode.Name);

                return string.Format("({0}){1}", sb.ToString(), Name);
            }

            return string.Format("{0}", Name);
        }

        /// <summary>
        /// Culture-sensitive string comparison of display names.
        /// </summary>
        public int CompareTo(FileSystemNode other)
        {
            return DisplayName.CompareTo(other.DisplayName);
        }
    }

    /// <summary>
    /// Network root whose lookups can find servers that earlier enumerations did not list.
    /// </summary>
    public class NetworkNode : FileSystemNode
    {
        public NetworkNode(String name) : base(name) { }

        /// <summary>
        /// When the name is missing, a server node is built with FullPath "\\name" and enumerated
        /// at once on the calling thread. It is added only if that enumeration produced children;
        /// otherwise null is returned. For example, FindChild("srv") enumerates "\\srv", and "srv"
        /// is kept only if it lists something.
        /// </summary>
        public override FileSystemNode FindChild(string name)
        {
            FileSystemNode node = base.FindChild(name);
            if (node == null)   // try enumerating that server to see if it exists
            {
                FileSystemNode NewNode = new FileSystemNode(name);
                NewNode.FullPath = String.Format(@"\\{0}", name);
                NewNode.IsStorage = true;
                NewNode.HasStorage = true;
                NewNode.NoDelete = true;
                NewNode.NoRename = true;
                NewNode.SpecialType = FileSystemNodeType.NetworkComputer;
                NewNode.CustomIcon = GetResourceIcon.FileIconNetworkComputer;
                NewNode.System = System;
                // Runs outside this node's lock, so a slow server does not block other lookups on
                // this node during the probe.
                System.Enumerate(NewNode);
                if (NewNode.HasChildren)
                {
                    node = NewNode;
                    lock (this)
                    {
                        AddChild(System, NewNode);
                        // Changing the stamp makes the view model's next FillChildrenList pick up
                        // the new server entry.
                        LastEnumerated = DateTime.Now;
                    }
                }
            }
            return node;
        }

    }

    /// <summary>
    /// Process-wide enumeration queue shared by every view model. Node requests and path requests
    /// have separate pending lists, and each list is locked on itself.
    /// </summary>
    public class EnumerationWork
    {
        /// <summary>
        /// Callbacks are posted here only when it is set. With no dispatcher, enumeration still
        /// runs but nobody is notified.
        /// </summary>
        public static System.Windows.Threading.Dispatcher UIDispatcher { get; set; }
        public delegate void NodeEnumerated(FileSystemNode node);
        public delegate void PathEnumerated(PathEnumeratedEventArgs args);

        /// <summary>
        /// Node work that is queued or running, so later requests for the same node can join the
        /// existing item instead of enumerating again.
        /// </summary>
        static List<WorkItem> CurrentlyWorking = new List<WorkItem>();
        static SimpleWorkerThreadPool EnumWorkerThreadPool = null;
        /// <summary>
        /// Checked by workers just before posting callbacks, so results that finish after Quit are
        /// dropped.
        /// </summary>
        static volatile bool CancelAll = false;

        public class PathEnumeratedEventArgs
        {
            public String Path { get; set; }
            public FileSystemNode Node { get; set; }
            public PathEnumeratedResult Result { get; set; }
            public String ResultPath { get; set; } // the actual path given result - maybe less than the requested path if DoesNotExist
            /// <summary>
            /// The path parts actually matched, in order; ResultPath is these parts joined with
            /// backslashes.
            /// </summary>
            public List<String> ResultPathParts { get; set; }
        }

        /// <summary>
        /// The path walk sets PathParsed when every part matched and DoesNotExist when a part was
        /// not found.
        /// </summary>
        public enum PathEnumeratedResult
        {
            DoesNotExist,
            Success,
            // the walk stopped below the requested path's parent / the whole path was walked
            ResultPathIsChild,
            PathParsed
        }

        private abstract class WorkItemBase
        {
            public abstract void DoIt();
        }

        /// <summary>
        /// One pending enumeration of a node, carrying every callback that asked for it.
        /// </summary>
        private class WorkItem : WorkItemBase
        {
            public FileSystemNode node;
            public List<NodeEnumerated> callbacks = new List<NodeEnumerated>();
            public WorkItem(FileSystemNode Node, NodeEnumerated Completed)
            {
                node = Node;
                callbacks.Add(Completed);
            }

            /// <summary>
            /// The item leaves CurrentlyWorking before the callbacks are posted. A request that
            /// arrives during enumeration still joins this item; after removal, no callback can be
            /// added while the loop runs, and a new request creates a fresh item.
            /// </summary>
            public override void DoIt()
            {
                node.System.Enumerate(node);
                lock (CurrentlyWorking)
                {
                    CurrentlyWorking.Remove(this);
                }
                if (!CancelAll && UIDispatcher != null)
                    foreach (NodeEnumerated Callback in callbacks)
                        UIDispatcher.BeginInvoke(Callback, node);
            }
        }

        /// <summary>
        /// Entry point on pool threads. If DoIt throws, the error is printed and the item is
        /// removed from whichever pending list holds it, so later requests start anew; no callback
        /// is posted for the failed run. The cast that does not match yields null, which the other
        /// list simply does not find.
        /// </summary>
        private static void DoWorkItem(object obj)
        {
            WorkItemBase workItem = obj as WorkItemBase;
            if (workItem != null)
            {
                try
                {
                    workItem.DoIt();
                }
                catch (Exception ex)
                {
                    Debug.Print(ex.ToString());
                    lock (CurrentlyWorking)
                        CurrentlyWorking.Remove(workItem as WorkItem);
                    lock (CurrentlyWorkingPaths)
                        CurrentlyWorkingPaths.Remove(workItem as WorkItemPath);
                }
            }
        }

        /// <summary>
        /// Matches by node reference, not by name. The caller must hold the CurrentlyWorking lock.
        /// </summary>
        private static WorkItem FindWorkItem(FileSystemNode node)  // must lock first !
        {
            foreach (WorkItem wi in CurrentlyWorking)
                if (wi.node == node)
                    return wi;
            return null;
        }

        /// <summary>
        /// Merges requests: a node already pending only gains another callback. When the pool has
        /// not been created, the ?. skips queuing but the item is still recorded as pending.
        /// </summary>
        public static void AddWorkItem(FileSystemNode node, NodeEnumerated callback)
        {
            lock (CurrentlyWorking)
            {
                WorkItem wi = FindWorkItem(node);
                if (wi != null)   // just need to add our callback to the list to be executed later
                {
                    wi.callbacks.Add(callback);
                }
                else
                {
                    wi = new WorkItem(node, callback);
                    EnumWorkerThreadPool?.AddWorkItem(() => DoWorkItem(wi));
                    CurrentlyWorking.Add(wi);
                }
            }
        }

        /// <summary>
        /// Clears both cancel flags, including the out-of-process server enumerator's, and creates
        /// the 8-thread pool only once.
        /// </summary>
        public static void Initialize()
        {
            CancelAll = false;
            ServerEnumOutOfProc.CancelAll = false;
            if (EnumWorkerThreadPool == null)
                EnumWorkerThreadPool = new SimpleWorkerThreadPool(8, "FileExplorer Enumeration Worker");
        }

        /// <summary>
        /// The cancel flags are raised first so workers still running post nothing. The pool is
        /// then stopped and dropped, and both pending lists are emptied so that after a later
        /// Initialize nothing waits on old items.
        /// </summary>
        public static void Quit()
        {
            CancelAll = true;
            ServerEnumOutOfProc.CancelAll = true;
            EnumWorkerThreadPool?.Quit();
            EnumWorkerThreadPool = null;
            lock (CurrentlyWorking)
                CurrentlyWorking.Clear();
            lock (CurrentlyWorkingPaths)
                CurrentlyWorkingPaths.Clear();
        }

        static List<WorkItemPath> CurrentlyWorkingPaths = new List<WorkItemPath>();
        /// <summary>
        /// Case-insensitive match on the joined path string.
        /// </summary>
        private static bool IsWorkingOnPath(String path)
        {
            lock (CurrentlyWorkingPaths)
                foreach (WorkItemPath wip in CurrentlyWorkingPaths)
                    if (string.Compare(wip.Path, path, true) == 0)
                        return true;
            return false;
        }

        /// <summary>
        /// A path that is already pending is dropped, and the callback of the dropped request is
        /// never called.
        /// </summary>
        public static void AddWorkItemPath(FileSystem fs, String path, PathEnumerated callback)
        {
            if (IsWorkingOnPath(path))
                return;

            WorkItemPath wi = new WorkItemPath(fs, path, callback);
            lock (CurrentlyWorkingPaths)
            {
                EnumWorkerThreadPool.AddWorkItem(() => DoWorkItem(wi));
                CurrentlyWorkingPaths.Add(wi);
            }
        }

        /// <summary>
        /// The parts are joined for the duplicate check, e.g. ["C:", "Docs"] becomes "C:\Docs".
        /// </summary>
        public static void AddWorkItemPath(FileSystem fs, List<String> pathparts, PathEnumerated callback)
        {
            String pathstr = string.Join("\\", pathparts.ToArray<String>());
            if (IsWorkingOnPath(pathstr))
                return;

            WorkItemPath wi = new WorkItemPath(fs, pathparts, callback);
            lock (CurrentlyWorkingPaths)
            {
                EnumWorkerThreadPool.AddWorkItem(() => DoWorkItem(wi));
                CurrentlyWorkingPaths.Add(wi);
            }
        }

        /// <summary>
        /// Walks a path from the file system's root, enumerating each level on the way, and reports
        /// how far it got.
        /// </summary>
        private class WorkItemPath : WorkItemBase
        {
            public String Path { get; set; }
            List<String> PathParts;
            PathEnumerated callback;
            FileSystem system;

            public WorkItemPath(FileSystem fs, String path, PathEnumerated Completed)
            {
                system = fs;
                Path = path;
                callback = Completed;
                // Splitting "C:\Docs\" gives ["C:", "Docs", ""]; DoIt skips empty parts, so a
                // trailing or doubled backslash does no harm.
                String[] parts = Path.Split(new char[] { '\\' });
                PathParts = new List<String>(parts);
            }
            public WorkItemPath(FileSystem fs, List<String> pathparts, PathEnumerated Completed)
            {
                system = fs;
                callback = Completed;
                PathParts = new List<String>(pathparts);
                Path = string.Join("\\", pathparts.ToArray<String>());
            }

            /// <summary>
            /// Each level is enumerated before its child is looked up, so children that are not
            /// loaded yet can still be found. For "C:\Missing\X": the root is enumerated and C: is
            /// found; C: is enumerated and Missing is not, so the result is DoesNotExist, Node is
            /// C:, and ResultPath is "C:".
            /// </summary>
            public override void DoIt()
            {
                List<String> ResultPathParts = new List<String>();
                PathEnumeratedEventArgs args = new PathEnumeratedEventArgs();
                args.Path = Path;
                args.Result = PathEnumeratedResult.PathParsed;
                FileSystemNode node = system.RootNode;
                for (int iPath = 0; iPath < PathParts.Count; iPath++)
                {
                    system.Enumerate(node);
                    if (!String.IsNullOrEmpty(PathParts[iPath]))
                    {
                        // FindChild is virtual, so a NetworkNode on the path can probe a server
                        // that has not been listed.
                        FileSystemNode child = node.FindChild(PathParts[iPath]);
                        if (child == null)
                        {
                            args.Result = PathEnumeratedResult.DoesNotExist;
                            break;
                        }
                        else
                        {
                            node = child;
                            ResultPathParts.Add(PathParts[iPath]);
                        }
                    }
                }
                args.Node = node;
                // Enumerates the node that was reached, whether the walk finished or stopped.
                if (node != null)
                    system.Enumerate(node);
                args.ResultPath = string.Join("\\", ResultPathParts.ToArray<String>());
                args.ResultPathParts = ResultPathParts;
                // The path leaves the pending list before the callback is posted, so the callback
                // can request the same path again.
                lock (CurrentlyWorkingPaths)
                {
                    CurrentlyWorkingPaths.Remove(this);
                }
                if (!CancelAll && callback != null && UIDispatcher != null)
                    UIDispatcher.BeginInvoke(callback, args);
            }
        }
    }

    /// <summary>
    /// Bindable wrapper for one node. A null node marks the placeholder child that gives an
    /// unloaded folder its expander.
    /// </summary>
    public class ViewModelFileNode : INotifyPropertyChanged
    {
        FileSystemNode node;

        public FileSystemNode Node
        {
            get { return node; }
            set { node = value; }
        }
        public string Name
        {
            get
            {
                if (node == null)
                    return string.Empty;
                return node.DisplayName;
            }
            set
            {
                // Renames through the owning file system first, then raises the change so the
                // binding reads DisplayName again.
                node.System.Rename(node, value);
                NotifyPropertyChanged("Name");
            }
        }

        public string AutomationId { get { return Name; } }

        /// <summary>
        /// Expander ids are the display name with an "E." prefix, e.g. "E.Docs".
        /// </summary>
        public string ExpanderAutomationId { get { return "E." + Name; } }

        /// <summary>
        /// The raw Name, not the display name; FindChild matches on this value.
        /// </summary>
        public string SystemName
        {
            get
            {
                if (node == null)
                    return string.Empty;
                return node.Name;
            }
        }

        public bool CanDelete
        {
            get { return node != null && !node.NoDelete; }
        }

        public bool CanRename
        {
            get { return node != null && !node.NoRename; }
        }

        public bool CanExploreTo
        {
            get { return node != null && !node.NoExploreTo; }
        }

        /// <summary>
        /// A folder with no type of its own shows the text LRZ returns for the key
        /// "FileSystem.FileTypeFolder".
        /// </summary>
        public String FileType
        {
            get
            {
                if (Node == null)
                    return string.Empty;
                else if (Node.FileType == null && Node.IsStorage)
                    return CalsaVel.Vegas.Vegas.LRZ("FileSystem.FileTypeFolder", null);
                else
                    return Node.FileType;
            }
        }

        public String FullPath
        {
            get
            {
                if (Node != null)
                    return Node.FullPath;
                return null;
            }
        }

        /// <summary>
        /// -1 for folders and for the placeholder, so views can tell them apart from zero-length
        /// files.
        /// </summary>
        public long FileSize
        {
            get
            {
                if (Node == null || Node.IsStorage)
                    return -1;
                return Node.FileSize;
            }
        }

        /// <summary>
        /// The placeholder reports the current time.
        /// </summary>
        public DateTime ModifiedDate
        {
            get
            {
                if (Node == null)
                    return DateTime.Now;
                return Node.ModifiedDate;
            }
        }

        /// <summary>
        /// Null unless the node carries CD track information.
        /// </summary>
        public Nullable<RiffCdda.TrackTime> CDStartTime
        {
            get
            {
                if (Node == null || !Node.CDTrackInfo.HasValue)
                    return null;
                return Node.CDTrackInfo.Value.start;
            }
        }

        public Nullable<RiffCdda.TrackTime> CDLength
        {
            get
            {
                if (Node == null || !Node.CDTrackInfo.HasValue)
                    return null;
                return Node.CDTrackInfo.Value.length;
            }
        }

        public long DriveFreeSpace
        {
            get
            {
                if (Node == null)
                    return 0;
                return Node.DriveFreeSpace;
            }
        }

        public long DriveTotalSpace
        {
            get
            {
                if (Node == null)
                    return 0;
                return Node.DriveTotalSpace;
            }
        }

        public String Artist { get; set; }  // CDs only

        public String Album { get; set; }  // CDs only

        /// <summary>
        /// Chooses between queuing enumeration on the worker pool and enumerating inline in
        /// QueueEnumeration.
        /// </summary>
        readonly bool fThreadEnumerate = true;
        bool m_IsExpanded = false;
        /// <summary>
        /// Expanding queues an enumeration before the value is stored; collapsing does not. The
        /// change is raised even when the value is unchanged.
        /// </summary>
        public bool IsExpanded
        {
            get { return m_IsExpanded; }
            set
            {
                if (value)
                    QueueEnumeration();
                m_IsExpanded = value;
                NotifyPropertyChanged("IsExpanded");
            }
        }

        bool m_IsSelected = false;
        /// <summary>
        /// Selecting also loads the node's children, so a folder picked in the tree is filled
        /// without being expanded.
        /// </summary>
        public bool IsSelected
        {
            get { return m_IsSelected; }
            set
            {
                if (value)
                    QueueEnumeration();
                m_IsSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }

        ObservableCollection<ViewModelFileNode> children;

        /// <summary>
        /// Null for files and for the placeholder, so they show no expander. On first access for a
        /// node with HasStorage, a placeholder child is added so the expander shows before
        /// enumeration; FillChildrenList clears it.
        /// </summary>
        public ObservableCollection<ViewModelFileNode> Children
        {
            get
            {
                if (node == null || !node.IsStorage)
                    return null;
                if (children == null)
                {
                    children = new ObservableCollection<ViewModelFileNode>();
                    if (node.HasStorage)
                        children.Add(new ViewModelFileNode(null, this));  // add a Dummy child node so we can put expander in the UI
                }
                return children;
            }
        }

        /// <summary>
        /// Runs under the node's lock. A node that was never enumerated is queued with
        /// EnumerationComplete as the callback; expanding and selecting together then share one
        /// work item with two callbacks. A node already enumerated is rebuilt from the children it
        /// has.
        /// </summary>
        void QueueEnumeration()
        {
            lock (node)
            {
                if (fThreadEnumerate)
                {
                    if (!node.HasBeenEnumerated)
                        EnumerationWork.AddWorkItem(node, EnumerationComplete);
                    else
                        FillChildrenList();
                }
                else
                {
                    node.System.Enumerate(node);    // do it inline without Work Item
                    FillChildrenList();
                }
            }
        }

        /// <summary>
        /// Posted to the UI thread through the dispatcher. The parameter hides the field, but it is
        /// the same node the request was queued for.
        /// </summary>
        void EnumerationComplete(FileSystemNode node)
        {
            lock (node)
                FillChildrenList();
        }

        /// <summary>
        /// The LastEnumerated value consumed by the last rebuild; it starts at DateTime's default
        /// value.
        /// </summary>
        DateTime m_LastUpdated;

        /// <summary>
        /// Rebuilds from the current children when the node has a child list.
        /// </summary>
        public void UpdateChildList()
        {
            lock (node)
            {
                if (node.Children == null)
                    return;
                FillChildrenList();
            }
        }

        /// <summary>
        /// Does nothing unless LastEnumerated has changed. Only storage children are listed, e.g.
        /// children [Docs (folder), a.txt] give [Docs]. A node without HasStorage gets an empty
        /// list, which also removes the placeholder. The stamp is updated even when Children is
        /// null.
        /// </summary>
        void FillChildrenList()  // mut lock node first !
        {
            if (node.LastEnumerated != m_LastUpdated)
            {
                if (node.Children != null)
                {
                    if (children == null)
                        children = new ObservableCollection<ViewModelFileNode>();
                    if (node.HasStorage)
                    {
                        children.Clear();
                        foreach (FileSystemNode child in node.Children)
                            if (child.IsStorage)
                                children.Add(child.ViewModelNode);
                    }
                    else
                        children.Clear();
                }
                m_LastUpdated = node.LastEnumerated;
            }
        }

        public void ClearChildren()
        {
            if (children != null)
                children.Clear();
        }

        public ViewModelFileNode Parent { get; set; }

        /// <summary>
        /// Passing a null fsnode creates the expander placeholder.
        /// </summary>
        public ViewModelFileNode(FileSystemNode fsnode, ViewModelFileNode parent)
        {
            node = fsnode;
            Parent = parent;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(info));
        }

        /// <summary>
        /// Case-insensitive match on SystemName. Reading Children can create the placeholder list
        /// on first access.
        /// </summary>
        public ViewModelFileNode FindChild(string name)
        {
            foreach (ViewModelFileNode child in Children)
                if (String.Compare(child.SystemName, name, true) == 0)
                    return child;
            return null;
        }

        public override string ToString()
        {
            return this.Name;
        }

    }

    /// <summary>
    /// Cuts single icons out of horizontal strip images embedded in the assembly, caching each one
    /// by resource name and index.
    /// </summary>
    public class GetResourceIcon
    {
        /// <summary>
        /// Positions of file icons within the FileIcons strip.
        /// </summary>
        public const int FileIconNum_Desktop = 0;
        public const int FileIconNum_Computer = 1;
        public const int FileIconNum_Network = 2;
        public const int FileIconNum_Workgroup = 5;
        public const int FileIconNum_NetworkComputer = 6;
        public const int FileIconNum_Favorites = 8;
        public const int FileIconNum_AudioTrack = 12;
        /// <summary>
        /// When set, the toolbar icon indices below switch to the alternate layout.
        /// </summary>
        private static bool m_useAltToolbarIconMapping = false;

        public static void UseAltToolbarIconMapping(bool newMappingMode)
        {
            m_useAltToolbarIconMapping = newMappingMode;
        }


        /// <summary>
        /// Keyed by "resource;index"; every access locks the dictionary.
        /// </summary>
        private static Dictionary<String, BitmapSource> Icons = new Dictionary<String, BitmapSource>();

        static String ToolbarIconSetALite = @"FileSystem.res.expglyA_lite.png";
        static String ToolbarIconSetA2xLite = @"FileSystem.res.expglyA_2x_lite.png";
        static String ToolbarIconSetA4xLite = @"FileSystem.res.expglyA_4x_lite.png";
        static String ToolbarIconSetADark = @"FileSystem.res.expglyA_dark.png";
        static String ToolbarIconSetA2xDark = @"FileSystem.res.expglyA_2x_dark.png";
        static String ToolbarIconSetA4xDark = @"FileSystem.res.expglyA_4x_dark.png";
        public static String ToolbarIcons = ToolbarIconSetADark;
        public static String FileIconsLite = @"FileSystem.res.expiconA_lite.png";
        public static String FileIcons2xLite = @"FileSystem.res.expiconA_2x_lite.png";
        public static String FileIcons4xLite = @"FileSystem.res.expiconA_4x_lite.png";
        public static String FileIconsDark = @"FileSystem.res.expiconA_dark.png";
        public static String FileIcons2xDark = @"FileSystem.res.expiconA_2x_dark.png";
        public static String FileIcons4xDark = @"FileSystem.res.expiconA_4x_dark.png";
        public static String FileIcons = FileIconsDark;

        /// <summary>
        /// A scale above 2 picks the 4x strip, above 1 the 2x strip, otherwise the base strip: 1.5
        /// and 2.0 give 2x, 2.5 gives 4x. Icons already cached stay under the old resource name,
        /// and later lookups use keys with the new name.
        /// </summary>
        public static void SetResourcesInterfaceData(bool isLite, double scalingFactor)
        {
            if (isLite)
            {
                ToolbarIcons = (scalingFactor > 2) ? ToolbarIconSetA4xLite : ((scalingFactor > 1) ? ToolbarIconSetA2xLite : ToolbarIconSetALite);
                FileIcons = (scalingFactor > 2) ? FileIcons4xLite : ((scalingFactor > 1) ? FileIcons2xLite : FileIconsLite);
            }
            else
            {
                ToolbarIcons = (scalingFactor > 2) ? ToolbarIconSetA4xDark : ((scalingFactor > 1) ? ToolbarIconSetA2xDark : ToolbarIconSetADark);
                FileIcons = (scalingFactor > 2) ? FileIcons4xDark : ((scalingFactor > 1) ? FileIcons2xDark : FileIconsDark);
            }
        }
        /// <summary>
        /// Treats the strip as square tiles as tall as the image. For a 16-pixel-high strip and
        /// icon 6, the source rectangle starts at x = 96 and is 16 by 16 pixels. The copy keeps the
        /// source resolution before it is converted for WPF.
        /// </summary>
        public static BitmapSource GetIcon(String res, int icon)
        {
            var OurAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            System.IO.Stream stream = OurAssembly.GetManifestResourceStream(res);
#pragma warning disable CA1416 // This call site is reachable on all platforms
            using (System.Drawing.Image image = System.Drawing.Image.FromStream(stream, false, false))
            {
                int w = image.Size.Height;
                int h = image.Size.Height;
                var bmp = new System.Drawing.Bitmap(w, h);
                bmp.SetResolution(image.HorizontalResolution, image.VerticalResolution);
                using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bmp))
                    g.DrawImage(image, 0, 0, new System.Drawing.Rectangle(w * icon, 0, w, h), System.Drawing.GraphicsUnit.Pixel);
                return FileIconsLoader.BitmapToBitmapSource(bmp);
            }
#pragma warning restore CA1416 // This call site is reachable on all platforms
        }

        /// <summary>
        /// GetIconCached will get an Icon from a Resource dll and cache it
        /// </summary>
        /// <param name="res">The name of the dll resource</param>
        /// <param name="icon">The icon number</param>
        /// <returns>Icon as BitmapSource</returns>
        public static BitmapSource GetIconCached(String res, int icon)
        {
            // Lookup and store take the lock separately, so two threads may both build the same
            // icon; the later store replaces the earlier one.
            String key = string.Format("{0};{1}", res, icon);
            lock (Icons)
            {
                if (Icons.ContainsKey(key))
                    return Icons[key];
            }
            BitmapSource ret = GetIcon(res, icon);
            lock (Icons)
            {
                Icons[key] = ret;
            }
            return ret;
        }

        public static BitmapSource FileIconComputer { get { return GetIconCached(FileIcons, FileIconNum_Computer); } }
        public static BitmapSource FileIconNetwork { get { return GetIconCached(FileIcons, FileIconNum_Network); } }
        public static BitmapSource FileIconWorkgroup { get { return GetIconCached(FileIcons, FileIconNum_Workgroup); } }
        public static BitmapSource FileIconNetworkComputer { get { return GetIconCached(FileIcons, FileIconNum_NetworkComputer); } }
        public static BitmapSource FileIconFavorites { get { return GetIconCached(FileIcons, FileIconNum_Favorites); } }
        public static BitmapSource FileIconAudioTrack { get { return GetIconCached(FileIcons, FileIconNum_AudioTrack); } }

        /// <summary>
        /// Positions within the toolbar strip, chosen by the alternate-mapping flag.
        /// </summary>
        public static int ToolbarIconNum_Up { get { return m_useAltToolbarIconMapping ? 0 : 0; } }
        public static int ToolbarIconNum_Refresh { get { return m_useAltToolbarIconMapping ? 1 : 1; } }
        public static int ToolbarIconNum_NewFolder { get { return m_useAltToolbarIconMapping ? 0 : 2; } }
        public static int ToolbarIconNum_Delete { get { return m_useAltToolbarIconMapping ? 2 : 3; } }
        public static int ToolbarIconNum_Favorite { get { return m_useAltToolbarIconMapping ? 0 : 4; } }
        public static int ToolbarIconNum_Play { get { return m_useAltToolbarIconMapping ? 3 : 5; } }
        public static int ToolbarIconNum_Stop { get { return m_useAltToolbarIconMapping ? 4 : 6; } }
        public static int ToolbarIconNum_AutoPlay { get { return m_useAltToolbarIconMapping ? 5 : 7; } }
        public static int ToolbarIconNum_View { get { return m_useAltToolbarIconMapping ? 7 : 8; } }
        public static int ToolbarIconNum_Web { get { return m_useAltToolbarIconMapping ? 6 : 9; } }

        /// <summary>
        /// Each read uses the current ToolbarIcons, so a strip chosen by SetResourcesInterfaceData
        /// applies to later reads.
        /// </summary>
        public static BitmapSource ToolbarUp { get { return GetIconCached(ToolbarIcons, ToolbarIconNum_Up); } }
        public static BitmapSource ToolbarRefresh { get { return GetIconCached(ToolbarIcons, ToolbarIconNum_Refresh); } }
        public static BitmapSource ToolbarDelete { get { return GetIconCached(ToolbarIcons, ToolbarIconNum_Delete); } }
        public static BitmapSource ToolbarFavorite { get { return GetIconCached(ToolbarIcons, ToolbarIconNum_Favorite); } }
        public static BitmapSource ToolbarNewFolder { get { return GetIconCached(ToolbarIcons, ToolbarIconNum_NewFolder); } }
        public static BitmapSource ToolbarPlay { get { return GetIconCached(ToolbarIcons, ToolbarIconNum_Play); } }
        public static BitmapSource ToolbarStop { get { return GetIconCached(ToolbarIcons, ToolbarIconNum_Stop); } }
        public static BitmapSource ToolbarAutoPlay { get { return GetIconCached(ToolbarIcons, ToolbarIconNum_AutoPlay); } }
        public static BitmapSource ToolbarView { get { return GetIconCached(ToolbarIcons, ToolbarIconNum_View); } }
        public static BitmapSource ToolbarWeb { get { return GetIconCached(ToolbarIcons, ToolbarIconNum_Web); } }

    }

}
