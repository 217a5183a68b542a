/*
 * Shows the properties of one audio stream, or of several selected audio streams together, as
 * string properties that the XAML binds to through DataContext. When a StreamInfo change is
 * reported, the page fills its values in one of two ways. For a single stream it reads them from
 * the _properties engine. For a stream with child tabs it merges the values already held by the
 * child pages. Merging keeps a value that all children share and replaces any value that differs
 * with the localized multi-selection text. CopyToClipboard adds the audio lines after the text the
 * base page produces.
 */
using System;
using System.ComponentModel;
using CalsaVel.Vegas.MediaProperties.Localization;
using MediaPropertiesLoc = CalsaVel.Vegas.MediaProperties.Localization.MediaProperties;
using AudioPageLoc = CalsaVel.Vegas.MediaProperties.Localization.AudioPage;

namespace CalsaVel.Vegas.MediaProperties
{
    public partial class AudioPage : MediaStreamPage
    {
        /// <summary>
        /// Every value is held as display text. Numeric engine results are turned into strings
        /// before they are stored, so a field can also hold the multi-selection text.
        /// </summary>
        private String _samplingRate;
        private String _bitRate;
        private String _channels;
        private String _bitDepth;

        public String SamplingRate
        {
            get { return _samplingRate; }
            set { SetAndNotifyProperty(ref _samplingRate, value, "SamplingRate"); }
        }

        public String BitRate
        {
            get { return _bitRate; }
            set { SetAndNotifyProperty(ref _bitRate, value, "BitRate"); }
        }

        public String Channels
        {
            get { return _channels; }
            set { SetAndNotifyProperty(ref _channels, value, "Channels"); }
        }

        public String BitDepth
        {
            get { return _bitDepth; }
            set { SetAndNotifyProperty(ref _bitDepth, value, "BitDepth"); }
        }

        /// <summary>
        /// DataContext is set and the handler attached before InitializeComponent, so the XAML
        /// bindings resolve against this page and the page is already listening when StreamInfo is
        /// assigned.
        /// </summary>
        public AudioPage(IMediaProperties properties)
        {
            _properties = properties;
            DataContext = this;
            this.PropertyChanged += OnPropertyChanged;
            InitializeComponent();
        }

        /// <summary>
        /// Only the StreamInfo name is acted on. Notifications raised by this page's own setters
        /// reach this switch and fall through it.
        /// </summary>
        void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {                
                // A stream with child tabs stands for a group of selected streams. One without
                // children is read directly from the engine.
                case nameof(StreamInfo):
                    if (StreamInfo.ChildTabs != null && StreamInfo.ChildTabs.Count > 0)
                    { InitializeMultiSelectControls(); }
                    else
                    { InitializeControls(); }
                    break;
            }
        }

        /// <summary>
        /// Example: the children report sampling rates "48000", "48000" and "44100". The first
        /// child sets 48000, the second matches it, and the third differs, so the value becomes
        /// MultiSelection. Once a field holds MultiSelection it differs from any real child value,
        /// so it keeps that text. This relies on the child pages having been filled first.
        /// </summary>
        private void InitializeMultiSelectControls()
        {
            bool first = true;
            foreach (var element in StreamInfo.ChildTabs)
            {
                // The loop treats every child tab as an AudioPage.
                AudioPage childPage = element as AudioPage;
                if (first)
                {
                    Format = childPage.Format;
                    SamplingRate = childPage.SamplingRate;
                    BitRate = childPage.BitRate;
                    Channels = childPage.Channels;
                    BitDepth = childPage.BitDepth;
                    Duration = childPage.Duration;
                    first = false;                    
                }
                else
                {
                    if (Format != childPage.Format) { Format = MediaPropertiesLoc.MultiSelection; }
                    if (SamplingRate != childPage.SamplingRate) { SamplingRate = MediaPropertiesLoc.MultiSelection; }
                    if (BitRate != childPage.BitRate) { BitRate = MediaPropertiesLoc.MultiSelection; }
                    if (Channels != childPage.Channels) { Channels = MediaPropertiesLoc.MultiSelection; }
                    if (BitDepth != childPage.BitDepth) { BitDepth = MediaPropertiesLoc.MultiSelection; }
                    if (Duration != childPage.Duration) { Duration = MediaPropertiesLoc.MultiSelection; }
                }
            }
        }

        private void InitializeControls()
        {
            // PrepareAudio selects the file and raw stream index, and the getters below are called
            // after it.
            _properties.PrepareAudio(StreamInfo.FileName, StreamInfo.RawIndex);

            _properties.GetAudioFormat(out String format);
            Format = format;

            _properties.GetAudioSamplingRate(out uint samplingRate);
            // uint.ToString gives plain digits, for example 48000 becomes "48000".
            SamplingRate = samplingRate.ToString();

            _properties.GetAudioBitRate(out uint bitRate);
            BitRate = bitRate.ToString();

            _properties.GetAudioChannels(out String channels);
            Channels = channels;

            _properties.GetAudioBitDepth(out uint bitDepth);
            BitDepth = bitDepth.ToString();

            _properties.GetAudioDuration(out String duration);
            Duration = duration;
        }

        /// <summary>
        /// Each line is the localized label, a space, then the value, for example "&lt;label&gt;
        /// 48000". A blank line closes the audio section after the base text.
        /// </summary>
        public override string CopyToClipboard()
        {
            String text = base.CopyToClipboard();
            text += AudioPageLoc.SamplingRate + " " + SamplingRate + System.Environment.NewLine;
            text += AudioPageLoc.BitRate + " " + BitRate + System.Environment.NewLine;
            text += AudioPageLoc.Channels + " " + Channels + System.Environment.NewLine;
            text += AudioPageLoc.BitDepth + " " + BitDepth + System.Environment.NewLine;
            text += System.Environment.NewLine;
            return text;
        }
    }
}
