namespace FSCommon
{
public class CPhysicalAllocationInfo
	{
		private byte m_byType;
		/// <summary>
		/// Kept in step with the list by AddFile and InsertFile; the NumOfFiles setter can also
		/// overwrite it, and GetFile uses it as its index bound.
		/// </summary>
		private int m_nNumOfFiles;
		private System.Collections.ArrayList m_pFileList;

		public CPhysicalAllocationInfo(byte byType)
		{
			m_byType = byType;
			m_nNumOfFiles = 0;
			m_pFileList = new System.Collections.ArrayList();
		}
		public byte AllocationType 
		{
			get 
			{
				return m_byType;
			}
			set
			{
				m_byType = value;
			}
		}
		public int NumOfFiles 
		{
			get 
			{
				return m_nNumOfFiles;
			}
			set
			{
				m_nNumOfFiles = value;
			}
		}
		public bool AddFile(CAllocationFile pFile)
		{
			if(pFile == null)
				return false;

			m_pFileList.Add(pFile);
			m_nNumOfFiles ++;

			return true;
		}
		public bool InsertFile(uint beforeID, CAllocationFile pFile)
		{

			bool bRet = false;

			// Returns false when beforeID is 0, pFile is null, or no listed file has that FileId.
			if((beforeID == 0) ||(pFile ==null))
				return false;

			for(int i=0; i< m_pFileList.Count; i++)
			{   

				CAllocationFile cFile = this.GetFile(i);
				if(cFile.FileId == beforeID)
				{
					// The new file goes right after the first match, so a match at index 2 places
					// it at index 3.
					m_pFileList.Insert(i+1, pFile);
					m_nNumOfFiles ++;

					bRet = true;
					break;
				}
			}
			return bRet;
		}

		public CAllocationFile GetFile(int nIdx)
		{
			if(nIdx <m_nNumOfFiles)
			{
				return (CAllocationFile)m_pFileList[nIdx];
		}
			return null;
		}

	}
}
