using System.Collections.Generic;

namespace CalsaVel.RaldaVo.FileExplorer
{
    /// <summary>
    /// One library: its display name, its path (a '.library-ms' file or a special folder) and the folders it holds.
    /// </summary>
    public class Library
    {
        public string DisplayName { get; set; }
        public string Path { get; set; }
        public List<string> FolderPaths { get; set; }
    }

    /// <summary>
    /// The libraries found on the system (LibraryDiscovery.findLibraries).
    /// </summary>
    public class Libraries
    {
        public string DisplayName { get; set; }
        public string RootPath { get; set; }
        public List<Library> LibraryList { get; set; }
    }
}
