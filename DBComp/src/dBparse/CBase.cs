/*
 * Parses the CPI data of one SSQ directory. CIMF_cpilist reads cpi.list one text line per call
 * into an IMFData_CPIList holding a hex PID, a hex stream coding type and a quoted file name.
 * CIMF_cpi reads fixed-size binary records from a CPI file in that same directory and unpacks each
 * one bit by bit into an IMFData_CPI. Both classes open files through CIMFBase's openDB and
 * release them with closeDB. Both close the file and turn unexpected exceptions into Mux status
 * errors chosen by the exact exception type.
 */
using System;

namespace DBComp.dBparse
{
    internal class CIMF_cpilist : CIMFBase
    {
        public CIMF_cpilist(string pPath, byte bySTC_id) : base(FileType.FileType_cpilist, pPath, bySTC_id, 0)
        {
        }

        public override void Open()
        {
            // With m_pPath "/db" and m_bySTC_id 2 this opens "/db/SSQ2/CPI/cpi.list", since the
            // byte id is formatted in decimal.
            openDB(string.Format("{0}/SSQ{1}/CPI/cpi.list", m_pPath, m_bySTC_id));
        }
        
        public override void Close()
        {
            closeDB();
        }

        /// <summary>
        /// Reads the next line of cpi.list and opens the file on first use. At end of file the file
        /// is closed and pData keeps whatever the caller passed in. Otherwise pData always receives
        /// a new object, and any field the line did not supply keeps its default.
        /// </summary>
        public void ReadLine(ref IMFData_CPIList pData)
        {
            string pLine = null;
            int index;
            int length;
            int wordBeginIdx;
            int wordCount;
            int phase;
            IMFData_CPIList wCpiList;

            phase = 0;
            wordBeginIdx = 0;
            wordCount = 0;
            length = 0;
            index = 0;

            //  読込み用テキストファイルをオープン
            if (m_pTxtReader == null)
                Open();

            //  IMFからの読み込み＆解析
            try
            {
                // cpi.list ファイルを読み込む
                pLine = m_pTxtReader.ReadLine();

                // ファイルの格納している行数を超えるなら終了
                if (pLine == null)
                { // EOF
                    // End of file is reported only by pData being left unchanged, because the
                    // method returns void.
                    closeDB();
                    return;
                }
            }
            catch (MuxBase.MuxApplicationException e)
            {
                throw e;
            }
            catch (Exception e)
            {
                closeDB();
                // Types are compared exactly, so a subclass such as EndOfStreamException does not
                // match IOException and falls through to DBPARSE_ERR_IMF_OPEN.
                if (e.GetType().Equals(typeof(System.FormatException)))
                    ThrowMuxErr(MuxCommon.MuxStatusCode.DBPARSE_ERR_IMF_OPEN, e.Message);
                else if (
                    e.GetType().Equals(typeof(System.IO.FileNotFoundException)) ||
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
                return;
            }
                // 要素を順に付与
            wCpiList = new IMFData_CPIList();

            // phase is 1 after a space, 2 after an opening quote and 3 inside a word. length holds
            // the start index of the current word and wordBeginIdx its character count, so
            // Substring(length, wordBeginIdx) yields the word.
            for (index = 0; index < pLine.Length; ++index)
            {
                char c = pLine[index];

                if (c == ' ')
                {
                    if (phase == 3)
                    {
                        // 単語区切り
                        if (wordCount == 0)
                        {
                            wCpiList.uiPID = System.Convert.ToUInt16(pLine.Substring(length, wordBeginIdx), 16);

                            wordCount = 1;
                        }
                        else if (wordCount == 1)
                        {
                            // A third unquoted word is ignored, because wordCount stays 2 and no
                            // branch handles it.
                            wCpiList.byStream_coding_type = System.Convert.ToByte(pLine.Substring(length, wordBeginIdx), 16);

                            wordCount = 2;
                        }
                    }
                    phase = 1;
                    continue;
                }

                if (c == '"')
                {
                    // A quote right after word characters counts as the closing quote. A space
                    // inside the quotes ends the word, so for "a b" only "b" becomes pCPIFileName.
                    if (phase == 3)
                    {
                        // 終端記号
                        wCpiList.pCPIFileName = pLine.Substring(length, wordBeginIdx);
                        // Anything after the closing quote is not examined.
                        break;
                    }
                    else
                    {
                        // 開始記号
                        phase = 2;
                        continue;
                    }
                }

                // The first character after a space or quote starts a new word at this index with
                // a count of zero.
                if (phase != 3)
                {
                    wordBeginIdx = 0;
                    length = index;
                }

                phase = 3;
                wordBeginIdx++;
            }

            // If the line has no closing quote, pCPIFileName is never assigned.
            pData = wCpiList;
            return;
        }
    }

    internal class CIMF_cpi : CIMFBase
    {
        /// <summary>
        /// The constructor passes 0 rather than bySTC_id, so the STC id has to be given later to
        /// Open(bySTC_id, pFileName).
        /// </summary>
        public CIMF_cpi(string pPath, byte bySTC_id) : base(FileType.FileType_cpi, pPath, 0, 17)
        {
        }

        public void Open(byte bySTC_id, string pFileName)
        {
            // This is the CPI directory cpi.list is read from; id 2 and "00001.cpi" give
            // "{m_pPath}/SSQ2/CPI/00001.cpi".
            openDB(string.Format("{0}/SSQ{1}/CPI/{2}", m_pPath, bySTC_id, pFileName));
        }

        /// <summary>
        /// Does nothing; the file is opened only by the two-argument overload.
        /// </summary>
        public override void Open()
        {
        }

        public override void Close()
        {
            closeDB();
        }

        public bool ReadRecord(ref IMFData_CPI pData)
        {
            short readSize;

            try
            {
                // Any count other than m_uiRecordSize, including a short trailing record, is
                // treated as end of data. The method then returns false and leaves the file open.
                readSize = (short)readRecord();

                // EOF 判定
                // サイズ以下のバイト時も該当
                if ((readSize != m_uiRecordSize))
                {
                    return(false);
                }

                convert(ref pData);
            }
            catch (MuxBase.MuxApplicationException e)
            {
                closeDB();
                throw e;
            }
            catch (Exception e)
            {
                closeDB();
                if (e.GetType().Equals(typeof(System.FormatException)))
                    ThrowMuxErr(MuxCommon.MuxStatusCode.DBPARSE_ERR_IMF_OPEN, e.Message);
                else if (
                    e.GetType().Equals(typeof(System.IO.FileNotFoundException)) ||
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
                return (false);
            }
            return (true);
        }

        /// <summary>
        /// Works like ReadRecord, but a record whose type is 4, 6 or 8 is merged with the record
        /// that follows it into one entry.
        /// </summary>
        public bool ReadVideoRecord(ref IMFData_CPI pData)
        {
            short readSize;
            IMFData_CPI wImfPsr;

            try
            {
                readSize = (short)readRecord();

                // EOF 判定
                // サイズ以下のバイト時も該当
                if ((readSize != m_uiRecordSize))
                {
                    return (false);
                }

                convert(ref pData);
                // For example, type 6 with size 1000 and end SPN 50, followed by size 200 and end
                // SPN 60, becomes type 2 with size 1200 and end SPN 60. The PTS, start SPN and the
                // other flags come from the first record.
                switch (pData.byType)
                {
                    case 0x4:
                    case 0x6:
                    case 0x8:
                        // If the second record is short, false is returned while pData already
                        // holds the unmerged first record.
                        readSize = (short)readRecord();
                        if ((readSize != m_uiRecordSize))
                        {
                            return (false);
                        }
                        // The second record's own type is not examined.
                        wImfPsr = new IMFData_CPI();
                        convert(ref wImfPsr);
                        pData.uiEndSPN = wImfPsr.uiEndSPN;
                        pData.uiSize += wImfPsr.uiSize;
						pData.sequenceEndCodeFlag |= wImfPsr.sequenceEndCodeFlag;
						if (pData.byType == 0x4) {
							pData.byType = 0x1;
						}
						if (pData.byType == 0x6) {
							pData.byType = 0x2;
						}
						if (pData.byType == 0x8) {
							pData.byType = 0x3;
						}
                        break;
                    default:
                        break;
                }
            }
            catch (MuxBase.MuxApplicationException e)
            {
                closeDB();
                throw e;
            }
            catch (Exception e)
            {
                closeDB();
                if (e.GetType().Equals(typeof(System.FormatException)))
                    ThrowMuxErr(MuxCommon.MuxStatusCode.DBPARSE_ERR_IMF_OPEN, e.Message);
                else if (
                    e.GetType().Equals(typeof(System.IO.FileNotFoundException)) ||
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
                return (false);
            }
            return (true);
        }

        private void convert(ref IMFData_CPI pData)
        {
            ulong bitPoint;

            // bitPoint is the index of the highest bit not yet read, and each field lowers it by
            // its width. With a 17-byte record it starts at 135, and the 134 bits read end just
            // above bits 1 and 0.
            bitPoint = (ulong)((m_uiRecordSize * 8) - 1);

            pData.byType = (byte)get_bit(bitPoint, 8);
            bitPoint -= 8;
            // pro_type[8]

            pData.uiPTS = get_bit(bitPoint, 33);
            // PTS is 33 bits wide, so it is assigned without narrowing to uint.
            bitPoint -= 33;
            // PTS[33]

            pData.uiSize = (uint)get_bit(bitPoint, 24);
            bitPoint -= 24;
            // pro_size[24]

            pData.uiStartSPN = (uint)get_bit(bitPoint, 32);
            bitPoint -= 32;
            // start_spn[32]

            pData.uiEndSPN = (uint)get_bit(bitPoint, 32);
            bitPoint -= 32;
            // end_spn[32]

            if (get_bit(bitPoint, 1) == 1)
                pData.bIsAngleChangePoint = true;
            else
                pData.bIsAngleChangePoint = false;

            bitPoint--;
            // change_point[1]

            if (get_bit(bitPoint, 1) == 1)
                pData.sequenceEndCodeFlag = true;
            else
                pData.sequenceEndCodeFlag = false;

            bitPoint--;
            // changeSequenceFlag[1]

            if (get_bit(bitPoint, 1) == 1)
                pData.beginningOfGopFlag = true;
            else
                pData.beginningOfGopFlag = false;

            // compositionState is the last field, so bitPoint is not lowered after it.
            bitPoint--;
            // MPEGbeginningOfGopFlag[1]

            pData.compositionState = (byte)get_bit(bitPoint, 2);
            // compositionState[2]

            return;
        }
    }
}
