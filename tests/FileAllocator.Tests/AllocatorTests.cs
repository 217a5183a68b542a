/*
 * Runs the disc file allocator over real temporary files. Each test registers directories and
 * files with a fresh CVolumeManager, groups them, and runs a CAllocator wired to that manager,
 * then checks sector placement, extents, layer break and mirror positions, or the errors reported.
 * xUnit builds a new class instance per test, so the temp folder, error list and manager are not
 * shared between tests, and Dispose deletes the folder. Helpers write files of exact sizes and
 * extent.ifo files giving a file's extent sizes. Further tests cover a candidate-info reset and
 * the extent start point file layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using FileAllocator;
using FSCommon;
using MuxBase.FS;
using MuxCommon;
using Xunit;

namespace FileAllocator.Tests
{
    /// <summary>
    /// Discards every notice the allocator sends.
    /// </summary>
    class TestNotice : CNotice
    {
        public override void ProgressNotice(uint dividend, uint divisor) { }
        public override void ProgressNoticeFile(byte layer, uint dividend, uint divisor, string pFile) { }
        public override void SetFileName(byte layer, string pFile) { }
        public override void EndNotice(EndCode endCode) { }
    }

    public class AllocatorTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "fa_" + Guid.NewGuid().ToString("N"));
        readonly List<StatusInfo> errors = new List<StatusInfo>();
        /// <summary>
        /// Given to the manager and to every allocator built here, so errors from both land in the
        /// one place the asserts read.
        /// </summary>
        readonly CErrorDetail err = new CErrorDetail();
        CVolumeManager vm;

        public AllocatorTests()
        {
            Directory.CreateDirectory(dir);
            // Errors raised through the first callback are appended to errors.
            vm = new CVolumeManager(e => errors.Add(e), w => 0);
            vm.SetError(err);
        }

        public void Dispose()
        {
            Directory.Delete(dir, true);
        }

        string RealFile(string name, int size)
        {
            string path = Path.Combine(dir, name);
            // Zero-filled file of exactly size bytes; the sector counts asserted follow from these
            // sizes.
            File.WriteAllBytes(path, new byte[size]);
            return path;
        }

        CAllocator Allocator()
        {
            var alloc = new CAllocator(e => errors.Add(e), w => 0);
            // The allocator works on the test's manager and shares its error detail, and the
            // seamless connection unit wraps the same manager; intermediate output goes to the
            // temp folder.
            alloc.VolumeManager = vm;
            alloc.SetError(err);
            alloc.SetSeamlessConUnit(new CSeamlessConUnit(vm));
            alloc.Notice = new TestNotice();
            alloc.FsIntermediateFolder = dir;
            return alloc;
        }

        [Fact]
        public void Allocate_VolumeOfRealFiles_ExtentsAndLayerBreakByTheRules()
        {
            vm.AddDirectory(0, 1, "BDMV");
            vm.AddDirectory(1, 2, "STREAM");
            vm.AddFile(1, 10, "index.bdmv", RealFile("index.bdmv", 5000), null);
            // 6144 × 100 bytes is 300 sectors of 2048 bytes, the extent size asserted below.
            vm.AddFile(2, 11, "00001.m2ts", RealFile("00001.m2ts", 6144 * 100), null);
            vm.AddFile(2, 12, "00002.m2ts", RealFile("00002.m2ts", 6144 * 50), null);
            Assert.True(vm.AddPhysicalFileGroup((byte)enumPhysicalGroup.Normal, 3, new uint[] { 10, 11, 12 }));
            CAllocator alloc = Allocator();
            // Asks for a layer break just before file 12.
            Assert.True(alloc.SetLayerBreak(true, false, 12, 0, 0, 0));

            // On failure the message joins the collected error list.
            Assert.True(alloc.Allocate(), string.Join("|", err.GetErrorList()));

            CAllocationFile index = vm.SearchFile(10), m1 = vm.SearchFile(11), m2 = vm.SearchFile(12);
            Assert.Equal(vm.GetFileStartLBN(), index.GetTopLBN());
            Assert.Equal(3u, index.GetExtent(0).ExtentSector);            // 5000 bytes -> 3 sectors
            Assert.Equal(0u, m1.GetTopLBN() % 32);                         // stream files start on an ECC block
            Assert.True(m1.GetTopLBN() > index.GetLastLBN());
            Assert.Equal((byte)0, m1.GetExtent(0).Layer);
            Assert.Equal(300u, m1.GetExtent(0).ExtentSector);
            // the break comes before file 12: mirror (32 + metadata) then layer 1
            Assert.Equal((byte)1, m2.GetExtent(0).Layer);
            Assert.Equal(vm.LayerBreakPoint, m2.GetTopLBN());
            Assert.Equal(vm.MirrorLBN + 32 + vm.MetadataMirrorFile, vm.LayerBreakPoint);
            Assert.Equal(0u, vm.MirrorLBN % 32);
            Assert.Equal(2, vm.NumOfLayers);
            // Layer 0 must be at least as long as layer 1; the failing test below breaks that
            // rule.
            Assert.True(vm.GetLayerLength(0) >= vm.GetLayerLength(1));
        }

        [Fact]
        public void Allocate_MultiAngleFilesWithUnequalExtentCounts_PlacesEveryExtent()
        {
            vm.AddDirectory(0, 1, "BDMV");
            vm.AddDirectory(1, 2, "STREAM");
            // Each 32-packet extent pairs with 6144 bytes of file, 3 sectors, so file 12 has two
            // such extents.
            vm.AddFile(2, 11, "00001.m2ts", RealFile("00001.m2ts", 6144), ExtentIfo("a", 32));
            vm.AddFile(2, 12, "00002.m2ts", RealFile("00002.m2ts", 6144 * 2), ExtentIfo("b", 32, 32));
            Assert.True(vm.AddPhysicalFileGroup((byte)enumPhysicalGroup.MultiAngle, 2, new uint[] { 11, 12 }));

            Assert.True(Allocator().Allocate(), string.Join("|", err.GetErrorList()));

            // extent 1 of the second angle follows the first round (3 + 3 sectors)
            CAllocationFile b = vm.SearchFile(12);
            Assert.Equal(2, b.NumOfExtents);
            Assert.Equal(vm.SearchFile(11).GetTopLBN() + 6, b.GetExtent(1).LBN);
        }

        [Fact]
        public void Allocate_AedRerunWithMirrorBeforeMultiAngle_PlacesTheMirrorAgain()
        {
            // 113 extents a file require the AED layout, which runs the allocation a second time
            var sizes = new uint[113];
            // Each of the 113 extents is 32 packets, matching 6144 bytes apiece in the files
            // below.
            for (int i = 0; i < sizes.Length; i++) sizes[i] = 32;
            vm.AddDirectory(0, 1, "BDMV");
            vm.AddDirectory(1, 2, "STREAM");
            vm.AddFile(1, 10, "index.bdmv", RealFile("index.bdmv", 5000), null);
            vm.AddFile(2, 11, "00001.m2ts", RealFile("00001.m2ts", 6144 * 113), ExtentIfo("a", sizes));
            vm.AddFile(2, 12, "00002.m2ts", RealFile("00002.m2ts", 6144 * 113), ExtentIfo("b", sizes));
            Assert.True(vm.AddPhysicalFileGroup((byte)enumPhysicalGroup.Normal, 1, new uint[] { 10 }));
            Assert.True(vm.AddPhysicalFileGroup((byte)enumPhysicalGroup.MultiAngle, 2, new uint[] { 11, 12 }));
            CAllocator alloc = Allocator();
            // With mirror placement enabled, the mirror goes before file 11, the first angle.
            alloc.IsMirrorSpec = true;
            alloc.MirrorBeforeID = 11;

            Assert.True(alloc.Allocate(), string.Join("|", err.GetErrorList()));

            // the mirror (32 + metadata) is placed again, before the first angle
            Assert.True(vm.SearchFile(11).GetTopLBN() >= vm.MirrorLBN + 32 + vm.MetadataMirrorFile);
        }

        /// <summary>extent.ifo of the TS stage: a 10-byte header, then big-endian start and size (packets).</summary>
        string ExtentIfo(string name, params uint[] sizes)
        {
            string imf = Directory.CreateDirectory(Path.Combine(dir, name)).FullName;
            // Ten zero header bytes, then for each size a start of 0 and the size, each as four
            // bytes high byte first.
            var b = new List<byte>(new byte[10]);
            foreach (uint size in sizes)
                foreach (uint v in new uint[] { 0, size })
                    b.AddRange(new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v });
            File.WriteAllBytes(Path.Combine(imf, "extent.ifo"), b.ToArray());
            // The folder, not the file, is returned and passed to AddFile.
            return imf;
        }

        [Fact]
        public void Allocate_LayerOneLargerThanLayerZero_Fails()
        {
            vm.AddFile(0, 10, "a.bin", RealFile("a.bin", 2048), null);
            // a.bin is one sector and b.bin 2000; breaking before b puts 2000 sectors on layer 1
            // against one on layer 0.
            vm.AddFile(0, 11, "b.bin", RealFile("b.bin", 2048 * 2000), null);
            vm.AddPhysicalFileGroup((byte)enumPhysicalGroup.Normal, 2, new uint[] { 10, 11 });
            CAllocator alloc = Allocator();
            alloc.SetLayerBreak(true, false, 11, 0, 0, 0);

            // The allocator throws with a layer-size status and also records its own error code in
            // err.
            var ex = Assert.Throws<MuxBase.MuxApplicationException>(() => alloc.Allocate());
            Assert.Equal(MuxStatusCode.MUX_SN_E_FS_LAYER1_LARGER_LAYER0, ex.MuxErrorInfo.StatusNum);
            Assert.Equal(MuxStatusCode.ERR_ALLOCATE_LAYER_SIZE2, err.GetLastError());
        }

        [Fact]
        public void SetLayerBreak_UnknownFile_ReportsError()
        {
            vm.AddFile(0, 10, "a.bin", RealFile("a.bin", 10), null);
            // File 99 was never added, so the break is refused with a description, and the third
            // entry of the error list names SetLayerBreak.
            Assert.False(Allocator().SetLayerBreak(true, false, 99, 0, 0, 0));
            Assert.Equal("break_before_File_ID is not found.", err.GetLastErrorDescription());
            Assert.Equal("SetLayerBreak", err.GetErrorList()[2]);
        }

        [Fact]
        public void FinalAuCandidateInfo_Clear_ResetsTheFirstAuIndexWithTheOtherFields()
        {
            var info = new CFinalAuCandidateInfo(1) { FirstAuIndex = 40, FirstAuStartATC = 1000 };
            // Clear sets FirstAuIndex to -1 along with FirstAuStartATC.
            info.Clear();
            Assert.Equal(-1, info.FirstAuStartATC);
            Assert.Equal(-1, info.FirstAuIndex);
        }

        [Fact]
        public void ExtentStartPointInfo_WrittenInTheImfFolderWithBigEndianSpns()
        {
            vm.AddFile(0, 10, "00001.m2ts", RealFile("00001.m2ts", 10), dir);
            CAllocationFile f = vm.SearchFile(10);
            // The last CExtent argument is the value written for that extent: 0 for the first,
            // 0x01020304 for the second.
            f.AddExtent(new CExtent(0, 100, 6144, 3, false, 0));
            f.AddExtent(new CExtent(0, 200, 6144, 3, false, 0x01020304));
            var info = new CExtentStartPointInfo(dir, f);

            Assert.True(info.MakeInfo());

            byte[] b = File.ReadAllBytes(Path.Combine(dir, "ExtentStartPoint.ifo"));
            // A 16-byte header, then 4 bytes per extent: 16 + 2 × 4 = 24.
            Assert.Equal(16 + 8, b.Length);
            // The header starts with a fixed seven-byte signature.
            Assert.Equal(new byte[] { 0x24, 0x42, 0x44, 0x52, 0x4f, 0x4d, 0x41 }, new ArraySegment<byte>(b, 0, 7));
            // Each extent's value is stored big-endian: 0, then 01 02 03 04.
            Assert.Equal(new byte[] { 0, 0, 0, 0, 1, 2, 3, 4 }, new ArraySegment<byte>(b, 16, 8));
        }
    }
}
