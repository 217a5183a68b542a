/*
 * Wraps the top node of the file-system tree as an explorer item. It always reports itself as a
 * folder titled from a fixed key, and it cannot be renamed, deleted or given new children. One
 * static folder menu is shared across all instances. Populate turns each enumerated child into a
 * FileSystemNode wrapper, and EnqueueEnumeration and Refresh follow the same lock-and-flag pattern
 * as that class.
 */
using static CalsaVel.Vegas.UnifiedExplorer.ExplorerUserControl;
using CalsaVel.RaldaVo.FileExplorer;
using CalsaVel.RaldaVo.MediaInfo;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls
{
    public class FileSystemRoot : IExplorerItemImpl
    {

        private FileIconsLoader m_iconLoader;
        private CalsaVel.RaldaVo.FileExplorer.FileSystemNode m_fsNode;
        private ExplorerItemIcon m_explorerItemIcon;

        private Lazy<DataTemplate> m_Buttons;

        /// <summary>
        /// A single static menu serves all root instances; the Menu property returns it directly.
        /// </summary>
        private static ContextMenu S_Menu = new FolderContextMenu();

        private void Initialize()
        {
            m_Buttons = new Lazy<DataTemplate>(() => ExplorerUserControl.Windows.Explorer.Resources["FolderButtons"] as DataTemplate);
        }

        /// <summary>
        /// Delegates to the node constructor, passing fileSystem.RootNode.
        /// </summary>
        public FileSystemRoot(FileIconsLoader iconLoader, FileSystem fileSystem) : this(iconLoader, fileSystem.RootNode) { }

        public FileSystemRoot(FileIconsLoader iconLoader, CalsaVel.RaldaVo.FileExplorer.FileSystemNode rootNode)
        {
            m_iconLoader = iconLoader;
            m_fsNode = rootNode;
            m_explorerItemIcon = new ExplorerItemIcon(m_iconLoader, m_fsNode);
            Initialize();
        }

        string IExplorerItemImpl.PathPartName => m_fsNode.Name;

        /// <summary>
        /// The title comes from Vegas.LRZ with a fixed key rather than from the node, unlike
        /// PathPartName.
        /// </summary>
        string IExplorerItemImpl.DisplayName => Vegas.LRZ("UnifiedExplorer.Title.Explorer");

        FileType IExplorerItemImpl.FileType => FileType.Folder;
        string IExplorerItemImpl.TypeName => "Explorer";
        bool IExplorerItemImpl.IsRenamable => false;
        bool IExplorerItemImpl.IsDeletable => false;
        bool IExplorerItemImpl.CanCreate => false;
        DateTime IExplorerItemImpl.Date => m_fsNode.ModifiedDate;
        /// <summary>
        /// -1 is the size reported for non-files, matching FileSystemNode.
        /// </summary>
        long IExplorerItemImpl.FileSize => -1;
        string IExplorerItemImpl.FileFormat => m_fsNode.FileType;
        string IExplorerItemImpl.Location => m_fsNode.FullPath;
        MediaInfo IExplorerItemImpl.RequestMediaInfo()
        {
            return null;
        }
        IExplorerItemIcon IExplorerItemImpl.ItemIcon => m_explorerItemIcon;
        bool IExplorerItemImpl.IsFavorite => m_fsNode.SpecialType == FileSystemNodeType.FavoriteShortcut;

        ContextMenu IExplorerItemImpl.Menu => S_Menu;

        DataTemplate IExplorerItemImpl.Buttons => m_Buttons.Value;

        /// <summary>
        /// Always fails and sets newName to null.
        /// </summary>
        bool IExplorerItemImpl.Rename(string value, out string newName)
        {
            newName = null;
            return false;
        }

        /// <summary>
        /// Children are wrapped as FileSystemNode, not FileSystemRoot, with this item as their
        /// parent. Sorting is enabled for every child except those of type Computer.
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
                        if (child.SpecialType!=FileSystemNodeType.Computer)
                        {
                            childItem.EnableSorting();
                        }
                        append(childItem);
                    }
                }
            }
        }

        /// <summary>
        /// onFinished runs immediately when the node is already enumerated; otherwise it runs after
        /// the queued work item completes.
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
        /// Clears under the lock that Populate holds, then enumerates outside it.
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
        /// Nothing is deleted; onFinished runs immediately.
        /// </summary>
        void IExplorerItemImpl.Delete(Action onFinished)
        {
            onFinished();
        }

        void IExplorerItemImpl.Create(string name, Action onFinished)
        {
            //Not needed
        }

        void IExplorerItemImpl.Move(IExplorerItemImpl source, Action onFinished)
        {
        }

        /// <summary>
        /// Copies into the root node's FullPath joined with the source name. Directory sources go
        /// to ExplorerActions.CopyDirectory and files to File.Copy without overwrite; any exception
        /// is swallowed before onFinished runs.
        /// </summary>
        void IExplorerItemImpl.Copy(IExplorerItemImpl source, Action onFinished)
        {
            try
            {
                string sourcePath = source.Location;
                string targetPath = ((IExplorerItemImpl)this).Location + "\\" + source.PathPartName;

                // Check if the source is a directory
                var targetAttributes = System.IO.File.GetAttributes(sourcePath);
                if (targetAttributes.HasFlag(System.IO.FileAttributes.Directory))
                {
                    // Copy directory to target
                    ExplorerActions.CopyDirectory(sourcePath, targetPath, true);
                }
                else
                {
                    System.IO.File.Copy(sourcePath, targetPath);
                }

            }
            catch
            {
            }
            onFinished();
        }

        /// <summary>
        /// Reference comparison against the wrapped node.
        /// </summary>
        bool IExplorerItemImpl.Represents(object item)
        {
            return item == m_fsNode;
        }

        object IExplorerItemImpl.RawData => m_fsNode;
    }


}
