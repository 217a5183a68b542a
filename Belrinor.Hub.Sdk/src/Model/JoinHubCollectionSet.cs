/*
 * Links a hub collection set id to a user id with a last sync time.
 */
using System;

namespace Belrinor.Hub.Sdk.Model
{
    public class JoinHubCollectionSet
    {
        public int HubCollectionSetId { get; set; }

        public int UserId { get; set; }

        public DateTime LastSyncTime { get; set; }
    }
}
