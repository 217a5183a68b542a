/*
 * Static helpers for asset handling against the Hub: classifying a file by its extension, deleting
 * an asset locally, on the Hub or both, paging through a user's content collections, and pairing
 * and filtering lists of local and Hub assets. MergeLocalAndOnlineAssets links each local item
 * with the Hub item carrying its recorded Hub id by giving each the other's file info.
 * FilterAssets then selects items from the two lists by their IsLocal and IsOnline flags. The
 * delete path dispatches on DeleteOptions to MxAssetFile's own removal methods.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belrinor.Hub.Sdk.Api;
using Belrinor.Hub.Sdk.Api.Helpers;
using Belrinor.Hub.Sdk.Common;
using Belrinor.Hub.Sdk.Common.Helpers;
using Belrinor.Hub.Sdk.Converters;
using Belrinor.Hub.Sdk.helpers;
using Belrinor.Hub.Sdk.Model;
using Belrinor.Hub.Sdk.SdkInterface;
using Newtonsoft.Json;

namespace Belrinor.Hub.Sdk.StateMachines
{
    internal class MxAssetHelpers
    {
        /// <summary>
        /// Retrieve BelrinorAssetType based on the file extension provided
        /// </summary>
        /// <param name="filename">File name</param>
        /// <returns>Belrinor asset type</returns>
        public static AssetType GetAssetTypeFromMimeType(string filename)
        {
            // The extension is lowercased first, so an upper-case extension matches the same way.
            // It is checked against image, then video, then audio types, and the first match wins.
            if (MimeTypes.IsValidType(Path.GetExtension(filename).ToLower(), typeof(MimeTypes.Image)))
            {
                return AssetType.PHOTO;

            }
            else if (MimeTypes.IsValidType(Path.GetExtension(filename).ToLower(), typeof(MimeTypes.Video)))
            {
                return AssetType.VIDEO;

            }
            else if (MimeTypes.IsValidType(Path.GetExtension(filename).ToLower(), typeof(MimeTypes.Audio)))
            {
                return AssetType.AUDIO;

            }

            // Reached when the extension belongs to none of the three categories.
            return AssetType.OTHER;
        }


        /// <summary>
        /// To delete asset either online and local
        /// </summary>
        /// <param name="file">Asset file to delete</param>
        /// <param name="options">Delete options</param>
        /// <returns></returns>
        internal static async Task DeleteAsset(MxHubUser user, MxAssetFile file, DeleteOptions options, CancellationToken cancellationToken = default(CancellationToken))
        {
            // An action value outside these three cases does nothing.
            switch (options.DeleteAction)
            {
                case DeleteOptions.Action.DeleteLocal:
                    await DeleteAssetLocal(file, options);
                    break;
                case DeleteOptions.Action.DeleteOnline:
                    await DeleteAssetOnline(user, file, cancellationToken);
                    break;
                // Hub removal runs first and is awaited, so if it throws, the local copy is not
                // removed.
                case DeleteOptions.Action.DeleteAll:
                    await DeleteAssetOnline(user, file, cancellationToken);
                    await DeleteAssetLocal(file, options);
                    break;
            }
        }


        private static async Task DeleteAssetLocal(MxAssetFile file, DeleteOptions options)
        {
            // Each InnerOptions flag becomes its own boolean, so folder cleanup and parent-folder
            // removal can be set independently.
            await file.RemoveFromLocal(options.Options.HasFlag(DeleteOptions.InnerOptions.CleanUpFolders), options.Options.HasFlag(DeleteOptions.InnerOptions.RemoveParentFolders));
        }

        private static async Task DeleteAssetOnline(MxHubUser user,MxAssetFile file, CancellationToken cancellationToken)
        {
            await file.RemoveFromHub(user);
        }


        /// <summary>
        /// Return user content collections based on the parameters provided
        /// </summary>
        /// <param name="cancellationToken">Used to cancel the request</param >
        /// <param name="sortBy">Sort type option</param>
        /// <param name="sorting">Sort order direction</param>
        /// <param name="parentCollectionSetId">Hub content collection id. Example, a collection id where there are other collections and assets. Set to -1 as default to indicate not to filter 
        /// by any content collection user has access to</param >
        /// <returns></returns>
        public static async Task<List< MxAssetCollection>> GetMxAssetCollectionsFromHubUser(CancellationToken cancellationToken, MxHubUser user, ContentSortBy sortBy = ContentSortBy.None, ContentSorting sorting = ContentSorting.None, int parentCollectionSetId = -1)
        {
            // A new ContentApi is built on every call, using the host name from the shared
            // ConfigSettings instance.
            var api = new ContentApi(new Settings
            {
                ApiHostName = ConfigSettings.Instance.ApiHostName
            });

            // Pages are requested from 1 upward, 100 entries at a time.
            var currentPage = 1;
            var pageSize = 100;
            var tempList = new List<MxAssetCollection>();
            Dictionary<int, DbCollection> contentMap;
            do
            {
                // A token is fetched again for each page. Looping stops when a page returns fewer
                // than 100 entries, so 250 collections take pages of 100, 100 and 50. When the
                // total is an exact multiple of 100, one more request is made and returns an empty
                // page.
                contentMap = JsonParseConvert<Dictionary<int, DbCollection>>.Parse(await api.GetCollectionPage(await user.GetToken(), currentPage++, pageSize, cancellationToken, sortBy, sorting, parentCollectionSetId));
                // Only the dictionary values are used. Each DbCollection is wrapped in an
                // MxAssetCollection in the dictionary's enumeration order.
                contentMap.Values.ToList().ForEach(c => tempList.Add(new MxAssetCollection(c)));
            } while (contentMap.Count == pageSize);

            return tempList.ToList();
        }

        /// <summary>
        /// Filters assets based object provided
        /// </summary>
        /// <param name="user"></param>
        /// <param name="filter"></param>
        /// <param name="localAssets"></param>
        /// <param name="hubAssets"></param>
        /// <param name="sortBy"></param>
        /// <param name="sorting"></param>
        /// <returns></returns>
        public static List<MxAssetFile> FilterAssets(MxHubUser user,eAvailability filter,List<MxAssetFile> localAssets,List<MxAssetFile> hubAssets,ContentSortBy sortBy = ContentSortBy.None, ContentSorting sorting = ContentSorting.None)
        {
            // Starts empty, so an unmatched filter, a null list or an empty list yields an empty
            // list rather than null.
            var results = new List<MxAssetFile>();

            switch (filter)
            {
                case eAvailability.LocalOnly:

                    if (localAssets?.Count > 0)
                    {
                        results = localAssets.Where(localItem => localItem.IsOnline == false).ToList();
                    }
                    break;
                case eAvailability.OnlineOnly:
                    // OnlineOnly needs a user; without one it returns nothing.
                    if (user != null && hubAssets?.Count > 0)
                    {
                        results = hubAssets.Where(item => item.IsLocal == false).ToList();
                    }
                    break;
                case eAvailability.LocalAndOnline:
                    // Items that are both local and online are taken only from the local list, so
                    // a Hub-list item with the same flags is not returned here.
                    if (user != null && localAssets?.Count > 0)
                    {
                        results = localAssets.Where(item => item.IsLocal == true && item.IsOnline == true).ToList();
                    }
                    break;
                case eAvailability.All:
                    // All joins the three other selections without checking the user, and a null
                    // list just skips its part. Results come in order: local-only, then
                    // online-only, then local-and-online.
                    var localOnlyUnSyncItems = localAssets?.Where(localItem => localItem.IsOnline == false).ToList();
                    var onlineOnlyUnSyncItems = hubAssets?.Where(item => item.IsLocal == false).ToList();
                    var localAndOnline = localAssets?.Where(item => item.IsLocal == true && item.IsOnline == true).ToList();

                    if (localOnlyUnSyncItems != null)
                    {
                        results.AddRange(localOnlyUnSyncItems);
                    }

                    if (onlineOnlyUnSyncItems != null)
                    {
                        results.AddRange(onlineOnlyUnSyncItems);
                    }

                    if (localAndOnline != null)
                    {
                        results.AddRange(localAndOnline);
                    }

                    break;
            }

            return results;
        }



        /// <summary>
        /// For each local item, the first Hub id recorded for this user is looked up among
        /// hubAssets by HubFileInfo.Id. For example, a local item recorded with id 42 is paired
        /// with the Hub asset whose Id is 42. Local items with no recorded id or no match are left
        /// unchanged, and neither list is reassigned or resized.
        /// </summary>
        public static void MergeLocalAndOnlineAssets(MxHubUser user,ref List<MxAssetFile> localAssets, ref List<MxAssetFile> hubAssets)
        {
            for (int x = 0; x < localAssets.Count; x++)
            {
                var localItem = localAssets[x];
                //locate matching items in local and find matching items in hub
                var hubIdInfo = localItem.LocalFileInfo.GetHubIds(user).FirstOrDefault();
                if (hubIdInfo != null)
                {
                    int hubId = hubIdInfo.HubContentId;
                    // This is a linear search for each local item, and when several Hub assets
                    // share the id, the first is used.
                    var foundItem = hubAssets.Where(asset => asset.HubFileInfo.Id == hubId).FirstOrDefault();
                    if (foundItem != null)
                    {
                        //merge them to show combined local info and hub fileinfo for a more accure representation
                        localItem.SetHubInfo(foundItem.HubFileInfo);
                        foundItem.SetLocalInfo(localItem.LocalFileInfo);
                    }
                }
            }
        }
    }
}
