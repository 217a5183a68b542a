/*
 * Holds one hub file record: its numeric id, blob and thumbnail locations, user, MIME and asset
 * type, timestamps, size, metadata pairs, collections and keywords. The class builds the file's
 * local thumbnail cache path and asks the content API to remove the file's keywords, using the
 * user's token. It also turns the metadata pairs into a dictionary or looks up a single key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json;
using System.IO;
using Belrinor.Hub.Sdk.Common.Helpers;
using Belrinor.Hub.Sdk.Api;
using Belrinor.Hub.Sdk.Model;
using Belrinor.Hub.Sdk.Api.ResponseTypes;
using Belrinor.Hub.Sdk.SdkInterface;

namespace Belrinor.Hub.Sdk.BackendAPI.Model
{
    internal class MxHubFileInfo
    {
        public int Id { get; set; }

        public Uri BlobUri { get; set; }

        public string BlobName { get; set; }

        public MxHubUser User { get; set; }

        public string ThumbnailInternalBlobName { get; set; }
        public Uri ThumbnailInternalBlobUri { get; set; }
        public string ThumbnailVersionIdentifier { get; set; }

        public string MimeType { get; set; }
        public AssetType Type { get; set; }

        public DateTime UploadDatetimeUtc { get; set; }
        public DateTime CreationDatetimeUtc { get; set; }
        public DateTime ImportDatetimeUTC { get; set; }
        public DateTime SessionDatetimeUtc { get; set; }

        public long Size { get; set; }
        public bool Finalized { get; set; }

        public HubContentMetaData[] MetaData { get; set; }

        public HubCollection[] Collections { get; set; }

        public HubKeywords[] Keywords { get; set; }
        public DateTime ContentSyncTimeUtc { get; set; }
        public DateTime DataSyncTimeUtc { get; set; }

        public string GetThumbnailPath()
        {
            // An empty or null version identifier falls back to the numeric Id, so Id 42 gives the
            // filename "42".
            string thumbnailFilename = string.IsNullOrEmpty(ThumbnailVersionIdentifier) ? Id.ToString() : ThumbnailVersionIdentifier;

            // The result is the thumbnail cache root, then an "online" folder, then the filename.
            return Path.Combine(Path.Combine(Globals.ThumbnailCachePath, "online"), thumbnailFilename);
        }

        public async Task<SyncDatesResponse> RemoveKeywords(MxHubUser user)
        {
            // Each call builds a new API client aimed at the configured host name.
            ContentApi api = new Api.ContentApi(new Common.Settings() { ApiHostName = ConfigSettings.Instance.ApiHostName });

            // The token is awaited before the request is sent; the local Keywords array is left as
            // it is.
            return await api.RemoveKeywords(await user.GetToken(), Id);
        }

        internal Dictionary<string, string> GetMetaData()
        {
            Dictionary<string, string> data = new Dictionary<string, string>();

            var db = ProductionDBContextSingleton.Instance;
            // A null MetaData gives an empty dictionary.
            if (MetaData != null)
            {
                foreach (var metaData in MetaData)
                {
                    // Dictionary.Add throws ArgumentException if two metadata entries share a key.
                    data.Add(metaData.Key, metaData.Value);
                }
            }

            return data;
        }

        internal string GetValueFromMetaData(string key)
        {
            // Unlike GetMetaData, a null MetaData makes Where throw; if keys repeat, the first
            // match is returned.
            var where = MetaData.Where((HubContentMetaData metaData) => metaData.Key == key);
            var list = where.ToList();

            if (list.Count == 0)
                throw new KeyNotFoundException(key);

            return list[0].Value;
        }
    }
}
