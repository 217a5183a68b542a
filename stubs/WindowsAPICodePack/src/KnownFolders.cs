// Stands in for the Windows API Code Pack's known folders and shell libraries (not served by NuGet): the members the
// file explorer (033) calls. Libraries are read from the '.library-ms' XML files of the user's Libraries folder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public enum DisplayNameType { Default }

    public interface IKnownFolder
    {
        string Path { get; }
        string LocalizedName { get; }
        string CanonicalName { get; }
    }

    public class ShellObject
    {
        public string Name { get; protected set; }
    }

    public class FileSystemKnownFolder : ShellObject, IKnownFolder
    {
        internal FileSystemKnownFolder(string canonicalName, string path)
        {
            CanonicalName = canonicalName;
            Name = canonicalName;
            Path = path;
        }

        public string Path { get; private set; }
        /// <summary>
        /// Always null in this stub, whereas the Code Pack returns the known folder's localized
        /// display name.
        /// </summary>
        public string LocalizedName { get { return null; } }
        public string CanonicalName { get; private set; }
    }

    public static class KnownFolders
    {
        public static IKnownFolder Libraries
        {
            get
            {
                string appData = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                return new FileSystemKnownFolder("Libraries", System.IO.Path.Combine(appData, "Microsoft", "Windows", "Libraries"));
            }
        }

        public static IKnownFolder Documents
        {
            get { return new FileSystemKnownFolder("Personal", Environment.GetFolderPath(Environment.SpecialFolder.Personal)); }
        }
    }

    public class ShellFileSystemFolder : ShellObject
    {
        internal ShellFileSystemFolder(string path)
        {
            Path = path;
            Name = System.IO.Path.GetFileName(path);
        }

        public string Path { get; private set; }
    }

    public class ShellLibrary : ShellObject, IEnumerable<ShellFileSystemFolder>
    {
        private readonly List<ShellFileSystemFolder> folders = new List<ShellFileSystemFolder>();

        /// <summary>Reads '&lt;name&gt;.library-ms' of the Libraries folder: its folders are the simpleLocation urls.</summary>
        public static ShellLibrary Load(string libraryName, bool isReadOnly)
        {
            // The isReadOnly argument is ignored here, while the Code Pack opens the library
            // read-only only when it is true.
            string file = System.IO.Path.Combine(KnownFolders.Libraries.Path, libraryName + ".library-ms");
            XmlDocument doc = new XmlDocument();
            doc.Load(file);
            ShellLibrary library = new ShellLibrary { Name = libraryName };
            foreach (XmlNode url in doc.GetElementsByTagName("url"))
                library.folders.Add(new ShellFileSystemFolder(url.InnerText.Trim()));
            return library;
        }

        public string GetDisplayName(DisplayNameType type)
        {
            return Name;
        }

        public IEnumerator<ShellFileSystemFolder> GetEnumerator() { return folders.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
