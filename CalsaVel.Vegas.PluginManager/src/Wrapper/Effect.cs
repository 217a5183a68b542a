/*
 * Adapts a host effect to IEffect and passes the preset and the pan/crop ordering straight through
 * to it; the preset can only be written here.
 */
namespace CalsaVel.Vegas.PluginManager.Wrapper
{
    internal class Effect : IEffect
    {
        internal CalsaVel.Vegas.Effect _effect;

        public Effect(CalsaVel.Vegas.Effect effect)
        {
            _effect = effect;
        }

        public string Preset { set => _effect.Preset = value; }
        public bool ApplyBeforePanCrop { get => _effect.ApplyBeforePanCrop; set => _effect.ApplyBeforePanCrop = value; }
    }
}
