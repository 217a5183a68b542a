/*
 * Keeps the per-word transcript of an audio event or of its media: words and pauses, each with a
 * start time and a length, stored in the host's custom-data containers under one fixed GUID.
 * Editable WordItem objects raise change notifications. The plain WordItemBase copies are what get
 * written, so every save converts WordItem to WordItemBase and every load converts back.
 * GetCustomData looks at the active take's media first and falls back to the event's own list only
 * when that is empty, reporting which level answered. AddPause fills the gaps between words with
 * pause items so the list spans the whole event.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Vegas = CalsaVel.Vegas.Vegas;

namespace CalsaVel.Vegas.Ai.TextBasedEditing.Arrangers
{
    [Serializable]
    public class ScriptEvent
    {
        public ScriptEvent()
        {
           
        }
       
        /// <summary>
        /// Plain form of a word with no change events. The Set overloads write lists of this type,
        /// and the Get methods only accept a stored list of this exact type back.
        /// </summary>
        [Serializable]
        public class WordItemBase
        {
            public WordItemBase()
            {
                    
            }
            public WordItemBase(string word, bool isPause, TimeCode wordLength, TimeCode wordStartTime)
        {
            Word = word;
            IsPause = isPause;
            WordLength = wordLength;
            WordStartTime = wordStartTime;
        }

            public string Word { get; set; }
            public bool IsPause { get; set; }
            public TimeCode WordLength { get; set; }
            public TimeCode WordStartTime { get; set; }
        }
        /// <summary>
        /// Editable word used for display. Only Word and the three flags raise PropertyChanged.
        /// IsPause, WordLength and WordStartTime are auto-properties and notify nothing when
        /// changed.
        /// </summary>
        public class WordItem : IComparable<WordItem>,INotifyPropertyChanged
        {
            private bool _isSearching;
            private bool _isFound;
            private bool _toReplace;

            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            private string _Word = string.Empty; 
            public WordItem()
            {
                    
            }
            /// <summary>
            /// Used when loading: copies the four stored values, and the three flags start false.
            /// </summary>
            public WordItem(WordItemBase word)
            {
                Word = word.Word;
                IsPause = word.IsPause;
                WordLength = word.WordLength;
                WordStartTime = word.WordStartTime;
            }
            public WordItem(string word, bool isPause, TimeCode wordLength, TimeCode wordStartTime)
        {
            Word = word;
            IsPause = isPause;
            WordLength = wordLength;
            WordStartTime = wordStartTime;
        }
        /// <summary>
        /// IsPause stays false and both times keep their default TimeCode values.
        /// </summary>
        public WordItem(string word)
        {
            Word = word;
        }
            public string Word
            {
                get => _Word;
                set
                {
                    // Assigning an equal string raises no event, so rebinding the same text causes
                    // no refresh.
                    if (value != _Word)
                    {
                        _Word = value;
                        OnPropertyChanged(nameof(Word));
                    }
                }
            }
            public bool IsPause { get; set; }
            public TimeCode WordLength { get; set; }
            public TimeCode WordStartTime { get; set; }

            /// <summary>
            /// Orders by start time only. Two items with the same start compare equal, for example
            /// a zero-length pause and the word that begins right where it starts.
            /// </summary>
            public int CompareTo(WordItem other)
            {
                if (other == null) return 1; // everything compares larger than null
                return WordStartTime.CompareTo(other.WordStartTime);
            }

            /// <summary>
            /// Same pattern as Word: the event fires only when the value actually changes, for this
            /// and the two flags below.
            /// </summary>
            public bool isSearching
            {
                get => _isSearching;
                set
                {
                    if (value != _isSearching)
                    {
                        _isSearching = value;
                        OnPropertyChanged(nameof(isSearching));
                    }
                }
            }

            public bool isFound
            {
                get => _isFound;
                set
                {
                    if (value != _isFound)
                    {
                        _isFound = value;
                        OnPropertyChanged(nameof(isFound));
                    }
                }
            }

            public bool toReplace
            {
                get => _toReplace;
                set
                {
                    if (value != _toReplace)
                    {
                        _toReplace = value;
                        OnPropertyChanged(nameof(toReplace));
                    }
                }
            }
        }

        /// <summary>
        /// Adds Pause to the Script Event Word List in order to extend the Event Length to the max
        /// </summary>
        /// <param name="scriptEvent"></param>
        public static void AddPause(ScriptEventItem scriptEvent)
        {
            // A null or empty list returns at once, and WordList keeps its old value.
            if(scriptEvent.WordList == null || scriptEvent.WordList.Count == 0)
            {
                return;
            }
            // A new list is built and assigned at the end instead of inserting into the existing
            // collection. Its first item is always a leading pause from Start to the first word's
            // start, even when that length is zero.
            var newWordList = new ObservableCollection<WordItem>();
        
            //at first add the offset to the beginning if the first word is not at the beginning of the scriptevent
            newWordList.Add(new WordItem(null, true, scriptEvent.WordList.First().WordStartTime-scriptEvent.Start, scriptEvent.Start));
            // Each pass adds word i-1 and then the gap from its end to the start of word i.
            // Example: a word at 2s lasting 0.5s, followed by a word at 3s, gives a pause of 0.5s
            // starting at 2.5s.
            for (int i = 1; i < scriptEvent.WordList.Count;i++)
            {
                newWordList.Add(scriptEvent.WordList[i-1]);
                var end = scriptEvent.WordList[i - 1].WordStartTime+scriptEvent.WordList[i - 1].WordLength;
                var nextStart = scriptEvent.WordList[i].WordStartTime;
                var pause = nextStart - end;
                newWordList.Add(new WordItem(null, true, pause, end));
               
            }
           // The last word is added after the loop because the loop only adds predecessors. A
           // one-word list skips the loop and yields pause, word, pause.
           newWordList.Add(scriptEvent.WordList.Last());
           var lastEnd = scriptEvent.WordList.Last().WordStartTime + scriptEvent.WordList.Last().WordLength;
           var lastPause = scriptEvent.End - lastEnd;
          
           // When the last word runs past End, the trailing pause is clamped to start at End with
           // zero length rather than a negative length.
           if(lastEnd > scriptEvent.End)
           {
               lastEnd = scriptEvent.End;
               lastPause = new TimeCode();
           }

            newWordList.Add(new WordItem(null, true, lastPause, lastEnd));

         
            // The new list has 2n+1 items for n words: one leading pause, n words, n-1 gaps and
            // one trailing pause. Three words become seven items.
            scriptEvent.WordList = newWordList;
        }

        /// <summary>
        /// Returns null when the host, project or track list is missing, or when no audio event has
        /// the ID. Tracks without events are skipped, and only the first match is returned.
        /// </summary>
        public static TrackEvent GetAudioEventFromID(long eventId)
        {
            Vegas vegas = DomainManager.VegasDomainManager.GetVegas();
            if (vegas is null) return null;
            Project project = vegas.Project;
            if (project is null) return null;
            Tracks tracks = project.Tracks;
            if (tracks is null) return null;

            return tracks.Where(track => track.IsAudio() && track.Events.Count > 0) // Filter audio tracks
                         .SelectMany(track => track.Events) // Flatten the collection of events
                         .FirstOrDefault(trackEvent => trackEvent.EventID == eventId); // Find the first event that matches the eventId
        }

        /// <summary>
        /// Key for both the event-level and the media-level list. Because both levels share one
        /// key, GetCustomData has to decide which level to trust by checking them in order.
        /// </summary>
        public static Guid guidCustomDataWordList = new Guid("bfb92e97-1998-426c-9978-83927bf1212a");
        public static Guid GuidCustomDataWordList => guidCustomDataWordList;
        /// <summary>
        /// Clears the list at both levels inside one undo step. A null event, or a missing take or
        /// media, quietly skips the matching deletion.
        /// </summary>
        public static void  Reset_WordListAsCustomData(TrackEvent trackEvent)
        {
            using (new UndoBlock(Arrangers.LRZ("Undo.Message.Reset")))
            {
                CustomDataContainer eventData = trackEvent?.CustomData;
                eventData?.DeleteData(guidCustomDataWordList);
                CustomDataContainer mediaData = trackEvent?.ActiveTake?.Media?.CustomData;
                mediaData?.DeleteData(guidCustomDataWordList);
            }

        }
        /// <summary>
        /// The two WordItem overloads copy each item into a new WordItemBase and delegate to the
        /// matching overload below. The list passed in is left unchanged.
        /// </summary>
        public static void Set_WordListAsCustomData(ObservableCollection<WordItem> scriptEventWordList, Media media)
        {

            ObservableCollection<WordItemBase> wordItemBases = new ObservableCollection<WordItemBase>();// convert for cache
            foreach (WordItem item in scriptEventWordList)
            {
                wordItemBases.Add(new WordItemBase(item.Word, item.IsPause, item.WordLength, item.WordStartTime));
            }
            Set_WordListAsCustomData(wordItemBases, media);
        }
        public static void Set_WordListAsCustomData(ObservableCollection<WordItem> scriptEventWordList, TrackEvent trackEvent)
        {
            ObservableCollection<WordItemBase> wordItemBases = new ObservableCollection<WordItemBase>();// convert for cache
            foreach (WordItem item in scriptEventWordList)
            {
                wordItemBases.Add(new WordItemBase(item.Word, item.IsPause, item.WordLength, item.WordStartTime));
            }
            Set_WordListAsCustomData(wordItemBases, trackEvent);
        }
        /// <summary>
        /// Each write is wrapped in its own undo block, so a single save is one undoable step.
        /// </summary>
        public static void Set_WordListAsCustomData(ObservableCollection<WordItemBase> scriptEventWordList, TrackEvent trackEvent)
        {
            using (new UndoBlock(Arrangers.LRZ("Undo.Message.Set")))
            {
                CustomDataContainer cont = trackEvent.CustomData;
                cont.SetObject(guidCustomDataWordList, scriptEventWordList);
            }

        }
        public static void Set_WordListAsCustomData(ObservableCollection<WordItemBase> scriptEventWordList, Media media)
        {
            using (new UndoBlock(Arrangers.LRZ("Undo.Message.Set")))
            {
                CustomDataContainer cont = media.CustomData;
                cont.SetObject(guidCustomDataWordList, scriptEventWordList);
            }
            
        }


        /// <summary>
        /// Never returns null. An empty list comes back when nothing is stored or the stored object
        /// is not a list of WordItemBase, and loaded items are new WordItem objects.
        /// </summary>
        public static ObservableCollection<WordItem> Get_WordListAsCustomData(Media media)
        {
            ObservableCollection<WordItem> wordItems = new ObservableCollection<WordItem>();
            CustomDataContainer cont = media.CustomData;
            if (cont.GetObject(guidCustomDataWordList) is ObservableCollection<WordItemBase> readItems)// Convert to WordItem for editing
            {
                foreach (WordItemBase item in readItems)
                {
                    wordItems.Add(new WordItem(item));
                }
            }
            return wordItems;
        }
        /// <summary>
        /// Same conversion as the media overload, but reads the list stored on the event itself.
        /// </summary>
        public static ObservableCollection<WordItem> Get_WordListAsCustomData(TrackEvent trackEvent)
        {
            ObservableCollection<WordItem> wordItems = new ObservableCollection<WordItem>();
            CustomDataContainer cont = trackEvent.CustomData;
            if (cont.GetObject(guidCustomDataWordList) is ObservableCollection<WordItemBase> readItems)// Convert to WordItem for editing
            {
                foreach (WordItemBase item in readItems)
                {
                    wordItems.Add(new WordItem(item));
                }
            }
            return wordItems;
        }

        public enum Analyzation
        {
            NotAnalyzed,
            Analyzing,
            IsAnalyzed
        }

        /// <summary>
        /// Chooses where SaveToMediaAsCustomData writes. Media stores on the active take's media,
        /// and TrackEvent stores on the event alone.
        /// </summary>
        public enum EventType
        {
            Media,
            TrackEvent
        }
        /// <summary>
        /// Holds one event's transcript and placement. Only IsEnabled raises PropertyChanged.
        /// Replacing WordList, as AddPause does, raises no event.
        /// </summary>
        public class ScriptEventItem : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;
            protected virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            public Analyzation AnalyzationState { get; set; }

            public ObservableCollection<WordItem> WordList { get; set; }
            public long EventID { get; set; }
            public TimeCode End { get; set; }
            public TimeCode Start { get; set; }
            public int TrackIndex { get; set; }

            private bool _isEnabled = true;

            public bool IsEnabled
            {
                get => _isEnabled;
                set
                {
                    if (_isEnabled != value)
                    {
                        _isEnabled = value;
                        OnPropertyChanged(nameof(IsEnabled));
                    }
                }
            }
            public string FileName { get; set; }
            public bool IsFullAnalyzed { get; set; }
            public EventType CurrentEventType { get; set; }
            public ScriptEventItem()
            {
            }
            public long SortableStart { get; set; }
        }

        /// <summary>
        /// Nothing is saved when scriptEvent is null or the event has no active take, even for the
        /// TrackEvent case. An enum value outside the two cases throws.
        /// </summary>
        public static void SaveToMediaAsCustomData(TrackEvent trackEvent, ScriptEventItem scriptEvent)
        {
            if (scriptEvent == null) return;
            
            if (trackEvent != null && trackEvent.ActiveTake != null)
            {
                switch (scriptEvent.CurrentEventType)
                {
                    case EventType.Media:
                        {
                            Set_WordListAsCustomData(scriptEvent.WordList, trackEvent.ActiveTake.Media);
                        break;
                    }
                    case EventType.TrackEvent:
                        {
                            Set_WordListAsCustomData(scriptEvent.WordList, trackEvent);
                            break;
                        }
                    default:
                        {
                            throw new NotImplementedException("Event type is in a strange behaviour.");
                        }
                }
                
            }
        }

        /// <summary>
        /// Convenience overload that discards the level flag.
        /// </summary>
        public static ObservableCollection<WordItem> GetCustomData(TrackEvent trackEvent)
        {
            bool isEventLevel = false;
            return GetCustomData(trackEvent, out isEventLevel);
        }

        /// <summary>
        /// Media wins: if the active take's media has a non-empty list, it is returned and
        /// isEventLevel stays false. Only an empty or absent media list leads to reading the
        /// event's list. The flag becomes true only if that list has items. Example: empty media
        /// list plus three event words returns three items with the flag true.
        /// </summary>
        public static ObservableCollection<WordItem> GetCustomData(TrackEvent trackEvent, out bool isEventLevel)
        {
            isEventLevel = false;
            ObservableCollection<WordItem> items = null;
            var activeTake = trackEvent.ActiveTake;
            if (activeTake != null) // if media analyzed, take them 
            {
                Media media = activeTake.Media;
                items = Get_WordListAsCustomData(media);
            }
            if (items == null || items.Count == 0)// if not, check for trackevent analyzed script
            {
                items = Get_WordListAsCustomData(trackEvent);
                isEventLevel = (items != null) && (items.Count > 0);// Something written
            }
            return items;
        }

        /// <summary>
        /// Performs the full read and discards the items. The result is true only when the
        /// transcript came from the event rather than the media.
        /// </summary>
        public static bool IsAnalyzedOnEventLevel(TrackEvent trackEvent)
        {
            bool isEventLevel = false;
            GetCustomData(trackEvent, out isEventLevel);
            return isEventLevel;
        }
    }


}
