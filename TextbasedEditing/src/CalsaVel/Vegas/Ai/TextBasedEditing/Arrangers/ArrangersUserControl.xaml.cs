/*
 * Shows three views of the timeline's audio events (script, speech and subtitles) and keeps them
 * in step with the host timeline. Host events for event time, event count and event state changes
 * re-arm a one-shot timer. When the timer fires, UpdateFullUserControls queues one rebuild of all
 * three lists on the dispatcher, and an IsBusy flag cleared at ContextIdle priority drops repeated
 * requests. Other handlers mirror the host's auto-ripple preferences, toggle side panels, drive
 * the pause filter slider, and route Undo, Redo and F1 help. A template selector picks how each
 * subtitle word is drawn.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using log4net;

namespace CalsaVel.Vegas.Ai.TextBasedEditing.Arrangers
{
    /// <summary>
    /// Picks a template by WordType: Title gives "TitleItem", Divider gives "DividerItem", and any
    /// other type gives "WordItem". Items that are not SubtitleWordItem get null, which leaves the
    /// choice to WPF's default behaviour.
    /// </summary>
    public class TitleDividerWordDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, System.Windows.DependencyObject container)
        {
            if (item is SubtitleEvent.SubtitleWordItem subtitleWordItem)
                switch (subtitleWordItem.WordType)
                {
                    case SubtitleEvent.Type.Title:
                        return FindResource(container, "TitleItem");
                    case SubtitleEvent.Type.Divider:
                        return FindResource(container, "DividerItem");
                    default:
                        return FindResource(container, "WordItem");
                }

            return null;
        }

        /// <summary>
        /// Resolves the key from the container upward through the element tree and application
        /// resources. FrameworkElement.FindResource throws when the key is not found. The result is
        /// null when the container is not a FrameworkElement or the resource is not a DataTemplate.
        /// </summary>
        private DataTemplate FindResource(System.Windows.DependencyObject container, string resourceKey)
        {
            return (container as FrameworkElement)?.FindResource(resourceKey) as DataTemplate;
        }
    }

    public partial class ArrangersUserControl : UserControl, IDisposable
    {
        /// <summary>
        /// When true, the script view lists only events selected on the timeline. The
        /// ShowSelectedEvents toggle sets it and then requests a rebuild.
        /// </summary>
        public bool ShowOnlySelectedTrackEvents { get; set; } = false;
        /// <summary>
        /// Static but assigned in every constructor, so Logger returns the logger set by the most
        /// recently built instance.
        /// </summary>
        private static log4net.ILog m_log;
        /// <summary>
        /// Debounce timer. It is created disarmed, and each host change re-arms it for
        /// eventTimerDuration milliseconds, so a burst of changes ends in one callback.
        /// </summary>
        private Timer eventTimeChangedTimer;
        /// <summary>
        /// Serializes timer callbacks, which run on thread-pool threads.
        /// </summary>
        private readonly object eventTimeChangedLock = new object();
        /// <summary>
        /// Taken on the UI thread around the three list rebuilds so they run as one unit.
        /// </summary>
        private readonly Object updateFullUserControlsLock = new Object();
        private int eventTimerDuration { get; set; }
        /// <summary>
        /// Set first in the constructor. Methods here and callers elsewhere reach the child
        /// controls through it, so it refers to the last instance built.
        /// </summary>
        public static ArrangersUserControl ArrangersUserControlInstance { get; private set; }
        public Vegas vegas { get; set; }
        public static log4net.ILog Logger => m_log;

        /// <summary>
        /// Only unsubscribes from host events.
        /// </summary>
        public void Dispose()
        {
            RemoveEventHandler();
        }

        public ArrangersUserControl()
        {
            ArrangersUserControlInstance = this;
            InitializeComponent();
            vegas = DomainManager.VegasDomainManager.GetVegas();

            // Used as the timer's due time, which Timer.Change reads as milliseconds.
            eventTimerDuration = vegas.GetPreference(TPreferenceIntType.UIUpdateFrequency);
            SetAutoRippleFromVegas();
            // Both due time and period are Infinite, so nothing fires until a host event arms it.
            eventTimeChangedTimer =
                new Timer(TrackEventTimeChangedCallback, null, Timeout.Infinite, Timeout.Infinite);
            m_log = log4net.LogManager.GetLogger(this.GetType());

            // A one-second timecode yields the project frame rate. The pause slider counts frames:
            // it defaults to one second and allows up to four.
            Timecode fps = Timecode.FromSeconds(1);
            // For example, at 29.97 fps the value rounds to 30 and the maximum of 119.88 rounds to
            // 120.
            ArrangersUserControlInstance.ShowPausesMenuSlider.Value = Math.Round(fps.FrameRate, MidpointRounding.AwayFromZero);
            ArrangersUserControlInstance.ShowPausesMenuSlider.Maximum = Math.Round(fps.FrameRate * 4, MidpointRounding.AwayFromZero);
            AddEventHandler();
        }

        /// <summary>
        /// Copies the host's enable flag onto the toggle button and checks the menu item for the
        /// stored mode. Any mode value that matches no case falls through to AffectedTracks through
        /// the default label.
        /// </summary>
        private void SetAutoRippleFromVegas()
        {
            if (vegas != null)
            {
                var ripple = vegas.GetPreference(TPreferenceBOOLType.AutoRippleEnabled);
                Button_AutoRipple.IsChecked = ripple;
                switch (vegas.GetPreference(TPreferenceUnsignedIntType.AutoRippleMode))
                {
                    case (uint) AutoRippleMode.AffectedTracks:
                    default:
                        MenuItem_AutoRipple_AffectedTracks.IsChecked = true;
                        break;
                    case (uint) AutoRippleMode.AffectedTracksBusMarker:
                        MenuItem_AutoRipple_AffectedTracksBusMarkers.IsChecked = true;
                        break;
                    case (uint) AutoRippleMode.AllTracksBusMarker:
                        MenuItem_AutoRipple_AllTracksBusMarkers.IsChecked = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Shares vegas with the static Arrangers helper before subscribing. Each call adds another
        /// subscription to every event, so calls must pair with RemoveEventHandler.
        /// </summary>
        public void AddEventHandler()
        {
            Arrangers.vegas = vegas;
            vegas.TimeCursorPositionChanged += Vegas_TimeCursorPositionChanged;
            vegas.TrackEventTimeChanged += Vegas_TrackEventTimeChanged;
            vegas.TrackEventCountChanged += VegasTimelineEventHandler;
            vegas.ProjectClosed += VegasProjectClosedEventHandler;
            vegas.RulerFormatChanged += VegasRulerFormatChangedEventHandler;
            vegas.TrackEventStateChanged += VegasTrackEventStateChangedEventHandler;
            vegas.ToolbarChanged += VegasToolbarChangedEventHandler;
            SubtitleEventControl.SetPresets(vegas);
        }

        /// <summary>
        /// Detaches the same seven handlers that AddEventHandler attached.
        /// </summary>
        public void RemoveEventHandler()
        {
            vegas.TimeCursorPositionChanged -= Vegas_TimeCursorPositionChanged;
            vegas.TrackEventTimeChanged -= Vegas_TrackEventTimeChanged;
            vegas.TrackEventCountChanged -= VegasTimelineEventHandler;
            vegas.ProjectClosed -= VegasProjectClosedEventHandler;
            vegas.RulerFormatChanged -= VegasRulerFormatChangedEventHandler;
            vegas.TrackEventStateChanged -= VegasTrackEventStateChangedEventHandler;
            vegas.ToolbarChanged -= VegasToolbarChangedEventHandler;
        }

        /// <summary>
        /// Resetting the due time on every call restarts the wait. With a 100 ms delay, events at
        /// 0, 50 and 90 ms produce a single callback at about 190 ms.
        /// </summary>
        private void UpdateFullUserControlsFromEvent()
        {
            eventTimeChangedTimer.Change(eventTimerDuration, Timeout.Infinite);
        }

        private void Vegas_TrackEventTimeChanged(object sender, EventArgs evt)
        {
            UpdateFullUserControlsFromEvent();
        }

        /// <summary>
        /// Disarms the timer, then calls UpdateFullUserControls, which only queues work on the
        /// dispatcher, so the lock is held briefly.
        /// </summary>
        private void TrackEventTimeChangedCallback(object state)
        {
            lock (eventTimeChangedLock)
            {
                eventTimeChangedTimer.Change(Timeout.Infinite, Timeout.Infinite);
                UpdateFullUserControls();
            }
        }

        /// <summary>
        /// Cursor moves are forwarded at once, without the debounce, together with the speech list.
        /// </summary>
        private void Vegas_TimeCursorPositionChanged(object sender, System.EventArgs e)
        {
            Arrangers.TimeCursorPositionChanged(sender, SpeechEventControl.SpeechEventList);
        }

        private void VegasTimelineEventHandler(object sender, System.EventArgs args)
        {
            UpdateFullUserControlsFromEvent();
        }

        /// <summary>
        /// Swaps in a new disarmed timer, so later re-arms go to the new instance.
        /// </summary>
        private void VegasProjectClosedEventHandler(object sender, System.EventArgs args)
        {
            eventTimeChangedTimer =
                new Timer(TrackEventTimeChangedCallback, null, Timeout.Infinite, Timeout.Infinite);
        }

        /// <summary>
        /// Refreshes only the speech view, without a full rebuild.
        /// </summary>
        private void VegasRulerFormatChangedEventHandler(object sender, System.EventArgs args)
        {
            ArrangersUserControlInstance.SpeechEventControl.Refresh();
        }

        /// <summary>
        /// Toolbar changes can include auto-ripple changes made in the host, so the button and menu
        /// are read again.
        /// </summary>
        private void VegasToolbarChangedEventHandler(object obj, System.EventArgs evt)
        {
            SetAutoRippleFromVegas();
        }

        private void VegasTrackEventStateChangedEventHandler(object obj, System.EventArgs evt)
        {
           UpdateFullUserControlsFromEvent();
        }

        /// <summary>
        /// Rebuilds the speech list from scratch. It returns early while the speech control is
        /// busy, while neither the speech nor the subtitle view is visible, or during playback. A
        /// skipped rebuild leaves the old list in place until the next request. Events with no
        /// stored words are left out.
        /// </summary>
        private void UpdateSpeechEventControl()
        {
            if (SpeechEventControl.IsBusy)
                return;
            if (!ArrangersUserControlInstance.SpeechEventControl.IsVisible
                && !ArrangersUserControlInstance.SubtitleEventControl.IsVisible)
                // Update only if this control is visible
                return;

            if (vegas.Transport.IsPlaying)
                return;

            // Clearing before refilling removes events that no longer exist on the timeline.
            ArrangersUserControlInstance.SpeechEventControl.SpeechEventList.Clear();

            var trackEvents = Arrangers.GetAllAudioEvents();

            foreach (var trackEvent in trackEvents)
            {
                Take activeTake = trackEvent.ActiveTake;
                var wordList = ScriptEvent.GetCustomData(trackEvent);
                if (wordList != null && wordList.Count > 0)
                {
                    // The colour here is looked up by Track.Index directly, while the subtitle
                    // view uses Index - 1.
                    var color = ScriptEventControl.GetTrackColor(trackEvent.Track.Index);
                    var eventStart = global::TimeCode.FromTimecode(trackEvent.Start);
                    var eventEnd = global::TimeCode.FromTimecode(trackEvent.End);
                    var eventOffset = global::TimeCode.FromTimecode(activeTake.Offset);

                    SpeechEventControl.AddSpeechEvent(
                        activeTake.Name,
                        trackEvent.EventID.ToString(),
                        trackEvent.Track.Index, color,
                        eventStart, eventEnd, eventOffset,
                        wordList);
                }
            }

            // Moves focus into the rebuilt control and makes it its own focus scope.
            System.Windows.Input.FocusManager.SetFocusedElement(this, SpeechEventControl);
            System.Windows.Input.FocusManager.SetIsFocusScope(SpeechEventControl, true);
        }
        
        /// <summary>
        /// Builds one script item per audio event that has an active take, after the same busy,
        /// visibility and playback checks. The list is cleared first, so an early return after the
        /// clear would leave it empty.
        /// </summary>
        private void UpdateScriptEventControl()
        {
            try
            {
                if (SpeechEventControl.IsBusy)
                    return;

                if (!ArrangersUserControlInstance.ScriptEventControl.IsVisible)
                    return;

                if (vegas.Transport.IsPlaying)
                    return;

                ArrangersUserControlInstance.ScriptEventControl.ScriptEventList.Clear();

                var trackEvents = Arrangers.GetAllAudioEvents();

                foreach (var trackEvent in trackEvents)
                {
                    Take activeTake = trackEvent.ActiveTake;

                    if (activeTake == null)
                        continue;

                    // When ShowOnlySelectedTrackEvents is false, every event passes this check.
                    if ((!Arrangers.IsTrackEventSelected(trackEvent)
                         && ArrangersUserControlInstance.ShowOnlySelectedTrackEvents))
                        continue;

                    var wordList = ScriptEvent.GetCustomData(trackEvent);
                    // The coverage check runs only for events analyzed at event level. Other
                    // events keep fullAnalyzed set to true.
                    bool isAnalyzed = ScriptEvent.IsAnalyzedOnEventLevel(trackEvent);
                    bool fullAnalyzed = true;
                    if (isAnalyzed)
                    {
                        fullAnalyzed = CheckFullAnalyzed(wordList, trackEvent);
                    }
                    
                    // AnalyzationState depends only on whether words exist. Start is always zero
                    // and End is a length: the event length when analyzed at event level,
                    // otherwise the whole take length. SortableStart carries the timeline position
                    // in nanoseconds for ordering.
                    var newScriptEvent = new ScriptEvent.ScriptEventItem
                    {
                        AnalyzationState = wordList != null && wordList.Count > 0
                            ? ScriptEvent.Analyzation.IsAnalyzed
                            : ScriptEvent.Analyzation.NotAnalyzed,
                        IsFullAnalyzed = fullAnalyzed,
                        End = isAnalyzed ? global::TimeCode.FromTimecode(trackEvent.Length) : global::TimeCode.FromTimecode(activeTake.Length),
                        EventID = trackEvent.EventID,
                        FileName = activeTake.Name,
                        Start = new global::TimeCode(),
                        TrackIndex = trackEvent.Track.Index,
                        WordList = wordList ?? new ObservableCollection<ScriptEvent.WordItem>(),
                        CurrentEventType = isAnalyzed ? ScriptEvent.EventType.TrackEvent : ScriptEvent.EventType.Media,
                        SortableStart = trackEvent.Start.Nanos
                    };
                    
                    ArrangersUserControlInstance.ScriptEventControl.ScriptEventList.Add(newScriptEvent);
            
                    // Each new item is passed through the pause filter right after it is added.
                    ArrangersUserControlInstance.ScriptEventControl.FilterPause(newScriptEvent);
                }

                System.Windows.Input.FocusManager.SetFocusedElement(this, ScriptEventControl);
                System.Windows.Input.FocusManager.SetIsFocusScope(ScriptEventControl, true);
            }
            catch(Exception)
            {

            }
        }

        /// <summary>
        /// Returns true when the words span the visible part of the take, within one frame at
        /// either end. For example, with offset 10 s, length 5 s and a 1/30 s frame, words from
        /// 10.02 s to 14.98 s pass: 10.02 ≤ 10.033, and 14.98 + 0.033 = 15.013 ≥ 15. A missing take
        /// or an empty list gives false.
        /// </summary>
        private Boolean CheckFullAnalyzed(ObservableCollection<ScriptEvent.WordItem> wordList, TrackEvent trackEvent)
        {
            if (trackEvent.ActiveTake == null 
                || wordList.Count == 0)
                return false;

            // Tolerance needed because values are saved with frames and we can get subframes
            global::TimeCode analysisStart = wordList[0].WordStartTime;
            global::TimeCode analysisEnd = wordList[wordList.Count - 1].WordStartTime +
                                           wordList[wordList.Count - 1].WordLength;

            var offset = global::TimeCode.FromTimecode(trackEvent.ActiveTake.Offset);
            var end = offset + global::TimeCode.FromTimecode(trackEvent.Length);
            // The length of one frame at the project rate, converted to the local TimeCode type.
            var frameDuration = global::TimeCode.FromTimecode(Timecode.FromFrames(1));

            return analysisStart <= offset + frameDuration && analysisEnd + frameDuration >= end;
        }

        /// <summary>
        /// Rebuilds subtitle items after the busy, visibility and playback checks. Events that have
        /// words are gathered as timeline ranges in a RangeList, and each range is then mapped into
        /// take time.
        /// </summary>
        private void UpdateSubtitelEventControl()
        {
            if (SpeechEventControl.IsBusy)
                return;

            if (!ArrangersUserControlInstance.SubtitleEventControl.IsVisible)
                return;

            if (vegas.Transport.IsPlaying)
                return;

            ArrangersUserControlInstance.SubtitleEventControl.subtitleEventList.Clear();

            var rangeList = new RangeList();

            var trackEvents = Arrangers.GetAllAudioEvents();

            foreach (var trackEvent in trackEvents)
            {
                var wordList = ScriptEvent.GetCustomData(trackEvent);
                if (wordList != null && wordList.Any())
                {
                    rangeList.Add(new Range(
                        global::TimeCode.FromTimecode(trackEvent.Start),
                        global::TimeCode.FromTimecode(trackEvent.End),
                        trackEvent.EventID.ToString(),
                        trackEvent
                    ));
                }
            }

            foreach (Range range in rangeList)
            {
                // Ranges without a track event are skipped, because the mapping below needs the
                // event start and take offset.
                if (range.TrackEvent == null)
                    continue;
                
                global::TimeCode startWord;
                global::TimeCode endWord;

                // This maps timeline time to media time as range start minus event start plus take
                // offset, and endWord keeps the range's duration. With an event at 20 s, offset 3
                // s and a range from 22 to 25 s: startWord = 22 − 20 + 3 = 5 s and endWord = 25 −
                // 22 + 5 = 8 s.
                startWord = range.Start - global::TimeCode.FromTimecode(range.TrackEvent.Start) +
                            global::TimeCode.FromTimecode(range.TrackEvent.ActiveTake.Offset);
                endWord = range.End - range.Start + startWord;

                ArrangersUserControlInstance.SubtitleEventControl.subtitleEventList.Add(
                    new SubtitleEvent.SubtitleEventItem()
                    {
                        Start = range.Start,
                        End = range.End,
                        StartWord = startWord,
                        EndWord = endWord,
                        EventID = range.TrackEvent.EventID.ToString(),
                        TrackColor = ScriptEventControl.GetTrackColor(range.TrackEvent.Track.Index -
                                                                      1 /* beacuase 0 is reserved for no track event*/),
                        TrackNr = range.TrackEvent.Track.Index,
                        SubtitleWordList = null,
                        SortableStart = range.Start.Nanos
                    }
                );
            }

            // Words are left null above and filled in here, once every item is in the list.
            ArrangersUserControlInstance.SubtitleEventControl.FillSubtitleWordList();

            System.Windows.Input.FocusManager.SetFocusedElement(this, SubtitleEventControl);
            System.Windows.Input.FocusManager.SetIsFocusScope(SubtitleEventControl, true);
        }

        /// <summary>
        /// True from the moment a rebuild is requested until the dispatcher reaches ContextIdle.
        /// </summary>
        public bool IsBusy { get; private set; }

        /// <summary>
        /// Coalesces requests. The first call sets IsBusy and queues two operations: the reset at
        /// ContextIdle and the rebuild at the default Normal priority. Normal outranks ContextIdle,
        /// so the rebuild runs first even though it is queued second, and calls in between return
        /// at once. The views are rebuilt in order: script, speech, subtitles.
        /// </summary>
        internal void UpdateFullUserControls()
        {
            if (IsBusy)
                return;

            IsBusy = true;
            this.Dispatcher.InvokeAsync(() => { IsBusy = false; }, DispatcherPriority.ContextIdle);

            this.Dispatcher.InvokeAsync(() =>
            {
                lock (updateFullUserControlsLock)
                {
                    UpdateScriptEventControl();
                    UpdateSpeechEventControl();
                    UpdateSubtitelEventControl();
                }
            });
        }

        /// <summary>
        /// When checked, the event panel spans one column and the properties panel and divider are
        /// shown. When unchecked, the panel spans all three columns and both are collapsed.
        /// </summary>
        private void ShowSubtitleProperties_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is ToggleButton toggleShow)) return;
            var isVisible = (bool)toggleShow.IsChecked;
            var parent = ArrangersUserControlInstance.SubtitleEventControl;
            Grid.SetColumnSpan(parent.SubtitleEventPanel, isVisible ? 1 : 3);
            parent.SubtitlePropertiesPanel.Visibility = isVisible ? Visibility.Visible : Visibility.Collapsed;
            parent.SubTitleDivider.Visibility = parent.SubtitlePropertiesPanel.Visibility;
        }

        /// <summary>
        /// Cast to uint and exchanged with the host's AutoRippleMode preference, so the values must
        /// match what the host stores.
        /// </summary>
        public enum AutoRippleMode
        {
            AffectedTracks = 33578,
            AffectedTracksBusMarker = 33579,
            AllTracksBusMarker = 33582,
        }

        /// <summary>
        /// Each label is looked up once, when the control is constructed.
        /// </summary>
        public string ViewLabel { get; } = LRZ("Label.View");
        public string TranscriptBoxItem { get; } = LRZ("ComboBoxItem.ScriptItem");
        public string EditingBoxItem { get; } = LRZ("ComboBoxItem.EditingItem");
        public string SubtitlesBoxItem { get; } = LRZ("ComboBoxItem.SubtitlesItem");
        public string AutoRipple_AffectedTracks { get; } = LRZ("AutoRipple.Item.AffectTracks");
        public string AutoRipple_AffectedTracksBusMarkers { get; } = LRZ("AutoRipple.Item.AffectTracksProject");
        public string AutoRipple_AllTracksBusMarkers { get; } = LRZ("AutoRipple.Item.AffectAll");
        public string ShowPausesLongerThan { get; } = LRZ("Checkbox.ShowPausesLongerThan");
        public string ShowFilenameText { get; } = LRZ("Checkbox.ShowFilenameText");
        public string ShowTimecodeText { get; } = LRZ("Checkbox.ShowTimecodeText");

        private void ShowPauses_Checked(object sender, RoutedEventArgs e)
        {
            SpeechEventControl.RefreshPauseFilter();
        }

        private void ShowPauses_Unchecked(object sender, RoutedEventArgs e)
        {
            SpeechEventControl.RefreshPauseFilter();
        }

        /// <summary>
        /// Suppresses filter refreshes while the slider thumb is dragged. DragCompleted then
        /// refreshes once.
        /// </summary>
        private bool dragStarted =false;
        private void ShowPauses_DragStarted(object sender, DragStartedEventArgs e)
        {
            dragStarted = true;
        }

        private void ShowPauses_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            SpeechEventControl?.RefreshPauseFilter();
            dragStarted = false;
        }

        private void ShowPauses_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!(sender is Slider slider)) return;
            // Shows the slider's frame count as timecode; for example, 30 frames at 30 fps gives
            // one second. The cast drops any fractional part of the slider value.
            ShowPausesMenuItem.SetValue(AutomationProperties.AcceleratorKeyProperty, global::TimeCode.FromTimecode(Timecode.FromFrames((long) slider.Value)).ToString());
            if (!dragStarted)
            {
                SpeechEventControl?.RefreshPauseFilter();
            }
        }

        private void ShowNames_Click(object sender, RoutedEventArgs e)
        {
            SpeechEventControl.ShowNames();
        }

        private void ShowTimecodes_Click(object sender, RoutedEventArgs e)
        {
            SpeechEventControl.ShowTimeCodes();
        }

        /// <summary>
        /// Writes the flag to the host preference, then asks the host to refresh its UI.
        /// </summary>
        private void Button_AutoRipple_OnClick(object sender, RoutedEventArgs e)
        {
            var ripple = Button_AutoRipple.IsChecked.Value;
            vegas.SetPreference(TPreferenceBOOLType.AutoRippleEnabled, ripple);
            vegas.UpdateUI_Ex();
        }

        /// <summary>
        /// Each mode item checks itself, stores its enum value as the host preference and refreshes
        /// the host UI.
        /// </summary>
        private void MenuItem_AutoRipple_AffectedTracks_OnClick(object sender, RoutedEventArgs e)
        {
            MenuItem_AutoRipple_AffectedTracks.IsChecked =  true;
            vegas.SetPreference(TPreferenceUnsignedIntType.AutoRippleMode, (uint) AutoRippleMode.AffectedTracks);
            vegas.UpdateUI_Ex();
        }
        
        private void MenuItem_AutoRipple_AffectedTracksBusMarkers_OnClick(object sender, RoutedEventArgs e)
        {
            MenuItem_AutoRipple_AffectedTracksBusMarkers.IsChecked =  true;
            vegas.SetPreference(TPreferenceUnsignedIntType.AutoRippleMode, (uint) AutoRippleMode.AffectedTracksBusMarker);
            vegas.UpdateUI_Ex();
        }
        
        private void MenuItem_AutoRipple_AllTracksBusMarkers_OnClick(object sender, RoutedEventArgs e)
        {
            MenuItem_AutoRipple_AllTracksBusMarkers.IsChecked =  true;
            vegas.SetPreference(TPreferenceUnsignedIntType.AutoRippleMode, (uint) AutoRippleMode.AllTracksBusMarker);
            vegas.UpdateUI_Ex();
        }
        
        /// <summary>
        /// Hands the localization lookup on to Arrangers.
        /// </summary>
        public static string LRZ(string title)
        {
            return Arrangers.LRZ(title);
        }

        /// <summary>
        /// Handling F1 in the preview phase marks it handled before it reaches child controls. It
        /// then opens the host's context help for that topic id.
        /// </summary>
        private void ArrangersUserControl_OnPreviewKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key != Key.F1) return;
            e.Handled = true;
            ArrangersUserControlInstance.vegas.ShowContextHelp(37562);
        }

        private void Command_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Commands are matched by their Text string. Any command other than "Undo" or "Redo"
            // is ignored.
            RoutedUICommand rounercommand = e.Command as RoutedUICommand;
            switch (rounercommand?.Text)
            {
                case "Undo":
                    this.vegas.Project.Undo();
                    break;
                case "Redo":
                    this.vegas.Project.Redo();
                    break;
            }
        }

        /// <summary>
        /// Sets the filter flag before requesting the rebuild that reads it.
        /// </summary>
        private void Button_ShowSelectedEvents_OnChecked(object sender, RoutedEventArgs e)
        {
            this.ShowOnlySelectedTrackEvents = true;
            this.UpdateFullUserControls();
        }

        private void Button_ShowSelectedEvents_OnUnchecked(object sender, RoutedEventArgs e)
        {
            this.ShowOnlySelectedTrackEvents = false;
            this.UpdateFullUserControls();
        }

        /// <summary>
        /// Opening the panel narrows the script panel to one column. Closing it first resets the
        /// find-and-replace control, then widens the script panel to three columns and hides the
        /// properties panel and divider.
        /// </summary>
        private void ShowFindAndReplace_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as ToggleButton).IsChecked.GetValueOrDefault())
            {
                Grid.SetColumnSpan(this.ScriptEventControl.ScriptEventPanel, 1);
                this.ScriptEventControl.ScriptPropertiesPanel.Visibility =
                    System.Windows.Visibility.Visible;
                this.ScriptEventControl.ScriptDivider.Visibility =
                    System.Windows.Visibility.Visible;
            }
            else
            {
                this.ScriptEventControl.FindAndReplaceControl.ResetAll();
                Grid.SetColumnSpan(this.ScriptEventControl.ScriptEventPanel, 3);
                this.ScriptEventControl.ScriptPropertiesPanel.Visibility =
                    System.Windows.Visibility.Collapsed;
                this.ScriptEventControl.ScriptDivider.Visibility =
                    System.Windows.Visibility.Collapsed;
            }
        }
    }
}
