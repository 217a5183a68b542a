/*
 * Holds the state of one extent examined for a final AU choice. This covers the extent's index,
 * its first AU's index and start and end ATC, the next extent's first AU index and start ATC, and
 * a growing list of alignment candidates. Every numeric field starts at -1, meaning not yet set,
 * both in the constructor and after Clear. The properties store whatever the caller gives without
 * checks.
 */
using System;
using System.Collections.Generic;

using FSCommon;

namespace FileAllocator
{
    class CFinalAuCandidateInfo
    {
        private int m_nExtentType;      // Extentの種類（Read,Write)
        private long m_nExtentIndex;        // Extentのインデックス
        private long m_nFirstAuIndex;       // Extentの最初のAUのインデックス
        private long m_nFirstAuStartATC;    // Extentの最初のAUの開始ATC
        private long m_nFirstAuEndATC;      // Extentの最初のAUの終了ATC
        private long m_nNextExtAuIndex;     // Extentの次Extentの最初のAUののインデックス
        private long m_nNextExtAuStartATC;  // Extentの次Extentの最初のAUの開始ATC

        /// <summary>Extentの種類（Read,Write)</summary>
        public int ExtentType
        {
            get { return m_nExtentType;}
            set { m_nExtentType = value;}
        }

        /// <summary>Extentのインデックス</summary>
        public long ExtentIndex
        {
            get { return m_nExtentIndex;}
            set { m_nExtentIndex = value;}
        }

        /// <summary>Extentの最初のAUのインデックス</summary>
        public long FirstAuIndex
        {
            get { return m_nFirstAuIndex;}
            set { m_nFirstAuIndex = value;}
        }

        /// <summary>Extentの最初のAUの開始ATC</summary>
        public long FirstAuStartATC
        {
            get { return m_nFirstAuStartATC;}
            set { m_nFirstAuStartATC = value;}
        }

        /// <summary>Extentの最初のAUの終了ATC</summary>
        public long FirstAuEndATC
        {
            get { return m_nFirstAuEndATC;}
            set { m_nFirstAuEndATC = value;}
        }

        /// <summary>Extentの次Extentの最初のAUのインデックス</summary>
        public long NextExtAuIndex
        {
            get { return m_nNextExtAuIndex;}
            set { m_nNextExtAuIndex = value;}
        }

        /// <summary>Extentの次Extentの最初のAUの開始ATC</summary>
        public long NextExtAuStartATC
        {
            get { return m_nNextExtAuStartATC;}
            set { m_nNextExtAuStartATC = value;}
        }

        /// <summary>
        /// SetCandidateAu appends to this list; assigning through CandidateAu swaps in the caller's
        /// list, so later appends go into that list instead.
        /// </summary>
        private List<IMFData_AlignmentCandidate> m_pCandidateAuList;
        public List<IMFData_AlignmentCandidate> CandidateAuList
        {
            get { return m_pCandidateAuList; }
            set { m_pCandidateAuList = value; }
        }

        /// <summary>
        /// Returns Count-1 for a non-empty list, so three candidates give 2, and -1 when the list
        /// is empty, matching the -1 "not set" convention of the other fields.
        /// </summary>
        public int GetCandidateAuListLastIndex()
        {
            if (0 < m_pCandidateAuList.Count)
            {
                return ( m_pCandidateAuList.Count - 1);
            }
            return - 1;
        }

        /// <summary>
        /// Appends without checking for duplicates or null, so the last index grows by one on every
        /// call.
        /// </summary>
        public void SetCandidateAu(IMFData_AlignmentCandidate CandidateAu)
        {
            m_pCandidateAuList.Add(CandidateAu);
        }

        /// <summary>
        /// The extent type is fixed here; Clear resets every other field but leaves this one
        /// unchanged.
        /// </summary>
        public CFinalAuCandidateInfo(int nExtentType)
        {
            m_nExtentType = nExtentType;

            // 初期化
            m_nExtentIndex = -1;            // Extentのインデックス
            m_nFirstAuIndex = -1;           // Extentの最初のAUのインデックス
            m_nFirstAuStartATC = -1;        // Extentの最初のAUの開始ATC
            m_nFirstAuEndATC = -1;          // Extentの最初のAUの終了ATC
            m_nNextExtAuIndex = -1;         // Extentの次Extentの最初のAUのインデックス
            m_nNextExtAuStartATC = -1;      // Extentの次Extentの最初のAUの開始ATC
            m_pCandidateAuList = new List<IMFData_AlignmentCandidate>();
        }

        /// <summary>
        /// The candidate list is replaced with a new one, so a list obtained earlier is no longer
        /// the live one.
        /// </summary>
        public void Clear()
        {
            // 初期化
            m_nExtentIndex = -1;            // Extentのインデックス
            m_nFirstAuIndex = -1;           // Extentの最初のAUのインデックス
            m_nFirstAuStartATC = -1;        // Extentの最初のAUの開始ATC
            m_nFirstAuEndATC = -1;          // Extentの最初のAUの終了ATC
            m_nNextExtAuIndex = -1;         // Extentの次Extentの最初のAUのインデックス
            m_nNextExtAuStartATC = -1;      // Extentの次Extentの最初のAUの開始ATC
            // A list passed in earlier through CandidateAu keeps its contents, because this only
            // drops the reference to it.
            m_pCandidateAuList = new List<IMFData_AlignmentCandidate>();
        }
    }
}
