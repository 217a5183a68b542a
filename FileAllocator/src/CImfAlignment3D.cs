/*
 * Extends the alignment reader with a zone list: up to AUMaxRows consecutive records, not every
 * 32nd, copied into memory starting at a chosen record number.
 */
using MuxCommon;
using System.IO;

namespace FileAllocator
{
	/// <summary>
	/// 2D/3Dクリップで使用する衝立用 alignment.ifo ファイルＵＩクラスです。
	/// </summary>
	internal class CImfAlignment3D : CImfAlignment
	{
		#region Private Member Variables

		/// <summary>
		/// Records from nStartRow onward, at most AUMaxRows of them; null until
		/// CreateCoarseListZone builds a non-empty list.
		/// </summary>
		private FSCommon.IMFData_Alignment[] m_coarseListZone;
		/// <summary>
		/// Record number of the zone's first entry; −1 until a zone is built.
		/// </summary>
		private int m_nStartAuIndex;
		/// <summary>
		/// Upper limit on zone length; it is 0 unless set, and then CreateCoarseListZone builds
		/// nothing.
		/// </summary>
		private int m_nAUMaxRows;
		#endregion
		#region Public Properties

		public FSCommon.IMFData_Alignment[] CoarseListZone
		{
			get
			{
				return m_coarseListZone;
			}
		}
		public int StartAuIndex
		{
			get
			{
				return m_nStartAuIndex;
			}
		}
		public int AUMaxRows
		{
			set
			{
				m_nAUMaxRows = value;
			}
			get
			{
				return m_nAUMaxRows;
			}
		}

		#endregion

		// ********************************************************************
		// *
		// *	FUNCTION: CIMFAlignment内のデフォルトコンストラクタ呼び出し
		// *
		// *	PARAMETERS: なし
		// *
		// *	RETURN VALUES: なし
		// * 
		// * ********************************************************************
		public CImfAlignment3D():base()
		{
			m_coarseListZone = null;
			m_nStartAuIndex = -1;
		}


		// ********************************************************************
		// *
		// *	FUNCTION: 衝立用の行リスト（CoarseListZone）を作る
		// *
		// *	PARAMETERS:	引数1 long
		// *              alignment.ifo　先頭行
		// *	RETURN VALUES: true 成功
		// *                false 失敗
		// * ********************************************************************
		public bool CreateCoarseListZone(long nStartRow)
		{
			// File is the base class's alignment file, so Open must have succeeded first.
			long nTotalAUs = File.GetRecordCount();
			long nListSize = nTotalAUs - nStartRow;
			long nDecisonListSize = 0;
			// Takes the smaller of the rows left and AUMaxRows: 100 records from row 90 with a
			// limit of 20 give 10 entries.
			if (nListSize < m_nAUMaxRows)
			{
				nDecisonListSize = nListSize;
			}
			else
			{
				nDecisonListSize = m_nAUMaxRows;
			}
			int i = 0;

			// When no rows remain, the previous zone and start index are left unchanged.
			if (nDecisonListSize > 0)
			{
				m_nStartAuIndex = (int)nStartRow;
				m_coarseListZone = new FSCommon.IMFData_Alignment[nDecisonListSize];
				for (i=0; i<nDecisonListSize; i++)
				{
					if ((false == SeekByRecNo(nStartRow + i))
						|| (false == ReadRecord(ref m_coarseListZone[i])))
					{
						break;
					}
				}
			}
			// A failed seek or read stops the loop early and gives false. A zero size gives true
			// with nothing read, and a start row past the end, which makes the size negative,
			// gives false.
			if (i != nDecisonListSize)
			{
				return false;
			}
			return true;
		}
	}
}
