/*
 * Holds one node of a file tree to be laid out in a UDF image, with its allocation descriptors,
 * extents, named-stream data, child nodes, timestamps, attribute flags and identifiers. Most
 * methods recurse depth-first through m_child, in list order, to print the tree and its extents,
 * gather ICB, directory and named-stream tables into a caller's list, find the largest UniqueID,
 * or count files and directories. SetDateTimeAndAttr fills the times, the hidden and execute
 * flags, and Permissions from a udf_image row. Where the row is empty it falls back to CommonTime,
 * then to RecordingTime or the source file on disk, so those fields and IsSSIFFile must be set
 * first. SearchBaseAndDependent looks up this node's FileId in the image's SSIF data.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace udf_core
{
	public partial class CFileData
	{
		/// <summary>
		/// Child nodes of this node; every recursive walk below visits them in list order and skips
		/// null or non-CFileData entries.
		/// </summary>
		ArrayList m_child;
		/// <summary>
		/// Allocation descriptors whose ExtentLength values GetFileLength adds up and DispExtent
		/// prints.
		/// </summary>
		ArrayList m_ad;
		/// <summary>
		/// Extents that DispExtent prints along with their LBN, BP and length.
		/// </summary>
		ArrayList m_extent;
		ArrayList m_namedStreamData;
		/// <summary>
		/// File entry that SetICB adds to the table list before anything else belonging to this
		/// node.
		/// </summary>
		CFileEntry m_ICB;
		/// <summary>
		/// Directory table that SetICB adds only when IsDir is true.
		/// </summary>
		CDirectory m_Directory;
		/// <summary>
		/// Optional named-stream table that SetICB adds after this node's whole subtree.
		/// </summary>
		CNamedStream m_NamedStream;
		/// <summary>
		/// Compared with SSIF file_id values in SearchBaseAndDependent.
		/// </summary>
		uint m_FileId;
        string m_FileName;
        bool m_IsDir;
        /// <summary>
        /// The U1 marshaling attributes on these bools give them a one-byte unmanaged form.
        /// </summary>
        [MarshalAs(UnmanagedType.U1)]
        bool m_IsRoot;
        [MarshalAs(UnmanagedType.U1)]
        bool m_IsRealTimeFile;
        [MarshalAs(UnmanagedType.U1)]
        bool m_IsSSIFFile;
		string m_FilePath;
		string m_FilePathBase;
		string m_FilePathDependent;
		uint m_UniqueID;
		/// <summary>
		/// Second choice for each timestamp in SetDateTimeAndAttr, used only while
		/// m_CommonTimeValid is true.
		/// </summary>
		System.DateTime m_CommonTime;
		[MarshalAs(UnmanagedType.U1)]
		bool m_CommonTimeValid;
		/// <summary>
		/// Last fallback for timestamps of directories and SSIF files when neither the row nor the
		/// common time supplies one.
		/// </summary>
		System.DateTime m_RecordingTime;
		System.DateTime m_CreationTime;
		System.DateTime m_ModificationTime;
		System.DateTime m_AccessTime;
        /// <summary>
        /// Rebuilt on every SetDateTimeAndAttr call from m_execute.
        /// </summary>
        uint m_Permissions;
        [MarshalAs(UnmanagedType.U1)]
        bool m_hidden;
        [MarshalAs(UnmanagedType.U1)]
		bool m_execute;
		/// <summary>
		/// Exposed through the read-only ErrStr property, which has no setter.
		/// </summary>
		string m_errStr;
		string m_ImplementationIdentifier;

		public int GetNumberOfChild()
		{
			int nRet = m_child.Count;
			return nRet;
		}

        public CFileData GetChild(int number)
		{
			CFileData objRet = m_child[number] as CFileData;
			return objRet;
		}

        public int GetNumberOfExtent()
        {
            int nRet = m_extent.Count;
            return nRet;
        }

        public CAllocationDescriptor GetAD(int number)
        {
            CAllocationDescriptor objRet = m_ad[number] as CAllocationDescriptor;
            return objRet;
        }

        public CExtent GetExtent(int number)
        {
            CExtent objRet = m_extent[number] as CExtent;
            return objRet;
        }

        public int GetNumberOfNamedStreamData()
        {
            int nRet = m_namedStreamData.Count;
            return nRet;
        }

        public CNamedStreamData GetNamedStreamData(int number)
        {
            CNamedStreamData nsdRet = m_namedStreamData[number] as CNamedStreamData;
            return nsdRet;
        }

        public CFileEntry ICB
        {
            get { return (m_ICB); }
            set { m_ICB = value; }
        }

        public CDirectory Directory
        {
            get { return (m_Directory); }
            set { m_Directory = value; }
        }

        public uint FileId
        {
            get { return (m_FileId); }
            set { m_FileId = value; }
        }

        public string FileName
        {
            get { return (m_FileName); }
            set { m_FileName = value; }
        }

        public bool IsDir
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return (m_IsDir); }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_IsDir = value; }
        }

        public bool IsRoot
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return (m_IsRoot); }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_IsRoot = value; }
        }

        public bool IsRealTimeFile
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return (m_IsRealTimeFile); }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_IsRealTimeFile = value; }
        }

        public bool IsSSIFFile
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return (m_IsSSIFFile); }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_IsSSIFFile = value; }
        }

		public string FilePath
		{
			get{ return(m_FilePath); }
			set{ m_FilePath = value; }
		}

		public string FilePathBase
		{
			get{ return(m_FilePathBase); }
			set{ m_FilePathBase = value; }
		}

		public string FilePathDependent
		{
			get{ return(m_FilePathDependent); }
			set{ m_FilePathDependent = value; }
		}

		public uint UniqueID
		{
			get{ return(m_UniqueID); }
			set{ m_UniqueID = value; }
		}

		public System.DateTime CommonTime
		{
			get{ return(m_CommonTime); }
			set{ m_CommonTime = value; }
		}

		public bool IsCommonTimeValid
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get{ return(m_CommonTimeValid); }
			[param: MarshalAs(UnmanagedType.U1)]
			set{ m_CommonTimeValid = value; }
		}

		public System.DateTime RecordingTime
		{
			get{ return(m_RecordingTime); }
			set{ m_RecordingTime = value; }
		}

		public System.DateTime CreationTime
		{
			get{ return(m_CreationTime); }
			set{ m_CreationTime = value; }
		}

		public System.DateTime ModificationTime
		{
			get{ return(m_ModificationTime); }
			set{ m_ModificationTime = value; }
		}

		public System.DateTime AccessTime
		{
			get{ return(m_AccessTime); }
			set{ m_AccessTime = value; }
		}

        public uint Permissions
        { 
            get { return (m_Permissions); }
            set { m_Permissions = value; }
        }

        public bool Hidden
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get { return (m_hidden); }
            [param: MarshalAs(UnmanagedType.U1)]
            set { m_hidden = value; }
        }

        public bool Execute
        {
            [return: MarshalAs(UnmanagedType.U1)]
            get{ return(m_execute); }
            [param: MarshalAs(UnmanagedType.U1)]
            set{ m_execute = value; }
        }

		public string ErrStr
		{
			get{ return(m_errStr); }
		}

		public string ImplementationIdentifier
		{
			get{ return(m_ImplementationIdentifier); }
			set{ m_ImplementationIdentifier = value; }
		}

        /// <summary>
        /// Returns the sum of the allocation descriptors' ExtentLength values; a directory always
        /// reports 0. For example, descriptors of 0x200000 and 100 bytes give 2097252, and an empty
        /// m_ad gives 0.
        /// </summary>
        public virtual ulong GetFileLength()
        {
            int			i;
            ulong		nSize;
            CAllocationDescriptor	ad = null;
            nSize = 0;

            if(!IsDir)
            {
                for(i=0; i<m_ad.Count; ++i)
                {
                    ad = GetAD(i);

                    if(null != ad)
                    {
                        nSize += ad.ExtentLength;
                    }
                }
            }

            return(nSize);
        }

        /// <summary>
        /// Prints this node indented by hierarchy spaces, then each child one level deeper.
        /// Directories show in brackets and the root prints as "[root]". A separator line follows
        /// once the root's whole subtree is printed, so call it on the root with 0.
        /// </summary>
        public virtual void Disp(int hierarchy)
        {
            int i;
            string cGap = null;
            CFileData cData = null;
            char[] cGapChar = null;
            // One char longer than the indent; only the first hierarchy slots are filled with
            // spaces.
            cGapChar = new char[hierarchy+1];
            
            for(i=0; i<hierarchy; ++i)
            {
                cGapChar[i] = ' ';
            }

            cGap = new string(cGapChar);

            if(IsDir)
            {
                if(IsRoot)
                {
                    System.Console.WriteLine("[root]", cGap);
                }
                else
                {
                    System.Console.WriteLine("{0}-[{1}]", cGap, FileName);
                }
            }
            else
            {
                System.Console.WriteLine("{0}-{1}", cGap, FileName);
            }

            for(i=0; i<m_child.Count; ++i)
            {
                cData = GetChild(i);

                if(null != cData)
                {
                    cData.Disp(hierarchy+1);
                }
            }

            if(IsRoot)
            {
                System.Console.WriteLine("------------------------------------------------------------");
            }
        }

        /// <summary>
        /// Prints each file's name, length and access time, then its descriptors and extents, and
        /// recurses into children. Directories print nothing of their own but still pass the walk
        /// on to their children.
        /// </summary>
        public virtual void DispExtent()
        {
            CExtent extent = null;
            CAllocationDescriptor ad = null;
            int i,j,k;
            uint blocks;
            CFileData subChild = null;

            if(!IsDir)
            {
                blocks = 0;

                System.Console.WriteLine("{0}({1}bytes) - {2}", FileName, GetFileLength(),AccessTime.ToString());

                for(j=0; j<m_ad.Count; ++j)
                {
                    ad = GetAD(j);

                    if(null != ad)
                    {
                        // Rounds the length up to whole sectors so the printed end LBN covers a
                        // partial last sector. A length of two and a half sectors gives 3 blocks,
                        // so the range shown is LBN to LBN+2.
                        blocks = ad.ExtentLength / CDescriptorTag.SECTOR;

                        if(0 != (ad.ExtentLength % CDescriptorTag.SECTOR))
                        {
                            blocks++;
                        }

                        System.Console.WriteLine("AD[{0}] LBN:{1} - {2} Length:{3}", j, ad.LBN, ad.LBN+blocks-1, ad.ExtentLength);
                    }
                }

                for(i=0; i<m_extent.Count; ++i)
                {
                    extent = GetExtent(i);

                    if(null != extent)
                    {
                        blocks = extent.ExtentLength / CDescriptorTag.SECTOR;

                        if(0 != (extent.ExtentLength % CDescriptorTag.SECTOR))
                        {
                            blocks++;
                        }

                        System.Console.WriteLine("Extent[{0}] LBN:{1} BP:{2} Length:{3}", i, extent.LBN, extent.BP, extent.ExtentLength);
                    }
                }


                System.Console.WriteLine("------------------------------------------------------------");
            }

            for(k=0; k<m_child.Count; ++k)
            {
                subChild = GetChild(k);

                if(null != subChild)
                {
                    subChild.DispExtent();
                }
            }
        }

        /// <summary>
        /// Appends this node's tables to the caller's list in pre-order: the ICB, then for a
        /// directory its Directory and each child's tables, then the named stream. The list order
        /// is the order the tables are emitted. The method always returns true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool SetICB(ArrayList tables)
        {
            int        i;
            CFileData  child = null;
            tables.Add(m_ICB);

            if(IsDir)
            {
                tables.Add(m_Directory);

                for(i=0; i<m_child.Count; ++i)
                {
                    child = GetChild(i);

                    if(null != child)
                    {
                        child.SetICB(tables);
                    }
                }
            }

            if(null != m_NamedStream)
            {
                tables.Add(m_NamedStream);
            }

            return(true);
        }

        /// <summary>
        /// Raises *id to the largest UniqueID in this subtree; the caller must set *id first, for
        /// example to 0, since it is only ever increased.
        /// </summary>
        public virtual unsafe void GetMaxUniqueID(uint* id)
        {
            int			i;
            CFileData	child = null;

            if(*id < UniqueID)
            {
                *id = UniqueID;
            }

            for(i=0; i<m_child.Count; ++i)
            {
                child = GetChild(i);
                
                if(null != child)
                {
                    child.GetMaxUniqueID(id);
                }
            }
        }

        /// <summary>
        /// Adds this node and every descendant to the two counters, so a root directory counts
        /// itself too; the caller must zero both counters before the call.
        /// </summary>
        public virtual unsafe void GetFiles(uint* files, uint* directories)
        {
            int			i;
            CFileData	child = null;

            if(IsDir)
            {
                (*directories)++;
            }
            else
            {
                (*files)++;
            }

            for(i=0; i<m_child.Count; ++i)
            {
                child = GetChild(i);
                
                if(null != child)
                {
                    child.GetFiles(files,directories);
                }
            }


        }


        /// <summary>
        /// Sets creation, modification and access times, then the hidden and execute flags, and
        /// last derives Permissions. Each time comes from the row if it is non-null, else from
        /// CommonTime when it is valid. Otherwise a directory or SSIF file uses RecordingTime, and
        /// any other file uses its source file's times.
        /// </summary>
        public void  SetDateTimeAndAttr(UdfCore.udf_image udf, UdfCore.udf_image.file_entryRow row)
        {
            UdfCore.udf_image.File_attributesRow[] attrRow = null;
            UdfCore.udf_image.File_attributesRow   attr = null;
            UdfCore.udf_image.File_attributesRow[] attrArray = null;
			string filePath = null;
			System.IO.FileInfo info = null;
            
			if(IsDir)
            {
                // DATETIME
                if(!row.IsCreation_date_timeNull())
                {
                    m_CreationTime = row.Creation_date_time;
                }
                else if(m_CommonTimeValid)
                {
                    m_CreationTime = m_CommonTime;
                }
                else
                {
                    m_CreationTime = m_RecordingTime;
                }

                if(!row.IsModification_date_timeNull())
                {
                    m_ModificationTime = row.Modification_date_time;
                }
                else if(m_CommonTimeValid)
                {
                    m_ModificationTime = m_CommonTime;
                }
                else
                {
                    m_ModificationTime = m_RecordingTime;
                }

                if(!row.IsAccess_date_timeNull())
                {
                    m_AccessTime = row.Access_date_time;
                }
                else if(m_CommonTimeValid)
                {
                    m_AccessTime = m_CommonTime;
                }
                else
                {
                    m_AccessTime = m_RecordingTime;
                }

                // ATTRIBUTE
                m_hidden = false;
                // Directories default to executable and not hidden; a file_attributes row can
                // change either flag.
                m_execute = true;
                attrArray = row.GetFile_attributesRows();

                if(null != attrArray && 0 < attrArray.Length)
                {
                    attr = attrArray[0];

                    // Mask bit 0x1 decides whether the row's hidden bit is applied; with it clear
                    // the default stands. Mask bit 0x2 does the same for execute.
                    if(0 != (attr.Mask & 0x00000001))
                    {
                        if(0 != (attr.File_attributes_text & 0x00000001))
                        {
                            m_hidden = true;
                        }
                        else
                        {
                            m_hidden = false;
                        }
                    }

                    if(0 != (attr.Mask & 0x00000002))
                    {
                        if(0 != (attr.File_attributes_text & 0x00000002))
                        {
                            m_execute = true;
                        }
                        else
                        {
                            m_execute = false;
                        }
                    }
                }
            }
			else
			{
                // SSIF files take neither times nor the hidden flag from a disk file; they start
                // as not hidden and not executable.
                if (m_IsSSIFFile)
                {
                    SearchFilePath(udf);
                    //==========
                    // DATETIME
                    //==========
                    if (!row.IsCreation_date_timeNull())
                    {
                        m_CreationTime = row.Creation_date_time;
                    }
                    else if (m_CommonTimeValid)
                    {
                        m_CreationTime = m_CommonTime;
                    }
                    else
                    {
                        m_CreationTime = m_RecordingTime;
                    }

                    if (!row.IsModification_date_timeNull())
                    {
                        m_ModificationTime = row.Modification_date_time;
                    }
                    else if (m_CommonTimeValid)
                    {
                        m_ModificationTime = m_CommonTime;
                    }
                    else
                    {
                        m_ModificationTime = m_RecordingTime;
                    }

                    if (!row.IsAccess_date_timeNull())
                    {
                        m_AccessTime = row.Access_date_time;
                    }
                    else if (m_CommonTimeValid)
                    {
                        m_AccessTime = m_CommonTime;
                    }
                    else
                    {
                        m_AccessTime = m_RecordingTime;
                    }

                    //==========
                    // ATTRIBUTE
                    //==========
                    m_execute = false;
                    m_hidden = false;
                }
                else
                {
                    // The disk file found by SearchFilePath supplies the fallback times and the
                    // starting hidden flag.
                    filePath = SearchFilePath(udf);
                    info = new System.IO.FileInfo(filePath);
                    //==========
                    // DATETIME
                    //==========
                    if (!row.IsCreation_date_timeNull())
                    {
                        m_CreationTime = row.Creation_date_time;
                    }
                    else if (m_CommonTimeValid)
                    {
                        m_CreationTime = m_CommonTime;
                    }
                    else
                    {
                        m_CreationTime = info.CreationTime;
                    }

                    if (!row.IsModification_date_timeNull())
                    {
                        m_ModificationTime = row.Modification_date_time;
                    }
                    else if (m_CommonTimeValid)
                    {
                        m_ModificationTime = m_CommonTime;
                    }
                    else
                    {
                        m_ModificationTime = info.LastWriteTime;
                    }

                    if (!row.IsAccess_date_timeNull())
                    {
                        m_AccessTime = row.Access_date_time;
                    }
                    else if (m_CommonTimeValid)
                    {
                        m_AccessTime = m_CommonTime;
                    }
                    else
                    {
                        m_AccessTime = info.LastAccessTime;
                    }

                    //==========
                    // ATTRIBUTE
                    //==========
                    if (0 != (info.Attributes & System.IO.FileAttributes.Hidden))
                    {
                        m_hidden = true;
                    }
                    else
                    {
                        m_hidden = false;
                    }
                    m_execute = false;
                }


                // A file_attributes row overrides the flags taken from disk, by the same mask rule
                // as for directories.
                attrRow = row.GetFile_attributesRows();

                if(null != attrRow && 0 < attrRow.Length)
                {
                    attr = attrRow[0];
                    
                    if(0 != (attr.Mask & 0x00000001))
                    {
                        if(0 != (attr.File_attributes_text & 0x00000001))
                        {
                            m_hidden = true;
                        }
                        else
                        {
                            m_hidden = false;
                        }
                    }

                    if(0 != (attr.Mask & 0x00000002))
                    {
                        if(0 != (attr.File_attributes_text & 0x00000002))
                        {
                            m_execute = true;
                        }
                        else
                        {
                            m_execute = false;
                        }
                    }
                }
			}

			// Every node gets this base value; when m_execute is true the extra bits give 0x1084 |
			// 0x421 = 0x14A5.
			m_Permissions = 0x00001084;

			if(m_execute)
			{
				m_Permissions |= 0x00000421;
			}
        }


        /// <summary>
        /// Finds the SSIF file row whose file_id equals FileId and returns the file_id of its first
        /// base and first dependent rows. Both outputs are zeroed first, so a false result leaves
        /// them 0. Only the first SSIF_info row is searched, and the first matching file row wins.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public unsafe bool SearchBaseAndDependent(UdfCore.udf_image udf, uint* baseFileId, uint* depFileId)
        {
            int i;
            UdfCore.udf_image.SSIF_fileRow[] ssifFiles = null;
            bool bRet = false;
            UdfCore.udf_image.Dependent_fileRow[] dependentFiles = null;
            UdfCore.udf_image.Base_fileRow[] baseFiles = null;

            *baseFileId = 0;
            *depFileId = 0;

            if (0 == udf.SSIF_info.Count)
            {
                return false;
            }

            ssifFiles = udf.SSIF_info[0].GetSSIF_fileRows();

            for (i = 0; i < ssifFiles.Length; ++i)
            {
                if (ssifFiles[i].file_id == m_FileId)
                {
                    baseFiles = ssifFiles[i].GetBase_fileRows();
                    dependentFiles = ssifFiles[i].GetDependent_fileRows();

                    *baseFileId = baseFiles[0].file_id;
                    *depFileId = dependentFiles[0].file_id;
                    bRet = true;
                    break;
                }
            }

            return bRet;
        }
	}
}
