using System;
using MuxBase;
using DBComp.dBparse;
using System.IO;

namespace DBComp
{
    /// <summary>
    /// Base for readers of fixed-size binary records. m_recBuff holds one record, and get_bit
    /// extracts fields from it.
    /// </summary>
    abstract class CIMFBase : MuxNotice
    {
        #region [ Member variables ]

        FileType m_fileType;
        byte[] m_readBuff;
        ushort m_uiCurrBuffP;
        ushort m_uiBuffDataSize;
        protected System.IO.FileStream m_pStream;
        protected System.IO.BinaryReader m_pBinReader;
        protected System.IO.StreamReader m_pTxtReader;
        protected string m_pPath;
        protected byte m_bySTC_id;
        protected ushort m_uiRecordSize;		// 1 header size (bytes)
        protected byte[] m_recBuff;

        #endregion

        //------------------------------------------------------------------
        // public:methods
        //------------------------------------------------------------------
        #region [ Method : public ]
        
        abstract public void Open();
        abstract public void Close();

        public void Dispose()
        {
            closeDB();
        }
        #endregion
        #region [ Constructor ]
        /// <summary>
        /// Constructor:CIMFBase
        /// Initialization of member variables
        /// </summary>
        /// <param name="fileType">file type</param>
        /// <param name="pPath">file path</param>
        /// <param name="bySTC_id">Id of SSQ directory</param>
        /// <param name="uiRecordSize">size of header</param>
        public CIMFBase(FileType fileType, string pPath, byte bySTC_id, ushort uiRecordSize)
        {
            m_fileType = fileType;	// structure ptr
            m_pPath = pPath;	// file path
            m_bySTC_id = bySTC_id;	// for SSQ id
            m_uiRecordSize = uiRecordSize;	// header length
            // A record size of zero means no record buffer, so readRecord and get_bit cannot be
            // used.
            if (uiRecordSize != 0)
            {
                m_recBuff = new byte[uiRecordSize];	// header buffer pointer
            }
            // Only CPI files get the 4096-byte staging buffer that readRecord fills in chunks.
            if (fileType == FileType.FileType_cpi)
            {
                m_readBuff = new byte[4096];
            }
        }
        #endregion
        
        //------------------------------------------------------------------
        // protected:methods
        //------------------------------------------------------------------

        #region [ openDB ]
        /// <summary>
        /// Method:openDB
        /// File open
        /// </summary>
        /// <param name="pFileName">filename including path</param>
        protected void openDB(string pFileName)
        {
            try
            {
                // A CPI list is read as text; every other type is read as binary.
                if (m_fileType != FileType.FileType_cpilist)
                {
                    m_pStream = new FileStream(pFileName, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                    
                    m_pBinReader = new System.IO.BinaryReader(m_pStream);
                    
                    // Reading starts at byte offset 0xA; the first ten bytes are skipped.
                    m_pStream.Seek(0xA, System.IO.SeekOrigin.Begin);
                }
                else
                {
                    m_pTxtReader = new System.IO.StreamReader(pFileName);
                }
            }
            catch (MuxApplicationException mae)
            {
                throw mae;
            }
            catch (System.Exception e)
            {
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
                else
                {
                    nStatus = MuxCommon.MuxStatusCode.MUX_ST_IMF_INTERNAL_ERROR;
                }
                ThrowMuxErr(nStatus, e.Message);
            }
        }
        #endregion
        #region [ closeDB ]
        /// <summary>
        /// Method:closeDB
        /// Close file
        /// </summary>
        protected void closeDB()
        {
            if (m_fileType != FileType.FileType_cpilist)
            {
                if (m_pBinReader != null)
                {
                    m_pBinReader.Close();
                    m_pStream.Close();
                }
            }
            else
            {
                if (m_pTxtReader != null)
                {
                    m_pTxtReader.Close();
                }
            }
        }
        #endregion
        #region [ readRecord ]
        /// <summary>
        /// Method:readRecord
        /// Read header data from file to buffer
        /// </summary>
        /// <returns>remaining size to buffer raeding</returns>
        protected ushort readRecord()
        {
            // Copies one record into m_recBuff, taking more data from the file whenever the
            // staging buffer runs short. Returns the number of bytes copied; less than
            // m_uiRecordSize means the file ended.
            int lengthTmp, bufferSessionRemains, bufferPointer, dataPosition;

            dataPosition = 0;									
            lengthTmp = m_uiRecordSize;								
            bufferPointer = m_uiCurrBuffP;								
            bufferSessionRemains = (m_uiBuffDataSize - m_uiCurrBuffP);

            // Just within the buffer area session 
            while (bufferSessionRemains < lengthTmp)						
            {											
                // Data are returned to buffer
                Array.Copy(m_readBuff, bufferPointer, m_recBuff, dataPosition, bufferSessionRemains);	

                // Buffer pointer initialize
                m_uiCurrBuffP= 0;	
                
                // Data return to hold length New 
                lengthTmp -= bufferSessionRemains;	

                // Buffer read for a position of a new session 
                dataPosition += bufferSessionRemains;	
                
                // The request size buffer read 
                m_uiBuffDataSize = (ushort)m_pBinReader.Read(m_readBuff, 0, m_uiRecordSize);
                if (m_uiBuffDataSize == 0)
                {
                    // Since it is pile data end, return. 
                    return (ushort)(m_uiRecordSize - lengthTmp);
                }
                bufferPointer = m_uiCurrBuffP;		// Buffer pointer set up 
                bufferSessionRemains = (m_uiBuffDataSize - m_uiCurrBuffP);	// Remains setup also each time 
            }
            Array.Copy(m_readBuff, m_uiCurrBuffP, m_recBuff, dataPosition, lengthTmp);
            m_uiCurrBuffP += (ushort)lengthTmp;		// Address buffer pointer update 
            lengthTmp = 0;
            return (ushort)(m_uiRecordSize - lengthTmp);	// Read length return 
        }
        #endregion
        #region [ get_bit ]
        //
        // Method:get_bit
        // Translate buffer data to bit-size data.
        // Param:	startBit		bit start
        //			bitLength		bit recordSize
        //
        // return:					variable including valid bit
        //
        /// <summary>
        /// Method:get_bit
        /// Translate buffer data to a bit-size data.
        /// </summary>
        /// <param name="startBit">Start of bit</param>
        /// <param name="bitLength">length of bit</param>
        /// <returns>A variable including valid bit</returns>
        protected UInt64 get_bit(UInt64 start_bit, UInt64 bit_length)
        {
            UInt64 bit_value;
            byte bit_mask;
            UInt64 buff_count;
            UInt64 count;

            // start_bit counts from the least significant bit of the whole record, with bit 0
            // being the last bit of the last byte. For a 26-byte record, bit 207 is the top bit of
            // byte 0.
            buff_count = (UInt64)(m_uiRecordSize - 1) - (start_bit >> 3);

            // 1 bit and 1 bit look for a bit value
            //  although the bit mask to start looking for is prepared; 
            bit_mask = (byte)(1 << ((int)start_bit & 7));		// bit maskconvert
            bit_value = 0L;//convert

            // Reads bit_length bits from the most significant end toward the least, moving to the
            // next byte after bit 0. The result is returned right-aligned.
            for (count = 0; count < bit_length; count++){
                bit_value = bit_value << 1;
                if ((m_recBuff[buff_count] & bit_mask) != 0)
                {
                    bit_value = bit_value | 0x0000000000000001;
                }
                if (bit_mask == 0x01)
                {
                    bit_mask = 0x80;
                    buff_count ++;
                }
                else
                {
                    bit_mask = (byte)(bit_mask >> 1);
                }
            }
            return bit_value;
        }
        #endregion

    }
}
