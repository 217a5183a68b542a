/*
 * Runs paged Storyblocks searches and exposes their state to WPF bindings through property-change
 * notifications. The generic base keeps the last request, its response and the page counters, and
 * a subclass only supplies ExecuteSearchImpl to turn a request into a response. ExecuteSearch
 * stores the response, derives CurrentPage and TotalPages from the request, and then keeps the
 * request. NextPage and PreviousPage resend that kept request with a changed Page. Computed flags
 * such as HasNextPage are raised by a handler the constructor attaches to the object's own
 * PropertyChanged event.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CalsaVel.Vegas.Storyblocks;
using CalsaVel.Vegas.Storyblocks.Request;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    public abstract class SearchManager<SearchRequest, SearchResponse> : ISearchManager, INotifyPropertyChanged
        where SearchRequest : BaseSearch
        where SearchResponse : BaseSearchResponse
    {
        public event PropertyChangedEventHandler? PropertyChanged;
        /// <summary>
        /// Raised from the SearchResults change cascade, so it fires only when the new response is
        /// not equal to the stored one.
        /// </summary>
        public event Action? SearchResultsChanged;
        
        protected StoryblocksIntegrationConfig _config;
        
        
        public int CurrentPage {
            get => _currentPage;
            set => SetAndNotifyProperty(ref _currentPage, value);
        }
        protected int _currentPage = 1;
        public int TotalPages {
            get => _totalPages;
            private set => SetAndNotifyProperty(ref _totalPages, value);
        }
        private int _totalPages;
        public SearchResponse? SearchResults {
            get => _searchResults;
            protected set => SetAndNotifyProperty(ref _searchResults, value);
        }
        private SearchResponse? _searchResults;
        public bool IsSearching
        {
            get => _isSearching;
            protected set => SetAndNotifyProperty(ref _isSearching, value);
        }
        private bool _isSearching;
        /// <summary>
        /// With zero results TotalPages is 0, so this stays false; page numbers start at 1.
        /// </summary>
        public bool HasNextPage => CurrentPage < TotalPages;
        public bool HasPreviousPage => CurrentPage > 1;
        /// <summary>
        /// The request from the last ExecuteSearch. It is the same object the caller passed, and
        /// paging writes its Page in place.
        /// </summary>
        protected SearchRequest? _currentSearch;
        public bool HasSearchResults => SearchResults != null && SearchResults.TotalResults > 0;
        

        private void NotifyPropertyChanged([CallerMemberName] string? memberName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
        }

        /// <summary>
        /// Assigns and raises PropertyChanged only when the value differs. Writing the same value
        /// again raises nothing and does not start the cascade in the constructor.
        /// </summary>
        private void SetAndNotifyProperty<T>(ref T prop, T value, [CallerMemberName] string propertyName = "")
        {
            if (!EqualityComparer<T>.Default.Equals(prop, value))
            {
                prop = value;
                NotifyPropertyChanged(propertyName);
            }
        }
        
        public SearchManager(StoryblocksIntegrationConfig config)
        {
            _config = config;
            // Passes changes of stored properties on to the computed ones that depend on them.
            // Notifications raised here reach this same handler but match no case, so they do not
            // recurse.
            PropertyChanged += (sender, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(SearchResults):
                        NotifyPropertyChanged(nameof(HasSearchResults));
                        SearchResultsChanged?.Invoke();
                        break;
                    case nameof(CurrentPage):
                        NotifyPropertyChanged(nameof(HasNextPage));
                        NotifyPropertyChanged(nameof(HasPreviousPage));
                        break;
                    case nameof(TotalPages):
                        NotifyPropertyChanged(nameof(HasNextPage));
                        break;
                }
            };
        }

        /// <summary>
        /// SearchResults is set first, so SearchResultsChanged subscribers run while CurrentPage
        /// and TotalPages still hold the previous search's values.
        /// </summary>
        public async Task ExecuteSearch(SearchRequest request)
        {
            IsSearching = true;
            
            SearchResults = await ExecuteSearchImpl(request);
            CurrentPage = request.Page ?? 1;
            // Divides the result total by the page size and rounds up, using 20 per page when the
            // request sets none. For example, 45 results at the default give Ceiling(2.25) = 3,
            // and a null response gives 0.
            TotalPages = (int)Math.Ceiling((double)(SearchResults?.TotalResults ?? 0) / (request.ResultsPerPage ?? 20));
            _currentSearch = request;
            
            IsSearching = false;
        }

        public async Task NextPage()
        {
            if (_currentSearch == null)
                return;
            
            if (HasNextPage)
            {
                // The page is advanced and written into the kept request before the search.
                // ExecuteSearch then reads the same value back from request.Page.
                CurrentPage += 1;
                _currentSearch.Page = CurrentPage;
                await ExecuteSearch(_currentSearch);
            }
        }

        public async Task PreviousPage()
        {
            if (_currentSearch == null)
                return;
            if (HasPreviousPage)
            {
                CurrentPage -= 1;
                _currentSearch.Page = CurrentPage;
                await ExecuteSearch(_currentSearch);
            }
        }

        /// <summary>
        /// Returns the response for one request, or null; the base class treats null as zero
        /// results and zero pages.
        /// </summary>
        protected abstract Task<SearchResponse?> ExecuteSearchImpl(SearchRequest request);
    }

    public class VideoSearchManager : SearchManager<VideoSearch, VideoSearchResponse>
    {
        public VideoSearchManager(StoryblocksIntegrationConfig config) : base(config)
        {
            
        }

        protected override async Task<VideoSearchResponse?> ExecuteSearchImpl(VideoSearch request)
        {
            VideoSearchResponse? searchResults = null;
            // Only the OnSuccess handler assigns searchResults. After an error it stays null and
            // the base class sees no results.
            var handler = _config.API.ExecuteRequest(request);
            handler.OnSuccess += (response) =>
            {
                _config.Dispatcher.InvokeAsync(() =>
                {
                });
                searchResults = response;
            };
            handler.OnError += (response) => _config.Dispatcher.InvokeAsync(() =>
            {
            });
            await handler.Evaluate();
            
            return searchResults;
        }
    }

    public class AudioSearchManager : SearchManager<AudioSearch, AudioSearchResponse>
    {
        public AudioSearchManager(StoryblocksIntegrationConfig config) : base(config)
        {
            
        }

        protected override async Task<AudioSearchResponse?> ExecuteSearchImpl(AudioSearch request)
        {
            AudioSearchResponse? searchResults = null;
            // Same flow as the video manager: the response captured by OnSuccess is returned after
            // Evaluate is awaited, otherwise null.
            var handler = _config.API.ExecuteRequest(request);
            handler.OnSuccess += (response) =>
            {
                _config.Dispatcher.InvokeAsync(() =>
                {
                });
                searchResults = response;
            };
            handler.OnError += (response) => _config.Dispatcher.InvokeAsync(() =>
            {
            });
            await handler.Evaluate();
            
            return searchResults;
        }
    }
}
