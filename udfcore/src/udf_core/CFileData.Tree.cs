using System;
using System.Collections;

namespace udf_core
{
	// The tree half of CFileData: children, allocation descriptors, extents and named
	// streams of a node, its path on disk and the UDF entries (ICB, directory) made from it.
	public partial class CFileData
	{
		public CFileData()
		{
			m_child = new ArrayList();
			m_ad = new ArrayList();
			m_extent = new ArrayList();
			m_namedStreamData = new ArrayList();
			m_FileName = "";
			m_errStr = "";
			m_Permissions = 0x00001084;
		}

		public int GetNumberOfAD()
		{
			return m_ad.Count;
		}

		public void AddChild(CFileData child)
		{
			m_child.Add(child);
		}

		public void AddAD(CAllocationDescriptor ad)
		{
			m_ad.Add(ad);
		}

		public void AddExtent(CExtent extent)
		{
			m_extent.Add(extent);
		}

		public void AddNamedStreamData(CNamedStreamData data)
		{
			m_namedStreamData.Add(data);
		}

		// the file's path on disk (file table); for an SSIF file also the paths of its
		// base and dependent files
		public unsafe string SearchFilePath(UdfCore.udf_image udf)
		{
			m_FilePath = FindPath(udf, m_FileId);
			if (m_IsSSIFFile)
			{
				uint baseId = 0, depId = 0;
				if (SearchBaseAndDependent(udf, &baseId, &depId))
				{
					m_FilePathBase = FindPath(udf, baseId);
					m_FilePathDependent = FindPath(udf, depId);
				}
			}
			return m_FilePath;
		}

		private static string FindPath(UdfCore.udf_image udf, uint fileId)
		{
			foreach (UdfCore.udf_image.fileRow row in udf.file.Rows)
			{
				if (row.file_id == fileId && !row.Isfile_pathNull())
				{
					return row.file_path;
				}
			}
			return null;
		}

		// builds the Extended File Entry of this node (and of the tree below it), the
		// directory contents of a directory and the stream directory of named streams
		public bool CreateEntries(string implementationIdentifier, CFileData parent)
		{
			m_ICB = new CFileEntry();
			m_ICB.FileType = m_IsDir ? CFileEntry.FT_DIRECTORY : CFileEntry.FT_FILE;
			m_ICB.UniqueID = m_UniqueID;
			m_ICB.Permissions = m_Permissions;
			m_ICB.AccessTime = m_AccessTime;
			m_ICB.ModificationTime = m_ModificationTime;
			m_ICB.CreationTime = m_CreationTime;
			m_ICB.ImplementationIdentifier = implementationIdentifier;
			if (m_IsDir)
			{
				m_Directory = new CDirectory();
				m_ICB.DirectoryData = m_Directory;
				m_Directory.AddEntry(null, (parent == null) ? m_ICB : parent.ICB, true, false);
				foreach (CFileData child in m_child)
				{
					if (!child.CreateEntries(implementationIdentifier, this))
					{
						m_errStr = child.ErrStr;
						return false;
					}
					m_Directory.AddEntry(child.FileName, child.ICB, child.IsDir, child.Hidden);
					if (child.IsDir)
					{
						m_ICB.FileLinkCount++;
					}
				}
			}
			else
			{
				foreach (CAllocationDescriptor ad in m_ad)
				{
					if (ad.ExtentLength > 0x3FFFFFFF)
					{
						m_errStr = string.Format("{0}: an extent is longer than 1 GiB - 1 ({1} bytes)", m_FileName, ad.ExtentLength);
						return false;
					}
					CLongAD lad = new CLongAD();
					lad.ExtentLBN = ad.LBN;
					lad.ExtentLength = ad.ExtentLength;
					m_ICB.ADs.Add(lad);
				}
			}
			if (m_namedStreamData.Count > 0)
			{
				m_NamedStream = new CNamedStream(m_ICB, m_namedStreamData, m_UniqueID);
			}
			return true;
		}
	}
}
