/*
 * Models subtitle timing and supplies static helpers that read the host project's tracks, events
 * and selection through the shared vegas instance. SubtitleEvent.AddWords copies transcript words
 * that fit wholly inside a subtitle's span into timed word items. On the Arrangers side,
 * TimeCursorPositionChanged is the main path. It takes a snapshot of the cursor and selection and
 * finds the selected audio event's speech item by take name and start. It then converts timeline
 * time to media time and asks SpeechEvent to highlight the words in that range. The previous
 * snapshot is kept in static state so that an unchanged position is ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Windows;
using TextbasedEditing.Properties;
using System.Security.Cryptography;

namespace CalsaVel.Vegas.Ai.TextBasedEditing.Arrangers
{
	[Serializable]
	public partial class SubtitleEvent
	{
		/// <summary>
		/// Pairs a transcript word with its own timeline start, length and end; AddWords fills
		/// these from the source word, with the end computed as start plus length.
		/// </summary>
		public class SubtitleWordItem
		{
			// a word from the transcript
			public ScriptEvent.WordItem Word { get; set; }

			// length of the word on timeline
			public TimeCode WordLength { get; set; }

			// start time of the word on timeline (in reference to timeline position not audio event position)
			public TimeCode WordStartTime { get; set; }

			// end time of the word on timeline
			public TimeCode WordEndTime { get; set; }

			// indicates whether the item is a word or a pause
			public Type WordType { get; set; }

			/// <summary>
			/// Shows the transcript text of the wrapped word, so Word must be set before the item
			/// is displayed.
			/// </summary>
			public override string ToString()
			{
				return Word.Word;
			}
		}

		/// <summary>
		/// Appends to the given list, without clearing it, each non-pause word lying wholly inside
		/// the subtitle span, comparing frame counts. Both bounds are inclusive. With a span of
		/// frames 100 to 200, a word from 190 with length 10 ends at 200 and is added, while length
		/// 15 ends at 205 and is skipped. Words straddling either edge are therefore left out, and
		/// calling it twice for the same span adds each word twice.
		/// </summary>
		public static void AddWords(ObservableCollection<ScriptEvent.WordItem> scriptEventWordList, TimeCode subtitleEventStart, TimeCode subtitleEventEnd, ObservableCollection<SubtitleWordItem> subtitleEventSubtitleWordList)
		{
			foreach (ScriptEvent.WordItem item in scriptEventWordList)
			{
				var itemEndTime = item.WordStartTime + item.WordLength;
				// if the word is in the range of the current subtitles events start and end
				if (!item.IsPause && item.WordStartTime.FrameCount >= subtitleEventStart.FrameCount && itemEndTime.FrameCount <= subtitleEventEnd.FrameCount)
				{
					// Each added item is tagged as Type.Word; pauses never reach this point.
					subtitleEventSubtitleWordList.Add(new SubtitleWordItem { Word = item, WordStartTime = item.WordStartTime, WordLength = item.WordLength, WordEndTime = item.WordStartTime + item.WordLength, WordType = Type.Word });
				}
			}
		}

		/// <summary>
		/// One subtitle on a subtitle track, holding its timeline span, the host event id and the
		/// words placed inside it.
		/// </summary>
		public class SubtitleEventItem
		{
			// number of the subtitle track
			public int TrackNr { get; set; }

			// subtitle track color, a SolidColorBrush (object keeps the model free of WPF types)
			public object TrackColor { get; set; }

			// the vegas event id
			public string EventID { get; set; }

			// start time of the subtitle on timeline
			public TimeCode Start { get; set; }

			// end time of the subtitle on timeline
			public TimeCode End { get; set; }

			// list of the words for subtitle
			public ObservableCollection<SubtitleWordItem> SubtitleWordList { get; set; }

			// start time of the first word in eventWordList
			public TimeCode StartWord { get; set; }

			// end time of the last word in eventWordList
			public TimeCode EndWord { get; set; }

			// sortable start time for easier sorting
			public long SortableStart { get; set; }
		}

		/// <summary>
		/// Couples a label and a text form of a color with the WPF color value.
		/// </summary>
		public class DisplayColor
		{
			public string DisplayText { get; set; }
			public string ColorText { get; set; }
			public System.Windows.Media.Color Color { get; set; }
		}

		/// <summary>
		/// Kind of a subtitle word item; AddWords assigns Word.
		/// </summary>
		public enum Type
		{
			Title,
			Word,
			Divider
		}
	}


	/// <summary>
	/// Static helpers over the host project; each member that touches the project reads it through
	/// vegas.
	/// </summary>
	public class Arrangers
	{
        /// <summary>
        /// Must be assigned before GetSelectedTrackEvent, GetAllAudioEvents or
        /// TimeCursorPositionChanged run, since they dereference it without a check.
        /// </summary>
        public static Vegas vegas { get; set; }

        /// <summary>
        /// Strings of the panel; here rather than in the WPF control so the plain classes can use
        /// them without loading WPF.
        /// </summary>
        public static string LRZ(string title)
        {
            // Namespaces the key, so LRZ("Undo.ReplaceAll") looks up
            // "TextbasedEditing.Undo.ReplaceAll".
            return Vegas.LRZ("TextbasedEditing." + title);
        }

        /// <summary>
        /// Takes the first selected audio track in project order, then the first selected event on
        /// it. Other selected tracks are ignored. Null is returned when no audio track is selected
        /// or the chosen track has no selected event.
        /// </summary>
        public static TrackEvent GetSelectedTrackEvent()
        {
            Track selectedTrack = vegas.Project.Tracks.FirstOrDefault(track => track.Selected && track.IsAudio());

            if (selectedTrack == null)
                return null;

            TrackEvent selectedEvent = selectedTrack.Events.FirstOrDefault(trackEvent => trackEvent.Selected);

            return selectedEvent;
        }

        /// <summary>
        /// Gathers the events of every unmuted audio track into one list ordered by timeline start
        /// across tracks; events with equal starts keep their track order because OrderBy is
        /// stable.
        /// </summary>
        public static List<TrackEvent> GetAllAudioEvents()
        {
            List<TrackEvent> list = vegas.Project.Tracks
                .Where(track => track.IsAudio() && track.Events.Count > 0 && !track.Mute)
                .SelectMany(track => track.Events)
                .OrderBy(audioEvent => audioEvent.Start)
                .ToList();

            return list;
        }

        /// <summary>
        /// Treats an event as selected through its group: returns true as soon as any member of the
        /// group is selected, and false for ungrouped events.
        /// </summary>
        public static bool IsTrackEventGroupSelected(TrackEvent trackEvent)
        {
            if (!trackEvent.IsGrouped)
                return false;

            TrackEventGroup teg = trackEvent.Group;

            foreach (TrackEvent te in teg)
            {
                if (te.Selected)
                    return true;
            }
            return false;
        }

        public static bool IsTrackEventSelected(TrackEvent trackEvent)
        {
            // Direct selection is checked first, so the group is only walked when the event itself
            // is not selected.
            return (trackEvent.Selected || IsTrackEventGroupSelected(trackEvent)) ? true : false;
        }

        /// <summary>
        /// Prefers an item matching both file name and in-point. When none matches exactly, it
        /// falls back to the first item with the same file name, so an event whose start differs
        /// from the stored in-point still resolves by name. Returns null for an empty list or an
        /// unknown file name.
        /// </summary>
        public static SpeechEvent.SpeechEventItem GetSpeechEventByNameAndPosition(ObservableCollection<SpeechEvent.SpeechEventItem> speechEventList, string filename, TimeCode inPoint)
        {
            SpeechEvent.SpeechEventItem speechEventItem = null;

            if (!speechEventList.Any())
                return null;

            speechEventItem = speechEventList.FirstOrDefault(speechEvent => (speechEvent?.FileName == filename && speechEvent?.InPoint == inPoint));

            if (speechEventItem == null)
                speechEventItem = speechEventList.FirstOrDefault(speechEvent => speechEvent?.FileName == filename);

            return speechEventItem;
        }

        /// <summary>
        /// Highlights the word at a single instant by passing the same time as both ends of the
        /// range; does nothing when the item has no word list.
        /// </summary>
        public static void HighlightWordsByTime(SpeechEvent.SpeechEventItem speechEvent, TimeCode time, ObservableCollection<SpeechEvent.SpeechEventItem> speechEventList)
        {
            if (speechEvent.EventWordList == null)
                return;

            SpeechEvent.SelectAllInBetweenInOut(speechEvent, time, time, speechEventList);
        }

        /// <summary>
        /// Highlights from position to position plus length, both in media time as computed by
        /// TimeCursorPositionChanged.
        /// </summary>
        public static void HighlightWordsByTimeRange(SpeechEvent.SpeechEventItem speechEvent, TimeCode position, TimeCode length, ObservableCollection<SpeechEvent.SpeechEventItem> speechEventList)
        {
            if (speechEvent.EventWordList == null)
                return;

            SpeechEvent.SelectAllInBetweenInOut(speechEvent, position, position + length, speechEventList);
        }

        /// <summary>
        /// Snapshot of the cursor and the timeline selection, compared against the previous
        /// snapshot to tell what moved.
        /// </summary>
        class TimeCursorPosition
        {
            public TimeCursorPosition(Vegas vegas, object sender)
            {
                // While playing, the transport's play cursor is used; otherwise sender must be the
                // Vegas instance, because its Cursor is read through the cast.
                Timecode PlayCursorPosition = (vegas.Transport.IsPlaying) ? vegas.Transport.PlayCursorPosition : (sender as Vegas).Cursor;
                this.CursorTime = TimeCode.FromTimecode(PlayCursorPosition);
                this.SelectionStart = TimeCode.FromTimecode(vegas.SelectionStart);
                this.SelectionLength = TimeCode.FromTimecode(vegas.SelectionLength);
            }

            public TimeCode CursorTime { get; private set; }
            public TimeCode SelectionStart { get; private set; }
            public TimeCode SelectionLength { get; private set; }


            public bool HasCursorChanged(TimeCursorPosition lastPosition)
            {
                return (this.CursorTime != lastPosition?.CursorTime) ? true : false;
            }

            public bool HasSelectionChanged(TimeCursorPosition lastPosition)
            {
                return (this.SelectionStart != lastPosition?.SelectionStart || this.SelectionLength != lastPosition?.SelectionLength) ? true : false;
            }

            /// <summary>
            /// Equal when cursor time, selection start and selection length all match; the
            /// null-conditional reads let a null snapshot take part in the comparison.
            /// </summary>
            public static bool operator ==(TimeCursorPosition tcPosition1, TimeCursorPosition tcPosition2)
            {
                return (tcPosition1?.CursorTime == tcPosition2?.CursorTime && tcPosition1?.SelectionStart == tcPosition2?.SelectionStart && tcPosition1?.SelectionLength == tcPosition2?.SelectionLength) ? true : false;
            }

            public static bool operator !=(TimeCursorPosition tcPosition1, TimeCursorPosition tcPosition2)
            {
                return (tcPosition1?.Equals(tcPosition2) == false) ? true : false;
            }

            public bool Equals(TimeCursorPosition other)
            {
                return (this == other) ? true : false;
            }

            public override bool Equals(object obj)
            {
                if (obj is null)
                    return false;

                return (obj is TimeCursorPosition && Equals((TimeCursorPosition)obj)) ? true : false;
            }

            /// <summary>
            /// A constant hash keeps equal snapshots hashing alike, at the cost of putting every
            /// instance in the same bucket.
            /// </summary>
            public override int GetHashCode() { return 0; }
        }


        /// <summary>
        /// Snapshot from the previous call, shared across all calls of TimeCursorPositionChanged.
        /// </summary>
        private static TimeCursorPosition LastCursorTime { get; set; }

        /// <summary>
        /// Runs on each cursor or selection notification, and an identical snapshot returns before
        /// any lookup. The selected audio event's speech item is found by take name and event
        /// start. Timeline time is mapped to media time by subtracting Start minus the take offset.
        /// With an event at 10 s whose take offset is 2 s, a cursor at 13 s becomes 13 - (10 - 2) =
        /// 5 s into the media.
        /// </summary>
        public static void TimeCursorPositionChanged(object sender, ObservableCollection<SpeechEvent.SpeechEventItem> speechEventList)
        {
            TrackEvent selectedTrackEvent = GetSelectedTrackEvent();

            TimeCursorPosition tcPosition = new TimeCursorPosition(Arrangers.vegas, sender);

            if (tcPosition == LastCursorTime)
                return;

            if (selectedTrackEvent != null && selectedTrackEvent.ActiveTake != null)
            {
                var Start = TimeCode.FromTimecode(selectedTrackEvent.Start);
                var MediaStart = TimeCode.FromTimecode(selectedTrackEvent.ActiveTake.Offset);

                SpeechEvent.SpeechEventItem speechEventItem = GetSpeechEventByNameAndPosition(speechEventList, selectedTrackEvent.ActiveTake.Name, Start);

                if (speechEventItem != null)
                {
                    // A changed selection wins over a moved cursor, so the range is highlighted
                    // rather than a single word.
                    if (tcPosition.HasSelectionChanged(LastCursorTime))
                        HighlightWordsByTimeRange(speechEventItem, tcPosition.SelectionStart - (Start - MediaStart), tcPosition.SelectionLength, speechEventList);

                    else if (tcPosition.HasCursorChanged(LastCursorTime))
                        HighlightWordsByTime(speechEventItem, tcPosition.CursorTime - (Start - MediaStart), speechEventList);
                }
            }
            // Stored even when no speech item was found, so the same position is not reprocessed
            // on the next notification.
            LastCursorTime = tcPosition;
        }
	}
}
