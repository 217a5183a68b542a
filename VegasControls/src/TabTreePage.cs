using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;

namespace CalsaVel.Vegas.VegasControls
{
    /// <summary>
    /// One node of a tab tree: what the tree shows (Icon, Content), the page shown when it is
    /// selected (ContentPage) and its child nodes (Tabs). Path is the node IDs from the root, each
    /// after a '\', e.g. "\Video\clip.mp4".
    /// </summary>
    public class TabTreePage : INotifyPropertyChanged
    {
        private bool _isSelected;
        private bool _isExpanded;

        public TabTreePage(string nodeID)
        {
            NodeID = nodeID;
            Tabs.CollectionChanged += OnTabsChanged;
        }

        public string NodeID { get; }

        public TabTreePage Parent { get; private set; }

        public string Path => (Parent == null ? "" : Parent.Path) + "\\" + NodeID;

        public object Content { get; set; }

        public DataTemplate Icon { get; set; }

        public FrameworkElement ContentPage { get; set; }

        public ObservableCollection<TabTreePage> Tabs { get; } = new ObservableCollection<TabTreePage>();

        public bool IsSelected
        {
            get => _isSelected;
            set { if (_isSelected != value) { _isSelected = value; NotifyPropertyChanged(); } }
        }

        public bool IsExpanded
        {
            get => _isExpanded;
            set { if (_isExpanded != value) { _isExpanded = value; NotifyPropertyChanged(); } }
        }

        /// <summary>Raised when the tree selects this page, before its ContentPage is shown.</summary>
        public event Action Selected;

        public event PropertyChangedEventHandler PropertyChanged;

        internal void RaiseSelected() => Selected?.Invoke();

        private void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (TabTreePage child in e.NewItems)
                {
                    child.Parent = this;
                }
            }
        }

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// What a tab tree node shows beside its icon: a title, or a text box (e.g. a search field).
    /// </summary>
    public abstract class TabTreePageContent : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        public class TitleContent : TabTreePageContent
        {
            private string _title;

            public string Title
            {
                get => _title;
                set { _title = value; NotifyPropertyChanged(); }
            }
        }

        public class TextBoxContent : TabTreePageContent
        {
            private string _text = string.Empty;

            public string Placeholder { get; set; }

            /// <summary>Every assignment raises TextChanged, so restoring a saved text applies it.</summary>
            public string Text
            {
                get => _text;
                set
                {
                    _text = value ?? string.Empty;
                    NotifyPropertyChanged();
                    TextChanged?.Invoke(_text);
                }
            }

            public event Action<string> TextChanged;
        }
    }
}
