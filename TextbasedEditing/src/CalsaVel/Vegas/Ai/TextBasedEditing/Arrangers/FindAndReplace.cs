/*
 * Searches the word lists of script events, keeps the matches in one shared list and tracks a
 * current match through each word's toReplace flag. ResetAllFoundWords must run before
 * FindAllWords, since the search appends to the list without clearing it. SelectPrevFound and
 * SelectNextFound move the current match with wrap-around. The replace methods change word text in
 * memory, and SaveScriptEventItem writes a script event back to its audio event.
 */
using System;
using System.Linq;
using CalsaVel.Vegas;
using System.Collections.ObjectModel;

namespace CalsaVel.Vegas.Ai.TextBasedEditing.Arrangers
{
	public class FindAndReplace
	{
        /// <summary>
        /// Matches in scan order, script event by script event and word by word; static, so every
        /// caller shares one search.
        /// </summary>
        public static ObservableCollection<ScriptEvent.WordItem> FoundWordList = new ObservableCollection<ScriptEvent.WordItem>();

        /// <summary>
        /// Empties the match list and clears the searching, found and current flags of every word,
        /// pauses included.
        /// </summary>
        public static void ResetAllFoundWords(ObservableCollection<ScriptEvent.ScriptEventItem> scriptEventList)
        {
            FoundWordList.Clear();
            foreach (ScriptEvent.ScriptEventItem scriptEvent in scriptEventList)
            {
                foreach (ScriptEvent.WordItem word in scriptEvent.WordList)
                {
                    word.isSearching = false;
                    word.isFound = false;
                    word.toReplace = false;
                }
            }
        }

        /// <summary>
        /// An empty or null find matches everything. With wholeWords the whole item must equal
        /// find; otherwise find may occur anywhere in it. For find "cat" and item "Cats" ignoring
        /// case, the substring test is true and the whole-word test false; with case sensitivity
        /// both are false.
        /// </summary>
        public static bool FindFilter(string find, string item, bool wholeWords, bool caseSensitive)
		{
			bool Found = false;

            if (string.IsNullOrEmpty(find))
                return true;

			if (wholeWords)
			{
                return ((String.Compare(item, find, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) == 0));
                
			}
			else
			{
                Found = (item.IndexOf(find, caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) >= 0);
            }

            return Found;
        }

        /// <summary>
        /// Empty text returns before any word is touched, leaving whatever ResetAllFoundWords
        /// cleared. Pauses are skipped; every other word is marked as searched and tested, and the
        /// first hit becomes the current match.
        /// </summary>
        public static void FindAllWords(string text, ObservableCollection<ScriptEvent.ScriptEventItem> scriptEventList, bool wholeWords, bool caseSensitive)
        {
            if (string.IsNullOrEmpty(text))
                return;

            foreach (ScriptEvent.ScriptEventItem scriptEvent in scriptEventList)
            {
                foreach (ScriptEvent.WordItem word in scriptEvent.WordList)
                {
                    if (!word.IsPause)
                    {
                        word.isSearching = true;
                        word.isFound = FindFilter(text, word.Word, wholeWords, caseSensitive);
                        word.toReplace = false;

                        if (word.isFound)
                        {
                            FoundWordList.Add(word);
                        }
                    }
                }
            }

            if (FoundWordList.Any())
                FoundWordList.First().toReplace = true;
        }

        /// <summary>
        /// Moves the current match one back, wrapping from first to last: with three matches and
        /// the current at index 0, index 2 becomes current. Does nothing when there is no current
        /// match.
        /// </summary>
        public static void SelectPrevFound()
        {
            ScriptEvent.WordItem found = FoundWordList.FirstOrDefault(word => word.toReplace);
            if (found == null)
                return;

            found.toReplace = false;

            int foundindex = FoundWordList.IndexOf(found);

            if (foundindex > 0)
                FoundWordList[foundindex - 1].toReplace = true;
            else
                FoundWordList[FoundWordList.Count - 1].toReplace = true;
        }

        /// <summary>
        /// Moves the current match one forward, wrapping from last to first, so index 2 of three
        /// goes to index 0.
        /// </summary>
        public static void SelectNextFound()
        {
            ScriptEvent.WordItem found = FoundWordList.FirstOrDefault(word => word.toReplace);
            if (found == null)
                return;

            found.toReplace = false;

            int foundindex = FoundWordList.IndexOf(found);

            if (foundindex < (FoundWordList.Count - 1))
                FoundWordList[foundindex + 1].toReplace = true;
            else
                FoundWordList[0].toReplace = true;
        }

        /// <summary>
        /// Finds the script event whose word list holds this word, comparing with ==; returns null
        /// when none does.
        /// </summary>
        public static ScriptEvent.ScriptEventItem FindScriptEventItemFromWord(ScriptEvent.WordItem searchWord, ObservableCollection<ScriptEvent.ScriptEventItem> scriptEventList)
        {
            foreach (ScriptEvent.ScriptEventItem scriptEvent in scriptEventList)
            {
                foreach (ScriptEvent.WordItem word in scriptEvent.WordList)
                {
                    if (searchWord==word)
                        return scriptEvent;
                }
            }
            return null;
        }

        /// <summary>
        /// Blank or whitespace replacement text changes nothing; the edits stay in memory until the
        /// caller saves each script event.
        /// </summary>
        public static void ReplaceAll(string text)
        {
            foreach (ScriptEvent.WordItem word in FoundWordList)
            {
                if (!string.IsNullOrWhiteSpace(text))
                    word.Word = text;
            }
        }

        /// <summary>
        /// Replaces the current match and advances to the next one. Returns that word even when
        /// blank text left it unchanged, and null when there is no current match.
        /// </summary>
        public static ScriptEvent.WordItem ReplaceOne(string text)
        {
            ScriptEvent.WordItem found = FoundWordList.FirstOrDefault(word => word.toReplace);

            if (found != null && !string.IsNullOrWhiteSpace(text))
            {
                found.Word = text;
                SelectNextFound();
            }
            return found;
        }

        public static void SaveScriptEventItem(ScriptEvent.ScriptEventItem scriptEvent)
        {
            if (scriptEvent == null)
                return;

            // Looks up the audio event by the script event's id, then runs the reset and the save
            // of its custom data in that order.
            TrackEvent audioEvent = ScriptEvent.GetAudioEventFromID(scriptEvent.EventID);

            ScriptEvent.Reset_WordListAsCustomData(audioEvent);

            ScriptEvent.SaveToMediaAsCustomData(audioEvent, scriptEvent);
        }
    }
}
