using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.PluginManager.View
{
    /// <summary>
    /// Interaction logic for Toolbar.xaml
    /// </summary>
    public partial class Toolbar : UserControl
    {
        /// <summary>
        /// Menu items are declared in XAML only.
        /// </summary>
        public Toolbar()
        {
            InitializeComponent();
        }
    }
}
