using System.Runtime.InteropServices;
using MuxBase;
using MuxBase.FS;

namespace udf_core
{
	//========================================================================
	// ; Member        : CFile
	// ; Description   :
	//						ファイルの書き込みを行う抽象クラス
	// ; Function Detail :
	//						抽象メソッド
	//							Open		ファイルを開く
	//							InitBuffer	バッファ作る
	//							Write		bufをfileに書き込む
	//========================================================================
	//
	public abstract class CFile
	{
		// 現ファイルポインタ
		private long			m_bp;
		// ファイルサイズ(bytesでなく、2048バイトごとに加算されるイメージ)
		private long			m_fileSize;
		// エラー情報は外部とやり取りするためにクラスを用意するが、delegateの情報をもつ大元を引き継ぐ
		public CErrorDetail		m_pError;
		// 中断検知/進捗/完了通知用delegateとのやりとり用クラス
		protected CNotice				m_notice;
		//
		protected byte[]			m_buf;
		//
		
		//--------------------------- 抽象メソッド  CFile	-------------------

		//========================================================================
		// ; Name        : Open
		// ; Function    : ファイルを開く。IsOpen() が真になる。
		// ; Parameter   :
		//				fileName	ファイル名
		// ; Return      :
		//				成功なら true, 失敗なら false
		// ; Globals       :
		//                m_fs : FileStream
		// ; Update      :
		//            a) Date   : 2007/05/21
		//               Content: ユーザー中断への対応を追加
		//========================================================================
		[return: MarshalAs(UnmanagedType.U1)]
		public abstract bool Open(string fileName);
		//
		//========================================================================
		// ; Name        : IsOpen
		// ; Function    :	ファイルが開いているかチェック
		// ; Parameter   :
		//				データの受け渡しで使用する引数(なし)
		// ; Return      :
		//				Bool以外なし . IsOpen() の値　( true/false )
		// ; Globals       :
		//                m_fs : FileStream
		// ; Update      :
		// ; Note			:なし
		//========================================================================
		[return: MarshalAs(UnmanagedType.U1)]
		public abstract bool IsOpen();
		//
		//========================================================================
		// ; Name        : Close
		// ; Function    : ファイルを閉じる
		// ; Parameter   :
		//				データの受け渡しで使用する引数(なし)
		// ; Return      :
		//				成功なら true, 失敗なら false
		// ; Globals       :
		//                m_fs : FileStream
		// ; Update      :
		//            a) Date   : 2007/05/21
		//               Content: マップファイル作成中断メソッド対応で追加
		// 	        b) Date   : 2007/05/30
		//               Content: XMLファイル作成中断メソッド対応で追加
		// ; Note        : IsOpen()の値もリセットすること
		//========================================================================
		[return: MarshalAs(UnmanagedType.U1)]
		public abstract bool Close();
		//
		//========================================================================
		// ; Name        : Write
		// ; Function    : ファイルにデータを書き込む
		// ; Parameter   :
		//				size	書き込みサイズ
		// ; Return      :
		//				成功なら true, 失敗なら false
		// ; Globals       :
		//                m_fs : FileStream
		// ; Update      :
		//            a) Date   : 2007/05/23
		//               Content: ユーザー中断への対応を追加
		// ; Note        :
		//========================================================================
		[return: MarshalAs(UnmanagedType.U1)]
		public abstract bool Write(int size);
		//
		//========================================================================
		// ; Name        : Write
		// ; Function    : ファイルにデータを書き込む
		// ; Parameter   :
		//				bufの内容を書き出す。この引数はサイズのみ判別
		// ; Return      :
		//				成功なら true, 失敗なら false
		// ; Globals       :
		//                m_fs : FileStream
		// ; Update      :
		//            a) Date   : 2007/05/21
		//               Content: ユーザー中断への対応を追加
		// ; Note        :
		//========================================================================
		[return: MarshalAs(UnmanagedType.U1)]
		public abstract bool Write(byte[] buf);
		//
		//========================================================================
		// ; Name        : InitBuffer
		// ; Function    : バッファの初期化を行う
		// ; Parameter   :
		//				size	    初期化サイズ
		// ; Return      :
		//				成功なら true, 失敗なら false
		// ; Update      :
		// ; Note        :
		//========================================================================
		[return: MarshalAs(UnmanagedType.U1)]
		public abstract bool InitBuffer(int size);
		//
		//---------------------------	外部へのI/F		-----------------------

		//
		public long		Bp
		{
			// Byte offset of the next write; the writer advances it by the size of each successful
			// write.
			get{return m_bp;}
			set{m_bp = value;}
		}
		//
		public long		FileSize
		{
			// Total expected size in bytes. Together with Bp it gives progress in 2048-byte
			// sectors.
			get{return m_fileSize;}
			set{m_fileSize = value;}
		}
		//
		public byte[]	Buf
		{
			// Subclasses may replace this array in InitBuffer, so callers should read Buf again
			// after InitBuffer rather than keep an old reference.
			get{return m_buf;}
		}
		//
		//========================================================================
		// ; Name        : SetError
		// ; Function    : CErrorDetailのオブジェクトをセット
		// ; Parameter   :
		//						pError	CErrorDetailのオブジェクト
		// ; Return      : なし
		// ; Constrain   :
		//========================================================================
		public virtual void SetError(CErrorDetail pError)
		{
			// Must be set before any write or open failure, because the writer records failures
			// through this object without a null check.
			m_pError = pError;
		}
		//
		//========================================================================
		// ; Name        : SetNotice
		// ; Function    : CNoticeのオブジェクトをセット
		// ; Parameter   :
		//						notice	CNoticeのオブジェクト
		// ; Return      : なし
		// ; Constrain   :
		//========================================================================
		public virtual void SetNotice(CNotice notice)
		{
			// Optional: when null, the writer skips the abort check and progress reports.
			m_notice = notice;
		}
		//
	}
}
