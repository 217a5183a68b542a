/*
 * Payload of Recognizing and Recognized callbacks. Text defaults empty; Words may be null.
 */
using System.Collections.Generic;

namespace STTClient.Model
{
    public class SpeechRecognitionResult
    {
        public string Text { get; set; } = string.Empty;
        public long Ticks { get; set; }
        public List<WordLevelTimingResult> Words { get; set; }
    }
}
