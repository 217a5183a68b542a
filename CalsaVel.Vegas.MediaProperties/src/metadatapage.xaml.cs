/*
 * Shows the metadata text of one stream, or, for a multi-selection, the texts of all child pages
 * joined together. A StreamInfo change notification chooses between fetching via GetMetaData and
 * concatenating the children. The text-changed handler renders the text into a TextBlock with
 * colon-terminated lines in bold, and CopyToClipboard returns the raw text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CalsaVel.Vegas.MediaProperties.Localization;

namespace CalsaVel.Vegas.MediaProperties
{
    public partial class MetaDataPage : MediaStreamPage
    {
        private string _metaDataText;

        public MetaDataPage(IMediaProperties properties)
        {
            _properties = properties;
            DataContext = this;
            PropertyChanged += OnPropertyChanged;
            InitializeComponent();
        }

        public string MetaDataText
        {
            get => _metaDataText;
            set => SetAndNotifyProperty(ref _metaDataText, value);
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
            string metaData = string.Empty;

            // Every child must be a MetaDataPage because the foreach casts each item; each child's
            // text is followed by CRLF, in list order.
            foreach (MetaDataPage child in StreamInfo.ChildTabs)
            {
                metaData += child.MetaDataText;
                metaData += "\r\n";
            }

            MetaDataText = metaData;
        }

        private void InitializeControls()
        {
            _properties.GetMetaData(StreamInfo.FileName, out string text);

            // With CopyToClipboard adding its own newline, this page's copied block ends with a
            // blank line.
            MetaDataText = text + System.Environment.NewLine;
        }

        private void OnTextChanged(object sender, EventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            if (textBlock == null)
            {
                return;
            }

            FormatUserFriendlyText(MetaDataText, ref textBlock);
        }

        /// <summary>
        /// Bolds only lines ending with ":", e.g. "Audio:" is bold and "Title: Demo" is plain;
        /// empty lines add just a LineBreak, and the TextBlock's inlines are replaced in one step.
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
                    if (line.EndsWith(":"))
                    {
                        run.FontWeight = FontWeights.Bold;
                    }
                    inlines.Add(run);
                }
                inlines.Add(new LineBreak());
            }

            textBlock.Inlines.Clear();
            textBlock.Inlines.AddRange(inlines);
        }

        public override string CopyToClipboard()
        {
            string clipboard = "";
            clipboard += MetaDataText;
            clipboard += System.Environment.NewLine;
            return clipboard;
        }
    }
}
