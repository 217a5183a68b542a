using System;
using System.Collections;
using MuxCommon;

namespace DBComp.dBparse
{
    /// <summary>
    /// The CPI tables of CCreateEPMap read from the TS muxer's intermediate files.
    /// </summary>
    internal partial class CCreateEPMap
    {
        // number_of_EP_fine_entries is an 18-bit field, number_of_EP_coarse_entries a 16-bit one
        private const int MAX_EP_FINE_ENTRIES = 0x3FFFF;

        /// <summary>
        /// FUNCTION:ArrayList createPIDTbl(string pIMFDir, bool bSSFlag)
        /// メソッド説明：マルチシーケンス一時ファイル(SSQ0/CPI/cpi.list)のPID、CPI情報テーブルを作成する
        /// 戻り値：IMFData_CPIList のリスト（cpi.listの行順）
        /// </summary>
        private ArrayList createPIDTbl(string pIMFDir, bool bSSFlag)
        {
            ArrayList pPIDTbl = new ArrayList();
            CIMF_cpilist pList = new CIMF_cpilist(pIMFDir, 0);
            try
            {
                while (true)
                {
                    IMFData_CPIList pData = null;
                    // ReadLine leaves pData untouched at the end of the list
                    pList.ReadLine(ref pData);
                    if (pData == null)
                    {
                        break;
                    }
                    pPIDTbl.Add(pData);
                }
            }
            finally
            {
                pList.Close();
            }
            return pPIDTbl;
        }

        /// <summary>
        /// Video: every I picture (types 1-3, split field pairs already merged by
        /// ReadVideoRecord) is an entry point.
        /// </summary>
        private void createVideoCPITbl(IMFData_CPIList pCPIList, CIMF_cpi pIMF, int bySeq, ArrayList pCPIData)
        {
            bool bIsSTCStart = true;
            UInt64 uiPTSPrev = 0;
            UInt64 uiSPNPrev = 0;
            IMFData_CPI pImfData = new IMFData_CPI();

            while (pIMF.ReadVideoRecord(ref pImfData))
            {
                switch (pImfData.byType)
                {
                    case 1:
                    case 2:
                    case 3:
                        registCPIData(pCPIList.byStream_coding_type, ref pImfData, bIsSTCStart, ref uiPTSPrev, ref uiSPNPrev, pCPIData);
                        bIsSTCStart = false;
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>Secondary audio: sync frames, one per EP fine PTS step.</summary>
        private void createSAudioCPITbl(IMFData_CPIList pCPIList, CIMF_cpi pIMF, int bySeq, ArrayList pCPIData)
        {
            createAudioCPITbl(pCPIList, pIMF, pCPIData);
        }

        /// <summary>Primary audio: sync frames, one per EP fine PTS step.</summary>
        private void createPAudioCPITbl(IMFData_CPIList pCPIList, CIMF_cpi pIMF, int bySeq, ArrayList pCPIData)
        {
            createAudioCPITbl(pCPIList, pIMF, pCPIData);
        }

        private void createAudioCPITbl(IMFData_CPIList pCPIList, CIMF_cpi pIMF, ArrayList pCPIData)
        {
            bool bIsSTCStart = true;
            UInt64 ui64PrevPTS = 0;
            UInt64 ui64StartSPN = 0;
            IMFData_CPI pImfData = new IMFData_CPI();

            while (pIMF.ReadRecord(ref pImfData))
            {
                // 同期ヘッダ(0)のみ、PTSが同じならば読み飛ばす
                if (pImfData.byType == 0
                    && (bIsSTCStart || (pImfData.uiPTS & 0xFFFFFFFFFFFFFE00) != (ui64PrevPTS & 0xFFFFFFFFFFFFFE00)))
                {
                    registCPIData(pCPIList.byStream_coding_type, ref pImfData, bIsSTCStart, ref ui64PrevPTS, ref ui64StartSPN, pCPIData);
                    bIsSTCStart = false;
                }
            }
        }

        /// <summary>
        /// Thins the table to the fine-entry limit, dropping the lowest delete priority first
        /// (angle change points, priority 3, are never dropped; STC starts are kept).
        /// </summary>
        private void cullCheckFineTable(ArrayList pCPIData)
        {
            for (byte priority = 0; priority < 3 && pCPIData.Count > MAX_EP_FINE_ENTRIES; priority++)
            {
                for (int i = pCPIData.Count - 1; i >= 0 && pCPIData.Count > MAX_EP_FINE_ENTRIES; i--)
                {
                    CPIData p = (CPIData)pCPIData[i];
                    if (p.byDelPriority == priority && !p.bIsSTCStart)
                    {
                        pCPIData.RemoveAt(i);
                    }
                }
            }
            if (pCPIData.Count > MAX_EP_FINE_ENTRIES)
            {
                ThrowMuxErr(MuxStatusCode.MUX_SN_E_DB_FINETABLES_EXCEEDED_MAXIMUM, m_clipName);
            }
        }
    }
}
