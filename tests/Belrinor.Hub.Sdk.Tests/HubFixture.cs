using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Belrinor.Hub.Sdk.Common.Helpers;
using Belrinor.Hub.Sdk.Model;
using Belrinor.Hub.Sdk.SdkInterface;
using HubServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelrinorHubSdk.Tests
{
    /// <summary>
    /// A temporary catalogue opened through MxAssetManager, and the hub stand-in on a free port of
    /// 127.0.0.1, set as the SDK's ApiHostName.
    /// </summary>
    public sealed class HubFixture : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "hubsdk-" + Guid.NewGuid().ToString("N"));
        public readonly HubData Data = new HubData();
        public readonly HubService Hub;
        public readonly MxAssetManager Manager;

        public HubFixture()
        {
            Directory.CreateDirectory(Dir);
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ConfigSettings.Instance.ApiHostName = "http://127.0.0.1:" + port;
            ConfigSettings.Instance.LocalDbFolder = Dir;
            Hub = new HubService(ConfigSettings.Instance.ApiHostName, Data);
            Hub.Start();
            // Tests log in with these credentials; SttMaxSecond 600 is what the plan-limits test
            // reads back.
            Data.Users.Add(new HubUser { Id = 7, Email = "a@b.c", Password = "pw", SttMaxSecond = 600 });
            Manager = new MxAssetManager("catalogue.db", Dir, true);
        }

        /// <summary>
        /// Catalogue folder row for Dir/sub, created on the first AddLocalFile call and reused
        /// after that.
        /// </summary>
        private MxAssetFolder sub;

        internal MxAssetLocalDBContext Db => ProductionDBContextSingleton.Instance;

        /// <summary>
        /// A file on disk in folder Dir/sub, catalogued, optionally linked to a hub item of user 7.
        /// </summary>
        internal MxLocalFileInfo AddLocalFile(string name, int? hubId = null, MxAssetCollection collection = null)
        {
            if (sub == null)
            {
                // The root row's NameAlias is the full Dir path and the child's is "sub", so a
                // catalogued file resolves to Dir/sub/name, which the tests compare FilePath
                // against.
                var root = Db.AssetFolders.Add(new MxAssetFolder { NameAlias = Dir, IsImported = true }).Entity;
                // Saved before the child is added, because the child needs root.Id and the Id is
                // only assigned by the save.
                Db.SaveChangesOrRollbackOnError();
                sub = Db.AssetFolders.Add(new MxAssetFolder { NameAlias = "sub", ParentFolderId = root.Id }).Entity;
                Db.SaveChangesOrRollbackOnError();
            }
            Directory.CreateDirectory(Path.Combine(Dir, "sub"));
            File.WriteAllText(Path.Combine(Dir, "sub", name), "data");
            var info = new MxLocalFileInfo { FileName = name, ParentFolderId = sub.Id };
            // The link row ties the file to hub content hubId for user 7, which is how hub and
            // local assets get merged.
            if (hubId != null)
                info.HubIds.Add(new JoinHubFileInfo { HubContentId = hubId.Value, UserId = 7, LastSyncTime = DateTime.UtcNow });
            Db.MxAssetFileInfos.Add(info);
            // Only the join row is added; the collection itself is saved by the same SaveChanges
            // if the test has added it to the context.
            if (collection != null)
                collection.Assets.Add(new JoinLocalFileInfoAndCollection { LocalFileInfo = info });
            Db.SaveChangesOrRollbackOnError();
            return info;
        }

        public void Dispose()
        {
            // MxHubUser is a singleton, so a login left over would carry into the next test.
            if (MxHubUser.Instance.IsLoggedIn())
                MxHubUser.Instance.Logout();
            Db.Dispose();
            Hub.Dispose();
            // A folder that cannot be deleted is left behind rather than failing the test.
            try { Directory.Delete(Dir, true); } catch (IOException) { }
        }
    }
}
