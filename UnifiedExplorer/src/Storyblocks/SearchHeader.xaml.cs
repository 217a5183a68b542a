/*
 * A search bar control that binds to itself. It holds the search text, the placeholder text and an
 * optional filter menu as properties that notify on change. It raises Accepted when the user
 * presses Return in the search field or clicks the search button. The ISearchManager passed in is
 * stored and exposed, but the control does not call it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    /// <summary>
    /// Interaction logic for SearchHeader.xaml
    /// </summary>
    public partial class SearchHeader : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private string _searchText = "";
        private string _searchPlaceholder = "";

        public SearchHeader(ISearchManager searchManager)
        {
            SearchManager = searchManager;
            // The control is its own DataContext, so the XAML bindings resolve against the
            // properties declared here.
            DataContext = this;
            InitializeComponent();
        }

        public ISearchManager SearchManager { get; }     

        void SearchField_PreviewKeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only Return raises Accepted; e.Handled stays false, so the key still reaches the
            // field.
            if (e.Key == System.Windows.Input.Key.Return)
            {
                Accepted?.Invoke();
            }
        }

        private void SearchButton_Click(object sender, RoutedEventArgs e) { Accepted?.Invoke(); }

        public event Action Accepted;


        public string SearchText
        {
            get => _searchText;
            set
            {
                // Assigning the same text again sends no notification, so bindings are not
                // refreshed for nothing.
                if (_searchText != value)
                {
                    _searchText = value;
                    NotifyPropertyChanged();
                }
            }
        }

        public string SearchPlaceholder
        {
            get => _searchPlaceholder;
            set
            {
                if (_searchPlaceholder != value)
                {
                    _searchPlaceholder = value;
                    NotifyPropertyChanged();
                }
            }
        }


        Menu _filterMenu = null;
        public bool HasFilterMenu => FilterMenu != null;
        public Menu FilterMenu
        {
            get => _filterMenu;
            set
            {
                if (_filterMenu != value)
                {
                    _filterMenu = value;
                    NotifyPropertyChanged();
                    // HasFilterMenu is computed from FilterMenu and has no setter, so it is
                    // announced by name here; for example, going from null to a menu flips it from
                    // false to true.
                    NotifyPropertyChanged("HasFilterMenu");
                }
            }
        }
    }
}
