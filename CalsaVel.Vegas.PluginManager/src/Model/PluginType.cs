/*
 * Describes the five plugin types by name, tree icon and overlay image. PluginTypes.All lists
 * them, and its order sets the order of type tabs inside each vendor page.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using CalsaVel.Vegas.PluginManager.Details;
using CalsaVel.Vegas.PluginManager.Localization;
using CalsaVel.Vegas.PluginManager.View;

namespace CalsaVel.Vegas.PluginManager.Model
{
    public class PluginTypeInfo
    {
        public PluginTypeInfo(string name, DataTemplate icon, Uri imagePath)
        {
            Name = name;
            Icon = icon;
            ImagePath = imagePath;
        }
        
        public string Name { get; }
        public DataTemplate Icon { get; }
        public System.Uri ImagePath { get; }
    }

    public static class PluginTypes
    {
        public static PluginTypeInfo VideoFX { get; } = new PluginTypeInfo(PluginType.VideoFX, Icons.VideoFX, Resources.GetLocalRessource("Images/Overlays/fx_overlay.png"));
        public static PluginTypeInfo AudioFX { get; } = new PluginTypeInfo(PluginType.AudioFX, Icons.AudioFX, Resources.GetLocalRessource("Images/Overlays/vst_overlay.png"));
        public static PluginTypeInfo Transition { get; } = new PluginTypeInfo(PluginType.Transition, Icons.Transition, Resources.GetLocalRessource("Images/Overlays/transition_overlay.png"));
        public static PluginTypeInfo Generator { get; } = new PluginTypeInfo(PluginType.Generator, Icons.Generator, Resources.GetLocalRessource("Images/Overlays/generator_overlay.png"));
        public static PluginTypeInfo Compositor { get; } = new PluginTypeInfo(PluginType.Compositor, Icons.Compositor, Resources.GetLocalRessource("Images/Overlays/compositor_overlay.png"));

        /// <summary>
        /// Declared after the five properties because static initializers run in textual order;
        /// placed earlier, it would capture nulls. PluginTypeInfo keeps default reference equality,
        /// so grouping by type matches a plugin only when its Type is one of these instances.
        /// </summary>
        public static List<PluginTypeInfo> All { get; } = new List<PluginTypeInfo>{VideoFX, AudioFX, Transition, Generator, Compositor};
    }
}
