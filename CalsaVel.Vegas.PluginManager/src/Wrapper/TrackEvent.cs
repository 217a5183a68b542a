/*
 * Adapts a host track event to ITrackEvent, so callers can add effects, attach a media generator,
 * set fade transitions and open the host's editing dialogs. Plugin arguments are unwrapped to
 * their host nodes through the PluginNode wrapper. The methods that create effects return a
 * wrapped Effect, or null when the event and the plugin do not match.
 */
using System.Linq;

namespace CalsaVel.Vegas.PluginManager.Wrapper
{
    internal class TrackEvent : ITrackEvent
    {
        internal CalsaVel.Vegas.TrackEvent _trackEvent;

        public TrackEvent(CalsaVel.Vegas.TrackEvent trackEvent)
        {
            _trackEvent = trackEvent;
        }

        /// <summary>
        /// Uses the active take's name and falls back to the event's own name when there is no
        /// active take.
        /// </summary>
        public string Name { get => _trackEvent.ActiveTake?.Name ?? _trackEvent.Name; }

        public bool IsSelected { get => _trackEvent.Selected; }

        public bool IsVideo { get => _trackEvent.IsVideo(); }

        public bool IsAudio { get => _trackEvent.IsAudio(); }

        public Timecode Start { get => _trackEvent.Start; }

        public Timecode End { get => _trackEvent.End; }

        public IEffect AddEffect(IPluginNode pluginNode)
        {
            var plugIn = (pluginNode as PluginNode)._pluginNode;

            // A video event takes only video plugins and an audio event only audio plugins. Any
            // other pairing adds nothing and returns null.
            if (_trackEvent.IsVideo() && pluginNode.IsVideo)
            {
                return new Effect((_trackEvent as VideoEvent).Effects.AddEffect(plugIn));
            }

            if (_trackEvent.IsAudio() && pluginNode.IsAudio)
            {
                return new Effect((_trackEvent as AudioEvent).Effects.AddEffect(plugIn));
            }

            return null;
        }

        public void SetMediaGenerator(IPluginNode generator, IEffectPreset preset)
        {
            // The generator is instantiated as new media using the preset's name. Only its first
            // stream becomes a take, and if the media has no streams the event is left unchanged.
            var media = new Media(_trackEvent.Project, (generator as PluginNode)._pluginNode, preset.Name);
            var mediaStream = media.Streams.FirstOrDefault();

            if (mediaStream != null)
            {
                var take = new Take(mediaStream);
                _trackEvent.Takes.Add(take);
            }
        }

        public IEffect SetFadeInEffect(IPluginNode plugin)
        {
            if (IsVideo)
            {
                var effect = new CalsaVel.Vegas.Effect((plugin as PluginNode)._pluginNode);
                _trackEvent.FadeIn.Transition = effect;
                return new Effect(effect);
            }
            return null;
        }

        public IEffect SetFadeOutEffect(IPluginNode plugin)
        {
            if (IsVideo)
            {
                var effect = new CalsaVel.Vegas.Effect((plugin as PluginNode)._pluginNode);
                _trackEvent.FadeOut.Transition = effect;
                return new Effect(effect);
            }
            return null;
        }

        public void OpenVideoEffectUI()
        {
            _trackEvent.OpenVideoEffectUI();
        }

        public void OpenAudioEffectUI()
        {
            _trackEvent.OpenAudioEffectUI();
        }

        public void OpenMediaGeneratorUI()
        {
            _trackEvent.OpenMediaGeneratorUI();
        }
    }
}
