/*
 * Holds the explorer's persisted view settings in one static Instance and round-trips it as XML in
 * a file under the application data folder. Save copies state from a content view into Instance
 * and writes the whole object. Read first reloads the file, which replaces Instance, and then
 * applies the values to the view. The file-system and Storyblocks views keep separate style and
 * zoom fields in the same file. Any exception in these entry points deletes the settings file, so
 * the next load starts from defaults.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    [Serializable]
    public class ExplorerSettings
    {
        /// <summary>
        /// Saved grid columns in display order, each identified by its header Tag and stored with
        /// its width.
        /// </summary>
        public List<ColumnProps> ColumnPropsOrder { get; set; } = new List<ColumnProps>();

        [Serializable]
        public class ColumnProps
        {
            public string Name { get; set; }
            public double Width { get; set; }
        }

        public ExplorerUserControl.Windows.ListViewStyle CurrentListViewStyle { get; set; }  = ExplorerUserControl.Windows.ListViewStyle.Thumbnail;
        public string SortBy { get; set; } = "Title";
        public string SortDirection { get; set; } = "Ascending";
        public ExplorerUserControl.Windows.ListViewStyle StoryblocksListViewStyle { get; set; }  = ExplorerUserControl.Windows.ListViewStyle.Thumbnail;

        private const string SettingsFileName = "ExplorerSettings.settings";
        private static string _settingsPath;

        public string CurrentPath
        {
            get;
            set;
        }

        public int ThumbnailZoom
        {
            get;
            set;
        }

        public int StoryblocksThumbnailZoom
        {
            get;
            set;
        }

        /// <summary>
        /// Computed once and cached. It defaults to local application data and is replaced by the
        /// host's application data path when DomainManager supplies a Vegas object.
        /// </summary>
        public static string SettingsPath
        {
            get
            {
                if (string.IsNullOrEmpty(_settingsPath))
                {
                    _settingsPath = Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData);
                    Vegas vegas = DomainManager.VegasDomainManager?.GetVegas();
                    if (vegas != null)
                    {
                        _settingsPath = vegas.GetApplicationDataPath(System.Environment.SpecialFolder.LocalApplicationData);
                    }
                }
                return _settingsPath;
            }
        }

        /// <summary>
        /// LoadSettings replaces this object, so any reference taken before a Read goes stale.
        /// </summary>
        public static ExplorerSettings Instance { get; private set; } = new ExplorerSettings();

        /// <summary>
        /// Built once when the type initializes, so the settings path known at that moment is used
        /// for every later read, write and delete.
        /// </summary>
        private static string SettingsFilePath { get; set; } = Path.Combine(SettingsPath, SettingsFileName);

        /// <summary>
        /// Rebuilds ColumnPropsOrder from the grid's current column order; a header without a Tag
        /// is stored with a null name.
        /// </summary>
        private void SaveColumnState(FileSystemContentView fileSystemContent)
        {
            System.Windows.Controls.ListView lv = fileSystemContent.lvFiles;
            if (lv != null)
            {
                System.Windows.Controls.GridView gv = lv.View as System.Windows.Controls.GridView;
                if (gv != null)
                {
                    ColumnPropsOrder.Clear();
                    foreach (var item in gv.Columns)
                    {
                        System.Windows.Controls.GridViewColumnHeader header = item.Header as System.Windows.Controls.GridViewColumnHeader;
                        ColumnPropsOrder.Add(new ColumnProps() { Name = header?.Tag?.ToString(), Width = item.Width });
                    }
                }
            }
        }
        /// <summary>
        /// Creates the folder if needed, then overwrites the file with every public property of
        /// this instance.
        /// </summary>
        public void SaveSettings()
        {
            if (!Directory.Exists(SettingsPath))
            {
                Directory.CreateDirectory(SettingsPath);
            }
            
            XmlSerializer serializer = new XmlSerializer(typeof(ExplorerSettings));
            using (StreamWriter file = new System.IO.StreamWriter(SettingsFilePath))
            {
                serializer.Serialize(file, this);
            }
        }

        /// <summary>
        /// For each saved column in order, the live column with the same tag gets the saved width
        /// and is moved to the next position. Saved [Size, Title] over live [Title, Size] moves
        /// Size from 1 to 0, and Title then stays at 1. When no tag matches, innerIndex stays 0 and
        /// the column at index 0 is moved.
        /// </summary>
        public void LoadColumnState(FileSystemContentView fileSystemContent)
        {
            System.Windows.Controls.ListView lv = fileSystemContent.lvFiles;
            if (lv != null)
            {
                System.Windows.Controls.GridView gv = lv.View as System.Windows.Controls.GridView;
                if (gv != null)
                {
                    int itemIndex = 0;
                    foreach (var item in ColumnPropsOrder)
                    {
                        int innerIndex = 0;
                        for (int i = 0; i < gv.Columns.Count; i++)
                        {
                            System.Windows.Controls.GridViewColumnHeader header = gv.Columns[i].Header as System.Windows.Controls.GridViewColumnHeader;
                            if (header.Tag.ToString().Equals(item.Name))
                            {
                                gv.Columns[i].Width = item.Width;
                                innerIndex = i;
                                break;
                            }
                        }
                        gv.Columns.Move(innerIndex, itemIndex++);
                    }
                }
            }
        }

        private void DeleteSettings()
        {
            string filePath = SettingsFilePath;
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }

        /// <summary>
        /// Without a file, Instance keeps its current values; otherwise it is replaced by the
        /// deserialized object.
        /// </summary>
        private static void LoadSettings()
        {
            string settingsPath = SettingsFilePath;
            if (!File.Exists(settingsPath))
            {
                return;
            }
            XmlSerializer deserializer = new System.Xml.Serialization.XmlSerializer(typeof(ExplorerSettings));
            using (var file = new System.IO.StreamReader(settingsPath))
            {
                Instance = (ExplorerSettings)deserializer.Deserialize(file);
            }
        }

        public static void Save(FileSystemContentView fileSystemContent)
        {
            try
            {
                if (Instance == null)
                {
                    return;
                }

                Instance.CurrentListViewStyle = fileSystemContent.CurrentListViewStyle();
                Instance.ThumbnailZoom = fileSystemContent.ThumbnailZoom;
                ExplorerItem item = ExplorerUserControl.Windows.Navigation?.LocalNaviListView?.SelectedItem as ExplorerItem;
                if (item != null)
                {
                    // Updated only when the navigation pane has a selected item; otherwise the
                    // previously stored path is kept.
                    Instance.CurrentPath = string.Join("\\", ExplorerNavigation.GetPathParts(item));
                }
                Instance.SaveColumnState(fileSystemContent);
                Instance.SaveSettings();
            }
            catch (Exception e)
            {
                HandleCorruptConfig(e);
            }
        }

        public static void Read(FileSystemContentView fileSystemContent)
        {
            try
            {
                LoadSettings();
                if (Instance == null)
                {
                    return;
                }
                // Style and zoom are applied before the sort, and navigation to the stored path
                // starts last without being awaited.
                fileSystemContent.SwitchView(Instance.CurrentListViewStyle);
                fileSystemContent.ThumbnailZoom = Instance.ThumbnailZoom;
                fileSystemContent.SetDefaultSort();
                string path = Instance.CurrentPath;
                if (!String.IsNullOrEmpty(path))
                {
                    ExplorerUserControl.Windows.Navigation?.NavigateToAsync(path);
                    return;
                }
            }
            catch (Exception e)
            {
                HandleCorruptConfig(e);
            }
        }

        public static void Save(Storyblocks.ContentView contentView)
        {
            try
            {
                if (Instance == null)
                {
                    return;
                }

                Instance.StoryblocksListViewStyle = contentView.CurrentListViewStyle();
                Instance.StoryblocksThumbnailZoom = contentView.ThumbnailZoom;
                // Writes the whole instance, so the file-system view fields are saved too.
                Instance.SaveSettings();
            }
            catch (Exception e)
            {
                HandleCorruptConfig(e);
            }
        }

        public static void Read(Storyblocks.ContentView contentView)
        {
            try
            {
                LoadSettings();
                if (Instance == null)
                {
                    return;
                }
                contentView.SwitchView(Instance.StoryblocksListViewStyle);
                contentView.ThumbnailZoom = Instance.StoryblocksThumbnailZoom;
            }
            catch (Exception e)
            {
                HandleCorruptConfig(e);
            }
        }
        /// <summary>
        /// Removes the file but leaves Instance in memory, so a later Save writes the same values
        /// back.
        /// </summary>
        public static void Reset()
        {
            try
            {
                Instance?.DeleteSettings();
            }
            catch (Exception e)
            {
                HandleCorruptConfig(e);
            }
        }

        /// <summary>
        /// Deletes the settings file so the same file is not loaded again. A failure while deleting
        /// is swallowed, and e itself is not used.
        /// </summary>
        private static void HandleCorruptConfig(Exception e)
        {
            try
            {
                Instance?.DeleteSettings();
            }
            catch
            {
                //we ignore another exception while resetting    
            }
        }
    }
}
