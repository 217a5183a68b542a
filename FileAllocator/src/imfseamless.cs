/*
 * Keeps a table of seamless connections between clips. For each source clip ID it stores the
 * destination clip IDs, a seamless multi-angle flag, and, for each destination, the flag returned
 * by the volume manager's IsLayerOver. AddListFsDesc fills the table and ignores repeated pairs.
 * The other methods answer lookups by list position or by ID through linear scans. Bad input is
 * not thrown; lookups return 0, false, null or an empty list instead. CheckClip separately
 * confirms that an ID names a stream or SSIF file.
 */
using System;
using FSCommon;
using System.Collections;

namespace FileAllocator
{
	public class CSeamlessConData
	{
		public uint m_nID;
		public bool m_isSeamlessMA;
		/// <summary>
		/// Destination IDs, stored boxed as uint. m_pIsLayerOver holds the matching bool at the
		/// same index, so both lists must grow together.
		/// </summary>
		public ArrayList m_pToList;
		public ArrayList m_pIsLayerOver;

		public CSeamlessConData()
		{
			m_nID = 0;
			m_isSeamlessMA = false;
			m_pToList = new ArrayList();
            m_pIsLayerOver = new ArrayList();
		}
	}
	/// <summary>
	/// Seamless_connection_unitを管理するクラス
	/// </summary>
	public class CSeamlessConUnit
	{
		public FSCommon.CVolumeManager m_volMan;
		/// <summary>
		/// One CSeamlessConData per source ID, in the order the sources were first added; the list
		/// index is the nPrevIdx that the getters take.
		/// </summary>
		public ArrayList m_pList;
		public string m_errStr;
		/// <summary>
		/// シームレスコネクションユニットの管理情報を初期化する
		/// </summary>
		/// <param name="volMan">ボリュームマネージャへの参照</param>
		public CSeamlessConUnit(CVolumeManager volMan)
		{
			m_volMan = volMan;
			m_pList = new ArrayList();
			m_errStr = "";
		}
		/// <summary>
		/// 参照元の数を取得する
		/// </summary>
		/// <returns>参照元の数。</returns>
		public int GetPrevIDCount()
		{
			return m_pList.Count;
		}
		/// <summary>
		/// 指定したクリップに遷移する、ほかのクリップ数を取得する
		/// </summary>
		/// <param name="nPrevIdx">参照元のインデックス</param>
		/// <returns>参照先の数。エラーはゼロ。</returns>
		public int GetCurIDCount(int nPrevIdx)
		{
			// An index outside the table gives 0.
			if ((nPrevIdx < 0) || (nPrevIdx >= GetPrevIDCount()))
			{
				return 0;
			}
			CSeamlessConData data = (CSeamlessConData)m_pList[nPrevIdx];
			return data.m_pToList.Count;
		}
		/// <summary>
		/// 参照元IDを返す
		/// </summary>
		/// <param name="nPrevIdx">参照元のインデックス</param>
		/// <param name="nFileID">ファイルID。成功した場合、ref で参照された変数にコピーされる。</param>
		/// <returns>成功した場合はtrue</returns>
		public bool GetPrevID( int nPrevIdx , ref uint nFileID)
		{
			if ((nPrevIdx < 0) || (nPrevIdx >= GetPrevIDCount()))
			{
				return false;
			}
			CSeamlessConData data = (CSeamlessConData)m_pList[nPrevIdx];
			// nFileID is written only on success; on false it keeps the caller's value.
			nFileID = data.m_nID;
			return true;
		}

		/// <summary>
		/// 指定したクリップに遷移する、ほかのクリップIDを取得する
		/// </summary>
		/// <param name="nPrevIdx">参照元のインデックス</param>
		/// <param name="nCurIdx">参照先のインデックス</param>
		/// <param name="nFileID">成功した場合、ref で参照された変数にコピーされる。</param>
		/// <returns>成功した場合はtrue</returns>
		public bool GetCurID(int nPrevIdx, int nCurIdx, ref uint nFileID)
		{
			if ((nPrevIdx < 0) || (nPrevIdx >= GetPrevIDCount()))
			{
				return false;
			}
			CSeamlessConData data = (CSeamlessConData)m_pList[nPrevIdx];
			
			//参照先のインデックスが範囲外の場合はfalse
			if ((nCurIdx < 0) || (nCurIdx >= data.m_pToList.Count))
			{
				return false;
			}
			// Convert.ToUInt32 turns the boxed element back into a uint.
			nFileID = Convert.ToUInt32(data.m_pToList[nCurIdx]);
			return true;
		}
		/// <summary>
		/// 指定したクリップIDに遷移する、ほかのクリップIDリストを取得する
		/// </summary>
		/// <param name="nID">クリップID</param>
		/// <returns>指定したクリップIDに遷移する、ほかのクリップIDリスト。見つからなければnull</returns>
		public ArrayList GetToIDs(uint nID)
		{
			CSeamlessConData pData = FindPrevItem(nID);
			if (pData == null)
			{
				return null;
			}
			// Returns a new list holding the same IDs, so the caller can change it without
			// changing the table.
			ArrayList pList = new ArrayList();
			int nCount = pData.m_pToList.Count;
			for (int i = 0; i < nCount; i++)
			{
				pList.Add(pData.m_pToList[i]);
			}
			return pList;
		}
		/// <summary>
		/// 指定したクリップIDに遷移するものとして登録された、ほかのクリップIDリストを取得する
		/// </summary>
		/// <param name="nID">クリップID</param>
		/// <returns>指定したクリップIDに遷移するものとして登録された、ほかのクリップIDリスト。</returns>
		public ArrayList GetFromIDs(uint nID)
		{
            // Reverse lookup that collects every source whose destination list contains nID, each
            // added once because of the break. No match gives an empty list, not null. Example:
            // after adding 5→7 and 6→7, GetFromIDs(7) returns 5 and 6.
            CSeamlessConData pData = null;
			ArrayList pList = new ArrayList();
			int nCount = GetPrevIDCount();
			int nToCount = 0;
			for (int i = 0; i < nCount; i++)
			{
				pData = (CSeamlessConData)m_pList[i];
				nToCount = pData.m_pToList.Count;

				for (int j = 0; j < nToCount; j++)
				{
					if (Convert.ToUInt32(pData.m_pToList[j]) == nID)
					{
						pList.Add(pData.m_nID);
						break;
					}
				}
			}
			return pList;
		}
		/// <summary>
		/// 両クリップのレイヤ数が異なるかチェックする
		/// </summary>
		/// <param name="nFromID">変更元クリップのfile_number</param>
		/// <param name="nToID">変更先のクリップのfile_number</param>
		/// <returns>レイヤ数が異なるならtrue。エラーならfalse。</returns>
		public bool IsLayerOver(uint nFromID, uint nToID)
		{
            CSeamlessConData pData = null;
			int nCount = GetPrevIDCount();
			int nToCount = 0;	//m_pToListの要素数

			for (int i = 0; i < nCount; i++)
			{
				pData = (CSeamlessConData)m_pList[i];
				// Only the first entry with nFromID is examined, because the loop breaks after it.
				if (pData.m_nID == nFromID)
				{
					nToCount = GetCurIDCount(i);

					for (int j = 0; j < nToCount; j++)
					{
						if (Convert.ToUInt32(pData.m_pToList[j]) == nToID)
						{
							// The flag sits at the same index in m_pIsLayerOver as the destination
							// does in m_pToList.
							return Convert.ToBoolean(pData.m_pIsLayerOver[j]);
						}
					}
					break;
				}
			}
			// An unknown pair also gives false, so a false result does not show whether the pair
			// exists.
			return false;
		}
		/// <summary>
		/// Seamless_multi_angle属性を取得する
		/// </summary>
		/// <param name="nIdx">参照元index</param>
		/// <returns>Seamless_multi_angle属性 有りならtrue 無いならばfalse</returns>
		public bool GetSeamlessMultiAngle(int nIdx)
		{
			CSeamlessConData pData = null;
			int nCount = GetPrevIDCount();
			// The index is a list position, not a clip ID.
			if (nIdx < 0 || nIdx >= nCount)
			{
				return false;
			}
			pData = (CSeamlessConData)m_pList[nIdx];
			return pData.m_isSeamlessMA;
		}
		/// <summary>
		/// クリップを遷移先リストに追加する
		/// </summary>
		/// <param name="nPrevID">from側（参照元）のクリップID</param>
		/// <param name="nCurID">to側（遷移先）のクリップID</param>
		/// <param name="isSeamlessMA"> Seamless_multi_angleを表す</param>
		public void AddListFsDesc(uint nPrevID, uint nCurID,bool isSeamlessMA)
		{
			// IsLayerOver is asked before the duplicate check, so it runs even for a pair that is
			// then ignored.
			CSeamlessConData pData = FindPrevItem(nPrevID);

			//２つのクリップIDのファイルを取得し、中にいるExtentのLayerの数が異なるかチェックする
			bool isLayerOver = m_volMan.IsLayerOver(nPrevID, nCurID);

			
			//参照元IDの管理情報がなければ、新たに登録する
			if (pData == null)
			{
				// A new source entry takes isSeamlessMA, and later calls for the same source leave
				// its flag unchanged. Example: adding 5→7 with true and then 5→8 with false leaves
				// source 5 with flag true and destinations 7 and 8.
				pData = new CSeamlessConData();
				pData.m_nID = nPrevID;
				pData.m_isSeamlessMA = isSeamlessMA;
				pData.m_pToList.Add(nCurID);
				pData.m_pIsLayerOver.Add(isLayerOver);
				m_pList.Add(pData);
				return;
			}
			//すでに、同じエントリが存在していたら登録しない
			if (FindCurItem(pData, nCurID) >= 0)
			{
				// A repeated destination is ignored and keeps its first layer flag.
				return;
			}
			// Both lists grow together, so index j in each describes the same destination.
			pData.m_pToList.Add(nCurID);
			pData.m_pIsLayerOver.Add(isLayerOver);
		}

		/// <summary>
		/// 指定したclip idをもつ要素を探す
		/// </summary>
		/// <param name="nID">探したいID.file_numberの値</param>
		/// <returns>見つかった場合は管理情報。見つからない場合はnull。</returns>
		private CSeamlessConData FindPrevItem(uint nID)
		{
			// Linear search; at most one entry per ID exists, because AddListFsDesc creates an
			// entry only when none is found.
			CSeamlessConData pData = null;
			int nCount = m_pList.Count;

			for (int i = 0; i < nCount; i++)
			{
				pData = (CSeamlessConData)m_pList[i];
				if (pData.m_nID == nID)
				{
					return pData;
				}
			}
			return null;
		}
		/// <summary>
		/// 現クリップに別のクリップを表す要素を探す。
		/// </summary>
		/// <param name="pData">参照元クリップのSEAMLESS_CONNECTION_UNIT管理情報。</param>
		/// <param name="nID">探したい別のクリップのIDを表す。</param>
		/// <returns>見つかった場合は別のIDの格納位置を表す。見つからない場合は-1。</returns>
		private int FindCurItem(CSeamlessConData pData, uint nID)
		{
			// Returns the position in m_pToList, which is also the position of the matching flag
			// in m_pIsLayerOver.
			int nCount = pData.m_pToList.Count;
			for (int i = 0; i < nCount; i++)
			{
				if (Convert.ToUInt32(pData.m_pToList[i]) == nID)
				{
					return i;
				}
			}
			return -1;
		}
		/// <summary>
		/// File_numberのクリップが存在するかをチェックする
		/// </summary>
		/// <param name="nID">file_number</param>
		/// <returns>クリップが存在すれば true そうでなければ false</returns>
		public bool CheckClip(uint nID)
		{
			// An unknown ID and a file that is neither a stream nor an SSIF file both fail, each
			// with its own message in m_errStr.
			FSCommon.CAllocationFile pFile = m_volMan.FindFile(nID);
			if (pFile == null)
			{
				m_errStr = string.Format("FileID({0}) of <Seamless_connection_unit> is invalid." , nID);
				return false;
			}
			//ファイルが見つかったとして、次のファイルClipかどうか
			if (!pFile.IsStreamFile && !pFile.IsSSIFFile)
			{
				m_errStr = string.Format("FileID({0}) specified for <Seamless_connection_unit> doesn't indicate Clip." , nID);
				return false;
			}
			return true;
		}

	}
}
