/*
 * Adapts a host plug-in node to IPluginNode and reads every property live from the wrapped node.
 * Children and presets are wrapped lazily through Select, so each enumeration creates new wrapper
 * objects.
 */
using CalsaVel.Vegas.PluginManager.Localization;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalsaVel.Vegas.PluginManager.Wrapper
{
    internal class PluginNode : IPluginNode
    {
        internal PlugInNode _pluginNode;

        public PluginNode(PlugInNode pluginNode)
        {
            _pluginNode = pluginNode;
        }

        public string ID { get => _pluginNode.UniqueID; }

        public string Name { get => _pluginNode.Name; }

        public string Group
        {
            get
            {
                try
                {
                    // Only OFX nodes report their own group. Any other node, or any exception
                    // while the group is read, falls back to PluginType.Uncategorized, so callers
                    // always get a value.
                    if (_pluginNode.IsOFX)
                    {
                        return _pluginNode.Group;
                    }
                    else
                    {
                        return PluginType.Uncategorized;
                    }
                }
                catch (Exception)
                {
                    return PluginType.Uncategorized;
                }
            }
        }

        public bool IsVideo { get => _pluginNode.IsVideo; }

        public bool IsAudio { get => _pluginNode.IsAudio; }

        public bool IsContainer { get => _pluginNode.IsContainer; }

        public bool IsDisabled { get => _pluginNode.IsDisabled; }

        /// <summary>
        /// The host node is itself enumerable and yields its child nodes.
        /// </summary>
        public IEnumerable<IPluginNode> ChildPluginNodes { get => _pluginNode.Select(pluginNode => new PluginNode(pluginNode)); }

        public IEnumerable<IEffectPreset> Presets { get => _pluginNode.Presets.Select(effectPreset => new EffectPreset(effectPreset)); }
    }
}
