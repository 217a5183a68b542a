/*
 * Wraps one plugin node together with its type and vendor descriptors. ID, Name and Group are read
 * from the node, and the bindable IsFavorite flag raises PropertyChanged only when it actually
 * changes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using CalsaVel.Vegas.PluginManager.Details;
using CalsaVel.Vegas.PluginManager.Wrapper;

namespace CalsaVel.Vegas.PluginManager.Model
{
    public class PluginInfo : INotifyPropertyChanged
    {
        private bool _isFavorite;
        
        public PluginInfo(IPluginNode pluginNode, PluginTypeInfo type, VendorInfo vendor)
        {
            PluginNode = pluginNode;
            Type = type;
            Vendor = vendor;
            // Called last so PluginNode, Type and Vendor are already assigned when the image
            // lookup receives this instance.
            ImagePath = Resources.GetImageForPlugin(this);
        }
        public IPluginNode PluginNode { get; }

        public string ID => PluginNode.ID;

        public string Name => PluginNode.Name;

        public string Group => PluginNode.Group;

        /// <summary>
        /// Lazy projection: each enumeration creates new EffectPresetInfo wrappers, so instances
        /// are not shared between reads.
        /// </summary>
        public IEnumerable<EffectPresetInfo> Presets => PluginNode.Presets.Select(preset => new EffectPresetInfo(this, preset));

        public PluginTypeInfo Type { get; }

        public VendorInfo Vendor { get; }

        public System.Uri ImagePath { get; }

        public bool IsFavorite
        {
            get => _isFavorite;
            set => SetAndNotifyProperty(ref _isFavorite, value);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null) => 
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        private void SetAndNotifyProperty<T>(ref T prop, T value, [CallerMemberName] string propertyName = "")
        {
            if (!EqualityComparer<T>.Default.Equals(prop, value))
            {
                prop = value;
                NotifyPropertyChanged(propertyName);
            }
        }

    }
}
