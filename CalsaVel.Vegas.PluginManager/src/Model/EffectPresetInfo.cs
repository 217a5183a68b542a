/*
 * Pairs one effect preset with the plugin it belongs to. Index and Name are read from the preset
 * on every access, and a preset image is fetched once at construction.
 */
using System;
using CalsaVel.Vegas.PluginManager.Details;
using CalsaVel.Vegas.PluginManager.Wrapper;

namespace CalsaVel.Vegas.PluginManager.Model
{
    public class EffectPresetInfo
    {
        public EffectPresetInfo(PluginInfo pluginInfo, IEffectPreset effectPreset)
        {
            PluginInfo = pluginInfo;
            EffectPreset = effectPreset;
            ImagePath = Resources.GetImageForEffectPreset();
        }
        
        public IEffectPreset EffectPreset { get; }
        
        public PluginInfo PluginInfo { get; }

        public int Index => EffectPreset.Index;

        public string Name => EffectPreset.Name;

        public Uri ImagePath { get; }
    }
}
