namespace STTClient.Model
{
    /// <summary>
    /// Word-level timing result containing time and  of the speech recognition output.
    /// </summary>
    public class WordLevelTimingResult
    {
        /// <summary>
        /// Gets or sets the word's duration in 100 nano seconds.
        /// </summary>
        /// <value>
        /// The word's duration in 100 nano seconds.
        /// </value>
        public int Duration { get; set; }

        /// <summary>
        /// Gets or sets the word's offset.
        /// </summary>
        /// <value>
        /// The word's offset.
        /// </value>
        public long Offset { get; set; }

        /// <summary>
        /// Gets or sets the transcription results.
        /// </summary>
        /// <value>
        /// The results.
        /// </value>
        public string Word { get; set; }

    }
}
