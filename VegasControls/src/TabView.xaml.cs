using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.VegasControls
{
    /// <summary>One page of a TabView: a title with an icon and the page shown when it is chosen.</summary>
    public class TabPage
    {
        public string Title { get; set; }

        public DataTemplate Icon { get; set; }

        public FrameworkElement ContentPage { get; set; }
    }

    /// <summary>A row of tabs (TabPages) and the chosen tab's ContentPage.</summary>
    public partial class TabView : UserControl
    {
        public TabView()
        {
            InitializeComponent();
        }

        public ObservableCollection<TabPage> Tabs { get; } = new ObservableCollection<TabPage>();
    }
}
