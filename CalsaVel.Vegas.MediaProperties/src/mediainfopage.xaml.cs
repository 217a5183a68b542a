/*
 * Builds a read-only media information view for one stream, or for a multi-selection by joining
 * the texts of its child pages. When a StreamInfo change notification arrives, the page either
 * asks IMediaProperties for the report of the file or concatenates each child's MediaInfoText. A
 * text-changed handler then renders that text into a TextBlock, styling lines by their
 * indentation, and CopyToClipboard returns the same raw text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using CalsaVel.Vegas.MediaProperties.Localization;

namespace CalsaVel.Vegas.MediaProperties
{
    public partial class MediaInfoPage : MediaStreamPage
    {
        private string _mediaInfoText;

        public MediaInfoPage(IMediaProperties properties)
        {
            // Nothing is fetched here; loading starts from the StreamInfo notification that
            // OnPropertyChanged handles.
            _properties = properties;
            DataContext = this;
            PropertyChanged += OnPropertyChanged;
            InitializeComponent();
        }

        public string MediaInfoText
        {
            get => _mediaInfoText;
            set => SetAndNotifyProperty(ref _mediaInfoText, value);
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                // Per property initialization
                case "StreamInfo":
                    if (StreamInfo.ChildTabs != null && StreamInfo.ChildTabs.Count > 0)
                    {
                        InitializeMultiSelectControls();
                    }
                    else
                    {
                        InitializeControls();
                    }

                    break;
            }
        }

        private void InitializeMultiSelectControls()
        {
            string mediaInfoText = string.Empty;

            // Each child must be a MediaInfoPage because the foreach casts every item; texts are
            // joined in list order, each followed by CRLF, so children "A" and "B" give
            // "A\r\nB\r\n".
            foreach (MediaInfoPage child in StreamInfo.ChildTabs)
            {
                mediaInfoText += child.MediaInfoText;
                mediaInfoText += "\r\n";
            }
            MediaInfoText = mediaInfoText;
        }
        private void InitializeControls()
        {
            // The debug flag is forwarded to GetMediaInfo together with the stream's file name.
            _properties.ShowDebugInfo(out bool debugInfo);
            _properties.GetMediaInfo(StreamInfo.FileName, out string text, debugInfo);

            MediaInfoText = text + System.Environment.NewLine;
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            if (textBlock == null)
            {
                return;
            }

            FormatUserFriendlyText(MediaInfoText, ref textBlock);
        }

        /// <summary>
        /// Every input line, empty ones included, is followed by a LineBreak, and the TextBlock's
        /// inlines are replaced in one step; a null text yields no inlines, so the block is simply
        /// cleared.
        /// </summary>
        private void FormatUserFriendlyText(string MediaInfoText, ref TextBlock textBlock)
        {
            var inlines = new List<Inline>();
            var lines = new List<string>();

            var text = MediaInfoText ?? string.Empty;

            var reader = new StringReader(text);

            string line;
            while ((line = reader.ReadLine()) != null)
                lines.Add(line);

            for (int i = 0; i < lines.Count; i++)
            {
                line = lines[i];

                if (line != "")
                {
                    Run run = new Run(line);

                    // Lines with no leading space are bold and use the ActiveColor resource, which
                    // is null if that resource is not a Brush.
                    if (!line.StartsWith(" "))
                    {
                        run.Foreground = Resources["ActiveColor"] as Brush;
                        run.FontWeight = FontWeights.Bold;
                    }

                    else if (line.StartsWith("  ") && !line.StartsWith("    "))
                    {
                        // Lines indented by two or three spaces are bold only when the next line
                        // is indented by four or more, e.g. "  Video" above "    Width: 1920" is
                        // bold; the last line has no next line and stays plain.
                        string next = i + 1 < lines.Count ? lines[i + 1] : null;
                        if (next != null && next.StartsWith("    "))
                            run.FontWeight = FontWeights.Bold;
                    }

                    inlines.Add(run);
                }
                inlines.Add(new LineBreak());
            }

            textBlock.Inlines.Clear();
            textBlock.Inlines.AddRange(inlines);
        }

        /// <summary>
        /// After InitializeControls the text already ends with a newline, so the result ends with
        /// two.
        /// </summary>
        public override string CopyToClipboard()
        {
            string clipboard = "";
            clipboard += MediaInfoText;
            clipboard += System.Environment.NewLine;
            return clipboard;
        }
    }

    public class BindableTextBlock : TextBlock
    {
        /// <summary>
        /// A string dependency property on this TextBlock subclass, defaulting to an empty string;
        /// its metadata registers no change callback.
        /// </summary>
        public static readonly DependencyProperty BindInlinesProperty =
            DependencyProperty.Register(
                nameof(BindInlines),
                typeof(string),
                typeof(BindableTextBlock),
                new PropertyMetadata(string.Empty));

        public string BindInlines
        {
            get { return (string)GetValue(BindInlinesProperty); }
            set { SetValue(BindInlinesProperty, value); }
        }
    }
}
