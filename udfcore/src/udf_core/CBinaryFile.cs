using System;
using System.IO;
using System.Runtime.InteropServices;
using MuxCommon;
using MuxBase.FS;

namespace udf_core
{
	//========================================================================
	// ; Member        : CBinaryFile
	// ; Description   :
	//                      ファイルの書き込みを行うクラス
	// ; Data Member    :
	//              m_fs : FileStream
	//              m_bw : BinaryWriter
	//              bp   : 現ファイルポインタ
	//              m_buf   : 書き込み用のバッファ
	// ; Method        :
	//
	// ; Caution       :
	//========================================================================
	public class CBinaryFile : CFile
	{
		private FileStream			m_fs;
		private BinaryWriter		m_bw;
		//
		//========================================================================
		// ; Name        : コンストラクタ
		// ; Function    : クラスの初期化
		// ; Parameter   :
		//				データの受け渡しで使用する引数(なし)
		// ; Return      :
		//				状態を保持するデータ(なし)
		// ; Globals        :
		//                m_fs : File Stream
		//                m_bw : Binary Writer
		//========================================================================
		public CBinaryFile()
		{
			m_fs = null;
			m_bw = null;
			
			// 書き込み用バッファ 2MB
			m_buf = new byte[ 2*1024*1024 ];
		}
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
		// Update      :
		//            a) Date   : 2007/05/23
		//               Content: ユーザー中断への対応を追加
		//========================================================================
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(int size)
		{
			// Writes the first size bytes of the shared buffer, which the caller fills after
			// InitBuffer.
			return Write(m_buf, size);
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(byte[] buf)
		{
			return Write(buf, buf.Length);
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		private bool Write(byte[] buf, int size)
		{
			Exception pException = null;
			
			// Returns false without recording an error when Open has not succeeded.
			if(null == m_bw)
			{
				return( false );
			}
			else if(m_notice != null && true == m_notice.IsAborted())
			{
				// 機能設計書5.10
				// ファイル作成中断通知をm_notice.IsAborted()でチェックして、
				// trueであればファイルクローズし（後略）
				m_pError.SetErrorList(CErrorDetail.FSBuilderErrorCode.STS_CREATE_FILE_ABORTED, this);
				// m_fs is non-null here because m_bw is only set after m_fs is created. The abort
				// is reported before any bytes are written.
				m_pError.SetErrorInfo(MuxStatusCode.ERROR_STATE_CREATE_FILE_ABORTED, m_pError.GetErrorList(), -1, m_fs.Name);
				
				return false;
			}
			
			try
			{
				m_bw.Write(buf, 0, size);
			}
			catch(Exception e)
			{
				pException = e;
				m_pError.SetErrorList(CErrorDetail.FSBuilderErrorCode.STS_FILE_WRITE_FAIL, this, pException.Message);
				m_pError.SetErrorInfo(MuxStatusCode.ERROR_STATE_FILE_WRITE_FAIL, m_pError.GetErrorList(), -1, m_fs.Name);
				return false;
			}
			
			// Advanced only after a successful write, so after a failure Bp still points at the
			// start of the failed block.
			Bp += size;	// ファイルポインタを進める
			
			//前に進んだ分、m_notice.ProgressNotice()呼び出しとnotice設定
			if(m_notice != null)
			{
				// Progress is in whole 2048-byte sectors. Bp = 5000 and FileSize = 10240 report 2
				// of 5. The cast to uint truncates sector counts above uint.MaxValue.
				uint a = (uint)(Bp/CDescriptorTag.SECTOR);
				uint b = (uint)(FileSize/CDescriptorTag.SECTOR);
				m_notice.ProgressNotice(a, b);
			}
			return( true );
		}
			
		//
		//========================================================================
		// ; Name        : Open
		// ; Function    : ファイルを開く
		// ; Parameter   :
		//				fileName	ファイル名
		// ; Return      :
		//				成功なら true, 失敗なら false
		// ; Globals        :
		//                m_fs : File Stream
		//                m_bw : Binary Writer
		// Update      :
		//            a) Date   : 2007/05/21
		//               Content: ユーザー中断への対応を追加
		// 	        b) Date   : 2007/05/31
		//               Content: try-catch 文の追加
		//========================================================================

    
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Open(string fileName)
		{
			Exception pException = null;
			try
			{
				// Creates or truncates the file, with the same 2 MiB stream buffer size as the
				// write buffer.
				m_fs = File.Create(fileName, 2*1024*1024);
				m_bw = new BinaryWriter(m_fs);
			}
			catch(Exception e)
			{
				pException = e;
				m_pError.SetExceptionError( this, pException.Message );
				m_pError.SetErrorInfo(MuxStatusCode.ERROR_STATE_FILE_WRITE_FAIL, m_pError.GetErrorList(), -1, fileName);
						
				return false;
			}
			return( true );
		}
		//
		//========================================================================
		// ; Name        : IsOpen
		// ; Function    : ファイルが現在オープンされているか検知する
		// ; Parameter   :
		//				データの受け渡しで使用する引数(なし)
		// ; Return      : ファイルがオープンされているなら true,
		//												            else false.
		// ; Globals        :
		//                m_fs : File Stream
		//========================================================================
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool IsOpen()
		{
			// True means only that a stream was created and not yet closed; m_bw is not checked.
			if(null == m_fs)
			{
				return false;
			}
			return( true );
		}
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
		//            a) Date   : 2007/05/23
		//               Content: ファイル中断への対応を追加
		// ; Note        :
		//========================================================================
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Close()
		{
			if(null != m_fs)
			{
				// Closing the stream flushes its data; m_bw is left set, so a later Write would
				// reach the closed stream and fail with STS_FILE_WRITE_FAIL.
				m_fs.Close();
				m_fs = null;
			}
			return( true );
		}
		//
		//========================================================================
		// ; Name        : InitBuffer
		// ; Function    : バッファの初期化を行う
		// ; Parameter   :
		//				size		初期化サイズ
		// ; Return      :
		//				成功なら true, 失敗なら false
		// ; Globals       :
		//                   buf : byte[]
		//========================================================================
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool InitBuffer(int size)
		{
			Exception pException = null;
			
			try
			{
				// A buffer already large enough is reused; only a larger request allocates.
				if(null != m_buf
					&& m_buf.Length < size)
				{
					// 2048の倍数に合わせる
					size = (((size + CDescriptorTag.SECTOR -1)/CDescriptorTag.SECTOR)*CDescriptorTag.SECTOR);
					m_buf = new byte[ size ];
				}
				// Clears only the first size bytes, so bytes beyond the requested size keep
				// earlier contents. A negative size throws and is reported as a write failure.
				Array.Clear(m_buf, 0, size);
			}
			catch(Exception e)
			{
				pException = e;
				m_pError.SetErrorList(CErrorDetail.FSBuilderErrorCode.STS_FILE_WRITE_FAIL, this, pException.Message);
				m_pError.SetErrorInfo(MuxStatusCode.ERROR_STATE_FILE_WRITE_FAIL, m_pError.GetErrorList(), -1, m_fs.Name);
				
				return false;
			}
			return( true );
		}
	}
}
