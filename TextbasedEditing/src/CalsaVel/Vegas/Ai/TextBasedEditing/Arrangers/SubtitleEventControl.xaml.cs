/*
 * A WPF panel that lists transcribed subtitle events and turns them into subtitles. It regroups
 * the words of each event using the character slider and the one- or two-line choice, and lets a
 * word be edited in place. The list can be exported as an SRT, SUB or plain-text file, or written
 * onto a video track as titles-and-text generator events. Those events are styled from the panel's
 * own font, colour and position controls when the first preset entry ("Custom") is selected, or
 * from a generator preset otherwise. Every path reads the shared subtitleEventList, which the
 * constructor sorts by track number and then by start.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using log4net;
using File = System.IO.File;

namespace CalsaVel.Vegas.Ai.TextBasedEditing.Arrangers
{
    /// <summary>
    /// Interaction logic for SubtitleEvent.xaml
    /// </summary>
    public partial class SubtitleEventControl : UserControl, IDisposable
    {
        public ObservableCollection<SubtitleEvent.SubtitleWordItem> SubtitleWordList = new ObservableCollection<SubtitleEvent.SubtitleWordItem>();
        /// <summary>
        /// The one collection that the panel displays, the export writes and AddSubtitlesOnTrack
        /// turns into events; RemoveSubtitleEvent prunes it in place.
        /// </summary>
        public ObservableCollection<SubtitleEvent.SubtitleEventItem> subtitleEventList = new ObservableCollection<SubtitleEvent.SubtitleEventItem>();
        /// <summary>
        /// Unique ID of the titles-and-text generator, looked up both when filling the preset list
        /// and when creating subtitle media.
        /// </summary>
        private static readonly string TITLES_TEXT_FX = "{Svfx:com.vegascreativesoftware:titlesandtext}";

        /// <summary>
        /// The text a word had before inline editing began, so Escape can put it back. It is
        /// static, so all instances of this control share one value.
        /// </summary>
        private static string _currentWord;

        /// <summary>
        /// True while the slider thumb is being dragged; it makes ValueChanged update only the
        /// label and leaves the regrouping to DragCompleted.
        /// </summary>
        private bool dragStarted;


        public void Dispose()
        {
        }

        /// <summary>
        /// Localized captions are read once through LRZ when the control is built and never change
        /// afterwards.
        /// </summary>
        public string TopLabel { get; } = ArrangersUserControl.LRZ("Label.Top");
        public string MiddleLabel { get; } = ArrangersUserControl.LRZ("Label.Middle");
        public string BottomLabel { get; } = ArrangersUserControl.LRZ("Label.Bottom");

        public string RightLabel { get; } = ArrangersUserControl.LRZ("Label.Right");
        public string CenterLabel { get; } = ArrangersUserControl.LRZ("Label.Center");
        public string LeftLabel { get; } = ArrangersUserControl.LRZ("Label.Left");

        public string TitlePreset { get; } = ArrangersUserControl.LRZ("Button.CustomPresetExpander");

        public string MaxCharacterValue { get; } = ArrangersUserControl.LRZ("Label.MaxCharacterValue");

        public string SingleLineText { get; } = ArrangersUserControl.LRZ("RadioButton.SingleLine");
        public string TwoLinesText { get; } = ArrangersUserControl.LRZ("RadioButton.TwoLines");
        public string ExportTitleText { get; } = ArrangersUserControl.LRZ("Button.ExportTitle");
        public string ExportTitleSrtText { get; } = ArrangersUserControl.LRZ("Button.ExportSRT");

        public SubtitleEventControl()
        {
            InitializeComponent();
            // The panel is given this same collection, and WPF item controls show a collection
            // through its default view, so these sort descriptions order the displayed events.
            CollectionView itemSourceList = (CollectionView)CollectionViewSource.GetDefaultView(subtitleEventList);
            // Events are ordered by TrackNr and then by SortableStart. A later Refresh applies the
            // order again after the word lists are rebuilt.
            itemSourceList.SortDescriptions.Add(new SortDescription("TrackNr", ListSortDirection.Ascending));
            itemSourceList.SortDescriptions.Add(new SortDescription("SortableStart", ListSortDirection.Ascending));

            SubtitleEventPanel.ItemsSource = subtitleEventList;
            IsVisibleChanged += SubtitleEvent_IsVisibleChanged;
        }

       

        private void SubtitleEvent_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            

            if (IsVisible)
            {
                // Each time the panel becomes visible, the parent control refreshes its contents.
                // Nothing happens when it is hidden.
                ArrangersUserControl.ArrangersUserControlInstance.UpdateFullUserControls();
            }
        }

        public void SetPresets(Vegas vegas)
        {
            // The preset box is rebuilt from scratch. Index 0 is always the localized "Custom"
            // entry, and the selection handler and AddSubtitlesOnTrack both read index 0 as the
            // custom-settings mode.
            Combobox_Preset.Items.Clear();
            PlugInNode colorsGenerator = vegas.Generators.FindChildByUniqueID(TITLES_TEXT_FX);
            Combobox_Preset.Items.Add(ArrangersUserControl.LRZ("Preset.Name.Custom"));
            try
            {
                // If the generator is not found, colorsGenerator is null, so this line throws. The
                // empty catch then leaves only the Custom entry, with no selection set and no font
                // chosen.
                for (int i = 0; i < colorsGenerator.Presets.Count; i++)
                {
                    EffectPreset preset = colorsGenerator.Presets[i];
                    Combobox_Preset.Items.Add(preset);
                }
                Combobox_Preset.SelectedIndex = 0;

                PropertyInfo[] colorInfo = typeof(System.Windows.Media.Colors).GetProperties();
                int index = 0;
                // Selects the first font whose Source is exactly "Arial" as the default. If none
                // matches, the font selection stays unchanged.
                foreach (System.Windows.Media.FontFamily x in ComboBox_FontFamily.Items)
                {
                    if (x.Source == "Arial")
                    {
                        ComboBox_FontFamily.SelectedIndex = index;
                        break;
                    }
                    index++;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Rebuilds the word lists with the slider and line settings; the grouping itself is in
        /// SubtitleEvent.FillSubtitleWordList.
        /// </summary>
        public void FillSubtitleWordList()
        {
            // The slider value is rounded with Convert.ToInt32, which rounds halves to even, so
            // 12.5 becomes 12. A null IsChecked counts as single-line.
            SubtitleEvent.FillSubtitleWordList(subtitleEventList, Convert.ToInt32(MaxCharachterSlider.Value), TwoLines.IsChecked.GetValueOrDefault());
            // Refreshing the default view applies the TrackNr and SortableStart sort again to the
            // rebuilt items.
            CollectionViewSource.GetDefaultView(subtitleEventList).Refresh();
        }

        private void WordMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (e.ClickCount == 2)
            {
                // The editor is found by name inside the clicked word's template Grid. If the
                // sender is not a Grid, or has no NameEditor, the click is left unhandled.
                TextBox textBox = (sender as Grid)?.FindName("NameEditor") as TextBox;
                if (textBox != null)
                {
                    // Saves the old text before the editor opens, so NameEditor_KeyDown can
                    // restore it on Escape.
                    _currentWord = textBox.Text;
                    textBox.Visibility = Visibility.Visible;
                    textBox.Focus();
                    textBox.SelectAll();
                    e.Handled = true;
                }
            }
        }

        private void NameEditor_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            // Losing focus only hides the editor. Whatever was typed stays in the TextBox.
            textBox.Visibility = Visibility.Collapsed;
        }

        private void NameEditor_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            textBox.Visibility = Visibility.Collapsed;
        }

        private void NameEditor_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox textBox = sender as TextBox;
            switch (e.Key)
            {
                // Enter closes the editor and keeps the typed text. Marking the key handled stops
                // it from reaching other handlers.
                case Key.Enter:
                    {
                        textBox.Visibility = Visibility.Collapsed;
                        e.Handled = true;
                    }
                    break;
                case Key.Escape:
                    {
                        textBox.Visibility = Visibility.Collapsed;
                        // Escape hides the editor and restores the text saved in _currentWord when
                        // editing began.
                        textBox.Text = _currentWord;
                        e.Handled = true;
                    }
                    break;
            }
        }

        private void MaxCharachterSlider_DragStarted(object sender, DragStartedEventArgs e)
        {
            dragStarted = true;
        }

        private void MaxCharachterSlider_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            // A drag triggers one regroup when it ends, not one per intermediate value.
            FillSubtitleWordList();    
            dragStarted = false;        
        }

        private void MaxCharachterSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // ValueChanged can fire while the control is still loading, for example when XAML sets
            // the initial value. Such changes are ignored.
            if (IsLoaded)
            {
                // The label always shows the current rounded value, even while dragging.
                MaxCharachterValue.Content = Convert.ToInt32(((Slider)sender).Value);
                if (!dragStarted)
                {
                    // Changes made without dragging, such as clicking the track or using the
                    // keyboard, regroup at once.
                    FillSubtitleWordList();
                }
            }
        }

        private void Line_Click(object sender, RoutedEventArgs e)
        {
            // Switching between one and two lines regroups with the new line mode.
            FillSubtitleWordList();
        }


       

        private void ButtonExport_OnClick(object sender, RoutedEventArgs e)
        {
            using (var saveFileDialog = new System.Windows.Forms.SaveFileDialog())
            {
                // The dialog opens in the project's folder when the project path yields one.
                // Otherwise it opens in the user's Documents folder.
                string projectDir = Path.GetDirectoryName(ArrangersUserControl.ArrangersUserControlInstance.vegas.Project.FilePath);
                if (!string.IsNullOrEmpty(projectDir))
                {
                    saveFileDialog.InitialDirectory = projectDir;
                }
                else
                {
                    saveFileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }
                saveFileDialog.Title = ArrangersUserControl.LRZ("Export.Title");
                saveFileDialog.Filter = "SubRip format files (*.srt)|*.srt|DVD Architect Subtitle Script (*.sub)|*.sub|Text files (*.txt)|*.txt";
                saveFileDialog.FilterIndex = 0;
                saveFileDialog.DefaultExt = ".srt";
                saveFileDialog.RestoreDirectory = true;

                if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    string file = Path.GetFullPath(saveFileDialog.FileName);
                    string subtitleLines = "";

                    try
                    {
                        string extension = Path.GetExtension(file);
                        // The format follows the chosen file extension, compared without regard to
                        // case. Any extension other than .srt or .sub produces plain text.
                        if (extension.ToUpper() == ".SRT")
                        {
                            subtitleLines = SubtitleEvent.CreateSubrip(subtitleEventList);
                        }
                        else if (extension.ToUpper() == ".SUB")
                        {
                            subtitleLines = SubtitleEvent.CreateDVDAsubScript(subtitleEventList);
                        }
                        else
                        {
                            subtitleLines = SubtitleEvent.CreateSubtitlesAsText(subtitleEventList);
                        }

                        // OpenFile opens the selected file for writing and creates it if needed.
                        // The using block disposes the writer, which flushes and closes the file.
                        using (var sw = new StreamWriter(saveFileDialog.OpenFile()))
                        {
                            sw.Write(subtitleLines);
                        }
                    }
                    catch (Exception exc)
                    {
                        // Any failure while building or writing the text is reported to the user
                        // in an error dialog, and nothing more is attempted.
                        HubServices hs = new HubServices { vegas = ArrangersUserControl.ArrangersUserControlInstance.vegas };
                        hs.ShowErrorMessage(exc.Message, "Error");
                    }
                }
            }
        }

        private void ExportTitle_OnClick(object sender, RoutedEventArgs e)
        {
            AddSubtitlesOnTrack(ArrangersUserControl.ArrangersUserControlInstance.vegas);
        }

        private void AddSubtitlesOnTrack(Vegas _vegas)
        {
            // The whole insertion runs inside one UndoBlock, so all created events form a single
            // undo step. An exception anywhere is swallowed by the outer catch.
            using (new UndoBlock(_vegas.Project, ArrangersUserControl.LRZ("Undo.Message.AddSubtitles")))
            {
                try
                {
                    // The subtitle track is fetched or created before either branch runs, so it
                    // exists even when no event is added.
                    VideoTrack subtitleTrack = CreateSubtitlesTrack(_vegas);
                    bool isCustomPresetSelected = Combobox_Preset.SelectedIndex == 0;
                    if (isCustomPresetSelected)
                    {
                        PlugInNode titlesMediaGenerator = _vegas.Generators.FindChildByUniqueID(TITLES_TEXT_FX);
                        using (var richTextBox = new System.Windows.Forms.RichTextBox())
                        {
                            // Custom mode: the words are regrouped into runs by
                            // SplitSubtitleEvents, and each run becomes one generator event styled
                            // from the panel controls.
                            List<List<SubtitleEvent.SubtitleWordItem>> splittedSubtitleEvents = SubtitleEvent.SplitSubtitleEvents(subtitleEventList);
                            foreach (var splittedSubtitleEvent in splittedSubtitleEvents)
                            {
                                // The items of the run are joined with single spaces using their
                                // string form, then trimmed.
                                string subtitleEventStr = string.Join(" ", splittedSubtitleEvent).Trim();
                                // Each run has its own try, so a run that fails is skipped without
                                // an event and the rest still get events. Failures include a bad
                                // font size or no owning event being found.
                                try
                                {
                                    Media _media = new Media(titlesMediaGenerator);
                                    Effect _effect = _media.Generator;
                                    OFXEffect _ofxEffect = _effect.OFXEffect;
                                    if (_ofxEffect != null)
                                    {
                                        SetText(_ofxEffect, richTextBox, subtitleEventStr);
                                        SetTextColor(_ofxEffect);
                                        SetLocation(_ofxEffect);
                                        SetBackgroundColor(_ofxEffect);
                                    }
                                    var _streamsArray = _media.Streams;
                                    var _mediaStream00 = _streamsArray[0];
                                    // Duration runs from the first word's start to the last word's
                                    // end. For example, a first word at 10 s and a last word at 12
                                    // s lasting 0.5 s give 2.5 s.
                                    var time = splittedSubtitleEvent.Last().Word.WordStartTime + splittedSubtitleEvent.Last().Word.WordLength - splittedSubtitleEvent.First().WordStartTime;
                                    // Word times are media times: the owning event's Start minus
                                    // StartWord moves them onto the timeline, as the preset path does.
                                    var owner = subtitleEventList.First(item => item.SubtitleWordList.Contains(splittedSubtitleEvent.First()));
                                    // If the owning event has Start 100 s and StartWord 8 s, a
                                    // first word at 10 s gives 10 + (100 − 8) = 102 s on the
                                    // timeline. First throws when no event holds the word, so that
                                    // run is skipped.
                                    var runStart = splittedSubtitleEvent.First().Word.WordStartTime + (owner.Start - owner.StartWord);
                                    VideoEvent _videoEvent = new VideoEvent(
                                            Timecode.FromNanos(runStart.Nanos),
                                       Timecode.FromNanos(time.Nanos));

                                    // The event must be on a track before its take is added. The
                                    // take points at the first stream of the generated media.
                                    subtitleTrack.Events.Add(_videoEvent);
                                    _videoEvent.Takes.Add(new Take(_mediaStream00));
                                }
                                catch (Exception)
                                {
                                }
                            }
                        }
                    }
                    else
                    {
                        PlugInNode titlesMediaGenerator = _vegas.Generators.FindChildByUniqueID(TITLES_TEXT_FX);
                        // Preset mode: if the selected entry is not an EffectPreset, the method
                        // returns without adding any events. The empty track created above
                        // remains.
                        EffectPreset effectPreset = Combobox_Preset.SelectedItem as EffectPreset;
                        if (effectPreset == null)
                            return;
                        using (var richTextBox = new System.Windows.Forms.RichTextBox())
                        {
                            foreach (SubtitleEvent.SubtitleEventItem itemStorage in subtitleEventList)
                            {
                                // Each event's words are grouped into titles, which are placed in
                                // order of the title's start time.
                                var titleWithWordsList = SubtitleEvent.ExtractTitlesAndWords(itemStorage.SubtitleWordList);
                                titleWithWordsList = titleWithWordsList.OrderBy(titleWithWords => titleWithWords.Title.WordStartTime).ToList();
                                foreach (var titleWithWords in titleWithWordsList)
                                {
                                    string titleWithWordsStr = "";
                                    foreach (var word in titleWithWords.Words)
                                    {
                                        // Words are joined with a trailing space each, and the
                                        // final space is trimmed before use.
                                        titleWithWordsStr += word.Word + " ";
                                    }
                                    try
                                    {
                                        // The media is created from the named preset, so its
                                        // formatting comes from the preset and not from the
                                        // panel's custom controls.
                                        Media _media = new Media(titlesMediaGenerator, effectPreset.Name);
                                        Effect _effect = _media.Generator;
                                        OFXEffect _ofxEffect = _effect.OFXEffect;
                                        if (_ofxEffect != null)
                                        {
                                            SetTextInSelectedPreset(_ofxEffect, richTextBox, titleWithWordsStr.Trim());
                                        }
                                        var _streamsArray = _media.Streams;
                                        var _mediaStream00 = _streamsArray[0];

                                        // Here the event is placed at the title's own start time,
                                        // and its length is the title's end minus its start.
                                        var time = titleWithWords.Title.WordEndTime - titleWithWords.Title.WordStartTime;
                                        VideoEvent _videoEvent = new VideoEvent(
                                                Timecode.FromNanos(titleWithWords.Title.WordStartTime.Nanos),
                                           Timecode.FromNanos(time.Nanos));

                                        subtitleTrack.Events.Add(_videoEvent);
                                        _videoEvent.Takes.Add(new Take(_mediaStream00));
                                    }
                                    catch (Exception)
                                    {
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private static void SetTextInSelectedPreset(OFXEffect ofxEffect, System.Windows.Forms.RichTextBox richTextBox, string text)
        {
            // If the effect has no string parameter named "Text", the preset text is left as it
            // is.
            OFXStringParameter ofxStringParameter = ofxEffect.FindParameterByName("Text") as OFXStringParameter;
            if (ofxStringParameter != null)
            {
                richTextBox.Clear();
                // The preset's RTF is loaded and fully selected so that its font and alignment can
                // be read.
                richTextBox.Rtf = ofxStringParameter.Value;
                richTextBox.SelectAll();
                Font font = richTextBox.SelectionFont;
                System.Windows.Forms.HorizontalAlignment alignment = richTextBox.SelectionAlignment;
                // The text is replaced, and the saved font and alignment are applied to all of it,
                // so the new words keep the preset's look in the RTF written back.
                richTextBox.Clear();
                richTextBox.AppendText(text);
                richTextBox.SelectAll();
                richTextBox.SelectionFont = font;
                richTextBox.SelectionAlignment = alignment;
                ofxStringParameter.Value = richTextBox.Rtf;
            }
        }

         private void SetText(OFXEffect ofxEffect, System.Windows.Forms.RichTextBox richTextBox, string text)
        {
            OFXStringParameter ofxStringParameter = ofxEffect.FindParameterByName("Text") as OFXStringParameter;
            if (ofxStringParameter != null)
            {
                richTextBox.Clear();
                // The plain text is placed first, and the font is then applied to the whole box
                // before its RTF is read back into the parameter.
                richTextBox.AppendText(text);

                System.Windows.Media.FontFamily font = (System.Windows.Media.FontFamily)ComboBox_FontFamily.SelectedItem;
                // The size box is parsed with the current culture. Text that is not a number
                // throws, and the caller's catch skips that run.
                float fontSize = float.Parse(TextBox_FontSize.Text);
                // System.Drawing.FontStyle uses Bold = 1 and Italic = 2. With both toggled on, the
                // value is 3, which is Bold | Italic.
                System.Drawing.FontStyle fontStyle = (System.Drawing.FontStyle)((Button_Bold.IsChecked.Value ? 1 : 0) | (Button_Italic.IsChecked.Value ? 2 : 0));
                richTextBox.Font = new Font(font.Source.ToString(), fontSize, fontStyle);
                ofxStringParameter.Value = richTextBox.Rtf;
            }
        }

        private void SetLocation(OFXEffect ofxEffect)
        {
            OFXDouble2DParameter ofxDouble2DParameter = ofxEffect.FindParameterByName("Location") as OFXDouble2DParameter;
            OFXChoiceParameter ofxChoice = ofxEffect.FindParameterByName("Alignment") as OFXChoiceParameter;
            // Both the Location and Alignment parameters must exist, or the position is left
            // unchanged.
            if (ofxDouble2DParameter != null && ofxChoice != null)
            {
                //strings creates issues vs enums id say
                System.Windows.Controls.ComboBoxItem scbi = (System.Windows.Controls.ComboBoxItem)ComboBox_Vertical.SelectedItem;
                System.Windows.Controls.ComboBoxItem shcbi = (System.Windows.Controls.ComboBoxItem)ComboBox_Horizontal.SelectedItem;
                if (scbi != null && shcbi != null)
                {
                    // The key joins the Tags of the selected vertical and horizontal items, for
                    // example "Top_Left". Each case sets the alignment choice at one index from 0
                    // to 8 and a matching normalized position.
                    switch (string.Format("{0}_{1}", scbi.Tag, shcbi.Tag))
                    {
                        case "Top_Left":
                            ofxChoice.Value = ofxChoice.Choices[0];
                            // Coordinates run from 0 to 1, with Y = 0.9 near the top and 0.1 near
                            // the bottom, keeping a 0.1 margin from the edges.
                            ofxDouble2DParameter.Value = new OFXDouble2D
                            {
                                X = 0.1,
                                Y = 0.9
                            };
                            break;

                        case "Top_Center":
                            ofxChoice.Value = ofxChoice.Choices[1];
                            ofxDouble2DParameter.Value = new OFXDouble2D
                            {
                                X = 0.5,
                                Y = 0.9
                            };
                            break;

                        case "Top_Right":
                            ofxChoice.Value = ofxChoice.Choices[2];
                            ofxDouble2DParameter.Value = new OFXDouble2D
                            {
                                X = 0.9,
                                Y = 0.9
                            };
                            break;

                        case "Middle_Left":
                            ofxChoice.Value = ofxChoice.Choices[3];
                            ofxDouble2DParameter.Value = new OFXDouble2D
                            {
                                X = 0.1,
                                Y = 0.5
                            };
                            break;

                        case "Middle_Center":
                            ofxChoice.Value = ofxChoice.Choices[4];
                            ofxDouble2DParameter.Value = new OFXDouble2D
                            {
                                X = 0.5,
                                Y = 0.5
                            };
                            break;

                        case "Middle_Right":
                            ofxChoice.Value = ofxChoice.Choices[5];
                            ofxDouble2DParameter.Value = new OFXDouble2D
                            {
                                X = 0.9,
                                Y = 0.5
                            };
                            break;

                        case "Bottom_Left":
                            ofxChoice.Value = ofxChoice.Choices[6];
                            ofxDouble2DParameter.Value = new OFXDouble2D
                            {
                                X = 0.1,
                                Y = 0.1
                            };
                            break;

                        default:
                            // Any key not listed, which includes Bottom_Center, gets choice 7 and
                            // the position (0.5, 0.1), centred near the bottom.
                            ofxChoice.Value = ofxChoice.Choices[7];
                            ofxDouble2DParameter.Value = new OFXDouble2D
                            {
                                X = 0.5,
                                Y = 0.1
                            };
                            break;

                        case "Bottom_Right":
                            ofxChoice.Value = ofxChoice.Choices[8];
                            ofxDouble2DParameter.Value = new OFXDouble2D
                            {
                                X = 0.9,
                                Y = 0.1
                            };
                            break;
                    }
                }
            }
        }

        private void SetBackgroundColor(OFXEffect ofxEffect)
        {
        }

        private void SetTextColor(OFXEffect ofxEffect)
        {
            OFXRGBAParameter ofxRGBAParameter = ofxEffect.FindParameterByName("TextColor") as OFXRGBAParameter;
            if (ofxRGBAParameter != null)
            {
                // The text colour's brightness is the mean of its R, G and B channels. For
                // example, 0.2, 0.2 and 0.2 give 0.2, which is at most 0.5 and so gets a white
                // outline. Brighter text gets a black outline.
                double average = (ofxRGBAParameter.Value.R + ofxRGBAParameter.Value.G + ofxRGBAParameter.Value.B) / 3;

                OFXRGBAParameter outlineColorParameter = ofxEffect.FindParameterByName("OutlineColor") as OFXRGBAParameter;
                if (outlineColorParameter != null)
                {
                    if (average <= 0.5) //ist text schwarz?
                    {
                        outlineColorParameter.Value = new OFXColor(1, 1, 1, 1);
                    }
                    else
                    {
                        outlineColorParameter.Value = new OFXColor(0, 0, 0, 1);
                    }
                }

                OFXDoubleParameter OutlineWidthParameter = ofxEffect.FindParameterByName("OutlineWidth") as OFXDoubleParameter;
                if (OutlineWidthParameter != null)
                {
                    // Whenever a TextColor parameter exists, the outline width is set to 4,
                    // whichever outline colour was chosen.
                    OutlineWidthParameter.Value = 4;
                }
            }
        }

        private OFXColor ConvertRGBA(System.Windows.Media.Color color)
        {
            // Each 0–255 channel is scaled to the range 0–1. For example, 128 becomes about 0.502.
            return new OFXColor
            {
                R = color.R / 255.0,
                G = color.G / 255.0,
                B = color.B / 255.0,
                A = color.A / 255.0
            };
        }

        private static VideoTrack CreateSubtitlesTrack(Vegas vegas_)
        {
            string subtitleTrackLabel = ArrangersUserControl.LRZ("Track.SubtitlesFromSpeech");
            // The project's tracks are copied into a List so that Find can search them. The first
            // video track with the localized subtitle name is reused.
            List<Track> tracks = new List<Track>(vegas_.Project.Tracks);
            if (!(tracks.Find(track => track.IsVideo() && track.Name == subtitleTrackLabel) is VideoTrack subtitleTrack))
            {
                // If no such track exists, one is created at index 0, which is the top of the
                // track list, and added to the project.
                subtitleTrack = new VideoTrack(vegas_.Project, 0, subtitleTrackLabel);
                vegas_.Project.Tracks.Add(subtitleTrack);
            }
            return subtitleTrack;
        }

        public void RemoveSubtitleEvent(List<TrackEvent> trackEvents)
        {
            // Despite the name, entries whose EventID is among the given events are kept, and
            // every other entry is removed.
            HashSet<long> eventsIDs = new HashSet<long>(trackEvents.Select(trackEvent => trackEvent.EventID));
            for (var i = 0; i < subtitleEventList.Count; i++)
            {
                var subtitleEvent = subtitleEventList[i];
                // Each EventID must parse as a long. If one does not, the exception stops the loop
                // and leaves the list partly pruned.
                if (!eventsIDs.Contains(long.Parse(subtitleEvent.EventID)))
                {
                    subtitleEventList.RemoveAt(i);
                    // After RemoveAt, the next entry moves into slot i, so i is stepped back to
                    // check that entry too.
                    i--;
                }
            }
        }

        private void Combobox_Preset_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The custom font and position panel is shown only while the first entry ("Custom") is
            // selected.
            if (Combobox_Preset.SelectedIndex == 0)
            {
                Stackpanel_Custom.Visibility = Visibility.Visible;                
            }
            else
            {
                Stackpanel_Custom.Visibility = Visibility.Collapsed;
            }
        }
        private void SubtitleEvent_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                // F1 is marked handled so it goes no further, and the help topic with this ID is
                // opened.
                e.Handled = true;
                ArrangersUserControl.ArrangersUserControlInstance.vegas.ShowContextHelp(37562);
            }
        }
    }
}
