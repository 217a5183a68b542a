/*
 * Exposes icon DataTemplates from the Icons.xaml resource dictionary as static properties. A
 * private static instance runs InitializeComponent to load the dictionary, and each property looks
 * up its key once during static initialization. A missing key, or a resource that is not a
 * DataTemplate, yields null rather than an exception because of the as cast.
 */
using System.Media;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace CalsaVel.Vegas.PluginManager.View
{
    /// <summary>
    /// Interaction logic for Icons.xaml
    /// </summary>
    public partial class Icons : ResourceDictionary
    {
        /// <summary>
        /// Declared before the icon properties, so static initializers, which run in textual order,
        /// create _instance before any lookup executes.
        /// </summary>
        private static Icons _instance = new Icons();

        private Icons()
        {
            InitializeComponent();
        }

        public static DataTemplate Search { get; } = _instance["ic_search"] as DataTemplate;

        public static DataTemplate Favorites { get; } = _instance["ic_favorite"] as DataTemplate;

        public static DataTemplate Vegas { get; } = _instance["ic_vegas_fx"] as DataTemplate;

        public static DataTemplate Continuum { get; } = _instance["ic_continuum_fx"] as DataTemplate;

        public static DataTemplate Sapphire { get; } = _instance["ic_sapphire_fx"] as DataTemplate;

        public static DataTemplate CrumplePop { get; } = _instance["ic_crumplepop_fx"] as DataTemplate;

        public static DataTemplate ThirdParty { get; } = _instance["ic_third_party_fx"] as DataTemplate;

        public static DataTemplate VideoFX { get; } = _instance["ic_fx"] as DataTemplate;

        public static DataTemplate AudioFX { get; } = _instance["ic_midi"] as DataTemplate;

        public static DataTemplate Transition { get; } = _instance["ic_transition"] as DataTemplate;

        public static DataTemplate Generator { get; } = _instance["ic_media_generator"] as DataTemplate;

        public static DataTemplate Compositor { get; } = _instance["ic_composite"] as DataTemplate;
    }
}
