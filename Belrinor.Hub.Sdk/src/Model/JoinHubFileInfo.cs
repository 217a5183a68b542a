/*
 * Links a hub content id to a user id with a last sync time.
 */
using System;

namespace Belrinor.Hub.Sdk.Model
{
    public class JoinHubFileInfo
    {


        public int HubContentId { get; set; }

        public int UserId { get; set; }

        public DateTime LastSyncTime { get; set; }
    }
}
