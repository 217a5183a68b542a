/*
 * Builds the input for CUdfCore from a real folder, lets it write a disc image, and checks that
 * image with the external 7z tool and a SHA-1 digest file. UdfInput.FromFolder walks the folder
 * breadth-first and gives every entry a running file id. It packs file data in 2048-byte blocks
 * behind a fixed metadata area and then places the metadata mirror after the data. Each test
 * writes that data set to XML and calls Init with the path before Create. TestNotice records the
 * end code that Create reports. Each test instance works in its own temp folder, removed on
 * Dispose.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using MuxBase.FS;
using MuxCommon;
using udf_core;
using UdfCore;
using Xunit;

namespace udf_core.Tests
{
    /// <summary>
    /// Keeps only the end code; the progress and file-name callbacks are ignored.
    /// </summary>
    class TestNotice : CNotice
    {
        /// <summary>
        /// Starts at -1, which no real end code has been given here, so a test can tell that
        /// EndNotice never ran.
        /// </summary>
        public EndCode End = (EndCode)(-1);
        public override void ProgressNotice(uint dividend, uint divisor) { }
        public override void ProgressNoticeFile(byte layer, uint dividend, uint divisor, string pFile) { }
        public override void SetFileName(byte layer, string pFile) { }
        public override void EndNotice(EndCode endCode) { End = endCode; }
    }

    // The interface file as the file system allocation writes it: files laid out one after
    // the other behind the metadata file (32 sectors of volume structure first, as 023 lays out).
    static class UdfInput
    {
        /// <summary>
        /// Returns a filled data set: one row each in volume, identifier, output and
        /// layer_break_point; one metadata pair and one mirror pair; and directory, file_entry,
        /// file and file_extent rows for the folder's contents. A layerBreakLBN of 0 is the
        /// default.
        /// </summary>
        public static udf_image FromFolder(string folder, string image, string digest, uint layerBreakLBN = 0)
        {
            var udf = new udf_image();
            // The metadata extent takes LBNs 32 to 95, so the first file's data starts at LBN 96.
            const uint metaLBN = 32, metaBlocks = 64;
            uint lbn = metaLBN + metaBlocks, id = 1;
            // A single logical_dir_struct row and a single physical_dir_struct row act as the one
            // parent for every directory row and every file row.
            var ld = udf.logical_dir_struct.NewRow(); udf.logical_dir_struct.Rows.Add(ld);
            var pd = udf.physical_dir_struct.NewRow(); udf.physical_dir_struct.Rows.Add(pd);
            // The queue holds pairs of file id and folder path, starting with the root at id 0.
            // Breadth-first order gives a folder's own entries their ids before any entries of its
            // subfolders.
            var dirs = new Queue<KeyValuePair<uint, string>>();
            dirs.Enqueue(new KeyValuePair<uint, string>(0, folder));
            while (dirs.Count > 0)
            {
                var d = dirs.Dequeue();
                // Each dequeued folder becomes a directory row. Its file_id is the id of the
                // file_entry that names the folder, or 0 for the root.
                var dr = (udf_image.directoryRow)udf.directory.NewRow();
                dr.file_id = d.Key;
                dr.SetParentRow(ld, udf.Relations["logical_dir_struct_directory"]);
                udf.directory.Rows.Add(dr);
                // Ordinal sorting makes ids and LBNs independent of the order the file system
                // lists entries. With MakeFolder the root gives BDMV id 1 and readme.txt id 2 at
                // LBN 96. BDMV gives STREAM id 3 and index.bdmv id 4 at LBN 97. STREAM gives
                // 00001.m2ts id 5 at LBN 98.
                foreach (string p in Directory.GetFileSystemEntries(d.Value).OrderBy(x => x, StringComparer.Ordinal))
                {
                    bool isDir = Directory.Exists(p);
                    var e = (udf_image.file_entryRow)udf.file_entry.NewRow();
                    e.file_id = id; e.name = Path.GetFileName(p); e.is_directory = isDir;
                    // The typed setter copies the directory row's key into the entry, linking it
                    // through directory_file_entry.
                    e.directoryRow = dr;
                    udf.file_entry.Rows.Add(e);
                    if (isDir) { dirs.Enqueue(new KeyValuePair<uint, string>(id, p)); }
                    else
                    {
                        var f = (udf_image.fileRow)udf.file.NewRow();
                        f.file_id = id; f.file_path = p; f.physical_dir_structRow = (udf_image.physical_dir_structRow)pd;
                        udf.file.Rows.Add(f);
                        // extent_length holds the length in bytes, while the LBN counter advances
                        // in whole 2048-byte blocks.
                        uint len = (uint)new FileInfo(p).Length;
                        var x = udf.file_extent.NewRow();
                        x["LBN"] = lbn; x["extent_length"] = len; x["BP"] = 0UL;
                        x.SetParentRow(f, udf.Relations["file_file_extent"]);
                        udf.file_extent.Rows.Add(x);
                        // Rounds up to whole blocks. A 5-byte file takes 1 block; 300000 bytes
                        // take 147, since 146 blocks hold only 299008 bytes.
                        lbn += (len + 2047) / 2048;
                    }
                    // Folders use up ids too, so file_entry ids run 1, 2, 3 across files and
                    // folders alike.
                    id++;
                }
            }
            // The mirror's file entry goes at the first LBN past all data, which is 245 for
            // MakeFolder. Its extent starts 32 LBNs later at 277, and the counter ends at 245 + 32
            // + 64 = 341.
            uint mirror = lbn;
            lbn += 32 + metaBlocks;
            AddMetadata(udf, 0, metaLBN, metaBlocks, mirror, mirror + 32);
            var vol = (udf_image.volumeRow)udf.volume.NewRow();
            // For MakeFolder this gives 288 + 341 + 287 = 916.
            vol.last_LSN = 288 + lbn + 287; vol.access_type = 1; vol.duplicate_metadata_flag = true;
            // A fixed value keeps the data set the same from run to run instead of following the
            // clock.
            vol.recording_date_time = new DateTime(2020, 1, 2, 3, 4, 5);
            udf.volume.Rows.Add(vol);
            var ident = (udf_image.identifierRow)udf.identifier.NewRow();
            ident.volume_identifier = "TESTDISC"; ident.logical_volume_identifier = "TESTDISC";
            ident.implementation_identifier = "*udfcore"; ident.application_identifier = "*udfcore";
            udf.identifier.Rows.Add(ident);
            // Names the whole image, its digest file, and the two layer files, made by appending
            // "0" and "1". The layer digests are left empty.
            var o = udf.output.NewRow();
            o["Filename_Image"] = image; o["Filename_Image_digest"] = digest;
            o["Filename_Image0"] = image + "0"; o["Filename_Image1"] = image + "1";
            o["Filename_Image0_digest"] = ""; o["Filename_Image1_digest"] = "";
            udf.output.Rows.Add(o);
            var lb = (udf_image.layer_break_pointRow)udf.layer_break_point.NewRow();
            // 0 unless the caller asks for a split, as the layer-break test does with 40.
            lb.LBN = layerBreakLBN;
            udf.layer_break_point.Rows.Add(lb);
            return udf;
        }

        /// <summary>
        /// Adds one metadata row with one extent and one mirror row with one extent. Both extents
        /// are blocks * 2048 bytes long, which is 131072 for 64 blocks.
        /// </summary>
        static void AddMetadata(udf_image udf, uint feLBN, uint metaLBN, uint blocks, uint mirrorFE, uint mirrorLBN)
        {
            var m = udf.metadata.NewRow(); m["file_entry_LBN"] = feLBN; udf.metadata.Rows.Add(m);
            var me = udf.metadata_extent.NewRow(); me["LBN"] = metaLBN; me["extent_length"] = blocks * 2048;
            me.SetParentRow(m, udf.Relations["metadata_metadata_extent"]); udf.metadata_extent.Rows.Add(me);
            var mm = udf.metadata_mirror.NewRow(); mm["file_entry_LBN"] = mirrorFE; udf.metadata_mirror.Rows.Add(mm);
            var mme = udf.metadata_mirror_extent.NewRow(); mme["LBN"] = mirrorLBN; mme["extent_length"] = blocks * 2048;
            mme.SetParentRow(mm, udf.Relations["metadata_mirror_metadata_mirror_extent"]); udf.metadata_mirror_extent.Rows.Add(mme);
        }
    }

    public class UdfImageTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "udf_" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Filled by the error callback passed to each CUdfCore, so a test can check the first
        /// reported status.
        /// </summary>
        readonly List<StatusInfo> errors = new List<StatusInfo>();

        public UdfImageTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// Builds BDMV/index.bdmv, BDMV/STREAM/00001.m2ts and readme.txt. Seed 3 makes the 300000
        /// stream bytes the same on every run, so block counts and LBNs are repeatable.
        /// </summary>
        string MakeFolder()
        {
            string src = Path.Combine(dir, "src");
            Directory.CreateDirectory(Path.Combine(src, "BDMV", "STREAM"));
            File.WriteAllText(Path.Combine(src, "BDMV", "index.bdmv"), "INDX0200");
            var data = new byte[300000];
            new Random(3).NextBytes(data);
            File.WriteAllBytes(Path.Combine(src, "BDMV", "STREAM", "00001.m2ts"), data);
            File.WriteAllText(Path.Combine(src, "readme.txt"), "hello");
            return src;
        }

        /// <summary>
        /// Reads all of standard output before WaitForExit, so a child that fills the pipe cannot
        /// block while waiting to be read.
        /// </summary>
        static string Run(string exe, string args)
        {
            var psi = new ProcessStartInfo(exe, args) { RedirectStandardOutput = true, UseShellExecute = false };
            using (var p = Process.Start(psi))
            {
                string o = p.StandardOutput.ReadToEnd();
                p.WaitForExit();
                return o;
            }
        }

        [Fact]
        public void FolderBecomesUdfImageListedBy7z()
        {
            string src = MakeFolder();
            string image = Path.Combine(dir, "disc.img"), xml = Path.Combine(dir, "udf.xml");
            UdfInput.FromFolder(src, image, image + ".sha1").WriteXml(xml);
            var core = new CUdfCore(e => errors.Add(e), w => 0);
            var notice = new TestNotice();

            // The last error text is the assert message, so a failing Init or Create shows why.
            Assert.True(core.Init(xml), core.GetLastError());
            Assert.True(core.Create(notice, false), core.GetLastError());

            Assert.Equal(EndCode.EC_NO_ERROR, notice.End);
            string list = Run("7z", "l -slt \"" + image + "\"");
            // 7z's -slt listing prints a "Path = " line per entry. Substring(7) drops that prefix
            // and Trim removes any trailing carriage return.
            var paths = list.Split('\n').Where(l => l.StartsWith("Path = ")).Select(l => l.Substring(7).Trim()).ToList();
            Assert.Contains("readme.txt", paths);
            Assert.Contains(Path.Combine("BDMV", "index.bdmv"), paths);
            Assert.Contains(Path.Combine("BDMV", "STREAM", "00001.m2ts"), paths);
            Assert.Contains("Size = 300000", list);
            string outDir = Path.Combine(dir, "x");
            Run("7z", "x -o\"" + outDir + "\" \"" + image + "\"");
            Assert.Equal(File.ReadAllBytes(Path.Combine(src, "BDMV", "STREAM", "00001.m2ts")),
                         File.ReadAllBytes(Path.Combine(outDir, "BDMV", "STREAM", "00001.m2ts")));
            // The digest file holds the raw 20-byte SHA-1 of the whole image, not hex text, as the
            // byte comparison shows.
            using (var sha = SHA1.Create())
                Assert.Equal(sha.ComputeHash(File.ReadAllBytes(image)), File.ReadAllBytes(image + ".sha1"));
        }

        [Fact]
        public void LayerBreak_SplitsTheImageAndTheDockFileJoinsIt()
        {
            string src = MakeFolder();
            string image = Path.Combine(dir, "disc.img"), xml = Path.Combine(dir, "udf.xml");
            // A break at LBN 40 makes Create also write the image as two layer files.
            UdfInput.FromFolder(src, image, image + ".sha1", 40).WriteXml(xml);
            var core = new CUdfCore(e => errors.Add(e), w => 0);

            Assert.True(core.Init(xml) && core.Create(new TestNotice(), false), core.GetLastError());

            byte[] l0 = File.ReadAllBytes(image + "0"), l1 = File.ReadAllBytes(image + "1");
            // The first layer file is 40 * 2048 = 81920 bytes plus 0x90000 (589824), so 671744
            // bytes in all.
            Assert.Equal(40 * 2048 + 0x90000, l0.Length);
            // The two layer files joined byte for byte equal the whole image.
            Assert.Equal(l0.Concat(l1).ToArray(), File.ReadAllBytes(image));
            Assert.Contains("Path = readme.txt", Run("7z", "l -slt \"" + image + "\""));
        }

        [Fact]
        public void Init_BadInterfaceFile_ReportsError()
        {
            string xml = Path.Combine(dir, "udf.xml");
            // A fresh udf_image has no rows in any table, which is what Init must reject.
            new udf_image().WriteXml(xml);
            var core = new CUdfCore(e => errors.Add(e), w => 0);

            Assert.False(core.Init(xml));
            Assert.Equal(MuxStatusCode.STS_INIT_FAIL, errors[0].StatusNum);
            Assert.StartsWith("volume, output, directory and metadata are required", core.GetLastError());
            // Create after a failed Init also returns false.
            Assert.False(core.Create(new TestNotice(), false));
        }
    }
}
