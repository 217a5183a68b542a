/*
 * Rebuilds each subtitle event's stored words into a flat list in which Title marker items open
 * groups of words, then writes those groups as SubRip, as a numbered tab-separated list, or as
 * plain text. FillSubtitleWordList reads the words from the track event's custom data.
 * AddTitleDivider then inserts Title markers wherever a character limit or a time gap would be
 * exceeded, and SubtitleLines can pair titles into two lines. The exporters read this layout back
 * through ExtractTitlesAndWords, or SplitSubtitleEvents for plain text, so they rely on each
 * marker coming before its words.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;

namespace CalsaVel.Vegas.Ai.TextBasedEditing.Arrangers
{
    /// <summary>
    /// Subtitle grouping and the .srt / .sub / .txt export, moved out of SubtitleEventControl so
    /// that they hold no WPF type.
    /// </summary>
    public partial class SubtitleEvent
    {
        /// <summary>
        /// One output subtitle: the Title item supplies the start and end times, and the words that
        /// follow it are collected, with a newline word for each Divider.
        /// </summary>
        public class TitleWithWords
        {
            public SubtitleEvent.SubtitleWordItem Title { get; set; }

            public List<ScriptEvent.WordItem> Words { get; set; } = new List<ScriptEvent.WordItem>();
        }

        /// <summary>
        /// twoLines enables the pairing pass. An event whose track event is not found is left with
        /// an empty list.
        /// </summary>
        public static void FillSubtitleWordList(IEnumerable<SubtitleEventItem> subtitleEventList, int maxCharacters, bool twoLines)
        {
            foreach (SubtitleEvent.SubtitleEventItem itemStorage in subtitleEventList)
            {
                // The list is replaced rather than appended to, so repeated calls do not duplicate
                // words.
                itemStorage.SubtitleWordList = new ObservableCollection<SubtitleEvent.SubtitleWordItem>();

                TrackEvent trackEvent = SpeechEvent.GetTrackEventByID(itemStorage.EventID);
                if (trackEvent == null)
                    continue;
                ObservableCollection<ScriptEvent.WordItem> tmpWordList = ScriptEvent.GetCustomData(trackEvent);

                // Fills the list from the stored words, bounded by the item's StartWord and
                // EndWord.
                SubtitleEvent.AddWords(tmpWordList, itemStorage.StartWord, itemStorage.EndWord, itemStorage.SubtitleWordList);
                if (itemStorage.SubtitleWordList.Any())
                {
                    // The subtitle start relative to the track event's start on the timeline.
                    TimeCode packRelativeTime = itemStorage.Start - TimeCode.FromTimecode(trackEvent.Start);
                    AddTitleDivider(
                        itemStorage.SubtitleWordList,
                        itemStorage.Start,
                        TimeCode.FromTimecode(trackEvent.ActiveTake.Offset),
                        packRelativeTime,
                        maxCharacters
                    );
                }
                // Pairing runs only when words exist.
                if (itemStorage.SubtitleWordList.Any())
                {
                    if (twoLines)
                    {
                        SubtitleLines(itemStorage.SubtitleWordList);
                    }
                }
            }
        }

        /// <summary>
        /// Marks subtitle groups in place. Each word's time is mapped to the timeline as subtitle
        /// start + (word start − take offset − range offset): with start 10 s, take offset 2 s and
        /// range offset 1 s, a 0.5 s word at 5 s ends at 12.5 s.
        /// </summary>
        private static void AddTitleDivider(ObservableCollection<SubtitleEvent.SubtitleWordItem> subtitleWordList, TimeCode subtitleEventStart, TimeCode eventOffset, TimeCode rangeOffset, int maxCharacters)
        {
            int length = 0;
            SubtitleEvent.SubtitleWordItem newItem;
            var startTime = subtitleEventStart;
            var endTime = subtitleEventStart;
            var currentWordPosition = 0;
            // 27,500,000 units, which is 2.75 s if one unit is 100 ns, as the divisions by
            // 10,000,000 in ReadWave treat it.
            long _maxNanos = 27500000L;
            // The character limit grows to the longest word seen so far and never shrinks.
            var maxSliderValue = maxCharacters;
            List<Tuple<int, SubtitleEvent.SubtitleWordItem>> insertList = new List<Tuple<int, SubtitleEvent.SubtitleWordItem>>();
            try
            {
                // Reads the first item, so the list must not be empty; both callers check Any
                // first.
                TimeCode lastWordEnd = subtitleWordList[0].WordEndTime;
                for (var i = 0; i < subtitleWordList.Count; i++)
                {
                    var subtitleWord = subtitleWordList[i];

                    var tmpEndTime = endTime;
                    endTime = subtitleEventStart + (subtitleWord.WordStartTime - eventOffset - rangeOffset) + subtitleWord.WordLength;

                    // Each word counts its characters plus one separating space.
                    length += subtitleWord.Word.Word.Length + 1;
                    maxSliderValue = Math.Max(maxSliderValue, subtitleWord.Word.Word.Length);
                    long time = subtitleWord.WordStartTime.Nanos - lastWordEnd.Nanos;
                    // A group closes when the character count passes the limit or the gap since
                    // the previous word's end exceeds the maximum. Its Title spans from the group
                    // start to the previous word's end, is queued for the index of the group's
                    // first word, and the current word opens the next group.
                    if (length > maxSliderValue || time > _maxNanos)
                    {
                        newItem = new SubtitleEvent.SubtitleWordItem
                        {
                            WordType = SubtitleEvent.Type.Title,
                            WordStartTime = startTime,
                            WordEndTime = tmpEndTime
                        };
                        startTime = subtitleEventStart + (subtitleWord.WordStartTime - eventOffset - rangeOffset);
                        insertList.Add(new Tuple<int, SubtitleEvent.SubtitleWordItem>(currentWordPosition, newItem));
                        currentWordPosition = i;
                        length = 0;
                    }
                    lastWordEnd = subtitleWord.WordEndTime;
                }

                // Each insertion shifts later indices by one, so queued positions 0 and 4 are
                // inserted at 0 and 5.
                int count = 0;
                foreach (var pair in insertList)
                {
                    subtitleWordList.Insert(pair.Item1 + count, pair.Item2);
                    count++;
                }
                // The last open group gets its own Title, ending at the final word's end, unless a
                // Title already sits at that index.
                if (subtitleWordList.Any() && currentWordPosition < subtitleWordList.Count)
                {
                    if (subtitleWordList[currentWordPosition].WordType != SubtitleEvent.Type.Title)
                    {
                        newItem = new SubtitleEvent.SubtitleWordItem
                        {
                            WordType = SubtitleEvent.Type.Title,
                            WordStartTime = startTime,
                            WordEndTime = endTime
                        };

                        subtitleWordList.Insert(currentWordPosition + count, newItem);
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Walks the Titles in pairs: the first stays a Title and takes the second's end time, and
        /// the second becomes a Divider. Titles A (0–2 s), B (2–4 s) and C (4–6 s) become A (0–4 s)
        /// with B as its divider, while C stays alone.
        /// </summary>
        private static void SubtitleLines(ObservableCollection<SubtitleEvent.SubtitleWordItem> subtitleWordList)
        {
            SubtitleEvent.SubtitleWordItem last = null;
            var count = 1;
            for (int i = 0; i < subtitleWordList.Count; i++)
            {
                var subtitleWordItem = subtitleWordList[i];
                if (subtitleWordItem.WordType == SubtitleEvent.Type.Title && count == 2)
                {
                    subtitleWordItem.WordType = SubtitleEvent.Type.Divider;
                    last.WordEndTime = subtitleWordItem.WordEndTime;
                    count = 1;
                }
                if (subtitleWordItem.WordType == SubtitleEvent.Type.Title && count == 1)
                {
                    last = subtitleWordItem;
                    count = 2;
                }
            }
        }

        /// <summary>
        /// Numbering continues across events; titles are sorted by start time only within each
        /// event.
        /// </summary>
        public static string CreateSubrip(IEnumerable<SubtitleEventItem> subtitleEventList)
        {
            StringBuilder sb = new StringBuilder();
            int counter = 1;
            foreach (SubtitleEvent.SubtitleEventItem itemStorage in subtitleEventList)
            {
                var titleWithWordsList = ExtractTitlesAndWords(itemStorage.SubtitleWordList);
                titleWithWordsList = titleWithWordsList.OrderBy(titleWithWords => titleWithWords.Title.WordStartTime).ToList();
                foreach (var titleWithWords in titleWithWordsList)
                {
                    string titleWithWordsStr = "";
                    foreach (var word in titleWithWords.Words)
                    {
                        titleWithWordsStr += word.Word + " ";
                    }
                    // Angle brackets become parentheses so players do not read them as SubRip
                    // markup tags.
                    string text = titleWithWordsStr.Replace('<', '(').Replace('>', ')');

                    RulerFormat format = RulerFormat.Time;
                    Timecode time = Timecode.FromNanos(titleWithWords.Title.WordStartTime.Nanos);
                    string startTime = time.ToPositionString(format);
                    // SubRip writes a comma before the milliseconds.
                    startTime = startTime.Replace('.', ',');
                    Timecode endTimeT = Timecode.FromNanos(titleWithWords.Title.WordEndTime.Nanos);
                    string endTime = endTimeT.ToPositionString(format);
                    endTime = endTime.Replace('.', ',');

                    // Each block is the index, the time line, the text and a blank line.
                    sb.AppendLine(counter.ToString());
                    //start-time --> end-time
                    sb.AppendLine(startTime + " --> " + endTime);
                    sb.AppendLine(text);
                    sb.AppendLine();
                    counter++;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Items before the first Title are dropped; a Divider adds a newline word to the current
        /// title.
        /// </summary>
        public static List<TitleWithWords> ExtractTitlesAndWords(ObservableCollection<SubtitleEvent.SubtitleWordItem> subtitleWordList)
        {
            List<TitleWithWords> result = new List<TitleWithWords>();
            TitleWithWords currentTitleWithWords = null;
            foreach (var subtitleWordItem in subtitleWordList)
            {
                if (subtitleWordItem.WordType == SubtitleEvent.Type.Title)
                {
                    if (currentTitleWithWords != null)
                        result.Add(currentTitleWithWords);
                    currentTitleWithWords = new TitleWithWords();
                    currentTitleWithWords.Title = subtitleWordItem;
                }
                else if (subtitleWordItem.WordType == SubtitleEvent.Type.Word)
                {
                    currentTitleWithWords?.Words.Add(subtitleWordItem.Word);
                }
                else if (subtitleWordItem.WordType == SubtitleEvent.Type.Divider)
                {
                    if (currentTitleWithWords != null)
                        currentTitleWithWords.Words.Add(new ScriptEvent.WordItem(Environment.NewLine));
                }
            }
            if (currentTitleWithWords != null)
                result.Add(currentTitleWithWords);

            return result;
        }

        /// <summary>
        /// Items with a null Word (markers) split the words into groups. Consecutive markers create
        /// no empty group, and a group continues across event boundaries unless a marker comes
        /// between them.
        /// </summary>
        public static List<List<SubtitleEvent.SubtitleWordItem>> SplitSubtitleEvents(IEnumerable<SubtitleEvent.SubtitleEventItem> subtitleEventItems)
        {
            List<List<SubtitleEvent.SubtitleWordItem>> result = new List<List<SubtitleEvent.SubtitleWordItem>>();
            List<SubtitleEvent.SubtitleWordItem> currentSubtitleWordList = new List<SubtitleEvent.SubtitleWordItem>();
            foreach (SubtitleEvent.SubtitleEventItem itemStorage in subtitleEventItems)
            {
                foreach (var subtitleEventWordItem in itemStorage.SubtitleWordList)
                {
                    if (subtitleEventWordItem.Word == null)
                    {
                        if (currentSubtitleWordList.Any())
                        {
                            result.Add(currentSubtitleWordList.ToList());
                            currentSubtitleWordList.Clear();
                        }
                    }
                    else
                    {
                        currentSubtitleWordList.Add(subtitleEventWordItem);
                    }
                }
            }
            if (currentSubtitleWordList.Any())
            {
                result.Add(currentSubtitleWordList.ToList());
            }

            return result;
        }

        /// <summary>
        /// The counter is written as four digits (7 becomes 0007); above 9999 only the last four
        /// digits remain.
        /// </summary>
        public static string CreateDVDAsubScript(IEnumerable<SubtitleEventItem> subtitleEventList)
        {
            StringBuilder sb = new StringBuilder();
            int counter = 1;
            foreach (SubtitleEvent.SubtitleEventItem itemStorage in subtitleEventList)
            {
                var titleWithWordsList = ExtractTitlesAndWords(itemStorage.SubtitleWordList);
                titleWithWordsList = titleWithWordsList.OrderBy(titleWithWords => titleWithWords.Title.WordStartTime).ToList();
                foreach (var titleWithWords in titleWithWordsList)
                {
                    string titleWithWordsStr = "";
                    foreach (var word in titleWithWords.Words)
                    {
                        titleWithWordsStr += word.Word + " ";
                    }

                    sb.Append(counter / 1000 % 10);
                    sb.Append(counter / 100 % 10);
                    sb.Append(counter / 10 % 10);
                    sb.Append(counter / 1 % 10);
                    sb.Append('\t');
                    sb.Append(TimeToString(titleWithWords.Title.WordStartTime));
                    sb.Append('\t');
                    sb.Append(TimeToString(titleWithWords.Title.WordEndTime));
                    sb.Append('\t');
                    sb.AppendLine(titleWithWordsStr);
                    sb.AppendLine();
                    counter++;
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Rounds to multiples of 100,000 units, splits ToString at the culture's decimal
        /// separator, and turns the fraction into two digits. If ToString gave 00:00:01.230, the
        /// fraction 230 becomes 23 and the result is 00:00:01:23.
        /// </summary>
        private static string TimeToString(TimeCode time)
        {
            string[] seperator = new[] { System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator };
            long roundingValue = 100000L;
            long nanos = time.Nanos;
            double roundNanos = Math.Round((double)nanos / roundingValue);
            nanos = (long)roundNanos * roundingValue;
            time = TimeCode.FromTimecode(Timecode.FromNanos(nanos));

            string[] timeSplit = time.ToString().Split(seperator, StringSplitOptions.None);
            StringBuilder sb = new StringBuilder();
            sb.Append(timeSplit[0]);
            sb.Append(':');
            long illustratedVideoStandardFrame = (long)Math.Round(double.Parse(timeSplit[1]) / 10);
            sb.Append(illustratedVideoStandardFrame / 10);
            sb.Append(illustratedVideoStandardFrame % 10);

            return sb.ToString();
        }

        public static string CreateSubtitlesAsText(IEnumerable<SubtitleEventItem> subtitleEventList)
        {
            StringBuilder sb = new StringBuilder();
            List<List<SubtitleEvent.SubtitleWordItem>> splittedSubtitleEvents = SplitSubtitleEvents(subtitleEventList);
            foreach (var splittedSubtitleEvent in splittedSubtitleEvents)
            {
                // Joins the items' ToString texts with spaces, one line per group, followed by a
                // final blank line.
                string subtitleEventStr = string.Join(" ", splittedSubtitleEvent).Trim();
                sb.AppendLine(subtitleEventStr);
            }
            sb.AppendLine();

            return sb.ToString();
        }
    }
}
