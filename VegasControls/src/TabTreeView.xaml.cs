using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.VegasControls
{
    /// <summary>
    /// A tree of TabTreePages on the left and the selected page's ContentPage on the right.
    /// </summary>
    public partial class TabTreeView : UserControl, INotifyPropertyChanged
    {
        public static readonly DependencyProperty TabsProperty = DependencyProperty.Register(
            nameof(Tabs), typeof(ObservableCollection<TabTreePage>), typeof(TabTreeView));

        private TabTreePage _selectedTab;

        public TabTreeView()
        {
            SetCurrentValue(TabsProperty, new ObservableCollection<TabTreePage>());
            InitializeComponent();
        }

        /// <summary>The root pages; a binding may hand in another collection.</summary>
        public ObservableCollection<TabTreePage> Tabs
        {
            get => (ObservableCollection<TabTreePage>)GetValue(TabsProperty);
            set => SetValue(TabsProperty, value);
        }

        public TabTreePage SelectedTab
        {
            get => _selectedTab;
            private set
            {
                if (_selectedTab == value)
                {
                    return;
                }
                _selectedTab = value;
                if (value != null)
                {
                    value.IsSelected = true;
                    value.RaiseSelected();
                }
                NotifyPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>The page with this path; a path without the leading '\' starts at the roots too.</summary>
        public TabTreePage FindTabByPath(string path)
        {
            if (path == null)
            {
                return null;
            }
            path = path.StartsWith("\\") ? path : "\\" + path;
            return AllTabs(Tabs).FirstOrDefault(tab => tab.Path == path);
        }

        /// <summary>Selects the page with this path and expands its parents; false when there is none.</summary>
        public bool SelectTabByPath(string path)
        {
            TabTreePage tab = FindTabByPath(path);
            if (tab == null)
            {
                return false;
            }
            for (TabTreePage parent = tab.Parent; parent != null; parent = parent.Parent)
            {
                parent.IsExpanded = true;
            }
            SelectedTab = tab;
            return true;
        }

        private static IEnumerable<TabTreePage> AllTabs(IEnumerable<TabTreePage> tabs)
        {
            foreach (TabTreePage tab in tabs ?? Enumerable.Empty<TabTreePage>())
            {
                yield return tab;
                foreach (TabTreePage child in AllTabs(tab.Tabs))
                {
                    yield return child;
                }
            }
        }

        private void Tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (e.NewValue is TabTreePage tab)
            {
                SelectedTab = tab;
            }
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>The tab tree under the name the plug-in manager's view uses.</summary>
    public class TabTreeNavigation : TabTreeView
    {
    }

    /// <summary>Shows a TitleContent as a title and a TextBoxContent as a text box.</summary>
    public class TabTreeContentSelector : DataTemplateSelector
    {
        public DataTemplate TitleTemplate { get; set; }

        public DataTemplate TextBoxTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return item is TabTreePageContent.TextBoxContent ? TextBoxTemplate : TitleTemplate;
        }
    }
}
