/*
 * Host plugin entry that may be a container. ChildPluginNodes form a tree, and each node reports
 * its ID, media kind, disabled state and presets.
 */
using System.Collections.Generic;

namespace CalsaVel.Vegas.PluginManager.Wrapper
{
    public interface IPluginNode
    {
        string ID { get; }
        string Name { get; }
        string Group { get; }
        bool IsVideo { get; }
        bool IsAudio { get; }
        bool IsContainer { get; }
        bool IsDisabled { get; }
        IEnumerable<IPluginNode> ChildPluginNodes { get; }
        IEnumerable<IEffectPreset> Presets { get; }
    }
}
