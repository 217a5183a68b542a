/*
 * Applied effect whose preset is set by name and is write-only.
 */
namespace CalsaVel.Vegas.PluginManager.Wrapper
{
    public interface IEffect
    {
        string Preset { set; }
        bool ApplyBeforePanCrop { get; set; }
    }
}
