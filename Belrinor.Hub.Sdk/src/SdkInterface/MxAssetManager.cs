using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belrinor.Hub.Sdk.Api;
using Belrinor.Hub.Sdk.BackendAPI.Model;
using Belrinor.Hub.Sdk.Common;
using Belrinor.Hub.Sdk.Common.Helpers;
using Belrinor.Hub.Sdk.Converters;
using Belrinor.Hub.Sdk.Model;
using Belrinor.Hub.Sdk.StateMachines;
using Microsoft.EntityFrameworkCore;

namespace Belrinor.Hub.Sdk.SdkInterface
{
    /// <summary>
    /// Entry point of the SDK: opens the local catalogue and lists and deletes assets, collections
    /// and collection sets, local and (for a signed-in user) on the hub.
    /// </summary>
    public class MxAssetManager
    {
        /// <summary>
        /// Raised when the user signs in or out and after an asset was deleted.
        /// </summary>
        public event Action ChangeEvent;

        /// <param name="databaseFilename">Catalogue file name</param>
        /// <param name="databasePath">Catalogue folder</param>
        /// <param name="recreateDatabase">Start from an empty catalogue</param>
        public MxAssetManager(string databaseFilename, string databasePath, bool recreateDatabase)
        {
            if (recreateDatabase)
                File.Delete(Path.Combine(databasePath, databaseFilename));
            ProductionDBContextSingleton.Open(databaseFilename, databasePath);
            MxHubUser.LoginChanged += () => ChangeEvent?.Invoke();
        }

        /// <summary>
        /// The assets of a collection: the local files in it, and for a hub collection its hub items,
        /// merged with the local files linked to them.
        /// </summary>
        public async Task<List<MxAssetFile>> GetAssets(MxHubUser user, MxAssetCollection collection)
        {
            var hubAssets = new List<MxAssetFile>();
            if (user != null && collection.HubCollection != null)
            {
                var api = new ContentApi(new Settings { ApiHostName = ConfigSettings.Instance.ApiHostName });
                var json = await api.GetCollectionContent(await user.GetToken(), collection.HubCollection.Id, CancellationToken.None);
                hubAssets = JsonParseConvert<List<MxHubFileInfo>>.Parse(json).Select(info => new MxAssetFile(info)).ToList();
            }

            var hubIds = hubAssets.Select(a => a.HubFileInfo.Id).ToList();
            var userId = user?.Id ?? 0;
            var localAssets = await Task.Run(() => ProductionDBContextSingleton.Instance.MxAssetFileInfos
                .Include(f => f.Collections)
                .Include(f => f.HubIds)
                .Include(f => f.Metadata)
                .Include(f => f.Keywords).ThenInclude(k => k.Keyword)
                .Where(f => f.Collections.Any(c => c.CollectionId == collection.Id)
                         || f.HubIds.Any(h => h.UserId == userId && hubIds.Contains(h.HubContentId)))
                .ToList()
                .Select(f => new MxAssetFile(f)).ToList());

            MxAssetHelpers.MergeLocalAndOnlineAssets(user, ref localAssets, ref hubAssets);
            return MxAssetHelpers.FilterAssets(user, eAvailability.All, localAssets, hubAssets);
        }

        /// <summary>
        /// The collections of a set (the top-level ones for null); at the top level the user's hub
        /// collections follow the local ones.
        /// </summary>
        public async Task<List<MxAssetCollection>> GetCollections(MxHubUser user, MxAssetCollectionSet collectionSet)
        {
            var setId = collectionSet?.Id;
            var collections = await Task.Run(() => ProductionDBContextSingleton.Instance.Collections
                .Where(c => setId == null ? !c.CollectionSets.Any() : c.CollectionSets.Any(s => s.CollectionSetId == setId))
                .ToList());
            if (user != null && collectionSet == null)
                collections.AddRange(await MxAssetHelpers.GetMxAssetCollectionsFromHubUser(CancellationToken.None, user));
            return collections;
        }

        /// <summary>
        /// The child sets of a set (the top-level sets for null).
        /// </summary>
        public Task<List<MxAssetCollectionSet>> GetCollectionSets(MxHubUser user, MxAssetCollectionSet collectionSet)
        {
            var setId = collectionSet?.Id;
            return Task.Run(() => ProductionDBContextSingleton.Instance.CollectionSets
                .Where(s => setId == null ? !s.ParentCollectionSets.Any() : s.ParentCollectionSets.Any(p => p.ParentCollectionSetId == setId))
                .ToList());
        }

        public async Task DeleteAsset(MxHubUser user, MxAssetFile file, DeleteOptions options)
        {
            await MxAssetHelpers.DeleteAsset(user, file, options);
            ChangeEvent?.Invoke();
        }
    }
}
