using System;

namespace DBComp
{
    /// <summary>
    /// Class:CGenerateBase
    /// Integers are written big-endian, as every BDMV database field is.
    /// </summary>
    partial class CGenerateBase
    {
        /// <summary>
        /// Opens pFileName, runs the writer into the buffer and flushes it to the file.
        /// </summary>
        protected void output(string pFileName, Action pWrite)
        {
            allocBuff(0x10000);
            openDB(pFileName);
            try
            {
                pWrite();
                writeDB();
            }
            finally
            {
                closeDB();
            }
        }

        public void set_integer(UInt16 uiVal)
        {
            set_integer(uiVal, 2);
        }

        public void set_integer(UInt32 uiVal)
        {
            set_integer(uiVal, 4);
        }

        public void set_integer(UInt64 uiVal)
        {
            set_integer(uiVal, 8);
        }

        private void set_integer(UInt64 uiVal, ushort uiSize)
        {
            checkBuffSize(uiSize);
            for (int i = uiSize - 1; i >= 0; i--)
            {
                m_buff[m_uiCurrBuffP + i] = (byte)uiVal;
                uiVal >>= 8;
            }
            m_uiCurrBuffP += uiSize;
        }
    }
}
