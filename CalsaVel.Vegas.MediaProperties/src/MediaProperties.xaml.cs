/*
 * Dialog window that hosts the tab tree and turns the controller's Apply, Finished and
 * CopyToClipboard events into window actions. The controller is handed to TopBar and
 * DialogButtons, which raise these events. The window can close in two ways. If the user closes it
 * directly, HandleClosed unsubscribes and calls TriggerFinished. If Finished arrives from the
 * controller, HandleFinished detaches HandleClosed before closing, so Finished is not raised a
 * second time. Apply wraps the engine writes in nested prepare and finish calls, and
 * InitializePersistence restores and records the selected tab.
 */
using CalsaVel.Vegas.MediaProperties.Localization;
using CalsaVel.Vegas.VegasControls;
using System.Windows;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Controls;
using MediaPropertiesLoc = CalsaVel.Vegas.MediaProperties.Localization.MediaProperties;
using Pages = CalsaVel.Vegas.MediaProperties.Localization;

namespace CalsaVel.Vegas.MediaProperties
{
    /// <summary>
    /// Interaction logic for MediaProperties.xaml
    /// </summary>
    public partial class MediaProperties : Window
    {
        public MediaPropertiesController Controller { get; }

        /// <summary>
        /// Returns the same collection the tree view holds, so changes made through it show up in
        /// the tree.
        /// </summary>
        public ObservableCollection<TabTreePage> TabTreePages { get { return TabTreeView.Tabs; } }

        public MediaProperties(MediaPropertiesController controller)
        {
            Controller = controller;
            DataContext = this;
            InitializeComponent();

            Controller.Apply += HandleApply;
            Controller.Finished += HandleFinished;
            Controller.CopyToClipboard += HandleCopyToClipboard;
            Closed += HandleClosed;

            TopBar.InjectController(controller);
            DialogButtons.InjectController(controller);
        }

        /// <summary>
        /// Looks tabs up by path, so it depends on the tabs being present. It tries the saved path
        /// first, then the media info tab, then the generator tab.
        /// </summary>
        public void InitializePersistence()
        {
            // The handler is attached before the selection below, so the initial selection is also
            // written to DialogSettings.
            TabTreeView.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName == nameof(TabTreeView.SelectedTab))
                {
                    Controller.DialogSettings.SelectedTab = TabTreeView.SelectedTab.Path;
                    Controller.NotifyPropertyChanged(nameof(Controller.SelectedTab));
                }
            };

            if (TabTreeView.FindTabByPath(Controller.DialogSettings.SelectedTab) == null)
            {
                if (TabTreeView.FindTabByPath(Pages.MediaInfoPage.Title) == null)
                { TabTreeView.SelectTabByPath(Pages.GeneratorPage.Title);}
                else 
                { TabTreeView.SelectTabByPath(Pages.MediaInfoPage.Title);}
            }
            else
            {
                TabTreeView.SelectTabByPath(Controller.DialogSettings.SelectedTab);
            }
            

            // Notifies even when the selection did not change, so listeners such as TopBar's save
            // command re-evaluate.
            Controller.NotifyPropertyChanged(nameof(Controller.SelectedTab));
        }

        void HandleClosed(object sender, System.EventArgs e)
        {
            Controller.CopyToClipboard -= HandleCopyToClipboard;
            Controller.Apply -= HandleApply;
            Controller.Finished -= HandleFinished;
            // Reached when the window is closed by the user, since HandleFinished removes this
            // handler before its own Close.
            Controller.TriggerFinished();
        }

        /// <summary>
        /// Copies only the selected tab. If nothing is selected, nothing happens.
        /// </summary>
        void HandleCopyToClipboard()
        {
            var selecedTab = TabTreeView.SelectedTab;
            if (selecedTab is null)
            {
                return;
            }

            IStreamInfo content = selecedTab.ContentPage as IStreamInfo;
            string s = content.CopyToClipboard();

            Clipboard.SetText(s);

        }

        /// <summary>
        /// Order: PrepareApply, then a PrepareStreamApply, Apply and FinishStreamApply triple for
        /// each stream, then FinishApply, then close. A parent page with children is not applied
        /// itself. Each child is applied instead, so a parent with three children produces three
        /// triples.
        /// </summary>
        void HandleApply()
        {
            Controller.Properties.PrepareApply();
            foreach (var tabTreePage in TabTreePages)
            {
                IStreamInfo page = tabTreePage.ContentPage as IStreamInfo;

                if (page.StreamInfo.ChildTabs != null && page.StreamInfo.ChildTabs.Count > 0)
                {
                    foreach (IStreamInfo childPage in page.StreamInfo.ChildTabs)
                    {
                        Controller.Properties.PrepareStreamApply(childPage.StreamInfo.FileName, childPage.StreamInfo.RawIndex);
                        childPage.Apply();
                        Controller.Properties.FinishStreamApply();
                    }
                }
                else
                {
                    Controller.Properties.PrepareStreamApply(page.StreamInfo.FileName, page.StreamInfo.RawIndex);
                    page.Apply();
                    Controller.Properties.FinishStreamApply();
                }
            }
            Controller.Properties.FinishApply();
            HandleFinished();
        }

        /// <summary>
        /// HandleClosed is removed before Close. Otherwise Closed would call TriggerFinished, and
        /// Finished leads back here.
        /// </summary>
        void HandleFinished()
        {
            Closed -= HandleClosed;
            Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                // Goes through the controller, so the Finished handler closes the window.
                Controller.TriggerFinished();
            }
        }

        /// <summary>
        /// Visible if any tab is one of the four editable page types, otherwise Hidden. Visible
        /// means at least one editable page exists.
        /// </summary>
        public Visibility IsReadOnlyVisibility
        {
            get
            {
                bool isReadOnly = true;
                foreach (var tabTreePage in TabTreePages)
                {
                    if(tabTreePage.ContentPage is VideoPage || 
                        tabTreePage.ContentPage is GeneratorPage ||
                        tabTreePage.ContentPage is TimecodePage || 
                        tabTreePage.ContentPage is StillImagePage)
                    { isReadOnly = false; }
                }
                if (!isReadOnly){ return Visibility.Visible; }
                return Visibility.Hidden;
            }
        }

        public string DialogButtonText
        {
            get
            {
                // Shows Cancel when editable pages exist and Close when every page is read-only.
                if(IsReadOnlyVisibility != Visibility.Hidden)
                {
                    return MediaPropertiesLoc.CancelButtonText;
                }
                return MediaPropertiesLoc.CloseButtonText;
            }
        }

    }
}
