/*
 * Explorer folder node that runs a video search and lists the results as children. The constructor
 * creates a VideoSearchManager and defers the header, filter menu and footer until first use. The
 * header's Accepted event, the filter's FilterChanged event and the first PrepareForContentView
 * call each start a search. When the results change, ChildrenChanged is raised so the holder
 * re-populates, and Populate lists any child category nodes before one MediaNode per result. The
 * edit operations all complete at once without doing anything.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Request = CalsaVel.Vegas.Storyblocks.Request;
using MediaInfoNet = CalsaVel.RaldaVo.MediaInfo;
using CalsaVel.Vegas.Storyblocks;
using Strings = CalsaVel.Vegas.UnifiedExplorer.Localization.Storyblocks;
using static CalsaVel.Vegas.UnifiedExplorer.ExplorerUserControl.Windows;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks {
    public class VideoNode : IExplorerItemImpl, IContentHeaderProvider, IContentFooterProvider, INotifyChildrenChanged {
        private StoryblocksIntegrationConfig    _config;
        private Icon                            _icon;
        /// <summary>
        /// Creating the header also forces the filter menu into existence, because
        /// CreateSearchHeader reads _filterMenu.Value.
        /// </summary>
        private Lazy<SearchHeader>              _searchHeader;
        private Lazy<VideoSearchFilterMenu>     _filterMenu;
        private Lazy<StoryblocksFooter>         _downloadFooter;
        private Request.VideoCategory           _videoCategory;
        private VideoSearchManager              _searchManager;
        private List<VideoNode>                 _childNodes;

        public event EventHandler ChildrenChanged;

        private Request.VideoSearchResponse SearchResults => _searchManager.SearchResults;

        /// <summary>
        /// A null videoCategory gives a top-level node titled VideoNodeTitle, with no content type
        /// or category in its searches.
        /// </summary>
        public VideoNode (StoryblocksIntegrationConfig config, IconType iconType = IconType.Video, Request.VideoCategory videoCategory = null) {
            _config         = config;
            _icon           = Icons.Request(iconType);
            _searchManager  = new VideoSearchManager(_config);
            _searchHeader = new Lazy<SearchHeader> (() => { 
                return CreateSearchHeader();
            });
            _filterMenu = new Lazy<VideoSearchFilterMenu>(() => { 
                return CreateFilterMenu();
            });
            _downloadFooter = new Lazy<StoryblocksFooter> (() => {
                return new StoryblocksFooter (_config, _searchManager);
            });
            _videoCategory = videoCategory;

            // Turns a new set of results into ChildrenChanged, so the explorer enumerates again
            // and Populate picks up the results.
            _searchManager.SearchResultsChanged += () => {
                ChildrenChanged?.Invoke (this, EventArgs.Empty);
            };
        }

        private SearchHeader CreateSearchHeader () {
            var header = new SearchHeader (_searchManager) {
                SearchPlaceholder = Strings.VideoSearchPlaceholder,
                FilterMenu = _filterMenu.Value
            };

            // The Accepted event and the filter's FilterChanged event both start a new search with
            // the current text and filter values.
            header.Accepted += OnSearchTriggered;

            return header;
        }

        private VideoSearchFilterMenu CreateFilterMenu () {
            var filterMenu = new VideoSearchFilterMenu ();
            filterMenu.FilterChanged += OnSearchTriggered;
            return filterMenu;
        }

        /// <summary>
        /// Maps the filter quality to the request's string. UHD becomes "4K", UHD2 becomes "8K",
        /// and any other value becomes "ALL".
        /// </summary>
        private string QualityToString (Quality quality) {
            switch (quality) {
                case Quality.All:
                    return "ALL";
                case Quality.HD:
                    return "HD";
                case Quality.UHD:
                    return "4K";
                case Quality.UHD2:
                    return "8K";
                default:
                    return "ALL";
            }
        }

        /// <summary>
        /// Each call sends a fresh request built from the current header and filter state. Empty
        /// text becomes null keywords. Editorial maps to true and Commercial to false, and any
        /// other rights value leaves IsEditorial null. For example, empty text with Commercial
        /// rights and UHD quality sends Keywords null, IsEditorial false and Quality "4K".
        /// </summary>
        private async void OnSearchTriggered () {
            await _searchManager.ExecuteSearch (new Request.VideoSearch () {
                Keywords = string.IsNullOrEmpty (_searchHeader.Value.SearchText) ? null : _searchHeader.Value.SearchText,
                ResultsPerPage = 250,
                HasModelReleased = _filterMenu.Value.Filter.ModelReleased,
                HasPropertyReleased = _filterMenu.Value.Filter.PropertyReleased,
                IsEditorial = _filterMenu.Value.Filter.UsageRights == UsageRights.Editorial ? true : _filterMenu.Value.Filter.UsageRights == UsageRights.Commercial ? false : (bool?)null,
                Quality = QualityToString (_filterMenu.Value.Filter.Quality),
                ContentType = _videoCategory?.ContentType,
                Categories = _videoCategory?.ID?.ToString (),
                Extended = Request.SearchExtends.DownloadFormats
            });
        }

        /// <summary>
        /// The setter raises ChildrenChanged on every assignment, even when the same list is
        /// assigned again.
        /// </summary>
        public List<VideoNode> ChildNodes { 
            get { return _childNodes; }
            set {
                _childNodes = value;
                ChildrenChanged?.Invoke (this, EventArgs.Empty);
            }
        }

        #region IExplorerItemImpl

        string IExplorerItemImpl.PathPartName => _videoCategory?.Name ?? Strings.VideoNodeTitle;
        string IExplorerItemImpl.DisplayName => _videoCategory?.Name ?? Strings.VideoNodeTitle;

        ExplorerUserControl.FileType IExplorerItemImpl.FileType => ExplorerUserControl.FileType.Folder;

        string IExplorerItemImpl.TypeName => "VideoSearch";
        bool IExplorerItemImpl.IsRenamable => false;
        bool IExplorerItemImpl.IsDeletable => false;
        bool IExplorerItemImpl.CanCreate => false;
        /// <summary>
        /// Returns the current time on each read rather than a stored value.
        /// </summary>
        DateTime IExplorerItemImpl.Date => DateTime.Now;
        long IExplorerItemImpl.FileSize => -1;
        string IExplorerItemImpl.FileFormat => "";
        string IExplorerItemImpl.Location => "";
        MediaInfoNet.MediaInfo IExplorerItemImpl.RequestMediaInfo () => null;

        IExplorerItemIcon IExplorerItemImpl.ItemIcon => _icon;
        bool IExplorerItemImpl.IsFavorite => false;

        ContextMenu IExplorerItemImpl.Menu => null;
        DataTemplate IExplorerItemImpl.Buttons => null;
        FrameworkElement IContentHeaderProvider.ContentHeader => _searchHeader.Value;
        FrameworkElement IContentFooterProvider.ContentFooter => _downloadFooter.Value;

        bool IExplorerItemImpl.Rename (string value, out string newName) {
            newName = null;
            return false;
        }

        /// <summary>
        /// Child category nodes are appended before the search results, and each is wrapped in a
        /// new ExplorerItem whose parent is item. Before the first search finishes, SearchResults
        /// is null and only the child nodes appear.
        /// </summary>
        void IExplorerItemImpl.Populate (ExplorerItem item, Action<ExplorerItem> append) {
            if (ChildNodes != null) {
                foreach (var childNode in ChildNodes) {
                    append.Invoke (new ExplorerItem (childNode, item));
                }
            }
            if (SearchResults?.Results != null) {
                foreach (var videoItem in SearchResults.Results) {
                    var storyblocksItem = new StoryblocksVideoItem (videoItem);
                    append.Invoke (new ExplorerItem (new MediaNode (storyblocksItem, _config), item));
                }
            }
        }

        /// <summary>
        /// Finishes at once, because Populate reads only data already held in memory.
        /// </summary>
        void IExplorerItemImpl.EnqueueEnumeration (Action onFinished) {
            onFinished.Invoke ();
        }

        public FrameworkElement ContentView => _config.ContentView;

        bool _isInitializedForFirstView = false;
        /// <summary>
        /// The first call starts the initial search without waiting for it. Every call then makes
        /// holder the current item of the shared content view, and results that arrive later reach
        /// it through ChildrenChanged.
        /// </summary>
        public void PrepareForContentView (ExplorerItem holder) {
            if (!_isInitializedForFirstView) {
                _isInitializedForFirstView = true;
                OnSearchTriggered ();
            }

            _config.ContentView.CurrentItem = holder;
        }

        void IExplorerItemImpl.Refresh () {
        }

        void IExplorerItemImpl.Delete (Action onFinished) {
            onFinished.Invoke ();
        }

        void IExplorerItemImpl.Create (string name, Action onFinished) {
            onFinished.Invoke ();
        }

        void IExplorerItemImpl.Move (IExplorerItemImpl source, Action onFinished) {
            onFinished.Invoke ();
        }

        void IExplorerItemImpl.Copy (IExplorerItemImpl source, Action onFinished) {
            onFinished.Invoke ();
        }

        /// <summary>
        /// Matches any VideoNode, whatever its category.
        /// </summary>
        bool IExplorerItemImpl.Represents (object item) {
            return item is VideoNode;
        }

        object IExplorerItemImpl.RawData => this;

        #endregion
    }
}
