/*
 * Contract for a source of plugin entries, with a command and an event for adding one.
 */
using System;
using System.Collections.Generic;

using CalsaVel.Vegas.VegasControls;

namespace CalsaVel.Vegas.PluginManager.Model
{
    interface IPlugins
    {
        IEnumerable<PluginInfo> PluginInfos { get; }

        GenericCommand AddPluginCommand { get; }

        event Action<PluginInfo> AddPluginTriggered;
    }
}
