/*
 * Shows timeline events as lists of transcript words with selection state, and carries out copy,
 * cut, delete and paste on the project timeline from the words the user selected. Selection
 * helpers set IsSelected and the first and last cut markers. The edit methods gather the selected
 * words, turn their start and end times into event-relative boundaries, find the track event by
 * its ID and split, move or remove events inside an undo block. Copy and cut write the shared
 * static copiedEvents, and paste reads it, so paste does nothing until a copy or cut has run.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text.Json;
using System.Windows.Media;

namespace CalsaVel.Vegas.Ai.TextBasedEditing.Arrangers

{
    /// <summary>
    /// Holds no instance state: it groups the view models for events and words with the static
    /// helpers that edit the timeline through them.
    /// </summary>
    [Serializable]
    public class SpeechEvent
    {
        /// <summary>
        /// One transcript word inside a speech event, holding the source word with its start, end
        /// and length, plus selection flags that raise PropertyChanged so bound views update.
        /// </summary>
        public class EventWordItem : INotifyPropertyChanged
        {
            private bool _isSelected;
            private bool _IsFirstSelectedItem;
            private bool _IsLastSelectedItem;
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            public ScriptEvent.WordItem Word { get; set; }
            public TimeCode WordLength { get; set; }
            public TimeCode WordStartTime { get; set; }
            public TimeCode WordEndTime { get; set; }
            public bool IsHalfWord { get; set; }
            /// <summary>
            /// Notifies on every set, even when the value is unchanged, unlike IsPauseVisible and
            /// IsFirstSelectedItem, which notify only on a real change.
            /// </summary>
            public bool IsSelected
            {
                get => _isSelected;
                set
                {
                    _isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }

            /// <summary>
            /// Starts true; SetCutMarker only considers words whose pause is visible, so setting
            /// this to false keeps a word from getting a cut marker.
            /// </summary>
            private bool _isPauseVisible = true;
            public bool IsPauseVisible
            {
                get => _isPauseVisible;
                set
                {
                    if (value != _isPauseVisible)
                    {
                        _isPauseVisible = value;
                        OnPropertyChanged(nameof(IsPauseVisible));
                    }
                }
            }
            public bool IsFirstSelectedItem
            {
                get => _IsFirstSelectedItem; set
                {
                    if (value != _IsFirstSelectedItem)
                    {
                        _IsFirstSelectedItem = value;
                        OnPropertyChanged(nameof(IsFirstSelectedItem));
                    }
                }
            }

            /// <summary>
            /// Notifies on every set; SetCutMarker leaves this false when the first and last
            /// selected word are the same item.
            /// </summary>
            public bool IsLastSelectedItem
            {
                get
                {
                    return _IsLastSelectedItem;
                }
                set
                {
                    _IsLastSelectedItem = value;
                    OnPropertyChanged(nameof(IsLastSelectedItem));
                }
            }
            /// <summary>
            /// Each menu label is looked up once, when the item is constructed, from the key passed
            /// to Arrangers.LRZ.
            /// </summary>
            public string MenuSplitText { get; } = Arrangers.LRZ("MenuItem.Split");
            public string MenuDeleteText { get; } = Arrangers.LRZ("MenuItem.Delete");
            public string MenuSelectAllText { get; } = Arrangers.LRZ("MenuItem.SelectParagraph");
            public string MenuCutText { get; } = Arrangers.LRZ("MenuItem.Cut");
            public string MenuCopyText { get; } = Arrangers.LRZ("MenuItem.Copy");
            public string MenuPasteText { get; } = Arrangers.LRZ("MenuItem.Paste");
        }
        /// <summary>
        /// Clipboard snapshot with everything PerformPaste needs to rebuild events: the source
        /// media, the track indices for each stream, the timing of the copied range and its words.
        /// </summary>
        public class CopyEvent
        {
            public bool HasVideo { get; set; }
            public bool HasAudio { get; set; }
            /// <summary>
            /// Holds int.MinValue when the copied event had no video part; PerformPaste only reads
            /// it when HasVideo is true.
            /// </summary>
            public int VideoTrackNumber { get; set; }
            public int AudioTrackNumber { get; set; }
            public Media Media { get; set; }
            public TimeCode Offset { get; set; }
            public TimeCode Length { get; set; }
            public TimeCode StartTime { get; set; }
            public ObservableCollection<ScriptEvent.WordItem> WordList { get; set; }
        }
        /// <summary>
        /// Shared clipboard, written by CreateCopyEvent and by a cut and read by PerformPaste; it
        /// stays null until the first copy or cut, and each new one replaces the previous contents.
        /// </summary>
        public static CopyEvent copiedEvents;
        /// <summary>
        /// One timeline event as shown in the transcript view; EventID is the event's numeric ID
        /// kept as a string and resolved by GetTrackEventByID.
        /// </summary>
        public class SpeechEventItem : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            private bool _showNames = true;
            private bool _showTimecodes = true;

            public string FileName { get; set; }
            public string EventID { get; set; }
            public int TrackNr { get; set; }
            // a SolidColorBrush (object keeps the model free of WPF types)
            public object TrackColor { get; set; }
            public TimeCode InPoint { get; set; }
            public TimeCode OutPoint { get; set; }
            public TimeCode Offset { get; set; }
            public ObservableCollection<EventWordItem> EventWordList { get; set; }
            public bool ShowNames
            {
                get => _showNames;
                set
                {
                    _showNames = value;
                    OnPropertyChanged(nameof(ShowNames));
                }
            }
            public bool ShowTimecodes
            {
                get => _showTimecodes;
                set
                {
                    _showTimecodes = value;
                    OnPropertyChanged(nameof(ShowTimecodes));
                }
            }
        }
        /// <summary>
        /// Fills copiedEvents from the event's active take and its group. For a grouped event each
        /// member marks video or audio and records its track index, so if several members share a
        /// type the last one wins; the word list is always read from the passed event itself.
        /// Length is selectionEnd minus selectionStart, e.g. 2 s to 5 s gives Length 3 s and Offset
        /// and StartTime 2 s.
        /// </summary>
        public static void CreateCopyEvent(TrackEvent trackEvent, TimeCode selectionStart, TimeCode  selectionEnd)
        {

            // A null event leaves the previous clipboard contents in place.
            if (trackEvent == null)
            {
                return;
            }

            bool hasVideo = false;
            bool hasAudio = false;
            // int.MinValue marks a stream type the event does not have.
            int AudioTrackNumber = int.MinValue;
            int VideoTrackNumber = int.MinValue;
            ObservableCollection<ScriptEvent.WordItem> wordList = null;

            if (trackEvent.IsGrouped)
            {
                foreach (var groupEvent in trackEvent.Group)
                {
                    if (groupEvent.IsVideo())
                    {
                        hasVideo = true;
                        VideoTrackNumber = groupEvent.Track.Index;
                    }

                    if (groupEvent.IsAudio())
                    {
                        hasAudio = true;
                        AudioTrackNumber = groupEvent.Track.Index;
                        wordList = ScriptEvent.GetCustomData(trackEvent);
                    }
                }
            }
            else if(trackEvent.IsAudio())
            {
                hasAudio = true;
                AudioTrackNumber = trackEvent.Track.Index;
                wordList = ScriptEvent.GetCustomData(trackEvent);
            }

            copiedEvents = new CopyEvent()
            {
                Media = trackEvent.ActiveTake.Media,
                HasAudio = hasAudio,
                HasVideo = hasVideo,
                AudioTrackNumber = AudioTrackNumber,
                VideoTrackNumber = VideoTrackNumber,
                Length = selectionEnd - selectionStart,
                Offset = selectionStart,
                StartTime = selectionStart,
                WordList = wordList

            };

        }
        /// <summary>
        /// Copies the span from the start of the first selected word to the end of the last one,
        /// taking words in list order. If no event matches the ID, CreateCopyEvent gets null and
        /// leaves the clipboard unchanged.
        /// </summary>
        public static void PerformCopy(SpeechEvent.SpeechEventItem speechEvent)
        {
            List<EventWordItem> selectedItems = new List<EventWordItem>();
            foreach (SpeechEvent.EventWordItem eventWordItem in speechEvent.EventWordList)
            {
                if (eventWordItem.IsSelected)
                {
                    selectedItems.Add(eventWordItem);
                }
            }
            if (selectedItems.Any())
            {
                Vegas vegas = DomainManager.VegasDomainManager.GetVegas();
                var trackEvent = GetTrackEventByID(speechEvent.EventID);
                using (new UndoBlock(vegas.Project, "Textbased Editing: Copy"))
                {
                    var first = selectedItems.First().WordStartTime;
                    var last = selectedItems.Last().WordEndTime;
                    CreateCopyEvent(trackEvent, first, last);
                }
            }
        }
        /// <summary>
        /// Inserts the clipboard at the start of the first selected word. It first opens a gap as
        /// long as the clipboard, either by moving the later part of the event or by letting the
        /// project insert time when ripple editing is on, then adds new video and audio events in
        /// that gap and groups them.
        /// </summary>
        public static void PerformPaste(SpeechEvent.SpeechEventItem speechEvent)
        {
            if (copiedEvents == null || speechEvent == null)
            {
                return;
            }
            List<EventWordItem> selectedItems = new List<EventWordItem>();
            foreach (SpeechEvent.EventWordItem eventWordItem in speechEvent.EventWordList)
            {
                if (eventWordItem.IsSelected)
                {
                    selectedItems.Add(eventWordItem);
                }
            }
            if (selectedItems.Any())
            {

                Vegas vegas = DomainManager.VegasDomainManager.GetVegas();
                using (new UndoBlock(vegas.Project, Arrangers.LRZ("Undo.Message.Paste")))
                {
                    try
                    {
                        var firstItem = selectedItems.First();
                        var trackEvent = GetTrackEventByID(speechEvent.EventID);

                        if (firstItem != null && trackEvent != null)
                        {
                            // Word times are media times, so subtracting the take offset gives the
                            // time inside the event, e.g. take offset 10 s and word start 12.5 s
                            // split the event 2.5 s after its start.
                            var splitTime = firstItem.WordStartTime - TimeCode.FromTimecode(trackEvent.ActiveTake.Offset);
                            // The ripple preference decides who opens the gap: with ripple on,
                            // Project.InsertTime shifts the timeline; with it off, this method
                            // moves the events after the paste point itself.
                            bool rippleActive = vegas.GetPreference(TPreferenceBOOLType.EditingRippleActiveTrack);
                            // Timeline position of the paste point: the event start plus the
                            // relative split time, read before the event is moved to open the gap.
                            var start = Timecode.FromNanos(splitTime.Nanos + trackEvent.Start.Nanos);

                            // When the word starts at the event's very first instant (10 or less
                            // in Nanos) nothing is split; the whole event or its group is moved
                            // later instead.
                            if (splitTime.Nanos > 10)
                            {
                                // SplitPart is the right-hand piece starting at the paste point;
                                // moving it later by the clipboard length opens the gap, e.g. a 3
                                // s clipboard moves a piece starting at 20 s to 23 s.
                                var splitResult = SplitTrackEvent(trackEvent, splitTime, vegas);
                                var splitPart = splitResult.SplitPart;
                                if (!rippleActive)
                                {
                                    if (splitPart.IsGrouped)
                                    {
                                        MoveGroup(splitPart.Group, copiedEvents.Length);
                                    }
                                    else
                                    {
                                        splitPart.Start += Timecode.FromNanos(copiedEvents.Length.Nanos);
                                    }
                                }
                            }
                            else
                            {
                                if (!rippleActive)
                                {
                                    if (trackEvent.IsGrouped )
                                    {
                                        MoveGroup(trackEvent.Group, copiedEvents.Length);
                                    }
                                    else
                                    {
                                        trackEvent.Start += Timecode.FromNanos(copiedEvents.Length.Nanos);
                                    } 
                                }
                            }

                            if (rippleActive)
                            {
                                // Every event in the project is deselected before the time is
                                // inserted, and the paste position is read again from the event's
                                // current Start.
                                var trackEvents = vegas.Project.Tracks.SelectMany(track => track.Events);
                                trackEvents.ToList().ForEach(trackEvent => trackEvent.Selected = false);

                                start = Timecode.FromNanos(splitTime.Nanos + trackEvent.Start.Nanos);
                                vegas.Project.InsertTime(start, Timecode.FromNanos(copiedEvents.Length.Nanos));
                                vegas.UpdateUI();
                            }

                            VideoEvent newVideoEvent = null;
                            // A video event is only created when the clipboard marks video and its
                            // media has a video stream; the stored track index must point to a
                            // video track for the cast to succeed.
                            if (copiedEvents.HasVideo && copiedEvents.Media.HasVideo())
                            {
                                var videoTrack = (VideoTrack)vegas.Project.Tracks[copiedEvents.VideoTrackNumber];
                                newVideoEvent = videoTrack.AddVideoEvent(start, Timecode.FromNanos(copiedEvents.Length.Nanos));
                                newVideoEvent.Takes.Add(new Take(copiedEvents.Media.Streams.GetItemByMediaType(MediaType.Video, 0), true));
                                // Setting the take offset to the copied Offset makes the new event
                                // play the media range that started at the copied selection.
                                newVideoEvent.ActiveTake.Offset = Timecode.FromNanos(copiedEvents.Offset.Nanos);
                            }


                            AudioEvent newAudioEvent = null;

                            if (copiedEvents.HasAudio && copiedEvents.Media.HasAudio())
                            {
                                var audioTrack = (AudioTrack)vegas.Project.Tracks[copiedEvents.AudioTrackNumber];
                                newAudioEvent = audioTrack.AddAudioEvent(start, Timecode.FromNanos(copiedEvents.Length.Nanos));
                                newAudioEvent.Takes.Add(new Take(copiedEvents.Media.Streams.GetItemByMediaType(MediaType.Audio, 0), true));
                                newAudioEvent.ActiveTake.Offset = Timecode.FromNanos(copiedEvents.Offset.Nanos);

                                if (copiedEvents.WordList != null)
                                {
                                    // The copied words are rebuilt as WordItemBase with their
                                    // media start times and stored as custom data on the new audio
                                    // event, so the pasted event carries its transcript; these
                                    // times line up with the take offset set above.
                                    var newList = new ObservableCollection<ScriptEvent.WordItemBase>();
                                    foreach (ScriptEvent.WordItem word in copiedEvents.WordList)
                                    {
                                        newList.Add(new ScriptEvent.WordItemBase(word.Word, word.IsPause, word.WordLength, word.WordStartTime));
                                    }
                                    ScriptEvent.Set_WordListAsCustomData(newList, newAudioEvent);
                                }

                            }

                            // Audio and video are grouped only when both were created, so a
                            // single-stream paste stays ungrouped.
                            if (newVideoEvent != null && newAudioEvent != null)
                            {
                                TrackEventGroup trackEventGroup = new TrackEventGroup();
                                vegas.Project.Groups.Add(trackEventGroup);
                                trackEventGroup.Add(newAudioEvent);
                                trackEventGroup.Add(newVideoEvent);
                            }

                            // With ripple on, the selection ends up on the pasted events alone.
                            if (rippleActive)
                            {
                                var trackEvents = vegas.Project.Tracks.SelectMany(track => track.Events);
                                trackEvents.ToList().ForEach(trackEvent => trackEvent.Selected = false);

                                if (newVideoEvent != null) newVideoEvent.Selected = true;
                                if (newAudioEvent != null) newAudioEvent.Selected = true;
                            }
                        }
                    }
                    finally
                    {
                        // The UI is refreshed whether or not the paste threw; an exception is not
                        // caught here and leaves the method.
                        vegas.UpdateUI();
                    }
                }
            }
        }
        /// <summary>
        /// Removes the selected word range from the event and from every other member of its group,
        /// closing the gap with ripple; when isCut is true the removed range is also stored in the
        /// clipboard, while a delete leaves the clipboard as it was. Each event is split into
        /// pieces at the word boundaries, the pieces are regrouped, and the middle piece is
        /// selected and removed.
        /// </summary>
        public static void PerformCutOrDelete(SpeechEvent.SpeechEventItem speechEvent, bool isCut)
        {
            List<EventWordItem> selectedItems = new List<EventWordItem>();
            foreach (SpeechEvent.EventWordItem eventWordItem in speechEvent.EventWordList)
            {
                if (eventWordItem.IsSelected)
                {
                    selectedItems.Add(eventWordItem);
                }
            }
            if (selectedItems.Any())
            {
                var trackEvent = GetTrackEventByID(speechEvent.EventID);
                // The word list is taken from the first audio member of the group that has one; an
                // ungrouped event gives null, so cutting it stores no words and a later paste
                // attaches no transcript.
                ObservableCollection<ScriptEvent.WordItem> wordList = trackEvent.IsGrouped ?
                    (trackEvent.Group
                        .Where(groupEvent => groupEvent.IsAudio())
                        .Select(groupEvent => ScriptEvent.GetCustomData(groupEvent)))
                        .FirstOrDefault(list => list != null)
                    : null;

                Vegas vegas = DomainManager.VegasDomainManager.GetVegas();
                using (new UndoBlock(vegas.Project, Arrangers.LRZ("Undo.Message.Split")))
                {
                    try
                    {
                        List<TrackEvent> trackEventsToProcess = new List<TrackEvent>();
                        // The other group members are gathered before splitting because
                        // SplitAndUngroup takes pieces out of the group.
                        if (trackEvent.IsGrouped)
                        {
                            trackEventsToProcess.AddRange(trackEvent.Group);
                            trackEventsToProcess.Remove(trackEvent);
                        }

                        var trackOffsetNanos = speechEvent.Offset.Nanos;

                        // Word times minus the item's Offset give boundaries inside the event,
                        // e.g. Offset 10 s with words from 12 s to 14.5 s gives boundaries of 2 s
                        // and 4.5 s.
                        Timecode leftBoundry = Timecode.FromNanos(selectedItems.First().WordStartTime.Nanos - trackOffsetNanos);
                        Timecode rightBoundry = Timecode.FromNanos(selectedItems.Last().WordEndTime.Nanos - trackOffsetNanos);

                        var splitResult = SplitAndUngroup(trackEvent, leftBoundry, rightBoundry);
                        var firstPart = splitResult.FirstPart;

                        // A null middle piece ends the edit here; the finally block still
                        // refreshes the UI.
                        if (firstPart == null)
                        {
                            return;
                        }

                        bool hasVideo = false;
                        // The selected event's track is always recorded as the audio track, so the
                        // clipboard always marks audio.
                        bool hasAudio = true;

                        int AudioTrackNumber = firstPart.Track.Index;
                        int VideoTrackNumber = int.MinValue;

                        //original part variables
                        var originalMedia = firstPart.ActiveTake.Media;
                        // Media, length, offset and start are copied out now because the middle
                        // piece is removed at the end.
                        var originalLength = TimeCode.FromTimecode(firstPart.Length);
                        var originalOffset = TimeCode.FromTimecode(firstPart.ActiveTake.Offset);
                        var originalStartTime = TimeCode.FromTimecode(firstPart.Start);

                        // The selected event's split comes first, ahead of its group members.
                        List<SplitResult> eventsForNewGroup = new List<SplitResult> { splitResult };
                        if (trackEventsToProcess.Any())
                        {
                            trackEventsToProcess.ForEach(trackEvent =>
                            {
                                eventsForNewGroup.Add(SplitAndUngroup(trackEvent, leftBoundry, rightBoundry));
                            });
                        }



                        // Regrouping only happens when group members were split too; the middle
                        // pieces form one group so they are removed together, and the right-hand
                        // pieces form another.
                        if (eventsForNewGroup.Count() > 1)
                        {
                            var trackEventGroupLeft = new TrackEventGroup(vegas.Project);
                            vegas.Project.TrackEventGroups.Add(trackEventGroupLeft);

                            var trackEventGroupMiddle = new TrackEventGroup(vegas.Project);
                            vegas.Project.TrackEventGroups.Add(trackEventGroupMiddle);

                            var trackEventGroupRight = new TrackEventGroup(vegas.Project);
                            vegas.Project.TrackEventGroups.Add(trackEventGroupRight);

                            eventsForNewGroup.ForEach(splitResult =>
                            {
                                if (splitResult.BeforeSplit != null)
                                {
                                    trackEventGroupLeft.Add(splitResult.BeforeSplit);
                                }
                                if (splitResult.SecondPart != null)
                                {
                                    trackEventGroupRight.Add(splitResult.SecondPart);
                                }
                                if (splitResult.FirstPart != null)
                                {
                                    // The first video piece in the middle sets the video track for
                                    // the clipboard; for an ungrouped event hasVideo stays false.
                                    if (!hasVideo && splitResult.FirstPart.IsVideo())
                                    {
                                        hasVideo = true;
                                        VideoTrackNumber = splitResult.FirstPart.Track.Index;
                                    }
                                    trackEventGroupMiddle.Add(splitResult.FirstPart);
                                }
                            });
                        }

                        if (isCut)
                        {
                            copiedEvents = new CopyEvent()
                            {
                                Media = originalMedia,
                                HasVideo = hasVideo,
                                HasAudio = hasAudio,
                                AudioTrackNumber = AudioTrackNumber,
                                VideoTrackNumber = VideoTrackNumber,
                                Length = originalLength,
                                Offset = originalOffset,
                                StartTime = originalStartTime,
                                WordList = wordList,
                            };
                        }

                        // Every event is deselected and only the middle piece selected, and the UI
                        // refreshed, before it is removed with ripple.
                        var trackEvents = vegas.Project.Tracks.SelectMany(track => track.Events);

                        trackEvents.ToList().ForEach(trackEvent => trackEvent.Selected = false);

                        firstPart.Selected = true;
                        vegas.UpdateUI();
                        firstPart.RemoveWithRipple();
                        return;
                    }
                    catch (Exception)
                    {
                        return;
                    }
                    finally
                    {
                        vegas.UpdateUI();
                    }
                }

            }
        }
        /// <summary>
        /// Takes the event out of its group and removes the group from the project once it is
        /// empty, so no empty groups remain; null or ungrouped events are ignored.
        /// </summary>
        public static void UngroupEvent(TrackEvent trackEvent)
        {
            if (trackEvent == null)
            {
                return;
            }

            Vegas vegas = DomainManager.VegasDomainManager.GetVegas();

            if (trackEvent.IsGrouped)
            {
                var group = trackEvent.Group;
                if (group != null)
                {
                    group.Remove(trackEvent);
                    if (!group.Any())
                    {
                        vegas.Project.TrackEventGroups.Remove(group);
                    }
                }
            }
        }
        /// <summary>
        /// Holds the pieces made by SplitAndUngroup: FirstPart is the range between the boundaries
        /// and SecondPart the piece after the right boundary; either can be null.
        /// </summary>
        public class SplitResult
        {
            public TrackEvent BeforeSplit { get; set; }
            public TrackEvent FirstPart { get; set; }
            public TrackEvent SecondPart { get; set; }
        }
        /// <summary>
        /// Both boundaries are relative to the event's start. With a left boundary above zero the
        /// event is split there and the right-hand piece becomes FirstPart, which is split again at
        /// rightBoundary minus leftBoundary; e.g. boundaries 2 s and 4.5 s on a 10 s event give an
        /// 8 s piece split 2.5 s in. With a left boundary of zero or less the event itself is
        /// FirstPart and is split at the right boundary. Every piece is then taken out of its
        /// group.
        /// </summary>
        public static SplitResult SplitAndUngroup(TrackEvent selectedTrackEvent, Timecode leftBoundary, Timecode rightBoundary)
        {
            TrackEvent BeforeSplit = selectedTrackEvent, FirstPart = null, SecondPart = null;

            if (leftBoundary > Timecode.FromNanos(0))
            {
                FirstPart = selectedTrackEvent.Split(leftBoundary);
                BeforeSplit = null;

                var relativeLength = rightBoundary - leftBoundary;
                // When the right boundary reaches the end of the piece no second split is made and
                // SecondPart stays null.
                if (FirstPart != null && relativeLength < FirstPart.Length)
                {
                    SecondPart = FirstPart.Split(relativeLength);
                }
            }
            else
            {
                FirstPart = BeforeSplit;
                BeforeSplit = null;
                SecondPart = selectedTrackEvent.Split(rightBoundary);
            }
            UngroupEvent(SecondPart);
            UngroupEvent(FirstPart);
            UngroupEvent(BeforeSplit);

            return new SplitResult
            {
                BeforeSplit = BeforeSplit,
                FirstPart = FirstPart,
                SecondPart = SecondPart
            };
        }
        /// <summary>
        /// Splits an event, or every member of its group, at splitStart measured from the event's
        /// start, and returns the left and right pieces. Any exception is caught and gives a result
        /// holding only the original event with a null SplitPart.
        /// </summary>
        public static TrackEventSplitResult SplitTrackEvent(TrackEvent trackEvent, TimeCode splitStart, Vegas vegas, bool deleteFirst = false)
        {
            try
            {
                if (trackEvent.IsGrouped)
                {
                    // The count is read before splitting so the loop and SplitGroup both work with
                    // the number of members the group had before the split.
                    int groupCount = trackEvent.Group.Count;

                    for (int i = 0; i < groupCount; i++)
                    {
                        trackEvent.Group[i].Split(Timecode.FromNanos(splitStart.Nanos));
                    }

                    // The first groupCount members move to a new left group and the rest stay in
                    // the original group, so the result's left piece is the first entry of the new
                    // group and its right piece the first entry of the old one.
                    var trackEventGroups = SplitGroup(trackEvent, groupCount);

                    if (deleteFirst && trackEventGroups.Any())
                    {
                        // This throw is caught below, so the caller receives a result with no
                        // split part.
                        throw new Exception("TBE: SplitTrackEvent called with deprecated deleteFirst parameter 'true'");
                    }

                    return new TrackEventSplitResult(trackEventGroups[0][0], trackEventGroups[1][0]);
                }
                else
                {
                    // Split returns the new right-hand piece while trackEvent keeps the left part.
                    TrackEvent newEvent = trackEvent.Split(Timecode.FromNanos(splitStart.Nanos));

                    if (deleteFirst)
                    {
                        DeleteTrackEvent(newEvent);
                        return new TrackEventSplitResult(trackEvent);
                    }
                    else
                    {
                        return new TrackEventSplitResult(trackEvent, newEvent);
                    }
                }
            }
            catch
            {
                return new TrackEventSplitResult(trackEvent);
            }
        }
        /// <summary>
        /// Removes the event from its own track's event collection; it throws on null and when the
        /// collection reports that nothing was removed.
        /// </summary>
        public static void DeleteTrackEvent(TrackEvent trackEvent)
        {
            if (trackEvent == null)
            {
                throw new ArgumentNullException("Track event object must be non-null");
            }

            var events = trackEvent.Track.Events;

            if (!events.Remove(trackEvent))
            {
                throw new Exception("Remove was not possible.");
            }
        }
        /// <summary>
        /// Shifts every member of the group later by the same length, keeping their spacing; a null
        /// group is ignored.
        /// </summary>
        public static void MoveGroup(TrackEventGroup group, TimeCode length)
        {
            if (group == null)
            {
                return;
            }
            foreach (TrackEvent trackEvent in group)
            {
                trackEvent.Start += Timecode.FromNanos(length.Nanos);
            }
        }
        /// <summary>
        /// Creates a new group in the project and moves the first groupSize members of the event's
        /// group into it, returning the new group first and the original second. Each pass takes
        /// index 0, which reaches the next member only when adding to the new group takes the event
        /// out of the original one; the Count check stops early on a short group.
        /// </summary>
        public static TrackEventGroup[] SplitGroup(TrackEvent trackEvent, int groupSize)
        {
            Vegas vegas = DomainManager.VegasDomainManager.GetVegas();
            if (trackEvent == null || groupSize < 1 || vegas == null)
            {
                throw new ArgumentException("Invalid input parameters");
            }

            TrackEventGroup groupLeft = new TrackEventGroup(vegas.Project); ;
            vegas.Project.TrackEventGroups.Add(groupLeft);

            TrackEventGroup originalGroup = trackEvent.Group;


            for (int i = 0; i < groupSize; i++)
            {
                if (originalGroup.Count > 0)
                {
                    groupLeft.Add(originalGroup[0]);
                }
            }
            return new TrackEventGroup[] { groupLeft, originalGroup };
        }
        /// <summary>
        /// Deletes members from the last index down so removing one does not shift the indices
        /// still to be visited; a null group throws.
        /// </summary>
        private static void DeleteGroup(TrackEventGroup group)
        {

            if (group == null)
            {
                throw new ArgumentNullException("Track event group object must be non-null");
            }

            int groupSize = group.Count;
            for (int i = groupSize - 1; i >= 0; i--)
            {
                TrackEvent trackEvent = group[i];
                DeleteTrackEvent(trackEvent);
            }
        }
        /// <summary>
        /// Parses the ID string as a long and returns the first event with that ID across all
        /// tracks, or null when none matches. A null or empty ID throws, while an ID that does not
        /// parse is caught and gives null.
        /// </summary>
        public static TrackEvent GetTrackEventByID(string eventId)
        {
            Vegas vegas = DomainManager.VegasDomainManager.GetVegas();

            if (string.IsNullOrEmpty(eventId) || vegas == null)
            {
                throw new ArgumentException("Invalid input parameters");
            }

            try
            {
                long parsedEventId = long.Parse(eventId);
                var firstEventWithId = vegas.Project.Tracks
                    .SelectMany(track => track.Events)
                    .FirstOrDefault(trackEvent => trackEvent.EventID == parsedEventId);

                return firstEventWithId;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Appends the words that fall wholly inside the item's window, which runs from Offset for
        /// OutPoint minus InPoint, e.g. Offset 10 s with in 0 s and out 5 s gives 10 s to 15 s, so
        /// a word from 14.8 s lasting 0.4 s ends at 15.2 s and is left out. EventWordList must
        /// already exist, and existing entries are kept.
        /// </summary>
        public static void AddWordsToEventWordList(SpeechEvent.SpeechEventItem speechEventItem, ObservableCollection<ScriptEvent.WordItem> wordList)
        {
            TimeCode startTime = speechEventItem.Offset;
            TimeCode duration = speechEventItem.OutPoint - speechEventItem.InPoint;
            TimeCode endTime = startTime + duration;

            foreach (var word in wordList)
            {
                TimeCode wordStartTime = word.WordStartTime;
                TimeCode wordEndTime = word.WordStartTime + word.WordLength;

                if (wordStartTime >= startTime && wordEndTime <= endTime)
                {
                    SpeechEvent.EventWordItem eventWordItem = new SpeechEvent.EventWordItem
                    {
                        Word = word,
                        WordStartTime = wordStartTime,
                        WordLength = word.WordLength,
                        WordEndTime = wordEndTime,
                        IsHalfWord = false
                    };
                    speechEventItem.EventWordList.Add(eventWordItem);
                }
            }
        }
        /// <summary>
        /// Marks the first and last selected words with visible pauses; when only one such word is
        /// selected it gets the first marker alone, and with none selected every marker is cleared.
        /// </summary>
        public static void SetCutMarker(SpeechEvent.SpeechEventItem speechEventItem)
        {
            if (speechEventItem == null) { return; }
            SpeechEvent.EventWordItem firstSelectedItem = speechEventItem.EventWordList.FirstOrDefault(word => word.IsSelected && word.IsPauseVisible);
            SpeechEvent.EventWordItem lastSelectedItem = speechEventItem.EventWordList.LastOrDefault(word => word.IsSelected && word.IsPauseVisible);

            foreach (SpeechEvent.EventWordItem eventWordItem in speechEventItem.EventWordList)
            {
                eventWordItem.IsFirstSelectedItem = (eventWordItem == firstSelectedItem);
                eventWordItem.IsLastSelectedItem = (eventWordItem == lastSelectedItem) && !(lastSelectedItem == firstSelectedItem);
            }
        }
        /// <summary>
        /// Clears all selection flags on every item except the current one, which is left as it is.
        /// </summary>
        public static void DeselectAllOtherSpeechEvents(SpeechEvent.SpeechEventItem currentEventItem, ObservableCollection<SpeechEventItem> speechEventItems)
        {
            foreach (SpeechEvent.SpeechEventItem speechEventItem in speechEventItems)
            {
                if (speechEventItem != currentEventItem)
                {
                    foreach (SpeechEvent.EventWordItem eventWordItem in speechEventItem.EventWordList)
                    {
                        eventWordItem.IsFirstSelectedItem = false;
                        eventWordItem.IsLastSelectedItem = false;
                        eventWordItem.IsSelected = false;
                    }
                }
            }

        }
        /// <summary>
        /// An in point equal to the out point is treated as a single position and matches the word
        /// that contains it (start at or before it, end after it); otherwise the word must lie
        /// wholly inside the range, e.g. range 2 s to 4 s matches a word from 2 s to 3 s but not
        /// one from 3.5 s to 4.2 s.
        /// </summary>
        public static bool IsWordItemInTimeRange(SpeechEvent.EventWordItem wordItem, TimeCode inPosition, TimeCode outPosition)
        {
            if (inPosition == outPosition)
            {
                return (wordItem.WordStartTime <= inPosition && wordItem.WordEndTime > outPosition);
            }
            else
            {
                return (wordItem.WordStartTime >= inPosition && wordItem.WordEndTime <= outPosition);
            }
        }
        /// <summary>
        /// Clears selection in every other item, resets this item's markers, selects the words that
        /// match the range and then sets the cut markers from the new selection.
        /// </summary>
        public static void SelectAllInBetweenInOut(SpeechEvent.SpeechEventItem speechEvent, TimeCode inPosition, TimeCode outPosition, ObservableCollection<SpeechEvent.SpeechEventItem> speechEventItemList)
        {
            DeselectAllOtherSpeechEvents(speechEvent, speechEventItemList);
            foreach (SpeechEvent.EventWordItem eventWordItem in speechEvent.EventWordList)
            {
                eventWordItem.IsFirstSelectedItem = false;
                eventWordItem.IsLastSelectedItem = false;
                eventWordItem.IsSelected = SpeechEvent.IsWordItemInTimeRange(eventWordItem, inPosition, outPosition);
            }
            SpeechEvent.SetCutMarker(speechEvent);
        }
        /// <summary>
        /// Returned by SplitTrackEvent; the left piece is always set, while the split part is null
        /// when the split failed or its right part was deleted.
        /// </summary>
        public class TrackEventSplitResult
        {
            public TrackEvent OriginalEvent { get; }          // ref naar originele event (left)
            public TrackEvent SplitPart { get; }              // ref naar split event (right) of null

            public TrackEventSplitResult(TrackEvent originalEvent, TrackEvent splitPart = null)
            {
                OriginalEvent = originalEvent;
                SplitPart = splitPart;
            }
        }
    }
}
