using DBComp.dBparse;
using MuxBase;

namespace DBComp
{
    /// <summary>
    /// Class:CIMF_m2ts
    /// File in which reserved character described by rule of IMF is manage.
    /// </summary>
    class CIMF_m2ts : CIMFBase
    {
        #region [ Member variables ]
        IMFData_MSTSInfo m_data;

        // Is it already a read or not? 
        bool m_bIsRead;
        #endregion

        #region [ Constructor ]
        /// <summary>
        /// Constructor:CIMF_m2ts
        /// Initialization of member variables
        /// </summary>
        /// <param name="pPath">Path of m2ts.ifo</param>
        public CIMF_m2ts(string pPath) : base(FileType.FileType_m2tsifo, pPath, 0, 0)
        {
        }
        #endregion

        #region [ Method ]
        /// <summary>
        /// Method:Open
        /// File Open
        /// </summary>
        public override void Open()
        {
            openDB(m_pPath + "/m2ts.ifo");
        }

        /// <summary>
        /// Method:Close
        /// File Close
        /// </summary>
        public override void Close()
        {
            this.closeDB();
        }

        /// <summary>
        /// Reads the transport stream summary once: TS recording rate (u32), number of STC
        /// sequences (u8) and number of source packets (u32), big-endian after the header.
        /// </summary>
        public void ReadData(ref IMFData_MSTSInfo pData)
        {
            if (!m_bIsRead)
            {
                try
                {
                    Open();
                    byte[] rec = m_pBinReader.ReadBytes(9);
                    if (rec.Length < 9)
                    {
                        throw new System.IO.EndOfStreamException(m_pPath + "/m2ts.ifo");
                    }
                    m_data.uiTSRecRate = (uint)(rec[0] << 24 | rec[1] << 16 | rec[2] << 8 | rec[3]);
                    m_data.byNumSSQ = rec[4];
                    m_data.uiNumSourcePackets = (uint)(rec[5] << 24 | rec[6] << 16 | rec[7] << 8 | rec[8]);
                    m_bIsRead = true;
                }
                catch (MuxApplicationException)
                {
                    throw;
                }
                catch (System.Exception e)
                {
                    ThrowMuxErr(MuxCommon.MuxStatusCode.MUX_ST_FILE_ACCESS_ERROR, e.Message);
                }
                finally
                {
                    closeDB();
                }
            }
            pData = m_data;
        }

        #endregion
    }
}
