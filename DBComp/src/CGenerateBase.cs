using System;
using System.IO;
using MuxBase;
using MuxCommon;
using System.Collections;
using System.Xml;

namespace DBComp
{
    /// <summary>
    /// Class:CGenerateBase
    /// The base class which generates IMF for control.
    /// </summary>
    partial class CGenerateBase : CMuxBase
    {
        #region [ Constant ]
        public const int MAXIMUM_NUMBER_OF_PLAYITEMS_IN_PLAYLIST = 999;
        public const int MAXIMUM_NUMBER_OF_PLAYITEMS_IN_SUBPATHS = 255;
        #endregion

        #region [ Member Variable ]
        private FileStream m_pStream;
        private BinaryWriter m_pWriter;
        private uint m_uiCurrBuffP;
        private byte[] m_buff;
        private uint m_uiBuffSize;
        #endregion

        /// <summary>
        /// Constructor:CGenerateBase
        /// Constructor
        /// </summary>
        /// <param name="pED">ErrorDelegateSpecific to CMuxBase</param>
        /// <param name="pWD">WarningDelegateSpecific to CMuxBase</param>
        public CGenerateBase(MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD)
            : base(pED, pWD)
        {
            // allocBuff and openDB must run before any set_ call, or the buffer or writer is
            // missing.
            m_uiCurrBuffP = 0;
        }

        #region [ openDB ]
        /// <summary>
        /// Method:openDB
        /// Create database file.
        /// </summary>
        /// <param name="pFileName">DB file name.</param>
        public void openDB(string pFileName)
        {
            MuxCommon.MuxStatusCode nStatus;
            try
            {
                // FileMode.Create replaces an existing file of the same name.
                m_pStream = new FileStream(pFileName, FileMode.Create);
                m_pWriter = new BinaryWriter(m_pStream); ;
            }
            catch (MuxApplicationException mae)
            {
                throw mae;
            }
            catch (System.Exception e)
            {
                if ((e.GetType() == typeof(FileNotFoundException)) ||
                     (e.GetType() == typeof(DirectoryNotFoundException)) ||
                     (e.GetType() == typeof(IOException)) ||
                     (e.GetType() == typeof(UnauthorizedAccessException)) ||
                     (e.GetType() == typeof(ArgumentException)) ||
                     (e.GetType() == typeof(System.NotSupportedException)))
                {
                    nStatus = MuxCommon.MuxStatusCode.MUX_ST_FILE_ACCESS_ERROR;
                }
                else if (e.GetType() == typeof(XmlException))
                {
                    nStatus = MuxCommon.MuxStatusCode.MUX_ST_INVALID_PARAMETER;
                }
                else
                {
                    nStatus = MuxCommon.MuxStatusCode.MUX_ST_IMF_INTERNAL_ERROR;
                }
                ThrowMuxErr(nStatus, e.Message);
            }
            return;
        }

        #endregion
        #region [ closeDB ]
        /// <summary>
        /// Method:closeDB
        /// Close database file.
        /// </summary>
        public void closeDB()
        {
            if (m_pWriter != null)
            {
                m_pWriter.Close();
            }
            if (m_pStream != null)
            {
                m_pStream.Close();
            }
        }
        #endregion
        #region [ allocBuff ]
        /// <summary>
        /// Method:allocBuff
        /// Allocate Write buffer.
        /// </summary>
        /// <param name="uiBuffSize">Buffer size to allocate.</param>
        public void allocBuff(uint uiBuffSize)
        {
            m_uiBuffSize = uiBuffSize;
            m_buff = new byte[uiBuffSize];
        }

        #endregion
        #region [ writeDB ]
        /// <summary>
        /// Method:writeDB
        /// Write stream data to the memory.
        /// </summary>
        public void writeDB()
        {
            // Writes only what has been filled and then empties the buffer. Calling it with
            // nothing buffered does nothing.
            uint dataSize = m_uiCurrBuffP;

            if (dataSize != 0)
            {
                m_pWriter.Write(m_buff, 0, (int)dataSize);
                m_uiCurrBuffP = 0;
            }
        }
        #endregion
        #region [ get_loopPaddingWordSize ]
        /// <summary>
        /// Method:get_loopPaddingWordSize
        /// Get size of input array
        /// </summary>
        /// <param name="loopPaddingWord">A packet having padding word</param>
        /// <returns>Size of input array</returns>
        public uint get_loopPaddingWordSize(ArrayList loopPaddingWord)
        {
            if (loopPaddingWord != null)
            {
                // Counts 16 per entry, while set_loopPaddingWord writes 2 bytes per entry, so this
                // figure is in bits.
                return (uint)(loopPaddingWord.Count * 16);
            }
            return 0;
        }
        #endregion

        #region [ set_ ]
        /// <summary>
        /// Method:set_string
        /// Set strings to write buffer.
        /// </summary>
        /// <param name="pString">An expression describing an arbitrary string</param>
        /// <param name="uiSize">String to be written</param>
        public void set_string(string pString, uint uiSize)
        {
            uint uiSizeTmp = 0;

            // Flushes first so the field has room. The size is cut to 16 bits, so a field over
            // 65535 bytes is not checked correctly.
            checkBuffSize((ushort)uiSize);
            if (pString != null)
            {
                int i;

                for (i = 0, uiSizeTmp = 0; i < pString.Length; i++, uiSizeTmp++)
                {
                    // Each char is cut to its low byte, so only single-byte characters come
                    // through unchanged.
                    m_buff[m_uiCurrBuffP + uiSizeTmp] = (byte)pString[i];
                }

                m_uiCurrBuffP += uiSizeTmp;
            }
            // Pads with zero bytes up to uiSize; a longer string is written whole, without being
            // cut.
            if (uiSizeTmp < uiSize)
            {
                uint i;
                uint uiLengthTmp = uiSize - uiSizeTmp;
                for (i = 0; i < uiLengthTmp; i++)
                {
                    m_buff[m_uiCurrBuffP + i] = 0;
                }
                m_uiCurrBuffP += uiLengthTmp;
            }
        }

        /// <summary>
        /// Method:set_byte
        /// Set a byte to write buffer.
        /// </summary>
        /// <param name="byVal">A byte</param>
        public void set_byte(byte byVal)
        {
            checkBuffSize(1);
            m_buff[m_uiCurrBuffP] = byVal;
            m_uiCurrBuffP += 1;
        }
        
        /// <summary>
        /// Method:set_byteArray
        /// Set a byte string to write buffer.
        /// </summary>
        /// <param name="byVal">A byte string</param>
        public void set_byteArray(byte[] buff)
        {
            uint uiLength = (uint)buff.Length;
            checkBuffSize((ushort)uiLength);
            Array.Copy(buff, 0, m_buff, m_uiCurrBuffP, uiLength);
            m_uiCurrBuffP += uiLength;
        }

        /// <summary>
        /// Method:set_loopPaddingWord
        /// Set Size of input array to write buffer.
        /// </summary>
        /// <param name="loopPaddingWord">A size of Input array</param>
        public void set_loopPaddingWord(ArrayList pw)
        {
            int i;

            if (pw != null)
            {
                // Two bytes for each 16-bit padding word.
                checkBuffSize((ushort)(pw.Count << 1));
                for (i = 0; i < pw.Count; i++)
                {
                    set_integer(Convert.ToUInt16(pw[i]));
                }
            }
        }

        /// <summary>
        /// Method:set_reservedForFutureUse
        /// Set reserved bytes to write buffer.
        /// </summary>
        /// <param name="buff">Reserved byte string</param>
        /// <param name="uiLength">byte length</param>
        public void set_reservedForFutureUse(byte[] buff, uint uiSize)
        {
            int i;

            checkBuffSize((ushort)uiSize);
            if (buff != null)
            {
                set_byteArray(buff);
            }
            else
            {
                for (i = 0; i < uiSize; i++)
                {
                    m_buff[m_uiCurrBuffP + i] = 0;
                }
                m_uiCurrBuffP += uiSize;
            }

        }

        /// <summary>
        /// Method:set_reservedForFutureUse
        /// Set reserved bytes to write buffer.
        /// </summary>
        /// <param name="uiVal">Reserved 8byte</param>
        public void set_reservedForFutureUse(UInt64 uiVal)
        {
            int i;

            checkBuffSize(8);
            // A zero value writes eight zero bytes; any other value is written by set_integer.
            if (uiVal != 0)
            {
                set_integer(uiVal);
            }
            else
            {
                for (i = 0; i < 8; i++)
                {
                    m_buff[m_uiCurrBuffP + i] = 0;
                }
                m_uiCurrBuffP += 8;
            }
        }

        /// <summary>
        /// Method:set_reservedForFutureUse
        /// Set reserved bytes to write buffer.
        /// </summary>
        /// <param name="uiVal">Reserved 4byte</param>
        public void set_reservedForFutureUse(UInt32 uiVal)
        {
            checkBuffSize(4);
            if (uiVal != 0)
            {
                set_integer(uiVal);
            }
            else
            {
                m_buff[m_uiCurrBuffP] = 0;
                m_buff[m_uiCurrBuffP + 1] = 0;
                m_buff[m_uiCurrBuffP + 2] = 0;
                m_buff[m_uiCurrBuffP + 3] = 0;
                m_uiCurrBuffP += 4;
            }
        }

        /// <summary>
        /// Method:set_reservedForFutureUse
        /// Set reserved bytes to write buffer.
        /// </summary>
        /// <param name="uiVal">Reserved 2byte</param>
        public void set_reservedForFutureUse(UInt16 uiVal)
        {
            checkBuffSize(2);
            if (uiVal != 0)
            {
                set_integer(uiVal);
            }
            else
            {
                m_buff[m_uiCurrBuffP] = 0;
                m_buff[m_uiCurrBuffP + 1] = 0;
                m_uiCurrBuffP += 2;
            }
        }

        /// <summary>
        /// Method:set_reservedForFutureUse
        /// Set reserved bytes to write buffer.
        /// </summary>
        /// <param name="byVal">Reserved 1byte</param>
        public void set_reservedForFutureUse(byte byVal)
        {
            checkBuffSize(1);
            m_buff[m_uiCurrBuffP] = byVal;
            m_uiCurrBuffP += 1;
        }
        #endregion

        #region [ checkBuffSize ]
        /// <summary>
        /// Method:checkBuffSize
        /// Check size of write buffer and write data with flash if necessary.
        /// </summary>
        /// <param name="uiLength">size of write buffer</param>
        private void checkBuffSize(ushort uiLength)
        {

            // Flushes when the new data would fill the buffer or go past it. The write must also
            // fit into an empty buffer, so the buffer has to be larger than the biggest single
            // write.
            if ((uiLength + m_uiCurrBuffP) >= m_uiBuffSize)
            {
                writeDB();
            }
        }
        #endregion

    }
}
