/*
 * Lays out the files of a volume as extents at logical block numbers (LBNs), handling optional
 * two-layer discs, a metadata mirror region and stereoscopic (SSIF) files. Allocate chooses
 * between a direct pass (AllocateAD) and a pass that clears all extents and runs AllocateAD again
 * (AllocateAED). AllocateAD walks the physical groups in list order, and each per-type helper
 * advances a shared running LBN and layer by ref. It then tries to make SSIF joins seamless, which
 * can shift every later extent, writes layer sizes and mirror position to the volume manager, and
 * runs size, interleave and seamless checks. Failures are recorded through the CErrorDetail given
 * to SetError and reported by returning false. VolumeManager, SetError, SetSeamlessConUnit,
 * Notice, SetDriveType and IsMirrorSpec must be set before SetLayerBreak and Allocate.
 */
using System;
using System.Collections;
using T = FSCommon;
using System.IO;
using FSCommon;
using MuxCommon;
using MuxBase;
using MuxBase.FS;
namespace FileAllocator
{
  public class CAllocator : CMuxBase
  {
    /// <summary>
    /// True once the layer break has been placed in the current pass; reset at the start of each
    /// pass, and RenumberLbn moves the break point only when it is true.
    /// </summary>
    private bool m_bLayerBreakDone;
    /// <summary>
    /// Limits the extra ECC alignment to the first backup file met in a pass.
    /// </summary>
    private bool m_bBackUpFileAdjustDone;
    /// <summary>
    /// Volume that owns the group list, extent storage and ECC alignment; stays null until
    /// VolumeManager is assigned.
    /// </summary>
    private T.CVolumeManager m_pVolume;
    /// <summary>
    /// Layer break settings created by SetLayerBreak; null means a single-layer volume.
    /// </summary>
    private CLayerBreak m_pLayerBreak;
    private T.CErrorDetail m_pError;
    private CSeamlessConUnit m_pScUnit;
    /// <summary>
    /// Maximum layer size in ECC blocks; zero turns off the layer-size limit (see
    /// GetSpecMaxLayerSize).
    /// </summary>
    private uint m_nMaxLayerEcc;
    private bool m_bMirrorSpec;
    /// <summary>
    /// File ID in front of which the metadata mirror region is placed when m_bMirrorSpec is set.
    /// </summary>
    private uint m_nMirrorBeforeID;
    private byte m_nMirrorLayerNo;
    /// <summary>
    /// Start LBN of the metadata mirror region; 32 plus MetadataMirrorFile sectors are reserved
    /// from here, and zero tells the group allocators that no mirror has been placed yet.
    /// </summary>
    private uint m_nMirrorLBN;
    private DateTime m_dCommonDate;
    private bool m_bCommonDateValid;
    private MuxDriveType m_driveType;
    private string m_fsIntermediateFolder;
    private CNotice m_notice;
    /// <summary>
    /// Error and warning delegates, kept here as well as in the base class so that the helper
    /// managers this class creates get the same sinks.
    /// </summary>
    private ErrorDelegate m_pED;
    private WarningDelegate m_pWD;
    /// <summary>
    /// Sectors added when the mirror LBN was last ECC-aligned; RenumberLbn subtracts it from a
    /// later shift so the padding already there absorbs part of the move.
    /// </summary>
    private uint m_nMirrorLBNGap;
    /// <summary>
    /// Sectors added when the layer break point was last ECC-aligned; used like m_nMirrorLBNGap for
    /// the break point.
    /// </summary>
    private uint m_nLayerBreakLBNGap;
    /// <summary>
    /// Set when marking more base extents as copies would push the copied size to 640000 or more;
    /// SsifSeamless then skips its generic message because a more specific one is already recorded.
    /// </summary>
    private bool m_bTooLongJumpBy2dCopy;
    /// <summary>
    /// Leaves the volume, layer break, error sink and notice null and the drive type BD; they must
    /// be set through the setters before allocating.
    /// </summary>
    public CAllocator(ErrorDelegate pED, WarningDelegate pWD) : base(pED, pWD)
    {
      m_pLayerBreak = null;
      m_pScUnit = null;
      m_nMirrorBeforeID = 0;
      m_nMirrorLBN = 0;
      m_driveType = MuxDriveType.eBd;
      m_fsIntermediateFolder = null;
      m_notice = null;
      m_bBackUpFileAdjustDone = false;
      m_bLayerBreakDone = false;
      m_pError = null;
      m_nMaxLayerEcc = 0;
      m_bMirrorSpec = false;
      m_nMirrorLayerNo = 0;
      m_bCommonDateValid = false;
      m_pED = pED;
      m_pWD = pWD;
      m_nMirrorLBNGap = 0;
      m_nLayerBreakLBNGap = 0;
    }
    public T.CVolumeManager VolumeManager
    {
      get
      {
        return m_pVolume;
      }
      set
      {
        m_pVolume = value;
      }
    }
    public CLayerBreak LayerBreak
    {
      get
      {
        return m_pLayerBreak;
      }
      set
      {
        m_pLayerBreak = value;
      }
    }
    public bool LayerBreakDone
    {
      get
      {
        return m_bLayerBreakDone;
      }
      set
      {
        m_bLayerBreakDone = value;
      }
    }
    public uint MaxLayerEcc
    {
      get
      {
        return m_nMaxLayerEcc;
      }
      set
      {
        m_nMaxLayerEcc = value;
      }
    }
    public uint MirrorBeforeID
    {
      get
      {
        return m_nMirrorBeforeID;
      }
      set
      {
        m_nMirrorBeforeID = value;
      }
    }
    public byte MirrorLayerNo
    {
      get
      {
        return m_nMirrorLayerNo;
      }
      set
      {
        m_nMirrorLayerNo = value;
      }
    }
    public bool IsMirrorSpec
    {
      get
      {
        return m_bMirrorSpec;
      }
      set
      {
        m_bMirrorSpec = value;
      }
    }
    public DateTime CommonDate
    {
      get
      {
        return m_dCommonDate;
      }
      // Assigning a date also marks it valid; the flag can still be cleared on its own through
      // IsCommonDateValid.
      set
      {
        m_dCommonDate = value;
        IsCommonDateValid = true;
      }
    }
    public bool IsCommonDateValid
    {
      get
      {
        return m_bCommonDateValid;
      }
      set
      {
        m_bCommonDateValid = value;
      }
    }
    /// <summary>
    /// Read straight from the volume manager, so VolumeManager must be set before any method that
    /// walks groups.
    /// </summary>
    public ArrayList PhysicalGroupList
    {
      get
      {
        return m_pVolume.PhysicalGroupList;
      }
    }
    public string FsIntermediateFolder
    {
      get
      {
        return m_fsIntermediateFolder;
      }
      set
      {
        m_fsIntermediateFolder = value;
      }
    }
    public CNotice Notice
    {
      get
      {
        return m_notice;
      }
      set
      {
        m_notice = value;
      }
    }
    public void SetError(T.CErrorDetail pError)
    {
      m_pError = pError;
    }
    public void Init()  {}
    /// <summary>
    /// Returns false without recording an error when there are no groups. The direct path computes
    /// metadata length first and runs AllocateAD; if afterwards some file has too many extents, the
    /// whole layout is rebuilt by AllocateAED. Either way the result must pass AddressCheck.
    /// </summary>
    public bool Allocate()
    {
      if (m_pVolume.PhysicalGroupList.Count == 0)
      {
        return false;
      }
      if (m_pVolume.IsAED == false)
      {
        // A zero metadata length is treated as a failed calculation.
        uint lengthMD = m_pVolume.CalcMetaDataSectors();
        if (lengthMD == 0)
        {
          m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, "It failed in the length calculation of Metadata File.");
          return false;
        }
        // Per-pass flags are cleared so a fresh pass does not inherit layer-break or
        // backup-alignment state.
        m_bLayerBreakDone = false;
        m_bBackUpFileAdjustDone = false;
        if (AllocateAD() == false)
        {
          return false;
        }
        // Short-circuit: AllocateAED runs only when IsRequiredAED finds a file over the extent
        // limit.
        if ((IsRequiredAED() == true) && (AllocateAED() == false))
        {
          return false;
        }
      }
      else
      {
        m_bLayerBreakDone = false;
        m_bBackUpFileAdjustDone = false;
        // When the volume is already AED, the layout goes straight to the AED pass, which itself
        // calls AllocateAD.
        if (AllocateAED() == false)
        {
          return false;
        }
      }
      if (AddressCheck() == false)
      {
        return false;
      }
      return true;
    }
    public void Terminal()  {}
    /// <summary>
    /// Repeats full passes over all groups until a pass adds no LBN increment. For each SSIF file
    /// with a successor in the seamless unit, it checks the jump distance of both the SSIF extents
    /// and the 2D base extents, then lets CheckSsifSeamlessConnection turn trailing extents into
    /// copies if needed. Such changes shift later files, so earlier pairs are checked again on the
    /// next pass, and the caller's end LBN nLBN grows by each pass's total.
    /// </summary>
    private bool SsifSeamless(ref uint nLBN)
    {
      uint nIncrementLBN = 0;
      while (true)
      {
        nIncrementLBN = 0;
        for (int nPGrpCnt = 0; nPGrpCnt < PhysicalGroupList.Count; nPGrpCnt++)
        {
          CPhysicalAllocationInfo pPGrp = (CPhysicalAllocationInfo)PhysicalGroupList[nPGrpCnt];
          for (int nFileCnt = 0; nFileCnt < pPGrp.NumOfFiles; nFileCnt++)
          {
            CAllocationFile pFile = pPGrp.GetFile(nFileCnt);
            if (pFile.IsSSIFFile == true)
            {
              // Only the first successor ID returned by the seamless unit is checked.
              ArrayList nIDs = m_pScUnit.GetToIDs(pFile.FileId);
              if (nIDs != null)
              {
                CAllocationFile pNextFile = FindFile((uint)nIDs[0]);
                uint nAtcDelta = 0;
                // The ATC delta comes from the FollowingClipName entry that equals the next file's
                // clip name; if either list is missing or the two lengths differ, the delta stays
                // 0.
                if (((pFile.File2D.CLPI.ATC_delta_Value != null) && (pFile.File2D.CLPI.FollowingClipName != null)) && (pFile.File2D.CLPI.ATC_delta_Value.Count == pFile.File2D.CLPI.FollowingClipName.Count))
                {
                  for (int i = 0; i < pFile.File2D.CLPI.ATC_delta_Value.Count; i++)
                  {
                    // The clip name is parsed with Convert.ToUInt32, which throws if it is not a
                    // decimal number.
                    uint nNextFileClipName = Convert.ToUInt32(pNextFile.File2D.CLPI.ClipFileName);
                    if (pFile.File2D.CLPI.FollowingClipName[i] == nNextFileClipName)
                    {
                      nAtcDelta = pFile.File2D.CLPI.ATC_delta_Value[i];
                      break;
                    }
                  }
                }
                // Last SSIF extent of this file and first of the next file; the jump runs from the
                // end of one to the start of the other.
                CExtent pLastExtent = pFile.GetExtent(pFile.NumOfExtents - 1);
                CExtent pFirstExtentNext = pNextFile.GetExtent(0);
                // An empty next file has no jump to check.
                if (pFirstExtentNext == null)
                {
                  continue;
                }
                ulong jumpDist = 0;
                // Absolute gap in sectors: a last extent at LBN 1000 with 200 sectors ends at
                // 1200, so a next start of 1500 gives 300 and a next start of 1100 gives 100.
                if (pFirstExtentNext.LBN >= pLastExtent.LBN + pLastExtent.ExtentSector)
                {
                  jumpDist = pFirstExtentNext.LBN - (pLastExtent.LBN + pLastExtent.ExtentSector);
                }
                else
                {
                  jumpDist = pLastExtent.LBN + pLastExtent.ExtentSector - pFirstExtentNext.LBN;
                }
                // The limit is 40000 when the two extents are on different layers and 640000 on
                // the same layer; a distance equal to the limit already fails.
                ulong lmt = (uint)(pLastExtent.Layer != pFirstExtentNext.Layer ? 40000 : 640000);
                string msg;
                if (jumpDist >= lmt)
                {
                  msg = string.Format("Jump distance is long ({0} block), SeamlessConnection cannot be done. {1} to {2}", jumpDist, pFile.FileName, pNextFile.FileName);
                  m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, msg);
                  return false;
                }
                // Repeats the same distance and limit test on the 2D base files' own extents.
                CExtent pLastExtentDependent = pFile.File2D.GetExtent(pFile.File2D.NumOfExtents - 1);
                CExtent pFirstExtentNextDependent = pNextFile.File2D.GetExtent(0);
                ulong DependentjumpDist = 0;
                if (pFirstExtentNextDependent.LBN >= pLastExtentDependent.LBN + pLastExtentDependent.ExtentSector)
                {
                  DependentjumpDist = pFirstExtentNextDependent.LBN - (pLastExtentDependent.LBN + pLastExtentDependent.ExtentSector);
                }
                else
                {
                  DependentjumpDist = pLastExtentDependent.LBN + pLastExtentDependent.ExtentSector - pFirstExtentNextDependent.LBN;
                }
                ulong Dependentlmt = (uint)(pLastExtentDependent.Layer != pFirstExtentNextDependent.Layer ? 40000 : 640000);
                if (DependentjumpDist >= Dependentlmt)
                {
                  string Dependentmsg = string.Format("Jump distance is long ({0} block), SeamlessConnection cannot be done. {1} to {2}", DependentjumpDist, pFile.FileName, pNextFile.FileName);
                  m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, Dependentmsg);
                  return false;
                }
                // May mark extents as copies and add to nIncrementLBN; on failure the generic
                // message is added only if no jump-length error was recorded there.
                if (CheckSsifSeamlessConnection(nPGrpCnt, nFileCnt, pFile, pNextFile, nAtcDelta, ref nIncrementLBN) == false)
                {
                  if (m_bTooLongJumpBy2dCopy == false)
                  {
                    string alloc_msg = string.Format("Can't interleave SSIF for seamless connection. From={0} To{1}", pFile.FileName, pNextFile.FileName);
                    m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, alloc_msg);
                  }
                  return false;
                }
              }
            }
          }
        }
        // A pass that moved nothing ends the loop; otherwise the end LBN advances and all pairs
        // are checked again.
        if (nIncrementLBN == 0)
        {
          break;
        }
        else
        {
          nLBN += nIncrementLBN;
        }
      }
      return true;
    }
    /// <summary>
    /// Decides whether the join from pFile to pNextFile meets the seamless conditions, marking more
    /// base extents as copies until it does. First it runs up to three checks: the extent before
    /// any existing copies, the jump into the next SSIF file, and the 2D-only path. If one fails,
    /// each retry marks the next extent further back as SS-only, shifts everything after it through
    /// RenumberLbn, adds the moved sectors to nLbnIncrementValue and checks again.
    /// </summary>
    private bool CheckSsifSeamlessConnection(int nPGrpCnt, int nFileCnt, CAllocationFile pFile, CAllocationFile pNextFile, uint nAtcDelta, ref uint nLbnIncrementValue)
    {
      bool bOk = false;
      ulong nNextExtSizeSsFrom = pNextFile.FileDependent.GetExtent(0).ExtentLength;
      ulong nCurExtSizeSsFrom = pFile.FileDependent.GetExtent(0).ExtentLength;
      ulong nAtcDurationSsFrom = 0;
      ulong nAveBitExtSsFrom = 0;
      ulong nTimeJump = 0;
      ulong nExtSsCurDepLastSize = 0;
      ulong nAtcDurationSsFromForBr = 0;
      uint nRevisionValue = 0;
      uint nRevisionValueDep = 0;
      // The join counts as a layer break when the first extents of the two SSIF files lie on
      // different layers.
      bool bLayerBreak = (pFile.GetExtent(0).Layer != pNextFile.GetExtent(0).Layer);
      int nBaseCopyCnt = 0;
      // Counts existing copies by stepping back two extents at a time from the last while they are
      // SS-only: with 7 extents where 6 and 4 are SS-only and 2 is not, nBaseCopyCnt is 2.
      for (int i = pFile.NumOfExtents - 1; i > 0; i -= 2)
      {
        if (pFile.GetExtent(i).ExtSSOnly == false)
        {
          break;
        }
        nBaseCopyCnt++;
      }
      // With no copies there is no inner join to check, so only the jump to the next file is
      // tested.
      if (nBaseCopyCnt == 0)
      {
        bOk = true;
      }
      else
      {
        // Dependent extent at NumOfExtents - nBaseCopyCnt is the one read just before the copied
        // part starts.
        nExtSsCurDepLastSize = pFile.FileDependent.GetExtent(pFile.FileDependent.NumOfExtents - nBaseCopyCnt).ExtentLength;
        CalculateVariableC4(pFile, pNextFile, nBaseCopyCnt, false, false, 0, ref nAtcDurationSsFrom, ref nAveBitExtSsFrom, ref nTimeJump, ref nAtcDurationSsFromForBr);
        bOk = CheckSeamlessConnection(nAtcDurationSsFromForBr, nCurExtSizeSsFrom, nExtSsCurDepLastSize, nAveBitExtSsFrom, nTimeJump);
      }
      if (bOk == true)
      {
        // Second check covers the jump between the two SSIF files, with the ATC delta and
        // layer-break flag applied.
        CalculateVariableC4(pFile, pNextFile, nBaseCopyCnt, true, bLayerBreak, nAtcDelta, ref nAtcDurationSsFrom, ref nAveBitExtSsFrom, ref nTimeJump, ref nAtcDurationSsFromForBr);
        if (nBaseCopyCnt == 0)
        {
          bOk = CheckSeamlessConnection(nAtcDurationSsFromForBr, nCurExtSizeSsFrom, nNextExtSizeSsFrom, nAveBitExtSsFrom, nTimeJump);
        }
        else
        {
          bOk = CheckSeamlessConnection(nAtcDurationSsFromForBr, nExtSsCurDepLastSize, nNextExtSizeSsFrom, nAveBitExtSsFrom, nTimeJump);
        }
      }
      if (bOk == true)
      {
        // The 2D path is checked only after both SSIF checks pass.
        bOk = CheckSeamlessConnection2D(bLayerBreak, pFile, nBaseCopyCnt, pNextFile, nAtcDelta);
      }
      if (bOk == false)
      {
        uint nJumpSizeTotal = 0;
        // The loop body decrements i once more, so each iteration steps back two extents and marks
        // the one below the start: with 9 extents and no copies it marks 8, then 6, and so on down
        // to index 2.
        for (int i = pFile.NumOfExtents - nBaseCopyCnt * 2; i > 2; i--)
        {
          i--;
          pFile.GetExtent(i).ExtSSOnly = true;
          nBaseCopyCnt++;
          // nRevisionValue is the sector size of the newly copied extent, and nRevisionValueDep is
          // the size of the extent just before it.
          nRevisionValue = pFile.GetExtent(i).ExtentSector;
          nLbnIncrementValue += nRevisionValue;
          nRevisionValueDep = pFile.GetExtent(i - 1).ExtentSector;
          nJumpSizeTotal += nRevisionValue;
          // Stops once the total copied size reaches 640000 sectors; bOk stays false and the flag
          // tells SsifSeamless that a message is already recorded.
          if (nJumpSizeTotal >= 640000)
          {
            string msg = string.Format("Jump distance is long ({0} block), 2D Copy cannot be done. {1}", nJumpSizeTotal, pFile.FileName);
            m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, msg);
            m_bTooLongJumpBy2dCopy = true;
            break;
          }
          // Extra sectors from re-aligning the mirror and layer break are added to the increment
          // too.
          nLbnIncrementValue += RenumberLbn(nPGrpCnt, nFileCnt, nBaseCopyCnt, nRevisionValue, nRevisionValueDep);
          nExtSsCurDepLastSize = pFile.FileDependent.GetExtent(pFile.FileDependent.NumOfExtents - nBaseCopyCnt).ExtentLength;
          CalculateVariableC4(pFile, pNextFile, nBaseCopyCnt, false, false, 0, ref nAtcDurationSsFrom, ref nAveBitExtSsFrom, ref nTimeJump, ref nAtcDurationSsFromForBr);
          bOk = CheckSeamlessConnection(nAtcDurationSsFromForBr, nCurExtSizeSsFrom, nExtSsCurDepLastSize, nAveBitExtSsFrom, nTimeJump);
          if (bOk == true)
          {
            CalculateVariableC4(pFile, pNextFile, nBaseCopyCnt, true, bLayerBreak, nAtcDelta, ref nAtcDurationSsFrom, ref nAveBitExtSsFrom, ref nTimeJump, ref nAtcDurationSsFromForBr);
            bOk = CheckSeamlessConnection(nAtcDurationSsFromForBr, nExtSsCurDepLastSize, nNextExtSizeSsFrom, nAveBitExtSsFrom, nTimeJump);
            if ((bOk == true) && (CheckSeamlessConnection2D(bLayerBreak, pFile, nBaseCopyCnt, pNextFile, nAtcDelta) == true))
            {
              // Retries stop at the first copy count for which all three checks pass.
              bOk = true;
              break;
            }
          }
        }
      }
      return bOk;
    }
    /// <summary>
    /// Shifts layout after a base extent is copied. It finds the affected position (the 2D extent
    /// starting the copied part, minus the preceding extent's size). If that lies at or before the
    /// metadata mirror or the layer break point, the marker moves by nRevisionValue minus its
    /// previous alignment gap, is ECC-aligned again, and the new gap is stored. Then the copied
    /// part of this file and every extent of all later files in this and later groups are
    /// renumbered. Returns the alignment sectors added on top of nRevisionValue.
    /// </summary>
    private uint RenumberLbn(int nPGrpCnt, int nFileCnt, int nBaseCopyCnt, uint nRevisionValue, uint nRevisionValueDep)
    {
      uint nIncrementTotalLbn = 0;
      uint nLayerBreakLBN = 0;
      // Without a layer break, the break LBN stays 0.
      if (m_pLayerBreak != null)
      {
        nLayerBreakLBN = m_pLayerBreak.LayerBreakPoint;
      }
      uint metaDataMirrorLBN = m_nMirrorLBN;
      uint oldLayerBreakLBN = nLayerBreakLBN;
      uint nMetaDataMirrorAligendValue = 0;
      uint nLayerBreakAligendValue = 0;
      uint nLayerBreakLBNGapDiff = 0;
      uint nValueAligned = 0;
      CAllocationFile pFileTemp = ((CPhysicalAllocationInfo)PhysicalGroupList[nPGrpCnt]).GetFile(nFileCnt);
      nIncrementTotalLbn = pFileTemp.File2D.GetExtent(pFileTemp.File2D.NumOfExtents - nBaseCopyCnt).LBN;
      nIncrementTotalLbn -= nRevisionValueDep;
      // The layer break point moves only after the break has been placed in this pass.
      if (m_bLayerBreakDone == true)
      {
        if (nIncrementTotalLbn <= oldLayerBreakLBN)
        {
          if (nIncrementTotalLbn <= metaDataMirrorLBN)
          {
            // The marker that comes first on disc is moved first, so its new gap is carried into
            // the position of the second.
            if (metaDataMirrorLBN < oldLayerBreakLBN)
            {
              // If the shift is smaller than the existing gap, the mirror keeps its LBN and is
              // only re-aligned. Example: mirror 5000, gap 10, shift 100 gives 5090; if
              // AdjustEccBlock returns 5120, the new gap is 30.
              if (nRevisionValue >= m_nMirrorLBNGap)
              {
                m_nMirrorLBN = metaDataMirrorLBN + (nRevisionValue - m_nMirrorLBNGap);
              }
              nValueAligned = m_nMirrorLBN;
              m_nMirrorLBN = m_pVolume.AdjustEccBlock(m_nMirrorLBN, false);
              m_nMirrorLBNGap = m_nMirrorLBN - nValueAligned;
              if (nRevisionValue >= m_nLayerBreakLBNGap)
              {
                nLayerBreakLBN = oldLayerBreakLBN + (nRevisionValue - m_nLayerBreakLBNGap) + m_nMirrorLBNGap;
              }
              nValueAligned = nLayerBreakLBN;
              nLayerBreakLBN = m_pVolume.AdjustEccBlock(nLayerBreakLBN, false);
              m_nLayerBreakLBNGap = nLayerBreakLBN - nValueAligned;
              // The new break point is written back so later checks and AllocateAD see it.
              m_pLayerBreak.LayerBreakPoint = nLayerBreakLBN;
            }
            else
            {
              if (nRevisionValue >= m_nLayerBreakLBNGap)
              {
                nLayerBreakLBN = oldLayerBreakLBN + (nRevisionValue - m_nLayerBreakLBNGap);
              }
              nValueAligned = nLayerBreakLBN;
              nLayerBreakLBN = m_pVolume.AdjustEccBlock(nLayerBreakLBN, false);
              m_nLayerBreakLBNGap = nLayerBreakLBN - nValueAligned;
              m_pLayerBreak.LayerBreakPoint = nLayerBreakLBN;
              if (nRevisionValue >= m_nMirrorLBNGap)
              {
                m_nMirrorLBN = metaDataMirrorLBN + (nRevisionValue - m_nMirrorLBNGap) + m_nLayerBreakLBNGap;
              }
              nValueAligned = m_nMirrorLBN;
              m_nMirrorLBN = m_pVolume.AdjustEccBlock(m_nMirrorLBN, false);
              m_nMirrorLBNGap = m_nMirrorLBN - nValueAligned;
            }
            nMetaDataMirrorAligendValue = m_nMirrorLBNGap;
            nLayerBreakAligendValue = m_nLayerBreakLBNGap;
          }
          else
          {
            if (nRevisionValue >= m_nLayerBreakLBNGap)
            {
              nLayerBreakLBN = oldLayerBreakLBN + (nRevisionValue - m_nLayerBreakLBNGap);
            }
            nValueAligned = nLayerBreakLBN;
            nLayerBreakLBN = m_pVolume.AdjustEccBlock(nLayerBreakLBN, false);
            m_nLayerBreakLBNGap = nLayerBreakLBN - nValueAligned;
            m_pLayerBreak.LayerBreakPoint = nLayerBreakLBN;
            nLayerBreakAligendValue = m_nLayerBreakLBNGap;
          }
        }
      }
      else
      {
        // Before the break is placed only the mirror can lie after the copy position.
        if (nIncrementTotalLbn <= metaDataMirrorLBN)
        {
          if (nRevisionValue >= m_nMirrorLBNGap)
          {
            m_nMirrorLBN = metaDataMirrorLBN + (nRevisionValue - m_nMirrorLBNGap);
          }
          nValueAligned = m_nMirrorLBN;
          m_nMirrorLBN = m_pVolume.AdjustEccBlock(m_nMirrorLBN, false);
          m_nMirrorLBNGap = m_nMirrorLBN - nValueAligned;
          nMetaDataMirrorAligendValue = m_nMirrorLBNGap;
        }
      }
      // Sums the 2D sizes of all copied extents except the last one counted, which is the one just
      // added.
      uint accumulateSize = 0;
      for (int i = 1; i < nBaseCopyCnt; i++)
      {
        accumulateSize += pFileTemp.File2D.GetExtent(pFileTemp.File2D.NumOfExtents - i).ExtentSector;
      }
      // Shifts the last 2*nBaseCopyCnt SSIF extents by the copy size; the two lowest of them also
      // get the accumulated size. With nBaseCopyCnt 2, extents N-3 and N-4 get it.
      for (int i = 1; i <= (nBaseCopyCnt * 2); i++)
      {
        uint plus = 0;
        if (i >= ((nBaseCopyCnt * 2) - 1))
        {
          plus = accumulateSize;
        }
        RenumberExtentLBN(pFileTemp, pFileTemp.NumOfExtents - i, false, (nRevisionValue + plus), nRevisionValueDep, metaDataMirrorLBN, oldLayerBreakLBN,
            nMetaDataMirrorAligendValue, nLayerBreakAligendValue);
      }
      // In the copied range, 2D extents move back by nRevisionValueDep (b2DOnly), while dependent
      // extents move forward; the lowest one also gets the accumulated size.
      for (int i = 1; i <= nBaseCopyCnt; i++)
      {
        uint plus = 0;
        if ((i >= nBaseCopyCnt))
        {
          plus = accumulateSize;
        }
        RenumberExtentLBN(pFileTemp.File2D, pFileTemp.File2D.NumOfExtents - i, true, nRevisionValue, nRevisionValueDep, metaDataMirrorLBN, oldLayerBreakLBN,
            nMetaDataMirrorAligendValue, nLayerBreakAligendValue);
        RenumberExtentLBN(pFileTemp.FileDependent, pFileTemp.FileDependent.NumOfExtents - i, false, (nRevisionValue + plus), nRevisionValueDep,
            metaDataMirrorLBN, oldLayerBreakLBN, nMetaDataMirrorAligendValue, nLayerBreakAligendValue);
      }
      nFileCnt++;
      for (; nFileCnt < ((CPhysicalAllocationInfo)PhysicalGroupList[nPGrpCnt]).NumOfFiles; nFileCnt++)
      {
        pFileTemp = ((CPhysicalAllocationInfo)PhysicalGroupList[nPGrpCnt]).GetFile(nFileCnt);
        // When a later file is the LayerOver break file, its shifted start is ECC-aligned, and the
        // difference is added to the shift for it and every file after it.
        if ((m_pLayerBreak != null) && (m_pLayerBreak.LayerOver == true) && (m_pLayerBreak.LayerBreak_FileId == pFileTemp.FileId))
        {
          uint nTempLBN = pFileTemp.GetExtent(0).LBN;
          nTempLBN += nRevisionValue;
          uint nAdjustedLBN = m_pVolume.AdjustEccBlock(nTempLBN, false);
          nLayerBreakLBNGapDiff = nAdjustedLBN - nTempLBN;
          nRevisionValue += nLayerBreakLBNGapDiff;
        }
        for (int i = 0; i < pFileTemp.NumOfExtents; i++)
        {
          RenumberExtentLBN(pFileTemp, i, false, nRevisionValue, nRevisionValueDep, metaDataMirrorLBN, oldLayerBreakLBN, nMetaDataMirrorAligendValue, nLayerBreakAligendValue);
        }
        // SSIF files also carry separate 2D and dependent extent lists, which need the same shift.
        if (pFileTemp.IsSSIFFile == true)
        {
          for (int i = 0; i < pFileTemp.File2D.NumOfExtents; i++)
          {
            RenumberExtentLBN(pFileTemp.File2D, i, false, nRevisionValue, nRevisionValueDep, metaDataMirrorLBN, oldLayerBreakLBN, nMetaDataMirrorAligendValue, nLayerBreakAligendValue);
            RenumberExtentLBN(pFileTemp.FileDependent, i, false, nRevisionValue, nRevisionValueDep, metaDataMirrorLBN, oldLayerBreakLBN, nMetaDataMirrorAligendValue, nLayerBreakAligendValue);
          }
        }
      }
      CPhysicalAllocationInfo pPhysicalAllocationInfo = null;
      nPGrpCnt++;
      // Files in all later groups move by the same amount.
      for (; nPGrpCnt < PhysicalGroupList.Count; nPGrpCnt++)
      {
        pPhysicalAllocationInfo = (CPhysicalAllocationInfo)PhysicalGroupList[nPGrpCnt];
        nFileCnt = 0;
        for (; nFileCnt < pPhysicalAllocationInfo.NumOfFiles; nFileCnt++)
        {
          pFileTemp = pPhysicalAllocationInfo.GetFile(nFileCnt);
          if ((m_pLayerBreak != null) && (m_pLayerBreak.LayerOver == true) && (m_pLayerBreak.LayerBreak_FileId == pFileTemp.FileId))
          {
            uint nTempLBN = pFileTemp.GetExtent(0).LBN;
            nTempLBN += nRevisionValue;
            uint nAdjustedLBN = m_pVolume.AdjustEccBlock(nTempLBN, false);
            nLayerBreakLBNGapDiff = nAdjustedLBN - nTempLBN;
            nRevisionValue += nLayerBreakLBNGapDiff;
          }
          for (int i = 0; i < pFileTemp.NumOfExtents; i++)
          {
            RenumberExtentLBN(pFileTemp, i, false, nRevisionValue, nRevisionValueDep, metaDataMirrorLBN, oldLayerBreakLBN, nMetaDataMirrorAligendValue, nLayerBreakAligendValue);
          }
          if (pFileTemp.IsSSIFFile == true)
          {
            for (int i = 0; i < pFileTemp.File2D.NumOfExtents; i++)
            {
              RenumberExtentLBN(pFileTemp.File2D, i, false, nRevisionValue, nRevisionValueDep, metaDataMirrorLBN, oldLayerBreakLBN, nMetaDataMirrorAligendValue, nLayerBreakAligendValue);
              RenumberExtentLBN(pFileTemp.FileDependent, i, false, nRevisionValue, nRevisionValueDep, metaDataMirrorLBN, oldLayerBreakLBN, nMetaDataMirrorAligendValue, nLayerBreakAligendValue);
            }
          }
        }
      }
      // Sum of the mirror gap, the break-point gap and any LayerOver re-alignment, which the
      // caller adds to the total increment.
      return (uint)(nMetaDataMirrorAligendValue + nLayerBreakAligendValue + nLayerBreakLBNGapDiff);
    }
    /// <summary>
    /// Moves one extent. Its current LBN is compared with the old mirror and break positions, and
    /// the alignment gap of each marker it lies at or past is added. Example: LBN 6000, old mirror
    /// 5000 with gap 30, break 8000, shift 100 gives 6130. With b2DOnly the extent moves back by
    /// nRevisionValueDep instead of forward by nRevisionValue.
    /// </summary>
    private void RenumberExtentLBN(CAllocationFile pFile, int nExtentIndex, bool b2DOnly, uint nRevisionValue, uint nRevisionValueDep, uint nOldMetadataMirrorLBA, uint nOldLayerBreakLBA, uint nMetadataMirrorAligend, uint nLayerBreakAligend)
    {
      uint addval = 0;
      CExtent pExtent = pFile.GetExtent(nExtentIndex);
      if (pExtent.LBN >= nOldMetadataMirrorLBA)
      {
        addval += nMetadataMirrorAligend;
      }
      if (pExtent.LBN >= nOldLayerBreakLBA)
      {
        addval += nLayerBreakAligend;
      }
      if (b2DOnly == true)
      {
        pExtent.LBN -= nRevisionValueDep;
      }
      else
      {
        pExtent.LBN += nRevisionValue;
      }
      pExtent.LBN += addval;
    }
    /// <summary>
    /// Builds the inputs for CheckSeamlessConnection. 2D and dependent extent sizes are split into
    /// the trailing nBaseCopyCnt extents (the Total sums) and the rest (the LastExtent sums). The
    /// jump is either the LBN gap to the next file or the copied 2D size divided by 2048. The
    /// function also works out a time jump, an ATC duration, a dependent size and an average bit
    /// rate. The dependent file is indexed with the 2D file's extent count, so it needs at least as
    /// many extents.
    /// </summary>
    private void CalculateVariableC4(CAllocationFile pFile, CAllocationFile pNextFile, int nBaseCopyCnt, bool bBetweenSsif, bool bLayerBreak, uint nAtcDelta,
        ref ulong nAtcDurationSsFrom, ref ulong nAveBitExtSsFrom, ref ulong nTimeJump, ref ulong nExtSsSize)
    {
      ulong f2dTotalSize = 0;
      ulong f2dLastExtentSize = 0;
      ulong depTotalSize = 0;
      ulong depLastExtentSize = 0;
      ulong jumpSize = 0;
      ulong extSsSizeNext = 0;
      for (int i = 0; i < pFile.File2D.NumOfExtents; i++)
      {
        if (i >= pFile.File2D.NumOfExtents - nBaseCopyCnt)
        {
          f2dTotalSize += pFile.File2D.GetExtent(i).ExtentLength;
          depTotalSize += pFile.FileDependent.GetExtent(i).ExtentLength;
        }
        else
        {
          f2dLastExtentSize += pFile.File2D.GetExtent(i).ExtentLength;
          depLastExtentSize += pFile.FileDependent.GetExtent(i).ExtentLength;
        }
      }
      // Between SSIF files the jump is the absolute LBN gap to the next file, measured as in
      // SsifSeamless.
      if (bBetweenSsif == true)
      {
        CExtent pLastExtent = pFile.GetExtent(pFile.NumOfExtents - 1);
        CExtent pFirstExtentNext = pNextFile.GetExtent(0);
        if (pFirstExtentNext.LBN >= pLastExtent.LBN + pLastExtent.ExtentSector)
        {
          jumpSize = pFirstExtentNext.LBN - (pLastExtent.LBN + pLastExtent.ExtentSector);
        }
        else
        {
          jumpSize = pLastExtent.LBN + pLastExtent.ExtentSector - pFirstExtentNext.LBN;
        }
      }
      else
      {
        jumpSize = f2dTotalSize / 2048;
      }
      nTimeJump = CalculateTimeJump(jumpSize, bLayerBreak, false);
      ulong nDepSizeSsForBr = 0;
      // The AU count passed on is the non-copied 2D size divided by 6144.
      nAtcDurationSsFrom = CalculateAtcDurationSsFrom(pFile, f2dLastExtentSize / 6144, nBaseCopyCnt, bBetweenSsif, nAtcDelta, ref nDepSizeSsForBr);
      // For the jump between files with copies present, the size reported is the copied part;
      // otherwise it is the part before the copies.
      if ((bBetweenSsif == true) && (nBaseCopyCnt > 0))
      {
        nExtSsSize = depTotalSize + f2dTotalSize;
        extSsSizeNext = f2dTotalSize + nDepSizeSsForBr;
      }
      else
      {
        nExtSsSize = depLastExtentSize + f2dLastExtentSize;
        extSsSizeNext = f2dLastExtentSize + nDepSizeSsForBr;
      }
      nAveBitExtSsFrom = CalculateAveBitExtSsFrom(nAtcDurationSsFrom, extSsSizeNext);
    }
    /// <summary>
    /// Reads the base file's alignment data. Within a file, the duration runs from the start of AU
    /// 0 to the start of AU nExtSsAuCnt, and the dependent size covers up to the end of AU
    /// nExtSsAuCnt - 1. Between files, it runs from a start AU (0 without copies, otherwise
    /// nExtSsAuCnt) to the end of the last AU plus the ATC delta: start 1000, last end 901000,
    /// delta 500 gives 900500.
    /// </summary>
    private ulong CalculateAtcDurationSsFrom(CAllocationFile pFile, ulong nExtSsAuCnt, int nBaseCopyCnt, bool bBetweenSsif, uint nAtcDelta, ref ulong nDepSizeSsForBr)
    {
      ulong nAtcDurationSsFrom = 0;
      CStereoScopicFileInfo pCurSSIF = new CStereoScopicFileInfo(pFile.File2D, 0);
      if (pCurSSIF.OpenAlignmentFile() == false)
      {
        string msg = string.Format("Can't open the file. File={0}", pCurSSIF.m_imfAln.File.GetFullPath());
        m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, msg);
      }
      if (bBetweenSsif == false)
      {
        ulong nStartATS = pCurSSIF.m_imfAln.GetStartATSByAU(0);
        ulong nEndATS = pCurSSIF.m_imfAln.GetStartATSByAU((Int64)nExtSsAuCnt);
        nAtcDurationSsFrom = nEndATS - nStartATS;
        ulong nBaseEndATC = pCurSSIF.m_imfAln.GetEndATSByAU((Int64)nExtSsAuCnt - 1);
        CalcDepSizeSsForBr(pFile, nStartATS, nBaseEndATC, ref nDepSizeSsForBr);
      }
      else
      {
        ulong nBaseLastEndATS = pCurSSIF.m_imfAln.GetEndATSByAU(pCurSSIF.m_imfAln.GetAUCount() - 1);
        ulong nBaseStartATC = 0;
        if (nBaseCopyCnt == 0)
        {
          nBaseStartATC = pCurSSIF.m_imfAln.GetStartATSByAU(0);
        }
        else
        {
          nBaseStartATC = pCurSSIF.m_imfAln.GetStartATSByAU((Int64)nExtSsAuCnt);
        }
        nAtcDurationSsFrom = nBaseLastEndATS + nAtcDelta - nBaseStartATC;
        CalcDepSizeSsForBr(pFile, nBaseStartATC, nBaseLastEndATS, ref nDepSizeSsForBr);
      }
      // The alignment file is closed before returning on both branches.
      pCurSSIF.CloseAlignmentFile();
      return nAtcDurationSsFrom;
    }
    /// <summary>
    /// Adds to nDepSizeSsForBr the dependent AUs covering a base ATS range, 6144 per AU. A first AU
    /// ending before the range start is skipped. One that starts before the range start but ends
    /// inside it is also skipped, and the size is reset to 5952 before the AUs are added. A missing
    /// end AU (-1) becomes the last AU. Example: start AU 3, end AU 10, no adjustment gives (10 -
    /// 2) * 6144 = 49152.
    /// </summary>
    public void CalcDepSizeSsForBr(CAllocationFile pFile, ulong nBaseStartATC, ulong nBaseEndATC, ref ulong nDepSizeSsForBr)
    {
      CStereoScopicFileInfo pNextDepSSIF = new CStereoScopicFileInfo(pFile.FileDependent, 0);
      if (pNextDepSSIF.OpenAlignmentFile() == false)
      {
        string msg = string.Format("Can't open the file. File={0}", pNextDepSSIF.m_imfAln.File.GetFullPath());
        m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, msg);
      }
      long nDepLastAuCnt = pNextDepSSIF.m_imfAln.GetAUCount() - 1;
      long nDepxtStartAu = pNextDepSSIF.m_imfAln.GetAlignNoByATS(nBaseStartATC);
      long nDepxtEndAu = pNextDepSSIF.m_imfAln.GetAlignNoByATS(nBaseEndATC);
      // With no AUs in the dependent stream, the start is forced to 0.
      if (nDepLastAuCnt == -1)
      {
        nDepxtStartAu = 0;
      }
      ulong nTargetAu = pNextDepSSIF.m_imfAln.GetEndATSByAU(nDepxtStartAu);
      if (nTargetAu < nBaseStartATC)
      {
        nDepxtStartAu += 1;
      }
      else
      {
        ulong nTargetAuStart = pNextDepSSIF.m_imfAln.GetStartATSByAU(nDepxtStartAu);
        if (nTargetAuStart < nBaseStartATC)
        {
          nDepxtStartAu += 1;
          nDepSizeSsForBr = 5952;
        }
      }
      if (nDepxtEndAu == -1)
      {
        nDepxtEndAu = nDepLastAuCnt;
      }
      nDepSizeSsForBr += (ulong)(((nDepxtEndAu - (nDepxtStartAu - 1)) * 6144));
      pNextDepSSIF.CloseAlignmentFile();
    }
    /// <summary>
    /// Opens the alignment data in the file's ImfFolder and reads the start ATS of nStartAU and the
    /// end ATS of nEndAU; returns false and records an error if it cannot be opened.
    /// </summary>
    private bool GetExtentATSbyAU(CAllocationFile pFile, long nStartAU, long nEndAU, ref ulong nStartATC, ref ulong nEndATC)
    {
      CImfAlignment pmfAln = new CImfAlignment();
      bool result = pmfAln.Open(pFile.ImfFolder);
      if (result == false)
      {
        string msg = string.Format("Can't open the file. File={0}", pmfAln.File.GetFullPath());
        m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, msg);
        return false;
      }
      nStartATC = pmfAln.GetStartATSByAU(nStartAU);
      nEndATC = pmfAln.GetEndATSByAU(nEndAU);
      pmfAln.Close();
      return true;
    }
    /// <summary>
    /// Counts 192-byte units, gives each 188 * 8 bits, and divides by the duration over 27000000,
    /// rounding up: 192000 bytes over a duration of 27000000 gives 1000 units and 1504000. A zero
    /// duration makes the decimal division throw.
    /// </summary>
    private ulong CalculateAveBitExtSsFrom(ulong nAtcDurationSsFrom, ulong nExtSsCurSize)
    {
      ulong nAlignedUnits192 = 0;
      ulong nAveBitRate = 0;
      nAlignedUnits192 = nExtSsCurSize / (192);
      nAveBitRate = (uint)Math.Ceiling(((nAlignedUnits192 * 188 * 8) / ((decimal)nAtcDurationSsFrom / new decimal(27000000))));
      return nAveBitRate;
    }
    /// <summary>
    /// Looks up a time jump by jump size, with thresholds 5000, 10000, 20000 and 40000, and 640000
    /// for same-layer jumps. Larger sizes reuse the top value. It then adds 15, or 20 for the 2D
    /// check, plus 360 when a layer break is crossed. Example: size 15000 with a layer break gives
    /// 270 + 15 + 360 = 645; without one, for 2D, 270 + 20 = 290.
    /// </summary>
    private ulong CalculateTimeJump(ulong nTimeJumpSize, bool bLayerBreak, bool bFor2D)
    {
      uint nTimeJump = 0;
      uint JumpScTj = 15;
      if (bFor2D == true) JumpScTj = 20;
      if (bLayerBreak == true)
      {
        if (nTimeJumpSize <= 5000)
        {
          nTimeJump = 179;
        }
        else if (nTimeJumpSize <= 10000)
        {
          nTimeJump = 210;
        }
        else if (nTimeJumpSize <= 20000)
        {
          nTimeJump = 270;
        }
        else if (nTimeJumpSize <= 40000)
        {
          nTimeJump = 330;
        }
        else
        {
          nTimeJump = 330;
        }
        nTimeJump += JumpScTj + 360;
      }
      else
      {
        if (nTimeJumpSize <= 5000)
        {
          nTimeJump = 179;
        }
        else if (nTimeJumpSize <= 10000)
        {
          nTimeJump = 210;
        }
        else if (nTimeJumpSize <= 20000)
        {
          nTimeJump = 270;
        }
        else if (nTimeJumpSize <= 40000)
        {
          nTimeJump = 330;
        }
        else if (nTimeJumpSize <= 640000)
        {
          nTimeJump = 650;
        }
        else
        {
          nTimeJump = 650;
        }
        nTimeJump += JumpScTj;
      }
      return nTimeJump;
    }
/// <summary>
/// Works out the size needed to cover a jump. The margin is the size difference to minus from in
/// bits over 72000000, rounded up. The required size is (time jump + margin) * 72000000 / 8000,
/// scaled by ave * 192 / (72000000 * 188 - ave * 192). Negative results count as 0. Example: equal
/// sizes, jump 300, ave 36000000 give about 2700000 * 1.0435 = 2817391, which the first argument
/// must reach.
/// </summary>
private bool CheckSeamlessConnection( ulong nExtSsSize,  ulong nExtSizeSsFrom,  ulong nExtSizeSsTo,  ulong nAveBitExtSsFrom,  ulong nTimeJump)
        {
            bool bOk = false;
            const ulong nPlayBackbitrate = 72000000; 
            long nExtSizeLastMargin = (long)Math.Ceiling((decimal)((long)(nExtSizeSsTo - nExtSizeSsFrom) * 1000 * 8) / nPlayBackbitrate);
            long nExtSizefromSrv = (long)((decimal)(((long)nTimeJump + nExtSizeLastMargin) * (long)nPlayBackbitrate) / 8000 * ((decimal)((long)nAveBitExtSsFrom * 192) / ((long)nPlayBackbitrate * 188 - (long)nAveBitExtSsFrom * 192)));
            if (nExtSizefromSrv < 0)
            {
                nExtSizefromSrv = 0;
            }
            if ((long)nExtSsSize >= nExtSizefromSrv)
            {
                bOk = true;
            }
            return bOk;
        }
    /// <summary>
    /// Checks the 2D-only read across the join. It sums the 2D extents from NumOfExtents - 1 -
    /// nBaseCopyCnt to the end and gets a time jump (2D variant) from the LBN gap to the next
    /// file's first 2D extent. The AU range comes from the SPN and size, its ATS duration plus the
    /// ATC delta gives an average rate, and the summed size must reach the size that rate needs at
    /// 54000000.
    /// </summary>
    private bool CheckSeamlessConnection2D(bool bLayerBreak, CAllocationFile pFile, int nBaseCopyCnt, CAllocationFile pNextFile, uint nAtcDelta)
    {
      ulong dVideoBitRate2D = 54000000;
      int nExtSs2dLast = pFile.File2D.NumOfExtents - 1 - nBaseCopyCnt;
      uint nExtSs2dLastSize = 0;
      int i;
      for (i = nExtSs2dLast; i < pFile.File2D.NumOfExtents; i++)
      {
        nExtSs2dLastSize += pFile.File2D.GetExtent(i).ExtentLength;
      }
      CExtent pLastExtent2d = pFile.File2D.GetExtent(nExtSs2dLast);
      CExtent pLastExtent = pFile.File2D.GetExtent(pFile.File2D.NumOfExtents - 1);
      CExtent pFrstExtNext = pNextFile.File2D.GetExtent(0);
      uint lastLBN = pLastExtent.LBN + pLastExtent.ExtentSector;
      uint frstLBN = pFrstExtNext.LBN;
      ulong jumpSize = (ulong)(Math.Abs((int)(frstLBN - lastLBN)));
      ulong nTimeJump = CalculateTimeJump(jumpSize, bLayerBreak, true);
      uint nAlignedUnits192 = nExtSs2dLastSize / 192;
      ulong nDepSizeSsForBr = 0;
      // First AU is SPN / 32 and the last is that plus size / 192 / 32 - 1: SPN 6400 and 614400
      // bytes give AUs 200 through 299.
      uint nMaxSrc = pLastExtent2d.SPN / 32;
      uint nMinSrc = nMaxSrc + ((nExtSs2dLastSize / 192) / 32) - 1;
      ulong nBaseStartATS = 0, nBaseEndATS = 0;
      // An unreadable alignment file makes the check fail.
      bool bret = GetExtentATSbyAU(pFile.File2D, nMaxSrc, nMinSrc, ref nBaseStartATS, ref nBaseEndATS);
      if (bret == false)
      {
        return false;
      }
      nDepSizeSsForBr = nBaseEndATS + nAtcDelta - nBaseStartATS;
      uint nAveBitExtSsFrom = (uint)Math.Ceiling(
          (decimal)((nAlignedUnits192 * 188 * 8) /
          ((decimal)nDepSizeSsForBr / new decimal(27000000))));
      double dJumpSize = (double)(nTimeJump * dVideoBitRate2D) / 1000;
      double RationTStoTE = (double)(188) / (dVideoBitRate2D * 188 - nAveBitExtSsFrom * 192UL);
      // Needed size = fixed factor * average rate * ((jump bits * ratio) + 1) / 8, rounded up
      // before the comparison.
      double extSizeMargin = (((double)(dJumpSize * RationTStoTE) + 1) / 8);
      double FixdistRate = 1.0212765957446808;
      double nExtsizeneeded = (double)(FixdistRate * nAveBitExtSsFrom * extSizeMargin);
      uint nExtSs2dLastSizetoCM = (uint)(Math.Ceiling(nExtsizeneeded));
      bool bOk = (nExtSs2dLastSize >= nExtSs2dLastSizetoCM) ? true : false;
      return bOk;
    }
    /// <summary>
    /// Allocates every group in list order from the volume's file start LBN, sharing the running
    /// LBN and layer with the per-type helpers. It then runs the SSIF seamless pass, derives layer
    /// sizes from the final break point, and validates slide-show span, layer size, interleave and
    /// seamless limits. It stops at the first failure.
    /// </summary>
    private bool AllocateAD()
    {
      // UID mapping sectors are computed first, as GetFileStartLBN follows them.
      m_pVolume.CalcUIDMappingDataSectors();
      uint nLBN = m_pVolume.GetFileStartLBN();
      bool bOk = true;
      byte byLayer = 0;
      for (int i = 0; i < PhysicalGroupList.Count; i++)
      {
        CPhysicalAllocationInfo pGrp = (CPhysicalAllocationInfo)PhysicalGroupList[i];
        if ((pGrp.AllocationType == (uint)enumPhysicalGroup.Normal)
            || (pGrp.AllocationType == (uint)enumPhysicalGroup.BitStreamSlideShow))
        {
          // A slide-show group that breaks the layer-break rules fails without running the generic
          // error step below.
          if ((pGrp.AllocationType == (uint)enumPhysicalGroup.BitStreamSlideShow)
              && (IsBsOK(pGrp) == false))
          {
            return false;
          }
          bOk = AllocateNormal(pGrp, ref nLBN, ref byLayer);
        }
        else if (pGrp.AllocationType == (uint)enumPhysicalGroup.MultiAngle)
        {
          bOk = AllocateMultiAngle(pGrp, ref nLBN, ref byLayer);
        }
        else if (pGrp.AllocationType == (uint)enumPhysicalGroup.MultiStory)
        {
          bOk = AllocateMultiStory(pGrp, ref nLBN, ref byLayer);
        }
        if (bOk == false)
        {
          // A generic allocation error is added only when the helper did not already record one.
          if (m_pError.GetLastError() == MuxStatusCode.SUCCESS)
          {
            m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this);
          }
          return false;
        }
      }
      if (SsifSeamless(ref nLBN) == false)
      {
        return false;
      }
      if (m_pLayerBreak != null)
      {
        if (m_pLayerBreak.LayerBreakSSIF == true)
        {
          // For an SSIF layer break, the break is finalised here from the end LBN; for other
          // breaks m_bLayerBreakDone must already be true from allocation.
          m_bLayerBreakDone = m_pLayerBreak.SetSSIFLayer(nLBN); 
        }  
        if (m_bLayerBreakDone == false)
        {
          m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, "It failed in Layer Break.");
          return false;
        }
        // The mirror region (32 plus MetadataMirrorFile sectors) is taken from the layer that
        // holds it. Example: file start 1000, break 50000, mirror file 100 gives Files0 = 48868
        // before ECC alignment.
        if (MirrorLayerNo == 0)
        {
          m_pVolume.Files0 = m_pLayerBreak.LayerBreakPoint - (m_pVolume.GetFileStartLBN() + 32 + m_pVolume.MetadataMirrorFile);
          m_pVolume.Files0 = m_pVolume.AdjustEccBlock(m_pVolume.Files0, false);
          m_pVolume.Files1 = nLBN - m_pLayerBreak.LayerBreakPoint;
          m_pVolume.Files1 = m_pVolume.AdjustEccBlock(m_pVolume.Files1, false);
          m_pVolume.LayerBreakPoint = m_pLayerBreak.LayerBreakPoint;
        }
        else
        {
          m_pVolume.Files0 = m_pLayerBreak.LayerBreakPoint - (m_pVolume.GetFileStartLBN());
          m_pVolume.Files0 = m_pVolume.AdjustEccBlock(m_pVolume.Files0, false);
          m_pVolume.Files1 = nLBN - (m_pLayerBreak.LayerBreakPoint + 32 + m_pVolume.MetadataMirrorFile);
          m_pVolume.Files1 = m_pVolume.AdjustEccBlock(m_pVolume.Files1, false);
          m_pVolume.LayerBreakPoint = m_pLayerBreak.LayerBreakPoint;
        }
        m_pVolume.MirrorLBN = m_nMirrorLBN;
        uint size0 = m_pVolume.GetLayerLength(0);
        uint size1 = m_pVolume.GetLayerLength(1);
        // Layer 1 larger than layer 0 is rejected; the reported maximum falls back to layer 0's
        // size when no maximum is configured.
        if (size0 < size1)
        {
          uint nMaxLayerSector = GetSpecMaxLayerSize();
          if (nMaxLayerSector == 0)
          {
            nMaxLayerSector = size0;
          }
          m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE_LAYER_SIZE2, this, "The size of layer1 is larger than that of layer0.");
          ThrowMuxErr(MuxStatusCode.ERR_ALLOCATE_LAYER_SIZE2, size0.ToString(), size1.ToString(), nMaxLayerSector.ToString());
          return false;
        }
      }
      else
      {
        // Without a layer break, everything from the file start to the end LBN counts as layer 0.
        m_pVolume.Files0 = m_pVolume.AdjustEccBlock(nLBN - m_pVolume.GetFileStartLBN(), false);
        m_pVolume.MirrorLBN = m_nMirrorLBN;
      }
      m_pVolume.MirrorLayerNo = m_nMirrorLayerNo;
      if (CheckBsSize() == false)
      {
        return false;
      }
      if (CheckLayerSize() == false)
      {
        return false;
      }
      if (Interleave() == false)
      {
        return false;
      }
      if (CheckSeamlessCond() == false)
      {
        return false;
      }
      return true;
    }
    /// <summary>
    /// Computes the AED metadata length, clears every file's extents and resets the per-pass state
    /// and mirror LBN, then lays the whole volume out again with AllocateAD.
    /// </summary>
    private bool AllocateAED()
    {
      uint lengthMD = m_pVolume.CalcMetaDataSectorsAED();
      if (lengthMD == 0)
      {
        m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, "It failed in the length calculation of Metadata File.");
        return false;
      }
      ArrayList FileSet = GetPhysicalFileList();
      for (int i = 0; i < FileSet.Count; i++)
      {
        CAllocationFile file = (CAllocationFile)FileSet[i];
        file.RemoveAllExtent();
      }
      m_bLayerBreakDone = false;
      m_bBackUpFileAdjustDone = false;
      m_nMirrorLBN = 0;
      return (AllocateAD());
    }
    /// <summary>
    /// True when any physical file has more than 112 (256 - 144) extents.
    /// </summary>
    private bool IsRequiredAED()
    {
      CAllocationFile pFile = null;
      ArrayList FileSet = GetPhysicalFileList();
      for (int i = 0; i < FileSet.Count; i++)
      {
        pFile = (CAllocationFile)FileSet[i];
        if (pFile.NumOfExtents > (256 - 144))
        {
          return true;
        }
      }
      return false; 
    }
    /// <summary>
    /// Places each file of a plain or slide-show group in order. It ECC-aligns before .m2ts files,
    /// the AACS Unit_Key_RO.inf file and the first backup file. It reserves the metadata mirror in
    /// front of the mirror-before file and applies the layer break where the break file begins.
    /// Plain files are then split into extents.
    /// </summary>
    private bool AllocateNormal(CPhysicalAllocationInfo pGrp, ref uint nLBN, ref byte byLayer)
    {
      for (int i = 0; i < pGrp.NumOfFiles; i++)
      {
        CAllocationFile pFile = pGrp.GetFile(i);
        if (string.Compare(pFile.FileExt, ".m2ts") == 0)
        {
          nLBN = m_pVolume.AdjustEccBlock(nLBN, true);
        }
        if ((pFile.IsAACSFile == true) && (string.Compare(pFile.FileName, "Unit_Key_RO.inf") == 0))
        {
          nLBN = m_pVolume.AdjustEccBlock(nLBN, true);
        }
        if ((m_bBackUpFileAdjustDone == false) && (pFile.IsBackUpFile == true))
        {
          nLBN = m_pVolume.AdjustEccBlock(nLBN, true);
          m_bBackUpFileAdjustDone = true;
        }
        uint nAligendValue = 0;
        // The mirror is placed here unless the break falls before this same file without
        // LayerOver, in which case CalcLayerBreakLBN places it.
        if ((m_bMirrorSpec == true) && (m_nMirrorBeforeID == pFile.FileId))
        {
          if ((m_pLayerBreak == null) || (m_pLayerBreak.LayerBreak_FileId != pFile.FileId) || (m_pLayerBreak.LayerOver == true))
          {
            nAligendValue = nLBN;
            nLBN = m_pVolume.AdjustEccBlock(nLBN, false);
            m_nMirrorLBNGap = nLBN - nAligendValue;
            m_nMirrorLBN = nLBN;
            m_nMirrorLayerNo = byLayer;
            nLBN += 32;  
            nLBN += m_pVolume.MetadataMirrorFile;
          }
        }
        bool doneFlag = false;  
        if ((m_pLayerBreak != null) && (m_bLayerBreakDone == false) && ((m_pLayerBreak.LayerBreak_FileId == pFile.FileId)))
        {
          // LayerOver breaks inside the file: CLayerBreak picks the split point and the file's
          // extents, so the normal extent loop is skipped with continue.
          if (m_pLayerBreak.LayerOver == true)
          {
            if (pFile.IsSSIFFile == true)
            {
              bool result = AllocateStereoScopic(pFile, ref nLBN, ref byLayer);
              if (result == false)
              {
                return false;
              }
              if (m_pLayerBreak.DoPtsBreakSSIF(pFile, ref nLBN, ref byLayer) == false)
              {
                return false;
              }
              doneFlag = true;
              byLayer = 1;
              // For SSIF files the flag stays false; AllocateAD later sets it from SetSSIFLayer
              // when LayerBreakSSIF is true.
              m_bLayerBreakDone = false;
              continue;  
            }
            m_pLayerBreak.SetStartLBN(nLBN);
            if (m_pLayerBreak.DoPtsBreak() == false)
            {
              return false;
            }
            byLayer = 1;
            m_bLayerBreakDone = true;
            nLBN = m_pLayerBreak.GetLastLBN();
            if (m_bMirrorSpec == false)
            {
              // Unless the mirror is placed by file ID, the mirror position and gap come from the
              // layer break.
              m_nMirrorLBN = m_pLayerBreak.MirrorLBN;
              m_nMirrorLBNGap = m_pLayerBreak.MirrorLBNGap;
            }
            m_nLayerBreakLBNGap = m_pLayerBreak.LayerBreakLBNGap;
            continue;
          }
          else
          {
            CalcLayerBreakLBN(pFile.FileId, ref nLBN, ref byLayer);
          }
        }
        if (pFile.IsSSIFFile == true)
        {
          if ((doneFlag == false) && (AllocateStereoScopic(pFile, ref nLBN, ref byLayer) == false))
          {
            return false;
          }
        }
        else
        {
          // Splits into extents of at most 1073676288 bytes for .m2ts or 1073739776 otherwise,
          // with sectors = bytes / 2048 rounded up. A 2147483648-byte .m2ts gives 524256, 524256
          // and 64 sectors; a zero-size file gets no extents.
          long nDataSize = pFile.FileSize;
          while (0L < nDataSize)
          {
            uint nSectorFRevised2 = 0;
            if (string.Compare(pFile.FileExt, ".m2ts") == 0)
            {
              nSectorFRevised2 = (uint)(1073676288 < nDataSize ? 1073676288 : nDataSize);
            }
            else
            {
              nSectorFRevised2 = (uint)(1073739776 < nDataSize ? 1073739776 : nDataSize);
            }
            uint nSector = nSectorFRevised2 / (2048); 
            if (nSectorFRevised2 % (2048) != 0)
            {            
              nSector++;
            }
            if (m_pVolume.AddExtent(pFile.FileId, byLayer, nLBN, nSectorFRevised2, nSector) == false)
            {
              return false;
            }
            nDataSize -= nSectorFRevised2;
            nLBN += nSector;
          }
        }
      }
      return true;
    }
    /// <summary>
    /// Hands an SSIF file to a StereoScopicManager that shares this allocator's error sink,
    /// seamless unit, volume, layer break and drive type. It sets the progress number to
    /// JOB_VOLUME_ALOC_SSIF for the call and restores the old number on both paths, so Notice must
    /// be set. On success the LBN and layer continue from where the manager ended.
    /// </summary>
    private bool AllocateStereoScopic(CAllocationFile pFile, ref uint nLBN, ref byte byLayer)
    {
      StereoScopicManager pAlloc = new StereoScopicManager(nLBN, byLayer, m_pED, m_pWD);
      pAlloc.SetError(m_pError);
      pAlloc.SetSeamlessConUnit(m_pScUnit);
      pAlloc.SetAllocator(this);
      pAlloc.SetVolumeManager(m_pVolume);
      pAlloc.SetLayerBreak(m_pLayerBreak);
      pAlloc.SetDriveType(m_driveType);
      ProgNo lastPrgNo = m_notice.GetProgNo();
      m_notice.SetProgNo(ProgNo.JOB_VOLUME_ALOC_SSIF);
      pAlloc.Notice = m_notice;
      pAlloc.SetSsifFile(pFile);
      pAlloc.SetBaseFile(pFile.File2D);
      pAlloc.SetDependentFile(pFile.FileDependent);
      if (pAlloc.Allocate() == false)
      {
        m_notice.SetProgNo(lastPrgNo);
        return false;
      }
      m_notice.SetProgNo(lastPrgNo);
      nLBN = pAlloc.GetLastLBN();
      byLayer = pAlloc.GetLayerNo();
      return true;
    }
    /// <summary>
    /// Places the layer break and, if not yet placed, the metadata mirror before the group's first
    /// file. It ECC-aligns the start, validates the group, and lets CMultiAngleManager lay out all
    /// files from there.
    /// </summary>
    private bool AllocateMultiAngle(CPhysicalAllocationInfo pGrp, ref uint nLBN, ref byte byLayer)
    {
      CAllocationFile pFirstFile = null;
      pFirstFile = pGrp.GetFile(0);
      CalcLayerBreakLBN(pFirstFile.FileId, ref nLBN, ref byLayer);
      if ((m_bMirrorSpec == true) && (m_nMirrorLBN == 0) && (pFirstFile.FileId == m_nMirrorBeforeID))
      {
        uint nAligendValue = nLBN;
        nLBN = m_pVolume.AdjustEccBlock(nLBN, false);
        m_nMirrorLBNGap = nLBN - nAligendValue;
        m_nMirrorLBN = nLBN;
        m_nMirrorLayerNo = byLayer;
        nLBN += 32; 
        nLBN += m_pVolume.MetadataMirrorFile;
      }
      // Alignment with true happens after any mirror reservation, so the group always starts
      // aligned.
      nLBN = m_pVolume.AdjustEccBlock(nLBN, true);
      CMultiAngleManager pMultiAngleAlloc = new CMultiAngleManager(nLBN, byLayer, m_pED, m_pWD);
      pMultiAngleAlloc.SetError(m_pError);
      pMultiAngleAlloc.SetAllocator(this);
      if (IsInterleavedOK(pGrp) == false)
      {
        return false;
      }
      for (int i = 0; i < pGrp.NumOfFiles; i++)
      {
        pMultiAngleAlloc.AddFile(pGrp.GetFile(i));
      }
      if (pMultiAngleAlloc.CalcExtent() == false)
      {
        return false;
      }
      nLBN = pMultiAngleAlloc.GetLastLBN();
      byLayer = pMultiAngleAlloc.GetLayerNo();
      return true;
    }
    /// <summary>
    /// Same break, mirror and alignment steps as AllocateMultiAngle. SSIF files are first allocated
    /// one by one, then CMultiStoryManager re-allocates them together if any were present;
    /// otherwise it allocates the group normally.
    /// </summary>
    private bool AllocateMultiStory(CPhysicalAllocationInfo pGrp, ref uint nLBN, ref byte byLayer)
    {
      CAllocationFile pFile = null;
      pFile = pGrp.GetFile(0);
      CalcLayerBreakLBN(pFile.FileId, ref nLBN, ref byLayer);
      if ((m_bMirrorSpec == true) && (m_nMirrorLBN == 0) && (pFile.FileId == m_nMirrorBeforeID))
      {
        uint nAligendValue = nLBN;
        nLBN = m_pVolume.AdjustEccBlock(nLBN, false);
        m_nMirrorLBNGap = nLBN - nAligendValue;
        m_nMirrorLBN = nLBN;
        m_nMirrorLayerNo = byLayer;
        nLBN += 32; 
        nLBN += m_pVolume.MetadataMirrorFile;
      }
      nLBN = m_pVolume.AdjustEccBlock(nLBN, true);
      for (int i = 0; i < pGrp.NumOfFiles; i++)
      {
        CAllocationFile pSsifFile = pGrp.GetFile(i);
        if (pSsifFile.IsSSIFFile == true)
        {
          if (AllocateStereoScopic(pSsifFile, ref nLBN, ref byLayer) == false)
          {
            return false;
          }
        }
      }

      CMultiStoryManager pMultiStoryAlloc = new CMultiStoryManager(nLBN, byLayer, m_pED, m_pWD);
      pMultiStoryAlloc.SetError(m_pError);
      pMultiStoryAlloc.SetSeamlessConUnit(m_pScUnit);
      pMultiStoryAlloc.SetAllocator(this);
      pMultiStoryAlloc.SetVolumeManager(m_pVolume);
      pMultiStoryAlloc.SetDriveType(m_driveType);
      if (IsInterleavedOK(pGrp) == false)
      {
        return false;
      }
      bool bHave2DSsif = false;
      for (int i = 0; i < pGrp.NumOfFiles; i++)
      {
        CAllocationFile pTemp = pGrp.GetFile(i);
        if (pTemp.IsSSIFFile == true)
        {
          bHave2DSsif = true;
        }
        pMultiStoryAlloc.AddFile(pTemp);
      }
      if (bHave2DSsif == true)
      {
        if (pMultiStoryAlloc.ReAllocateSSIFs() == false)
        {
          return false;
        }
      }
      else
      {
        if (pMultiStoryAlloc.AllocateNormal() == false)
        {
          return false;
        }
      }
      nLBN = pMultiStoryAlloc.GetLastLBN();
      byLayer = pMultiStoryAlloc.GetLayerNo();
      return true;
    }
    /// <summary>
    /// Applies a break that falls before a whole file (not LayerOver): aligns the LBN, stores that
    /// padding in m_nMirrorLBNGap and marks the break done. With m_bMirrorSpec the break point is
    /// the aligned LBN, and the mirror follows it on layer 1 only for the mirror-before file.
    /// Without it the mirror sits at the end of layer 0, and layer 1 starts after the mirror
    /// region. Returns false when nothing applies.
    /// </summary>
    private bool CalcLayerBreakLBN(uint nFileID, ref uint nLBN, ref byte byLayer)
    {
      if ((m_pLayerBreak != null) && (m_pLayerBreak.LayerBreak_FileId == nFileID) && (m_pLayerBreak.LayerOver == false))
      {
        uint nAligendValue = nLBN;
        nLBN = m_pVolume.AdjustEccBlock(nLBN, false);
        m_nMirrorLBNGap = nLBN - nAligendValue;
        m_nLayerBreakLBNGap = 0;
        m_bLayerBreakDone = true;
        if (m_bMirrorSpec == true)
        {
          byLayer = 1;
          m_pLayerBreak.LayerBreakPoint = nLBN;
          if (m_nMirrorBeforeID == nFileID)
          {
            m_nMirrorLBN = nLBN;
            m_nMirrorLayerNo = byLayer;
            nLBN += 32;     
            nLBN += m_pVolume.MetadataMirrorFile;
          }
        }
        else
        {
          m_nMirrorLBN = nLBN;
          m_nMirrorLayerNo = byLayer;
          nLBN += 32;     
          nLBN += m_pVolume.MetadataMirrorFile;
          byLayer = 1;
          m_pLayerBreak.LayerBreakPoint = nLBN;
        }
        return true;
      }
      return false;
    }
    /// <summary>
    /// Without a layer break the volume is set to one layer. Otherwise the break file must exist,
    /// and the drive type and mirror setting are copied into the new CLayerBreak now, so they must
    /// be set before this call.
    /// </summary>
    public bool SetLayerBreak(bool bLayerBreak, bool bLayerOver, uint nLayerBreak_FileId, uint nLayerBreak_StcId, uint nLayerBreak_Pts, uint nRange)
    {
      if (bLayerBreak == false)
      {
        m_pVolume.NumOfLayers = 1;  
        return true;
      }
      CAllocationFile pFile = m_pVolume.SearchFile(nLayerBreak_FileId);
      if (pFile == null)
      {
        m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, "break_before_File_ID is not found.");
        return false;
      }
      m_pLayerBreak = new CLayerBreak(pFile, nLayerBreak_FileId, nLayerBreak_StcId, nLayerBreak_Pts, m_pED, m_pWD);
      m_pLayerBreak.SetVolumeManager(m_pVolume);
      m_pLayerBreak.SetError(m_pError);
      m_pLayerBreak.SetRange(nRange);
      m_pLayerBreak.SetDriveType(m_driveType);
      m_pLayerBreak.MirrorSpec = m_bMirrorSpec;
      m_pLayerBreak.LayerOver = bLayerOver;
      m_pVolume.NumOfLayers = 2;
      return true;
    }
    public void SetSeamlessConUnit(CSeamlessConUnit pScUnit)
    {
      m_pScUnit = pScUnit;
    }
    /// <summary>
    /// Runs InterleaveGroup on MultiStory groups only, stopping at the first failure.
    /// </summary>
    public bool Interleave()
    {
      bool bOk = true;
      for (int i = 0; i < PhysicalGroupList.Count; i++)
      {
        CPhysicalAllocationInfo pGrp = (CPhysicalAllocationInfo)PhysicalGroupList[i];
        if (pGrp.AllocationType == (uint)enumPhysicalGroup.MultiStory)
        {
          bOk = InterleaveGroup(pGrp);
          if (bOk == false)
          {
            break;
          }
        }
      }
      return bOk;
    }
    /// <summary>
    /// Rebuilds a MultiStory group's extents from the first file's first extent position and layer.
    /// Groups with an SSIF file return true unchanged, as AllocateMultiStory handled them.
    /// </summary>
    public bool InterleaveGroup(CPhysicalAllocationInfo pGrp)
    {
      CAllocationFile pFile = null;
      CMultiStoryManager pAlloc = new CMultiStoryManager(m_pED, m_pWD);
      pAlloc.SetError(m_pError);
      pAlloc.SetSeamlessConUnit(m_pScUnit);
      pAlloc.SetAllocator(this);
      pAlloc.SetVolumeManager(m_pVolume);
      pAlloc.SetDriveType(m_driveType);
      for (int i = 0; i < pGrp.NumOfFiles; i++)
      {
        pFile = pGrp.GetFile(i);
        if (pFile.IsSSIFFile)
        {
          return true;
        }
        if (i == 0)
        {
          CExtent pExtent = pFile.GetExtent(0);
          pAlloc.m_nLBN = pExtent.LBN;
          pAlloc.m_nLayer = pExtent.Layer;
        }
        pAlloc.AddFile(pFile);
      }
      return pAlloc.CalcExtent();
    }
    /// <summary>
    /// Span from the first file's top LBN to the last file's last LBN, inclusive, must stay below
    /// 4200000 (840000 on DVD): top 1000 and last 5000 give 4001. Empty groups are skipped.
    /// </summary>
    public bool CheckBsSize()
    {
      uint nSizeLimit = 4200000;
      if (m_driveType == MuxDriveType.eDvd)
      {
        nSizeLimit = 840000;
      }
      for (int i = 0; i < PhysicalGroupList.Count; i++)
      {
        CPhysicalAllocationInfo pGrp = (CPhysicalAllocationInfo)PhysicalGroupList[i];
        if (pGrp.AllocationType == (uint)enumPhysicalGroup.BitStreamSlideShow)
        {
          if (pGrp.NumOfFiles <= 0)
          {
            continue; 
          }
          CAllocationFile pFile1 = pGrp.GetFile(0);
          CAllocationFile pFile2 = pGrp.GetFile(pGrp.NumOfFiles - 1);
          uint size = pFile2.GetLastLBN() - pFile1.GetTopLBN() + 1;
          if (size >= nSizeLimit)
          {
            string msg = string.Format("The Browsable Slide Show file exceeded the maximum number of blocks. {0} block. (Permissible size {1} block)",
                size.ToString(), nSizeLimit.ToString());
            m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, msg);
            return false;
          }
        }
      }
      return true;
    }
    /// <summary>
    /// Only layer 0 is compared with the maximum; no configured maximum means no limit.
    /// </summary>
    public bool CheckLayerSize()
    {
      uint nMaxLayerSector = GetSpecMaxLayerSize();
      if (nMaxLayerSector == 0)
      {
        return true; 
      }
      uint layersize0 = m_pVolume.GetLayerLength(0);
      if (layersize0 > nMaxLayerSector)
      {
        uint layersize1 = (uint)(m_pLayerBreak != null ? m_pVolume.GetLayerLength(1) : 0);
        ThrowMuxErr(MuxStatusCode.ERR_ALLOCATE_LAYER_SIZE1, layersize0.ToString(), layersize1.ToString(), nMaxLayerSector.ToString());
        return false;
      }
      return true;
    }
    /// <summary>
    /// Converts ECC blocks to sectors, 16 per block on DVD and 32 otherwise: 100 blocks give 3200,
    /// or 1600 on DVD.
    /// </summary>
    public uint GetSpecMaxLayerSize()
    {
      if (m_nMaxLayerEcc <= 0)
      {
        return 0;
      }
      uint nMaxLayerSector = m_nMaxLayerEcc * (uint)(m_driveType == MuxDriveType.eDvd ? 16 : 32);
      return nMaxLayerSector;
    }
    //色々な領域上の制約をチェック。
    //いまはシームレスコネクションのチェックしかしてないけど…
    public bool CheckSeamlessCond()
    {
      // For each predecessor in the seamless unit (SSIF files are skipped, as SsifSeamless covers
      // them), every successor must be within the jump limit: 8000 or 128000 on DVD and 40000 or
      // 640000 otherwise, the smaller one across layers. Unless the connection is a seamless
      // multi-angle one, the predecessor's last extent must also reach the minimum size from
      // CSeamlessExtentSize.
      CAllocationFile pCur = null;
      CAllocationFile pNext = null;
      uint nID = 0;
      uint nNextID = 0;
      uint nJumpSize = 0;
      int nIDCount = m_pScUnit.GetPrevIDCount();
      int nNextIDCount = 0;
      bool bLayerOver = false;
      bool bSeamlessMultiAngle = false;
      string msg = null;
      uint nMaxJumpSize = 0;
      for (int i = 0; i < nIDCount; i++)
      {
        bSeamlessMultiAngle = m_pScUnit.GetSeamlessMultiAngle(i);
        if (m_pScUnit.GetPrevID(i, ref nID) == false)
        {
          continue; 
        }
        pCur = FindFile(nID);
        if (pCur == null)
        {
          continue; 
        }
        if (pCur.IsSSIFFile)
        {
          continue;
        }
        CExtentInfo pExtInfo = new CExtentInfo();
        pExtInfo.Copy(pCur);
        long nFirstAU = pExtInfo.GetFirstAUNo();
        long nLastAU = pExtInfo.GetLastAUNo();
        // A negative AU number means the clip has no extent to measure, which is an error.
        if ((nFirstAU < 0) || (nLastAU < 0))
        {
          msg = string.Format("Because Clip doesn't have Extent, SeamlessConnection cannot be done. {0}", pCur.FileName);
          m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, msg);
          return false;
        }
        nNextIDCount = m_pScUnit.GetCurIDCount(i);
        for (int j = 0; j < nNextIDCount; j++)
        {
          if (m_pScUnit.GetCurID(i, j, ref nNextID) == false)
          {
            continue; 
          }
          pNext = FindFile(nNextID);
          if (pNext == null)
          {
            continue; 
          }
          msg = null;
          bLayerOver = m_pScUnit.IsLayerOver(nID, nNextID);
          nJumpSize = (uint)(Math.Abs((int)(pNext.GetTopLBN() - pCur.GetLastLBN())));
          if (m_driveType == MuxDriveType.eDvd)
          {
            nMaxJumpSize = (uint)(bLayerOver ? 8000 : 128000);
          }
          else
          {
            nMaxJumpSize = (uint)(bLayerOver ? 40000 : 640000);
          }
          if (nJumpSize >= nMaxJumpSize)
          {
            msg = string.Format("Jump distance is long ({0} block), SeamlessConnection cannot be done. {1} to {2}", nJumpSize.ToString(), pCur.FileName, pNext.FileName);
            m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, msg);
            return false;
          }
          if (bSeamlessMultiAngle) continue;
          CSeamlessExtentSize pSeamless = new CSeamlessExtentSize(pCur, nJumpSize, bLayerOver, m_driveType);
          pSeamless.SetTargetAU(nFirstAU, nLastAU);
          long nMinSize = pSeamless.CalcMinSize();
          if (nMinSize <= 0)
          {
            m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, pSeamless.m_errorStr);
            return false;
          }
          int nCnt = pCur.NumOfExtents;
          if (nCnt <= 0)
          {
            msg = string.Format("file without Extent was found. File={0}", pCur.FileName);
            m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, msg);
            return false;
          }
          long nLastExtentSize = pCur.GetLastExtentSize(true);
          if (nLastExtentSize < nMinSize)
          {
            // Sizes in the message are shown in 2048-byte blocks.
            uint size1 = (uint)(nLastExtentSize / 2048);
            uint size2 = (uint)(nMinSize / 2048);
            msg = string.Format(
                "Extent size is too small to meet the requirement of Seamless-Connection. Extent size={0} block, Minimum extent size={1} block, File={2}",
                size1, size2, pCur.FileName);
            m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, msg);
            return false;
          }
        }
      }
      return true;
    }
    /// <summary>
    /// Runs CAddressChecker over all physical files and records its message on failure.
    /// </summary>
    public bool AddressCheck()
    {
      CAddressChecker pAllocCheck = new CAddressChecker();
      pAllocCheck.Files = GetPhysicalFileList();
      if (pAllocCheck.DoCheck() == false)
      {
        m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE_ADDRCHECK, this, pAllocCheck.m_errMsg);
        return false;
      }
      return true;
    }
    /// <summary>
    /// Linear search over all groups; returns the first file with the ID, or null.
    /// </summary>
    public CAllocationFile FindFile(uint nID)
    {
      for (int i = 0; i < PhysicalGroupList.Count; i++)
      {
        CPhysicalAllocationInfo pGrp = (CPhysicalAllocationInfo)PhysicalGroupList[i]; 
        for (int j = 0; j < pGrp.NumOfFiles; j++)
        {
          CAllocationFile pFile = pGrp.GetFile(j);
          if (pFile.FileId == nID)
          {
            return pFile;
          }
        }
      }
      return null;
    }
    public ArrayList GetPhysicalFileList()
    {
      return m_pVolume.GetPhysicalFileList();
    }
    /// <summary>
    /// Every file must be a stream or SSIF file, all of the same kind as the first. The layer-break
    /// file may appear only as the first file and only when the break is not LayerOver.
    /// </summary>
    public bool IsInterleavedOK(CPhysicalAllocationInfo pGrp)
    {
      string errMsg = null;
      bool bSsif = false;
      for (int i = 0; i < pGrp.NumOfFiles; i++)
      {
        CAllocationFile pFile = pGrp.GetFile(i);
        if ((pFile.IsStreamFile == false) && (pFile.IsSSIFFile == false))
        {
          errMsg = string.Format("Things except m2ts or SSIF were specified for the interleave group. {0}", pFile.FilePath);
          m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, errMsg);
          return false;
        }
        if (i == 0)
        {
          bSsif = pFile.IsSSIFFile;
        }
        else
        {
          if (pFile.IsSSIFFile != bSsif)
          {
            errMsg = string.Format("Interleave group mixes M2TS and SSIF files. {0}", pFile.FilePath);
            m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, errMsg);
            return false;
          }
        }
        if ((m_pLayerBreak != null) && (pFile.FileId == m_pLayerBreak.LayerBreak_FileId))
        {
          if ((m_pLayerBreak.LayerOver == true) || ((m_pLayerBreak.LayerOver == false) && (i > 0)))
          {
            errMsg = string.Format("The file in Interleaved Group cannot specify LayerBreak. {0}", pFile.FilePath);
            m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, errMsg);
            return false;
          }
        }
      }
      return true;
    }
    /// <summary>
    /// The layer-break file may be only the first file of a slide-show group and only without
    /// LayerOver.
    /// </summary>
    public bool IsBsOK(CPhysicalAllocationInfo pGrp)
    {
      CAllocationFile pFile = null;
      string errMsg = null;
      if (m_pLayerBreak != null)
      {
        for (int i = 0; i < pGrp.NumOfFiles; i++)
        {
          pFile = pGrp.GetFile(i);
          if (pFile.FileId == m_pLayerBreak.LayerBreak_FileId)
          {
            if ((m_pLayerBreak.LayerOver == true) || ((m_pLayerBreak.LayerOver == false) && (i > 0)))
            {
              errMsg = string.Format("The file in Browsable Slide Show group cannot specify LayerBreak. {0}", pFile.FilePath);
              m_pError.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this, errMsg);
              return false;
            }
          }
        }
      }
      return true;
    }
    /// <summary>
    /// Drive type selects the DVD or BD limits used by the checks and is copied into helpers and
    /// the layer break when they are created.
    /// </summary>
    public void SetDriveType(MuxDriveType type)
    {
      m_driveType = type;
    }
    /// <summary>
    /// Fills a six-slot buffer (slots 3 and 4 left empty) with the component, class, calling method
    /// name from the stack (empty if no frame) and message, and passes it to InternalWarning.
    /// </summary>
    private int DoWarning(MuxStatusCode code, string pMsg)
    {
      string[] replaceBuf = new string[6];
      string strFunc = "";
      for (int i = 0; i < replaceBuf.Length; i++)
      {
        replaceBuf[i] = "";
      }
      System.Diagnostics.StackTrace st = new System.Diagnostics.StackTrace();
      if (st.FrameCount >= 2)
      {
        strFunc = st.GetFrame(1).GetMethod().Name;
      }
      replaceBuf[0] = "FS Component";
      replaceBuf[1] = "CAllocator";
      replaceBuf[2] = strFunc;
      replaceBuf[5] = pMsg;
      int ret = InternalWarning(code, replaceBuf);
      replaceBuf = null;
      return ret;
    }
  }
}
