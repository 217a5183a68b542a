/*
 * Assigns disc positions (LBNs) to the extents of the files registered for one layer and checks
 * that the layout keeps playback seamless. Callers add files with AddFile and attach the
 * allocator, volume manager, seamless-connection unit and error object through the setters.
 * AllocateNormal lays the files out back to back in fixed-size chunks. CalcExtent instead splits
 * every file into interleaved parts on working copies of their extents, raising the part count
 * until jump-distance and minimum-extent-size checks pass, then writes the copies back.
 * ReAllocateSSIFs re-places the extents of an already contiguous group of SSIF files in
 * round-robin runs, mirrors the new LBNs into their 2D and dependent files, and writes a log of
 * every run.
 */
namespace FileAllocator {

/// <summary>
/// Every failure path uses status Code_2002: a message is first staged in m_pError with
/// SetTempErrorList, then handed to base.SetErrorInfo, sometimes by the caller rather than by the
/// method that found the problem.
/// </summary>
internal class CMultiStoryManager : MuxBase.CMuxBase {
    /// <summary>
    /// Start LBN used by AllocateNormal and DoInterleave. AllocateNormal advances it past the last
    /// sector it assigns, and GetLastLBN reports it.
    /// </summary>
    public uint m_nLBN;
    /// <summary>
    /// Layer number passed into every CMultiStoryFileInfo created by AddFile and into every extent
    /// AllocateNormal adds.
    /// </summary>
    public byte m_nLayer;
    /// <summary>
    /// Holds CMultiStoryFileInfo objects in the order AddFile received them. ReAllocateSSIFs
    /// reorders the list in place by top LBN.
    /// </summary>
    public System.Collections.ArrayList m_pFileList;
    public CAllocator m_pAlloc;
    public FSCommon.CVolumeManager m_pVolume;
    public CSeamlessConUnit m_pScUnit;
    public MuxBase.MuxDriveType m_driveType;
    /// <summary>
    /// Set to true by CalcExtent when interleaving returns code 2. It is passed to each file's
    /// CalcExtent and makes CheckMinExtentSizeCur return -1 instead of 2. No code in this class
    /// sets it back to false.
    /// </summary>
    public bool m_fileSizeMode;
    /// <summary>
    /// Must be set through SetError before GetLastError or any path that can fail, because those
    /// paths dereference it without a null check.
    /// </summary>
    private FSCommon.CErrorDetail m_pError;

    /// <summary>
    /// Leaves m_nLBN and m_nLayer at zero. Use the other constructor, or set the public fields,
    /// before allocating anywhere other than LBN 0 on layer 0.
    /// </summary>
    public CMultiStoryManager(MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD) : base(pED, pWD) {
        this.m_nLBN = 0u;
        this.m_nLayer = 0;
        this.m_pAlloc = null;
        this.m_pVolume = null;
        this.m_pScUnit = null;
        this.m_pFileList = new System.Collections.ArrayList();
        this.m_driveType = MuxBase.MuxDriveType.DT_1X;
        this.m_fileSizeMode = false;
    }

    public CMultiStoryManager(uint nLBN, byte nLayer, MuxBase.ErrorDelegate pED, MuxBase.WarningDelegate pWD) : base(pED, pWD) {
        this.m_pAlloc = null;
        this.m_pVolume = null;
        this.m_pScUnit = null;
        this.m_nLBN = nLBN;
        this.m_nLayer = nLayer;
        this.m_pFileList = new System.Collections.ArrayList();
        this.m_driveType = MuxBase.MuxDriveType.DT_1X;
        this.m_fileSizeMode = false;
    }

    public void SetError(FSCommon.CErrorDetail pError) {
        this.m_pError = pError;
    }

    /// <summary>
    /// Returns the description held by m_pError, so the text comes from whichever method last
    /// staged an error.
    /// </summary>
    public string GetLastError() {
        return this.m_pError.GetLastErrorDescription();
    }

    /// <summary>
    /// m_pScUnit is read by the jump-distance and minimum-extent-size checks, m_pAlloc by FindFile
    /// lookups and the log folder of ReAllocateSSIFs, and m_pVolume only by AllocateNormal. Each
    /// must be set before the path that reads it runs.
    /// </summary>
    public void SetSeamlessConUnit(CSeamlessConUnit pScUnit) {
        this.m_pScUnit = pScUnit;
    }

    public void SetAllocator(CAllocator pAlloc) {
        this.m_pAlloc = pAlloc;
    }

    public void SetVolumeManager(FSCommon.CVolumeManager pVolume) {
        this.m_pVolume = pVolume;
    }

    public void SetDriveType(MuxBase.MuxDriveType type) {
        this.m_driveType = type;
    }

    /// <summary>
    /// Wraps the file with this manager's layer and appends it. Always returns true, and does not
    /// check for duplicates or null.
    /// </summary>
    public bool AddFile(FSCommon.CAllocationFile pFile) {
        CMultiStoryFileInfo pInfo = new CMultiStoryFileInfo(pFile, this.m_nLayer);
        this.m_pFileList.Add(pInfo);
        return true;
    }

    public int JumpSectors(System.Collections.ArrayList extentList, int firstIdx, int curIdx) {
        int[] jumps = new int[] { 640000, 40000, 20000, 10000, 5000 };
        int[] extLens = new int[] { 650, 330, 270, 210, 179 };
        for (int i = 0; i < jumps.Length; i++) {
            int len = extLens[i];
        }
        return 0;
    }

    /// <summary>
    /// The SSIF must have exactly twice as many extents as its 2D file, and each odd SSIF extent i
    /// must match 2D extent i/2 in both LBN and sector count. For six SSIF extents, 1, 3 and 5 are
    /// compared with 2D extents 0, 1 and 2. Even extents are not checked here.
    /// </summary>
    private bool VerifyNo2DPath(CMultiStoryFileInfo lmf) {
        int extentCount = lmf.m_pFile.NumOfExtents;
        if (extentCount != lmf.m_pFile.File2D.NumOfExtents * 2) {
            m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, "SSIF has 2D path with different number of extents.");
            base.SetErrorInfo(MuxCommon.MuxStatusCode.Code_2002, m_pError.GetErrorList());
            return false;
        }
        for (int i = 1; i < extentCount; i += 2) {
            int idx = i / 2;
            FSCommon.CExtent ext1 = lmf.m_pFile.GetExtent(i);
            FSCommon.CExtent ext2 = lmf.m_pFile.File2D.GetExtent(idx);
            if (ext1.LBN != ext2.LBN || ext1.ExtentSector != ext2.ExtentSector) {
                m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, "SSIF has 2D path with different extent.");
                base.SetErrorInfo(MuxCommon.MuxStatusCode.Code_2002, m_pError.GetErrorList());
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Right-aligns s with leading spaces to width d for the log columns. For example, ("42", 4)
    /// gives "  42". A string already at least d long is returned unchanged, never cut.
    /// </summary>
    private static string padleft(string s, int d) {
        string result;
        if (s.Length >= d) {
            result = s;
        }
        else {
            System.Text.StringBuilder b = new System.Text.StringBuilder(d);
            for (int i = s.Length; i < d; i++) {
                b.Append(" ");
            }
            b.Append(s);
            result = b.ToString();
        }
        return result;
    }

    /// <summary>
    /// With fewer than two files the method returns true and changes nothing. Otherwise the files
    /// must already sit back to back with no gaps. Their combined region, from the first file's top
    /// LBN to the final file's last LBN, is then refilled with runs taken from each file in turn.
    /// </summary>
    public bool ReAllocateSSIFs() {
        bool result;
        if (this.m_pFileList.Count < 2) {
            result = true;
        }
        else {
            // Sorting by top LBN lets the loop below treat each file as the direct successor of
            // the previous one.
            this.m_pFileList.Sort(new CMultiStoryManager.SSIFSorter());
            CMultiStoryFileInfo last = this.GetFile(0);
            // The first file is verified here and every later file inside the loop, so a 2D
            // mismatch anywhere returns false before any LBN changes.
            if (this.VerifyNo2DPath(last)) {
                System.IO.Stream hLOG = null;
                System.IO.StreamWriter m_fpLOG = null;
                try {
                    System.Text.StringBuilder sb = new System.Text.StringBuilder();
                    // The file names without extensions, joined with "-" in sorted order, become
                    // the log name, for example "A-B" giving "A-B.log".
                    sb.Append(System.IO.Path.GetFileNameWithoutExtension(last.m_pFile.FileName));
                    uint topLBN = last.GetTopLBN();
                    ulong endLBN = 0uL;
                    // maxSpan tracks the largest file span in sectors, and totalBytes the total span in
                    // bytes. The span is last minus top, so each file counts one sector short.
                    uint maxSpan = last.GetLastLBN() - last.GetTopLBN();
                    ulong totalBytes = 0uL + (ulong)maxSpan * 2048uL;
                    for (int i = 1; i < this.GetFileCount(); i++) {
                        CMultiStoryFileInfo info = this.GetFile(i);
                        sb.Append("-");
                        // Because the list is sorted, a top LBN that is not strictly greater than
                        // the previous one can only mean two files share a start LBN.
                        if (info.GetTopLBN() <= last.GetTopLBN()) {
                            this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, "SSIF interleaved files not sorted!");
                            base.SetErrorInfo(MuxCommon.MuxStatusCode.Code_2002, this.m_pError.GetErrorList());
                            return false;
                        }
                        if (last.GetLastLBN() >= info.GetTopLBN()) {
                            this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, "SSIF interleaved files overlap!");
                            base.SetErrorInfo(MuxCommon.MuxStatusCode.Code_2002, this.m_pError.GetErrorList());
                            return false;
                        }
                        // The next file must start on the sector right after the previous file's
                        // last one. For example, a file ending at 4999 must be followed by one
                        // starting at 5000.
                        if (last.GetLastLBN() + 1u != info.GetTopLBN()) {
                            this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, "SSIF interleaved files have gap!");
                            base.SetErrorInfo(MuxCommon.MuxStatusCode.Code_2002, this.m_pError.GetErrorList());
                            return false;
                        }
                        last = info;
                        sb.Append(System.IO.Path.GetFileNameWithoutExtension(last.m_pFile.FileName));
                        if (!this.VerifyNo2DPath(last)) {
                            return false;
                        }
                        uint span = last.GetLastLBN() - last.GetTopLBN();
                        totalBytes += (ulong)span * 2048uL;
                        if (span > maxSpan) {
                            maxSpan = span;
                        }
                        // endLBN ends as the last LBN of the final file and bounds the placement loop
                        // below.
                        endLBN = last.GetLastLBN();
                    }
                    // FileMode.Create replaces any log left by an earlier run with the same file
                    // set.
                    string logname = System.IO.Path.Combine(this.m_pAlloc.FsIntermediateFolder, System.IO.Path.ChangeExtension(sb.ToString(), ".log"));
                    hLOG = new System.IO.FileStream(logname, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
                    m_fpLOG = new System.IO.StreamWriter(hLOG, System.Text.Encoding.UTF8);
                    // partBytes is both the byte target per partition and the maximum allowed jump.
                    // numParts is the total divided by it, rounded up, so a total of 3,000,000,000
                    // bytes gives 3 partitions.
                    ulong partBytes = 1200000000uL;
                    long largestBytes = (long)((ulong)maxSpan * 2048uL);
                    int numParts = (int)((uint)((totalBytes + partBytes - 1uL) / partBytes));
                    m_fpLOG.WriteLine("Largest SSIF: " + largestBytes.ToString("#,#"));
                    bool done = false;
                    // exCount and totalOffset depend only on the original layout, so they are
                    // computed once and kept across passes.
                    int[] exCount = new int[this.m_pFileList.Count];
                    long[] totalOffset = new long[this.m_pFileList.Count];
                    for (int i = 0; i < this.m_pFileList.Count; i++) {
                        CMultiStoryFileInfo info2 = this.GetFile(i);
                        // exCount holds each file's extent count and is the stop index.
                        // totalOffset is the full byte span, including the last sector, for
                        // example 1000 sectors giving 2,048,000 bytes.
                        exCount[i] = info2.m_pFile.NumOfExtents;
                        uint topLBN2 = info2.GetTopLBN();
                        totalOffset[i] = (long)(info2.GetLastLBN() + 1u - topLBN2) * 2048L;
                    }
                    // At most five passes are made. A pass that ends with done still false, after
                    // a zero-byte run or an over-long jump, triggers a full restart with the
                    // raised numParts.
                    for (int pass = 0; pass < 5; pass++) {
                        if (done) break;
                        done = true;
                        m_fpLOG.WriteLine("Number of partitions: " + numParts);
                        // All per-file progress (next extent index, carried overshoot, last run
                        // size) is reset each pass, so a retry re-places every extent from the
                        // start.
                        int[] exCurIdx = new int[this.m_pFileList.Count];
                        long[] saveDataSize = new long[this.m_pFileList.Count];
                        long[] partSize = new long[this.m_pFileList.Count];
                        for (int i = 0; i < this.m_pFileList.Count; i++) {
                            exCurIdx[i] = 0;
                            saveDataSize[i] = 0L;
                            partSize[i] = 0L;
                        }
                        int k = 0;
                        // Placement reuses exactly the region the files occupied, starting at the
                        // first file's top LBN. It stops once writeLBN reaches endLBN.
                        uint writeLBN = topLBN;
                        int round = 0;
                        while (writeLBN < endLBN) {
                            // k selects the file whose next run is placed. It only advances after
                            // a run is actually written, which keeps the files alternating in list
                            // order.
                            CMultiStoryFileInfo runInfo = this.GetFile(k);
                            int idx = exCurIdx[k];
                            long runBytes = 0L;
                            string cond4 = string.Empty;
                            FSCommon.CExtent firstExt = runInfo.m_pFile.GetExtent(idx);
                            // When file k has no extent left at its index, runBytes stays 0.
                            // Nothing is placed, and k simply moves on to the next file.
                            if (firstExt != null) {
                                ulong aTCFirst = firstExt.ATCFirst;
                                // share is this file's per-partition share minus what earlier runs
                                // already took beyond their share, so an overshoot is repaid in
                                // the next run.
                                long share = totalOffset[k] / (long)numParts - saveDataSize[k];
                                bool isLJMCandidate = false;
                                cond4 = string.Empty;
                                // A run keeps taking extents until it has reached its share and
                                // its last extent is a long-jump candidate, or until the file's
                                // extents run out. A run can therefore end only on an odd, 2D-path
                                // extent unless the file is exhausted.
                                while ((runBytes < share || !isLJMCandidate) && idx < exCount[k]) {
                                    FSCommon.CExtent runExt = runInfo.m_pFile.GetExtent(idx);
                                    runBytes += runExt.ExtentLength;
                                    // Only odd indexes can end a run, because those are the
                                    // extents shared with the 2D file according to VerifyNo2DPath.
                                    isLJMCandidate = ((idx & 1) != 0 && runExt.IsLongJumpCandidate);
                                    cond4 = string.Empty;
                                    if (isLJMCandidate) {
                                        if (runBytes >= share) {
                                            // The Condition 4 check works out a minimum run size
                                            // from the data rate over the run's arrival-time span.
                                            // packets counts 192-byte packets and seconds is the span in seconds
                                            // on a 27 MHz clock, so 27,000,000 ticks is 1 s.
                                            long packets = runBytes / 192L;
                                            ulong atcEnd = 0uL;
                                            // When the run reaches the file's final extent, this
                                            // fixed byte count stands in for the next extent's
                                            // size, and the ATC span ends at the last arrival time
                                            // plus a delta.
                                            double nextExtSize = 6488064.0;
                                            bool logCond4 = true;
                                            if (idx + 1 < exCount[k]) {
                                                FSCommon.CExtent nextExt = runInfo.m_pFile.GetExtent(idx + 1);
                                                atcEnd = nextExt.ATCFirst;
                                                nextExtSize = (double)nextExt.ExtentLength;
                                            }
                                            else {
                                                atcEnd = runExt.ATCLast;
                                                ulong atcDelta = 0uL;
                                                if (runInfo.m_pFile.File2D.CLPI.ATC_delta_Value == null || runInfo.m_pFile.File2D.CLPI.ATC_delta_Value.Count <= 0) {
                                                    // The delta is the ceiling of 40,607,999,999 plus
                                                    // one divided by m_nRecRate times 8. For example, a
                                                    // product of 10,000,000 gives 4061.
                                                    atcDelta = (40607999999uL + runInfo.m_pFile.File2D.ClipFileInfo.m_nRecRate * 8uL) / (runInfo.m_pFile.File2D.ClipFileInfo.m_nRecRate * 8uL);
                                                    // Without ATC deltas, logCond4 is false, so a Condition
                                                    // 4 failure is neither logged nor used to reject the
                                                    // candidate.
                                                    logCond4 = false;
                                                }
                                                else {
                                                    // When ATC delta values exist, the largest one is
                                                    // added to the last extent's ATCLast.
                                                    foreach (uint delta in runInfo.m_pFile.File2D.CLPI.ATC_delta_Value) {
                                                        if ((ulong)delta > atcDelta) {
                                                            atcDelta = (ulong)delta;
                                                        }
                                                    }
                                                }
                                                atcEnd += atcDelta;
                                            }
                                            double seconds = (double)(atcEnd - aTCFirst) / 27000000.0;
                                            // rate counts 188 payload bytes of every 192-byte
                                            // packet as bits per second over the run's time span,
                                            // rounded up.
                                            double rate = System.Math.Ceiling((double)(packets * 188L * 8L) / seconds);
                                            double firstExtSize = (double)firstExt.ExtentLength;
                                            double readRate = 72000000.0;
                                            // tdiff is the extra time, in milliseconds at the
                                            // fixed 72,000,000 read rate, needed to read the next
                                            // extent beyond the run's first extent, rounded up.
                                            double tdiff = System.Math.Ceiling((nextExtSize - firstExtSize) * 8000.0 / readRate);
                                            double f1 = (670.0 + tdiff) * 9000.0;
                                            double f2 = rate * 192.0 / (readRate * 188.0 - rate * 192.0);
                                            double minRunSize = System.Math.Ceiling(f1 * f2);
                                            cond4 = string.Format(" Cond 4: Rextss={0}, Sextss={1}", rate.ToString(), minRunSize.ToString("#,#"));
                                            // A failing check clears isLJMCandidate, so the loop
                                            // keeps adding extents and tries the next odd
                                            // candidate. The cond4 text of the last check made
                                            // still appears in the run's log line.
                                            if (minRunSize > (double)runBytes) {
                                                if (logCond4) {
                                                    m_fpLOG.WriteLine(string.Concat(new object[]
                                                    {
                                                    "Condition 4 failed for ",
                                                    runInfo.m_pFile.FileName,
                                                    cond4,
                                                    " size=",
                                                    runBytes,
                                                    ", extent=",
                                                    idx,
                                                    " tdiff=",
                                                    tdiff,
                                                    " f1=",
                                                    f1,
                                                    " f2=",
                                                    f2,
                                                    " S1stext2EXTSSnext=",
                                                    nextExtSize,
                                                    " S1stext2EXTSS=",
                                                    firstExtSize
                                                    }));
                                                    isLJMCandidate = false;
                                                }
                                            }
                                        }
                                    }
                                    idx++;
                                }
                                // A run that took no bytes cannot be placed. numParts is raised
                                // and the same file is retried without advancing k, so share is
                                // recomputed from the new count.
                                if (runBytes == 0L) {
                                    this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, "Cannot divide file " + runInfo.m_pFile.FileName + ": cannot interleave SSIFs.");
                                    base.SetErrorInfo(MuxCommon.MuxStatusCode.Code_2002, this.m_pError.GetErrorList());
                                    done = false;
                                    numParts++;
                                    continue;
                                }
                                // The overshoot is carried into this file's next run. For example,
                                // a share of 1,000,000,000 and a run of 1,050,000,000 store
                                // 50,000,000, which lowers the next share to 950,000,000.
                                saveDataSize[k] = runBytes - share;
                            }
                            // partSize keeps each file's most recent run size for the jump sum
                            // below.
                            partSize[k] = runBytes;
                            long jumpBytes = 0L;
                            // The jump sum adds the current run and walks backwards cyclically
                            // over Count-1 entries. With three files and k=0, it sums partSize[0]
                            // and partSize[2]. With two files, it is just the current run.
                            int back = k;
                            for (int curIdx = 0; curIdx < this.m_pFileList.Count - 1; curIdx++) {
                                jumpBytes += partSize[back];
                                if (back == 0) {
                                    back = this.m_pFileList.Count - 1;
                                }
                                else {
                                    back--;
                                }
                            }
                            // Each run is logged with its first and last extent index, starting
                            // LBN, byte size, jump sum and any Condition 4 text, before the jump
                            // limit is checked.
                            m_fpLOG.WriteLine(string.Concat(new string[]
                            {
                            "For ",
                            runInfo.m_pFile.FileName,
                            " extent from ",
                            FileAllocator.CMultiStoryManager.padleft(exCurIdx[k].ToString(), 4),
                            " (",
                            FileAllocator.CMultiStoryManager.padleft(writeLBN.ToString("#,#"), 9),
                            " ) to ",
                            FileAllocator.CMultiStoryManager.padleft((idx - 1).ToString(), 4),
                            " of ",
                            FileAllocator.CMultiStoryManager.padleft(runBytes.ToString("#,#"), 13),
                            " bytes, jump distance ",
                            FileAllocator.CMultiStoryManager.padleft(jumpBytes.ToString("#,#"), 14),
                            cond4
                            }));
                            // A jump over partBytes is rejected before any LBN is written. numParts
                            // goes up and the same file is recomputed in this pass, while
                            // done=false forces another pass.
                            if (jumpBytes > (long)partBytes) {
                                this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, "Jump exceeds maximum: cannot interleave SSIFs.");
                                base.SetErrorInfo(MuxCommon.MuxStatusCode.Code_2002, this.m_pError.GetErrorList());
                                done = false;
                                numParts++;
                            }
                            else {
                                // Each extent in the run is given consecutive LBNs from writeLBN. Odd
                                // indexes are mirrored into the 2D file and even indexes into the
                                // dependent file, each at index/2, which keeps VerifyNo2DPath
                                // true.
                                while (exCurIdx[k] < idx) {
                                    FSCommon.CExtent placeExt = runInfo.m_pFile.GetExtent(exCurIdx[k]);
                                    uint extentSector = placeExt.ExtentSector;
                                    placeExt.LBN = writeLBN;
                                    writeLBN += extentSector;
                                    if ((exCurIdx[k] & 1) != 0) {
                                        FSCommon.CExtent ext2D = runInfo.m_pFile.File2D.GetExtent(exCurIdx[k] / 2);
                                        ext2D.LBN = placeExt.LBN;
                                    }
                                    else {
                                        FSCommon.CExtent extDependent = runInfo.m_pFile.FileDependent.GetExtent(exCurIdx[k] / 2);
                                        extDependent.LBN = placeExt.LBN;
                                    }
                                    exCurIdx[k]++;
                                }
                                // After the last file, k wraps to 0 so the next run comes from the
                                // first file again.
                                k++;
                                if (k >= this.m_pFileList.Count) {
                                    k = 0;
                                    round++;
                                }
                            }
                        }
                    }
                    // If the fifth pass still failed, the method returns false. The extents placed
                    // during that pass keep their new LBNs.
                    if (!done) {
                        result = false;
                        return result;
                    }
                }
                catch (System.Exception ex) {
                    this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, ex.Message);
                    base.SetErrorInfo(MuxCommon.MuxStatusCode.Code_2002, this.m_pError.GetErrorList());
                    result = false;
                    return result;
                }
                finally {
                    if (m_fpLOG != null) {
                        m_fpLOG.Close();
                    }
                    if (hLOG != null) {
                        hLOG.Close();
                    }
                }
                for (int m = 0; m < this.m_pFileList.Count; m++) {
                    this.VerifyNo2DPath(this.GetFile(m));
                }
                result = true;
            }
            else {
                result = false;
            }
        }
        return result;
    }

    /// <summary>
    /// Places the files one after another from m_nLBN, splitting each file into extents of at most
    /// 1,073,676,288 bytes. It always returns true and leaves m_nLBN at the first sector after the
    /// last file.
    /// </summary>
    public bool AllocateNormal() {
        CMultiStoryFileInfo info = null;
        uint chunk = 0u;
        uint chunkSectors = 0u;
        uint lbn = 0u;
        long remaining = 0L;
        int fileCount = this.m_pFileList.Count;
        lbn = this.m_nLBN;
        for (int i = 0; i < fileCount; i++) {
            info = this.GetFile(i);
            if (info != null) {
                if (i == 0) {
                    // Only the first file's start goes through AdjustEccBlock. Every later file
                    // starts on the sector right after the previous file's last extent.
                    lbn = this.m_pVolume.AdjustEccBlock(lbn, true);
                }
                remaining = info.m_pFile.FileSize;
                while (remaining > 0L) {
                    // The cap equals exactly 524,256 sectors. For example, a 2,000,000,000-byte
                    // file gives one full chunk and then 926,323,712 bytes, which round up to
                    // 452,307 sectors because 1,024 bytes spill into the last sector.
                    chunk = ((1073676288L < remaining) ? 1073676288u : ((uint)remaining));
                    chunkSectors = chunk / 2048u;
                    if (chunk % 2048u != 0u) {
                        chunkSectors += 1u;
                    }
                    info.m_pFile.AddExtent(this.m_nLayer, lbn, chunk, chunkSectors);
                    lbn += chunkSectors;
                    remaining -= chunk;
                }
            }
        }
        this.m_nLBN = lbn;
        return true;
    }

    /// <summary>
    /// Works on copies of the extents made by CopyExtent, and writes them back to the files only on
    /// success. If the current layout already passes the jump-distance and minimum-extent-size
    /// checks, it returns true without interleaving.
    /// </summary>
    public bool CalcExtent() {
        bool result;
        bool ret = false;
        int nRct = 0;
        this.CopyExtent();
        if (this.CheckJumpDistance()) {
            nRct = this.CheckMinExtentSize();
            if (nRct == 0) {
                this.ClearMultiStoryFileInfo();
                result = true;
                return result;
            }
            // A negative check result is a hard error. A result of 1 or 2, or a failed jump check,
            // falls through to interleaving.
            if (nRct < 0) {
                this.ClearMultiStoryFileInfo();
                base.SetErrorInfo(MuxCommon.MuxStatusCode.Code_2002, this.m_pError.GetErrorList());
                result = false;
                return result;
            }
        }
        // Interleaving starts at two parts. Code 1 adds one part. Code 2 switches on file-size
        // mode and restarts at two parts, because nPart is set to 1 and then incremented. Code -1
        // fails. Any other code ends the loop if the jump distances pass, and otherwise adds a
        // part. The loop has no upper bound on nPart.
        int nPart = 2;
        for (;;) {
            nRct = this.DoInterleave(nPart);
            if (nRct != 1) {
                if (nRct == 2) {
                    this.m_fileSizeMode = true;
                    nPart = 1;
                }
                else {
                    if (nRct == -1) {
                        ret = false;
                        break;
                    }
                    ret = this.CheckJumpDistance();
                    if (ret) {
                        break;
                    }
                }
            }
            nPart++;
        }
        // Alignment files are closed on both the success and failure paths, before the result is
        // reported.
        this.ClearMultiStoryFileInfo();
        if (ret) {
            // Only after a successful interleave are the working extents copied back and the
            // staged errors cleared.
            this.StoreExtent();
            this.m_pError.Clear(this);
        }
        else {
            base.SetErrorInfo(MuxCommon.MuxStatusCode.Code_2002, this.m_pError.GetErrorList());
        }
        return ret;
    }

    public uint GetLastLBN() {
        return this.m_nLBN;
    }

    public byte GetLayerNo() {
        return this.m_nLayer;
    }

    /// <summary>
    /// Returns null for an index at or beyond the count. A negative index reaches the ArrayList
    /// indexer, which throws.
    /// </summary>
    private CMultiStoryFileInfo GetFile(int nIdx) {
        CMultiStoryFileInfo result;
        if (nIdx >= this.GetFileCount()) {
            result = null;
        }
        else {
            result = ((CMultiStoryFileInfo)this.m_pFileList[nIdx]);
        }
        return result;
    }

    private int GetFileCount() {
        return this.m_pFileList.Count;
    }

    /// <summary>
    /// Applies three checks to each file in order: gaps between its own extents, the jump from each
    /// predecessor, and the jump to each successor. The first failure stops the scan, with its
    /// message staged but not yet reported.
    /// </summary>
    private bool CheckJumpDistance() {
        CMultiStoryFileInfo info = null;
        for (int i = 0; i < this.m_pFileList.Count; i++) {
            info = this.GetFile(i);
            if (!this.CheckJumpDistanceMine(info)) {
                return false;
            }
            if (!this.CheckJumpDistanceFrom(info)) {
                return false;
            }
            if (!this.CheckJumpDistanceTo(info)) {
                return false;
            }
        }
        return true;
    }

    private bool CheckJumpDistanceMine(CMultiStoryFileInfo pInfo) {
        FSCommon.CExtent pCurrentExtent = null;
        FSCommon.CExtent pNextExtent = null;
        uint nStart = 0u;
        uint nJump = 0u;
        int extentNum = pInfo.m_pExtList.Count;
        // Limit in sectors: 128,000 for DT_6X and 640,000 otherwise. A gap equal to the limit
        // already fails.
        nJump = (uint)((this.m_driveType == MuxBase.MuxDriveType.DT_6X) ? 128000 : 640000);
        for (int i = 0; i < extentNum; i++) {
            pNextExtent = null;
            pCurrentExtent = (FSCommon.CExtent)pInfo.m_pExtList[i];
            if (i < extentNum - 1) {
                pNextExtent = (FSCommon.CExtent)pInfo.m_pExtList[i + 1];
            }
            if (pNextExtent != null) {
                // The gap is measured from the sector after the current extent to the next
                // extent's start. An extent at 1000 spanning 100 sectors, followed by one at 1300,
                // gives a gap of 200.
                nStart = pNextExtent.LBN - (pCurrentExtent.LBN + pCurrentExtent.ExtentSector);
                if (nStart >= nJump) {
                    string strError = string.Format("The jump distance is too large to do SeamlessConnection. {0}", pInfo.m_pFile.FileName);
                    this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, strError);
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Checks the distance from each predecessor's last LBN to this file's top LBN. Predecessors
    /// come from the seamless-connection unit and are resolved through the allocator. IDs the
    /// allocator cannot find are skipped.
    /// </summary>
    private bool CheckJumpDistanceFrom(CMultiStoryFileInfo pInfo) {
        uint nJump = 0u;
        string strError = null;
        if (pInfo == null) {
            return true;
        }
        System.Collections.ArrayList idListFrom = this.m_pScUnit.GetFromIDs(pInfo.m_pFile.FileId);
        if (idListFrom == null) {
            return true;
        }
        uint curLBN = pInfo.GetTopLBN();
        for (int i = 0; i < idListFrom.Count; i++) {
            FSCommon.CAllocationFile pFile = this.m_pAlloc.FindFile(System.Convert.ToUInt32(idListFrom[i]));
            if (pFile != null) {
                uint startLBN = pFile.GetLastLBN();
                // The unsigned difference is reinterpreted as int before Abs, so order does not
                // matter. A curLBN of 100 and a startLBN of 150 give a distance of 50.
                uint distance = (uint)System.Math.Abs((int)(curLBN - startLBN));
                bool isLayerOver = this.m_pScUnit.IsLayerOver(System.Convert.ToUInt32(idListFrom[i]), pInfo.m_pFile.FileId);
                // A connection that crosses a layer gets a tighter limit: 8,000 sectors for DT_6X
                // and 40,000 otherwise, instead of 128,000 and 640,000.
                if (isLayerOver) {
                    nJump = (uint)((this.m_driveType == MuxBase.MuxDriveType.DT_6X) ? 8000 : 40000);
                    if (distance >= nJump) {
                        strError = string.Format("The jump distance is too large to do SeamlessConnection. {0} to {1}", pFile.FileName, pInfo.m_pFile.FileName);
                        this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, strError);
                        return false;
                    }
                } else {
                    nJump = (uint)((this.m_driveType == MuxBase.MuxDriveType.DT_6X) ? 128000 : 640000);
                    if (distance >= nJump) {
                        strError = string.Format("The jump distance is too large to do SeamlessConnection. {0} to {1}", pFile.FileName, pInfo.m_pFile.FileName);
                        this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, strError);
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Mirror of CheckJumpDistanceFrom for outgoing connections. It measures from this file's last
    /// LBN to each successor's top LBN, with the same limits and the same layer-over rule.
    /// </summary>
    private bool CheckJumpDistanceTo(CMultiStoryFileInfo pInfo) {
        uint nJump = 0u;
        string strError = null;
        if (pInfo == null) {
            return true;
        }
        System.Collections.ArrayList idListTo = this.m_pScUnit.GetToIDs(pInfo.m_pFile.FileId);
        if (idListTo == null) {
            return true;
        }
        uint nLastLBN = pInfo.GetLastLBN();
        for (int i = 0; i < idListTo.Count; i++) {
            FSCommon.CAllocationFile pFile = this.m_pAlloc.FindFile(System.Convert.ToUInt32(idListTo[i]));
            if (pFile != null) {
                uint nTop = pFile.GetTopLBN();
                uint distance = (uint)System.Math.Abs((int)(nTop - nLastLBN));
                if (this.m_pScUnit.IsLayerOver(pInfo.m_pFile.FileId, System.Convert.ToUInt32(idListTo[i]))) {
                    nJump = (uint)((this.m_driveType == MuxBase.MuxDriveType.DT_6X) ? 8000 : 40000);
                    if (distance >= nJump) {
                        strError = string.Format("The jump distance is too large to do SeamlessConnection. {0} to {1}", pInfo.m_pFile.FileName, pFile.FileName);
                        this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, strError);
                        return false;
                    }
                } else {
                    nJump = (uint)((this.m_driveType == MuxBase.MuxDriveType.DT_6X) ? 128000 : 640000);
                    if (distance >= nJump) {
                        strError = string.Format("The jump distance is too large to do SeamlessConnection. {0} to {1}", pInfo.m_pFile.FileName, pFile.FileName);
                        this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, strError);
                        return false;
                    }
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Combines the predecessor and current checks file by file. A negative code returns at once.
    /// Otherwise 2 from the current check wins over 1, and 1 from either check returns. Only if
    /// every file gives 0 is the result 0.
    /// </summary>
    private int CheckMinExtentSize() {
        CMultiStoryFileInfo pInfo = null;
        int nRct = 0;
        int nRctCur = 0;
        for (int i = 0; i < this.m_pFileList.Count; i++) {
            pInfo = this.GetFile(i);
            nRct = this.CheckMinExtentSizePrev(pInfo);
            if (nRct < 0) {
                return nRct;
            }
            nRctCur = this.CheckMinExtentSizeCur(pInfo);
            if (nRctCur < 0) {
                return nRctCur;
            }
            if (nRctCur == 2) {
                return 2;
            }
            if (nRct == 1 || nRctCur == 1) {
                return 1;
            }
        }
        return 0;
    }

    /// <summary>
    /// Returns -1 on a hard error, 1 when a predecessor's last extent is smaller than the required
    /// minimum, and 0 otherwise. SSIF predecessors are not checked.
    /// </summary>
    private int CheckMinExtentSizePrev(CMultiStoryFileInfo pInfo) {
        string strError = null;
        System.Collections.ArrayList idList = this.m_pScUnit.GetFromIDs(pInfo.m_pFile.FileId);
        if (idList == null) {
            return 0;
        }
        uint nTop = pInfo.GetTopLBN();
        for (int i = 0; i < idList.Count; i++) {
            FSCommon.CAllocationFile pPrevFile = this.m_pAlloc.FindFile(System.Convert.ToUInt32(idList[i]));
            if (pPrevFile != null && !pPrevFile.IsSSIFFile) {
                CExtentInfo pei = new CExtentInfo();
                pei.Copy(pPrevFile);
                long firstNo = pei.GetFirstAUNo();
                long lastNo = pei.GetLastAUNo();
                // A negative first or last AU number from CExtentInfo means the clip has no usable
                // extent, which is treated as a hard error.
                if (firstNo < 0L || lastNo < 0L) {
                    strError = string.Format("Because Clip doesn't have Extent, SeamlessConnection cannot be done. {0}", pPrevFile.FileName);
                    this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, strError);
                    return -1;
                }
                uint startPrev = pPrevFile.GetLastLBN();
                // The jump distance passed to CSeamlessExtentSize is measured the same way as in
                // CheckJumpDistanceFrom.
                uint nJump = (uint)System.Math.Abs((int)(nTop - startPrev));
                bool isLayerOver = this.m_pScUnit.IsLayerOver(System.Convert.ToUInt32(idList[i]), pInfo.m_pFile.FileId);
                CSeamlessExtentSize sexts = new CSeamlessExtentSize(pPrevFile, nJump, isLayerOver, this.m_driveType);
                sexts.SetTargetAU(firstNo, lastNo);
                long minSize = sexts.CalcMinSize();
                // A minimum size of zero or less is treated as a failure of the size calculation,
                // and its own error text is staged.
                if (minSize <= 0L) {
                    this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, sexts.m_errorStr);
                    return -1;
                }
                long lastSize = pPrevFile.GetLastExtentSize(true);
                if (lastSize < minSize) {
                    uint lastLen = (uint)(lastSize / 2048L);
                    uint minLen = (uint)(minSize / 2048L);
                    strError = string.Format("Extent size is too small to meet the requirement of Seamless-Connection. Extent size={0} block, Minimum extent size={1} block, File={2}", lastLen, minLen, pPrevFile.FileName);
                    this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, strError);
                    return 1;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Checks this file's last extent against each successor's jump, then every internal gap
    /// between its working extents. It returns -1 for hard errors, 1 when an extent is too small
    /// but larger than the threshold below, 2 when it is at or below the threshold outside
    /// file-size mode, and 0 when all checks pass.
    /// </summary>
    private int CheckMinExtentSizeCur(CMultiStoryFileInfo pInfo) {
        string strError = null;
        uint startPrev = 0u;
        uint endCur = 0u;
        uint nJump = 0u;
        uint lLast = 0u;
        long minSize = 0L;
        CSeamlessExtentSize sext = null;
        // The 500,000-byte threshold is rounded up to whole sectors and then to a multiple of
        // three sectors. 244.1 becomes 245 sectors, then 246, giving 503,808 bytes.
        long lNdxPackSize = 500000L;
        lLast = (uint)(lNdxPackSize / 2048L);
        if (lNdxPackSize % 2048L != 0L) {
            lLast += 1u;
        }
        lLast = (lLast + 2u) / 3u * 3u;
        lNdxPackSize = lLast * 2048u;
        CExtentInfo pei = new CExtentInfo();
        pei.Copy(pInfo.m_pFile);
        long firstNo = pei.GetFirstAUNo();
        long lastNo = pei.GetLastAUNo();
        // The AU range is read from the file itself, and a negative value aborts before any
        // successor is examined.
        if (firstNo < 0L || lastNo < 0L) {
            strError = string.Format("Because Clip doesn't have Extent, SeamlessConnection cannot be done. {0}", pInfo.m_pFile.FileName);
            this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, strError);
            return -1;
        }
        System.Collections.ArrayList idList = this.m_pScUnit.GetToIDs(pInfo.m_pFile.FileId);
        if (idList != null) {
            endCur = pInfo.GetLastLBN();
            for (int i = 0; i < idList.Count; i++) {
                FSCommon.CAllocationFile pNextFile = this.m_pAlloc.FindFile(System.Convert.ToUInt32(idList[i]));
                if (pNextFile != null) {
                    startPrev = pNextFile.GetTopLBN();
                    nJump = (uint)System.Math.Abs((int)(startPrev - endCur));
                    bool isLayerOver = this.m_pScUnit.IsLayerOver(pInfo.m_pFile.FileId, System.Convert.ToUInt32(idList[i]));
                    sext = new CSeamlessExtentSize(pInfo.m_pFile, nJump, isLayerOver, this.m_driveType);
                    sext.SetTargetAU(firstNo, lastNo);
                    minSize = sext.CalcMinSize();
                    if (minSize <= 0L) {
                        this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, sext.m_errorStr);
                        return -1;
                    }
                    // An empty working extent list is a hard error here.
                    int extentNum = pInfo.m_pExtList.Count;
                    if (extentNum <= 0) {
                        strError = "Failed in the acquisition of TS_Recording_rate.";
                        this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, strError);
                        return -1;
                    }
                    long lastSize = pInfo.GetLastExtentSize(true);
                    if (lastSize < minSize) {
                        lLast = (uint)(minSize / 2048L);
                        strError = string.Format("Because extent size reached minimum extent size, Interleave cannot be done any further. File={0}", pInfo.m_pFile.FileName);
                        this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, strError);
                        // An extent above the threshold returns 1, so CalcExtent tries one more
                        // part. At or below it, file-size mode returns -1, and otherwise code 2
                        // makes CalcExtent enable file-size mode.
                        if (lastSize > lNdxPackSize) {
                            return 1;
                        }
                        if (this.m_fileSizeMode) {
                            return -1;
                        }
                        return 2;
                    }
                }
            }
        }
        // The internal checks use a CExtentInfo built from the working extents rather than from
        // the file.
        pei = new CExtentInfo();
        pei.Copy(pInfo.m_pExtList);
        for (int j = 0; j < pInfo.m_pExtList.Count - 1; j++) {
            FSCommon.CExtent pCur = (FSCommon.CExtent)pInfo.m_pExtList[j];
            FSCommon.CExtent pNext = (FSCommon.CExtent)pInfo.m_pExtList[j + 1];
            endCur = pCur.LBN + pCur.ExtentSector;
            startPrev = pNext.LBN;
            nJump = (uint)System.Math.Abs((int)(startPrev - endCur));
            // Adjacent extents with no gap need no minimum size and are skipped.
            if (nJump != 0u) {
                sext = new CSeamlessExtentSize(pInfo.m_pFile, nJump, false, this.m_driveType);
                // For each gap, the AU range is cut off at extent j, so the minimum size reflects
                // the data up to the extent before the jump.
                pei.SetLastExtentNo(j);
                sext.SetTargetAU(pei.GetFirstAUNo(), pei.GetLastAUNo());
                minSize = sext.CalcMinSize();
                if (pCur.ExtentLength < minSize) {
                    lLast = (uint)(minSize / 2048L);
                    strError = string.Format("Because extent size reached minimum extent size, Interleave cannot be done any further. File={0}", pInfo.m_pFile.FileName);
                    this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, strError);
                    if (pCur.ExtentLength > lNdxPackSize) {
                        return 1;
                    }
                    if (this.m_fileSizeMode) {
                        return -1;
                    }
                    return 2;
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Asks each file to split itself into nPart extents. Codes -1, 1 and 2 from a file are
    /// returned at once. Each file's working extents must add up exactly to its FileSize. The parts
    /// are then laid out round-robin and the minimum-extent-size result is returned.
    /// </summary>
    private int DoInterleave(int nPart) {
        CMultiStoryFileInfo info = null;
        int nRct = 0;
        for (int i = 0; i < this.m_pFileList.Count; i++) {
            info = this.GetFile(i);
            nRct = info.CalcExtent(nPart, this.m_fileSizeMode);
            if (nRct == -1) {
                string err = string.Format("Interleave of Extent was not able to be done. - {0}", info.m_errStr);
                this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, err);
                return -1;
            }
            if (nRct == 1) {
                return 1;
            }
            if (nRct == 2) {
                return 2;
            }
            // A mismatch between the summed extent lengths and FileSize is reported as extents too
            // small and returns -1.
            long lSize = 0L;
            for (int j = 0; j < info.m_pExtList.Count; j++) {
                FSCommon.CExtent pExt = (FSCommon.CExtent)info.m_pExtList[j];
                lSize += pExt.ExtentLength;
            }
            if (lSize != info.m_pFile.FileSize) {
                string strError = string.Format("Extent size is too small to meet the requirement of Seamless-Connection. File={0}", info.m_pFile.FileName);
                this.m_pError.SetTempErrorList(MuxCommon.MuxStatusCode.Code_2002, this, strError);
                return -1;
            }
        }
        // Parts are assigned LBNs part by part, then file by file, starting at m_nLBN. For two
        // files with sectors A0=100, B0=80, A1=90 and B1=70 from 1000, the starts are A0 1000, B0
        // 1100, A1 1180 and B1 1270. Every file must have at least nPart working extents. m_nLBN
        // itself is not advanced.
        uint newLBN = this.m_nLBN;
        for (int nPart2 = 0; nPart2 < nPart; nPart2++) {
            for (int i = 0; i < this.m_pFileList.Count; i++) {
                info = this.GetFile(i);
                FSCommon.CExtent pExt2 = (FSCommon.CExtent)info.m_pExtList[nPart2];
                pExt2.LBN = newLBN;
                newLBN += pExt2.ExtentSector;
            }
        }
        return this.CheckMinExtentSize();
    }

    /// <summary>
    /// Appends a copy of each file's current extents to its working list, keeping the long-jump,
    /// layer-break and ATC values that the checks and interleaving read.
    /// </summary>
    private void CopyExtent() {
        CMultiStoryFileInfo info = null;
        FSCommon.CExtent pOriginal = null;
        FSCommon.CExtent pCopied = null;
        int fileNum = 0;
        int extentNum = 0;
        fileNum = this.GetFileCount();
        for (int i = 0; i < fileNum; i++) {
            info = this.GetFile(i);
            extentNum = info.m_pFile.NumOfExtents;
            for (int j = 0; j < extentNum; j++) {
                pOriginal = info.m_pFile.GetExtent(j);
                pCopied = new FSCommon.CExtent(pOriginal.Layer, pOriginal.LBN, pOriginal.ExtentLength, pOriginal.ExtentSector);
                pCopied.IsLongJumpCandidate = pOriginal.IsLongJumpCandidate;
                pCopied.IsLayerBreakCandidate = pOriginal.IsLayerBreakCandidate;
                pCopied.ATCFirst = pOriginal.ATCFirst;
                pCopied.ATCLast = pOriginal.ATCLast;
                info.m_pExtList.Add(pCopied);
            }
        }
    }

    /// <summary>
    /// Replaces each file's extents with its working extents.
    /// </summary>
    private void StoreExtent() {
        CMultiStoryFileInfo info = null;
        int fileNum = this.GetFileCount();
        for (int i = 0; i < fileNum; i++) {
            info = this.GetFile(i);
            this.StoreExtent(info);
        }
    }

    private void StoreExtent(CMultiStoryFileInfo pInfo) {
        FSCommon.CAllocationFile pFile = pInfo.m_pFile;
        FSCommon.CExtent pExt = null;
        int extentNum = pInfo.m_pExtList.Count;
        // Only layer, LBN, length and sector count are passed to AddExtent, so the copied flags
        // and ATC values are not handed back here.
        pFile.RemoveAllExtent();
        for (int i = 0; i < extentNum; i++) {
            pExt = (FSCommon.CExtent)pInfo.m_pExtList[i];
            pFile.AddExtent(pExt.Layer, pExt.LBN, pExt.ExtentLength, pExt.ExtentSector);
        }
    }

    /// <summary>
    /// Closes each file's alignment file. CalcExtent calls this on every exit after CopyExtent.
    /// </summary>
    private void ClearMultiStoryFileInfo() {
        CMultiStoryFileInfo info = null;
        int fileNum = this.GetFileCount();
        for (int i = 0; i < fileNum; i++) {
            info = this.GetFile(i);
            info.CloseAlignmentFile();
        }
    }

    /// <summary>
    /// Orders entries by ascending top LBN. Entries that are not CMultiStoryFileInfo compare as
    /// equal to anything, and so do equal LBNs, which ReAllocateSSIFs then rejects.
    /// </summary>
    private class SSIFSorter : System.Collections.IComparer {
        public SSIFSorter() {

        }

        public int Compare(object x, object y) {
            var f1 = x as CMultiStoryFileInfo;
            if (f1 == null) {
                return 0;
            }
            var f2 = y as CMultiStoryFileInfo;
            if (f2 == null) {
                return 0;
            }
            var a = f1.GetTopLBN();
            var b = f2.GetTopLBN();
            if (a == b) {
                return 0;
            }
            if (a > b) {
                return 1;
            }
            return -1;
        }
    }
}
}
