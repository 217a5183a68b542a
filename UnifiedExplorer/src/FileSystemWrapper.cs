/*
 * Owns one FileSystem and one FileIconsLoader and connects them to the explorer tree. The
 * constructor routes rename requests to a Win32 call and thumbnail requests to a ThumbnailLoader.
 * The other methods create root and drive items, refresh favorites, and queue asynchronous path
 * enumeration whose results come back through a callback. Dispose stops the icon loader and
 * disposes the file system.
 */
using CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls;
using CalsaVel.RaldaVo.FileExplorer;
using System.IO;
using System.Windows.Threading;
using System.Collections.Generic;
using System.Linq;


namespace CalsaVel.Vegas.UnifiedExplorer
{
    public class FileSystemWrapper
    {
        private ThumbnailLoader m_thumbnailLoader;

        public FileIconsLoader IconLoader = new FileIconsLoader();
        public FileSystem FileSystem = new FileSystem();

        public FileSystemWrapper(Dispatcher Dispatcher)
        {
            m_thumbnailLoader = new ThumbnailLoader(IconLoader);

            // The icon loader is given the dispatcher passed in by the caller.
            IconLoader.UIDispatcher = Dispatcher;
            FileSystem.RenameFile += new FileSystem.RenameFileEventHandler(FS_RenameFile);
            FileSystem.GetFileThumbnail += new FileSystem.GetFileThumbnailEventHandler(m_thumbnailLoader.FS_GetFileThumbnail);
        }

        public void Dispose()
        {
            IconLoader?.Quit();
            FileSystem?.Dispose();
        }

        private void FS_RenameFile(object sender, FileSystem.RenameFileEventArgs args)
        {
            // Handled reports whether the Win32 rename returned success.
            args.Handled = Win32.RenameFileOrDir(args.OldFileName, args.NewFileName);
        }

        public ExplorerItem CreateRootItem(ExplorerItem parent)
        {
            FileSystemRoot root = new FileSystemRoot(IconLoader, FileSystem);
            return new ExplorerItem(root, parent);
        }

        public void AddDriveItem(DriveInfo drive, ExplorerItem parent)
        {
            CalsaVel.RaldaVo.FileExplorer.FileSystemNode node = FileSystem.CreateFileSystemNode(drive);
            // A drive that the file system cannot turn into a node is skipped without adding an
            // item.
            if (null == node)
            {
                return;
            }
            node.System = FileSystem;

            ExplorerItem driveItem = new ExplorerItem(new ExplorerItemImpls.FileSystemNode(IconLoader, node, null), parent);
            parent.Items.Add(driveItem);
        }

        public void RemoveDriveItem(DriveInfo drive, ExplorerItem parent)
        {
            // Matches the child whose Location equals the drive name. SingleOrDefault throws if
            // more than one child matches.
            parent.Items.Remove(parent.Items.SingleOrDefault(element => element.Location == drive.Name));
        }

        public static FileSystemContentView ContentView { get; } = new FileSystemContentView();

        public void UpdateFavorites()
        {
            // The favorites node is cleared before it is enumerated again.
            FileSystem.FavoritesNode.ClearForRefresh();
            FileSystem.Enumerate(FileSystem.FavoritesNode);
        }

        public CalsaVel.RaldaVo.FileExplorer.FileSystemNode FavoritesNode
        {
            get { return FileSystem.FavoritesNode; }
        }

        private string CleanPath(string path)
        {
            // Converts the path to its system form first, then to the form the navigation code
            // expects.
            string sysPath = FileSystem.TranslatePathToSystem(path);
            return ExplorerNavigation.GetNavigationPath(sysPath);
        }

        public void BuildTreeAsync(ExplorerItem selectedItem, EnumerationWork.PathEnumerated callback)
        {
            // Queues the path parts of the selected item so the tree is enumerated down to it;
            // results come back through the callback.
            List<string> pathParts = ExplorerNavigation.GetPathParts(selectedItem);
            EnumerationWork.AddWorkItemPath(FileSystem, pathParts, callback);
        }

        public void NavigateToAsync(string path, EnumerationWork.PathEnumerated callback)
        {
            string cleanedPath = CleanPath(path);
            EnumerationWork.AddWorkItemPath(FileSystem, cleanedPath, callback);
        }
    }
}
