using System;
using System.Security.Policy;
using System.Runtime.InteropServices;
using MuxBase;
using MuxCommon;

namespace udf_core
{
	//========================================================================
	// ; Member        : CTable
	// ; Description   :
	//						UDF Structure クラスの基底クラス
	//						pTag() などの、Disc上の構造体サイズよりも大きいデータを
	//						再度読み込む可能性がある場合、検知する
	// ; Data Member    :  
	//              m_lsn	: LSN
	//              m_size	: TagLocation
	// ; Method        :  
	//
	//
	// ; Caution       :  
	//========================================================================
	public abstract class CTable
	{
		// 構造体の場所
		private	uint			m_lsn;
		
		// 構造体のサイズ
		// マルチセクタにも対応するため使い方変更
		private	uint			m_size;
		//
		//========================================================================
		// ; Name        : コンストラクタ
		// ; Function    : クラスの初期化
		// ; Parameter   :
		//				データの受け渡しで使用する引数(なし)
		// ; Return      :
		//				状態を保持するデータ(なし)
		//========================================================================
		public CTable()
		{
			m_lsn 	= 0;
			// The default size is 1, not 0; per the class note, the size counts sectors rather
			// than bytes.
			m_size	= 1;
		}
		//
		//========================================================================
		// ; Name        : Write
		// ; Function    : 入力ファイルへUDF構造体を書き出す
		// ; Parameter   :
		//						（I ) file  : 出力ファイル
		// ; Return      : 成功なら true, 失敗なら false
		// ; Constrain   : 全Writeメソッドで同じようにつくればいいので、Structure.csに文書化
		//========================================================================
		[return: MarshalAs(UnmanagedType.U1)]
		public abstract bool Write( CFile file );
		//
		//========================================================================
		// ; Name        : LSN
		// ; Function    : LSNメンバの取得
		// ; Parameter   :
		//				データの受け渡しで使用する引数(なし)
		// ; Return      :
		//				LSNメンバ
		//========================================================================
		public uint LSN
		{
			set
			{
				m_lsn = value;
			}
			get
			{
				return m_lsn;
			}
		}
		//
		//========================================================================
		// ; Name        : Size
		// ; Function    : Sizeメンバの取得
		// ; Parameter   :
		//				データの受け渡しで使用する引数(なし)
		// ; Return      :
		//				Sizeメンバ
		//========================================================================
		public uint Size
		{
			set
			{
				m_size = value;
			}
			get
			{
				return m_size;
			}
		}
		//
		///////////////////////////////////////////////////////////////////////////
		//以下はC/C++にはない
		///////////////////////////////////////////////////////////////////////////
		//
		//========================================================================
		// ; Name        : Swap16
		// ; Function    : 入力バッファに指定の管理番号に値を書きだす
		// ; Parameter   :
		//						（I ) buf   : 出力バッファ
		//						（I ) bp    : 管理番号
		//						（I ) value : 入力値
		// ; Return      : なし
		//========================================================================
		public virtual void Swap16(byte[] buf, uint bp, UInt16 value)
		{
			// Writes the value little-endian: 0x1234 becomes bytes 34 12. The caller must leave 2
			// bytes of room at bp.
			buf[bp]		= (byte)value; 
			buf[bp + 1]	= (byte)(value >> 8);
		}
		//
		//========================================================================
		// ; Name        : Swap32
		// ; Function    : 入力バッファに指定の管理番号に値を書きだす
		// ; Parameter   :
		//						（I ) buf   : 出力バッファ
		//						（I ) bp    : 管理番号
		//						（I ) value : 入力値
		// ; Return      : なし
		//========================================================================
		public virtual void Swap32(byte[] buf, uint bp, uint value)
		{
			// Little-endian: 0x11223344 becomes bytes 44 33 22 11.
			buf[bp]		= (byte)value; 
			buf[bp + 1]	= (byte)(value >> 8);
			buf[bp + 2]	= (byte)(value >> 16);
			buf[bp + 3]	= (byte)(value >> 24);
		}
		//
		//========================================================================
		// ; Name        : Swap64
		// ; Function    : 入力バッファに指定の管理番号に値を書きだす
		// ; Parameter   :
		//						（I ) buf   : 出力バッファ
		//						（I ) bp    : 管理番号
		//						（I ) value : 入力値
		// ; Return      : なし
		//========================================================================
		public virtual void Swap64(byte[] buf, uint bp, UInt64 value)
		{
			// Little-endian, 8 bytes from bp upward.
			buf[bp]		= (byte)value; 
			buf[bp + 1]	= (byte)(value >> 8);
			buf[bp + 2]	= (byte)(value >> 16);
			buf[bp + 3]	= (byte)(value >> 24);
			buf[bp + 4]	= (byte)(value >> 32);
			buf[bp + 5]	= (byte)(value >> 40);
			buf[bp + 6]	= (byte)(value >> 48);
			buf[bp + 7]	= (byte)(value >> 56);
		}
		//
		//========================================================================
		// ; Name        : CopyString
		// ; Function    : 入力バッファに指定の管理番号に文字列を書きだす
		// ; Parameter   :
		//						（I ) buf    : 出力バッファ
		//						（I ) bp     : 管理番号
		//						（I ) str    : 入力文字列
		//						（I ) length : 入力文字列長
		// ; Return      : なし
		//========================================================================
		public virtual unsafe void CopyString(byte[] buf, uint bp, string str, int length)
		{
			
			// 文字列がnullならコピーしない。
			if(str == null)
			{
				return;
			}
			
			// 書き込みサイズが大きい場合は指定文字列長までをコピーする。
			if(str.Length < length)
			{
				// Copies at most length bytes and never pads; bytes past the string in the field
				// are left as they were.
				length	= str.Length;
			}
			
			// 文字列を１バイトずつコピー
			int	   i;
			sbyte* f_ptr;
			
			// char*経由、unicode 対応版
			System.IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(str);
			f_ptr = (sbyte*)ip.ToPointer();
			for(i = 0; i < length; i++)
			{
				buf[bp + i]	= (byte)f_ptr[i];
			}
			System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
		}
		//
		//========================================================================
		// ; Name        : CopyDstring
		// ; Function    : 入力バッファに指定の管理番号に文字列を書きだす
		// ; Parameter   :
		//						（I ) buf    : 出力バッファ
		//						（I ) bp     : 管理番号
		//						（I ) str    : 入力文字列
		//						（I ) length : 入力文字列長
		// ; Return      : なし
		//========================================================================
		public virtual unsafe void CopyDstring(byte[] buf, uint bp, string str, byte length)
		{
			// 文字列がnullならコピーしない。
			if(str == null)
			{
				return;
			}
			
			int i;
			int nLength = str.Length;
			// The field takes length bytes: one leading byte, up to length - 2 characters, and a
			// trailing count byte. For length 32, at most 30 characters are copied.
			if(length - 2 < nLength)
			{
				nLength = length - 2;
			}
			
			// 文字列を１バイトずつコピー
			sbyte* pPtr;

			// char*経由、unicode 対応版
			System.IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(str);
			pPtr = (sbyte*)ip.ToPointer();

				// 値を存在閉めるために１文字分ズラす
				buf[bp]		= 8;
				for(i = 0; i < nLength; i++)
				{
					buf[bp + i + 1]	= (byte)pPtr[i];
				}
				// 格納した文字数＋１を最後のバイトに格納
				// NULL分の１btyeと、認識符分の１byteを加算
				buf[bp + length - 1]	= (byte)(nLength + 1);
			System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
		}
		//
		//========================================================================
		// ; Name        : CopyEntityID
		// ; Function    : 入力バッファに指定の管理番号に文字列を書きだす
		// ; Parameter   :
		//						（I ) buf      : 出力バッファ
		//						（I ) bp       : 管理番号
		//						（I ) id       : 入力ソースID
		//						（I ) idSize   : 入力ソースIDサイズ
		//						（I ) sffix    : 入力ソースIDサフィックス
		//						（I ) sffixSize: 入力ソースIDサフィックスサイズ
		// ; Return      : なし
		//========================================================================
		public virtual unsafe void CopyEntityID(byte[] buf, uint bp, byte* id, int idSize, byte[] sffix, int sffixSize)
		{
			// idがNULLならコピーしない。
			if(id == null)
			{
				return;
			}
			
			int i;
			
			// 書き込みサイズが大きい場合は最大値までをコピーする。
			int length = idSize;
			// The identifier bytes sit at offsets 1 to 23 after a zero flags byte. The suffix
			// starts at offset 24, so the whole field is 32 bytes.
			if(23 < length)
			{
				length = 23;
			}
			
			buf[bp] = 0;
			// エンティティIDを１バイトずつコピー
			for(i = 0; i < length; i++)
			{
				buf[bp + i + 1] = id[i];
			}
			
			// 書き込みサイズが大きい場合は最大値までをコピーする。
			length	= sffixSize;
			if(8 < length)
			{
				length	= 8;
			}
			
			// エンティティIDサフィックスを１バイトずつコピー
			for(i = 0; i < length; i++)
			{
				// sffix must hold at least the clamped length, or this throws IndexOutOfRange.
				buf[bp + 24 + i]	= sffix[i];
			}
		}
		//
		//========================================================================
		// ; Name        : CopyEntityID
		// ; Function    : 入力バッファに指定の管理番号に文字列と文字列サフィックスを書きだす
		// ; Parameter   :
		//						（I ) buf      : 出力バッファ
		//						（I ) bp       : 管理番号
		//						（I ) id       : 入力ソースID
		//						（I ) sffix    : 入力ソースIDサフィックス
		//						（I ) sffixSize: 入力ソースIDサフィックスサイズ
		// ; Return      : なし
		//========================================================================	
		public virtual unsafe void CopyEntityID(byte[] buf, uint bp, string id, byte[] sffix, int sffixSize)
		{
			// idがNULLならコピーしない。
			if(id == null)
			{
				return;
			}
			
			int i;
			
			// 書き込みサイズが大きい場合は最大値までをコピーする。
			int length = id.Length;
			// Truncates by characters before the ANSI conversion, with the same 23-byte limit as
			// the pointer overload.
			if(23 < length)
			{
				length = 23;
			}
			// 文字列を１バイトずつコピー
			sbyte* pPtr;

			// char*経由、unicode 対応版
			System.IntPtr ip = System.Runtime.InteropServices.Marshal.StringToHGlobalAnsi(id);
			pPtr = (sbyte*)ip.ToPointer();
				
				// エンティティIDを１バイトずつコピー
				buf[bp] = 0;	
				for(i = 0; i < length; i++)
				{
					buf[bp + i + 1]	= (byte)pPtr[i];
				}
			System.Runtime.InteropServices.Marshal.FreeHGlobal(ip);
		
			// 書き込みサイズが大きい場合は最大値までをコピーする。
			length	= sffixSize;
			if(8 < length)
			{
				length	= 8;
			}
			
			// エンティティIDサフィックスを１バイトずつコピー
			for(i = 0; i < length; i++)
			{
				buf[bp + 24 + i]	= sffix[i];
			}
		}
		//
		//========================================================================
		// ; Name        : CopyTimestamp
		// ; Function    : 入力バッファに指定の管理番号にDateTimeをUDF日付形式に直して書き込む
		// ; Parameter   :
		//						（I ) buf      : 出力バッファ
		//						（I ) bp       : 管理番号
		//						（I ) dt       : 入力DateTime
		// ; Return      : なし
		//========================================================================
		public virtual void CopyTimestamp(byte[] buf, uint bp, ref DateTime dt)
		{
			UInt16		TimeZone	= 0;
			
			// タイムゾーン変換
			System.TimeZone zone = null;
			zone = System.TimeZone.CurrentTimeZone;
			TimeSpan span = zone.GetUtcOffset(dt);
			// Offset in minutes, kept to 12 bits in the first two bytes; 0x10 in the high nibble
			// marks local time. For UTC+9 the offset is 540 = 0x21C, giving bytes 1C 12.
			TimeZone       = (UInt16)((UInt32)(span.TotalMinutes) & 0xFFFF);
			buf[bp + 0]	= (byte)  TimeZone;
			buf[bp + 1]	= (byte)((((byte)(TimeZone >> 8) & 0x07) | 0x10));
			// TimeZoneを算出した結果が負だったら
			if(0 > span.TotalMinutes)
			{
				// A negative offset sets bit 0x08, the sign bit of the 12-bit two's-complement
				// offset, which the & 0x07 mask dropped.
				buf[bp + 1]	|= (0x08);
			}
			//
			// 時刻変換
			Swap16(buf, bp + 2, (UInt16)dt.Year);
			buf[bp +  4]	= (byte)dt.Month;
			buf[bp +  5]	= (byte)dt.Day;
			buf[bp +  6]	= (byte)dt.Hour;
			buf[bp +  7]	= (byte)dt.Minute;
			buf[bp +  8]	= (byte)dt.Second;
			// Hundreds_Of_MicroSeconds はありえないのですべてのファイル・ディレクトリで０固定
			buf[bp +  9]	= (byte)0x00;
			// Microseconds,Hundreds_Of_MicroSeconds はありえないのですべてのファイル・ディレクトリで０固定
			buf[bp + 10]	= (byte)0x00;
			// Together with the previous two bytes, sub-second fields are always zero.
			buf[bp + 11]	= (byte)0x00;
			//
		}
		//
		//========================================================================
		// ; Name        : CopyICBTag
		// ; Function    : 入力バッファに指定の管理番号にICBTyg情報を書きだす
		// ; Parameter   :
		//						（I ) buf        : 出力バッファ
		//						（I ) bp         : 管理番号
		//						（I ) FileType   : ファイルの種類情報
		//						（I ) Flegs      : フラグの状態
		// ; Return      : なし
		//========================================================================
		public virtual void CopyICBTag(byte[] buf, uint bp, byte FileType, UInt16 Flags)
		{
			Swap32(buf, bp +  0,   0);	// PriorRecordedNumberOfDirectEntries　規格で不用の場合に０
			Swap16(buf, bp +  4,   4);	// StrategyType 4：階層形で扱う
			Swap16(buf, bp +  8,   1);	// NumberOfEntries  常に１
			// Only the fields written here change; other ICB tag bytes keep whatever the buffer
			// held, so clear the buffer first.
			buf[bp + 11]	= FileType;
			Swap16(buf, bp + 18, Flags);
		}
		//
		//========================================================================
		// ; Name        : CopyLogicalVolumeHeaderDescriptor
		// ; Function    :
		// ; Parameter   :
		//						（I ) buf      : 出力バッファ
		//						（I ) bp       : 管理番号
		//						（I ) UniqueID : UDF情報
		// ; Return      : なし
		//========================================================================
		public virtual void CopyLogicalVolumeHeaderDescriptor(byte[] buf, uint bp, UInt64 UniqueID)
		{
			Swap64(buf,bp,UniqueID);
		}
		//
		//========================================================================
		// ; Name        : GetDomainIdentifierSuffix
		// ; Function    : 入力ソースIDサフィックスを書きだす
		// ; Parameter   :
		//						（I ) sffix     : 入力ソースIDサフィックス
		//						（I ) sffixSize : 入力ソースIDサフィックスサイズ
		// ; Return      : なし
		//========================================================================
		public virtual void GetDomainIdentifierSuffix(byte[] sffix, int sffixSize)
		{
			// The suffix array must have at least 8 bytes or nothing is written; only the first
			// bytes are set, and the rest keep their earlier contents.
			if(8 > sffixSize)
			{
				return;
			}
			
			// ソースIDサフィックスを書きだす
			sffix[0] = 0x50;
			sffix[1] = 0x02;
			sffix[2] = 0x00;
		}
		//
		//========================================================================
		// ; Name        : GetUDFIdentifierSuffix
		// ; Function    : 入力ソースIDサフィックスを書きだす
		// ; Parameter   :
		//						（I ) sffix     : 入力ソースIDサフィックス
		//						（I ) sffixSize : 入力ソースIDサフィックスサイズ
		// ; Return      : なし
		//========================================================================
		public virtual void GetUDFIdentifierSuffix(byte[] sffix, int sffixSize)
		{
			// Same 8-byte minimum as the domain suffix.
			if(8 > sffixSize)
			{
				return;
			}
			
			// 入力ソースIDサフィックスを書きだす
			sffix[0] = 0x50;
			sffix[1] = 0x02;
			sffix[2] = 0x00;
			sffix[3] = 0x00;
		}
		//
		//========================================================================
		// ; Name        : GetImplementationIdentifierSuffix
		// ; Function    :  入力ソースIDサフィックスを書きだす
		// ; Parameter   :
		//						（I ) sffix     : 入力ソースIDサフィックス
		//						（I ) sffixSize : 入力ソースIDサフィックスサイズ
		// ; Return      : なし
		//========================================================================
		public virtual void GetImplementationIdentifierSuffix(byte[] sffix, int sffixSize)
		{
			// Same 8-byte minimum; only the first two bytes are cleared.
			if(8 > sffixSize)
			{
				return;
			}
			
			// 入力ソースIDサフィックスを書きだす
			sffix[0] = 0x00;
			sffix[1] = 0;
		}
		//
		//========================================================================
		// ; Name        : GetApplicationIdentifierSuffix
		// ; Function    :
		// ; Parameter   :
		//						（I ) sffix     : 入力ソースIDサフィックス
		//						（I ) sffixSize : 入力ソースIDサフィックスサイズ
		// ; Return      : なし
		//========================================================================
		public virtual void GetApplicationIdentifierSuffix(byte[] sffix, int sffixSize)
		{
			// なし
		}
	}
}
