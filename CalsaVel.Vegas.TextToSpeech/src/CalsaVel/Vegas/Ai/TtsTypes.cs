namespace CalsaVel.Vegas.Ai
{
    /// <summary>
    /// Where the ElevenLabs API token is kept between sessions.
    /// </summary>
    internal interface IElevenLabsCredentialStore
    {
        string Load();
        void Save(string token);
        void Delete();
    }

    /// <summary>
    /// The first rule an online synthesis request breaks, in the order ValidateOptions checks them.
    /// </summary>
    internal enum ElevenLabsOptionsValidationError
    {
        None,
        CheckInRequired,
        EnterToken,
        SelectLanguage,
        SelectVoice,
        TextTooLong
    }

    /// <summary>
    /// One offline voice: its id as the speech service knows it, display name and gender.
    /// </summary>
    internal sealed class VoiceInfo
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Gender { get; set; }
    }

    /// <summary>
    /// Texts of the panel, from the host's string table under "Text2Speech.".
    /// </summary>
    internal static class Localizer
    {
        public static string Localize(string key)
        {
            return Vegas.LRZ("Text2Speech." + key);
        }
    }
}
