/*
 * A footer control for Storyblocks results that shows download progress and page navigation,
 * binding to itself. Its commands cancel one download, cancel all downloads through the config's
 * download manager, or move to the next or previous page through the search manager. It listens to
 * the search manager so the paging commands re-query whether they can run when HasNextPage or
 * HasPreviousPage changes. It also listens to the download manager, so any change in counts or
 * byte sizes re-announces DownloadStatistics, a summary rebuilt on each read.
 */
using CalsaVel.Vegas.VegasControls;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    /// <summary>
    /// Interaction logic for StoryblocksFooter.xaml
    /// </summary>
    public partial class StoryblocksFooter : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// The DownloadManager property reads the download manager from this config on every
        /// access.
        /// </summary>
        StoryblocksIntegrationConfig _config;

        public StoryblocksFooter(StoryblocksIntegrationConfig config, ISearchManager searchManager)
        {
            _config = config;
            SearchManager = searchManager;
            DataContext = this;

            // The parameter should be a DownloadItem; any other value becomes null and
            // OnCancelDownload then does nothing.
            CancelDownloadCommand = new GenericCommand((param) => OnCancelDownload(param as StoryblocksItemDownloadManager.DownloadItem));
            CancelAllDownloadsCommand = new GenericCommand((param) => OnCancelAllDownloads());
            // The second lambda is the can-execute check, so next and previous are unavailable
            // when the search manager reports no such page.
            NextPageCommand = new GenericCommand((param) => SearchManager.NextPage(), (param) => SearchManager.HasNextPage);
            PreviousPageCommand = new GenericCommand((param) => SearchManager.PreviousPage(), (param) => SearchManager.HasPreviousPage);

            // Forwards each paging flag change to its command so bound controls re-query
            // can-execute; other property names are ignored.
            SearchManager.PropertyChanged += delegate (object sender, PropertyChangedEventArgs e)
            {
                switch (e.PropertyName)
                {
                    case "HasNextPage":
                        NextPageCommand.RaiseCanExecuteChanged();
                        break;
                    case "HasPreviousPage":
                        PreviousPageCommand.RaiseCanExecuteChanged();
                        break;
                }
            };

            // DownloadManager reads _config, so _config must be assigned above before this
            // subscription.
            DownloadManager.PropertyChanged += OnDownloadManagerPropertyChanged;

            InitializeComponent();
        }

        public ISearchManager SearchManager { get; }

        public StoryblocksItemDownloadManager DownloadManager { get => _config.DownloadManager; }

        public GenericCommand CancelDownloadCommand { get; }

        public GenericCommand CancelAllDownloadsCommand { get; }

        public GenericCommand NextPageCommand { get; }

        public GenericCommand PreviousPageCommand { get; }

        private void OnCancelDownload(StoryblocksItemDownloadManager.DownloadItem downloadItem)
        {
            downloadItem?.DownloadHandler?.CancelDownload();
        }

        private void OnCancelAllDownloads()
        {
            DownloadManager.CancelAllDownloads();
        }

        public string DownloadStatistics
        {
            get
            {
                // A zero total returns an empty string, which also keeps the percent step below
                // from dividing by zero.
                if (DownloadManager.TotalDownloadSizeBytes == 0)
                {
                    return string.Empty;
                }

                int downloadsCount = DownloadManager.DownloadsCount;
                int finishedCount = DownloadManager.FinishedDownloadsCount;
                long totalBytes = DownloadManager.TotalDownloadSizeBytes;
                long currentBytes = DownloadManager.CurrentDownloadSizeBytes;
                // Multiplying by 100 before dividing keeps a whole percent in integer math, e.g.
                // 512 of 2048 bytes gives 51200 / 2048 = 25.
                int percent = (int)((currentBytes * 100) / totalBytes);

                FileSizeStringConverter converter = new FileSizeStringConverter();
                string totalSize = converter.Convert(totalBytes, typeof(string), null, null) as string;
                string currentSize = converter.Convert(currentBytes, typeof(string), null, null) as string;

                // The localized format receives, in order, finished count, total count, percent,
                // current size and total size.
                return String.Format(Localization.Storyblocks.DownloadStatistics, finishedCount, downloadsCount, percent, currentSize, totalSize);
            }
        }

        // INotifyPropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged([CallerMemberName] string memberName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(memberName));
        }
        private void OnDownloadManagerPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the four values DownloadStatistics reads re-raise it; other download manager
            // changes are ignored.
            switch (e.PropertyName)
            {
                case "DownloadsCount":
                case "FinishedDownloadsCount":
                case "TotalDownloadSizeBytes":
                case "CurrentDownloadSizeBytes":
                    NotifyPropertyChanged("DownloadStatistics");
                    break;
            }
        }
    }
}
