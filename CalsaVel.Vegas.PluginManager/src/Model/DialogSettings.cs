/*
 * Holds the dialog's saved layout and state: the tree and plugin pane widths, the selected path,
 * the view style, whether the presets pane shows, and the search text. Values move to and from
 * disk through the Details XmlSerializer helper. The two GridLength widths are marked XmlIgnore
 * and are saved as strings through the matching ...Data properties instead. The bindable
 * properties raise PropertyChanged only when their value really changes. Load records the file
 * path so that the parameterless Save can later write back to the same file.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Xml.Serialization;
using CalsaVel.Vegas.PluginManager.Details;

namespace CalsaVel.Vegas.PluginManager.Model
{
    public class DialogSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// This is not serialized. It is set by the path constructor or by Load, and Save() does
        /// nothing while it is null or empty.
        /// </summary>
        private string _settingsPath;
        private string _selectedPath;
        private ViewStyle _pluginsViewStyle;

        [XmlIgnore]
        public GridLength TreeViewWidth { get; set; } = new GridLength(256);
        [XmlIgnore]
        public GridLength PluginsViewWidth { get; set; } = new GridLength(0.5, GridUnitType.Star);
        /// <summary>
        /// Defaults to true so the presets pane is shown when no saved settings exist.
        /// </summary>
        private bool _isPresetsViewVisible = true;
        private string _searchText = string.Empty;
        
        public DialogSettings()
        {
            // Parameterless constructor for XML serialization.
        }

        public DialogSettings(string settingsPath)
        {
            _settingsPath = settingsPath;
        }
        
        /// <summary>
        /// String form of TreeViewWidth for serialization, converted both ways with WPF's
        /// GridLengthConverter. For example, the default of 256 pixels is saved as "256".
        /// </summary>
        public string TreeViewWidthData
        {
            get => new GridLengthConverter().ConvertToString(TreeViewWidth);
            set => TreeViewWidth = (GridLength)new GridLengthConverter().ConvertFromString(value);
        }
        
        public string PluginsViewWidthData
        {
            get => new GridLengthConverter().ConvertToString(PluginsViewWidth);
            set => PluginsViewWidth = (GridLength)new GridLengthConverter().ConvertFromString(value);
        }

        public string SelectedPath
        {
            get => _selectedPath; 
            set => SetAndNotifyProperty(ref _selectedPath, value); 
        }

        public ViewStyle PluginsViewStyle 
        { 
            get => _pluginsViewStyle; 
            set => SetAndNotifyProperty(ref _pluginsViewStyle, value); 
        }

        public bool IsPresetsViewVisible
        {
            get => _isPresetsViewVisible;
            set => SetAndNotifyProperty(ref _isPresetsViewVisible, value);
        }

        public string SearchText
        {
            get => _searchText;
            set => SetAndNotifyProperty(ref _searchText, value);
        }


        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null) => 
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        /// <summary>
        /// Stores the value and raises PropertyChanged with the calling property's name only when
        /// the value differs under the default equality comparer, so setting the same value twice
        /// notifies once.
        /// </summary>
        private void SetAndNotifyProperty<T>(ref T prop, T value, [CallerMemberName] string propertyName = "")
        {
            if (!EqualityComparer<T>.Default.Equals(prop, value))
            {
                prop = value;
                NotifyPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Starts from a default instance and replaces it only if the helper invokes the callback
        /// with deserialized data, so the result is never null. The path is then stored so that
        /// Save() targets the same file.
        /// </summary>
        public static DialogSettings Load(string settingsFilePath)
        {
            DialogSettings dialogSettings = new DialogSettings();
            XmlSerializer<DialogSettings>.Load(settingsFilePath, data => dialogSettings = data);
            dialogSettings._settingsPath = settingsFilePath;
            return dialogSettings;
        }

        public void Save(string settingsFilePath) => XmlSerializer<DialogSettings>.Save(settingsFilePath, this);

        /// <summary>
        /// Writes to the remembered path, or silently skips when the instance was built without
        /// one.
        /// </summary>
        public void Save()
        {
            if (!string.IsNullOrEmpty(_settingsPath))
            {
                Save(_settingsPath);
            }
        }
    }
}
