using System.Collections;
using FSCommon;

namespace FileAllocator
{
	/// <summary>
	/// Extent の情報を管理。
	/// </summary>
	class CExtentInfo
	{
		private ArrayList	m_extentList;		// Extent 情報保持。
		private int			m_lastExtentNo;		// 最後の Extent の番号。

		/// <summary>
		/// コンストラクタ。
		/// </summary>
		public CExtentInfo()
		{
			// Extent 情報保持用。
			m_extentList = new ArrayList();

			// 最後の Extent 番号。（-1:全部を対象とする）
			m_lastExtentNo = -1;
		}


		/// <summary>
		/// Extent を追加する。
		/// </summary>
		/// <param name="ext">Extent</param>
		public void Add(CExtent ext)
		{
			m_extentList.Add(ext);
		}


		/// <summary>
		/// 指定ファイルの Extent をすべて追加する。
		/// </summary>
		/// <param name="file">Extent 情報を貰いたいファイルクラスのオブジェクト。</param>
		public void Copy(CAllocationFile file)
		{
			m_extentList.Clear();

			int extentNum = file.NumOfExtents;
			for (int i = 0; i < extentNum; i++)
			{
				m_extentList.Add(file.GetExtent(i));
			}
		}

		public void Copy(ArrayList extentList)
		{
			m_extentList.Clear();

			int extentNum = extentList.Count;
			for (int i = 0; i < extentNum; i++)
			{
				m_extentList.Add(extentList[i]);
			}
		}

		/// <summary>
		/// 何番目までの Extent を使用するか設定する。
		/// </summary>
		/// <param name="extentNo">Extent 番号</param>
		public void SetLastExtentNo(int extentNo)
		{
			m_lastExtentNo = extentNo;
		}

		/// <summary>
		/// 何番からの AU を使用するか取得する。
		/// </summary>
		/// <returns>開始 AU</returns>
		public long GetFirstAUNo()
		{
			long firstAU = 0; // 開始 AU 番号。
			CExtent ext = null;
			CExtent ext2 = null;

			// -1 means no limit is set, so the last stored extent is used.
			int extentNum = m_extentList.Count - 1;
			if (m_lastExtentNo >= 0)
			{
				extentNum = m_lastExtentNo;
			}

			if (extentNum < 0)
			{
				return -1;
			}
			if (extentNum == 0)
			{
				return 0;
			}

			// This walks back from the last extent while each one ends exactly where the next one
			// starts, to find the first extent of the contiguous run at the end.
			int firstEx = extentNum;
			for (; 0 <= firstEx; firstEx--)
			{
				ext = (CExtent)m_extentList[firstEx];
				if (ext2 != null)
				{
					if (ext.LBN + ext.ExtentSector == ext2.LBN)
					{	// まだ連続している場合
						// 先頭がみつかれば処理を継続。
						ext2 = ext;
						continue;
					}

					//先頭ではないextentを見つけたらstop
					break;
				}
				ext2 = ext;
			}
			// This counts AUs in all extents up to and including the stopping one, at 6144 bytes
			// per AU; partial AUs are dropped.
			for (int i = 0; i <= firstEx; i++)
			{
				ext = (CExtent)m_extentList[i];
				firstAU += ext.ExtentLength / 6144;
			}

			return firstAU;
		}

		/// <summary>
		/// 何番目までの AU を使用するか設定する。
		/// </summary>
		/// <returns>最終 AU。</returns>
		public long GetLastAUNo()
		{
			long lastAU = 0; // 終了 AU 番号。
			CExtent ext = null;

			int extentNum = m_extentList.Count - 1;
			if (m_lastExtentNo >= 0)
			{
				extentNum = m_lastExtentNo;
			}

			if (extentNum < 0)
			{
				return -1;
			}

			for (int i = 0; i <= extentNum; i++)
			{
				ext = (CExtent)m_extentList[i];
				lastAU += ext.ExtentLength / 6144;	// / (2048 * 3)
			}

			// Minus one turns the count into an index of the last AU; an empty sum gives -1.
			return (lastAU - 1);
		}
	}
}
