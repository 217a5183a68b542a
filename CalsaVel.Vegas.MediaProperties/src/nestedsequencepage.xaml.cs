/*
 * Edits the video settings of a nested sequence stream: pixel aspect ratio, alpha type, background
 * color and rotation, next to read-only resolution and bit depth. A StreamInfo change loads the
 * values either from IMediaProperties for a single stream or by merging the child pages, with
 * ForbidPropagation held true meanwhile. Every property change is afterwards handed to
 * PropagateVisualChanges. Apply writes the edited values back, and CopyToClipboard appends them as
 * labeled lines to the base class's text.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;

using CalsaVel.Vegas.MediaProperties.ValueConverters;

namespace CalsaVel.Vegas.MediaProperties
{
    public partial class NestedSequencePage : VisualPage
    {
        private string _resolution;

        public string Resolution
        {
            get => _resolution;
            set => SetAndNotifyProperty(ref _resolution, value);
        }

        public NestedSequencePage(
            IMediaProperties properties
        ) : base()
        {
            _properties = properties;
            DataContext = this;
            PropertyChanged += OnPropertyChanged;

            // The pixel aspect ratio, alpha type and rotation initializers run before
            // InitializeComponent builds the controls.
            InitializeLists();
            InitializeComponent();
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case "StreamInfo":
                    // The flag stays true while the loaders assign properties, so each of those
                    // nested notifications reaches PropagateVisualChanges with it set; it is
                    // cleared before the StreamInfo change itself is passed on.
                    ForbidPropagation = true;
                    if (StreamInfo.ChildTabs != null && StreamInfo.ChildTabs.Count > 0)
                    {
                        InitializeNestedMultiSelectControls();
                    }
                    else
                    {
                        InitializeNestedControls();
                    }
                    ForbidPropagation = false;
                    break;
            }

            // Runs for every property name, not only the one handled above.
            string propertyName = args.PropertyName;
            PropagateVisualChanges(propertyName);
        }

        private void InitializeNestedControls()
        {
            // The video getters below take no file or stream argument, so PrepareVideo is called
            // first with the file name and raw stream index.
            _properties.PrepareVideo(StreamInfo.FileName, StreamInfo.RawIndex);
            InitializeStreamControls();

            _properties.GetVideoResolution(out uint width, out uint height);
            // Kept as display text, e.g. 1920 and 1080 become "1920x1080".
            Resolution = $"{width}x{height}";

            _properties.GetVideoBitDepth(out string bitDepth);
            BitDepth = bitDepth;

            _properties.GetVideoPixelAspectRatio(out double current, out double original);
            PixelAspectRatio = current;
            OriginalPixelAspectRatio = original;

            _properties.GetVideoAlphaType(out int currentAlphaType, out int originalAlphaType);
            AlphaType = currentAlphaType;
            OriginalAlphaType = originalAlphaType;

            _properties.GetVideoBackgroundColor(out uint color);
            // & binds tighter than |, so the top byte is dropped and alpha forced to 0xFF:
            // 0x00336699 becomes the opaque ARGB 0xFF336699.
            BackgroundColor = Color.FromArgb((int)(0xFF000000 | color & 0xFFFFFF));

            _properties.GetVideoRotation(out uint currentRotation, out uint originalRotation);
            Rotation = currentRotation;
            OriginalRotation = originalRotation;
        }

        private void InitializeNestedMultiSelectControls()
        {
            InitializeStreamMultiSelectControls();

            // The first child seeds every value; each later child can only turn a differing value
            // into its mixed form.
            bool initialized = true;

            foreach (NestedSequencePage child
                    in StreamInfo.ChildTabs)
            {
                if (initialized)
                {
                    Resolution = child.Resolution;
                    BitDepth = child.BitDepth;
                    PixelAspectRatio = child.PixelAspectRatio;
                    AlphaType = child.AlphaType;
                    BackgroundColor = child.BackgroundColor;
                    Rotation = child.Rotation;

                    initialized = false;
                }
                else
                {
                    // String fields use the localized MultiSelection text as their mixed value;
                    // the object-typed fields use the "multiselect" marker.
                    if (Resolution != child.Resolution)
                        Resolution = Localization.MediaProperties.MultiSelection;

                    if (BitDepth != child.BitDepth)
                        BitDepth = Localization.MediaProperties.MultiSelection;

                    // IsMultiSelect is checked first because once a field holds the "multiselect"
                    // string, casting it to double, int, Color or uint would throw
                    // InvalidCastException; a field already mixed stays mixed.
                    if (!IsMultiSelect(PixelAspectRatio)
                        && (double)PixelAspectRatio != (double)child.PixelAspectRatio)
                        PixelAspectRatio = "multiselect";

                    if (!IsMultiSelect(AlphaType)
                        && (int)AlphaType != (int)child.AlphaType)
                        AlphaType = "multiselect";

                    if (!IsMultiSelect(BackgroundColor)
                        && (Color)BackgroundColor != (Color)child.BackgroundColor)
                        BackgroundColor = "multiselect";

                    if (!IsMultiSelect(Rotation)
                        && (uint)Rotation != (uint)child.Rotation)
                        Rotation = "multiselect";
                }
            }
        }

        private void InitializeLists()
        {
            InitializePixelAspectRatioControl();
            InitializeAlphaTypeControl();
            InitializeRotationControl();
        }

        /// <summary>
        /// Expects every edited field to hold a concrete value of its cast type; the color is sent
        /// as 24-bit RGB, e.g. opaque 0xFF336699 becomes 0x336699.
        /// </summary>
        public override void Apply()
        {
            _properties.SetVideoPixelAspectRatio((double)PixelAspectRatio);
            _properties.SetVideoRotation((uint)Rotation);
            _properties.SetVideoAlphaType((int)AlphaType);
            _properties.SetVideoBackgroundColor((uint)((Color)BackgroundColor).ToArgb() & 0xFFFFFF);
        }

        public override string CopyToClipboard()
        {
            var pixelAspectRatioConverter = new MultiSelectDoubleTextConverter();
            var userPixelAspectRatioConverter = new UserPixelAspectRatioConverter();
            var pixelAspectRatioLabelConverter = new PixelAspectRatioLabelConverter();
            var alphaTypeLabelConverter = new AlphaTypeLabelConverter();
            var rotationLabelConverter = new RotationLabelConverter();

            // The pixel aspect ratio appears twice: as text from MultiSelectDoubleTextConverter,
            // where {0:F3} gives three decimals only if that converter returns a number, then as a
            // label from UserPixelAspectRatioConverter fed into PixelAspectRatioLabelConverter; a
            // null converter result becomes empty text via ?.ToString().
            string clipboard = base.CopyToClipboard();
            clipboard += Localization.VisualPage.BitDepth + " " + BitDepth + System.Environment.NewLine;
            clipboard += Localization.VisualPage.PixelAspectRatio + " "
                            + string.Format("{0:F3}", pixelAspectRatioConverter
                                     .Convert(PixelAspectRatio, typeof(double), null, System.Globalization.CultureInfo.CurrentCulture));
            clipboard += " " + pixelAspectRatioLabelConverter.Convert(
                            userPixelAspectRatioConverter.Convert(PixelAspectRatio, typeof(double), null, System.Globalization.CultureInfo.CurrentCulture),
                            typeof(string), null, System.Globalization.CultureInfo.CurrentCulture)?.ToString() 
                            + System.Environment.NewLine;

            clipboard += Localization.VisualPage.AlphaChannel + " " + alphaTypeLabelConverter.Convert(AlphaType, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture)?.ToString() + System.Environment.NewLine;
            clipboard += Localization.VisualPage.BackgroundColor + " " + BackgroundColor.ToString() + System.Environment.NewLine;
            clipboard += Localization.VisualPage.Rotation + " " + rotationLabelConverter.Convert(Rotation, typeof(string), null, System.Globalization.CultureInfo.CurrentCulture)?.ToString() + System.Environment.NewLine;

            // A trailing blank line separates this page's block from what follows.
            clipboard += System.Environment.NewLine;

            return clipboard;
        }
    }
}
