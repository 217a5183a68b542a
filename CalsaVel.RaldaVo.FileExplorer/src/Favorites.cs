/*
 * Keeps an in-memory list of named favorite paths and saves it as a tab-separated text file under
 * the user's application data folder. Instance creates one shared object on first use and loads
 * the file right away. Each change to the list sets a dirty flag, and Save checks that flag before
 * it rewrites the file. Names and paths are each kept unique with case-sensitive comparisons.
 * Loading goes through AddUnique, so a path repeated in the file is dropped and a repeated name
 * gets a counter suffix.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.IO;

using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.FileExplorer
{
    public class Favorites
    {
        /// <summary>
        /// Stores the data about each favorite item
        /// </summary>
        public ICollection<FavoriteItem> Items { get { return m_Items; } }
        private List<FavoriteItem> m_Items = new List<FavoriteItem>();
        /// <summary>
        /// Set by each change to the list, including entries added while loading, so the next Save
        /// after a load rewrites the file. Save clears it even when the write fails.
        /// </summary>
        private bool bDirty = false;

        private string m_AppDataSubDir = "VEGAS\\Explorer\\";

        private const string m_favoritesFileName = "Favorites.txt"; // file to save favorite bookmarks

        /// <summary>
        /// Null until Initialize computes it, and clearing it is what lets Initialize run again.
        /// </summary>
        private string m_favoritesFullFilePath = null;

        public Favorites()
        {
            Initialize();
        }

        /// <summary>
        /// Uses ordinal, case-sensitive string equality and returns the first match, or null when
        /// no item has that name.
        /// </summary>
        private FavoriteItem FindByName(string name)
        {
            foreach (FavoriteItem item in Items)
            {
                if (name == item.Name) return item;
            }
            return null;
        }

        private FavoriteItem FindByPath(string path)
        {
            foreach (FavoriteItem item in Items)
            {
                if (path == item.Path) return item;
            }
            return null;
        }

        public bool IsFavorite(string path)
        {
            return (FindByPath(path) != null);
        }

        public bool FavoriteExists(string name)
        {
            return (FindByName(name) != null);
        }

        /// <summary>
        /// A path that is already a favorite is ignored. A clashing name gets a counter suffix:
        /// with "Docs" and "Docs (1)" taken, adding "Docs" stores "Docs (2)".
        /// </summary>
        public void AddUnique(string name, string path)
        {
            if (IsFavorite(path)) return;
            string newname = name;
            int i = 1;
            while (FavoriteExists(newname))
            {
                newname = string.Format("{0} ({1})", name, i);
                i++;
            }
            Items.Add(new FavoriteItem(newname, path));
            bDirty = true;
        }

        public void Delete(string name)
        {
            FavoriteItem fi = FindByName(name);
            if (fi != null)
            {
                Items.Remove(fi);
                bDirty = true;
            }
        }

        public void DeleteByPath(string path)
        {
            FavoriteItem fi = FindByPath(path);
            if (fi != null)
            {
                Items.Remove(fi);
                bDirty = true;
            }
        }

        /// <summary>
        /// Tab and line breaks separate fields and records in the saved file, so a name containing
        /// them could not be read back as one entry.
        /// </summary>
        private static bool IsStorableName(string name)
        {
            return !string.IsNullOrWhiteSpace(name)
                   && name.IndexOfAny(new[] { '\t', '\r', '\n' }) < 0;
        }

        /// <summary>
        /// Returns false and leaves the list unchanged when the new name is blank, unstorable or
        /// already used, or when no item has the old name.
        /// </summary>
        public bool Rename(string oldname, string newname)
        {
            if (!IsStorableName(newname) || FavoriteExists(newname)) return false;
            FavoriteItem fi = FindByName(oldname);
            if (fi == null) return false;
            fi.Name = newname;
            bDirty = true;
            return true;
        }

        /// <summary>
        /// Creates the folder if needed, then writes one line per item as name, tab, path and
        /// newline, encoded as UTF-16. Any exception is swallowed, so Save gets no sign that the
        /// write did not happen.
        /// </summary>
        private void SaveToTextFile(string filename)
        {
            try
            {
                string dir = Path.GetDirectoryName(filename);
                if (!Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }
                StringBuilder sb = new StringBuilder();
                foreach (FavoriteItem fi in Items)
                {
                    sb.AppendFormat("{0}\t{1}\n", fi.Name, fi.Path);
                }
                File.WriteAllText(filename, sb.ToString(), System.Text.Encoding.Unicode);
            }
            catch (Exception)
            {
                // do nothing
            }
        }

        /// <summary>
        /// Adds entries through the shared instance, which Instance assigns before it calls Load.
        /// Lines without a non-empty name and path are skipped, fields after the second are
        /// ignored, and a read error keeps whatever was added before it.
        /// </summary>
        private void LoadFromTextFile(string filename)
        {
            try
            {
                if (File.Exists(filename))
                {
                    string text = File.ReadAllText(filename);
                    var lines = text.Split('\n');
                    foreach (var line in lines)
                    {
                        if (!string.IsNullOrEmpty(line))
                        {
                            var tuple = line.Split('\t');
                            if (tuple.Length >= 2 && !string.IsNullOrEmpty(tuple[0]) && !string.IsNullOrEmpty(tuple[1]))
                            {
                                m_FavoritesInstance?.AddUnique(tuple[0], tuple[1]);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //do nothing
            }
        }

        /// <summary>
        ///  Must replace m_AppDataSubDir before(!!) the first ever invocation of Instance, otherwise it will be loaded from previous location
        /// </summary>
        public string AppDataSubDir
        {
            get { return m_AppDataSubDir; }

            set
            {
                if (value != m_AppDataSubDir)
                {
                    // The file path is recomputed for the new folder; items already loaded stay
                    // as they are.
                    if (m_FavoritesInstance?.m_Items.Count == 0) // logging wrong initialization order
                         Logger.Log(value, "Favorites were loaded before appdata folder was set: %s vs. %s", m_AppDataSubDir, value);
                    // Clearing the cached path makes Initialize rebuild it for the new folder, but
                    // the file is not read again.
                    m_AppDataSubDir = value;
                    m_favoritesFullFilePath = null;
                    Initialize();
                }
            }
        }

        private string FavoritesFullFilePath => m_favoritesFullFilePath;
        
        private void Initialize()
        {
            if (string.IsNullOrEmpty(m_favoritesFullFilePath))
            {
                // The default is the roaming application data folder joined with the subfolder and
                // file name, giving VEGAS\Explorer\Favorites.txt below that folder when the
                // subfolder is unchanged.
                m_favoritesFullFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppDataSubDir + m_favoritesFileName);
                // When a host application object is available, the path becomes its local
                // application data path plus the file name, and the subfolder is not used.
                Action useHostPath = () =>
                {
                    var vegas = DomainManager.VegasDomainManager?.GetVegas();

                    if (vegas != null)
                    {
                        m_favoritesFullFilePath = Path.Combine(vegas.GetApplicationDataPath(Environment.SpecialFolder.LocalApplicationData), m_favoritesFileName);
                    }
                };
                // Off Windows there is no WPF application: the lookup runs here.
                if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                    useHostPath();
                else
                    InvokeOnApplicationThread(useHostPath);
            }
        }

        /// <summary>
        /// Runs the action synchronously on the WPF dispatcher thread. With no current application
        /// or dispatcher, the action is skipped and the default path stays in effect.
        /// </summary>
        private static void InvokeOnApplicationThread(Action action)
        {
            Application.Current?.Dispatcher?.Invoke(action);
        }

        public void Save()
        {
            if (bDirty)
            {
                SaveToTextFile(FavoritesFullFilePath);
                bDirty = false;
            }
        }

        public void Load()
        {
            LoadFromTextFile(FavoritesFullFilePath);
        }

        private static Favorites m_FavoritesInstance = null;

        /// <summary>
        /// Built lazily and loaded at once, so AppDataSubDir has to be set before the first access
        /// for the file to be read from the intended folder.
        /// </summary>
        public static Favorites Instance {
            get
            {
                if (m_FavoritesInstance == null)
                {
                    m_FavoritesInstance = new Favorites();
                    m_FavoritesInstance.Load();
                }
                return m_FavoritesInstance;
            }
        }

    }

    /// <summary>
    /// A mutable name and path pair. Rename changes Name on the same object that the list holds.
    /// </summary>
    public class FavoriteItem
    {
        public string Name { get; set; }

        public string Path { get; set; }

        public FavoriteItem() { }

        public FavoriteItem(string name, string path)
        {
            this.Name = name;
            this.Path = path;
        }
    }
}
