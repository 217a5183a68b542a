/*
 * Holds static, settable references to one arrangers control, speech event and subtitle event,
 * shared by all code in the process.
 */
using CalsaVel.Vegas.Ai.TextBasedEditing.Arrangers;

namespace CalsaVel.Vegas.Ai.TextBasedEditing
{
    public class Windows
    {
        public static ArrangersUserControl ArrangersUserControl { get; set; }
        public static SpeechEvent SpeechEvent { get; set; }
        
        public static SubtitleEvent SubtitleEvent { get; set; }
    }
}
