/*
 * Links a hub collection id to a user id with a last sync time.
 */
using System;

namespace Belrinor.Hub.Sdk.Model
{
    public class JoinHubCollection
    {
        public int HubCollectionId { get; set; }

        public int UserId { get; set; }

        public DateTime LastSyncTime { get; set; }
    }
}
