/*
 * Code-behind for the root plugin manager control; it only loads its XAML, and the dockable view
 * supplies the model as its DataContext.
 */
using CalsaVel.Vegas.PluginManager.Model;
using CalsaVel.Vegas.PluginManager.Wrapper;
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.PluginManager.View
{
    /// <summary>
    /// Interaction logic for PluginManagerView.xaml
    /// </summary>
    public partial class PluginManagerView : UserControl
    {
        public PluginManagerView()
        {
            InitializeComponent();
        }
    }
}
