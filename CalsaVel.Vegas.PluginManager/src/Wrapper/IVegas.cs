/*
 * Host object exposing the current project, the available plugins per category, the cursor
 * position and three change events about track events. It is IDisposable.
 */
using System;
using System.Collections.Generic;

namespace CalsaVel.Vegas.PluginManager.Wrapper
{
    public interface IVegas : IDisposable
    {
        IProject Project { get; }
        
        IEnumerable<IPluginNode> VideoFXPlugins { get; }
        IEnumerable<IPluginNode> AudioFXPlugins { get; }
        IEnumerable<IPluginNode> TransitionPlugins { get; }
        IEnumerable<IPluginNode> GeneratorPlugins { get; }
        IEnumerable<IPluginNode> CompositorPlugins { get; }
        
        Timecode CursorPosition { get; set; }

        event EventHandler TrackEventStateChanged;
        event EventHandler TrackEventDataChanged;
        event EventHandler TrackEventCountChanged;
    }
}
