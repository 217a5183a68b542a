/*
 * Turns an XML description of a UDF image into the objects that generate the image. Load reads the
 * XML into the typed data set udf_image and checks that the required tables are present.
 * CreateFileData then builds the directory tree, with timestamps, unique IDs, allocation
 * descriptors, extents and named streams. CreateVolume reads the volume-level settings and the
 * metadata extents, then hands the tree to a CVolumeSpace. The calls must run in order, Load, then
 * CreateFileData, then CreateVolume with the tree that CreateFileData returned. Each step reads
 * m_udf, which Load sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UdfCore;

namespace udf_core
{
	//========================================================================
	// ; Member          : CInterfaceFile
	// ; Description     : the UDF interface file (XML of the data set udf_image, written by
	//                     the file system allocation): loads it and builds the file tree
	//                     (CFileData) and the volume (CVolumeSpace) from it
	//========================================================================
	public class CInterfaceFile
	{
		private CErrorDetail m_pError;
		private udf_image m_udf;
		private CFileData m_root;

		public CInterfaceFile(CErrorDetail pError)
		{
			m_pError = pError;
		}

		public udf_image Udf
		{
			get { return m_udf; }
		}

		public CFileData Root
		{
			get { return m_root; }
		}

		// reads the interface file into udf_image
		public bool Load(string pInterfaceFile)
		{
			try
			{
				udf_image udf = new udf_image();
				XmlReaderSettings settings = new XmlReaderSettings();
				// DTDs are prohibited and no resolver is set, so the reader never loads external
				// entities or documents while parsing.
				settings.DtdProcessing = DtdProcessing.Prohibit;
				settings.XmlResolver = null;
				using (XmlReader reader = XmlReader.Create(pInterfaceFile, settings))
				{
					udf.ReadXml(reader);
				}
				return Load(udf);
			}
			catch (Exception e)
			{
				m_pError.SetErrorList(CErrorDetail.FSBuilderErrorCode.STS_INVALID_UDF_XML, this, e.Message);
				return false;
			}
		}

		// takes a filled udf_image
		public bool Load(udf_image udf)
		{
			m_udf = udf;
			// The later steps read row 0 of each of these tables without checking, so Load rejects
			// a data set where any of them is empty.
			if (udf.volume.Count == 0 || udf.output.Count == 0 || udf.directory.Count == 0 || udf.metadata.Count == 0)
			{
				m_pError.SetErrorList(CErrorDetail.FSBuilderErrorCode.STS_INVALID_UDF_XML, this,
					"volume, output, directory and metadata are required");
				return false;
			}
			// When no layer break point is given, a single row with LBN 0 is added, so the table
			// always has a row after a successful load.
			if (udf.layer_break_point.Count == 0)
			{
				udf_image.layer_break_pointRow lbp = (udf_image.layer_break_pointRow)udf.layer_break_point.NewRow();
				lbp.LBN = 0;
				udf.layer_break_point.Rows.Add(lbp);
			}
			return true;
		}

		/// <summary>
		/// Picks the volume's recording time if it is set, otherwise the common time, otherwise the
		/// current local time.
		/// </summary>
		private DateTime RecordingDate()
		{
			udf_image.volumeRow vol = m_udf.volume[0];
			if (!vol.Isrecording_date_timeNull())
			{
				return vol.recording_date_time;
			}
			if (m_udf.Common_data.Count > 0 && !m_udf.Common_data[0].IsCommon_date_timeNull())
			{
				return (DateTime)m_udf.Common_data[0]["Common_date_time"];
			}
			return DateTime.Now;
		}

		// the file tree: the first directory row is the root; each directory row lists the
		// entries (file_entry rows) of the directory with its file_id
		public CFileData CreateFileData()
		{
			DateTime recording = RecordingDate();
			bool commonValid = m_udf.Common_data.Count > 0 && !m_udf.Common_data[0].IsCommon_date_timeNull();
			// When there is no common time, the recording time takes its place. commonValid
			// records which of the two was used.
			DateTime common = commonValid ? (DateTime)m_udf.Common_data[0]["Common_date_time"] : recording;
			HashSet<uint> ssif = new HashSet<uint>();
			if (m_udf.SSIF_info.Count > 0)
			{
				foreach (udf_image.SSIF_fileRow r in m_udf.SSIF_info[0].GetSSIF_fileRows())
				{
					ssif.Add(r.file_id);
				}
			}

			Dictionary<uint, CFileData> nodes = new Dictionary<uint, CFileData>();
			udf_image.directoryRow rootRow = m_udf.directory[0];
			m_root = NewNode(rootRow.file_id, "", true, recording, common, commonValid);
			m_root.IsRoot = true;
			m_root.CreationTime = m_root.ModificationTime = m_root.AccessTime = common;
			// ECMA-167 permission bits: 0x1084 gives read and 0x421 gives execute to owner, group
			// and others, so the value is 0x14A5.
			m_root.Permissions = 0x00001084 | 0x00000421;
			nodes[rootRow.file_id] = m_root;

			// Unique IDs are given out from 16 upward, one per entry, in the order the entries are
			// processed. The root does not get one here.
			uint uniqueID = 16;
			List<udf_image.directoryRow> pending = new List<udf_image.directoryRow>();
			foreach (udf_image.directoryRow d in m_udf.directory.Rows)
			{
				pending.Add(d);
			}
			// The directory rows can appear in any order. Each pass handles the directories whose
			// node already exists, and passes repeat until none are left. Example: rows A (the
			// root), C, B, where B is in A and C is in B. Pass 1 handles A, which adds B's node,
			// skips C, then handles B, which adds C's node. Pass 2 handles C.
			while (pending.Count > 0)
			{
				int before = pending.Count;
				for (int i = 0; i < pending.Count; i++)
				{
					CFileData dir;
					if (!nodes.TryGetValue(pending[i].file_id, out dir))
					{
						continue;
					}
					foreach (udf_image.file_entryRow e in pending[i].Getfile_entryRows())
					{
						CFileData child = NewNode(e.file_id, e.name, e.is_directory, recording, common, commonValid);
						child.UniqueID = uniqueID++;
						child.IsSSIFFile = ssif.Contains(e.file_id);
						child.SetDateTimeAndAttr(m_udf, e);
						if (!child.IsDir)
						{
							AddAllocation(child);
						}
						dir.AddChild(child);
						nodes[e.file_id] = child;
					}
					// The row is removed, and i is stepped back so the row that moves into this
					// slot is not skipped.
					pending.RemoveAt(i--);
				}
				// If a whole pass handled nothing, the remaining directories cannot be reached
				// from the root, and the build stops with null.
				if (pending.Count == before)
				{
					m_pError.SetErrorList(CErrorDetail.FSBuilderErrorCode.STS_INVALID_UDF_XML, this,
						string.Format("directory {0} is not in the tree", pending[0].file_id));
					return null;
				}
			}
			foreach (udf_image.named_streamRow s in m_udf.named_stream.Rows)
			{
				CFileData owner;
				// A named stream whose file_id matches no node is left out without an error.
				if (nodes.TryGetValue(GetUInt(s, "file_id"), out owner))
				{
					CNamedStreamData data = new CNamedStreamData();
					data.FileName = s.file_name;
					data.FilePath = s.file_path;
					data.LBN = GetUInt(s, "LBN");
					data.ExtentLength = GetUInt(s, "extent_length");
					owner.AddNamedStreamData(data);
				}
			}
			return m_root;
		}

		private static CFileData NewNode(uint id, string name, bool isDir, DateTime recording, DateTime common, bool commonValid)
		{
			CFileData node = new CFileData();
			node.FileId = id;
			node.FileName = name;
			node.IsDir = isDir;
			node.RecordingTime = recording;
			node.CommonTime = common;
			node.IsCommonTimeValid = commonValid;
			return node;
		}

		// the allocation descriptors and the extents of a file (an SSIF file has no own data:
		// its descriptors point at the extents of its base and dependent files)
		private void AddAllocation(CFileData node)
		{
			// Every file row with this file_id is used, so one file can collect extents from
			// several rows.
			foreach (udf_image.fileRow f in m_udf.file.Rows)
			{
				if (f.file_id != node.FileId)
				{
					continue;
				}
				foreach (udf_image.file_extentRow x in f.Getfile_extentRows())
				{
					node.AddAD(new CAllocationDescriptor(x.LBN, x.extent_length));
					// SSIF files get only allocation descriptors and no extents, so none of their
					// data is written a second time.
					if (!node.IsSSIFFile)
					{
						// A null BP means the extent starts at byte 0 of the source file.
						node.AddExtent(new CExtent(x.LBN, x.IsNull("BP") ? 0 : x.BP, x.extent_length));
					}
				}
			}
		}

		private static uint GetUInt(System.Data.DataRow row, string column)
		{
			// A null column reads as 0.
			return row.IsNull(column) ? 0 : (uint)row[column];
		}

		private static ArrayList Extents(System.Data.DataRow[] rows)
		{
			ArrayList list = new ArrayList();
			foreach (System.Data.DataRow r in rows)
			{
				list.Add(new CAllocationDescriptor(GetUInt(r, "LBN"), GetUInt(r, "extent_length")));
			}
			return list;
		}

		// the volume space over the tree
		public CVolumeSpace CreateVolume(CFileData root)
		{
			// Load guarantees that volume and metadata have at least one row, so row 0 exists
			// here.
			udf_image.volumeRow vol = m_udf.volume[0];
			CVolumeSpace volume = new CVolumeSpace();
			volume.SetError(m_pError);
			volume.LastLSN = vol.last_LSN;
			if (m_udf.identifier.Count > 0)
			{
				udf_image.identifierRow id = m_udf.identifier[0];
				// Each identifier is copied only when it is present, so CVolumeSpace keeps its own
				// value for any identifier that is missing.
				if (!id.Isvolume_identifierNull()) volume.VolumeIdentifier = id.volume_identifier;
				if (!id.Isvolume_set_identifierNull()) volume.VolumeSetIdentifier = id.volume_set_identifier;
				if (!id.Isapplication_identifierNull()) volume.ApplicationIdentifier = id.application_identifier;
				if (!id.Isimplementation_identifierNull()) volume.ImplementationIdentifier = id.implementation_identifier;
				if (!id.Isimplementation_useNull()) volume.ImplementationUse = id.implementation_use;
				if (!id.Islogical_volume_identifierNull()) volume.LogicalVolumeIdentifier = id.logical_volume_identifier;
				if (!id.Isfile_set_identifierNull()) volume.FileSetIdentifer = id.file_set_identifier;
			}
			// A missing access_type defaults to 1, and a missing duplicate-metadata flag reads as
			// false.
			volume.AccessType = vol.IsNull("access_type") ? 1 : vol.access_type;
			volume.DuplicateMetadataFlag = !vol.IsNull("duplicate_metadata_flag") && vol.duplicate_metadata_flag;
			volume.RecordingDate = RecordingDate();
			// The common date comes from the root that CreateFileData built, so it is the same
			// time as the root's own timestamps.
			volume.CommonDate = root.CommonTime;
			volume.LBNOfMetadataFE = m_udf.metadata[0].file_entry_LBN;
			ArrayList metadata = Extents(m_udf.metadata[0].Getmetadata_extentRows());
			ArrayList mirror = null;
			if (m_udf.metadata_mirror.Count > 0)
			{
				volume.LBNOfMetadataMirrorFE = GetUInt(m_udf.metadata_mirror[0], "file_entry_LBN");
				mirror = Extents(m_udf.metadata_mirror[0].Getmetadata_mirror_extentRows());
			}
			if (m_udf.unallocated_space_bitmap.Count > 0)
			{
				volume.LBNOfUnallocatedSpaceBitmap = m_udf.unallocated_space_bitmap[0].LBN;
			}
			if (m_udf.UID_mapping_data.Count > 0)
			{
				ArrayList uid = Extents(m_udf.UID_mapping_data[0].GetUID_mapping_data_extentRows());
				if (uid.Count > 0)
				{
					// Only the first UID mapping extent is used. Any further extents are ignored.
					volume.UIDMappingDataLBN = ((CAllocationDescriptor)uid[0]).LBN;
					volume.UIDMappingDataLen = ((CAllocationDescriptor)uid[0]).ExtentLength;
				}
			}
			if (m_udf.compressed_file.Count > 0)
			{
				CCompressedFileHeader header = new CCompressedFileHeader();
				header.LSNss = GetUInt(m_udf.compressed_file[0], "LSNss");
				header.LSNse = GetUInt(m_udf.compressed_file[0], "LSNse");
				header.OriginalFileName = m_udf.compressed_file[0].original_file_name;
				volume.SetCompressedFile(header);
			}
			// Returns null when CVolumeSpace cannot be set up from the tree and extents. The error
			// has already been reported through m_pError.
			if (!volume.Init(root, metadata, mirror))
			{
				return null;
			}
			return volume;
		}

		public void Dispose()
		{
			m_root = null;
			m_udf = null;
		}
	}
}
