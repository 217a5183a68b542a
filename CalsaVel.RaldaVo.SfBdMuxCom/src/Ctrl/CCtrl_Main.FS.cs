/*
 * Lays out every file of the disc folder on the volume and, when an image file is set, writes that
 * layout as a UDF image. RunFS walks the folder with AddTree, which gives each file and directory
 * an id, registers it with the volume manager and records it as a CEntry. It then hands the
 * manager to the allocator, whose progress comes back through CFsNotice as FS percentage events.
 * The volume manager and the allocator share one error detail object, so a failed Allocate reports
 * the last error either of them recorded. After allocation each file's first LBN is reported, and
 * WriteImage turns the same entry list and the allocated extents into the udf_image interface file
 * that the UDF writer reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FileAllocator;
using FSCommon;
using MuxBase;
using MuxCommon;

namespace CalsaVel.RaldaVo.SfBdMuxCom.Ctrl
{
    public partial class CCtrl_Main
    {
        /// <summary>Progress of the file allocator, passed on as FS events.</summary>
        private class CFsNotice : MuxBase.FS.CNotice
        {
            /// <summary>
            /// Controller that receives the notices; each one goes through its Report, so the
            /// caller's event mask decides what reaches the callback.
            /// </summary>
            private readonly CCtrl_Main m_pCtrl;

            public CFsNotice(CCtrl_Main pCtrl)
            {
                m_pCtrl = pCtrl;
            }

            /// <summary>
            /// Progress that names no file is sent as layer 0 with a null file name.
            /// </summary>
            public override void ProgressNotice(uint dividend, uint divisor)
            {
                ProgressNoticeFile(0, dividend, divisor, null);
            }

            public override void ProgressNoticeFile(byte layer, uint dividend, uint divisor, string pFile)
            {
                // Multiplying by 100f makes the product a float, so a large dividend cannot
                // overflow uint; for example, 3 of 12 gives 25. A zero divisor reports 0 instead
                // of dividing. The event is not final, so it reaches the callback only when
                // MUX_EL_FS_FILE_PERC is in the mask.
                m_pCtrl.Report(MessageType.MUX_TYPE_STATUS, MuxStatusCode.MUX_SN_S_PROC_FS, null, pFile,
                    divisor == 0 ? 0 : dividend * 100f / divisor, MuxEvent.MUX_EL_FS_FILE_PERC, false);
            }

            /// <summary>
            /// Ignored, as is EndNotice below: RunFS reports each file and the end of the stage
            /// itself once Allocate returns.
            /// </summary>
            public override void SetFileName(byte layer, string pFile)
            {
            }

            public override void EndNotice(MuxBase.FS.EndCode endCode)
            {
            }
        }

        //==========================
        // FS: lays every file of the disc folder out on the volume
        //==========================
        private void RunFS(CCtrl_Project project, string bdmv)
        {
            // Shared by the volume manager and the allocator; after a failed Allocate, its last
            // error description goes into the report.
            CErrorDetail err = new CErrorDetail();
            CVolumeManager vm = new CVolumeManager(OnError, OnWarning);
            vm.SetError(err);
            vm.SetDriveType(project.DriveType);
            // Maps each clip's m2ts file name to that clip's intermediate-file folder, ignoring
            // case, so AddTree can pass the folder along with the matching stream file. A later
            // clip with the same file name overwrites an earlier one.
            var imf = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (CLPI clip in project.Clips)
            {
                imf[clip.fileName + ".m2ts"] = clip.m2tsDirList.TS_Intermediatefile_dir;
            }
            // File ids start at 1 because 0 stands for the root, the parent id that AddTree and
            // WriteImage use for items directly in the disc folder.
            uint nextId = 1;
            var files = new List<uint>();
            var entries = new List<CEntry>();
            // Afterwards files holds only file ids, in visiting order, and entries holds both
            // files and directories.
            AddTree(vm, 0, project.DiscFolder, ref nextId, files, imf, entries);
            // All files go into the one Normal physical group, in the order AddTree visited them.
            vm.AddPhysicalFileGroup((byte)enumPhysicalGroup.Normal, files.Count, files.ToArray());

            CAllocator alloc = new CAllocator(OnError, OnWarning);
            alloc.VolumeManager = vm;
            alloc.SetError(err);
            alloc.SetDriveType(project.DriveType);
            alloc.SetSeamlessConUnit(new CSeamlessConUnit(vm));
            alloc.Notice = new CFsNotice(this);
            // Work folder: the first clip's intermediate folder, or the disc folder when there are
            // no clips. WriteImage also writes udf_image.xml here.
            alloc.FsIntermediateFolder = project.Clips.Length > 0 ? project.Clips[0].m2tsDirList.TS_Intermediatefile_dir : project.DiscFolder;
            // On failure the error is reported and RunFS returns, leaving Run's Stopped check to
            // end the job.
            if (!alloc.Allocate())
            {
                ReportError(Info(MuxStatusCode.MUX_SN_E_FS_ALLOCATOR_ERROR_FAIL_ALLOCATE, err.GetLastErrorDescription(), project.DiscFolder));
                return;
            }
            // Runs only after a successful allocation, so each file already has the top LBN that
            // is reported with it.
            foreach (uint id in files)
            {
                CAllocationFile f = vm.SearchFile(id);
                Report(MessageType.MUX_TYPE_STATUS, MuxStatusCode.MUX_SN_S_DONE_FS, "LBN " + f.GetTopLBN(), vm.GetLogicalFilePath(f), 100, MuxEvent.MUX_EL_FS_FILE_DONE, false);
            }
            // The image is written only when ImageFile is set. A failed WriteImage has already
            // reported its error, so PROC_DONE is skipped.
            if (!string.IsNullOrEmpty(project.ImageFile) && !WriteImage(project, vm, entries, alloc.FsIntermediateFolder))
            {
                return;
            }
            Report(MessageType.MUX_TYPE_STATUS, MuxStatusCode.MUX_SN_S_DONE_FS, null, project.DiscFolder, 100, MuxEvent.MUX_EL_FS_PROC_DONE, false);
        }

        /// <summary>A file or directory of the disc folder with its file id.</summary>
        private class CEntry
        {
            /// <summary>
            /// Id is the id given to the volume manager; ParentId is 0 for items directly in the
            /// disc folder.
            /// </summary>
            public uint Id, ParentId;
            /// <summary>
            /// Path is the full source path and is set only for files.
            /// </summary>
            public string Name, Path;
            public bool IsDirectory;
        }

        /// <summary>
        /// Writes the UDF image of the allocated volume: the interface file (udf_image) describes
        /// the tree and every file's extents as the allocator placed them, then the UDF writer
        /// builds the image from it.
        /// </summary>
        private bool WriteImage(CCtrl_Project project, CVolumeManager vm, List<CEntry> entries, string workDir)
        {
            var udf = new UdfCore.udf_image();
            var ld = udf.logical_dir_struct.NewRow();
            udf.logical_dir_struct.Rows.Add(ld);
            var pd = (UdfCore.udf_image.physical_dir_structRow)udf.physical_dir_struct.NewRow();
            udf.physical_dir_struct.Rows.Add(pd);
            // Directory rows are keyed by file id, with id 0 standing for the root. Every
            // directory row is added before any file entry, and each ParentId from AddTree is 0 or
            // a directory's id, so the lookup dirs[entry.ParentId] below always finds its row.
            var dirs = new Dictionary<uint, UdfCore.udf_image.directoryRow>();
            foreach (uint dirId in new[] { 0u }.Concat(entries.Where(e => e.IsDirectory).Select(e => e.Id)))
            {
                var dr = (UdfCore.udf_image.directoryRow)udf.directory.NewRow();
                dr.file_id = dirId;
                dr.SetParentRow(ld, udf.Relations["logical_dir_struct_directory"]);
                udf.directory.Rows.Add(dr);
                dirs[dirId] = dr;
            }
            foreach (CEntry entry in entries)
            {
                var fe = (UdfCore.udf_image.file_entryRow)udf.file_entry.NewRow();
                fe.file_id = entry.Id;
                fe.name = entry.Name;
                fe.is_directory = entry.IsDirectory;
                fe.directoryRow = dirs[entry.ParentId];
                udf.file_entry.Rows.Add(fe);
                // A directory gets only a file entry; a file also gets a file row with its source
                // path, plus its extents.
                if (entry.IsDirectory) continue;
                var f = (UdfCore.udf_image.fileRow)udf.file.NewRow();
                f.file_id = entry.Id;
                f.file_path = entry.Path;
                f.physical_dir_structRow = pd;
                udf.file.Rows.Add(f);
                // Built from the file as allocated; each extent becomes a file_extent row with its
                // LBN, its Size as extent_length and its Offset as BP.
                var ad = new CAllocationDescriptor(OnError, OnWarning);
                ad.Init(vm, vm.SearchFile(entry.Id), true);
                ad.Attach();
                foreach (CAllocationDescriptor.FsIfExtentItem x in ad.ExtentList)
                {
                    var row = udf.file_extent.NewRow();
                    row["LBN"] = x.LBN;
                    row["extent_length"] = x.Size;
                    row["BP"] = x.Offset;
                    row.SetParentRow(f, udf.Relations["file_file_extent"]);
                    udf.file_extent.Rows.Add(row);
                }
            }
            // metadata file behind the 32 sectors of volume structure, its mirror behind layer 0's files
            uint mirror = vm.MirrorLBN != 0 ? vm.MirrorLBN : vm.GetFileStartLBN() + vm.Files0;
            var m = udf.metadata.NewRow(); m["file_entry_LBN"] = 0u; udf.metadata.Rows.Add(m);
            // MetadataFile times 2048, the sector size, gives the extent's byte length; for
            // example, 10 gives 20480.
            var me = udf.metadata_extent.NewRow(); me["LBN"] = 32u; me["extent_length"] = vm.MetadataFile * 2048;
            me.SetParentRow(m, udf.Relations["metadata_metadata_extent"]); udf.metadata_extent.Rows.Add(me);
            // Same shape as the main metadata, whose file entry is at 0 and extent at 32: the
            // mirror's file entry is at the mirror LBN and its extent starts 32 blocks later.
            var mm = udf.metadata_mirror.NewRow(); mm["file_entry_LBN"] = mirror; udf.metadata_mirror.Rows.Add(mm);
            var mme = udf.metadata_mirror_extent.NewRow(); mme["LBN"] = mirror + 32; mme["extent_length"] = vm.MetadataMirrorFile * 2048;
            mme.SetParentRow(mm, udf.Relations["metadata_mirror_metadata_mirror_extent"]); udf.metadata_mirror_extent.Rows.Add(mme);
            var vol = (UdfCore.udf_image.volumeRow)udf.volume.NewRow();
            // The last sector is one less than the volume space length; a length of 1000 gives
            // 999.
            vol.last_LSN = vm.GetVolumeSpaceLength() - 1;
            vol.access_type = 1;
            vol.duplicate_metadata_flag = true;
            udf.volume.Rows.Add(vol);
            var o = udf.output.NewRow();
            // Three output names: the image itself, and the image name with 0 and with 1 appended.
            // All digest names are left empty.
            o["Filename_Image"] = project.ImageFile; o["Filename_Image_digest"] = "";
            o["Filename_Image0"] = project.ImageFile + "0"; o["Filename_Image1"] = project.ImageFile + "1";
            o["Filename_Image0_digest"] = ""; o["Filename_Image1_digest"] = "";
            udf.output.Rows.Add(o);
            var lb = (UdfCore.udf_image.layer_break_pointRow)udf.layer_break_point.NewRow();
            // The layer break LBN is set only for volumes with more than one layer; a single-layer
            // volume gets 0.
            lb.LBN = vm.NumOfLayers > 1 ? vm.LayerBreakPoint : 0;
            udf.layer_break_point.Rows.Add(lb);

            // Written to the work folder; WriteXml replaces any earlier udf_image.xml there.
            string xml = Path.Combine(workDir, "udf_image.xml");
            udf.WriteXml(xml);
            var core = new udf_core.CUdfCore(OnError, OnWarning);
            try
            {
                // Create runs only when Init succeeded. It gets its own CFsNotice, so
                // image-writing progress also arrives as FS percentage events.
                if (!core.Init(xml) || !core.Create(new CFsNotice(this), false))
                {
                    ReportError(Info(MuxStatusCode.MUX_SN_E_FS_ERROR_FAIL_CREATE_IMAGE, core.GetLastError(), project.ImageFile));
                    return false;
                }
            }
            finally
            {
                // In finally, so the writer is disposed on a failed Init or Create and on an
                // exception too.
                core.Dispose();
            }
            Report(MessageType.MUX_TYPE_STATUS, MuxStatusCode.MUX_SN_S_DONE_FS, null, project.ImageFile, 100, MuxEvent.MUX_EL_FS_FILE_DONE, false);
            return true;
        }

        /// <summary>
        /// Recursively adds dir's contents under parentId: first its files, then its
        /// subdirectories, each sorted ordinally, so ids follow a fixed depth-first order. For
        /// example, a root holding files b and a and folder X gives a=1, b=2, X=3, and X's contents
        /// from 4 on. Ordinal sorting is case-sensitive, so "B" comes before "a".
        /// </summary>
        private static void AddTree(CVolumeManager vm, uint parentId, string dir, ref uint nextId, List<uint> files, Dictionary<string, string> imf, List<CEntry> entries)
        {
            var subDirs = new List<string>(Directory.GetDirectories(dir));
            subDirs.Sort(StringComparer.Ordinal);
            var dirFiles = new List<string>(Directory.GetFiles(dir));
            dirFiles.Sort(StringComparer.Ordinal);
            foreach (string f in dirFiles)
            {
                string name = Path.GetFileName(f);
                string imfDir;
                // A file that is not a clip stream gets a null folder, since TryGetValue sets
                // imfDir to null on a miss.
                imf.TryGetValue(name, out imfDir);
                vm.AddFile(parentId, nextId, name, f, imfDir);
                entries.Add(new CEntry { Id = nextId, ParentId = parentId, Name = name, Path = f });
                // Only files go into this list, which feeds the physical group and the LBN
                // reports.
                files.Add(nextId++);
            }
            foreach (string d in subDirs)
            {
                // A directory takes its id before its contents, so every child's id is larger than
                // its parent's.
                uint id = nextId++;
                vm.AddDirectory(parentId, id, Path.GetFileName(d));
                entries.Add(new CEntry { Id = id, ParentId = parentId, Name = Path.GetFileName(d), IsDirectory = true });
                AddTree(vm, id, d, ref nextId, files, imf, entries);
            }
        }
    }
}
