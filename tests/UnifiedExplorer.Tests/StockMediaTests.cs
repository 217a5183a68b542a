/*
 * Starts a local stock-media web service with a small catalog of two categories and three items at
 * the client's default API address. The client then searches video and audio, lists audio
 * categories, resolves a download address and fetches a file into a temporary directory. The
 * constructor gives each test a fresh service and directory, and Dispose stops the service and
 * removes the directory. A shared helper runs a request handler, captures its success or error
 * callback and fails the test on any error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using CalsaVel.Vegas.Storyblocks;
using CalsaVel.Vegas.Storyblocks.Request;
using StockMediaServer;
using Xunit;

namespace CalsaVel.Vegas.UnifiedExplorer.Tests
{
    /// <summary>The stock-media client against the web service stand-in at the default address (127.0.0.1:5190).</summary>
    [Collection("stock")]
    public class StockMediaTests : IDisposable
    {
        private readonly StockMediaService service;
        private readonly string dir = Path.Combine(Path.GetTempPath(), "035-" + Guid.NewGuid().ToString("N"));

        public StockMediaTests()
        {
            StockCatalog catalog = new StockCatalog();
            catalog.Categories.Add(new StockCategory { Id = 3, Name = "Nature", ContentType = "footage" });
            catalog.Categories.Add(new StockCategory { Id = 7, Name = "Drums", ContentType = "music" });
            // Format keys join a format and a resolution, e.g. "mp4/_1080p", and map to a file
            // size in bytes.
            catalog.Items.Add(new StockItem { Id = 11, Title = "Beach at dawn", ContentType = "footage", Categories = { 3 },
                Formats = { ["mp4/_720p"] = 50000, ["mp4/_1080p"] = 120000 } });
            // Item 12 matches "beach" only through its keywords and has no category, so the
            // category 3 search leaves it out.
            catalog.Items.Add(new StockItem { Id = 12, Title = "City traffic", ContentType = "footage", Keywords = { "beach" } });
            catalog.Items.Add(new StockItem { Id = 13, Title = "Beach drums", Kind = "audio", ContentType = "music", Categories = { 7 },
                Formats = { ["wav"] = 3000 } });
            // Adds a 2160p MOV format to item 12 after construction, through its Formats
            // dictionary.
            catalog.Items[1].Formats["mov/_2160p"] = 10;
            // Every service binds the same default address; the "stock" collection makes these
            // tests run one at a time so two services never hold it at once.
            service = new StockMediaService(StoryblocksAPI.DefaultApiUrl, catalog);
            service.Start();
            Directory.CreateDirectory(dir);
        }

        public void Dispose()
        {
            service.Dispose();
            // An IOException during cleanup is swallowed so that it cannot fail the test.
            try { Directory.Delete(dir, true); } catch (IOException) { }
        }

        private static async Task<T> Run<T>(RequestHandler<T> handler) where T : class
        {
            T result = null;
            string error = null;
            handler.OnSuccess += r => result = r;
            handler.OnError += e => error = e;
            await handler.Evaluate();
            Assert.Null(error);
            return result;
        }

        [Fact]
        public async Task StockVideoIsSearchedAndOneFormatDownloaded()
        {
            StoryblocksAPI api = new StoryblocksAPI(null, null);
            // The keyword, the footage type and category 3 together match only item 11.
            VideoSearchResponse found = await Run(api.ExecuteRequest(new VideoSearch { Keywords = "beach", ContentType = "footage",
                Categories = "3", Extended = SearchExtends.DownloadFormats }));
            Assert.Equal(1, found.TotalResults);
            VideoItem item = found.Results.Single();
            Assert.Equal("Beach at dawn", item.Title);
            // The key "mp4/_1080p" is split into format and resolution, and 1080 is read from the
            // resolution.
            Assert.Equal(1080, item.DownloadFormats["mp4"]["_1080p"].Resolution);
            Assert.Equal(120000, item.DownloadFormats["mp4"]["_1080p"].FileSizeBytes);

            DownloadResponse address = await Run(api.ExecuteRequest(new VideoDownload { StockItemId = 11, Format = "mp4", Resolution = "_1080p" }));
            // Before the download the file is absent, so the next free name is the path itself.
            string target = FileDownloader.GetNextFreeFilename(Path.Combine(dir, "beach_11_1080p.mp4"));
            DownloadHandler download = new FileDownloader().BeginDownload(address.Url, target);
            await download.DownloadTask;
            Assert.True(download.IsCompleted);
            Assert.Equal(120000, new FileInfo(target).Length);
            Assert.Equal(120000, download.BytesRead);
            // Once the file exists, the next free name gets " (1)" before the extension.
            Assert.Equal(Path.Combine(dir, "beach_11_1080p (1).mp4"), FileDownloader.GetNextFreeFilename(target));
        }

        [Fact]
        public async Task SearchMatchesKeywordsAndPagesAndKeepsAudioApart()
        {
            StoryblocksAPI api = new StoryblocksAPI(null, null);
            // "beach" matches item 11 by title and item 12 by keyword, while item 13 is audio and
            // stays out of video search, so there are 2 results and page 2 of size 1 holds item
            // 12.
            VideoSearchResponse page2 = await Run(api.ExecuteRequest(new VideoSearch { Keywords = "beach", Page = 2, ResultsPerPage = 1 }));
            Assert.Equal(2, page2.TotalResults);
            Assert.Equal(12, page2.Results.Single().ID);
            // Item 13 is the only audio item, so the drums search returns it alone with its wav
            // size.
            AudioSearchResponse audio = await Run(api.ExecuteRequest(new AudioSearch { Keywords = "drums", Extended = SearchExtends.DownloadFormats }));
            Assert.Equal(3000, audio.Results.Single().DownloadFormats["wav"].FileSizeBytes);
            AudioCategoriesResponse categories = await Run(api.ExecuteRequest(new AudioCategories()));
            // The music category is the one listed as an audio category.
            Assert.Equal("Drums", categories.Single().Name);
        }

        [Fact]
        public async Task FailedRequestAndDownloadReportErrorsAndLeaveNoFile()
        {
            StoryblocksAPI api = new StoryblocksAPI(null, null);
            // Item 11 has no _4320p format, so the request fails with an error text starting with
            // 404 and the success callback is not raised.
            RequestHandler<DownloadResponse> handler = api.ExecuteRequest(new VideoDownload { StockItemId = 11, Format = "mp4", Resolution = "_4320p" });
            string error = null;
            bool succeeded = false;
            handler.OnSuccess += r => succeeded = true;
            handler.OnError += e => error = e;
            await handler.Evaluate();
            Assert.False(succeeded);
            Assert.StartsWith("404", error);

            string target = Path.Combine(dir, "missing.mp4");
            // The catalog has no item 99, so the download ends canceled rather than completed and
            // leaves no file at the target.
            DownloadHandler download = new FileDownloader().BeginDownload(StoryblocksAPI.DefaultApiUrl + "files/99/mp4", target);
            await download.DownloadTask;
            Assert.True(download.IsCanceled);
            Assert.False(download.IsCompleted);
            Assert.False(File.Exists(target));
        }
    }
}
