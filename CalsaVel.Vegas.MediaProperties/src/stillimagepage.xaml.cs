/*
 * Shows a still image stream's resolution next to the visual settings handled by the VisualPage
 * base. A StreamInfo change loads values from IMediaProperties for one stream or merges the child
 * pages, with ForbidPropagation true during loading, and every property change then goes to
 * PropagateVisualChanges.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.MediaProperties
{
    public partial class StillImagePage : VisualPage
    {
        private string _resolution;

        public string Resolution
        {
            get => _resolution;
            set => SetAndNotifyProperty(ref _resolution, value);
        }

        public StillImagePage(
            IMediaProperties properties
        ) : base()
        {
            _properties = properties;
            DataContext = this;
            PropertyChanged += OnPropertyChanged;

            // The base visual list initializer runs before InitializeComponent builds the
            // controls.
            InitializeVisualLists();
            InitializeComponent();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                // Per property initialization
                case "StreamInfo":

                    ForbidPropagation = true;
                    if (StreamInfo.ChildTabs != null && StreamInfo.ChildTabs.Count > 0)
                    {
                        InitializeMultiSelectControls();
                    }
                    else
                    {
                        InitializeControls();
                    }
                    ForbidPropagation = false;
                    break;
            }

            string propertyName = args.PropertyName;
            PropagateVisualChanges(propertyName);
        }

        private void InitializeMultiSelectControls()
        {
            InitializeVisualMultiSelectControls();

            // The first child's Resolution is copied; any later child with different text turns it
            // into the localized MultiSelection value, e.g. "1920x1080" and "1280x720" show as
            // mixed.
            bool initialized = true;

            foreach (StillImagePage child
                    in StreamInfo.ChildTabs)
            {
                if (initialized)
                {
                    Resolution = child.Resolution;

                    initialized = false;
                }
                else
                {
                    if (Resolution != child.Resolution)
                        Resolution = Localization.MediaProperties.MultiSelection;
                }
            }
        }

        private void InitializeControls()
        {
            // PrepareVideo selects the file and raw stream index, because neither
            // InitializeVisualControls nor GetVideoResolution is given them.
            _properties.PrepareVideo(StreamInfo.FileName, StreamInfo.RawIndex);
            InitializeVisualControls();

            _properties.GetVideoResolution(out uint width, out uint height);
            Resolution = $"{width}x{height}";
        }
    }
}
