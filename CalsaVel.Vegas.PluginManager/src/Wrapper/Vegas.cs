/*
 * Adapts the host application object to IVegas. Plugin lists are exposed as lazily wrapped
 * sequences, the current project is wrapped on each read, and the transport cursor is passed
 * straight through. The constructor subscribes to three host track event notifications and
 * re-raises each one with this wrapper as the sender. Dispose unsubscribes them and drops the host
 * reference, so the wrapper must not be used afterwards.
 */
using CalsaVel.Vegas;
using System;
using System.Collections.Generic;
using System.Linq;

namespace CalsaVel.Vegas.PluginManager.Wrapper
{
    internal class Vegas : IVegas, IDisposable
    {
        internal CalsaVel.Vegas.Vegas _vegas;
        private bool disposedValue;

        public Vegas(CalsaVel.Vegas.Vegas vegas)
        {
            _vegas = vegas;
            RegisterEvents();
        }

        /// <summary>
        /// Returns null when no project is open; otherwise it returns a new Project wrapper, so
        /// each read yields a distinct instance.
        /// </summary>
        public IProject Project { get => _vegas.Project == null ? null : new Project(_vegas.Project); }

        public IEnumerable<IPluginNode> VideoFXPlugins { get => _vegas.VideoFX.Select(pluginNode => new PluginNode(pluginNode)); }

        /// <summary>
        /// Audio plugins come from the children of entry 0 of PlugIns rather than from a dedicated
        /// collection.
        /// </summary>
        public IEnumerable<IPluginNode> AudioFXPlugins { get => _vegas.PlugIns[0].Select(pluginNode => new PluginNode(pluginNode)); }

        public IEnumerable<IPluginNode> TransitionPlugins { get => _vegas.Transitions.Select(pluginNode => new PluginNode(pluginNode)); }

        public IEnumerable<IPluginNode> GeneratorPlugins { get => _vegas.Generators.Select(pluginNode => new PluginNode(pluginNode)); }

        public IEnumerable<IPluginNode> CompositorPlugins { get => _vegas.VideoCompositeFX.Select(pluginNode => new PluginNode(pluginNode)); }

        public Timecode CursorPosition { get => _vegas.Transport.CursorPosition; set => _vegas.Transport.CursorPosition = value; }

        public event EventHandler TrackEventStateChanged;

        public event EventHandler TrackEventDataChanged;

        public event EventHandler TrackEventCountChanged;

        /// <summary>
        /// The original sender is replaced by this wrapper, while the event args pass through
        /// unchanged.
        /// </summary>
        private void NotifyTrackEventStateChanged(object originalSender, EventArgs e)
        {
            TrackEventStateChanged?.Invoke(this, e);
        }

        private void NotifyTrackEventDataChanged(object originalSender, EventArgs e)
        {
            TrackEventDataChanged?.Invoke(this, e);
        }

        private void NotifyTrackEventCountChanged(object originalSender, EventArgs e)
        {
            TrackEventCountChanged?.Invoke(this, e);
        }

        public void RegisterEvents()
        {
            _vegas.TrackEventStateChanged += NotifyTrackEventStateChanged;
            _vegas.TrackEventDataChanged += NotifyTrackEventDataChanged;
            _vegas.TrackEventCountChanged += NotifyTrackEventCountChanged;
        }

        public void UnregisterEvents()
        {
            _vegas.TrackEventStateChanged -= NotifyTrackEventStateChanged;
            _vegas.TrackEventDataChanged -= NotifyTrackEventDataChanged;
            _vegas.TrackEventCountChanged -= NotifyTrackEventCountChanged;
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Unregistering must happen before the host reference is cleared, because the
                // unsubscribe goes through _vegas.
                if (disposing)
                {
                    UnregisterEvents();
                    _vegas = null;
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }
    }
}
