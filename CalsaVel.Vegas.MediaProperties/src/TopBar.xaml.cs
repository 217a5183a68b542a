/*
 * Top strip of the dialog that binds to itself. It shows the media file name and offers help,
 * copy-to-clipboard and a save-profile command. The controller is injected after construction, and
 * until then MediaFileName is empty. Save profile is enabled only when the selected tab is a
 * VideoPage whose ChildTabs is null. That check is re-run each time the controller reports a
 * SelectedTab change.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Linq;


using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CalsaVel.Vegas.MediaProperties.Localization;
using CalsaVel.Vegas.VegasControls;
using MediaPropertiesLoc = CalsaVel.Vegas.MediaProperties.Localization.MediaProperties;

namespace CalsaVel.Vegas.MediaProperties
{
    public partial class TopBar : UserControl, INotifyPropertyChanged
    {
        private MediaPropertiesController _controller;

        public GenericCommand SaveProfileCommand { get; }
        /// <summary>
        /// Example: no paths gives NoSelection, two paths give MultiSelection, and one path gives
        /// that path. If Properties is null, paths stays the empty array and the result is
        /// NoSelection.
        /// </summary>
        public string MediaFileName
        {
            get
            {
                if (_controller == null) {  return ""; }

                string[] paths = new string[0];
                _controller.Properties?.GetMediaFiles(out paths);

                if (paths.Count() == 0) { return MediaPropertiesLoc.NoSelection; }
                if (paths.Count() > 1) { return MediaPropertiesLoc.MultiSelection; }
                return paths[0];
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged([CallerMemberName] string memberName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
        }

        public TopBar()
        {
            SaveProfileCommand = new GenericCommand(
                (param) =>
                { OnSaveProfile();},
                (param) =>
                { return CanExecuteSaveProfile(param); });

            DataContext = this;
            InitializeComponent();
        }


        /// <summary>
        /// MediaFileName is re-notified because its binding was first read before a controller
        /// existed, when it returned "".
        /// </summary>
        public void InjectController(MediaPropertiesController controller)
        {
            this._controller = controller;

            _controller.PropertyChanged += (sender, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(controller.SelectedTab):
                        {
                            SaveProfileCommand.RaiseCanExecuteChanged();
                            break;
                        }
                }
            };
            NotifyPropertyChanged(nameof(MediaFileName));
        }
        
        private void OnHelpClick(object sender, RoutedEventArgs e)
        {
            // The number is passed to ShowContextHelp as it stands.
            _controller.Vegas.ShowContextHelp(90026);
        }
        
        private void OnCopyToClipboardClick(object sender, RoutedEventArgs e)
        {
            _controller.TriggerCopyToClipboard();
        }

        /// <summary>
        /// Relies on CanExecuteSaveProfile having passed, so the selected tab holds a VideoPage.
        /// The enum values are passed as ints.
        /// </summary>
        public void OnSaveProfile()
        {
            MediaProperties meidaProperties = Window.GetWindow(this) as MediaProperties;
            VideoPage page = meidaProperties.TabTreeView.SelectedTab.ContentPage as VideoPage;
            StreamInfo stream = page.StreamInfo;

            _controller.Properties.SaveProfile(stream.FileName, stream.RawIndex, (double)page.PixelAspectRatio, (int)page.ScanType, (int)page.AlphaType);
        }
        
        /// <summary>
        /// Returns false when the control is not yet in a MediaProperties window, when nothing is
        /// selected, when the page is not a VideoPage, or when ChildTabs is not null. An empty but
        /// non-null ChildTabs list also returns false.
        /// </summary>
        public bool CanExecuteSaveProfile(Object parameter)
        {
            MediaProperties meidaProperties = Window.GetWindow(this) as MediaProperties;
            if (meidaProperties == null)
            {
                return false;
            }
            TabTreePage selecedTab = meidaProperties.TabTreeView.SelectedTab;
            if(selecedTab is null)
            {
                return false;
            }
            if (selecedTab.ContentPage is VideoPage)
            {
                    IStreamInfo selectedPage = selecedTab.ContentPage as IStreamInfo;
                    if (selectedPage != null)
                    {
                        if (selectedPage.StreamInfo.ChildTabs == null)
                        {
                            return true;
                        }
                    }
            }
            return false;
        }
    }
}
