/*
 * Static helpers for hub containers. They list a parent's children filtered by type, create a
 * container from a local path, and move or copy explorer items into a hub destination. Moving an
 * item that is already in the hub calls MoveTo. Every other move, and every copy, goes through
 * destination.Create with a path worked out from the two items' Location values.
 */
using CalsaVel.Vegas.BelrinorHubIntegration;
using CalsaVel.Vegas.BelrinorHubIntegration.Enum;
using CalsaVel.Vegas.BelrinorHubIntegration.Model;
using CalsaVel.Vegas.BelrinorHubIntegration.Option;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls
{
    class VegasHubUtils
    {
        /// <summary>
        /// List yields the matching ids and Get fetches their containers. The default parentGuid,
        /// Guid.Empty, is the Id that VegasHubRoot reports.
        /// </summary>
        public static async Task<List<IContainer>> RetrieveChildren(ContainerType containerType, Guid parentGuid = default)
        {
            var filter = new Filtering
            {
                ContainerTypes = new List<ContainerType>() { containerType }
            };
            var result = await HubIntegration.Container.List(parentGuid, filter);
            return await HubIntegration.Container.Get(result);
        }

        /// <summary>
        /// The container is named after the path's last segment. A directory, or any path whose
        /// attributes cannot be read, gets no media path; for those the destination is refreshed
        /// and enumerated again with onFinished. A file only calls onFinished. Example:
        /// "D:\Clips\a.mp4" gives name "a.mp4" with that media path, and "D:\Clips" gives name
        /// "Clips" with none. A new Guid is generated when none is passed.
        /// </summary>
        public static async void Create(string sourcePath, IExplorerItemImpl destination, Action onFinished, Guid guid = default)
        {
            string containerName = sourcePath ;
            string mediaPath = sourcePath;
            
            try
            {
                containerName = Path.GetFileName(sourcePath);
                FileAttributes sourceType = File.GetAttributes(sourcePath);
                if (sourceType.HasFlag(FileAttributes.Directory))
                {
                    mediaPath = null;
                }
            }
            catch
            {
                // If GetFileName itself threw, containerName stays the full source path.
                mediaPath = null;
            }
            var Container = await HubIntegration.Container.Create(containerName, guid == Guid.Empty ? Guid.NewGuid() : guid, destination.Id, mediaPath);

            if (mediaPath == null)
            {
                destination?.Refresh();
                destination?.EnqueueEnumeration(onFinished);
            }
            else
            {
                onFinished();
            }
        }

        /// <summary>
        /// Only VegasHubRoot, VegasHubFolder and VegasHubFile count as hub items; null gives false.
        /// </summary>
        public static bool IsHubImplementation(IExplorerItemImpl source)
        {
            try
            {
                if (source == null)
                { 
                    return false;
                }
                if (source is VegasHubRoot)
                {
                    return true;
                }
                if (source is VegasHubFolder)
                {
                    return true;
                }
                if (source is VegasHubFile)
                {
                    return true;
                }
            }
            catch
           {
           return false;    
           }
            return false;
        }
        public static async void Move(IExplorerItemImpl source, IExplorerItemImpl destination, Action onFinished)
        {
            if (IsHubImplementation(source))
            {
                // Moves within the hub by id, from the source's parent to the destination, and
                // then enumerates the destination again with onFinished.
                await HubIntegration.Container.MoveTo(source.Id, source.ParentId, destination.Id);
                destination.Refresh();
                destination.EnqueueEnumeration(onFinished);
            }
            else
            {
                string sourceLocation = source.Location;
                string dest = destination.Location + @"\" + source.PathPartName;
                // Prefers the source's own Location. Otherwise it builds one under the
                // destination: Location "C:\Hub" and PathPartName "clip" give "C:\Hub\clip", and a
                // null destination Location gives "\clip", trimmed to "clip".
                string location = string.IsNullOrEmpty(sourceLocation) ?  dest.Trim('\\') : sourceLocation;
                destination.Create(location, onFinished);
            }
        }

        /// <summary>
        /// Unlike Move, Copy does no hub check: every source goes through destination.Create, using
        /// the same path rule as a Move from outside the hub.
        /// </summary>
        public static void Copy(IExplorerItemImpl source, IExplorerItemImpl destination, Action onFinished)
        {
            string sourceLocation = source.Location;
            string dest = destination.Location + @"\" + source.PathPartName;
            string location = string.IsNullOrEmpty(sourceLocation) ? dest.Trim('\\') : sourceLocation;
            destination.Create(location, onFinished);
        }
    }
}
