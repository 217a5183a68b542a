using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Belrinor.Hub.Sdk.Api;
using Belrinor.Hub.Sdk.BackendAPI.Model;
using Belrinor.Hub.Sdk.Common;
using Belrinor.Hub.Sdk.Common.Helpers;
using Belrinor.Hub.Sdk.Model;

namespace Belrinor.Hub.Sdk.SdkInterface
{
    /// <summary>
    /// An asset as the user sees it: a local catalogue file, a hub item, or both once merged.
    /// Saves are synchronous: EF Core 3.1's async save fails under Mono (its ValueTask type and
    /// Mono's DbConnection.BeginTransactionAsync differ).
    /// </summary>
    public class MxAssetFile
    {
        internal MxAssetFile(MxLocalFileInfo localFileInfo)
        {
            LocalFileInfo = localFileInfo;
        }

        internal MxAssetFile(MxHubFileInfo hubFileInfo)
        {
            HubFileInfo = hubFileInfo;
        }

        public MxLocalFileInfo LocalFileInfo { get; private set; }

        internal MxHubFileInfo HubFileInfo { get; private set; }

        public bool IsLocal => LocalFileInfo != null;

        public bool IsOnline => HubFileInfo != null;

        public string FileName => LocalFileInfo?.FileName ?? HubFileInfo?.BlobName;

        /// <summary>
        /// The local path, or the hub address for an asset that is online only.
        /// </summary>
        public string FilePath => IsLocal ? LocalFileInfo.GetFilePath(ProductionDBContextSingleton.Instance) : HubFileInfo?.BlobUri?.ToString();

        internal void SetHubInfo(MxHubFileInfo hubFileInfo)
        {
            HubFileInfo = hubFileInfo;
        }

        internal void SetLocalInfo(MxLocalFileInfo localFileInfo)
        {
            LocalFileInfo = localFileInfo;
        }

        /// <summary>
        /// Renames the catalogue entry, and the file on disk when renameFile is set.
        /// </summary>
        public void Rename(string newName, bool renameFile)
        {
            if (!IsLocal)
                return;
            var db = ProductionDBContextSingleton.Instance;
            var oldPath = FilePath;
            LocalFileInfo.FileName = newName;
            db.SaveChangesOrRollbackOnError();
            if (renameFile && File.Exists(oldPath))
                File.Move(oldPath, Path.Combine(Path.GetDirectoryName(oldPath), newName));
        }

        /// <summary>
        /// Deletes the file from disk and from the catalogue. cleanUpFolders also removes its folder
        /// when that is left empty; removeParentFolders goes on upward through empty parents.
        /// </summary>
        public async Task RemoveFromLocal(bool cleanUpFolders, bool removeParentFolders)
        {
            if (!IsLocal)
                return;
            var db = ProductionDBContextSingleton.Instance;
            var info = LocalFileInfo;
            var filePath = FilePath;

            db.RemoveRange(info.Keywords);
            db.RemoveRange(info.HubIds);
            db.MxAssetFileInfos.Remove(info);
            db.SaveChangesOrRollbackOnError();
            if (File.Exists(filePath))
                File.Delete(filePath);
            LocalFileInfo = null;

            var folderId = info.ParentFolderId;
            var dirPath = Path.GetDirectoryName(filePath);
            var removeFolder = cleanUpFolders;
            while (removeFolder && folderId != null)
            {
                var id = folderId.Value;
                if (db.MxAssetFileInfos.Any(f => f.ParentFolderId == id) || db.AssetFolders.Any(f => f.ParentFolderId == id))
                    break;
                var folder = db.AssetFolders.Find(id);
                db.AssetFolders.Remove(folder);
                db.SaveChangesOrRollbackOnError();
                if (Directory.Exists(dirPath) && !Directory.EnumerateFileSystemEntries(dirPath).Any())
                    Directory.Delete(dirPath);
                folderId = folder.ParentFolderId;
                dirPath = Path.GetDirectoryName(dirPath);
                removeFolder = removeParentFolders;
            }
        }

        /// <summary>
        /// Deletes the item on the hub and drops the user's link to it from the catalogue.
        /// </summary>
        public async Task RemoveFromHub(MxHubUser user)
        {
            if (!IsOnline)
                return;
            var api = new ContentApi(new Settings { ApiHostName = ConfigSettings.Instance.ApiHostName });
            await api.DeleteContent(await user.GetToken(), HubFileInfo.Id);

            if (IsLocal)
            {
                var db = ProductionDBContextSingleton.Instance;
                var links = LocalFileInfo.HubIds.Where(h => h.HubContentId == HubFileInfo.Id && h.UserId == user.Id).ToList();
                links.ForEach(h => LocalFileInfo.HubIds.Remove(h));
                db.RemoveRange(links);
                db.SaveChangesOrRollbackOnError();
            }
            HubFileInfo = null;
        }
    }
}
