using System;
using System.Diagnostics;
using System.Security.Policy;
using System.IO.IsolatedStorage;
using MuxBase;
using MuxCommon;

namespace udf_core
{
	//========================================================================
	// ; Member          : CErrorDetail
	// ; Description     :
	//						エラー内容等を出力するクラス
	//
	// ; Data Member    :
	//						m_pDetail : string
	//							エラーに関する詳細
	// ; Method          :
	//		CErrorDetail( MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD )
	//						pED:エラー通知用デリゲート
	//
	//		void SetError( FSBuilderErrorCode  code, string Detail )
	//						code:これから発生するエラー, Detail:エラーに関する詳細
	//
	//		void SetError(FSBuilderErrorCode code)
	//						code:これから発生するエラー
	//
	//
	//
	// ; Caution         :
	//
	//========================================================================
	public partial class CErrorDetail : MuxBase.CMuxBase
	{
		/// <summary>
		/// Holds the description text from the table for the last code set, with the caller's
		/// detail appended after " --- " when one was given.
		/// </summary>
		private string					m_pDetail;				// エラーに関する詳細
		private FSBuilderErrorCode		m_eErrorCode;			// FSBuilderErrorCode
		//
		// エラーコードとメッセージを handling するためのテーブル(vuxstatus.hから持ってきた)
		public struct ErrorDescription
		{
			//	エラーコードから対応する文字列を返すテーブル
			public FSBuilderErrorCode code;
			public string Message;
		}

		public enum FSBuilderErrorCode
		{
			// ネイティブのstatusの定義を踏襲。
			// FSBuilderErrorCode_NONE以外の値を実際に設定する場合
			// SetError(code,Detail)を利用して設定すること。
			STS_NUM							= 15,  // エラーコード数	15

			/// <summary>
			/// The numeric values double as the int returned by GetLastError, so renumbering
			/// changes what callers receive.
			/// </summary>
			STS_UNKNOWN						= 14,  // 想定外のエラー	14
			STS_EXCEPTION					= 13,  // 例外発生			13
			STS_CREATE_FILE_ABORTED			= 12,  // ファイル作成中断	12
			STS_FILE_NOT_CREATE				= 11,  // ファイルの作成が未作成 11
			STS_FILE_WRITE_FAIL				= 10,  // ファイルへの書き込みに失敗したときに発生	10
			STS_FILE_OPEN_FAIL				= 9,   // ファイルオープン失敗	9
			STS_HASH_INIT_FAIL				= 8,   // ハッシュファイル初期化失敗時に発生	
			STS_HASH_CREATE_FAIL			= 7,   // ハッシュファイル作成失敗時に発生	
			STS_INVALID_UDF_XML				= 6,   // UDF関連XMLが不正(存在しない）	
			STS_INVALID_UID_MAPPING_DATA_LENGTH	= 5,   // Mapping FileのUID Mapping Data のサイズが	
			STS_INVALID_METADATA_LENGTH		= 4,  // METADATA FILEのサイズが不正		4
			STS_INVALID_POINTER				= 3,  // ポインタが不正 				3
			STS_UN_INIT						= 2,  // 初期化されていない ここからに該当するもの  2
			STS_INIT_DONE					= 1,  // 初期化成功					1
			STS_NONE						= 0,  // エラーなし
		}
		//--------------------------------------------------------------------
		// 例外メッセージ群を常駐させるためのテーブル
		ErrorDescription [] m_DescTable;

		//
		// 便宜上、常には見せないメッセージなどのために、
		//  テーブル要素の末尾に空き要素を用意しているので、
		//  そのような要素を使用しないために、実数を要素にもつ。
		uint		m_DescTableCnt;

		private string  m_pClassName;
		private string  m_pMethodName;
		//
		//========================================================================
		// ; Name        : CErrorDetail
		// ; Function    : コンストラクタ。
		// ; Parameter   :
		//                 (I ) ED : エラー通知用デリゲート
		//                 (I ) WD : warning通知用デリゲート
		// ; Return      : なし
		// ; Constrain   :
		//========================================================================
		public CErrorDetail(MuxBase.ErrorDelegate pED,MuxBase.WarningDelegate pWD):base(pED,pWD)
		{
			// Until an error is set, GetLastErrorDescription returns null and GetLastError returns
			// 0.
			m_pDetail = null;
			m_eErrorCode = FSBuilderErrorCode.STS_NONE;
			//
			// DescriptionTableに値を設定する
			InitDescTable();
		}
		//
		
		//========================================================================
		// ; Name        : SetError
		// ; Function    : エラーに関する詳細をメンバに設定する
		// ; Parameter   :
		//                 (I ) code   : これから発生するエラー
		//                 (I ) Detail : エラーに関する詳細
		// ; Return      : なし
		// ; Constrain   :
		//========================================================================
		public void SetError( FSBuilderErrorCode code, string Detail)
		{
			// Reset first, so a code absent from the table leaves the state at STS_NONE instead of
			// keeping the previous error code.
			m_eErrorCode = FSBuilderErrorCode.STS_NONE;

			// Only the first m_DescTableCnt entries are searched; spare entries at the end of the
			// table are never matched. If a code appears twice, the last match wins.
			for( uint i=0; i<m_DescTableCnt; i++ ){
				if( m_DescTable[i].code == code ){
					//
					// DescriptionTableからメッセージを探してきて設定。
					// ( public メンバにすることで、ほかクラスから設定可にしてもよい）
					m_pDetail = (string)m_DescTable[i].Message;
					//
					// エラーコードも設定しておく
					m_eErrorCode = code;
				}
			}
			// An unknown code keeps the previous m_pDetail and does not append the caller's
			// detail.
			if( m_eErrorCode == FSBuilderErrorCode.STS_NONE ){
				_DbgTrace("Error Not Found\n");
			}else{
				//
				//　細かい状況を連結し、詳細とする。
				m_pDetail += " --- ";
				// A null Detail appends nothing, so the text ends with " --- ".
				m_pDetail += Detail;
				_DbgTrace("ERROR(from CErrorDetail):",m_pDetail);
			}
		}
		//
		//========================================================================
		// ; Name        : SetError
		// ; Function    : エラーに関する詳細をメンバに設定する
		// ; Parameter   :
		//                 (I ) code   : これから発生するエラー
		// ; Return      : なし
		// ; Constrain   :
		//========================================================================
		public void SetError( FSBuilderErrorCode code )
		{
			// Same lookup as the two-argument overload, without appending any detail text.
			m_eErrorCode = FSBuilderErrorCode.STS_NONE;

			for( uint i=0; i<m_DescTableCnt; i++ ){
				if( m_DescTable[i].code == code ){
					//
					// DescriptionTableからメッセージを探してきて設定。
					// ( public メンバにすることで、ほかクラスから設定可にしてもよい）
					m_pDetail = (string)m_DescTable[i].Message;
					//
					// エラーコードも設定しておく
					m_eErrorCode = code;
				}
			}
			if( m_eErrorCode == FSBuilderErrorCode.STS_NONE ){
				_DbgTrace("Error Not Found\n");
			}else{
				_DbgTrace("ERROR(from CErrorDetail):",m_pDetail);
			}
		}
		//
		//========================================================================
		// ; Name        : SetExceptionError
		// ; Function    : エラーに関する詳細をメンバに設定する
		// ; Parameter   :
		//                 (I ) pObj : エラーが発生したオブジェクトのポインタ
		//                 (I ) pStr : エラーに関する詳細
		// ; Return      : なし
		// ; Constrain   :
		//========================================================================
		public void SetExceptionError(Object pObj,string pException)
		{
			StackTrace pStack	= null;
		
			// Bypasses the description table: the exception message becomes the whole detail text.
			m_eErrorCode		= FSBuilderErrorCode.STS_EXCEPTION;
			m_pDetail			= pException;
			
			// Error発生箇所に関する情報
			if(pObj != null)
			{
				m_pClassName	= pObj.GetType().Name;
				// Frame 0 is this method, so frame 1 is the method that called it. That caller is
				// recorded, not the method where the exception was thrown.
				pStack			= new StackTrace();
				// Class and method names are only overwritten when pObj is given, so a null pObj
				// leaves the names from an earlier error in place.
				if(pStack.FrameCount >= 2)
				{
					m_pMethodName	= pStack.GetFrame(1).GetMethod().Name;
				}
			}
			
			
			_DbgTrace("ERROR(from CErrorDetail):",m_pDetail);
		}
		
		//----------------------------------------------------------------------
		// ; Name          : SetExceptionError
		// ; Description   : エラーに関する詳細をメンバに設定する(object obj 無し）
		// ; Function Detail :
		//----------------------------------------------------------------------
		//========================================================================
		// ; Name        : SetExceptionError
		// ; Function    : エラーに関する詳細をメンバに設定する
		// ; Parameter   :
		//                 (I ) pStr : エラーに関する詳細
		// ; Return      : なし
		// ; Constrain   :
		//========================================================================
		public void SetExceptionError(string pException)
		{	
			// Class and method names are left unchanged, so GetErrorList may still show the
			// location of an earlier error.
			m_eErrorCode		= FSBuilderErrorCode.STS_EXCEPTION;
			m_pDetail			= pException;
			
			_DbgTrace("ERROR(from CErrorDetail):",m_pDetail);
		}
		//
		//========================================================================
		// ; Name        : GetLastErrorDescription
		// ; Function    : エラーに関する詳細を返す
		// ; Parameter   : なし
		// ; Return      : エラーに関する詳細
		// ; Constrain   :
		//========================================================================
		public string GetLastErrorDescription()
		{
			string  str		= m_pDetail;
			return( str );
		}
		//
		//========================================================================
		// ; Name        : GetLastError
		// ; Function    : エラーコードを返す
		// ; Parameter   : なし
		// ; Return      : エラーコード
		// ; Constrain   :
		//========================================================================
		public int GetLastError()
		{
			// The value is the enum's own number, 0 when no error is set.
			int code		= (int)m_eErrorCode;
			return( code );
		}
		//
		//========================================================================
		// ; Name        : SetErrorList
		// ; Function    : 
		//                エラーがあったときに呼ばれ、さらに細かいエラー内容を設定する
		//                InitDescTable() にない部分を対象とするエラーが発生した
		//                 ときには、InitDescTable()に要素を追加すること
		// ; Parameter   :
		//                 (I ) code    : エラーコード
		//                 (I ) pObj    : エラー発生箇所を示すオブジェクト
		//                 (I ) pDetail : 細かいエラーメッセージ
		// ; Return      : なし
		// ; Constrain   :
		//========================================================================
		public void SetErrorList(FSBuilderErrorCode code, Object pObj, string pDetail)
		{
			StackTrace			pStack				= null;
			
			// Runs the table lookup first so the error code is set even when pObj is null.
			SetError(code, pDetail);
			
			// Error発生箇所に関する情報
			if(pObj != null)
			{
				m_pClassName	= pObj.GetType().Name;
				pStack			= new StackTrace();
				if(pStack.FrameCount >= 2)
				{
					m_pMethodName	= pStack.GetFrame(1).GetMethod().Name;
				}
				// With a non-null pObj, the table message and " --- " prefix built by SetError are
				// discarded and only the raw detail is kept.
				m_pDetail		= pDetail;
			}
		}
		
		//----------------------------------------------------------------------
		// ; Name          : SetErrorList
		// ; Description   : エラーリストのセット(printストリング引数なし）
		// ; Function Detail :
		//----------------------------------------------------------------------
		
		public void SetErrorList(FSBuilderErrorCode code, Object pObj)
		{
			StackTrace			pStack				= null;
			
			SetError(code);
			
			// Error発生箇所に関する情報
			if(pObj != null)
			{
				m_pClassName	= pObj.GetType().Name;
				pStack			= new StackTrace();
				if(pStack.FrameCount >= 2)
				{
					m_pMethodName	= pStack.GetFrame(1).GetMethod().Name;
				}
			}
		}
		//
		//========================================================================
		// ; Name        : GetErrorList
		// ; Function    : エラーリストを返す
		// ; Parameter   :
		// ; Return      :
		//                エラーリスト     
        //					[0]:固定文字列 "FS Component"
        //					[1]:クラス名
        //					[2]:メソッド名
        //					[3]:常に""
        //					[4]:常に""
        //					[5]:エラー詳細
		// ; Constrain   :
		//========================================================================
		public string[] GetErrorList()
		{
			string[] strlist = null;
			
			// Six slots with a fixed layout: 0 component, 1 class, 2 method, 3 and 4 always empty,
			// 5 detail.
			strlist = new string[6];
			
			for(int i = 0; i < strlist.Length; i++)
			{
				strlist[i] = "";
			}
			
			strlist[0]  = "FS Component";
			// Slots 1, 2 and 5 are null when no location or detail has been recorded, even though
			// the empty-string fill ran first.
			strlist[1]  = m_pClassName;
			strlist[2]  = m_pMethodName;
			strlist[5]  = m_pDetail;
			//
			return( strlist );
		}
		//
		//----------------------------------------------------------------------
		// ; Name          : _DbgTrace
		// ; Description   : ログ出力
		// ; Function Detail :
		//----------------------------------------------------------------------
		// デバッグ用Traceメソッド
		public void _DbgTrace(string pStr1, string pStr2)
		{
		}
		//
		//
		public void _DbgTrace(string pStr)
		{
		}
		//
		//
		//----------------------------------------------------------------------
		// ; Name          : Destroy
		// ; Description   : デストラクタ
		// ; Function Detail :
		//----------------------------------------------------------------------
		// デストラクタ代わりのメソッド
		public void Destroy()
		{
			// Only suppresses finalization; no other resources are released here.
			System.GC.SuppressFinalize( this );
		}
		//
	}
}
