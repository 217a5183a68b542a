/*
 * Event on a track, spanning Start to End, that can take added effects, fade-in and fade-out
 * transitions or a media generator, and can open the matching UI. The effect methods return an
 * IEffect for setting the preset.
 */
namespace CalsaVel.Vegas.PluginManager.Wrapper
{
    public interface ITrackEvent
    {
        string Name { get; }
        bool IsSelected { get; }
        bool IsVideo { get; }
        bool IsAudio { get; }
        Timecode Start { get; }
        Timecode End { get; }
        IEffect AddEffect(IPluginNode pluginNode);
        void SetMediaGenerator(IPluginNode generator, IEffectPreset preset);
        IEffect SetFadeInEffect(IPluginNode plugin);
        IEffect SetFadeOutEffect(IPluginNode plugin);
        void OpenVideoEffectUI();
        void OpenAudioEffectUI();
        void OpenMediaGeneratorUI();
    }
}
