using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Belrinor.Hub.Sdk.Api.ResponseTypes;
using Belrinor.Hub.Sdk.Common;
using Belrinor.Hub.Sdk.Converters;

namespace Belrinor.Hub.Sdk.Api
{
    public enum ContentSortBy
    {
        None
    }

    public enum ContentSorting
    {
        None
    }

    /// <summary>
    /// Client of the hub's content service (collections and content of the signed-in user).
    /// </summary>
    public class ContentApi
    {
        private readonly Settings settings;

        public ContentApi(Settings settings)
        {
            this.settings = settings;
        }

        private string Url(string path)
        {
            return settings.ApiHostName.TrimEnd('/') + path;
        }

        /// <summary>
        /// One page (1-based) of the user's collections as JSON: a map of collection id to collection.
        /// A parentCollectionSetId of -1 means no filter by collection set.
        /// </summary>
        public Task<string> GetCollectionPage(string token, int page, int pageSize, CancellationToken cancellationToken, ContentSortBy sortBy, ContentSorting sorting, int parentCollectionSetId)
        {
            return HubHttp.Send(HttpMethod.Get, Url($"/api/collections?page={page}&size={pageSize}&sortBy={sortBy}&sorting={sorting}&parentId={parentCollectionSetId}"), token, null, cancellationToken);
        }

        /// <summary>
        /// The content of one collection as a JSON array of file infos.
        /// </summary>
        public Task<string> GetCollectionContent(string token, int collectionId, CancellationToken cancellationToken)
        {
            return HubHttp.Send(HttpMethod.Get, Url($"/api/collections/{collectionId}/content"), token, null, cancellationToken);
        }

        public Task DeleteContent(string token, int contentId)
        {
            return HubHttp.Send(HttpMethod.Delete, Url($"/api/content/{contentId}"), token);
        }

        public async Task<SyncDatesResponse> RemoveKeywords(string token, int contentId)
        {
            return JsonParseConvert<SyncDatesResponse>.Parse(await HubHttp.Send(HttpMethod.Delete, Url($"/api/content/{contentId}/keywords"), token));
        }
    }
}
