using System;
using System.Xml;
using System.Xml.Schema;
using MuxBase;
using DBComp.dBparse;

namespace DBComp
{
    /// <summary>
    /// Class:CIMF_sequence
    /// File in which reserved character described by rule of IMF is manage.
    /// </summary>
    class CIMF_sequence : CIMFBase
    {
        // Constractor
        /// <summary>
        /// Constructor:CIMF_sequence
        /// Initialization of member variables
        /// </summary>
        /// <param name="pPath">Root path</param>
        /// <param name="bySTC_id">Id of SSQ directory</param>
        public CIMF_sequence(string pPath, byte bySTC_id)
            : base(FileType.FileType_seqifo, pPath, bySTC_id, 0x1A)
        {
        }

        // Method(public)
        /// <summary>
        /// Method:Open
        /// File Open
        /// </summary>
        public override void Open()
        {
            // The STC id is written in decimal, so id 3 gives "SSQ3".
            openDB(m_pPath + "/SSQ" + m_bySTC_id + "/sequence.ifo");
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
        /// Method:ReadData
        /// Read Data from a file and store the data
        /// </summary>
        /// <param name="pData">Structure to store data</param>
        public void ReadData(ref IMFData_SeqInfo pData)
        {
            try
            {
                Open();

                // The return value is ignored, so a short file leaves the rest of the record
                // zeroed or from the previous read.
                m_pBinReader.Read(m_recBuff, 0, m_uiRecordSize);

                // The file is closed before decoding; convert reads only from m_recBuff.
                closeDB();

                convert(ref pData);
            }
            catch (MuxApplicationException mae)
            {
                throw mae;
            }
            catch (System.Exception e)
            {
                closeDB();
                MuxCommon.MuxStatusCode nStatus;
                if ((e.GetType() == typeof(System.IO.FileNotFoundException)) ||
                        (e.GetType() == typeof(System.IO.DirectoryNotFoundException)) ||
                        (e.GetType() == typeof(System.IO.IOException)) ||
                        (e.GetType() == typeof(System.UnauthorizedAccessException)) ||
                        (e.GetType() == typeof(System.ArgumentException)) ||
                        (e.GetType() == typeof(System.NotSupportedException)))
                {
                    nStatus = MuxCommon.MuxStatusCode.MUX_ST_FILE_ACCESS_ERROR;
                }
                else if (e.GetType() == typeof(System.Xml.XmlException))
                {
                    nStatus = MuxCommon.MuxStatusCode.MUX_ST_INVALID_PARAMETER;
                }
                else if (e.GetType() == typeof(MuxBase.MuxApplicationException))
                {
                    // This branch never runs, because MuxApplicationException is already caught
                    // above.
                    throw e;
                }
                else
                {
                    nStatus = MuxCommon.MuxStatusCode.MUX_ST_IMF_INTERNAL_ERROR;
                }
                ThrowMuxErr(nStatus, e.Message);
            }
        }

        /// <summary>
        /// Method:convert
        /// Arrange the value acquired from the file
        /// </summary>
        /// <param name="pData">Structure to stordata</param>
        private void convert(ref IMFData_SeqInfo pData)
        {
            ulong start_bit;
            // Fields are decoded from the top bit down: 16+32+33+9+33+9+33+33 = 198 of the 208
            // bits.
            start_bit = (ulong)(m_uiRecordSize * 8 - 1);
            pData.uiPCR_PID = (ushort)get_bit(start_bit, 16);
            start_bit -= 16;
            pData.uiSPN_STC_start = (uint)get_bit(start_bit, 32);
            start_bit -= 32;
            pData.uiFirstSTC_base = get_bit(start_bit, 33);
            start_bit -= 33;
            pData.uiFirstSTC_extension = (ushort)get_bit(start_bit, 9);
            start_bit -= 9;
            pData.uiLastSTC_base = get_bit(start_bit, 33);
            start_bit -= 33;
            pData.uiLastSTC_extension = (ushort)get_bit(start_bit, 9);
            start_bit -= 9;
            pData.uiVideoStartPtm = get_bit(start_bit, 33);
            pData.uiVideoEndPtm = get_bit(start_bit - 33, 33);
        }
    }
}
