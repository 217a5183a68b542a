/*
 * Hosts the explorer. On construction it builds the menu and action item sets its XAML binds to,
 * starts the media-info loader and enumeration work with this control's dispatcher as the UI
 * dispatcher, and registers itself in the nested Windows class. Windows is a set of static slots
 * through which the toolbar, this control, the navigation view and the host application reach one
 * another. When the selection changes, the toolbar's recent folders and location text are updated,
 * and the item's prepared content view is shown, with its view menu, if any, handed to the
 * toolbar. Settings are read on Loaded and saved on Unloaded; Dispose shuts down navigation and
 * the loader.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalsaVel.RaldaVo.FileExplorer;
using CalsaVel.Vegas.UnifiedExplorer.Localization;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public partial class ExplorerUserControl : UserControl, IDisposable, INotifyPropertyChanged
    {
        public ExplorerMenuItems MenuItems { get; private set; }
        public ExplorerActionItems ActionItems { get; private set; }

        public ExplorerUserControl()
        {
            Initialize();
        }

        /// <summary>
        /// Shared by both constructors. DataContext and both item sets are in place before
        /// InitializeComponent, so XAML bindings to them resolve when they are created.
        /// </summary>
        private void Initialize()
        {
            this.DataContext = this;

            this.MenuItems = new ExplorerMenuItems();
            this.ActionItems = new ExplorerActionItems();

            MediaInfoLoader.Initialize();
            EnumerationWork.Initialize();
            EnumerationWork.UIDispatcher = this.Dispatcher;

            InitializeComponent();

            // Registered last, so Windows.Explorer points only at an initialized control; a later
            // instance replaces it.
            Windows.Explorer = this;
        }

        /// <summary>
        /// Windows.Vegas is set first because FileExtensions reads it, and reading FileExtensions
        /// before Initialize fills the cache on the constructing thread.
        /// </summary>
        public ExplorerUserControl(Vegas vegas)
        {
            Windows.Vegas = vegas;

            var init = FileExtensions; // trigger loading the file extensions on the main/UI thread
            this.Initialize();

            // When the host requests a preference reset, stored explorer settings are reset after
            // the control is built.
            if (vegas.IsResetPrefs)
            {
                ExplorerSettings.Reset();
            }

        }

        /// <summary>
        /// Navigation may be unset, hence the null check; the loader is shut down in either case.
        /// </summary>
        public void Dispose()
        {
            Windows.Navigation?.Dispose();

            MediaInfoLoader.Shutdown();
        }

        #region INotifyPropertyChanged implemtation

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises PropertyChanged only on a real change, so assigning the same view again raises no
        /// event.
        /// </summary>
        private void SetAndNotifyProperty<T>(ref T prop, T value, [CallerMemberName]string propertyName = "")
        {
            if (!EqualityComparer<T>.Default.Equals(prop, value))
            {
                prop = value;
                this.NotifyPropertyChanged(propertyName);
            }
        }

        private System.Windows.FrameworkElement _contentView;

        /// <summary>
        /// Bound content area, replaced on each selection change.
        /// </summary>
        public System.Windows.FrameworkElement ContentView
        {
            get { return this._contentView; }
            set { this.SetAndNotifyProperty(ref this._contentView, value); }
        }

        #endregion

        public enum FileType { Folder, File, Drive }

        /// <summary>
        /// Each static slot holds a single instance, so constructing another control overwrites the
        /// previous reference.
        /// </summary>
        public class Windows
        {
            public static ExplorerToolbar Toolbar { get; set; }
            public static ExplorerUserControl Explorer { get; set; }
            public static ExplorerNavigationView Navigation { get; set; }
            public static Vegas Vegas { get; set; }

            public enum ListViewStyle { List, Detail, Thumbnail }
        }

        private void ExplorerUserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // The tree is created before the stored settings are applied to
            // FileSystemWrapper.ContentView.
            this.Navigation.CreateTreeView();
            ExplorerSettings.Read(FileSystemWrapper.ContentView);
        }

        private void ExplorerUserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            ExplorerSettings.Save(FileSystemWrapper.ContentView);
        }

        #region Command Handlers

        private void BrowseBackExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.Navigation.History.BrowseBackExecuted();
        }

        private void BrowseBackCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.Navigation.History.BrowseBackCanExecute();
        }

        private void BrowseForwardExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.Navigation.History.BrowseForwardExecuted();
        }

        private void BrowseForwardCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.Navigation.History.BrowseForwardCanExecute();
        }
        
        private void ExplorerMenuItems_Click(object sender, RoutedEventArgs e)
        {
            this.MenuItems.Click(sender, e);
        }

        private void MoreButton_Click(object sender, RoutedEventArgs e)
        {
            Windows.Navigation.MoreButton_Click(sender, e);
        }

        private void ActionButton_Click(object sender, RoutedEventArgs e)
        {
            this.ActionItems.Click(sender, e);
        }

        private void MenuItem_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.MenuItems.Click(sender, e);
        }
        #endregion

        /// <summary>
        /// The recent-folder chain and location text are updated first. Setting the text does not
        /// navigate, because the toolbar navigates only on focus loss or Enter.
        /// PrepareForContentView runs before ContentView is read. A view that does not implement
        /// IViewMenuProvider yields a null ViewMenu, which makes the toolbar's HasViewMenu false.
        /// </summary>
        private void Navigation_SelectedItemChanged(ExplorerItem selectedItem)
        {
            Toolbar.RefreshRecentFolder(selectedItem);
            Toolbar.LocationTextBox.Text = selectedItem.Location;

            selectedItem.PrepareForContentView();
            this.ContentView = selectedItem.ContentView;

            Toolbar.ViewMenu = (this.ContentView as IViewMenuProvider)?.ViewMenu;
        }

        #region Helper

        /// <summary>
        /// Cache shared by all instances and built once.
        /// </summary>
        private static List<string> m_FileExtensions;
        /// <summary>
        /// Built lazily on first read and never rebuilt. The host's comma-separated list is
        /// lower-cased and split, so "MP4,Wav" becomes "mp4" and "wav". If Windows.Vegas or its
        /// FileUtilities is null, the out call is skipped and fileExtensions keeps its initial
        /// value.
        /// </summary>
        public static IList<string> FileExtensions
        {
            get
            {
                if (m_FileExtensions == null)
                {
                    var fileExtensions = string.Empty;
                    Windows.Vegas?.FileUtilities?.GetFileExtensions(out fileExtensions);
                    m_FileExtensions = fileExtensions.ToLower().Split(',').ToList();
                }

                return m_FileExtensions;
            }
        }

        #endregion
    }
}
