/*
 * Loads the extent start SPN list from ExtentStartPoint.ifo under the base path. The FileInfo
 * built in the constructor answers both Exists and GetSize. ReadData uses them to set
 * SPN_extent_start to null when the file is missing. Otherwise it checks the size, opens the file,
 * reads byte-reversed 32-bit values after a skip and closes the file again.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace DBComp.dBparse
{
    internal class CIMF_extentStartPoint : CIMFBase
    {
        string m_pFileName;
        FileInfo m_nFileInfo;

        public CIMF_extentStartPoint(string pPath) : base(FileType.FileType_extentStartPoint, pPath, 0, 0)
        {
            string wFileName = string.Format("{0}/ExtentStartPoint.ifo", m_pPath); 
            m_pFileName = wFileName;
            // FileInfo caches its state on first access, so Exists and GetSize report the file as
            // it was at that point.
            m_nFileInfo = new FileInfo(wFileName);
        }/*CIMF_extentStartPoint()  */
        
        public override void Open()
        {
            openDB(m_pFileName);
        }
        /*Open()  */
public bool Exists()
        {
            return(m_nFileInfo.Exists);
        }
        /*Exists()  */
public override void Close()
        {
            closeDB();
        }
        /*Close()  */
        public void ReadData(ref IMFData_extentStartPoint pData)
        {
            if (Exists())
            {  
                // The size minus 16 must be a multiple of 4. A size of 12 gives -4, which passes,
                // and the loop then runs zero times.
                if (((GetSize() - 16) % 4) != 0)
                {
                    base.ThrowMuxErr(MuxCommon.MuxStatusCode.DBPARSE_ERR_FILE_OPEN, "ExtentStartPoint.ifo is invalid format.");
                }
                try
                {
                   
                    Open();

                    // Skips 6 bytes from wherever openDB leaves the stream. A file of 16 + 4n
                    // bytes therefore has 6 + 4n bytes consumed and 10 left unread.
                    m_pStream.Seek(6, SeekOrigin.Current);
                    uint wSPN;
                    List<uint> wList = new List<uint>();

                    long wCnt = (GetSize() - 16) / 4;
                    for (int i = 0; i < wCnt; ++i)
                    {
                        wSPN = m_pBinReader.ReadUInt32();

                        // Reverses the four bytes of the little-endian value BinaryReader returns,
                        // giving the big-endian reading. File bytes 00 00 01 2C read as 0x2C010000
                        // and become 0x12C (300).
                        wSPN = (((((wSPN & 0x00FF0000) | (wSPN >> 16)) >> 8) | (((wSPN & 0x0000FF00) | (wSPN << 16)) << 8)));
                      
                        wList.Add(wSPN);
                    }

                    pData.SPN_extent_start = wList;
                    closeDB();
                }
                catch (MuxBase.MuxApplicationException e)
                {
                    throw e;
                }
                catch (Exception e)
                {
                    closeDB();
                    if (e.GetType().Equals(typeof(System.IO.FileNotFoundException)) ||
                        e.GetType().Equals(typeof(System.IO.DirectoryNotFoundException)) ||
                        e.GetType().Equals(typeof(System.IO.IOException)) ||
                        e.GetType().Equals(typeof(System.UnauthorizedAccessException)) ||
                        e.GetType().Equals(typeof(System.ArgumentException)) ||
                        e.GetType().Equals(typeof(System.NotSupportedException)))
                        ThrowMuxErr(MuxCommon.MuxStatusCode.DBPARSE_ERR_FILE_OPEN, e.Message);
                    else if (e.GetType().Equals(typeof(System.Xml.XmlException)))
                        ThrowMuxErr(MuxCommon.MuxStatusCode.DBPARSE_ERR_XML_OPEN, e.Message);
                    else if (e.GetType().Equals(typeof(MuxBase.MuxApplicationException)))
                        throw e;
                    else
                        ThrowMuxErr(MuxCommon.MuxStatusCode.DBPARSE_ERR_IMF_OPEN, e.Message);
                }
            }
            else
            {   // 該当ファイルが存在せず

                // A null list marks a missing file, unlike a present file with no entries, which
                // yields an empty list.
                pData.SPN_extent_start = null;
            }
            return;
        }
        /*ReadData()  */

        public long GetSize()
        {
            return(m_nFileInfo.Length);
        }
        /*GetSize()  */
    }
}
