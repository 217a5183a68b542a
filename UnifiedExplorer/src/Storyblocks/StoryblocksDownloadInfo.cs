using System.Threading.Tasks;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    /// <summary>
    /// Paged search results; CurrentPage and TotalPages define the range that HasNextPage and
    /// HasPreviousPage report on.
    /// </summary>
    public interface ISearchManager : System.ComponentModel.INotifyPropertyChanged
    {
        event System.Action SearchResultsChanged;

        bool HasSearchResults { get; }
        int CurrentPage { get; set; }

        int TotalPages { get; }

        bool IsSearching { get; }

        /// <summary>
        /// Returns a task so the page change can complete asynchronously.
        /// </summary>
        Task NextPage();
        bool HasNextPage { get; }

        Task PreviousPage();
        bool HasPreviousPage { get; }
    }

    /// <summary>
    /// Some kind of Storyblocks file item
    /// </summary>
    public interface IDownloadInfo
    {
        string Title { get; }

        /// <summary>
        /// Size in bytes of this downloadable variant.
        /// </summary>
        long FileSizeBytes { get; }
    }

    /// <summary>
    /// A url loader that loads a download url from a file info
    /// </summary>
    public interface IDownloadUrlLoader
    {
        /// <summary>
        /// The URL is fetched asynchronously, since it is obtained from the download info on
        /// request.
        /// </summary>
        Task<string> GetDownloadUrl(IDownloadInfo downloadInfo);
    }

}
