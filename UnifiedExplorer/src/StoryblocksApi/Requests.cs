/*
 * Defines the request and answer shapes of the stock-media web API. Each request type gives a
 * relative path and adds its parameters to a query dictionary; the API client appends the account
 * keys, builds the address, and has Newtonsoft.Json fill the matching response type from the JSON
 * body. Search requests share paging, keyword, content type, category and extension parameters
 * through BaseSearch, and download requests put the stock item ID into the path. Only set values
 * reach the query, because Query.Add drops nulls.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace CalsaVel.Vegas.Storyblocks.Request
{
    /// <summary>A request of the stock-media web API (a GET of Path with the query), answered by a TResponse (JSON).</summary>
    public interface IApiRequest<TResponse> where TResponse : class
    {
        /// <summary>
        /// Relative path with no leading slash, resolved against the client's base address.
        /// </summary>
        string Path { get; }
        /// <summary>
        /// Adds this request's parameters to the dictionary; the client adds the key parameters
        /// afterwards.
        /// </summary>
        void AddQuery(IDictionary<string, string> query);
    }

    static class Query
    {
        /// <summary>
        /// A null value adds nothing, so unset nullable properties send no parameter. Bools are
        /// written in lower case because bool.ToString gives "True"; everything else uses ToString,
        /// and an existing name is overwritten.
        /// </summary>
        internal static void Add(IDictionary<string, string> query, string name, object value)
        {
            if (value == null)
                return;
            query[name] = value is bool ? ((bool)value ? "true" : "false") : value.ToString();
        }
    }

    /// <summary>
    /// DownloadFormats asks the service to include each item's download formats in the search
    /// results.
    /// </summary>
    public enum SearchExtends { None, DownloadFormats }

    /// <summary>
    /// Default means no content type filter.
    /// </summary>
    public enum AudioContentType { Default, Music, SoundEffects }

    public abstract class BaseSearch
    {
        public int? Page { get; set; }
        public int? ResultsPerPage { get; set; }
        public string Keywords { get; set; }
        public string ContentType { get; set; }
        public string Categories { get; set; }
        public SearchExtends Extended { get; set; }

        /// <summary>
        /// Parameters left null (Page, ResultsPerPage, Keywords, ContentType, Categories) are
        /// omitted; with None, extended is not sent at all.
        /// </summary>
        public virtual void AddQuery(IDictionary<string, string> query)
        {
            Query.Add(query, "keywords", Keywords);
            Query.Add(query, "page", Page);
            Query.Add(query, "results_per_page", ResultsPerPage);
            Query.Add(query, "content_type", ContentType);
            Query.Add(query, "categories", Categories);
            if (Extended == SearchExtends.DownloadFormats)
                query["extended"] = "download_formats";
        }
    }

    public class BaseSearchResponse
    {
        [JsonProperty("total_results")]
        public int TotalResults { get; set; }
    }

    /// <summary>GET api/v2/videos/search</summary>
    public class VideoSearch : BaseSearch, IApiRequest<VideoSearchResponse>
    {
        public string Quality { get; set; }
        public bool? HasModelReleased { get; set; }
        public bool? HasPropertyReleased { get; set; }
        public bool? IsEditorial { get; set; }

        public string Path { get { return "api/v2/videos/search"; } }

        /// <summary>
        /// Adds the video filters after the shared search parameters; unset release and editorial
        /// flags send nothing.
        /// </summary>
        public override void AddQuery(IDictionary<string, string> query)
        {
            base.AddQuery(query);
            Query.Add(query, "quality", Quality);
            Query.Add(query, "has_model_release", HasModelReleased);
            Query.Add(query, "has_property_release", HasPropertyReleased);
            Query.Add(query, "is_editorial", IsEditorial);
        }
    }

    /// <summary>GET api/v2/audio/search</summary>
    public class AudioSearch : BaseSearch, IApiRequest<AudioSearchResponse>
    {
        public string Path { get { return "api/v2/audio/search"; } }
    }

    public class VideoDownloadFormat
    {
        [JsonProperty("filesize")]
        public long? FileSizeBytes { get; set; }
        [JsonProperty("resolution")]
        public int Resolution { get; set; }
    }

    public class AudioDownloadFormat
    {
        [JsonProperty("filesize")]
        public long? FileSizeBytes { get; set; }
    }

    public class VideoItem
    {
        [JsonProperty("id")]
        public long? ID { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("thumbnail_url")]
        public string ThumbnailUrl { get; set; }
        [JsonProperty("preview_urls")]
        public Dictionary<string, string> PreviewUrls { get; set; }
        /// <summary>format (e.g. "mp4") -> resolution key (e.g. "_1080p") -> format</summary>
        [JsonProperty("download_formats")]
        public Dictionary<string, Dictionary<string, VideoDownloadFormat>> DownloadFormats { get; set; } = new Dictionary<string, Dictionary<string, VideoDownloadFormat>>();
    }

    public class AudioItem
    {
        [JsonProperty("id")]
        public long? ID { get; set; }
        [JsonProperty("title")]
        public string Title { get; set; }
        [JsonProperty("thumbnail_url")]
        public string ThumbnailUrl { get; set; }
        [JsonProperty("preview_url")]
        public string PreviewUrl { get; set; }
        /// <summary>
        /// Keyed by audio format, with one entry per format and no resolution level; starts empty
        /// like the video one.
        /// </summary>
        [JsonProperty("download_formats")]
        public Dictionary<string, AudioDownloadFormat> DownloadFormats { get; set; } = new Dictionary<string, AudioDownloadFormat>();
    }

    public class VideoSearchResponse : BaseSearchResponse
    {
        [JsonProperty("results")]
        public List<VideoItem> Results { get; set; }
    }

    public class AudioSearchResponse : BaseSearchResponse
    {
        [JsonProperty("results")]
        public List<AudioItem> Results { get; set; }
    }

    public class VideoCategory
    {
        [JsonProperty("id")]
        public int? ID { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("content_type")]
        public string ContentType { get; set; }
    }

    public class AudioCategory
    {
        [JsonProperty("id")]
        public int? ID { get; set; }
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("content_type")]
        public string ContentType { get; set; }
    }

    /// <summary>
    /// The categories answer is a bare JSON array, so the response type derives from List to be
    /// filled directly.
    /// </summary>
    public class VideoCategoriesResponse : List<VideoCategory> { }

    public class AudioCategoriesResponse : List<AudioCategory> { }

    /// <summary>GET /api/v2/videos/categories</summary>
    public class VideoCategories : IApiRequest<VideoCategoriesResponse>
    {
        public string Path { get { return "api/v2/videos/categories"; } }
        /// <summary>
        /// Takes no parameters; only the client's key parameters end up in the query.
        /// </summary>
        public void AddQuery(IDictionary<string, string> query) { }
    }

    /// <summary>GET /api/v2/audio/categories</summary>
    public class AudioCategories : IApiRequest<AudioCategoriesResponse>
    {
        public string Path { get { return "api/v2/audio/categories"; } }
        public void AddQuery(IDictionary<string, string> query) { }
    }

    public class DownloadResponse
    {
        [JsonProperty("url")]
        public string Url { get; set; }
    }

    /// <summary>GET /api/v2/videos/stock-item/download/{id}?format=&amp;resolution=: the address of one download format.</summary>
    public class VideoDownload : IApiRequest<DownloadResponse>
    {
        public long StockItemId { get; set; }
        public string Format { get; set; }
        public string Resolution { get; set; }
        /// <summary>
        /// The item ID is part of the path, e.g. 42 gives "api/v2/videos/stock-item/download/42".
        /// </summary>
        public string Path { get { return "api/v2/videos/stock-item/download/" + StockItemId; } }
        public void AddQuery(IDictionary<string, string> query)
        {
            // A null format or resolution is left out of the query.
            Query.Add(query, "format", Format);
            Query.Add(query, "resolution", Resolution);
        }
    }

    /// <summary>GET /api/v2/audio/stock-item/download/{id}?format=</summary>
    public class AudioDownload : IApiRequest<DownloadResponse>
    {
        public long StockItemId { get; set; }
        public string Format { get; set; }
        public string Path { get { return "api/v2/audio/stock-item/download/" + StockItemId; } }
        public void AddQuery(IDictionary<string, string> query)
        {
            // Audio downloads choose only a format; there is no resolution.
            Query.Add(query, "format", Format);
        }
    }
}
