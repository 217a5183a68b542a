/*
 * Top-level view model of the plugin manager dialog. The constructor builds a timeline handler
 * from the config, a plugin handler on top of it, and the category tree. It then routes the tree's
 * selection into SelectedPlugin and its add requests into the plugin handler, as the preset
 * command also does. FirstSelectedEvent is computed on every read, and Vegas track event
 * notifications raise PropertyChanged for it so that bindings read it again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using CalsaVel.Vegas.PluginManager.Details;
using CalsaVel.Vegas.PluginManager.Wrapper;
using CalsaVel.Vegas.VegasControls;

namespace CalsaVel.Vegas.PluginManager.Model
{
    public class PluginManagerModel : INotifyPropertyChanged
    {
        internal PluginManagerConfig _config;
        private TimelineHandler _projectHandler;
        private PluginHandler _pluginHandler;

        private PluginInfo _selectedPlugin;
        
        public PluginManagerModel(PluginManagerConfig config)
        {
            _config = config;

            _projectHandler = new TimelineHandler(_config);
            // The plugin handler works through this timeline handler, so the timeline handler is
            // created first.
            _pluginHandler = new PluginHandler(_projectHandler);
            
            PluginCategoriesTree = new PluginCategoriesTree(_config);
            PluginCategoriesTree.SelectedPluginChanged += plugin => SelectedPlugin = plugin;
            PluginCategoriesTree.AddPluginTriggered += AddPlugin;
            
            // The parameter is cast with as, so any parameter that is not an EffectPresetInfo
            // reaches AddPreset as null.
            AddPresetCommand = new GenericCommand(preset => AddPreset(preset as EffectPresetInfo));
            
            SetupEvents();
        }

        private void SetupEvents()
        {
            // State, data and count changes can each alter which event is first selected, so each
            // one re-notifies.
            _config.Vegas.TrackEventStateChanged += (s, e) => NotifyPropertyChanged(nameof(FirstSelectedEvent));
            _config.Vegas.TrackEventDataChanged += (s, e) => NotifyPropertyChanged(nameof(FirstSelectedEvent));
            _config.Vegas.TrackEventCountChanged += (s, e) => NotifyPropertyChanged(nameof(FirstSelectedEvent));
        }

        public DialogSettings DialogSettings => _config.DialogSettings;

        public PluginCategoriesTree PluginCategoriesTree { get; }

        /// <summary>
        /// The first selected event across all tracks, or null when nothing is selected.
        /// </summary>
        public ITrackEvent FirstSelectedEvent => _projectHandler.Tracks.Events().Selected().FirstOrDefault();

        public PluginInfo SelectedPlugin
        {
            get => _selectedPlugin;
            set => SetAndNotifyProperty(ref _selectedPlugin, value);
        }
        
        public GenericCommand AddPresetCommand { get; }


        public void AddPreset(EffectPresetInfo preset)
        {
            _pluginHandler.AddPlugin(preset);
        }

        public void AddPlugin(PluginInfo pluginInfo)
        {
            _pluginHandler.AddPlugin(pluginInfo);
        }
        
        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null) => 
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        private void SetAndNotifyProperty<T>(ref T prop, T value, [CallerMemberName] string propertyName = "")
        {
            if (!EqualityComparer<T>.Default.Equals(prop, value))
            {
                prop = value;
                NotifyPropertyChanged(propertyName);
            }
        }
    }
}
