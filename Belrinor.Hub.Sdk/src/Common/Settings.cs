namespace Belrinor.Hub.Sdk.Common
{
    /// <summary>
    /// Connection settings handed to the hub API clients.
    /// </summary>
    public class Settings
    {
        /// <summary>
        /// Base address of the hub web service, e.g. "http://127.0.0.1:5180".
        /// </summary>
        public string ApiHostName { get; set; }
    }
}
