/*
 * Adapts a node from the RaldaVo FileExplorer library to the IExplorerItemImpl contract that the
 * explorer UI uses. The constructor stores the node and builds or accepts an icon, then Initialize
 * picks the context menu and the hover-button template. For .lnk shortcuts, Initialize resolves
 * the target to choose between file and folder buttons. Populate, Refresh and EnqueueEnumeration
 * lock on the node and check its HasBeenEnumerated flag, so children are only wrapped after
 * enumeration has finished. Copy, Move and Delete act directly on disk and then invoke their
 * onFinished callback.
 */
using CalsaVel.RaldaVo.FileExplorer;
using CalsaVel.RaldaVo.MediaInfo;
using System;
using System.IO;
using System.Windows.Controls;
using System.Windows;
using static CalsaVel.Vegas.UnifiedExplorer.ExplorerUserControl;
using CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls;

namespace CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls
{
    public class FileSystemNode : IExplorerItemImpl
    {

        /// <summary>
        /// Passed on to every child wrapper created in Populate, so a whole subtree shares one
        /// loader.
        /// </summary>
        private FileIconsLoader m_iconLoader;
        private CalsaVel.RaldaVo.FileExplorer.FileSystemNode m_fsNode;
        private IExplorerItemIcon m_explorerItemIcon;

        private Lazy<DataTemplate> m_Buttons;

        private ContextMenu m_Menu;

        /// <summary>
        /// These static menus are shared by all instances; each instance only keeps a reference to
        /// one of them in m_Menu.
        /// </summary>
        private static ContextMenu S_FileMenu = new FileContextMenu();
        private static ContextMenu S_FolderMenu = new FolderContextMenu();

        /// <summary>
        /// True only when the node's SpecialType is File; drives map to Drive and every other type
        /// maps to Folder.
        /// </summary>
        public bool IsFile => ((IExplorerItemImpl)this).FileType == FileType.File;
        /// <summary>
        /// Decides by extension alone after lowercasing, so "Clip.LNK" counts as a link; any
        /// exception while reading the path yields false instead of propagating.
        /// </summary>
        public bool IsLink()
        {
            try { 
                if (!String.IsNullOrEmpty(m_fsNode.FullPath))
                {
                    string extension = Path.GetExtension(m_fsNode.FullPath).ToLower();

                    if (extension == ".lnk")  // .lnk file
                    {
                        return true;
                    } 
                }
            } catch
            {
            }
            return false;
        }

        /// <summary>
        /// Runs once from the constructor and sets m_Menu and m_Buttons; shortcuts return early, so
        /// the file/folder branch below never overrides them.
        /// </summary>
        private void Initialize()
        {

            // Check if its a shortcut/ link
            if (IsLink())
            {
                // Shortcut files get the file menu, but their buttons follow the resolved target:
                // a directory target gets folder buttons. If resolving the target or reading its
                // attributes throws, folder buttons are used.
                try
                {
                    // resolve the shortcut
                    string targetPath = LinkHelper.ResolveShortcut(m_fsNode.FullPath);

                    // Check if the target is a directory
                    var targetAttributes = File.GetAttributes(targetPath);
                    if ((targetAttributes & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                        // The Lazy delays the resource lookup until Buttons is first read; the as
                        // cast gives null if the resource is not a DataTemplate.
                        m_Buttons = new Lazy<DataTemplate>(() => ExplorerUserControl.Windows.Explorer.Resources["FolderButtons"] as DataTemplate);
                    }
                    else
                    {
                        m_Buttons = new Lazy<DataTemplate>(() => ExplorerUserControl.Windows.Explorer.Resources["FileButtons"] as DataTemplate);
                    }
                    m_Menu = S_FileMenu;

                } catch
                {
                    // just treat it as folder
                    m_Buttons = new Lazy<DataTemplate>(() => ExplorerUserControl.Windows.Explorer.Resources["FolderButtons"] as DataTemplate);
                }
                return;
            } 


            if (IsFile)
            {
                m_Menu = S_FileMenu;
                m_Buttons = new Lazy<DataTemplate>(() => ExplorerUserControl.Windows.Explorer.Resources["FileButtons"] as DataTemplate);
            }
            else
            {
                m_Menu = S_FolderMenu;
                m_Buttons = new Lazy<DataTemplate>(() => ExplorerUserControl.Windows.Explorer.Resources["FolderButtons"] as DataTemplate);
            }
        }

        /// <summary>
        /// When customIcon is supplied it replaces the default ExplorerItemIcon built from the
        /// loader and node.
        /// </summary>
        public FileSystemNode(FileIconsLoader iconLoader, CalsaVel.RaldaVo.FileExplorer.FileSystemNode fsNode, IExplorerItemIcon customIcon = null)
        {
            m_iconLoader = iconLoader;
            m_fsNode = fsNode;
            m_explorerItemIcon = customIcon ?? new ExplorerItemIcon(m_iconLoader, fsNode);
            Initialize();
        }

        // Helper-Methode zur Sperr-Prüfung
        private bool IsFileLocked(string filePath)
        {
            // Reports a file as locked when it cannot be opened for read/write with
            // FileShare.None. Missing paths and directories, for which File.Exists is false, count
            // as unlocked, and any exception counts as locked. The stream is disposed at once.
            try
            {
                if (string.IsNullOrEmpty(filePath) || !File.Exists(filePath))
                    return false;

                using (FileStream stream = new FileStream(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    return false; // Datei kann exklusiv geöffnet werden
                }
            }
            catch (IOException)
            {
                return true; // Datei ist gesperrt oder wird verwendet
            }
            catch (UnauthorizedAccessException)
            {
                return true; // Keine Rechte = als gesperrt behandeln
            }
            catch (Exception)
            {
                return true; // Im Zweifel sicher = als gesperrt behandeln
            }
        }

        string IExplorerItemImpl.PathPartName => m_fsNode.Name;

        string IExplorerItemImpl.DisplayName
        {
            get { return m_fsNode.DisplayName; }
        }
         
        FileType IExplorerItemImpl.FileType {
            get
            {
                if ( m_fsNode.SpecialType==FileSystemNodeType.File)
                {
                    return FileType.File;
                } else
                if (m_fsNode.SpecialType == FileSystemNodeType.Drive)
                {
                    return FileType.Drive;
                } else
                {
                    return FileType.Folder;
                }
            }
        }
        /// <summary>
        /// Everything that is not File, drives included, reports "Folder".
        /// </summary>
        string IExplorerItemImpl.TypeName {
            get
            {
                if (((IExplorerItemImpl)this).FileType == FileType.File)
                    return "File";
                else
                    return "Folder";
            }
        }
        /// <summary>
        /// Evaluated on every read, and opens the file exclusively through IsFileLocked, so a file
        /// held open elsewhere is not renamable.
        /// </summary>
        bool IExplorerItemImpl.IsRenamable => !m_fsNode.NoRename && !IsFileLocked(((IExplorerItemImpl)this).Location);
        bool IExplorerItemImpl.IsDeletable => !m_fsNode.NoDelete;
        bool IExplorerItemImpl.CanCreate => false;
        DateTime IExplorerItemImpl.Date => m_fsNode.ModifiedDate;
        /// <summary>
        /// Non-files report -1 as their size.
        /// </summary>
        long IExplorerItemImpl.FileSize
        {
            get
            {
                if (((IExplorerItemImpl)this).FileType == FileType.File)
                    return m_fsNode.FileSize;
                else
                    return -1;
            }
        }
        string IExplorerItemImpl.FileFormat => m_fsNode.FileType;
        string IExplorerItemImpl.Location => m_fsNode.FullPath;
        /// <summary>
        /// Only files produce media info; folders and drives return null without touching the disk.
        /// </summary>
        MediaInfo IExplorerItemImpl.RequestMediaInfo()
        {
            if (((IExplorerItemImpl)this).FileType == FileType.File)
                return MediaInfoCreator.Create(m_fsNode.FullPath);
            else
                return null;
        }
        IExplorerItemIcon IExplorerItemImpl.ItemIcon => m_explorerItemIcon;
        bool IExplorerItemImpl.IsFavorite => m_fsNode.SpecialType == FileSystemNodeType.FavoriteShortcut;

        ContextMenu IExplorerItemImpl.Menu => m_Menu;

        DataTemplate IExplorerItemImpl.Buttons => m_Buttons.Value;

        /// <summary>
        /// On success, newName is re-read from DisplayName after the node's system has renamed it;
        /// on failure it is null.
        /// </summary>
        bool IExplorerItemImpl.Rename(string value,out string newName)
        {
            bool res = m_fsNode.System.Rename(m_fsNode, value);
            newName = res ? ((IExplorerItemImpl)this).DisplayName : null;
            return res;
        }

        /// <summary>
        /// Locks the node so its Children are not read while Refresh clears them. If the node has
        /// not been enumerated yet, nothing is appended, so EnqueueEnumeration has to complete
        /// first. Each child gets a new wrapper with this item as its parent and with sorting
        /// enabled.
        /// </summary>
        void IExplorerItemImpl.Populate(ExplorerItem item, Action<ExplorerItem> append)
        {
            lock (m_fsNode)
            {
                if (m_fsNode.HasChildren && m_fsNode.HasBeenEnumerated)
                {
                    foreach (var child in m_fsNode.Children)
                    {
                        ExplorerItem childItem = new ExplorerItem(new FileSystemNode(m_iconLoader, child), item);
                        childItem.EnableSorting();
                        append(childItem);
                    }
                }
            }
        }
		
        /// <summary>
        /// When the node is already enumerated, onFinished runs synchronously on the calling
        /// thread; otherwise it runs from the work item's callback, whose node argument is ignored.
        /// </summary>
        void IExplorerItemImpl.EnqueueEnumeration(Action onFinished)
		{
			if (!(m_fsNode.HasBeenEnumerated))
            {
                EnumerationWork.AddWorkItem(m_fsNode, fsNode => {
                    onFinished();
                });
            }
            else
            {
				onFinished();
		    }
		}
		
		public FrameworkElement ContentView => FileSystemWrapper.ContentView;
		
		public void PrepareForContentView(ExplorerItem holder)
		{
			(FileSystemWrapper.ContentView as FileSystemContentView).CurrentItem = holder;
		}

        /// <summary>
        /// Clearing happens under the same lock that Populate uses, while the enumeration call runs
        /// outside it.
        /// </summary>
        void IExplorerItemImpl.Refresh()
        {
            lock (m_fsNode)
            {
                m_fsNode.ClearForRefresh();
            }
            m_fsNode.System.Enumerate(m_fsNode);
        }

        /// <summary>
        /// onFinished is invoked whether or not the item was deletable.
        /// </summary>
        void IExplorerItemImpl.Delete(Action onFinished)
        {
            if (((IExplorerItemImpl)this).IsDeletable)
            {
                CalsaVel.RaldaVo.FileExplorer.Win32.MoveFileOrDirToRecycleBin(m_fsNode.FullPath);
            }
            onFinished();
        }

        void IExplorerItemImpl.Create(string name, Action onFinished)
        {
            //Not needed
        }

        /// <summary>
        /// The target is this item's Location joined with the source's last name part, e.g.
        /// "D:\Clips" and "a.mp4" give "D:\Clips\a.mp4". Attributes are read from the source path
        /// to choose Directory.Move or File.Move; any exception is swallowed and onFinished still
        /// runs.
        /// </summary>
        void IExplorerItemImpl.Move(IExplorerItemImpl source, Action onFinished) 
        {
            try
            {
                string sourcePath = source.Location;
                string targetPath = ((IExplorerItemImpl)this).Location + "\\" + source.PathPartName;

                // Check if the source is a directory
                var targetAttributes = File.GetAttributes(sourcePath);
                if (targetAttributes.HasFlag(FileAttributes.Directory))
                {
                    // Move directory to target
                    Directory.Move(sourcePath, targetPath);
                }
                else
                {
                    File.Move(sourcePath, targetPath);
                }

            }
            catch
            {
            }
            onFinished();
        }

        /// <summary>
        /// Builds the target path the same way as Move. Directories go through
        /// ExplorerActions.CopyDirectory with true passed; files go through File.Copy without
        /// overwrite, which throws when the target exists, and that exception is swallowed like any
        /// other.
        /// </summary>
        void IExplorerItemImpl.Copy(IExplorerItemImpl source, Action onFinished)
        {
            try
            {
                string sourcePath = source.Location;
                string targetPath = ((IExplorerItemImpl)this).Location + "\\" + source.PathPartName;

                // Check if the source is a directory
                var targetAttributes = File.GetAttributes(sourcePath);
                if (targetAttributes.HasFlag(FileAttributes.Directory))
                {
                    // Copy directory to target
                    ExplorerActions.CopyDirectory(sourcePath, targetPath, true);
                }
                else 
                {
                    File.Copy(sourcePath, targetPath);
                }

            }
            catch
            {
            }
            onFinished();
        }

        /// <summary>
        /// item is typed object, so == compares references: only the very same node instance
        /// matches.
        /// </summary>
        bool IExplorerItemImpl.Represents(object item)
        {
            return item == m_fsNode;
        }
		
		object IExplorerItemImpl.RawData => m_fsNode;
    }


}
