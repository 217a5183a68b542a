using System;

namespace Belrinor.Hub.Sdk.Api.ResponseTypes
{
    /// <summary>
    /// Sync times the hub gives back after a change of a content item.
    /// </summary>
    public class SyncDatesResponse
    {
        public DateTime ContentSyncTimeUtc { get; set; }
        public DateTime DataSyncTimeUtc { get; set; }
    }

    public class LoginResponse
    {
        public string Token { get; set; }
        public int UserId { get; set; }
    }
}
