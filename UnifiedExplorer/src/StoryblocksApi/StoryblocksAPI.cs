/*
 * Runs the stock-media web API calls and file downloads. StoryblocksAPI turns a request object
 * into an address (base URL, request path, request parameters and account keys) and wraps it in a
 * RequestHandler; Evaluate then does one GET and reports through OnSuccess or OnError. Account
 * keys not passed in come from a JSON file under local application data. Downloads stream a URL
 * into a file on a thread-pool task and report progress and outcome through property change
 * notifications. All requests and downloads share one HttpClient.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using CalsaVel.Vegas.Storyblocks.Request;
using Newtonsoft.Json;

namespace CalsaVel.Vegas.Storyblocks
{
    /// <summary>
    /// Client of the stock-media web API. The service address comes from the appSettings key "StoryblocksApiUrl";
    /// the account keys from the constructor or, when null, from the config file (ConfigAuthenticator).
    /// </summary>
    public class StoryblocksAPI
    {
        /// <summary>
        /// Used when the appSettings key "StoryblocksApiUrl" is missing.
        /// </summary>
        public const string DefaultApiUrl = "http://127.0.0.1:5190/";
        /// <summary>
        /// One client shared by every RequestHandler and DownloadHandler.
        /// </summary>
        internal static readonly HttpClient Http = new HttpClient();

        private readonly Uri baseUri;
        private readonly string publicKey;
        private readonly string privateKey;

        public StoryblocksAPI(string publicKey, string privateKey)
        {
            baseUri = new Uri(ConfigurationManager.AppSettings["StoryblocksApiUrl"] ?? DefaultApiUrl);
            // The config file is read only when no public key is passed. A missing or unreadable
            // file gives null keys, and the key parameters are then left out of every request.
            ConfigAuthenticator.Keys keys = publicKey == null ? ConfigAuthenticator.ReadConfig() : null;
            // Arguments win over the file, key by key: a null public key with a given private key
            // takes only the public key from the file.
            this.publicKey = publicKey ?? keys?.PublicKey;
            this.privateKey = privateKey ?? keys?.PrivateKey;
        }

        public RequestHandler<TResponse> ExecuteRequest<TResponse>(IApiRequest<TResponse> request) where TResponse : class
        {
            // Request parameters go in first, so APIKEY and HMAC overwrite any parameter of the
            // same name.
            Dictionary<string, string> query = new Dictionary<string, string>();
            request.AddQuery(query);
            if (publicKey != null)
                query["APIKEY"] = publicKey;
            if (privateKey != null)
                query["HMAC"] = privateKey;
            // Keys and values are escaped and joined in the dictionary's enumeration order, e.g.
            // an AudioDownload of item 42 in "mp3" with no keys becomes
            // "api/v2/audio/stock-item/download/42?format=mp3".
            string queryText = string.Join("&", query.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value)));
            // An empty query adds no "?". The relative path replaces the base's last segment
            // unless the base ends in "/", in which case the path is appended.
            return new RequestHandler<TResponse>(new Uri(baseUri, request.Path + (queryText.Length > 0 ? "?" + queryText : "")));
        }
    }

    /// <summary>One API call: Evaluate sends it and raises OnSuccess with the answer or OnError with the failure.</summary>
    public class RequestHandler<TResponse> where TResponse : class
    {
        private readonly Uri uri;

        public event Action<TResponse> OnSuccess;
        public event Action<string> OnError;

        internal RequestHandler(Uri uri)
        {
            this.uri = uri;
        }

        /// <summary>
        /// Raises exactly one of the two events per call. Because of ConfigureAwait(false), the
        /// handlers may run on a thread-pool thread rather than the caller's.
        /// </summary>
        public async Task Evaluate()
        {
            string error;
            try
            {
                using (HttpResponseMessage response = await StoryblocksAPI.Http.GetAsync(uri).ConfigureAwait(false))
                {
                    string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    if (response.IsSuccessStatusCode)
                    {
                        // A JSON body of null reaches OnSuccess as null. A deserialization
                        // failure, or an exception thrown by an OnSuccess handler, is caught below
                        // and reported through OnError.
                        OnSuccess?.Invoke(JsonConvert.DeserializeObject<TResponse>(body));
                        return;
                    }
                    // A failing status reports the code and body, e.g. "404 " followed by the body
                    // text.
                    error = (int)response.StatusCode + " " + body;
                }
            }
            catch (Exception ex)
            {
                // Network failures and all other exceptions report only their message.
                error = ex.Message;
            }
            OnError?.Invoke(error);
        }
    }

    /// <summary>The account config file of the stock-media service (JSON: public_key, private_key).</summary>
    public static class ConfigAuthenticator
    {
        public class Keys
        {
            [JsonProperty("public_key")]
            public string PublicKey { get; set; }
            [JsonProperty("private_key")]
            public string PrivateKey { get; set; }
        }

        public static string ConfigFile
        {
            // Resolved under the current user's local application data folder on each read.
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Storyblocks", "config.json"); }
        }

        public static bool DoesConfigExist()
        {
            return File.Exists(ConfigFile);
        }

        public static Keys ReadConfig()
        {
            try
            {
                // A missing file, unreadable file or invalid JSON all give null rather than an
                // exception.
                return DoesConfigExist() ? JsonConvert.DeserializeObject<Keys>(File.ReadAllText(ConfigFile)) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>Downloads files in the background, one DownloadHandler each.</summary>
    public class FileDownloader
    {
        /// <summary>
        /// Returns as soon as the download has started; the caller watches or cancels it through
        /// the handler.
        /// </summary>
        public DownloadHandler BeginDownload(string url, string fileName)
        {
            DownloadHandler handler = new DownloadHandler();
            handler.Start(url, fileName);
            return handler;
        }

        /// <summary>The file name itself when free, else "name (1).ext", "name (2).ext", ...</summary>
        public static string GetNextFreeFilename(string fileName)
        {
            string candidate = fileName;
            string dir = Path.GetDirectoryName(fileName), name = Path.GetFileNameWithoutExtension(fileName), ext = Path.GetExtension(fileName);
            // Tries numbered names until one is free: if "clip.mp4" and "clip (1).mp4" exist,
            // "clip (2).mp4" is returned. Nothing reserves the name, so the file is not created
            // here.
            for (int i = 1; File.Exists(candidate); i++)
                candidate = Path.Combine(dir, string.Format("{0} ({1}){2}", name, i, ext));
            return candidate;
        }
    }

    /// <summary>
    /// One download into a file: BytesRead grows while it runs; IsCompleted or IsCanceled tells how it ended
    /// (a failed or cancelled download leaves no file).
    /// </summary>
    public class DownloadHandler : INotifyPropertyChanged
    {
        /// <summary>
        /// One source per download; CancelDownload stops the transfer at its next awaited step.
        /// </summary>
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private long bytesRead;
        private bool isCompleted, isCanceled;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Each setter raises PropertyChanged on the thread running the download, not on the
        /// caller's thread.
        /// </summary>
        public long BytesRead { get { return bytesRead; } private set { bytesRead = value; Changed(); } }
        public bool IsCompleted { get { return isCompleted; } private set { isCompleted = value; Changed(); } }
        public bool IsCanceled { get { return isCanceled; } private set { isCanceled = value; Changed(); } }
        public Exception Error { get; private set; }
        public Task DownloadTask { get; private set; }

        public void CancelDownload()
        {
            cancel.Cancel();
        }

        internal void Start(string url, string fileName)
        {
            // Run catches every exception, so DownloadTask finishes normally whether the download
            // succeeds, fails or is cancelled.
            DownloadTask = Task.Run(() => Run(url, fileName));
        }

        private async Task Run(string url, string fileName)
        {
            try
            {
                // GetFullPath gives a relative file name a directory, so the target folder is
                // created first.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
                // ResponseHeadersRead returns once the headers arrive, so the body is streamed in
                // chunks rather than read into memory.
                using (HttpResponseMessage response = await StoryblocksAPI.Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token))
                {
                    response.EnsureSuccessStatusCode();
                    using (Stream input = await response.Content.ReadAsStreamAsync())
                    using (FileStream output = File.Create(fileName))
                    {
                        byte[] buffer = new byte[81920];
                        int read;
                        while ((read = await input.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0)
                        {
                            await output.WriteAsync(buffer, 0, read, cancel.Token);
                            // Grows by each chunk written, raising one change per chunk.
                            BytesRead += read;
                        }
                    }
                }
                // Set only after both streams are disposed, so the file is closed when IsCompleted
                // turns true.
                IsCompleted = true;
            }
            catch (Exception ex)
            {
                // Cancellation and every failure end here; the streams are already disposed, so
                // the partial file can be deleted. Both cases set IsCanceled, and Error tells them
                // apart.
                Error = ex;
                try { File.Delete(fileName); } catch (Exception) { }
                IsCanceled = true;
            }
        }

        /// <summary>
        /// CallerMemberName fills in the calling property's name, so each setter raises its own
        /// change.
        /// </summary>
        private void Changed([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
