/*
 * Plugin preset exposing a name and an integer index.
 */
namespace CalsaVel.Vegas.PluginManager.Wrapper
{
    public interface IEffectPreset
    {
        int Index { get; }
        string Name { get; }
    }
}
