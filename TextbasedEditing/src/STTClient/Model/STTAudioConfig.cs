namespace STTClient.Model
{
    /// <summary>
    /// A helper class to configure the audio the SpeechRecognizer client.
    /// </summary>
    public class STTAudioConfig
    {
        /// <summary>
        /// Gets the format of the audio. This is how the SpeechRecognizer client will interpret the data.
        /// </summary>
        /// <value>
        /// The format.
        /// </value>
        public AudioStreamFormat Format { get; set; }

        /// <summary>
        /// Gets or sets the transcription language. Pass "auto" if you want the azure cognitive service to automatically determine the language.
        /// </summary>
        /// <value>
        /// The transcription language.
        /// </value>
        public string TranscriptionLanguage { get; set; } = "auto";
    }
}
