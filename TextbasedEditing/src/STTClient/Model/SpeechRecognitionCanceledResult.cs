/*
 * Payload of the hub's Canceled callback. Its strings default to empty.
 */
namespace STTClient.Model
{
    public class SpeechRecognitionCanceledResult
    {
        public string ErrorCode { get; set; } = string.Empty;
        public string ErrorDetails { get; set; } = string.Empty;
        public string Reason { get; set; } = string.Empty;
    }
}
