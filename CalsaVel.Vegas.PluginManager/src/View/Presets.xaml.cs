/*
 * Code-behind for the presets panel; it loads its XAML and exposes fixed 112 by 63 thumbnail
 * dimensions for bindings.
 */
using CalsaVel.Vegas.PluginManager.Details;
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.PluginManager.View
{
    /// <summary>
    /// Interaction logic for Presets.xaml
    /// </summary>
    public partial class Presets : UserControl
    {
        public Presets()
        {
            InitializeComponent();
        }

        public int ThumbnailWidth { get => 112; }

        public int ThumbnailHeight { get => 63; }
    }
}
