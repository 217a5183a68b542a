using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.WindowsAPICodePack.Shell;

namespace CalsaVel.RaldaVo.FileExplorer
{
    /// <summary>
    /// Introspect current system condiguration to detect existing libraries.
    /// Use the static <code>Current</code> to access the information.
    /// To create an update of the current verion, run findLibraries().
    /// </summary>
    public class LibraryDiscovery
    {
        /// <summary>
        /// The most recent discovery of libraries.
        /// </summary>
        public static Libraries Current { get; set; }




        /// <summary>
        /// Go find libraries on the system.
        /// </summary>
        /// <returns></returns>
        public Libraries findLibraries()
        {
            Libraries rlt = new Libraries();

            // build libraries from special folders
            rlt.DisplayName = null;
            rlt.RootPath = null;
            // The special-folder list is assigned first so that a failure in the library lookup
            // below still leaves a usable list.
            rlt.LibraryList = createPreWin7LibrariesImpl();

            // Version 6.1 and later on the NT platform is treated as having shell libraries; older
            // systems keep the special-folder list.
            if (isWin7())
            {
                try
                {
                    // introspect libraries via the API
                    // detection is done via reading the system from the windows folder
                    // this mechanism might fail on wine-based systems whose directory structure varies
                    IKnownFolder librariesFolder = KnownFolders.Libraries;
                    rlt.DisplayName = librariesFolder.LocalizedName;
                    if (string.IsNullOrEmpty(rlt.DisplayName))
                    {
                        // Falls back to the shell name and then to the canonical name when no
                        // localized name is available.
                        rlt.DisplayName = string.IsNullOrEmpty((librariesFolder as ShellObject)?.Name) ? librariesFolder.CanonicalName : (librariesFolder as ShellObject)?.Name;
                    }
                    rlt.RootPath = librariesFolder.Path;
                    // Any exception in this block leaves the pre-Win7 list in place, though
                    // DisplayName and RootPath may already be partly set.
                    rlt.LibraryList = findWin7Libraries (librariesFolder);
                }
                catch (Exception) { /* fail silently and rely on the special dirs list*/ }
            }

            // Stored as the shared cache that IsLibrary, GetLibrary and FindLibrary search.
            Current = rlt;
            return rlt;
        }


        /// <summary>
        /// Is the current system a Win7 or later?
        /// </summary>
        /// <returns></returns>
        private bool isWin7()
        {
            return System.Environment.OSVersion.Platform == PlatformID.Win32NT
             && !(System.Environment.OSVersion.Version.CompareTo(new Version(6, 1)) < 0);
        }


        /// <summary>
        /// This new implementation of libraries is based on a special list of special folders
        /// (user documents, videos, etc.). Each one acts as a single pseudo-library.
        /// </summary>
        /// <returns></returns>
        private List<Library> createPreWin7LibrariesImpl()
        {
            // the list of interesting special dirs to include in the home
            string[] specialFolders = {
                Environment.GetFolderPath(Environment.SpecialFolder.Personal), //user document folder
                Environment.GetFolderPath(Environment.SpecialFolder.MyVideos),
                Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                Environment.GetFolderPath(Environment.SpecialFolder.MyMusic)
             };

            List<Library> rlt = new List<Library>();
            foreach (string sfPath in specialFolders)
            {
                Library lib = new Library();
                lib.Path = sfPath;
                // The display name is the last path segment, for example "C:\Users\Name\Videos"
                // gives "Videos".
                lib.DisplayName = Path.GetFileNameWithoutExtension(lib.Path);
                lib.FolderPaths = new List<string>();
                lib.FolderPaths.Add(lib.Path);
                rlt.Add(lib);
            }

            // Sorted by display name, with a null name sorting as an empty string.
            rlt.Sort(new LibraryComparer());
            return rlt;
        }


        /// <summary>
        /// Main job of this class is job of examining the available libraries on the system
        /// </summary>
        /// <param name="librariesFolder"></param>
        /// <returns></returns>
        private List<Library> findWin7Libraries(IKnownFolder librariesFolder)
        {
            List<Library> rlt = new List<Library>();

            string winv69path = librariesFolder.Path;
            // Only .library-ms files directly in the libraries folder are inspected, not
            // subfolders.
            foreach (var path in Directory.GetFileSystemEntries(winv69path, "*.library-ms"))
            {
                Library lib = inspectLibrary(path);
                if (lib != null)
                {
                    rlt.Add(lib);
                }
            }

            return rlt;
        }


        /// <summary>
        /// creation: extract the display name of the library and the folder paths
        /// </summary>
        /// <param name="path"></param>
        private Library inspectLibrary(string path)
        {
            try
            {
                // The library is loaded by its file name without extension, and the second
                // argument opens it read-only.
                ShellLibrary curLibrary = ShellLibrary.Load(Path.GetFileNameWithoutExtension(path), true);

                Library rlt = new Library();
                rlt.DisplayName = curLibrary.GetDisplayName (DisplayNameType.Default);
                rlt.Path = path;

                rlt.FolderPaths = new List<string>();
                // Each folder the library includes becomes one entry in FolderPaths.
                foreach (ShellFileSystemFolder sf in curLibrary)
                {
                    rlt.FolderPaths.Add(sf.Path);
                }

                return rlt;
            }
            catch (Exception)
            {
                // A library that cannot be loaded is dropped from the result instead of failing
                // the whole discovery.
                return null;
            }
        }


        /// <summary>
        /// Search our cache of libraries to determine wether the given path (which should end with 
        /// '.library-ms') denotes a library.
        /// </summary>
        /// <param name="path">the '.library-ms' path of an element or the path of a folder</param>
        /// <returns></returns>
        public static bool IsLibrary(string path)
        {
            Library lib = GetLibrary(path);
            return lib != null;
        }


        /// <summary>
        /// Get the library denoted by the given '.library-ms' path.
        /// </summary>
        /// <param name="path">the library's path</param>
        /// <returns></returns>
        public static Library GetLibrary(string path)
        {
            if (LibraryDiscovery.Current != null)
            {
                foreach (var lib in LibraryDiscovery.Current.LibraryList)
                {
                    // Exact, case-sensitive string comparison, so paths differing only in case or
                    // a trailing separator do not match.
                    if (lib.Path.Equals(path))
                    {
                        return lib;
                    }
                }
            }

            return null;
        }


        /// <summary>
        /// Find the library that contains the given path.
        /// </summary>
        /// <param name="path">a path of a folder</param>
        /// <returns></returns>
        public static Library FindLibrary(string path)
        {
            if (LibraryDiscovery.Current != null)
            {
                foreach (var lib in LibraryDiscovery.Current.LibraryList)
                {
                    foreach (var curF in lib.FolderPaths)
                    {
                        // Matches only a folder that is itself a library location, not any path
                        // nested below one.
                        if (curF.Equals(path))
                        {
                            return lib;
                        }
                    }
                }
            }

            return null;
        }


    }


    class LibraryComparer : IComparer<Library>
    {
        public int Compare(Library a, Library b)
        {
            return (a.DisplayName ?? "").CompareTo(b.DisplayName ?? "");
        }
    }

}
