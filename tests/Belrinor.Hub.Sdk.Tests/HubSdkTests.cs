using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Belrinor.Hub.Sdk.Common.Exceptions;
using Belrinor.Hub.Sdk.Common.Helpers;
using Belrinor.Hub.Sdk.Model;
using Belrinor.Hub.Sdk.SdkInterface;
using Belrinor.Hub.Sdk.StateMachines;
using HubServer;
using Xunit;

namespace BelrinorHubSdk.Tests
{
    public class HubSdkTests
    {
        private static HubCollectionItem HubCollection(HubFixture f, int id, params int[] contentIds)
        {
            var c = new HubCollectionItem { Id = id, OwnerId = 7, Name = "hub" + id, ContentIds = contentIds.ToList() };
            f.Data.Collections.Add(c);
            foreach (var contentId in contentIds)
                f.Data.Contents.Add(new HubContentItem { Id = contentId, OwnerId = 7, BlobName = "clip" + contentId + ".mp4", Type = "VIDEO" });
            return c;
        }

        [Fact]
        public async Task Assets_of_a_hub_collection_are_merged_with_linked_local_files_and_filtered()
        {
            using (var f = new HubFixture())
            {
                HubCollection(f, 1, 101, 102);
                // The local collection is added to the context but saved only by the SaveChanges
                // inside AddLocalFile.
                var local = new MxAssetCollection { Name = "mine" };
                f.Db.Collections.Add(local);
                f.AddLocalFile("linked.mp4", hubId: 101);
                f.AddLocalFile("own.wav", collection: local);
                await MxHubUser.Instance.Login("a@b.c", "pw");

                var collections = await f.Manager.GetCollections(MxHubUser.Instance, null);
                // Local collections come first and hub collections after them, so collections[1]
                // is the hub one.
                Assert.Equal(new[] { "mine", "hub1" }, collections.Select(c => c.Name));

                // Content 101 has a local file linked to it, so it shows once as local and online;
                // 102 has none and is online only.
                var hubAssets = await f.Manager.GetAssets(MxHubUser.Instance, collections[1]);
                Assert.Equal(2, hubAssets.Count);
                var onlineOnly = hubAssets.Single(a => !a.IsLocal);
                Assert.Equal("clip102.mp4", onlineOnly.FileName);
                var merged = hubAssets.Single(a => a.IsLocal);
                Assert.True(merged.IsOnline);
                Assert.Equal(Path.Combine(f.Dir, "sub", "linked.mp4"), merged.FilePath);

                // own.wav has no hub link, so it is local and not online.
                var localAssets = await f.Manager.GetAssets(MxHubUser.Instance, collections[0]);
                Assert.Equal("own.wav", localAssets.Single().FileName);
                Assert.False(localAssets[0].IsOnline);

                // Without a user (035's fallback) the hub collection lists nothing and the hub is not asked.
                Assert.Empty(await f.Manager.GetAssets(null, collections[1]));
            }
        }

        [Fact]
        public async Task Hub_collections_are_read_page_by_page()
        {
            using (var f = new HubFixture())
            {
                // 250 collections with ids 1 to 250; the ordered comparison below fails if any
                // page of the hub's answer is skipped, repeated or out of order.
                for (int i = 1; i <= 250; i++)
                    HubCollection(f, i);
                await MxHubUser.Instance.Login("a@b.c", "pw");

                var collections = await f.Manager.GetCollections(MxHubUser.Instance, null);

                Assert.Equal(Enumerable.Range(1, 250).Select(i => "hub" + i), collections.Select(c => c.Name));
            }
        }

        [Fact]
        public async Task Collection_sets_nest_and_list_their_own_collections()
        {
            using (var f = new HubFixture())
            {
                var top = new MxAssetCollectionSet { Name = "top" };
                var child = new MxAssetCollectionSet { Name = "child" };
                var inTop = new MxAssetCollection { Name = "inTop" };
                // Saved before the join rows are made, because the rows need top.Id, child.Id and
                // inTop.Id, which the save assigns.
                f.Db.CollectionSets.AddRange(top, child);
                f.Db.Collections.AddRange(inTop, new MxAssetCollection { Name = "loose" });
                f.Db.SaveChangesOrRollbackOnError();
                child.ParentCollectionSets.Add(new JoinCollectionSetAndCollectionSet { ParentCollectionSetId = top.Id, ChildCollectionSetId = child.Id });
                inTop.CollectionSets.Add(new JoinCollectionAndCollectionSet { CollectionSetId = top.Id, CollectionId = inTop.Id });
                f.Db.SaveChangesOrRollbackOnError();

                // With no parent given, only top-level sets are listed: child has a parent row, so
                // only top appears.
                Assert.Equal("top", (await f.Manager.GetCollectionSets(null, null)).Single().Name);
                Assert.Equal("child", (await f.Manager.GetCollectionSets(null, top)).Single().Name);
                Assert.Equal("inTop", (await f.Manager.GetCollections(null, top)).Single().Name);
                // With no set given, only collections in no set are listed, so inTop is left out
                // and loose remains.
                Assert.Equal("loose", (await f.Manager.GetCollections(null, null)).Single().Name);
            }
        }

        [Fact]
        public async Task Online_delete_removes_the_hub_item_and_the_local_link_only()
        {
            using (var f = new HubFixture())
            {
                HubCollection(f, 1, 101);
                f.AddLocalFile("linked.mp4", hubId: 101);
                await MxHubUser.Instance.Login("a@b.c", "pw");
                var changes = 0;
                // Counts ChangeEvent raises; the delete below must raise exactly one.
                f.Manager.ChangeEvent += () => changes++;
                // The single hub collection holds only 101, which is merged with linked.mp4, so
                // there is exactly one asset.
                var asset = (await f.Manager.GetAssets(MxHubUser.Instance, (await f.Manager.GetCollections(MxHubUser.Instance, null)).Single())).Single();

                await f.Manager.DeleteAsset(MxHubUser.Instance, asset, new DeleteOptions { DeleteAction = DeleteOptions.Action.DeleteOnline });

                // Hub content is gone and the asset is no longer online, but the file on disk and
                // its catalogue row remain; only the link row in HubAssetIds is removed.
                Assert.Empty(f.Data.Contents);
                Assert.False(asset.IsOnline);
                Assert.True(File.Exists(Path.Combine(f.Dir, "sub", "linked.mp4")));
                Assert.Empty(f.Db.HubAssetIds.ToList());
                Assert.Single(f.Db.MxAssetFileInfos.ToList());
                Assert.Equal(1, changes);
            }
        }

        [Fact]
        public async Task Local_delete_removes_file_and_empty_folders_as_asked()
        {
            using (var f = new HubFixture())
            {
                var local = new MxAssetCollection { Name = "mine" };
                f.Db.Collections.Add(local);
                f.AddLocalFile("a.wav", collection: local);
                f.AddLocalFile("b.wav", collection: local);
                var assets = await f.Manager.GetAssets(null, local);
                // Local delete with both folder flags: folders left empty are removed, up through
                // their parents.
                var cleanUp = new DeleteOptions { DeleteAction = DeleteOptions.Action.DeleteLocal, Options = DeleteOptions.InnerOptions.CleanUpFolders | DeleteOptions.InnerOptions.RemoveParentFolders };

                // The folder still holds b.wav, so it stays.
                await f.Manager.DeleteAsset(null, assets[0], cleanUp);
                Assert.False(File.Exists(Path.Combine(f.Dir, "sub", "a.wav")));
                // Two folder rows remain, root and sub, because sub still holds b.wav.
                Assert.Equal(2, f.Db.AssetFolders.Count());

                await f.Manager.DeleteAsset(null, assets[1], cleanUp);
                Assert.Empty(f.Db.MxAssetFileInfos.ToList());
                // After the last file goes, both sub and the root folder row are removed, and the
                // sub directory is deleted on disk.
                Assert.Empty(f.Db.AssetFolders.ToList());
                Assert.False(Directory.Exists(Path.Combine(f.Dir, "sub")));
                Assert.Empty(await f.Manager.GetAssets(null, local));
            }
        }

        [Fact]
        public async Task Delete_all_without_login_fails_online_first_and_keeps_the_local_file()
        {
            using (var f = new HubFixture())
            {
                HubCollection(f, 1, 101);
                f.AddLocalFile("linked.mp4", hubId: 101);
                await MxHubUser.Instance.Login("a@b.c", "pw");
                var asset = (await f.Manager.GetAssets(MxHubUser.Instance, (await f.Manager.GetCollections(MxHubUser.Instance, null)).Single())).Single();
                // The asset is fetched while logged in, so it carries its hub link, and then the
                // user logs out.
                MxHubUser.Instance.Logout();

                // DeleteAll with no login throws a connection error; the checks below show the
                // local file and the hub content both survive, so nothing was deleted before the
                // failure.
                await Assert.ThrowsAsync<MxHubConnectionException>(() =>
                    f.Manager.DeleteAsset(MxHubUser.Instance, asset, new DeleteOptions { DeleteAction = DeleteOptions.Action.DeleteAll }));

                Assert.True(File.Exists(Path.Combine(f.Dir, "sub", "linked.mp4")));
                Assert.Single(f.Data.Contents);
            }
        }

        [Fact]
        public async Task Login_and_plan_limits_come_from_the_hub_and_failures_are_connection_errors()
        {
            using (var f = new HubFixture())
            {
                var changes = 0;
                f.Manager.ChangeEvent += () => changes++;
                // A wrong password comes back as MxHubConnectionException and leaves the user
                // logged out.
                await Assert.ThrowsAsync<MxHubConnectionException>(() => MxHubUser.Instance.Login("a@b.c", "wrong"));
                Assert.False(MxHubUser.Instance.IsLoggedIn());

                await MxHubUser.Instance.Login("a@b.c", "pw");
                Assert.True(MxHubUser.Instance.IsLoggedIn());
                Assert.Equal(600, (await MxHubUser.Instance.GetLimitations()).STT.MaxSecond);
                // Only the successful login raised ChangeEvent; the failed one raised none.
                Assert.Equal(1, changes);

                // With the hub stopped, the same request fails as a connection error and not as a
                // socket or HTTP exception.
                f.Hub.Dispose();
                await Assert.ThrowsAsync<MxHubConnectionException>(() => MxHubUser.Instance.GetLimitations());
            }
        }

        [Fact]
        public void Filter_needs_a_user_for_online_results()
        {
            // One asset built from local file info and one from hub file info.
            var local = new List<MxAssetFile> { new MxAssetFile(new MxLocalFileInfo { FileName = "x" }) };
            var hub = new List<MxAssetFile> { new MxAssetFile(new Belrinor.Hub.Sdk.BackendAPI.Model.MxHubFileInfo { Id = 1 }) };

            // With no user, OnlineOnly gives nothing even though a hub asset is passed in, while
            // LocalOnly still returns the local one.
            Assert.Empty(MxAssetHelpers.FilterAssets(null, eAvailability.OnlineOnly, local, hub));
            Assert.Same(local[0], MxAssetHelpers.FilterAssets(null, eAvailability.LocalOnly, local, hub).Single());
            // A null list on either side is accepted; the two calls together count two assets.
            Assert.Equal(2, MxAssetHelpers.FilterAssets(null, eAvailability.All, local, null).Count + MxAssetHelpers.FilterAssets(null, eAvailability.All, null, hub).Count);
        }

        [Fact]
        public void Asset_type_follows_the_extension_case_insensitively()
        {
            // The type is taken from the file name's extension, whatever its case; a name with no
            // extension gives OTHER.
            Assert.Equal(AssetType.PHOTO, MxAssetHelpers.GetAssetTypeFromMimeType("a.JPG"));
            Assert.Equal(AssetType.VIDEO, MxAssetHelpers.GetAssetTypeFromMimeType("a.mp4"));
            Assert.Equal(AssetType.AUDIO, MxAssetHelpers.GetAssetTypeFromMimeType("c.Wav"));
            Assert.Equal(AssetType.OTHER, MxAssetHelpers.GetAssetTypeFromMimeType("noext"));
        }

        [Fact]
        public void Duplicate_path_is_reported_and_the_failed_batch_dropped()
        {
            using (var f = new HubFixture())
            {
                var first = f.AddLocalFile("a.wav");
                // Same file name in the same folder as the first row, so the save below hits a
                // duplicate path.
                f.Db.MxAssetFileInfos.Add(new MxLocalFileInfo { FileName = "a.wav", ParentFolderId = first.ParentFolderId });

                // The save wraps the failure in MxAssetException, with
                // FilePathAlreadyExistsException as its inner exception.
                var ex = Assert.Throws<MxAssetException>(() => f.Db.SaveChangesOrRollbackOnError());
                Assert.IsType<FilePathAlreadyExistsException>(ex.InnerException);

                // This save succeeds and the duplicate row never appears, so the failed batch was
                // dropped from the context and not retried.
                f.AddLocalFile("b.wav");
                Assert.Equal(new[] { "a.wav", "b.wav" }, f.Db.MxAssetFileInfos.Select(i => i.FileName).OrderBy(n => n).ToArray());
            }
        }

        [Fact]
        public async Task Tag_lists_the_local_files_carrying_its_keyword()
        {
            using (var f = new HubFixture())
            {
                var tagged = f.AddLocalFile("a.wav");
                f.AddLocalFile("b.wav");
                // A new keyword row is created through the join, and only a.wav carries it.
                tagged.Keywords.Add(new JoinKeywordAndLocalFileInfo { Keyword = new MxKeyword { Name = "beach" } });
                f.Db.SaveChangesOrRollbackOnError();

                // The tag is a fresh object that is not loaded from the catalogue; it finds its
                // files through the keyword name alone.
                var assets = await new MxAssetTag { Name = "beach" }.GetAssets();

                Assert.Equal("a.wav", assets.Single().FileName);
            }
        }

        [Fact]
        public void Metadata_creation_date_is_read_as_epoch_milliseconds_or_date_text()
        {
            // 86400000 ms is 86400 s, one day after the epoch, so 1970-01-02.
            Assert.Equal(new DateTime(1970, 1, 2), new MetadataContent("{\"creationdate\":\"86400000\"}").CreationDateUtc);
            // No creationdate key gives DateTime.MinValue.
            Assert.Equal(DateTime.MinValue, new MetadataContent("{}").CreationDateUtc);
            // Text that parses as neither form makes the constructor throw FormatException.
            Assert.Throws<FormatException>(() => new MetadataContent("{\"creationdate\":\"not a date\"}"));
        }
    }
}
