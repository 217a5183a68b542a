/*
 * Writes an ExtentStartPoint.ifo file into a given folder: a fixed 16-byte header, then one 32-bit
 * start SPN for each extent of the given allocation file. The constructor takes the folder and the
 * file. MakeInfo checks them, opens or truncates the output, writes the header and the entries,
 * and closes the writer on every path before it returns. Failures are not thrown. SetErrorMsg
 * records them in ErrorStr and CmnErrCode and MakeInfo returns false, so callers read those
 * properties after a false result.
 */
using System;
using System.IO;
using MuxCommon;
using FSCommon;

namespace FileAllocator
{
	/// <summary>
	/// 2D/3Dクリップで使用する ExtentStartPoint.ifo ファイルの出力処理を行うクラス
	/// </summary>
	internal class CExtentStartPointInfo
	{
		#region Private Member Variables

			/// <summary>
			/// Name of the output file, combined with the folder passed to the constructor.
			/// </summary>
			private const string FILE_EXT_START_POINT = "ExtentStartPoint.ifo";
			/// <summary>
			/// Seven bytes that start the header; MakeInfo writes exactly 7 bytes from this array.
			/// </summary>
			private  byte[] FILE_SYMBOL = new byte[]{0x24, 0x42, 0x44, 0x52, 0x4f, 0x4d, 0x41};
			private  byte FILE_TYPE = 0x1f;
			/// <summary>
			/// BinaryWriter writes a UInt16 least significant byte first, so this value lands in
			/// the file as 0x00 then 0x01.
			/// </summary>
			private  UInt16 FILE_VERSION = 0x0100;

			private String m_strimfFolder = "";
			private String m_path;
			private String m_errorStr;
			/// <summary>
			/// Starts as E_OK; any other value after MakeInfo means a step failed, and MakeInfo's
			/// final result is taken from it.
			/// </summary>
			private MuxCommon.MuxStatusCode m_cmnErrCode;

			private FSCommon.CAllocationFile m_pFile;

			public String Path{
				get {
					return m_path;
				}
				set {
					m_path = value;
				}
			}
			public string ErrorStr{
				get {
					return m_errorStr;
				}
				set {
					m_errorStr = value;
				}
			}
			public MuxCommon.MuxStatusCode CmnErrCode{
				get {
					return m_cmnErrCode;
				}
				set {
					m_cmnErrCode = value;
				}
			}
		#endregion

		// ********************************************************************
		// *
		// *	FUNCTION: CExtentStartPointconstructor	
		// *
		// *	PARAMETERS:	引数1 strimfFolder MUXing対象フォルダ
		// *             引数2 pFile MUXing対象ファイル
		// *
		// *	RETURN VALUES: なし
		// * 
		// * ********************************************************************
		public CExtentStartPointInfo(String strimfFolder, FSCommon.CAllocationFile pFile)
		{
			m_strimfFolder = strimfFolder;
			m_pFile = pFile;
			m_errorStr = "";
			m_cmnErrCode = MuxCommon.MuxStatusCode.E_OK;
		}

		// ********************************************************************
		// *
		// *	FUNCTION: ExtentStartPointの取得処理	
		// *
		// *	PARAMETERS:	なし
		// *
		// *	RETURN VALUES: true 成功
		// * 
		// * ********************************************************************
		public bool MakeInfo()
		{
			string msg = null;
			// An empty folder or a missing allocation file is a caller error, so it is reported as
			// E_PROGRAM rather than E_FILE.
			if ((m_strimfFolder == "") || (m_pFile == null))
			{
				SetErrorMsg(MuxCommon.MuxStatusCode.E_PROGRAM, "Can't make the ExtentStartPoint.ifo file.");
				return false;
			}

			// The folder must already exist, because MakeInfo never creates it.
			if (Directory.Exists(m_strimfFolder) == false)
			{
				msg = String.Format("The folder of the same name already exists. File={0}", m_strimfFolder);
				SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
				return false;
			}

			String path = System.IO.Path.Combine(m_strimfFolder, FILE_EXT_START_POINT);
			FileStream fs = null;
			BinaryWriter writer = null;

			try
			{
				FileInfo fi;

				try
				{
					fi = new FileInfo(path);
					// An existing file is opened with Truncate so its old contents are dropped
					// before writing; otherwise CreateNew creates it.
					if (fi.Exists)
					{
						fs = new FileStream(path, FileMode.Truncate);
					}
					else
					{
						fs = new FileStream(path, FileMode.CreateNew);
					}
					writer = new BinaryWriter(fs);
				}
				catch (Exception e)
				{
					msg = String.Format("Open error. {0}. {1}", path, e.Message);
					SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
					// Returning inside the try still runs the finally block, which closes the
					// writer if one was made.
					return false;
				}

				byte [] tmp;
				UInt32 u4SPN;
				try
				{
					//ヘッダ部を書き込む
					tmp = new byte[6];
					// Six zero bytes pad the header after the symbol, type and version: 7 + 1 + 2
					// + 6 = 16 bytes.
					for (int i = 0; i < 6; i++)
					{
						tmp[i] = 0x00;
					}

					writer.Write(FILE_SYMBOL, 0, 7);
					writer.Write(FILE_TYPE);
					writer.Write(FILE_VERSION);
					writer.Write(tmp, 0, 6);
					tmp = null;

					// Entries follow in extent index order at 4 bytes each, so a file with 3
					// extents comes to 16 + 3 × 4 = 28 bytes.
					int nExtCount = m_pFile.NumOfExtents;
					FSCommon.CExtent ext;

					//エクステントの先頭SPNを書き込む
					for (int i = 0; i < nExtCount; i++)
					{
						ext = m_pFile.GetExtent(i);

						// Each extent's SPN is passed through CIMFBase.CVT_ENDIAN32 before the
						// write, because BinaryWriter always writes a UInt32 least significant
						// byte first.
						u4SPN = FSCommon.CIMFBase.CVT_ENDIAN32(ext.SPN);
						writer.Write(u4SPN);
					}
				}
				catch (Exception e)
				{
					msg = String.Format("Failed in writing the ExtentStartPoint.ifo file. {0}. {1}", path, e.Message);
					SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
					return false;
				}
			}
			finally
			{
				// Closing the BinaryWriter also closes the FileStream it wraps, which flushes the
				// written bytes to the file.
				if (writer != null)
				{
					try
					{
						writer.Close();
						writer = null;
					}
					catch (Exception e)
					{
						// A close failure is recorded only when no earlier error is set, so the
						// first error stays in ErrorStr.
						if (m_cmnErrCode == MuxCommon.MuxStatusCode.E_OK)
						{
							msg = String.Format("Failed in closing the ExtentStartPoint.ifo file. {0}. {1}", path, e.Message);
							SetErrorMsg(MuxCommon.MuxStatusCode.E_FILE, msg);
						}
					}
				}
				if (fs != null)
				{
					fs = null;
				}
			}
			// Reached only when no earlier return ran; a close failure caught in finally still
			// makes the result false here.
			if (m_cmnErrCode != MuxCommon.MuxStatusCode.E_OK)
			{
				return false;
			}
			return true;
		}

		// ********************************************************************
		// *
		// *	FUNCTION: エラー情報の設定処理	
		// *
		// *	PARAMETERS: cmnErrCode  エラーコード
		// *              msg        エラーメッセージ
		// * ********************************************************************
		private void SetErrorMsg(MuxCommon.MuxStatusCode cmnErrCode, String msg)
		{
			// Overwrites both fields, so only the most recent error is kept.
			m_cmnErrCode = cmnErrCode;
			m_errorStr = msg;
		}
	}
}
