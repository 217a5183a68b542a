/*
 * Holds one allocation file's extent data for 2D/3D clips together with a layer value. It also
 * owns an alignment reader for the file's ImfFolder, which is opened on demand and released
 * explicitly.
 */
using System.Collections.Generic;

namespace FileAllocator
{
	/// <summary>
	/// 2D/3Dクリップで使用する Extent情報を格納するクラス
	/// </summary>
	internal class CStereoScopicFileInfo
	{
		/// <summary>
		/// The constructor starts each list empty and zeroes the counters; nothing in this class
		/// adds to the lists.
		/// </summary>
		public FSCommon.CAllocationFile m_pFile;
		public System.Collections.Generic.List<FSCommon.CExtent> m_pExtList;
		public System.Collections.Generic.List<long> m_pExtDuration;
		public System.Collections.Generic.List<long> m_pExtStartAuIndex;
		public System.Collections.Generic.List<long> m_pExtLast31AuEndATC;
		public byte m_nLayer;
		/// <summary>
		/// Null until OpenAlignmentFile creates it, and null again after CloseAlignmentFile.
		/// </summary>
		public CImfAlignment3D m_imfAln;
		public string m_errStr;
		public uint m_nLPUSPN;
		public uint m_nLPUAUIndex;

		// ********************************************************************
		// *
		// *	FUNCTION: 3Dクリップで使用する Extent情報を格納するクラスのコンストラクタ	
		// *
		// *	PARAMETERS:	引数1 pFile 適用クリップ
		// *             引数2 nLayer Extentのレイヤ属性
		// *
		// *	RETURN VALUES: なし
		// * 
		// * ********************************************************************
		public CStereoScopicFileInfo(FSCommon.CAllocationFile pFile, byte nLayer)
		{
			m_pFile = pFile;
			m_pExtList = new System.Collections.Generic.List<FSCommon.CExtent>();
			m_pExtDuration = new System.Collections.Generic.List<long>();
			m_pExtStartAuIndex = new System.Collections.Generic.List<long>();
			m_pExtLast31AuEndATC = new System.Collections.Generic.List<long>();
			m_nLayer = nLayer;
			m_imfAln = null;
			m_errStr = "";
			m_nLPUSPN = 0;
			m_nLPUAUIndex = 0;
		}

		// ********************************************************************
		// *
		// *	FUNCTION: alignment.ifo ファイルをオープンする
		// *
		// *	PARAMETERS:	なし
		// *
		// *	RETURN VALUES: true 成功
		// *                false 失敗
		// * ********************************************************************
		public bool OpenAlignmentFile()
		{
			// An existing reader is reused, so only the first call after construction or after
			// CloseAlignmentFile runs Open.
			if (m_imfAln != null)
			{
				return true;
			}
			m_imfAln = new CImfAlignment3D();
			// The file's ImfFolder is the path handed to the reader.
			bool ret = m_imfAln.Open(m_pFile.ImfFolder);
			if (ret == false)
			{
				// Copies the reader's message so that callers can read it here after a false
				// return.
				m_errStr = m_imfAln.ErrorString;
			}
			return ret;
		}

		// ********************************************************************
		// *
		// *	FUNCTION: alignment.ifo ファイルのクローズ処理
		// *
		// *	PARAMETERS:	なし
		// *
		// *	RETURN VALUES: なし
		// * ********************************************************************
		public void CloseAlignmentFile()
		{
			if (m_imfAln != null)
			{
				// Closes the reader's file before dropping the reader, so the next
				// OpenAlignmentFile starts fresh.
				m_imfAln.Close();
				m_imfAln = null;
			}
		}
	}
}
