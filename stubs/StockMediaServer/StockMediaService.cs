// Stand-in for the stock-media web service the unified explorer (035) searches and downloads from. Plain HTTP on
// 127.0.0.1 over an in-memory catalog (from a JSON file or the caller): categories, paged keyword search
// filtered by content type and category, download addresses per format, and the files themselves (bytes made
// from the item id, of the size the catalog states).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace StockMediaServer
{
    public class StockCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ContentType { get; set; }
    }

    public class StockItem
    {
        public long Id { get; set; }
        public string Kind { get; set; } = "video";          // video or audio
        public string Title { get; set; }
        public string ContentType { get; set; }              // footage, motion-backgrounds, music, sfx
        public List<int> Categories { get; set; } = new List<int>();
        public List<string> Keywords { get; set; } = new List<string>();
        /// <summary>video: "mp4/_1080p" -> size; audio: "wav" -> size</summary>
        public Dictionary<string, long> Formats { get; set; } = new Dictionary<string, long>();
    }

    public class StockCatalog
    {
        public List<StockCategory> Categories { get; set; } = new List<StockCategory>();
        public List<StockItem> Items { get; set; } = new List<StockItem>();
    }

    public class StockMediaService : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string prefix;
        private readonly StockCatalog catalog;
        private Thread thread;

        public StockMediaService(string prefix, StockCatalog catalog)
        {
            this.prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            this.catalog = catalog;
            listener.Prefixes.Add(this.prefix);
        }

        public void Start()
        {
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public void Dispose()
        {
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); }
                catch (Exception) { return; }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            try
            {
                // split the raw path, so an escaped '/' inside a format key stays in its part
                string path = context.Request.RawUrl.Split('?')[0].Trim('/');
                var q = context.Request.QueryString;
                string[] parts = path.Split('/');
                if (path == "api/v2/videos/categories" || path == "api/v2/audio/categories")
                {
                    string[] types = path.Contains("videos") ? new[] { "footage", "motion-backgrounds" } : new[] { "music", "sfx" };
                    Json(context, catalog.Categories.Where(c => types.Contains(c.ContentType))
                        .Select(c => new JObject { ["id"] = c.Id, ["name"] = c.Name, ["content_type"] = c.ContentType }));
                }
                else if (path == "api/v2/videos/search" || path == "api/v2/audio/search")
                    Search(context, path.Contains("videos") ? "video" : "audio", q);
                else if (parts.Length == 6 && parts[3] == "stock-item" && parts[4] == "download")
                {
                    StockItem item = Find(long.Parse(parts[5]));
                    string key = item.Kind == "video" ? q["format"] + "/" + q["resolution"] : q["format"];
                    if (!item.Formats.ContainsKey(key))
                        throw new KeyNotFoundException("no format " + key);
                    Json(context, new JObject { ["url"] = prefix + "files/" + item.Id + "/" + Uri.EscapeDataString(key) });
                }
                else if (parts.Length == 3 && parts[0] == "files")
                {
                    StockItem item = Find(long.Parse(parts[1]));
                    if (parts[2] == "thumbnail")
                    {
                        context.Response.ContentType = "image/png";
                        // Every item gets this same blank 1x1 image, whereas the real service
                        // returns a picture of the item.
                        context.Response.OutputStream.Write(BlankPng, 0, BlankPng.Length);
                        context.Response.Close();
                        return;
                    }
                    long size = item.Formats[Uri.UnescapeDataString(parts[2])];
                    context.Response.ContentType = "application/octet-stream";
                    context.Response.ContentLength64 = size;
                    byte[] block = new byte[8192];
                    for (long written = 0; written < size; written += block.Length)
                    {
                        int n = (int)Math.Min(block.Length, size - written);
                        for (int i = 0; i < n; i++)
                            block[i] = (byte)((item.Id + written + i) & 0xFF);
                        context.Response.OutputStream.Write(block, 0, n);
                    }
                    context.Response.Close();
                }
                else
                    Error(context, 404, "no such call: " + path);
            }
            catch (KeyNotFoundException ex)
            {
                Error(context, 404, ex.Message);
            }
            catch (Exception ex)
            {
                Error(context, 400, ex.Message);
            }
        }

        // 1x1 transparent PNG: the thumbnail of every item
        private static readonly byte[] BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        private StockItem Find(long id)
        {
            StockItem item = catalog.Items.FirstOrDefault(i => i.Id == id);
            if (item == null)
                throw new KeyNotFoundException("no item " + id);
            return item;
        }

        private void Search(HttpListenerContext context, string kind, System.Collections.Specialized.NameValueCollection q)
        {
            IEnumerable<StockItem> hits = catalog.Items.Where(i => i.Kind == kind);
            if (!string.IsNullOrEmpty(q["keywords"]))
            {
                string[] words = q["keywords"].ToLowerInvariant().Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries);
                hits = hits.Where(i => words.All(w => i.Title.ToLowerInvariant().Contains(w) || i.Keywords.Any(k => k.ToLowerInvariant() == w)));
            }
            if (!string.IsNullOrEmpty(q["content_type"]))
                hits = hits.Where(i => i.ContentType == q["content_type"]);
            if (!string.IsNullOrEmpty(q["categories"]))
            {
                int[] wanted = q["categories"].Split(',').Select(int.Parse).ToArray();
                hits = hits.Where(i => i.Categories.Intersect(wanted).Any());
            }
            List<StockItem> all = hits.OrderBy(i => i.Id).ToList();
            int page = int.Parse(q["page"] ?? "1"), perPage = int.Parse(q["results_per_page"] ?? "20");
            bool formats = q["extended"] == "download_formats";
            JArray results = new JArray(all.Skip((page - 1) * perPage).Take(perPage).Select(i => ItemJson(i, formats)));
            Json(context, new JObject { ["total_results"] = all.Count, ["results"] = results });
        }

        private JObject ItemJson(StockItem item, bool withFormats)
        {
            JObject json = new JObject { ["id"] = item.Id, ["title"] = item.Title, ["thumbnail_url"] = prefix + "files/" + item.Id + "/thumbnail" };
            string preview = prefix + "files/" + item.Id + "/" + Uri.EscapeDataString(item.Formats.Keys.First());
            if (item.Kind == "video")
            {
                json["preview_urls"] = new JObject { ["_180p"] = preview };
                if (withFormats)
                {
                    JObject formats = new JObject();
                    foreach (var pair in item.Formats)
                    {
                        string[] fr = pair.Key.Split('/');
                        if (formats[fr[0]] == null)
                            formats[fr[0]] = new JObject();
                        int resolution = int.Parse(new string(fr[1].Where(char.IsDigit).ToArray()));
                        ((JObject)formats[fr[0]])[fr[1]] = new JObject { ["filesize"] = pair.Value, ["resolution"] = resolution };
                    }
                    json["download_formats"] = formats;
                }
            }
            else
            {
                json["preview_url"] = preview;
                if (withFormats)
                    json["download_formats"] = new JObject(item.Formats.Select(p => new JProperty(p.Key, new JObject { ["filesize"] = p.Value })));
            }
            return json;
        }

        private static void Json(HttpListenerContext context, object body)
        {
            byte[] data = Encoding.UTF8.GetBytes(body is JToken ? body.ToString() : JsonConvert.SerializeObject(body));
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = data.Length;
            context.Response.OutputStream.Write(data, 0, data.Length);
            context.Response.Close();
        }

        private static void Error(HttpListenerContext context, int status, string message)
        {
            try
            {
                context.Response.StatusCode = status;
                byte[] data = Encoding.UTF8.GetBytes(message);
                context.Response.OutputStream.Write(data, 0, data.Length);
                context.Response.Close();
            }
            catch (Exception) { }
        }
    }
}
