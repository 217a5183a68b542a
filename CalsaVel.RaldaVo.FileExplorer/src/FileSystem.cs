/*
 * Builds and keeps a tree of FileSystemNode objects for a file explorer. The root holds Favorites,
 * Recent Places, Desktop, Libraries, Computer and Network, and each node gets children only when
 * Enumerate is called on it. Enumerate branches on the node's SpecialType to read favorites,
 * libraries, drives, shortcuts, network servers and shares, CD tracks or plain folders, and it
 * swaps in the new children at the end under a lock on that node. Rename checks a proposed name,
 * then either renames a favorite or hands the file change to RenameFile handlers. Thumbnail
 * requests go to a worker pool and try each source in order until one returns an image; after
 * Dispose, new requests are dropped.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Media.Imaging;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.FileExplorer
{
	public class FileSystem : IDisposable
    {
        /// <summary>
        /// Created on the first read of RootNode and then reused, so every caller of RootNode gets
        /// the same node object.
        /// </summary>
        private FileSystemNode m_RootNode;
        /// <summary>
        /// Stays null until the root is first enumerated. After that the same object is handed back
        /// on every root enumeration, so the favorites node survives a refresh of the root.
        /// </summary>
        private FileSystemNode m_FavoritesNode;
        
        /// <summary>
        /// Worker count is half the processor count, but never below one: 8 processors give 4
        /// workers, and 1 processor gives Max(1, 0) = 1. Dispose sets this field to null.
        /// </summary>
        private SimpleWorkerThreadPool WorkerThreadPool = new SimpleWorkerThreadPool(Math.Max(1, Environment.ProcessorCount / 2), "FileExplorer Thumbnail Worker");
    
        public FileSystemNode RootNode
        {
            get
            {
                if (m_RootNode == null)
                {
                    // The new root has no children until Enumerate is called on it.
                    m_RootNode = CreateRoot();
                }
                return m_RootNode;
            }
        }
        
        public FileSystemNode FavoritesNode
        {
            get { return m_FavoritesNode; }
        }

        /// <summary>
        /// The root node keeps a reference to this FileSystem in System and is marked with
        /// SpecialType Root, which Enumerate uses to build the top-level entries.
        /// </summary>
        private FileSystemNode CreateRoot()
        {
            FileSystemNode node = new FileSystemNode("Root");
            node.SpecialType = FileSystemNodeType.Root;
            node.System = this;

            return node;
        }

        public static string GetShellFileType(string filename)
        {
            // Off Windows there is no shell: the type is named after the extension, as the shell does for unknown types.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return Path.GetExtension(filename).TrimStart('.').ToUpperInvariant() + " File";
            // The struct is passed by ref and its size goes with it; the shell fills szTypeName
            // because only the TypeName flag is set. With no extension off Windows, the result is
            // just " File".
            Win32.SHFILEINFO fileinfo = new Win32.SHFILEINFO();		
            Win32.SHGFI flags = 0;
            flags |= Win32.SHGFI.TypeName;
            // The return value of the call is not checked; the method returns whatever szTypeName
            // holds afterwards.
            Win32.SHGetFileInfo(filename, 0, ref fileinfo, (uint)Marshal.SizeOf(fileinfo), (uint)flags);
            // string.Copy returns a new string instance with the same text as the struct's field.
            return string.Copy(fileinfo.szTypeName);
        }

        /// <summary>
        /// Sets HasStorage if any library folder has a visible subfolder. It then merges the
        /// folders and files of all the library's folder paths into this node's children, so a
        /// library node is complete as soon as it is created.
        /// </summary>
        private void EnumerateForLibrary(Library lib, FileSystemNode fsn)
        {
            foreach (string path in lib.FolderPaths)
            {
                // There is no break after a match, so every folder path is checked even after
                // HasStorage is already true.
                if (DirectoryHasDirectories(path))
                {
                    fsn.HasStorage = true;
                }
            }

            List<FileSystemNode> newnodes = new List<FileSystemNode>();
            // All folder paths go to EnumerateForFiles in one call, so folders from every path are
            // sorted together and come before all files.
            EnumerateForFiles(lib.FolderPaths.ToArray(), newnodes);
            foreach (FileSystemNode child in newnodes)
            {
                fsn.AddChild(this, child);
            }
        }

        /// <summary>
        /// The node's FullPath is the library's own Path, not one of its folders. Because the
        /// children are added here and HasBeenEnumerated is set to true, a later Enumerate call on
        /// this node returns at once.
        /// </summary>
        private FileSystemNode CreateFileSystemNode(Library lib)
        {
            FileSystemNode node = new FileSystemNode(lib.DisplayName);
            node.SpecialType = FileSystemNodeType.Directory;
            node.FullPath = lib.Path;
            node.IsStorage = true;
            node.HasStorage = false;
            node.NoDelete = true;
            node.NoRename = true;
            node.HasBeenEnumerated = true;
            node.LastEnumerated = DateTime.Now;

            // Fills the children now, which is why HasBeenEnumerated was already set above.
            EnumerateForLibrary(lib, node);

            return node;
        }

        /// <summary>
        /// Returns null for a drive that is not ready; the Computer case in Enumerate skips those
        /// nulls.
        /// </summary>
        public FileSystemNode CreateFileSystemNode(DriveInfo drive)
        {
            if (drive.IsReady)
            {
                FileSystemNode node = new FileSystemNode(drive.Name);
                // Set first to the drive name, so it stays if reading the volume label below
                // throws.
                node.DisplayName = drive.Name;
                try
                {
                    // The label comes first: a drive named "D:\" with the label "Data" shows as
                    // "Data (D:\)".
                    node.DisplayName = string.Format("{1} ({0})", drive.Name, drive.VolumeLabel);
                }
                catch (Exception)
                {
                }
                node.FullPath = drive.RootDirectory.FullName;
                node.IsStorage = true;
                // True only when the root folder has at least one subfolder that is neither hidden
                // nor system, and false if listing fails.
                node.HasStorage = DirectoryHasDirectories(node.FullPath);
                node.NoDelete = true;
                node.NoRename = true;

                switch (drive.DriveType)
                {
                    case DriveType.CDRom:
                        //
                        // Figure out if this is an audio CD
                        //
                        if (IsDriveMusicCD(node.FullPath))
                        {
                            node.SpecialType = FileSystemNodeType.AudioDisc;
                            node.FileType = CalsaVel.Vegas.Vegas.LRZ("FileSystem.DriveTypeAudioCD");
                        }
                        else
                        {
                            node.SpecialType = FileSystemNodeType.CDRomDrive;
                            node.FileType = CalsaVel.Vegas.Vegas.LRZ("FileSystem.DriveTypeCDRom");
                        }
                        break;
                    case DriveType.Removable:
                        if (drive.IsReady)
                        {
                            Win32.SHFILEINFO fileinfo = new Win32.SHFILEINFO();
                            // Uses special system call to get disk labels on floppies
                            Win32.SHGFI flags = Win32.SHGFI.DisplayName;
                            // The shell display name replaces the "label (name)" text built above.
                            Win32.SHGetFileInfo(node.FullPath, 0, ref fileinfo, (uint)Marshal.SizeOf(fileinfo), (uint)flags);
                            node.DisplayName = fileinfo.szDisplayName;

                            node.SpecialType = FileSystemNodeType.Drive;
                            // Free space and total size are read in separate try blocks, so if one
                            // fails the other is still filled and the failed one keeps its
                            // default.
                            try
                            {
                                node.DriveFreeSpace = drive.TotalFreeSpace;
                            }
                            catch (Exception)
                            {
                            }
                            try
                            {
                                node.DriveTotalSpace = drive.TotalSize;
                            }
                            catch (Exception)
                            {
                            }
                            node.FileType = CalsaVel.Vegas.Vegas.LRZ("FileSystem.DriveTypeRemovable");
                        }
                        break;

                    case DriveType.Fixed:
                        node.SpecialType = FileSystemNodeType.Drive;
                        try
                        {
                            node.DriveFreeSpace = drive.TotalFreeSpace;
                        }
                        catch (Exception)
                        {
                        }
                        try
                        {
                            node.DriveTotalSpace = drive.TotalSize;
                        }
                        catch (Exception)
                        {
                        }
                        node.FileType = CalsaVel.Vegas.Vegas.LRZ("FileSystem.DriveTypeHardDrive");
                        break;
                    // Covers every drive type not handled above (for example network or RAM
                    // drives). These get the shell display name like removable drives, and the
                    // same hard-drive type text as fixed drives.
                    default:
                        Win32.SHFILEINFO fi = new Win32.SHFILEINFO();
                        // Uses special system call to get disk labels
                        Win32.SHGFI sflags = Win32.SHGFI.DisplayName;
                        Win32.SHGetFileInfo(node.FullPath, 0, ref fi, (uint)Marshal.SizeOf(fi), (uint)sflags);
                        node.DisplayName = fi.szDisplayName;

                        node.SpecialType = FileSystemNodeType.Drive;
                        try
                        {
                            node.DriveFreeSpace = drive.TotalFreeSpace;
                        }
                        catch (Exception)
                        {
                        }
                        try
                        {
                            node.DriveTotalSpace = drive.TotalSize;
                        }
                        catch (Exception)
                        {
                        }
                        node.FileType = CalsaVel.Vegas.Vegas.LRZ("FileSystem.DriveTypeHardDrive");
                        break;
                }
                return node;
            }
            return null;
        }

        /// <summary>
        /// Fills a node's children once and returns at once while HasBeenEnumerated is true. New
        /// children go into a local list first. If gathering throws, the node keeps its old
        /// children and stays unenumerated.
        /// </summary>
        public void Enumerate(FileSystemNode node)
        {
            // Locks on the node object itself. Two threads that enumerate the same node run one
            // after the other, and the second sees HasBeenEnumerated and returns; different nodes
            // can be enumerated in parallel.
            lock (node)
            {
                if (node.HasBeenEnumerated)
                {
                    return;
                }

                List<FileSystemNode> newchildren = new List<FileSystemNode>();

                switch (node.SpecialType)
                {
                    // The root gets six children in a fixed order: Favorites, Recent Places,
                    // Desktop, Libraries, Computer, Network.
                    case FileSystemNodeType.Root:
                        FileSystemNode n = null;
                        string path = null;
                        //
                        // Top of the Tree
                        //
                        if (m_FavoritesNode == null)
                        {
                            path = Environment.GetFolderPath(Environment.SpecialFolder.Favorites);
                            n = new FileSystemNode(CalsaVel.Vegas.Vegas.LRZ("FileSystem.FileNodeFavorites"));
                            n.SpecialType = FileSystemNodeType.Favorites;
                            n.IsStorage = true;

                            Favorites favs = Favorites.Instance;
                            // HasStorage shows whether favorites existed when this node was built.
                            n.HasStorage = favs.Items.Count > 0;

                            n.CustomIcon = GetResourceIcon.FileIconFavorites;
                            n.FullPath = path;
                            n.NoDelete = true;
                            n.NoRename = true;
                            n.NoExploreTo = true;
                            m_FavoritesNode = n;
                        }
                        else
                        {
                            n = m_FavoritesNode;
                        }
                        newchildren.Add(n);

                        n = new FileSystemNode(CalsaVel.Vegas.Vegas.LRZ("FileSystem.FileNodeRecentPlaces"));
                        n.SpecialType = FileSystemNodeType.RecentLocations;
                        n.IsStorage = true;
                        n.HasStorage = true;
                        n.NoDelete = true;
                        n.NoRename = true;
                        n.FullPath = Environment.GetFolderPath(Environment.SpecialFolder.Recent);
                        newchildren.Add(n);

                        //
                        // Desktop
                        //
                        path = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                        // The name is the last path segment: "C:\Users\name\Desktop" gives
                        // "Desktop".
                        n = new FileSystemNode(Path.GetFileNameWithoutExtension(path));
                        n.SpecialType = FileSystemNodeType.Directory;
                        n.FullPath = path;
                        n.IsStorage = true;
                        n.HasStorage = DirectoryHasDirectories(path);
                        n.NoDelete = true;
                        n.NoRename = true;
                        newchildren.Add(n);

                        //
                        // Create a node for the library stuff
                        //
                        Libraries liblist = new LibraryDiscovery().findLibraries();
                        // Falls back to the localized libraries name when discovery reports no
                        // display name; FullPath is the discovered RootPath.
                        n = new FileSystemNode(liblist.DisplayName ?? CalsaVel.Vegas.Vegas.LRZ("FileSystem.FileNodeLibraries"));
                        n.SpecialType = FileSystemNodeType.Libraries;
                        n.FullPath = liblist.RootPath;
                        n.IsStorage = true;
                        n.HasStorage = true;
                        n.NoDelete = true;
                        n.NoRename = true;
                        n.NoExploreTo = true;
                        // DefaultExpand is set only on the Libraries and Computer nodes.
                        n.DefaultExpand = true;
                        newchildren.Add(n);

                        //
                        // Create a node for all the local drives
                        //
                        n = new FileSystemNode(CalsaVel.Vegas.Vegas.LRZ("FileSystem.FileNodeComputer"));
                        // The Computer node has no FullPath; its children come from
                        // DriveInfo.GetDrives when it is enumerated.
                        n.SpecialType = FileSystemNodeType.Computer;
                        n.IsStorage = true;
                        n.HasStorage = true;
                        n.NoDelete = true;
                        n.NoRename = true;
                        n.NoExploreTo = true;
                        n.CustomIcon = GetResourceIcon.FileIconComputer;
                        n.DefaultExpand = true;

                        newchildren.Add(n);
    
                        //
                        // Create a node for the network
                        //
                        n = new NetworkNode(CalsaVel.Vegas.Vegas.LRZ("FileSystem.FileNodeNetwork"));
                        // Built as a NetworkNode rather than a plain FileSystemNode; its children
                        // come from the server listing in the Network case.
                        n.SpecialType = FileSystemNodeType.Network;
                        n.IsStorage = true;
                        n.HasStorage = true;
                        n.NoDelete = true;
                        n.NoRename = true;
                        n.NoExploreTo = true;
                        n.CustomIcon = GetResourceIcon.FileIconNetwork;
                        newchildren.Add(n);
                        break;
    
                    // Libraries are discovered again each time; each library node comes back
                    // already filled by CreateFileSystemNode(Library).
                    case FileSystemNodeType.Libraries:
                        Libraries sublibs = new LibraryDiscovery().findLibraries();
                        foreach (Library lib in sublibs.LibraryList)
                        {
                            FileSystemNode fsNode = CreateFileSystemNode(lib);
                            newchildren.Add(fsNode);
                        }
                        break;
    
                    case FileSystemNodeType.Computer:
                        //
                        // Create a node for all the local drives
                        //

                        DriveInfo[] drives = DriveInfo.GetDrives();
                        // Drives that are not ready give null and are left out.
                        foreach (DriveInfo drive in drives)
                        {
                            FileSystemNode fsNode = CreateFileSystemNode(drive);
                            if( fsNode != null)
                            {
                                newchildren.Add(fsNode);
                            }
                        }
                        break;
    
                    case FileSystemNodeType.RecentLocations:
                        // Directory.GetFiles throws if the Recent folder cannot be read; that
                        // exception leaves Enumerate and the node stays unenumerated.
                        string recentPath = Environment.GetFolderPath(Environment.SpecialFolder.Recent);
                        string[] shortcuts = Directory.GetFiles(recentPath, "*.lnk");
                        foreach (string shortcut in shortcuts)
                        {
                            string actual = LinkHelper.ResolveShortcut(shortcut);
                            // UNC targets are checked with IsDeviceShared before the path is
                            // touched; local targets must exist as directories.
                            if (IsNetworkPath(actual))
                            {
                                // Dropping the leading "\\" and splitting: "\\srv\share\dir" gives
                                // ["srv","share","dir"], three parts, so it is kept; "\\srv\share"
                                // gives two parts and is skipped.
                                string[] compnents = actual.Substring(2).Split('\\');
                                if (compnents.Length > 2)
                                {
                                    string compname = compnents[0];
                                    string sharename = compnents[1];
                                    if (NetworkComputers.IsDeviceShared(compname, sharename))
                                    {
                                        DirectoryInfo di = new DirectoryInfo(actual);
                                        // The node name comes from the shortcut file, not the
                                        // target: "Projects.lnk" gives "Projects".
                                        FileSystemNode fsNode = new FileSystemNode(Path.GetFileNameWithoutExtension(shortcut));
                                        fsNode.FullPath = actual;
                                        fsNode.IsStorage = true;
                                        fsNode.HasStorage = DirectoryHasDirectories(actual);
                                        fsNode.NoDelete = true;
                                        fsNode.NoRename = true;
                                        fsNode.SpecialType = FileSystemNodeType.Directory;
                                        fsNode.ModifiedDate = di.LastWriteTime;
                                        newchildren.Add(fsNode);
                                    }
                                }
                            }
                            else if (Directory.Exists(actual))
                            {
                                // Shortcuts to files or to missing folders fail Directory.Exists
                                // and are dropped.
                                DirectoryInfo di = new DirectoryInfo(actual);
                                FileSystemNode fsNode = new FileSystemNode(Path.GetFileNameWithoutExtension(shortcut));
                                fsNode.FullPath = actual;
                                fsNode.IsStorage = true;
                                fsNode.HasStorage = DirectoryHasDirectories(actual);
                                fsNode.NoDelete = true;
                                fsNode.NoRename = true;
                                fsNode.SpecialType = FileSystemNodeType.Directory;
                                fsNode.ModifiedDate = di.LastWriteTime;
                                newchildren.Add(fsNode);
                            }
                        }
                        break;

                    // Each favorite becomes a directory node if its path exists, otherwise a
                    // library node if the path names a library; favorites matching neither are
                    // left out. Directory favorites do not set NoDelete or NoRename.
                    case FileSystemNodeType.Favorites:
                    {
                        Favorites favs = Favorites.Instance;
                        foreach (FavoriteItem fav in favs.Items)
                        {
                            // GetLibrary runs for every favorite, but its result is used only when
                            // the path is not an existing directory.
                            Library lib = LibraryDiscovery.GetLibrary(fav.Path);
                            if (Directory.Exists(fav.Path))
                            {
                                DirectoryInfo di = new DirectoryInfo(fav.Path);
                                FileSystemNode fsNode = new FileSystemNode(fav.Name);
                                fsNode.FullPath = fav.Path;
                                fsNode.IsStorage = true;
                                fsNode.HasStorage = DirectoryHasDirectories(fav.Path);
                                fsNode.SpecialType = FileSystemNodeType.Directory;
                                fsNode.ModifiedDate = di.LastWriteTime;
                                newchildren.Add(fsNode);
                            }
                            else if (lib != null)
                            {
                                FileSystemNode fsNode = CreateFileSystemNode(lib);
                                newchildren.Add(fsNode);
                            }
                        }
                        break;
                    }

                    // Lists servers by passing an empty string to ServerEnumOutOfProc. Each name
                    // becomes a computer node whose display name has its backslashes trimmed
                    // ("\\SRV" gives "SRV"), while FullPath keeps the listed form.
                    case FileSystemNodeType.Network:
                        ServerEnumOutOfProc serverEnum_net = new ServerEnumOutOfProc("");
                        foreach (string computer in serverEnum_net)
                        {
                            FileSystemNode fsNode = new FileSystemNode(computer.Trim('\\'));
                            // Formatting with "{0}" alone gives the same text as computer.
                            fsNode.FullPath = string.Format("{0}", computer);
                            fsNode.IsStorage = true;
                            fsNode.HasStorage = true;
                            fsNode.NoDelete = true;
                            fsNode.NoRename = true;
                            fsNode.SpecialType = FileSystemNodeType.NetworkComputer;
                            fsNode.CustomIcon = GetResourceIcon.FileIconNetworkComputer;
                            newchildren.Add(fsNode);
                        }
                        break;

                    case FileSystemNodeType.NetworkComputer:
                        // Lists the shares of the computer in this node's FullPath.
                        ServerEnumOutOfProc serverEnum = new ServerEnumOutOfProc(node.FullPath);
                        foreach (string computer in serverEnum)
                        {
                            //Extract the share name from the share path
                            string[] shareComponents = computer.Substring(2).Split('\\');
                            // "\\srv\music" without its leading "\\" splits into ["srv","music"],
                            // so the share name is "music"; entries with fewer than two parts are
                            // skipped.
                            if (shareComponents.Length >= 2)
                            {
                                string shareName = shareComponents[1];
                                FileSystemNode localNode = new FileSystemNode(shareName);
                                localNode.FullPath = string.Format("{0}", computer);
                                localNode.IsStorage = true;
                                localNode.HasStorage = true;
                                localNode.NoDelete = true;
                                localNode.NoRename = true;
                                localNode.SpecialType = FileSystemNodeType.Directory;
                                newchildren.Add(localNode);
                            }
                        }
                        // Only share lists are sorted here, using FileSystemNode's own ordering;
                        // the other cases keep the order in which they were gathered or sorted.
                        newchildren.Sort();
                        break;

                    case FileSystemNodeType.AudioDisc:
                        //
                        // Enumerate the CD tracks
                        //

                        try
                        {
                            // Any exception stops the loop, but tracks already added stay in
                            // newchildren and are still attached below.
                            string[] discfiles = Directory.GetFiles(node.FullPath, "*.cda", SearchOption.TopDirectoryOnly);
                            foreach (string trackpath in discfiles)
                            {
                                RiffCdda.TrackInfo? info = RiffCdda.ReadFile(trackpath);
                                if (info != null)
                                {
                                    // The track number is padded to two digits: track 3 gets the
                                    // name "03".
                                    string trackname = string.Format("{0:00}", info.Value.idTrack);
                                    FileSystemNode fsNode = new FileSystemNode(trackname);
                                    fsNode.FullPath = trackpath;
                                    fsNode.IsStorage = false;
                                    fsNode.NoDelete = true;
                                    fsNode.NoRename = true;
                                    fsNode.SpecialType = FileSystemNodeType.AudioTrack;
                                    fsNode.CustomIcon = GetResourceIcon.FileIconAudioTrack;
                                    fsNode.CDTrackInfo = info;
                                    newchildren.Add(fsNode);
                                }
                            }
    
                        }
                        catch
                        {
                        }

                        break;

                    case FileSystemNodeType.Drive:
                    case FileSystemNodeType.CDRomDrive:
                    case FileSystemNodeType.Directory:
                        // A path that names a library lists the merged contents of all its
                        // folders; any other path lists just that one folder.
                        if (IsLibrary(node.FullPath))
                        {
                            Library lib = LibraryDiscovery.GetLibrary(node.FullPath);
                            EnumerateForFiles(lib.FolderPaths.ToArray(), newchildren);
                        }
                        else
                        {
                            EnumerateForFiles(new string[] { node.FullPath }, newchildren);
                        }
                        break;
                }

                // Children are replaced all at once, only after gathering has finished without
                // throwing.
                node.ClearChildren();
                foreach (FileSystemNode child in newchildren)
                {
                    node.AddChild(this, child);
                }
                // Marked as enumerated only at the end, so a throw earlier in the method leaves
                // the node open to another attempt.
                node.HasBeenEnumerated = true;
                node.LastEnumerated = DateTime.Now;
            }
        }

        /// <summary>
        /// Returns false at the first top-level file whose lower-cased extension is not ".cda".
        /// Errors from GetFiles are not caught here and pass up to CreateFileSystemNode's caller.
        /// </summary>
        private bool IsDriveMusicCD(string drivepath)
        {
            bool iscd = true;
            string[] files = Directory.GetFiles(drivepath, "*.*", SearchOption.TopDirectoryOnly);
            foreach (string file in files)
            {
                if (Path.GetExtension(file).ToLower()!=".cda")
                {
                    iscd = false;
                    break;
                }
            }
            return iscd;
        }

        /// <summary>
        /// Builds a space-separated list of each track's start frame and appends the end frame of
        /// the last track read. For example, tracks starting at 150 and 20000, the second being
        /// 30000 frames long, give "150 20000 50000". No tracks give "0". An exception returns
        /// whatever text was built so far, without the final number.
        /// </summary>
        public static string GraceNoteTocFromAudioCD(string drivepath)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();

            uint totaloffset = 0;
            try
            {
                string[] discfiles = Directory.GetFiles(drivepath, "*.cda", SearchOption.TopDirectoryOnly);
                foreach (string trackpath in discfiles)
                {
                    RiffCdda.TrackInfo? info = RiffCdda.ReadFile(trackpath);
                    if (info != null)
                    {
                        sb.AppendFormat("{0} ", info.Value.start.TotalFrames);
                        // Overwritten on each track, so it holds the end of the last track in the
                        // order GetFiles returns them.
                        totaloffset = info.Value.start.TotalFrames + info.Value.length.TotalFrames;
                    }
                }
                sb.AppendFormat("{0}", totaloffset);
            }
            catch
            {
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns true at the first subfolder that is neither hidden nor system. Any error, such
        /// as a missing or unreadable path, gives false.
        /// </summary>
        private static bool DirectoryHasDirectories(string path)
        {
            try
            {
                string[] checkdirs = Directory.GetDirectories(path, "*.*", SearchOption.TopDirectoryOnly);
                foreach (string checkdir in checkdirs)
                {
                    DirectoryInfo info = new DirectoryInfo(checkdir);
                    if (!IsHiddenFile(info))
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

        /// <summary>
        /// Appends visible folders, then visible files, from all given paths to newchildren. Both
        /// lambdas run right away on the calling thread, in that order. A path that cannot be
        /// listed, or an entry that cannot be read, is skipped without stopping the rest.
        /// </summary>
        void EnumerateForFiles(string[] paths, List<FileSystemNode> newchildren)
        {
            try
            {
                //
                // First deal with folders
                //
                Action Action1=new Action(() => {
                        
                    // Entries from every path are merged before sorting. The sort is by full path,
                    // so for paths "C:\Music" and "D:\Music" all C: folders come before the D:
                    // ones.
                    List<string> allfolders = new List<string>();
                    foreach (string realfolderpath in paths)
                    {
                        try
                        {
                            allfolders.AddRange(Directory.GetDirectories(realfolderpath, "*.*", SearchOption.TopDirectoryOnly));
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (allfolders.Count > 0)
                    {
                        allfolders.Sort();
                    }

                    foreach (string folder in allfolders)
                    {
                        try
                        {
                            DirectoryInfo info = new DirectoryInfo(folder);
                            if (!IsHiddenFile(info))
                            {
                                FileSystemNode fsNode = new FileSystemNode(Path.GetFileName(folder));
                                fsNode.FullPath = info.FullName;
                                fsNode.IsStorage = true;
                                fsNode.HasStorage = DirectoryHasDirectories(info.FullName);
                                fsNode.SpecialType = FileSystemNodeType.Directory;
                                fsNode.ModifiedDate = info.LastWriteTime;
                                // Read-only folders can be neither deleted nor renamed through the
                                // tree.
                                fsNode.NoDelete = IsReadOnly(info);
                                fsNode.NoRename = IsReadOnly(info);
                                newchildren.Add(fsNode);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    return;
                });

                //
                // Then deal with files
                //
                Action Action2=new Action(() => {

                    List<string> allfiles = new List<string>();
                    foreach (string realfolderpath in paths)
                    {
                        try
                        {
                            allfiles.AddRange(Directory.GetFiles(realfolderpath, "*.*", SearchOption.TopDirectoryOnly));
                        }
                        catch (Exception)
                        {
                        }
                    }
                    if (allfiles.Count > 0)
                    {
                        allfiles.Sort();
                    }

                    foreach (string file in allfiles)
                    {
                        try
                        {
                            FileInfo info = new FileInfo(file);
                            if (!IsHiddenFile(info))
                            {
                                FileSystemNode fsNode = new FileSystemNode(Path.GetFileName(file));
                                fsNode.FullPath = info.FullName;
                                fsNode.IsStorage = false;
                                fsNode.SpecialType = FileSystemNodeType.File;
                                fsNode.ModifiedDate = info.LastWriteTime;
                                fsNode.FileSize = info.Length;
                                // Calls the shell once per file to get its type text.
                                fsNode.FileType = GetShellFileType(info.FullName);
                                fsNode.NoDelete = IsReadOnly(info);
                                fsNode.NoRename = IsReadOnly(info);
                                newchildren.Add(fsNode);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                    return;
                });
                // The order of these two calls puts all folders ahead of all files among the new
                // children.
                Action1();
                Action2();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// A path counts as hidden if it has either the Hidden or the System attribute.
        /// </summary>
        private static bool IsHiddenFile(FileSystemInfo info)
        {
            if ((info.Attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
            {
                return true;
            }
            if ((info.Attributes & FileAttributes.System) == FileAttributes.System)
            {
                return true;
            }
            return false;
        }

        private bool IsReadOnly(FileSystemInfo info)
        {
            return (info.Attributes & System.IO.FileAttributes.ReadOnly) == System.IO.FileAttributes.ReadOnly;
        }

        /// <summary>
        /// Carries a rename to RenameFile handlers. OldFileName and NewFileName are full paths,
        /// OldPath is the parent folder, and NewName has no extension for files. A handler must set
        /// Handled to true for the rename to count.
        /// </summary>
        public class RenameFileEventArgs
        {
            public bool Handled { get; set; }

			public string OldFileName { get; set; }
			public string NewFileName { get; set; }
			public string OldPath { get; set; }
			public string NewName { get; set; }
		}

		public delegate void RenameFileEventHandler(object sender, RenameFileEventArgs args);

		public event RenameFileEventHandler RenameFile;

		/// <summary>
		/// Refuses nodes marked NoRename. A child of the favorites node renames only its favorite
		/// entry and the node's Name. Any other node gets a checked destination and a RenameFile
		/// event. The node is updated only when a handler reports Handled, because this method does
		/// not move anything on disk itself.
		/// </summary>
		public bool Rename(FileSystemNode node, string newname)
		{
			if (node.NoRename == true)
			{
				return false;
			}
			else if (node.Parent == FavoritesNode)
			{
				if (!Favorites.Instance.Rename(node.Name, newname))
				{
					return false;
				}
				node.Name = newname;
			}
			else
			{
				RenameFileEventArgs args = new RenameFileEventArgs();
				args.Handled = false;
				//
				// Calculate new path
				//
				args.OldFileName = node.FullPath;
				args.OldPath = Path.GetDirectoryName(node.FullPath);

				try
				{
					string newfile = newname;

					// For files, replace any typed extension with the original one
					if (node.SpecialType == FileSystemNodeType.File)
					{
						// The typed extension is dropped and the original one kept: for
						// "take.wav", the name "final.mp3" gives "final.wav", "draft" gives
						// "draft.wav", and ".x" gives ".wav".
						int dot = newname.LastIndexOf('.');
						newfile = String.Concat(dot >= 0 ? newname.Substring(0, dot) : newname, Path.GetExtension(node.FullPath));
					}

					// GetFullPath resolves "." and ".." segments, so the folder check below sees
					// where the name really points.
					string destinationPath = Path.GetFullPath(Path.Combine(args.OldPath, newfile));
					// Rejects separators, a destination outside the old folder (compared without
					// regard to case), and an empty file name. For a folder in "C:\a", the name
					// ".." resolves to "C:\", whose directory name is null, so it is rejected.
					if (newname.IndexOfAny(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }) >= 0
						|| !string.Equals(Path.GetDirectoryName(destinationPath), args.OldPath, StringComparison.OrdinalIgnoreCase)
						|| string.IsNullOrEmpty(Path.GetFileName(destinationPath)))
					{
						return false;
					}

					// An existing target is rejected unless it is the node's own path ignoring
					// case, so renaming "a.wav" to "A.wav" is allowed.
					if (!string.Equals(destinationPath, node.FullPath, StringComparison.OrdinalIgnoreCase)
						&& (File.Exists(destinationPath) || Directory.Exists(destinationPath)))
					{
						return false;
					}

					args.NewName = node.SpecialType == FileSystemNodeType.File
						? Path.GetFileNameWithoutExtension(destinationPath)
						: Path.GetFileName(destinationPath);
					args.NewFileName = destinationPath;
				}
				catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException || ex is PathTooLongException)
				{
					return false;
				}
				// Handlers run on the calling thread. With no handler, Handled stays false and
				// Rename returns false.
				if (RenameFile != null)
				{
					RenameFile(this, args);
				}
				if (!args.Handled)
				{
					return false;
				}
				// Name and FullPath come from NewFileName, which a handler may have changed; for
				// files the Name keeps its extension, unlike args.NewName.
				node.Name = Path.GetFileName(args.NewFileName);
				node.FullPath = args.NewFileName;
			}
			return true;
		}

		/// <summary>
		/// True for text such as "C:..." that starts with a letter and a colon; null or shorter
		/// strings give false.
		/// </summary>
		private static bool IsLocalDrivePath(string path)
		{
			return (path != null) && (path.Length >= 2)
				&& Char.IsLetter(path[0]) && (path[1] == ':');
		}

		/// <summary>
		/// True only when the text starts with two backslashes, as in "\\srv\share".
		/// </summary>
		private static bool IsNetworkPath(string path)
		{
			return (path != null) && (path.Length >= 2)
				&& (path[0] == '\\') && (path[1] == '\\');
		}

		/// <summary>
		/// Splitting "\\srv\share" on backslashes gives ["", "", "srv", "share"], so index 2 is the
		/// computer name; the caller has already checked for the leading "\\".
		/// </summary>
		private static string GetNetworkComputerFromPath(string path)
		{
			string[] paths = path.Split('\\');
			return paths[2];
		}

		private static bool IsLibrary(string path)
		{
			return LibraryDiscovery.IsLibrary(path);
		}

		/// <summary>
		/// A case-insensitive substring test, so the Desktop folder and every path below it match.
		/// </summary>
		private static bool IsDesktop(string path)
		{
			string desktop = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
			return (path.ToLower().Contains(desktop.ToLower()));
		}

		/// <summary>
		/// Turns a real path into the matching display path in the tree. The tests run in order:
		/// library, desktop, local drive, network path. Anything else is returned unchanged.
		/// </summary>
		public string TranslatePathToSystem(string orig)
		{
			if (IsLibrary(orig))
			{
				Library lib = LibraryDiscovery.GetLibrary(orig);
				Libraries libs = LibraryDiscovery.Current;
				// Gives "\<libraries name>\<library name>"; if no library is found, the second
				// part is empty.
				return string.Format(@"\{0}\{1}", libs?.DisplayName ?? CalsaVel.Vegas.Vegas.LRZ("FileSystem.FileNodeLibraries"), lib?.DisplayName);
			}
			else if (IsDesktop(orig))
			{
				string desktopPath = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
				// The rest of the path is lower-cased and keeps its leading backslash:
				// "C:\Users\name\Desktop\Clips" gives "\Desktop\\clips".
				return string.Format(@"\{0}\{1}", Path.GetFileNameWithoutExtension(desktopPath), orig.ToLower().Replace(desktopPath.ToLower(), ""));
			}
			else if (IsLocalDrivePath(orig))
			{
				// "D:\Media" gives "\<computer name>\D:\Media", with the localized Computer name.
				return string.Format(@"\{0}\{1}", CalsaVel.Vegas.Vegas.LRZ("FileSystem.FileNodeComputer"), orig);
			}
			else if (IsNetworkPath(orig))
			{
				string computername = GetNetworkComputerFromPath(orig);
				// The computer name plus 3 covers "\\srv\": "\\srv\share\x" is longer than 6, so
				// the rest, "share\x", is kept as "\<network>\srv\share\x". "\\srv" or "\\srv\"
				// gives just "\<network>\srv".
				if (orig.Length > computername.Length + 3)
				{
					return string.Format(@"\{0}\{1}\{2}", CalsaVel.Vegas.Vegas.LRZ("FileSystem.FileNodeNetwork"), computername, orig.Substring(computername.Length + 3));
				}
				else
				{
					return string.Format(@"\{0}\{1}", CalsaVel.Vegas.Vegas.LRZ("FileSystem.FileNodeNetwork"), computername);
				}
			}
			return orig;
		}

        /// <summary>
        /// Carries a thumbnail request to GetFileThumbnail handlers. A handler sets Handled and
        /// Image; Handled starts false in both constructors.
        /// </summary>
        public class GetFileThumbnailArgs
        {
            public string FileName { get; set; }
            public bool Handled { get; set; }
            public BitmapSource Image { get; set; }

            public GetFileThumbnailArgs()
            {
                Handled = false;
            }

            public GetFileThumbnailArgs(string filename)
            {
                Handled = false;
                FileName = filename;
            }
        }

        public delegate void GetFileThumbnailEventHandler(object sender, GetFileThumbnailArgs args);

        /// <summary>
        /// Raised from LoadThumbnailFromSource, so it runs on a thumbnail worker thread, not the
        /// caller's thread.
        /// </summary>
        public event GetFileThumbnailEventHandler GetFileThumbnail;

        /// <summary>
        /// LoadThumbnailFromSource handles only OwnerCallback, Provider, FileThumbnail and
        /// FileIcon; Cache and Cloud fall to its default branch and give no image.
        /// </summary>
        public enum ThumbnailSource
        {
            OwnerCallback, FileThumbnail, FileIcon,
            // Cache: the thumbnail cache; Cloud: an online service (none here); Provider: the owner (host) callback
            Cache, Cloud, Provider
        }

        public delegate void IconLoaded(string filename, BitmapSource img);

        /// <summary>
        /// Uses the default order: owner callback, then file thumbnail, then file icon.
        /// </summary>
        public void RequestThumbnail(string filename, IconLoaded completed)
        {
            AddThumbnailWorkItem(filename, completed);
        }

        public void RequestThumbnail(string filename, IconLoaded completed, List<ThumbnailSource> sourcePriorities)
        {
            AddThumbnailWorkItem(filename, completed, sourcePriorities);
        }

        /// <summary>
        /// OwnerCallback and Provider both raise the same event. A handler that sets Handled but
        /// leaves Image null still gives null, so the next source is tried.
        /// </summary>
        BitmapSource LoadThumbnailFromSource(string filename, ThumbnailSource source)
        {
            switch (source)
            {
                case ThumbnailSource.OwnerCallback:
                case ThumbnailSource.Provider:
                    if (GetFileThumbnail != null)
                    {
                        GetFileThumbnailArgs args = new GetFileThumbnailArgs(filename);
                        GetFileThumbnail(this, args);
                        if (args.Handled)
                        {
                            return args.Image;
                        }
                    }
                    return null;
                case ThumbnailSource.FileThumbnail:
                    return FileIconsLoader.LoadFileThumbnail(filename);
                case ThumbnailSource.FileIcon:
                    return FileIconsLoader.LoadFileIcon(filename);
                default:
                    break;
            }
            return null;
        }

        /// <summary>
        /// Tries each source in the given order and stops at the first non-null image, which goes
        /// to the callback on the worker thread. If no source gives an image, the callback is never
        /// called.
        /// </summary>
        void LoadThumbail(string filename, IconLoaded callback, List<ThumbnailSource> sourcePriorities)
        {
            foreach (ThumbnailSource source in sourcePriorities)
            {
                BitmapSource x = LoadThumbnailFromSource(filename, source);
                if (x != null)
                {
                    if (callback != null)
                    {
                        callback(filename, x);
                    }
                    break;
                }
            }
        }

        void AddThumbnailWorkItem(string filename, IconLoaded completed)
        {
            AddThumbnailWorkItem(filename, completed, new List<ThumbnailSource>() { ThumbnailSource.OwnerCallback, ThumbnailSource.FileThumbnail, ThumbnailSource.FileIcon });
        }

        /// <summary>
        /// The work item is queued under the filename. Once Dispose has cleared the pool, the
        /// request is dropped without calling the callback.
        /// </summary>
        void AddThumbnailWorkItem(string filename, IconLoaded completed, List<ThumbnailSource> sourcePriorities)
        {
            if (WorkerThreadPool != null)
            {
                WorkerThreadPool.AddWorkItem(filename, new Action(() =>
                {
                    LoadThumbail(filename, completed, sourcePriorities);
                }));
            }
        }

        /// <summary>
        /// Drops the queued thumbnail requests still held by the pool; does nothing after Dispose.
        /// </summary>
        public void ClearThumbnailWorkItems()
        {
            if (WorkerThreadPool != null)
            {
                WorkerThreadPool.ClearWorkItems();
            }
        }

        /// <summary>
        /// Stops the worker pool and clears the field, so a second Dispose and any later thumbnail
        /// calls do nothing.
        /// </summary>
        public void Dispose()
        {
            if (WorkerThreadPool != null)
            {
                WorkerThreadPool.Quit();
                WorkerThreadPool = null;
            }
        }
    }
}
