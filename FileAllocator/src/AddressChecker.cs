/*
 * Validates the extent layout of the allocation files in a caller-supplied list. DoCheck runs
 * three stages in order and stops at the first failure. CreateExtentList gathers every extent of
 * the type-2 files into one list sorted by LBN. CheckAddress walks that list looking for an extent
 * that starts on or before its predecessor's last block. CheckExtentSize compares each file's
 * summed extent lengths with its file size, and any failure leaves a readable reason in m_errMsg.
 */
using System;
using System.Collections;


namespace FileAllocator
{
	public class CAddressCheckerExtentCompare : IComparer
	{
		int IComparer.Compare(Object x,Object y)
		{
			FSCommon.CExtent ex = (FSCommon.CExtent)x;
			FSCommon.CExtent ey = (FSCommon.CExtent)y;
			return((Int32)(ex.LBN-ey.LBN));
		}
	}

	internal class CAddressChecker
	{
		private const int FILE_TYPE_ALLOCATION = 2;	// アロケートファイル

		/// <summary>
		/// Stays empty on success; otherwise holds the exception text or the overlap or
		/// size-mismatch description from the stage that failed.
		/// </summary>
		public string	m_errMsg;
		private ArrayList	m_files;		// CBaseFile
		private ArrayList	m_extents;		// CExtent

		public CAddressChecker()
		{
			m_files = null;
			m_extents = new ArrayList();
			m_errMsg = "";
		}

		/// <summary>
		/// Must be assigned before DoCheck; if it is null, the loop in CreateExtentList throws and
		/// the exception message becomes m_errMsg.
		/// </summary>
		public ArrayList Files	// IN
		{
			get{	return(m_files);	}
			set{	m_files = value;	}
		}

		public bool DoCheck()
		{
			bool result = CreateExtentList();
			if(result)	result = CheckAddress();
			if(result)	result = CheckExtentSize();

			return result;
		}

		private bool CreateExtentList()
		{
			FSCommon.CBaseFile file= null;

			try
			{
				// Rebuilt on every call so repeated DoCheck runs don't accumulate extents.
				if(m_extents.Count>0)	m_extents.Clear();
				//各ファイルからExtentを抽出する
				for(int i=0;i<m_files.Count;i++)
				{
					file = (FSCommon.CBaseFile)m_files[i];
					if(file.FileType==FILE_TYPE_ALLOCATION)
					{
						FSCommon.CAllocationFile allocFile = (FSCommon.CAllocationFile)file;
						for(int j=0;j<allocFile.NumOfExtents;j++)
							m_extents.Add(allocFile.GetExtent(j));
					}
					
				}
				//Extentをソート
				CAddressCheckerExtentCompare compare = new CAddressCheckerExtentCompare();
				// Sorting by start LBN lets CheckAddress find overlaps by comparing neighbours
				// only.
				m_extents.Sort(compare);

				return true;
			}
			catch(Exception exc)
			{	m_errMsg = exc.Message;	}
			return false;
		}

		private bool CheckAddress()
		{
			if(m_extents.Count<=0)	return true;
			
			FSCommon.CExtent prevExt = (FSCommon.CExtent)m_extents[0];
			FSCommon.CExtent curExt = null;
			for(int i=1;i<m_extents.Count;i++)
			{
				curExt = (FSCommon.CExtent)m_extents[i];
				uint lastLBN = GetLastLBN(prevExt);
				// A last LBN of 0 (zero length, or a single block at LBN 0) or a current extent at
				// LBN 0 skips the test. Example: a previous extent at LBN 100 with length 5000
				// ends at 102, so a next extent at 102 fails and one at 103 passes.
				if(lastLBN!=0 && curExt.LBN!=0 && curExt.LBN <= lastLBN )//prevExtがEOFでなく
				{//チェック：前のExtentと重なっていないか
					SetErrorMsg(prevExt,curExt);
					return false;
				}
				prevExt = curExt;
			}
			return true;
		}

		private bool CheckExtentSize()
		{
			FSCommon.CBaseFile file = null;
			long extentSize = 0;
			for(int i=0;i<m_files.Count;i++)
			{
				file = (FSCommon.CBaseFile)m_files[i];
				if(file.FileType==FILE_TYPE_ALLOCATION)
				{//アロケートファイルをチェック
					FSCommon.CAllocationFile allocFile = (FSCommon.CAllocationFile)file;
					extentSize = 0;
					for(int j=0;j<allocFile.NumOfExtents;j++)
					{	//Extentのサイズを合計して
						FSCommon.CExtent ext = allocFile.GetExtent(j);
						extentSize += ext.ExtentLength;
					}
					long fileSize = 0;
					// For an SSIF file, the 2D and dependent parts are each checked against their
					// own sizes first; the file's own extent total is then compared with the sum
					// of the two part sizes.
					if(allocFile.IsSSIFFile)
					{//SSIFファイルは2Dと3Dの両方をテストする
						long extentSize2D		= CalcExtentSize(allocFile.File2D);
						long extentSizeDep		= CalcExtentSize(allocFile.FileDependent);
						if(allocFile.File2D.FileSize != extentSize2D )
						{
							m_errMsg = string.Format("Extent Size is not corresponding to the base File Size. AllExtentSize={0} FileSize={1} Path={2} Diff{3}",
								extentSize2D,
								allocFile.File2D.FileSize,
								allocFile.File2D.FilePath,
								(extentSize2D-allocFile.File2D.FileSize))
								;
							return false;
						}
						if(allocFile.FileDependent.FileSize != extentSizeDep)
						{
							m_errMsg = string.Format("Extent Size is not corresponding to the dependent File Size. AllExtentSize={0} FileSize={1} Path={2} Diff={3}",
								extentSizeDep,
								allocFile.FileDependent.FileSize,
								allocFile.FileDependent.FilePath,
								(extentSizeDep-allocFile.FileDependent.FileSize))
								;
							return false;
						}
						fileSize = allocFile.File2D.FileSize+allocFile.FileDependent.FileSize;
					}
					else
					{
						fileSize = allocFile.FileSize;
					}

					if(extentSize != fileSize)
					{	//ファイルサイズと合計値を比較し違う場合はNG
						m_errMsg = string.Format("Extent Size is not corresponding to the File Size. AllExtentSize={0} FileSize={1} Path={2}",
							extentSize , fileSize , allocFile.FilePath);
						return false;
					}
				}
			}
			return true;
		}

		//Extentに記録されるLBのサイズを参照
		private long CalcExtentSize(FSCommon.CAllocationFile cAllocFile)
		{
			long result = 0;
			for(int i=0;i<cAllocFile.NumOfExtents;i++)
			{	//Extentのサイズを合計して
				FSCommon.CExtent ext = cAllocFile.GetExtent(i);
				result += ext.ExtentLength;
			}
			return result;
		}

		private uint GetLastLBN(FSCommon.CExtent extent)
		{
			uint result = 0;
			if(extent!=null)
			{
				// Counts the 2048-byte blocks the extent spans, rounded up: length 5000 gives 2
				// with remainder 904, so 3 blocks.
				uint sec = extent.ExtentLength / 2048;
				if(extent.ExtentLength % 2048 != 0 ) sec++;  //端数繰り上げ

				// A zero length or a null extent yields 0, which CheckAddress treats as having no
				// end to compare against.
				if(sec != 0)	result = extent.LBN + sec - 1;
			}
			return result;
		}


		private void SetErrorMsg(FSCommon.CExtent extent1,FSCommon.CExtent extent2)
		{
			string f1 = GetFileName(extent1);
			string f2 = GetFileName(extent2);
			string result = @"LBN of Extent overlaps.";

			string info1 = string.Format(@"file1={0} startLBN={1} lastLBN={2},",
				f1,extent1.LBN,GetLastLBN(extent1) );
			string info2 = string.Format(@"file2={0} startLBN={1} lastLBN={2} ",
				f2,extent2.LBN,GetLastLBN(extent2));

			m_errMsg = string.Format("{0} {1} {2}", result , info1 , info2);
		}
		
		private string GetFileName(FSCommon.CExtent extent)
		{
			string result = "";
			FSCommon.CBaseFile file=null;
			for(int i=0;i<m_files.Count;i++)
			{
				file = (FSCommon.CBaseFile)m_files[i];
				if(file.FileType==FILE_TYPE_ALLOCATION)
				{
					FSCommon.CAllocationFile allocFile = (FSCommon.CAllocationFile)file;
					for(int j=0;j<allocFile.NumOfExtents;j++)
					{
						// Matches with == against each file's extents, and the first file holding
						// the extent wins; an unmatched extent gives an empty name.
						if(extent == allocFile.GetExtent(j) )
						{
							result = allocFile.FileName;
							break;  //breakforj
						}
					}
				}
				if(result.Length!=0)	break;	//breakfori
			}
			return result;
		}
	}
}
