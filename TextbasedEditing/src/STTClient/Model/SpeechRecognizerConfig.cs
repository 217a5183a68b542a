using CalsaVel.Vegas;

namespace STTClient.Model
{
    /// <summary>
    /// This provides the <see cref="Belrinor.Hub.Speech.SpeechRecognizer"/>  with the configuration it needs to communicate with the hub.
    /// </summary>
    public class SpeechRecognizerConfig
    {
        /// <summary>
        /// Values are read once, so a later change to the preference needs a new instance. An empty
        /// HubUrl or ProductKey is rejected by the SpeechRecognizer constructor checks.
        /// </summary>
        public SpeechRecognizerConfig(Vegas vegas)
        {
            HubUrl = vegas.GetPreference(TPreferenceStringType.RecognitionServiceHubUrl);
            ProductKey = vegas.GetPreference(TPreferenceStringType.RecognitionServiceProductKey);
            // This is a culture name such as "en-US".
            PreferedLanguage = vegas.AppCultureInfo.Name;
        }
        /// <summary>
        /// Gets the hub URL.
        /// </summary>
        /// <value>
        /// The hub URL.
        /// </value>
        public string HubUrl { get; private set; }
        /// <summary>
        /// Gets the product key that was provided to you.
        /// </summary>
        /// <value>
        /// The product key.
        /// </value>
        public string ProductKey { get; private set; }

        /// <summary>
        /// Gets the prefered language.
        /// </summary>
        /// <value>
        /// The prefered language.
        /// </value>
        public string PreferedLanguage { get; private set; }
    }
}
