// Stand-in for the online asset hub web service (account and content API) that the hub SDK
// (Belrinor.Hub.Sdk, part 002) talks to. Plain HTTP on 127.0.0.1 with an in-memory store
// loaded from a JSON file; it signs users in, pages their collections, lists and deletes content.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;

namespace HubServer
{
    public class HubUser
    {
        public int Id { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public long SttMaxSecond { get; set; }
    }

    public class HubCollectionItem
    {
        public int Id { get; set; }
        public int OwnerId { get; set; }
        public string Name { get; set; }
        public int? SetId { get; set; }
        public DateTime CreatedDatetimeUTC { get; set; }
        public DateTime LastChangeDatetimeUTC { get; set; }
        public List<int> ContentIds { get; set; } = new List<int>();
    }

    public class HubContentItem
    {
        public int Id { get; set; }
        public int OwnerId { get; set; }
        public string BlobName { get; set; }
        public string MimeType { get; set; }
        public string Type { get; set; }
        public long Size { get; set; }
        public List<int> KeywordIds { get; set; } = new List<int>();
        public DateTime ContentSyncTimeUtc { get; set; }
        public DateTime DataSyncTimeUtc { get; set; }
    }

    /// <summary>
    /// The hub's data: users, collections and content.
    /// </summary>
    public class HubData
    {
        public List<HubUser> Users { get; set; } = new List<HubUser>();
        public List<HubCollectionItem> Collections { get; set; } = new List<HubCollectionItem>();
        public List<HubContentItem> Contents { get; set; } = new List<HubContentItem>();
    }

    public class HubService : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, int> tokens = new Dictionary<string, int>();
        private readonly object sync = new object();
        public HubData Data { get; }

        /// <param name="baseAddress">e.g. "http://127.0.0.1:5180/"</param>
        public HubService(string baseAddress, HubData data)
        {
            Data = data;
            listener.Prefixes.Add(baseAddress.TrimEnd('/') + "/");
        }

        public void Start()
        {
            listener.Start();
            new Thread(Loop) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        private void Loop()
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
            int status = 200;
            object body;
            try
            {
                lock (sync)
                    body = Route(context.Request, ref status);
            }
            catch (Exception ex)
            {
                status = 500;
                body = new { error = ex.Message };
            }
            var bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(body));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        private object Route(HttpListenerRequest request, ref int status)
        {
            var path = request.Url.AbsolutePath.TrimEnd('/');
            var method = request.HttpMethod;

            if (method == "POST" && path == "/api/auth/login")
            {
                var login = JsonConvert.DeserializeObject<HubUser>(new StreamReader(request.InputStream).ReadToEnd());
                var user = Data.Users.FirstOrDefault(u => u.Email == login.Email && u.Password == login.Password);
                if (user == null)
                    return Fail(ref status, 401, "wrong email or password");
                var token = Guid.NewGuid().ToString("N");
                tokens[token] = user.Id;
                return new { Token = token, UserId = user.Id };
            }

            var auth = request.Headers["Authorization"];
            int userId;
            if (auth == null || !auth.StartsWith("Bearer ") || !tokens.TryGetValue(auth.Substring(7), out userId))
                return Fail(ref status, 401, "not signed in");

            if (method == "GET" && path == "/api/user/limitations")
                return new { STT = new { MaxSecond = Data.Users.First(u => u.Id == userId).SttMaxSecond } };

            if (method == "GET" && path == "/api/collections")
            {
                var page = int.Parse(request.QueryString["page"] ?? "1");
                var size = int.Parse(request.QueryString["size"] ?? "100");
                var parentId = int.Parse(request.QueryString["parentId"] ?? "-1");
                return Data.Collections
                    .Where(c => c.OwnerId == userId && (parentId == -1 || c.SetId == parentId))
                    .OrderBy(c => c.Id)
                    .Skip((page - 1) * size).Take(size)
                    .ToDictionary(c => c.Id, c => (object)new
                    {
                        c.Id,
                        c.Name,
                        c.CreatedDatetimeUTC,
                        c.LastChangeDatetimeUTC,
                        Content = c.ContentIds.Select(id => new { ContentId = id, CollectionId = c.Id })
                    });
            }

            var match = Regex.Match(path, @"^/api/collections/(\d+)/content$");
            if (method == "GET" && match.Success)
            {
                var collection = Data.Collections.FirstOrDefault(c => c.Id == int.Parse(match.Groups[1].Value) && c.OwnerId == userId);
                if (collection == null)
                    return Fail(ref status, 404, "no such collection");
                return Data.Contents.Where(c => collection.ContentIds.Contains(c.Id)).Select(ContentJson).ToList();
            }

            match = Regex.Match(path, @"^/api/content/(\d+)(/keywords)?$");
            if (method == "DELETE" && match.Success)
            {
                var content = Data.Contents.FirstOrDefault(c => c.Id == int.Parse(match.Groups[1].Value) && c.OwnerId == userId);
                if (content == null)
                    return Fail(ref status, 404, "no such content");
                if (match.Groups[2].Success)
                {
                    content.KeywordIds.Clear();
                    content.DataSyncTimeUtc = DateTime.UtcNow;
                    return new { content.ContentSyncTimeUtc, content.DataSyncTimeUtc };
                }
                Data.Contents.Remove(content);
                Data.Collections.ForEach(c => c.ContentIds.Remove(content.Id));
                return new { deleted = content.Id };
            }

            return Fail(ref status, 404, "no route " + method + " " + path);
        }

        private static object ContentJson(HubContentItem c)
        {
            return new
            {
                c.Id,
                c.BlobName,
                c.MimeType,
                c.Type,
                c.Size,
                Finalized = true,
                Keywords = c.KeywordIds.Select(k => new { DbKeywordId = k }),
                c.ContentSyncTimeUtc,
                c.DataSyncTimeUtc
            };
        }

        private static object Fail(ref int status, int code, string message)
        {
            status = code;
            return new { error = message };
        }
    }
}
