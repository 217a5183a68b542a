namespace Belrinor.Hub.Speech
{
    /// <summary>
    /// State of the speech hub connection, as SpeechRecognizer.GetConnectionState reports it.
    /// </summary>
    public enum ConnectionState
    {
        Connected,
        Connecting,
        Disconnected,
        Reconnecting
    }
}
