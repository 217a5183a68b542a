/*
 * Maps each of three built-in hub containers to a fixed GUID and a display name, and creates those
 * containers on the hub. Static lookups translate between id, GUID and name. The constructor uses
 * them to fill Name and GUID from a HubContainerId. Create then passes Name and GUID to
 * HubIntegration.Container.Create under the destination item.
 */
using CalsaVel.Vegas.BelrinorHubIntegration;
using CalsaVel.Vegas.BelrinorHubIntegration.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls
{
    public class DefaultContainer
    {
        /// <summary>
        /// Only VEGASProjects, MediaShare and VEGASContent have entries, so any other
        /// HubContainerId is absent from both tables.
        /// </summary>
        private static Dictionary<HubContainerId, Guid> DefaultContainerGUIDs { get; } = new Dictionary<HubContainerId, Guid>() 
        {
            {HubContainerId.VEGASProjects, new Guid("1BFED505-4490-440B-BC5F-248D77E2D8B1")},
            {HubContainerId.MediaShare, new Guid("1E57F1CC-23D4-4C5F-8020-67919975F667")},
            {HubContainerId.VEGASContent, new Guid("2B391065-265B-4D85-84B5-2911D38D964E")},
        };

        private static Dictionary<HubContainerId, string> DefaultContainerIds { get; } = new Dictionary<HubContainerId, string>()
        {
            {HubContainerId.VEGASProjects, "VEGAS Projects"},
            {HubContainerId.MediaShare, "Media Share"},
            {HubContainerId.VEGASContent, "VEGAS Content"},
        };

        public static HubContainerId GetContainerIdByGuid(Guid guid)
        {

            // An unknown GUID matches nothing, and FirstOrDefault yields a default KeyValuePair,
            // so the result is default(HubContainerId).
            return DefaultContainerGUIDs.FirstOrDefault(x => x.Value == guid).Key;
        }

        public static Guid GetContainerGuidById(HubContainerId id)
        {
            // An id without an entry, such as VEGASProjectsSubFolder, gives Guid.Empty.
            return DefaultContainerGUIDs.FirstOrDefault(x => x.Key == id).Value;
        }

        public static HubContainerId GetContainerIdByName(string name)
        {
            // Comparison is exact and case-sensitive, so "vegas projects" does not match and
            // returns default(HubContainerId).
            return DefaultContainerIds.FirstOrDefault(x => x.Value == name).Key;
        }

        public static string GetContainerNameById(HubContainerId id)
        {
            // Returns null for an id without an entry.
            return DefaultContainerIds.FirstOrDefault(x => x.Key == id).Value;
        }
        public DefaultContainer(HubContainerId id)
        {
            Id = id;
            // Name and GUID come from the same id, so both tables must list an id for both
            // properties to be set.
            Name = GetContainerNameById(id);
            GUID = GetContainerGuidById(id);
        }
        public string Name
        {
            get;
            set;
        }

        public bool HasContainer
        {
            get;
            set;
        }

        public bool IsOnCreating
        {
            get;
            set;
        }

        public HubContainerId Id
        {
            get;
            set;
        }

        public Guid GUID
        {
            get;
            set;
        }

        /// <param name="destination">IExplorerItemImpl implementation where container will be placed.</param>
        public async Task<IContainer> Create(IExplorerItemImpl destination)
        {
            // A null result leaves HasContainer unchanged, and nothing here sets it back to false.
            var container = await HubIntegration.Container.Create(Name, GUID, destination.Id, null);
            if (container != null)
            {
                HasContainer = true;
            }
            return container;
        }
    }
}
