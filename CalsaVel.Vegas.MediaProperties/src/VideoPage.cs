/*
 * Holds the bindable resolution, frame rate, scan type and color range of a video stream, with
 * lists of allowed values, and uses itself as DataContext. When StreamInfo changes, a page with
 * child tabs merges its children's values and marks differing ones with the multiselect marker;
 * any other page reads the values through _properties. After that, an edit on a page with children
 * is copied into every child, and an edit on a child makes its parent merge again.
 * ForbidPropagation is held true during these writes so they do not echo back. Apply writes the
 * values back, and CopyToClipboard appends them as text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Globalization;
using System.ComponentModel;
using CalsaVel.Vegas.MediaProperties.Localization;
using CalsaVel.Vegas.MediaProperties.ValueConverters;
using VideoPageLabels = CalsaVel.Vegas.MediaProperties.Localization.VideoPage;

namespace CalsaVel.Vegas.MediaProperties
{
    /// <summary>
    /// Interaction logic for VideoPage.xaml
    /// </summary>
    public partial class VideoPage : VisualPage
    {
        private string _resolution;
        private object _frameRate;
        /// <summary>
        /// The Original* fields keep the second value that each _properties getter returns
        /// alongside the current value; their setters raise no change notification.
        /// </summary>
        private object _originalFrameRate;
        private ObservableCollection<object> _frameRates;
        private object _scanType;
        private object _originalScanType;
        private ObservableCollection<object> _scanTypes;
        private object _colorRange;
        private object _originalColorRange;
        private ObservableCollection<object> _colorRanges;

        public string Resolution
        {
            get { return _resolution; }
            set { SetAndNotifyProperty(ref _resolution, value); }
        }

        public object FrameRate
        {
            get { return _frameRate; }
            set { SetAndNotifyProperty(ref _frameRate, value); }
        }

        public object OriginalFrameRate
        {
            get { return _originalFrameRate; }
            set { _originalFrameRate = value; }
        }
        
        public ObservableCollection<object> FrameRates
        {
            get { return _frameRates; }
            set { SetAndNotifyProperty(ref _frameRates, value); }
        }
        
        public object ScanType
        {
            get { return _scanType; }
            set { SetAndNotifyProperty(ref _scanType, value); }
        }

        public object OriginalScanType
        {
            get { return _originalScanType; }
            set { _originalScanType = value; }
        }
        
        public ObservableCollection<object> ScanTypes
        {
            get { return _scanTypes; }
            set { SetAndNotifyProperty(ref _scanTypes, value); }
        }
        
        public object ColorRange
        {
            get { return _colorRange; }
            set { SetAndNotifyProperty(ref _colorRange, value); }
        }

        public object OriginalColorRange
        {
            get { return _originalColorRange; }
            set { _originalColorRange = value; }
        }
        
        public ObservableCollection<object> ColorRanges
        {
            get { return _colorRanges; }
            set { SetAndNotifyProperty(ref _colorRanges, value); }
        }

        /// <summary>
        /// The handler is attached before the list setters run, so any change they raise already
        /// reaches OnPropertyChanged. The lists are filled before InitializeComponent, so they
        /// exist when the XAML content is created. Stream values are read only later, when
        /// StreamInfo is set.
        /// </summary>
        public VideoPage(IMediaProperties properties)
        {
            _properties = properties;

            DataContext = this;
            PropertyChanged += OnPropertyChanged;

            // Initialize child controls
            InitializeVisualLists();
            InitializeFrameRateControl();
            InitializeScanTypeControl();
            InitializeColorRangeControl();
                        
            InitializeComponent();
        }
        
        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // A StreamInfo change reloads the page: with child tabs the values are merged from the
            // children, otherwise they are read from the stream. ForbidPropagation stays true
            // meanwhile, so the copy-to-children and parent-refresh branches below, which require
            // it false, skip every change raised while loading.
            if (args.PropertyName == "StreamInfo")
            {
                ForbidPropagation = true;

                if (StreamInfo.ChildTabs != null 
                    && StreamInfo.ChildTabs.Count > 0)
                {
                    InitializeMultiSelectControls();
                }
                else
                {
                    InitializeControls();
                }

                ForbidPropagation = false;
            }

            string propertyName = args.PropertyName;

            // Propagate visual control properties changes to the main page
            PropagateVisualChanges(propertyName);

            // If a tab changed, it updates the child tabs or the main page multiselect controls
            if (propertyName == "FrameRate" || propertyName == "ScanType" || propertyName == "ColorRange")
            {
                // if the main/multi-selections tab changed, we update the child tabs 
                if (StreamInfo != null
                    && StreamInfo.ChildTabs != null
                    && StreamInfo.ChildTabs.Count > 0
                    && !ForbidPropagation)
                {
                    // Copies the changed property into each child by reflection on its name, so
                    // the three property names must exist with those exact names on VideoPage.
                    // Setting the child's flag around the write keeps the child's own handler from
                    // taking the parent branch and merging this page again.
                    foreach (IStreamInfo childTab in StreamInfo.ChildTabs)
                    {
                        VideoPage childPage = childTab as VideoPage;

                        childPage.ForbidPropagation = true;

                        childPage?.GetType().GetProperty(args.PropertyName).SetValue(childPage, this.GetType().GetProperty(args.PropertyName).GetValue(this));

                        childPage.ForbidPropagation = false;
                    }
                }
                    // if it is a child tab that changed (not main layout nor multi-selection), we update multiselect controls.
                else if (StreamInfo != null
                        && StreamInfo.ParentTab != null
                        && !ForbidPropagation)
                {
                    // A child edit makes the parent merge all children again, so the parent shows
                    // either the common value or the marker. The parent's flag keeps that merge
                    // from being copied back into the children.
                    VideoPage mainPage = StreamInfo.ParentTab as VideoPage;

                    mainPage.ForbidPropagation = true;

                    mainPage.InitializeMultiSelectControls();

                    mainPage.ForbidPropagation = false;
                }
            }
        }

        /// <summary>
        /// Each of these three methods reads an array of allowed values from _properties once,
        /// during construction, and stores the collection that GetListWithMultiSelect returns for
        /// it.
        /// </summary>
        private void InitializeFrameRateControl()
        {
            double[] frameRatesValues;
            _properties.GetVideoFrameRates(out frameRatesValues);
            
            FrameRates = GetListWithMultiSelect(frameRatesValues);
        }
        
        private void InitializeScanTypeControl()
        {
            int[] videoScanTypes;
            _properties.GetVideoScanTypes(out videoScanTypes);

            ScanTypes = GetListWithMultiSelect(videoScanTypes);
        }
        
        private void InitializeColorRangeControl()
        {
            uint[] videoColorRanges;
            _properties.GetVideoColorRanges(out videoColorRanges);

            ColorRanges = GetListWithMultiSelect(videoColorRanges);
        }
        
        /// <summary>
        /// Initializes specific and visual child controls of MultiSelect
        /// </summary>
        private void InitializeMultiSelectControls()
        {
            InitializeVisualMultiSelectControls();
            
            // The first child supplies the starting values, and each later child is compared
            // against them.
            Boolean first = true;
            
            foreach (IStreamInfo childTab in StreamInfo.ChildTabs)
            {
                VideoPage videoPage = childTab as VideoPage;

                if (first)
                {
                    Resolution = videoPage.Resolution;
                    FrameRate = videoPage.FrameRate;
                    ScanType = videoPage.ScanType;
                    ColorRange = videoPage.ColorRange;

                    first = false;
                }
                else
                {
                    // Checks for different values...
                    if (Resolution != videoPage.Resolution)
                    {
                        // Resolution is a plain string, so it takes the localized multi-selection
                        // label instead of the marker. Example: children at 1920x1080 and 1280x720
                        // give that label.
                        Resolution = Localization.MediaProperties.MultiSelection;
                    }

                    // The IsMultiSelect test comes first because, once FrameRate holds the marker
                    // string, the double unbox would throw. Example: children at 25, 25 and 50
                    // keep 25 after the second child and switch to the marker at the third.
                    if (!IsMultiSelect(FrameRate) && ((double) FrameRate != (double) videoPage.FrameRate))
                    {
                        FrameRate = "multiselect";
                    }

                    if (!IsMultiSelect(ScanType) && ((int) ScanType != (int) videoPage.ScanType))
                    {
                        ScanType = "multiselect";
                    }

                    if (!IsMultiSelect(ColorRange) && ((uint) ColorRange != (uint) videoPage.ColorRange))
                    {
                        ColorRange = "multiselect";
                    }
                }
            }
        }
        
        /// <summary>
        /// Initializes specific and visual controls
        /// </summary>
        private void InitializeControls()
        {
            // Called first, ahead of InitializeVisualControls and every getter below, with this
            // stream's file name and raw index.
            _properties.PrepareVideo(StreamInfo.FileName, StreamInfo.RawIndex);

            InitializeVisualControls();

            uint width, height;
            _properties.GetVideoResolution(out width, out height);
            // Example: width 1920 and height 1080 give "1920x1080".
            Resolution = string.Format("{0}x{1}", width, height);

            double frameRate, originalFrameRate;
            _properties.GetVideoFrameRate(out frameRate, out originalFrameRate);
            // The values are stored boxed as double, int and uint. The label converters and Apply
            // unbox them with exactly these types, so changing a getter's type would make those
            // casts throw.
            FrameRate = frameRate;
            OriginalFrameRate = originalFrameRate;

            int scanType, originalScanType;
            _properties.GetVideoScanType(out scanType, out originalScanType);
            ScanType = scanType;
            OriginalScanType = originalScanType;
            
            uint colorRange, originalColorRange;
            _properties.GetVideoColorRange(out colorRange, out originalColorRange);
            ColorRange = colorRange;
            OriginalColorRange = originalColorRange;
        }
        
        public override void Apply()
        {
            base.Apply();

            // Each field must hold the boxed type set by InitializeControls (double, int, uint)
            // for these casts to succeed.
            _properties.SetVideoFrameRate((double)FrameRate);
            _properties.SetVideoScanType((int)ScanType);
            _properties.SetVideoColorRange((uint)ColorRange);
        }
        
        public override string CopyToClipboard()
        {
            string result = base.CopyToClipboard();

            // When MultiSelectDoubleTextConverter returns a number, the rate is written with three
            // decimals in the current culture; for example, 25 becomes 25.000 where the decimal
            // separator is a dot.
            result += VideoPageLabels.FrameRate + " " + string.Format("{0:F3}", new MultiSelectDoubleTextConverter().Convert(FrameRate, typeof(Double), null, CultureInfo.CurrentCulture));
            // The label goes through UserFrameRateConverter first. A rate of 25 gives the
            // PAL/SECAM label, a nonstandard 25.5 becomes 0 and gives the user-defined label, and
            // the marker string passes through both converters to the multi-selection label.
            result += " " + new FrameRateLabelConverter().Convert(new UserFrameRateConverter().Convert(FrameRate, typeof(double), null, CultureInfo.CurrentCulture), typeof(string), null, CultureInfo.CurrentCulture) + Environment.NewLine;
            result += VideoPageLabels.Scantype + " " + new ScanTypeLabelConverter().Convert(ScanType, typeof(string), null, CultureInfo.CurrentCulture) + Environment.NewLine;
            result += VideoPageLabels.ColorRange + " " + new ColorRangeLabelConverter().Convert(ColorRange, typeof(string), null, CultureInfo.CurrentCulture) + Environment.NewLine;
            // A blank line closes this page's block of text.
            result += Environment.NewLine;

            return result;
        }
    }
}
