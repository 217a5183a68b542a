/*
 * Adapts a host effect preset to IEffectPreset, exposing its index and name read-only, straight
 * from the wrapped object.
 */
namespace CalsaVel.Vegas.PluginManager.Wrapper
{
    internal class EffectPreset : IEffectPreset
    {
        internal CalsaVel.Vegas.EffectPreset _effectPreset;

        public EffectPreset(CalsaVel.Vegas.EffectPreset effectPreset)
        {
            _effectPreset = effectPreset;
        }

        public int Index { get => _effectPreset.Index; }

        public string Name { get => _effectPreset.Name; }
    }
}
