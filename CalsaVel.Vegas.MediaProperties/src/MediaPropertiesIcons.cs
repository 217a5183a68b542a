/*
 * Loads its XAML resource dictionary once into a static instance and exposes each icon as a
 * DataTemplate looked up by key. A key that is missing, or whose resource is not a DataTemplate,
 * yields null because of the as cast.
 */
using System.Windows;

namespace CalsaVel.Vegas.MediaProperties
{
    public partial class MediaPropertiesIcons: ResourceDictionary
    {
        /// <summary>
        /// Created by the static initializer and shared by all the icon properties below.
        /// </summary>
        static MediaPropertiesIcons Instance { get; } = new MediaPropertiesIcons();

        public MediaPropertiesIcons()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each getter looks the key up again on every call; nothing is cached beyond the
        /// dictionary itself.
        /// </summary>
        public static DataTemplate Timecode { get { return Instance["ic_mediaproperties_time"] as DataTemplate; } }
        public static DataTemplate Video { get { return Instance["ic_mediaproperties_video"] as DataTemplate; } }
        public static DataTemplate Audio { get { return Instance["ic_mediaproperties_audio"] as DataTemplate; } }
        public static DataTemplate Image { get { return Instance["ic_mediaproperties_image"] as DataTemplate; } }
        public static DataTemplate Generator { get { return Instance["ic_mediaproperties_generator"] as DataTemplate; } }
        public static DataTemplate General { get { return Instance["ic_mediaproperties_general"] as DataTemplate; } }
        public static DataTemplate MetaData { get { return Instance["ic_mediaproperties_metadata"] as DataTemplate; } }
        public static DataTemplate NestedSequence { get { return Instance["ic_mediaproperties_nestedsequence"] as DataTemplate; } }
    }
}
