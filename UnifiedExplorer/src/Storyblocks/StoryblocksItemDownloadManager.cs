/*
 * Starts and tracks file downloads of Storyblocks items and publishes counts and byte totals for
 * binding. Download gets a URL from a loader cached per item ID. If the same item and download
 * title are already listed, it returns the existing handler; otherwise it begins a file download
 * and adds a DownloadItem to the observable Downloads list. Adding to that list wires the item's
 * events and raises the count and size notifications. A canceled item removes itself, and the list
 * is cleared only once every entry has completed, checked before each new download and after a
 * cancel-all.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using CalsaVel.Vegas.Storyblocks;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    public class StoryblocksItemDownloadManager : INotifyPropertyChanged
    {
        StoryblocksIntegrationConfig _config;
        /// <summary>
        /// Every change to this collection goes through OnDownloadsCollectionChanged, which keeps
        /// TotalDownloadSizeBytes in step with the listed items.
        /// </summary>
        public ObservableCollection<DownloadItem> Downloads { get; } = new ObservableCollection<DownloadItem>();
        public StoryblocksItemDownloadManager(StoryblocksIntegrationConfig config)
        {
            _config = config;
            Downloads.CollectionChanged += OnDownloadsCollectionChanged;
            PropertyChanged += ForwardPropertyNotifications;
        }

        public event PropertyChangedEventHandler? PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string? propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        public int DownloadsCount => Downloads.Count;
        public bool HasDownloads => DownloadsCount > 0;
        /// <summary>
        /// Recounted on each read. Canceled items are not completed, but the Canceled handler
        /// removes them from the list.
        /// </summary>
        public int FinishedDownloadsCount => Downloads.Count(d => d.DownloadHandler.IsCompleted);
        
        /// <summary>
        /// Sum of the expected FileSizeBytes of the listed items, kept up to date incrementally
        /// rather than recomputed. For example, adding items of 100 and 50 bytes gives 150, and
        /// removing the 50-byte one leaves 100.
        /// </summary>
        public long TotalDownloadSizeBytes
        {
            get => _totalDownloadSizeBytes;
            set
            {
                if (_totalDownloadSizeBytes != value)
                {
                    _totalDownloadSizeBytes = value;
                    NotifyPropertyChanged(nameof(TotalDownloadSizeBytes));
                }
            }
        }

        long _totalDownloadSizeBytes;

        /// <summary>
        /// Summed over every item on each read, and re-raised whenever any item's BytesRead
        /// changes.
        /// </summary>
        public long CurrentDownloadSizeBytes => Downloads.Sum(d => d.DownloadHandler.BytesRead);

        private object _downloadInfoLoaderLock = new object();
        /// <summary>
        /// One loader per item ID, created on first request and kept for the manager's lifetime, so
        /// every download of an item shares it.
        /// </summary>
        private Dictionary<long, IDownloadUrlLoader> _downloadUrlLoader = new Dictionary<long, IDownloadUrlLoader>();
        IDownloadUrlLoader RequestDownloadUrlLoader(IStoryblocksItem item)
        {
            lock (_downloadInfoLoaderLock)
            {
                // item.ID must be set; reading Value of a null long? throws
                // InvalidOperationException.
                if (!_downloadUrlLoader.TryGetValue(item.ID!.Value, out var downloadUrlLoader))
                {
                    downloadUrlLoader = DownloadUrlLoaderFactory.Create(_config, item);
                    _downloadUrlLoader[item.ID!.Value] = downloadUrlLoader;
                }

                return downloadUrlLoader;
            }
        }

        void CleanupDownloadsIfAllFinished()
        {
            // Also true for an empty list (0 == 0). Clear raises a Reset, which sets
            // TotalDownloadSizeBytes to 0 and refreshes the counts. If any entry is still running,
            // nothing is removed.
            if (FinishedDownloadsCount == DownloadsCount)
            {
                Downloads.Clear();
            }
        }
        
        public async Task<DownloadHandler?> Download(IStoryblocksItem item, IDownloadInfo downloadInfo)
        {
            // Runs before the URL is awaited, so a fully finished earlier batch is dropped before
            // this download is added.
            CleanupDownloadsIfAllFinished();
            var downloadUrlLoader = RequestDownloadUrlLoader(item);
            var url = await downloadUrlLoader.GetDownloadUrl(downloadInfo);
            // Without a URL no download starts and nothing is added, and the caller gets null.
            if (string.IsNullOrEmpty(url))
            {
                return null;
            }

            lock (Downloads)
            {
                // An entry counts as the same download when both the item ID and the download
                // title match. Asking twice for the same format returns the first handler instead
                // of writing a second file.
                var download = Downloads.FirstOrDefault(download => download.Item.ID == item.ID && download.DownloadInfo.Title == downloadInfo.Title);
                if (download != null)
                {
                    return download.DownloadHandler;
                }
                var targetFilename = _config.FilenameBuilder.GetTargetFilename(item, downloadInfo);
                // The built name is passed through FileDownloader.GetNextFreeFilename, and that
                // result is what BeginDownload receives.
                targetFilename = FileDownloader.GetNextFreeFilename(targetFilename);
                var downloadHandler = _config.FileDownloader.BeginDownload(url, targetFilename);
                download = new DownloadItem(item, downloadInfo, downloadHandler);
                // Add raises CollectionChanged synchronously, which wires the item's events and
                // adds its size before the handler is returned.
                Downloads.Add(download);
                
                return downloadHandler;
            }
        }

        public void CancelAllDownloads()
        {
            // A snapshot is taken because a cancel that raises IsCanceled leads to
            // Downloads.Remove through the Canceled handler, which would break a live enumeration
            // of Downloads.
            var cancellableDownloadItems = Downloads.Where(d => !d.DownloadHandler.IsCompleted && !d.DownloadHandler.IsCanceled).ToList();
            foreach (var downloadItem in cancellableDownloadItems)
            {
                downloadItem.DownloadHandler.CancelDownload();
            }
            CleanupDownloadsIfAllFinished();
        }

        private void OnDownloadsCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // A Reset carries no old items, so the total is set to 0 instead of being reduced.
            // Replace and Move change no size and raise no notification.
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                    long addedSize = 0;
                    foreach (DownloadItem downloadItem in e.NewItems)
                    {
                        ConnectDownloadItem(downloadItem);
                        addedSize += downloadItem.DownloadInfo.FileSizeBytes;
                    }
                    TotalDownloadSizeBytes += addedSize;
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                    long removedSize = 0;
                    foreach (DownloadItem downloadItem in e.OldItems)
                    {
                        removedSize += downloadItem.DownloadInfo.FileSizeBytes;
                    }
                    TotalDownloadSizeBytes -= removedSize;
                    break;
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    TotalDownloadSizeBytes = 0;
                    break;
            }
            switch (e.Action)
            {
                case System.Collections.Specialized.NotifyCollectionChangedAction.Add:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Remove:
                case System.Collections.Specialized.NotifyCollectionChangedAction.Reset:
                    NotifyPropertyChanged(nameof(DownloadsCount));
                    NotifyPropertyChanged(nameof(CurrentDownloadSizeBytes));
                    NotifyPropertyChanged(nameof(FinishedDownloadsCount));
                    break;
            }
        }

        /// <summary>
        /// Attached to this object's own PropertyChanged in the constructor, so every
        /// DownloadsCount notification is followed by HasDownloads.
        /// </summary>
        void ForwardPropertyNotifications(object? sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(DownloadsCount):
                    NotifyPropertyChanged(nameof(HasDownloads));
                    
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called once per added item. It makes a cancel remove the item from the list, a finish
        /// refresh FinishedDownloadsCount, and each BytesRead change refresh
        /// CurrentDownloadSizeBytes.
        /// </summary>
        private void ConnectDownloadItem(DownloadItem downloadItem)
        {
            downloadItem.Canceled += () =>
            {
                Downloads.Remove(downloadItem);
            };
            downloadItem.Finished += () =>
            {
                NotifyPropertyChanged(nameof(FinishedDownloadsCount));
            };
            downloadItem.DownloadHandler.PropertyChanged += (s, e) =>
            {
                switch (e.PropertyName)
                {
                    case nameof(DownloadHandler.BytesRead):
                        NotifyPropertyChanged(nameof(CurrentDownloadSizeBytes));
                        break;
                }
            };
        }
        
        /// <summary>
        /// Pairs a Storyblocks item and a chosen download format with its running handler. It turns
        /// the handler's property changes into a Progress notification and into the Canceled and
        /// Finished events the manager subscribes to.
        /// </summary>
        public class DownloadItem : INotifyPropertyChanged
        {
            public IStoryblocksItem Item { get; }
            public IDownloadInfo DownloadInfo { get; }
            
            public DownloadHandler DownloadHandler { get; }

            public DownloadItem(IStoryblocksItem item, IDownloadInfo downloadInfo, DownloadHandler downloadHandler)
            {
                Item = item;
                DownloadInfo = downloadInfo;
                DownloadHandler = downloadHandler;
                DownloadHandler.PropertyChanged += (sender, e) =>
                {
                    switch (e.PropertyName)
                    {
                        case nameof(DownloadHandler.BytesRead):
                            NotifyPropertyChanged(nameof(Progress));
                            break;
                        case nameof(DownloadHandler.IsCanceled):
                            // Canceled is raised only when the flag becomes true, not when it is
                            // cleared; Finished below follows the same rule.
                            if (DownloadHandler.IsCanceled)
                            {
                                Canceled?.Invoke();
                            }
                            break;
                        case nameof(DownloadHandler.IsCompleted):
                            if (DownloadHandler.IsCompleted)
                            {
                                Finished?.Invoke();
                            }
                            break;
                    }
                };
            }
            
            public string Title => Item.Name;

            public int Progress
            {
                get
                {
                    // An unknown size maps to 0, and any size of 0 or less returns 0 instead of
                    // dividing by zero.
                    if (DownloadInfo.FileSizeBytes <= 0)
                    {
                        return 0;
                    }
                    else
                    {
                        // Whole percent, computed in long arithmetic and truncated. For example,
                        // 512 of 2048 bytes gives 51200 / 2048 = 25.
                        return (int)(DownloadHandler.BytesRead * 100 / DownloadInfo.FileSizeBytes);
                    }
                }
            }
            
            public event Action? Canceled;
            public event Action? Finished;
            public event PropertyChangedEventHandler? PropertyChanged;
            private void NotifyPropertyChanged([CallerMemberName] string? propertyName = null)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
