/*
 * Turns a stock item and a chosen format into a download address. Create pairs the item with the
 * config's API client; GetDownloadUrl picks a video or audio download request from the runtime
 * type of the download info, sends it and waits for it to finish. The address is taken from the
 * OnSuccess handler, so a failed request, which raises only OnError, returns null.
 */
using System;
using System.Threading.Tasks;
using CalsaVel.Vegas.Storyblocks;
using Request = CalsaVel.Vegas.Storyblocks.Request;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    /// <summary>
    /// Makes the loader that asks the stock-media service for the download address of one format of an item.
    /// </summary>
    public static class DownloadUrlLoaderFactory
    {
        public static IDownloadUrlLoader Create(StoryblocksIntegrationConfig config, IStoryblocksItem item)
        {
            return new DownloadUrlLoader(config.API, item);
        }

        private class DownloadUrlLoader : IDownloadUrlLoader
        {
            /// <summary>
            /// Shared client from the config; each loader only builds and sends requests through
            /// it.
            /// </summary>
            private readonly StoryblocksAPI _api;
            private readonly IStoryblocksItem _item;

            public DownloadUrlLoader(StoryblocksAPI api, IStoryblocksItem item)
            {
                _api = api;
                _item = item;
            }

            /// <summary>The address, or null when the service gave none.</summary>
            public async Task<string> GetDownloadUrl(IDownloadInfo downloadInfo)
            {
                // An item without an ID is sent as stock item 0.
                long id = _item.ID ?? 0;
                // Any info that is not VideoDownloadInfo is cast to AudioDownloadInfo, so any
                // other type throws InvalidCastException here. A video request carries the format
                // and resolution keys; an audio request carries only the format key.
                var handler = downloadInfo is VideoDownloadInfo video
                    ? _api.ExecuteRequest(new Request.VideoDownload { StockItemId = id, Format = video.FormatKey, Resolution = video.ResolutionKey })
                    : _api.ExecuteRequest(new Request.AudioDownload { StockItemId = id, Format = ((AudioDownloadInfo)downloadInfo).FormatKey });
                string url = null;
                // Subscribed before Evaluate so the answer is caught. The response is null when
                // the body deserializes to null, hence the null check.
                handler.OnSuccess += response => url = response?.Url;
                await handler.Evaluate();
                return url;
            }
        }
    }
}
