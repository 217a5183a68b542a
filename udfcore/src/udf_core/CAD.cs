using System;
using MuxBase;

namespace udf_core
{
	//========================================================================
	// ; Member        : CAD
	// ; Description   :
	//						UDF Structure の、Allocation Descriptor を表す構造体の
	//						クラスの基底クラス
	// ; Data Member    :
	//              m_ByteSize		: 構造体のバイトサイズ
	//				Bits
	//              ExtentLength 	
	// ; Method        :
	//
	//
	// ; Caution       :
	//========================================================================
	public abstract class CAD : CTable
	{
		/// <summary>
		/// Size on disc of the descriptor in bytes; subclasses set it, and Copy and Write advance
		/// by it.
		/// </summary>
		private UInt16	m_ByteSize;
		/// <summary>
		/// Bits holds flags that are ORed in already shifted; only the top two bits of the 32-bit
		/// length word are meant for them.
		/// </summary>
		private int		m_Bits;
		//
		//	 Bitsは上位２bitsをlengthとして解釈するかどうかのflag
		//	 Lengthは実際にLengthを入れようと思えば入る setできるようにしておく
		//	setするときにBitsが何かが大事になる
		//
		uint			m_ExtentLength;
		//
		//========================================================================
		// ; Name        : コンストラクタ
		// ; Function    : クラスの初期化
		// ; Parameter   :
		//				データの受け渡しで使用する引数(なし)
		// ; Return      :
		//				状態を保持するデータ(なし)
		//========================================================================
		public CAD()
		{
			m_ByteSize	= 0;
			m_Bits		= 0;
		}
		//
		//========================================================================
		// ; Name        : ByteSize
		// ; Function    : ByteSizeメンバの取得
		// ; Parameter   :
		//				データの受け渡しで使用する引数(なし)
		// ; Return      :
		//				ByteSizeメンバ
		//========================================================================
		public UInt16 ByteSize
		{
			set
			{
				m_ByteSize = value;
			}
			get
			{
				return m_ByteSize;
			}
		}
		//
		//========================================================================
		// ; Name        : Bits
		// ; Function    : Bitsメンバの取得
		// ; Parameter   :
		//				データの受け渡しで使用する引数(なし)
		// ; Return      :
		//				Bitsメンバ
		//========================================================================
		public int Bits
		{
			set
			{
				m_Bits = value;
			}
			get
			{
				return m_Bits;
			}
		}
		//
		//========================================================================
		// ; Name        : ExtentLength
		// ; Function    : ExtentLengthメンバの取得
		// ; Parameter   :
		//				データの受け渡しで使用する引数(なし)
		// ; Return      :
		//				ExtentLengthメンバ
		//========================================================================
		public uint ExtentLength
		{
			set
			{
				m_ExtentLength = value;
			}
			get
			{
				return m_ExtentLength;
			}
		}
		//
		//========================================================================
		// ; Name        : GetExtentLength
		// ; Function    : ExtentLengthメンバ　および Bitsメンバの取得
		// ; Parameter   :
		//				データの受け渡しで使用する引数(なし)
		// ; Return      :
		//				ExtentLengthメンバ　および Bitsメンバ
		//========================================================================
		public virtual uint GetExtentLength()
		{
			// The length keeps its low 30 bits. For Bits = 0x40000000 and length 0x800, the result
			// is 0x40000800. Bits is not masked, so any low bits set in it would corrupt the
			// length.
			return (((uint)Bits)	| ( ExtentLength & 0x3FFFFFFF ));
		}
		//
		///////////////////////////////////////////////////////////////////////////
		//以下はC/C++にはない
		///////////////////////////////////////////////////////////////////////////
		//
		//========================================================================
		// ; Name        : Copy
		// ; Function    : 
		// ; Parameter   :
		//						（I ) buf : 出力バッファ
		//						（I/O) bp  : 管理番号
		// ; Return      : なし
		// ; Constrain   : 
		//========================================================================
		public unsafe abstract void	Copy(byte[] buf, uint* bp);
		//
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public abstract override bool Write(CFile file);
	}
}
