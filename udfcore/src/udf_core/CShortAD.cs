using MuxBase;

namespace udf_core
{
	//========================================================================
	// ; Member        : CShortAD
	// ; Description   :
	//						UDF Structure の、Short Allocation Descriptorを
	// 						表すクラス
	// ; Data Member    :
	//				m_ExtentPosition : Extent位置
	//				(ByteSize)       : 構造体のバイトサイズ
	//              (Bits)
	//              (ExtentLength) 	
	// ; Method        :
	//
	//
	// ; Caution       :
	//========================================================================
	public class CShortAD:CAD
	{
		//Extent の位置確定
		private uint m_ExtentPosition;
		//========================================================================
		// ; Name        : コンストラクタ
		// ; Function    : クラスの初期化
		// ; Parameter   :
		//				データの受け渡しで使用する引数(なし)
		// ; Return      :
		//				状態を保持するデータ(なし)
		//========================================================================
		public CShortAD()
		{
			// A short descriptor is 8 bytes: a 4-byte length word followed by a 4-byte position.
			ByteSize = 8;
		}
		//
		//========================================================================
		// ; Name        : ExtentPosition
		// ; Function    : ExtentPositionメンバの取得
		// ; Parameter   :
		//				データの受け渡しで使用する引数(なし)
		// ; Return      :
		//				ExtentPositionメンバ
		//========================================================================
		public uint ExtentPosition
		{
			set
			{
				m_ExtentPosition = value;
			}
			get
			{
				return m_ExtentPosition;
			}
		}
		//
		//========================================================================
		// ; Name        : Copy
		// ; Function    : メモリにShortAD情報を設定
		// ; Parameter   :
		//						（I ) buf : 出力バッファ
		//						（I/O) bp  : 管理番号
		// ; Return      : なし
		// ; Constrain   : 
		//========================================================================
		public unsafe override void Copy(byte[] buf, uint *bp)
		{
			Swap32(buf, *bp + 0, GetExtentLength() );
			Swap32(buf, *bp + 4, ExtentPosition);
			
			// バイト数だけポイントをずらす
			*bp	+= ByteSize;
		}
		//
		//========================================================================
		// ; Name        : Write
		// ; Function    : 入力ファイルへShortAD情報を書き出す
		// ; Parameter   :
		//						（I ) file : 出力ファイル
		// ; Return      : 成功なら true, 失敗なら false
		// ; Constrain   : 
		//========================================================================
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public override bool Write(CFile file)
		{
			// バッファを初期化
			if(!file.InitBuffer(ByteSize))
			{
				return false;
			}
			
			// Reads file.Buf after InitBuffer, because InitBuffer may replace the buffer.
			Swap32(file.Buf, 0, GetExtentLength() );
			Swap32(file.Buf, 4, ExtentPosition);
			
			// Writes exactly 8 bytes, not rounded up to a sector; the rounding only affects the
			// buffer allocation.
			return file.Write(ByteSize);
		}
	}
}
