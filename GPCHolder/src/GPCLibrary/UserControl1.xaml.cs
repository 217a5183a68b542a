// Stands in for: the guided video creator library (not in the repo): a placeholder that shows the pane's title.
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.GPCLibrary
{
    /// <summary>
    /// The WPF content of the guided video creator pane that GPCHolderView hosts. The holder
    /// constructs it with the host object and then calls InitializeComponent.
    /// </summary>
    public partial class UserControl1 : UserControl
    {
        private readonly Vegas m_vegas;

        public UserControl1(Vegas vegas)
        {
            m_vegas = vegas;
            Loaded += OnLoaded;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            m_Title.Text = Vegas.LRZ("GuidedVideoCreator.Title");
        }
    }
}
