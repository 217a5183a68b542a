/*
 * Computes the minimum seamless extent size in bytes for one allocation file, from its recording
 * rate, drive type, read width and layer flag. CalcMinSize goes through CalcMinSize_ATS. That
 * method checks the rate against a drive limit, looks up an access time and derives a rate from
 * the alignment data over the AU range set by SetTargetAU. It then applies the size formula, a
 * 500000-byte floor and rounding. Errors return -1 with a message in m_errorStr.
 */
using System;
using MuxBase;

namespace FileAllocator
{
	/// <summary>
	/// Seamless Extent Size Manager.
	/// </summary>
	class CSeamlessExtentSize
	{
		// 外部との連絡用。
		public FSCommon.CAllocationFile	m_file;	// ファイルオブジェクト
		public uint						m_nWidth;	// ファイルの読み込み幅
		public bool						m_bLayer;	// レイヤーフラグ
		public MuxBase.MuxDriveType		m_driveType;// ドライブのタイプ

		/// <summary>
		/// Both stay -1 until SetTargetAU; GetR_ext reads them as the inclusive AU range whose ATS
		/// span it measures.
		/// </summary>
		protected long			m_firstAU;	// 先頭AU番号
		protected long			m_lastAU;	// 最終AU番号

		public CImfAlignment	m_imfAln;	// アライメントファイルクラスオブジェクト

		/// <summary>
		/// Once non-empty, this makes both CalcMinSize variants return -1 without recomputing; only
		/// the constructor sets it to empty.
		/// </summary>
		public string	m_errorStr;	// エラーを記録。


		/// <summary>
		/// コンストラクタ。
		/// </summary>
		/// <param name="file">アロケートファイルクラス</param>
		/// <param name="nWidth">Extent の幅</param>
		/// <param name="bLayer">対象ファイルの種類フラグ（レイヤー）</param>
		public CSeamlessExtentSize(FSCommon.CAllocationFile file, uint nWidth, bool bLayer, MuxBase.MuxDriveType driveType)
		{
			m_file = file;
			m_nWidth = nWidth;
			m_bLayer = bLayer;
			m_driveType = driveType;

			m_imfAln = null;

			m_errorStr = "";
			m_firstAU = -1;
			m_lastAU = -1;
		}

		/// <summary>
		/// 対象 AU を指定する。m_firstAU < 0 / m_lastAU < 0 は指定不可。
		/// </summary>
		/// <param name="firstAU">先頭AU</param>
		/// <param name="lastAU">最終AU</param>
		public void SetTargetAU(long firstAU, long lastAU)
		{
			m_firstAU = firstAU;
			m_lastAU = lastAU;
		}

		/// <summary>
		/// Extent の最小サイズを参照する。
		/// </summary>
		/// <returns>最小 Extent Size</returns>
		public long CalcMinSize()
		{
			long exSize = -1;

			// Only the ATS-based variant is used here; CalcMinSize_TSRecRate is not reached
			// through this method.
			exSize = CalcMinSize_ATS();

			return exSize;
		}

		/// <summary>
		/// Extent の最小サイズを計算する。
		/// </summary>
		/// <returns>最小 Extent Size</returns>
		private long CalcMinSize_TSRecRate()
		{
			long exSize = 0;
			long TSRate = (long)m_file.RecRate * 8;
			long access_ms = (long) GetAccessTime();
			long span = 54000000;
			// エラー発生してたら何もしない。
			if (m_errorStr.Length > 0)
			{
				return -1;
			}

			// The BD-ROM drive type gets the lower rate ceiling and the smaller span; any other
			// drive type keeps the 48000000 ceiling and span 54000000.
			if(m_driveType==MuxBase.MuxDriveType.DRIVE_TYPE_BD_ROM)
			{
				//	BD-ROMで最大レートは28Mbps
				if(TSRate>28000000)
				{
					int tmp = (int)(TSRate/1000000);
					m_errorStr = string.Format("BD9 TS_Recording_Rate is larger than 28Mbps. ({0}Mbps)",tmp.ToString());	return -1;
				}
				//BD25、BD50の27MHz周波数のうち1ナイキストを確保すると
				//最大周波数は54MHzから0.27*2浮いた「54-0.54=53.46 -> 53.45」になる
				span = 33229999;
			}
			else
			{
				// Video Stream の最大レートをチェック。
				if (TSRate > 48000000)
				{
					int tmp = (int)(TSRate / 1000000);
					m_errorStr = string.Format("TS_Recording_Rate is larger than 48Mbps. ({0}Mbps)", tmp.ToString());
					return -1;
				}
			}

			// TSRecRate を取得できてなかったらエラー。
			if (TSRate <= 0)
			{
				m_errorStr = "Failed in the acquisition of TS_Recording_rate.";
				return -1;
			}

			// exSize = (access_ms × span / 8000) × (TSRate × 192) / (span × 188 − TSRate × 192);
			// the denominator shrinks as the rate rises, so higher rates need larger extents.
			long a = access_ms * span;
			double b = a / 8000.0;

			a = TSRate * 192;
			long c = span * 188 - TSRate * 192;
			double d = (double)a / (double)c;

			exSize = (long)(b * d);

			// Extent サイズが 0Byte だったらおかしい。
			if (exSize <= 0)
			{
				m_errorStr = "Failed in the acquisition of TS_Recording_rate.";
				return -1;
			}

			// Extent サイズの最小値判定。
			long MIN_EXTENT_SIZE = 500000;	// 500KByte
			if (exSize < MIN_EXTENT_SIZE)
			{
				exSize = MIN_EXTENT_SIZE;
			}

			// Rounds up to 2048-byte units, then to a multiple of 16 units for BD-ROM or 32
			// otherwise. The 500000-byte floor gives 245 units, which becomes 256 either way, i.e.
			// 524288 bytes.
			uint tmp_ex = (uint)(exSize / 2048);
			if (exSize % 2048 != 0)
			{
				tmp_ex++;
			}

			if(m_driveType==MuxBase.MuxDriveType.DRIVE_TYPE_BD_ROM) 
			{
				//ブロック数に切り上げ
				tmp_ex = ( (tmp_ex + 15)/16)*16;
			}
			else
			{
				//BD-FSでは、extentの最小単位は32AU
				tmp_ex = ( (tmp_ex + 31)/32)*32;
			}

			exSize = tmp_ex * 2048;

			return exSize;
		}

		/// <summary>
		/// Extent の最小サイズを計算する。
		/// </summary>
		/// <returns>最小 Extent Size</returns>
		private long CalcMinSize_ATS()
		{
			long exSize = 0;
			long TSRate = (long) m_file.RecRate * 8;
			long access_ms = (long) GetAccessTime();
			long span = 54000000;
			// エラー発生してたら何もしない。
			if (m_errorStr.Length > 0)
			{
				return -1;
			}


			if(m_driveType==MuxBase.MuxDriveType.DRIVE_TYPE_BD_ROM)
			{
				//	BD-ROMで最大レートは28Mbps
				if(TSRate>28000000)
				{
					int tmp = (int)(TSRate/1000000);
					m_errorStr = string.Format("BD9 TS_Recording_Rate is larger than 28Mbps. ({0}Mbps)",tmp.ToString());	return -1;
				}
				//BD25、BD50の27MHz周波数のうち1ナイキストを確保すると
				//最大周波数は54MHzから0.27*2浮いた「54-0.54=53.46 -> 53.45」になる
				span = 33229999;
			}
			else
			{
				// Video Stream の最大レートをチェック。
				if (TSRate > 48000000)
				{
					int tmp = (int)(TSRate / 1000000);
					m_errorStr = string.Format("TS_Recording_Rate is larger than 48Mbps. ({0}Mbps)", tmp.ToString());
					return -1;
				}
			}

			// TSRecRate を取得できてなかったらエラー。
			if (TSRate <= 0)
			{
				m_errorStr = "Failed in the acquisition of TS_Recording_rate.";
				return -1;
			}

			// GetR_ext opens and closes the alignment data itself. If the open fails, it returns 0
			// with m_errorStr set, and the close here releases the object that the failed open
			// left behind.
			ulong R_ext = GetR_ext();
			if (m_errorStr.Length > 0)
			{
				CloseAlignmentFile();
				return -1;
			}

			double a = access_ms * span / 8000.0;
			// Same shape as the rate-based formula, but with R_ext in place of TSRate and the
			// product rounded up with Math.Ceiling.
			double b = (double)((ulong)(R_ext * 192)) / (double)((ulong)(span * 188 - (long)(R_ext * 192)));

			exSize = (long)Math.Ceiling(a * b);


			// Extent サイズが 0Byte だったらおかしい。
			if (exSize <= 0)
			{
				m_errorStr = "Failed in the calculation of the minimum extent size.";
				CloseAlignmentFile();
				return -1;
			}

			// Extent サイズの最小値判定。
			long MIN_EXTENT_SIZE = 500000;	// 500KByte
			if (exSize < MIN_EXTENT_SIZE)
			{
				exSize = MIN_EXTENT_SIZE;
			}

			uint tmp_ex = (uint)(exSize / 2048);
			if (exSize % 2048 != 0)
			{
				tmp_ex++;
			}

			// Rounds the unit count up to a multiple of 3: the 500000-byte floor gives 245 units,
			// which is raised to 246, so 503808 bytes.
			tmp_ex = (tmp_ex + 2) / 3 * 3;
			exSize = tmp_ex * 2048;

			return exSize;
		}

		/// <summary>
		/// WIDTH と LAYER から ATeT を求める。
		/// </summary>
		/// <returns></returns>
		private uint GetAccessTime()
		{
			uint ATeT = 0;
			if(m_driveType==MuxBase.MuxDriveType.DRIVE_TYPE_BD_ROM)
			{
				//BD-ROM
				ATeT = GetAccessTimeBD9();
			}
			else
			{
				//BDFS
				ATeT = GetAccessTimeBD25_50();
			}

			return ATeT;
		}

		/// <summary>
		/// WIDTH と LAYER から ATeT を求める。
		/// </summary>
		/// <returns></returns>
		private uint GetAccessTimeBD25_50()
		{

			uint ATeT = 0;
			uint dflt3 = 20;


			uint tc = 360;

			// The layered table adds a fixed 360 and both tables add 20 at the end. Layered width
			// 8000 gives 210+360+20 = 590; single-layer width 50000 gives 650+20 = 670.
			if (m_bLayer) // Layered Seamless
			{
				if (m_nWidth <= 5000)
				{
					ATeT = 179;
				}
				else if (m_nWidth <= 10000)
				{
					ATeT = 210;
				}
				else if (m_nWidth <= 20000)
				{
					ATeT = 270;
				}
				else if (m_nWidth <= 40000)
				{
					ATeT = 330;
				}
				else
				{
					ATeT = 330;
				}
				ATeT += tc;			//360ms: AV SYNC の誤差
			}
			else if (m_bLayer == false)	// SingleLayer Seamless
			{
				if (m_nWidth <= 5000)
				{
					ATeT = 179;
				}
				else if (m_nWidth <= 10000)
				{
					ATeT = 210;
				}
				else if (m_nWidth <= 20000)
				{
					ATeT = 270;
				}
				else if (m_nWidth <= 40000)
				{
					ATeT = 330;
				}
				else if (m_nWidth <= 640000)
				{
					ATeT = 650;
				}
				else
				{
					ATeT = 650;
				}
			}

			ATeT += dflt3;
			
			return ATeT;
		}

		/// <summary>
		/// WIDTH と LAYER から ATeT を求める。
		/// </summary>
		/// <returns></returns>
		private uint GetAccessTimeBD9()
		{

			uint ATeT = 0;
			uint dflt3 = 16;

			uint tc = 360;

			// Same lookup with smaller width thresholds and 16 added at the end; layered width
			// 1500 gives 210+360+16 = 586.
			if (m_bLayer) // Layered Seamless
			{
				if (m_nWidth <= 1000)
				{
					ATeT = 179;
				}
				else if (m_nWidth <= 2000)
				{
					ATeT = 210;
				}
				else if (m_nWidth <= 4000)
				{
					ATeT = 270;
				}
				else if (m_nWidth <= 8000)
				{
					ATeT = 330;
				}
				else
				{
					ATeT = 330;
				}
				ATeT += tc;			//360ms: AV SYNC の誤差

			}
			else if (m_bLayer == false)	// SingleLayer Seamless
			{
				if (m_nWidth <= 1000)
				{
					ATeT = 179;
				}
				else if (m_nWidth <= 2000)
				{
					ATeT = 210;
				}
				else if (m_nWidth <= 4000)
				{
					ATeT = 270;
				}
				else if (m_nWidth <= 8000)
				{
					ATeT = 330;
				}
				else if (m_nWidth <= 128000)
				{
					ATeT = 650;
				}
				else
				{
					ATeT = 650;
				}
			}
			ATeT += dflt3;
			return ATeT;
		}

		/// <summary>
		/// アライメントファイルオープン。
		/// </summary>
		/// <returns>true:成功</returns>
		private bool OpenAlignmentFile()
		{
			// The new CImfAlignment is stored before Open is tried, so m_imfAln is non-null even
			// when opening fails and CloseAlignmentFile can release it.
			m_imfAln = new CImfAlignment();
			bool bRet = m_imfAln.Open(m_file.ImfFolder);
			if (bRet == false)
			{
				m_errorStr = m_imfAln.ErrorString;
			}

			return bRet;
		}

		/// <summary>
		/// アライメントファイルクローズ。
		/// </summary>
		private void CloseAlignmentFile()
		{
			if (m_imfAln != null)
			{
				m_imfAln.Close();
				m_imfAln = null;
			}
		}

		private ulong GetR_ext()
		{
			if (OpenAlignmentFile() == false)
			{
				return 0;
			}

			ulong R_ext = 0;
			ulong R_byte = m_file.RecRate * 8;

			ulong start_ATS = GetATS_Start();
			ulong end_ATS = GetATS_End();

			// Each AU counts as 32 over the inclusive range: first AU 10 and last AU 19 give 10
			// AUs, so 320.
			ulong length_ATS = (ulong)((m_lastAU - m_firstAU + 1) * 32);

			
			if (m_errorStr.Length == 0)
			{
				// R_ext is length_ATS × 188 × 8 divided by (the ATS span / 27000000 + 1504 /
				// R_byte), rounded up.
				ulong a = length_ATS * 188 * 8;
				double b = (end_ATS - start_ATS) / 27000000.0;
				double c = (1504.0 / R_byte);
				double d = b + c;

				R_ext = (ulong) Math.Ceiling((double)(a / d));
			}

			// Closed on every path that opened it, so each call reopens the data from ImfFolder.
			CloseAlignmentFile();
			return (R_ext);
		}

		/// <summary>
		/// 指定部分の開始 ATC を参照する。
		/// </summary>
		/// <returns></returns>
		private ulong GetATS_Start()
		{
			return (m_imfAln.GetStartATSByAU(m_firstAU));
		}

		/// <summary>
		/// 指定部分の終了 ATC を参照する。
		/// </summary>
		/// <returns></returns>
		private ulong GetATS_End()
		{
			return (m_imfAln.GetEndATSByAU(m_lastAU));
		}
	}
}
