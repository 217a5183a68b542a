/*
 * Shows the words of analyzed audio events as entries sorted by track number, and turns clicks and
 * context-menu commands on a word into selections and timeline edits through the static
 * SpeechEvent helpers. AddSpeechEvent builds an entry from a word list and then re-applies the
 * pause filter. ShowNames, ShowTimeCodes and RefreshPauseFilter copy toggle states from the shared
 * ArrangersUserControl instance onto every entry. Word handlers first find the owning entry by
 * searching each entry's word list, then select a time range. Menu commands run with IsBusy set
 * and end with a full refresh of the arranger's controls, except Copy and SelectAll, which return
 * before it.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace CalsaVel.Vegas.Ai.TextBasedEditing.Arrangers
{
    /// <summary>
    /// Editing view: the words of every analyzed audio event. Selected words are cut, copied,
    /// pasted, deleted or split on the timeline through the word's context menu.
    /// </summary>
    public partial class SpeechEventControl : UserControl
    {
        /// <summary>
        /// Display order comes from the TrackNr sort on the default view, not from the order in
        /// which entries are added.
        /// </summary>
        public ObservableCollection<SpeechEvent.SpeechEventItem> SpeechEventList { get; } = new ObservableCollection<SpeechEvent.SpeechEventItem>();

        /// <summary>True while a timeline edit runs; the views skip refreshes meanwhile.</summary>
        public bool IsBusy { get; private set; }

        public SpeechEventControl()
        {
            InitializeComponent();
            // The sort is placed on the collection's default view, which the ItemsSource
            // assignment below displays, so entries appear by ascending TrackNr.
            CollectionView itemSourceList = (CollectionView)CollectionViewSource.GetDefaultView(SpeechEventList);
            itemSourceList.SortDescriptions.Add(new SortDescription("TrackNr", ListSortDirection.Ascending));
            SpeechEventPanel.ItemsSource = SpeechEventList;
            // Only a change to visible triggers the full arranger refresh; the null check skips it
            // when no arranger instance exists.
            IsVisibleChanged += (sender, e) =>
            {
                if (IsVisible)
                    ArrangersUserControl.ArrangersUserControlInstance?.UpdateFullUserControls();
            };
        }

        /// <summary>
        /// Unlike the visibility handler, the members that use this property dereference it without
        /// a null check.
        /// </summary>
        private static ArrangersUserControl Arranger => ArrangersUserControl.ArrangersUserControlInstance;

        public void AddSpeechEvent(string name, string eventId, int trackIndex, SolidColorBrush trackColor, TimeCode start, TimeCode end, TimeCode offset, ObservableCollection<ScriptEvent.WordItem> wordList)
        {
            // The show flags copy the arranger's current nullable IsChecked states, so a new entry
            // matches the existing ones.
            var speechEvent = new SpeechEvent.SpeechEventItem
            {
                FileName = name,
                EventID = eventId,
                TrackNr = trackIndex,
                TrackColor = trackColor,
                InPoint = start,
                OutPoint = end,
                Offset = offset,
                EventWordList = new ObservableCollection<SpeechEvent.EventWordItem>(),
                ShowNames = Arranger.ShowNames.IsChecked,
                ShowTimecodes = Arranger.ShowTimecodes.IsChecked
            };
            // The word list is filled before the entry is added, so the pause filter below already
            // sees its words.
            SpeechEvent.AddWordsToEventWordList(speechEvent, wordList);
            SpeechEventList.Add(speechEvent);
            // Re-applies the filter to every entry, not only the new one.
            RefreshPauseFilter();
        }

        /// <summary>Redraws the entries, e.g. their timecodes after the ruler format changed.</summary>
        public void Refresh()
        {
            CollectionViewSource.GetDefaultView(SpeechEventList).Refresh();
        }

        /// <summary>
        /// Pauses show only with the pause toggle on and when longer than the slider's frames.
        /// </summary>
        public void RefreshPauseFilter()
        {
            bool showPauses = Arranger.Button_ShowPauses.IsChecked == true;
            // The slider value is truncated to whole frames before it is converted to nanos.
            long minimum = Timecode.FromFrames((long)Arranger.ShowPausesMenuSlider.Value).Nanos;
            // Non-pause words are always visible. A pause is shown only when the toggle is on and
            // it is strictly longer than the minimum: with the slider at 10 frames, a 10-frame
            // pause stays hidden and an 11-frame pause shows.
            foreach (SpeechEvent.SpeechEventItem speechEvent in SpeechEventList)
                foreach (SpeechEvent.EventWordItem word in speechEvent.EventWordList)
                    word.IsPauseVisible = !word.Word.IsPause || (showPauses && word.WordLength.Nanos > minimum);
        }

        public void ShowNames()
        {
            foreach (SpeechEvent.SpeechEventItem speechEvent in SpeechEventList)
                speechEvent.ShowNames = Arranger.ShowNames.IsChecked;
        }

        public void ShowTimeCodes()
        {
            foreach (SpeechEvent.SpeechEventItem speechEvent in SpeechEventList)
                speechEvent.ShowTimecodes = Arranger.ShowTimecodes.IsChecked;
        }

        private SpeechEvent.SpeechEventItem FindEvent(SpeechEvent.EventWordItem word)
        {
            // Linear search with Contains over every entry's word list; returns null when no
            // listed entry holds the word.
            return SpeechEventList.FirstOrDefault(speechEvent => speechEvent.EventWordList.Contains(word));
        }

        /// <summary>
        /// A click selects the word; with Shift the selection runs from the first selected word
        /// of the same event to this one.
        /// </summary>
        private void Word_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Senders whose DataContext is not a word item are ignored.
            if (!((sender as FrameworkElement)?.DataContext is SpeechEvent.EventWordItem word))
                return;
            SpeechEvent.SpeechEventItem speechEvent = FindEvent(word);
            if (speechEvent == null)
                return;
            // The Shift anchor is the first selected word in list order within this entry. The
            // range spans the outer bounds of the anchor and the clicked word, so an anchor at
            // 2–2.5 s and a click at 1–1.3 s select 1–2.5 s.
            SpeechEvent.EventWordItem first = speechEvent.EventWordList.FirstOrDefault(item => item.IsSelected);
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) && first != null)
            {
                TimeCode from = first.WordStartTime < word.WordStartTime ? first.WordStartTime : word.WordStartTime;
                TimeCode to = first.WordEndTime > word.WordEndTime ? first.WordEndTime : word.WordEndTime;
                SpeechEvent.SelectAllInBetweenInOut(speechEvent, from, to, SpeechEventList);
            }
            else
            {
                SpeechEvent.SelectAllInBetweenInOut(speechEvent, word.WordStartTime, word.WordEndTime, SpeechEventList);
            }
            // Marks the click as handled so it does not route further.
            e.Handled = true;
        }

        private void WordMenu_Click(object sender, RoutedEventArgs e)
        {
            if (!((sender as FrameworkElement)?.DataContext is SpeechEvent.EventWordItem word))
                return;
            SpeechEvent.SpeechEventItem speechEvent = FindEvent(word);
            if (speechEvent == null)
                return;
            // A command invoked on an unselected word first makes that word the selection, so the
            // command acts on it rather than on an older selection.
            if (!word.IsSelected)
                SpeechEvent.SelectAllInBetweenInOut(speechEvent, word.WordStartTime, word.WordEndTime, SpeechEventList);

            // The finally block clears IsBusy even if an edit throws, and the full refresh runs
            // only after it is cleared.
            IsBusy = true;
            try
            {
                // The menu item's Tag picks the command; an unknown tag does nothing but still
                // leads to the full refresh.
                switch ((sender as FrameworkElement).Tag as string)
                {
                    case "Cut":
                        // The flag is true for Cut and false for Delete.
                        SpeechEvent.PerformCutOrDelete(speechEvent, true);
                        break;
                    case "Delete":
                        SpeechEvent.PerformCutOrDelete(speechEvent, false);
                        break;
                    case "Copy":
                        SpeechEvent.PerformCopy(speechEvent);
                        // Returning here still clears IsBusy through finally, but skips the full
                        // refresh.
                        return;
                    case "Paste":
                        SpeechEvent.PerformPaste(speechEvent);
                        break;
                    case "Split":
                        Vegas vegas = Arranger.vegas;
                        // The split is one undo step. The position is the word start minus the
                        // entry's Offset: a word at 12 s with an Offset of 10 s is passed as 2 s.
                        using (new UndoBlock(vegas.Project, ArrangersUserControl.LRZ("Undo.Message.Split")))
                            SpeechEvent.SplitTrackEvent(SpeechEvent.GetTrackEventByID(speechEvent.EventID), word.WordStartTime - speechEvent.Offset, vegas);
                        break;
                    case "SelectAll":
                        // Selects from Offset to Offset plus the event length: InPoint 5 s,
                        // OutPoint 8 s and Offset 2 s select 2–5 s.
                        SpeechEvent.SelectAllInBetweenInOut(speechEvent, speechEvent.Offset, speechEvent.Offset + (speechEvent.OutPoint - speechEvent.InPoint), SpeechEventList);
                        return;
                }
            }
            finally
            {
                IsBusy = false;
            }
            Arranger.UpdateFullUserControls();
        }
    }
}
