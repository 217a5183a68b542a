/*
 * Defines the list model contract that plugin views bind to, plus the plain Plugins
 * implementation. Its add command forwards the command parameter as a PluginInfo through
 * AddPluginTriggered.
 */
using System;
using System.Collections.Generic;
using CalsaVel.Vegas.VegasControls;

namespace CalsaVel.Vegas.PluginManager.Model
{
    public interface IPlugins
    {
        IEnumerable<PluginInfo> PluginInfos { get; }
        GenericCommand AddPluginCommand { get; }
        event Action<PluginInfo> AddPluginTriggered;
    }
    
    public class Plugins : IPlugins
    {
        public Plugins(IEnumerable<PluginInfo> pluginInfos)
        {
            // Stored as given; the tree passes lists built with ToList.
            PluginInfos = pluginInfos;
            AddPluginCommand = new GenericCommand(OnAddPlugin);
        }

        public IEnumerable<PluginInfo> PluginInfos { get; }

        public GenericCommand AddPluginCommand { get; }

        public event Action<PluginInfo> AddPluginTriggered;

        private void OnAddPlugin(object parameter)
        {
            // A parameter that is not a PluginInfo is forwarded as null.
            PluginInfo pluginInfo = parameter as PluginInfo;
            AddPluginTriggered?.Invoke(pluginInfo);
        }
        
    }


 
}
