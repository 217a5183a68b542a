// Stands in for the native ts_comp transport-stream muxer (statically linked C++ engine of the
// TS wrapper, not in the repo). A small managed muxer: it cuts each elementary stream into access
// units, writes them as PES in 192-byte BD source packets (.m2ts with PAT/PMT/PCR), and writes the
// intermediate files (IMF) the DB and FS stages read: m2ts.ifo, SSQn/sequence.ifo,
// SSQn/CPI/cpi.list and one CPI record file per PID.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace ts_comp
{
    /// <summary>One elementary stream of an STC sequence.</summary>
    public class CEsInfo
    {
        public byte StreamType;
        public string FileName;
        public ushort Pid;
        public ulong StartPts;
        public byte FrameRate;
        public uint BytesPerSecond;
    }

    /// <summary>An STC sequence: the streams muxed together between two STC discontinuities.</summary>
    public class CStcSequence
    {
        public readonly List<CEsInfo> EsList = new List<CEsInfo>();
    }

    /// <summary>Progress triple shared with the caller's thread (0 execute, 1 done, 2 error).</summary>
    public class CProgress
    {
        private readonly object sync = new object();
        private uint dividend, divisor = 1;
        private int status;

        public void SetProgress(uint uiDividend, uint uiDivisor, int eMuxStatus)
        {
            lock (sync) { dividend = uiDividend; divisor = uiDivisor == 0 ? 1 : uiDivisor; status = eMuxStatus; }
        }

        public void GetProgress(out uint uiDividend, out uint uiDivisor, out int eMuxStatus)
        {
            lock (sync) { uiDividend = dividend; uiDivisor = divisor; eMuxStatus = status; }
        }

        public void ResetProgress()
        {
            SetProgress(0, 1, 0);
        }
    }

    /// <summary>Abort flag the muxer polls between access units.</summary>
    public class CNotice
    {
        private volatile bool aborted;
        public void Abort() { aborted = true; }
        public bool IsAborted { get { return aborted; } }
    }

    public unsafe class CTsMuxer
    {
        private static sbyte* version;

        public uint MediaType;
        public int ApplicationType;

        public CTsMuxer(uint mediaType, int applicationType)
        {
            MediaType = mediaType;
            ApplicationType = applicationType;
        }

        public static sbyte* version_no_ref()
        {
            if (version == null) version = (sbyte*)Marshal.StringToHGlobalAnsi("1.0.0");
            return version;
        }
    }

    /// <summary>One output .m2ts with its intermediate-file folder.</summary>
    public class CM2ts
    {
        private const int TsSize = 188;
        private const ushort PmtPid = 0x0100;

        public readonly string TsFile;
        public readonly string ImfDir;
        public readonly List<CStcSequence> Sequences = new List<CStcSequence>();
        public uint RecRate;
        public byte CopyPermission;
        private readonly CNotice notice;

        private Stream output;
        private uint spn;
        private readonly Dictionary<ushort, byte> cc = new Dictionary<ushort, byte>();

        private class Unit
        {
            public CEsInfo Es;
            public ulong Pts;
            public byte[] Data;
            public int Offset, Length;
            public byte Type;
            public bool Key;
        }

        public CM2ts(string tsFile, string imfDir, CNotice pNotice, uint recRate)
        {
            TsFile = tsFile;
            ImfDir = imfDir;
            notice = pNotice;
            RecRate = recRate == 0 ? 6000000u : recRate;
            Sequences.Add(new CStcSequence());
        }

        public CStcSequence Current { get { return Sequences[Sequences.Count - 1]; } }

        /// <summary>Writes the m2ts and its IMF files; reports progress in bytes of input.</summary>
        public bool Create(CProgress progress)
        {
            var seqUnits = Sequences.Select(s => s.EsList.SelectMany(Split).OrderBy(u => u.Pts).ToList()).ToList();
            long total = Math.Max(1, seqUnits.Sum(l => l.Sum(u => (long)u.Length)));
            long done = 0;
            spn = 0;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(TsFile)));
            Directory.CreateDirectory(ImfDir);
            using (output = new FileStream(TsFile, FileMode.Create))
            {
                for (int s = 0; s < Sequences.Count; s++)
                {
                    var esList = Sequences[s].EsList;
                    var units = seqUnits[s];
                    ushort pcrPid = esList.Count == 0 ? (ushort)0x1FFF : (esList.FirstOrDefault(IsVideo) ?? esList[0]).Pid;
                    uint spnStcStart = spn;
                    ulong firstPts = units.Count == 0 ? 0 : units[0].Pts;
                    long pcrOffset = (long)firstPts * 300 - 27000000L / 2 - Ats(spn);
                    long firstPcr = -1, lastPcr = 0;
                    var records = esList.ToDictionary(e => e.Pid, e => new List<byte[]>());
                    // The PAT and PMT are written once at the start of each sequence, whereas
                    // transport streams normally repeat them throughout so a reader can start
                    // mid-stream; a file read from its first packet still finds both.
                    WritePsi(0, Pat());
                    WritePsi(PmtPid, Pmt(pcrPid, esList));
                    foreach (Unit u in units)
                    {
                        if (notice != null && notice.IsAborted) return false;
                        uint start = spn;
                        long pcr = u.Es.Pid == pcrPid ? Math.Max(0, Ats(spn) + pcrOffset) : -1;
                        if (pcr >= 0) { if (firstPcr < 0) firstPcr = pcr; lastPcr = pcr; }
                        WritePes(u, pcr);
                        records[u.Es.Pid].Add(CpiRecord(u, start, spn - 1));
                        done += u.Length;
                        progress.SetProgress((uint)(done * 100 / total), 100, 0);
                    }
                    WriteSequenceFiles(s, esList, units, records, pcrPid, spnStcStart, Math.Max(0, firstPcr), lastPcr);
                }
            }
            using (var w = new FileStream(Path.Combine(ImfDir, "m2ts.ifo"), FileMode.Create))
            {
                var rec = new BitWriter(9);
                rec.Put(RecRate, 32); rec.Put((ulong)Sequences.Count, 8); rec.Put(spn, 32);
                WriteImf(w, "M2TS", rec.Bytes);
            }
            return true;
        }

        private static bool IsVideo(CEsInfo e)
        {
            return e.StreamType == 0x02 || e.StreamType == 0x1B || e.StreamType == 0x20 || e.StreamType == 0xEA;
        }

        private long Ats(uint packet)
        {
            // Arrival times follow the packet count at the fixed RecRate, with no null packets or
            // decoder-buffer pacing. With the 6000000 default, each 192-byte packet advances 192 *
            // 27000000 / 6000000 = 864 ticks of the 27 MHz clock.
            return (long)packet * 192 * 27000000L / RecRate;
        }

        // ---- access units ----

        private static IEnumerable<Unit> Split(CEsInfo es)
        {
            byte[] d = File.ReadAllBytes(es.FileName);
            var units = new List<Unit>();
            if (IsVideo(es))
            {
                double tick = FrameTicks(es.FrameRate);
                int begin = -1;
                bool hasPic = false, key = false;
                int n = 0;
                foreach (int p in StartCodes(d))
                {
                    byte c = d[p + 3];
                    bool pic, cut, isKey;
                    if (es.StreamType == 0x02) { pic = c == 0x00; cut = c == 0xB3 || c == 0xB8 || pic; isKey = pic && p + 5 < d.Length && ((d[p + 5] >> 3) & 7) == 1; }
                    else if (es.StreamType == 0xEA) { pic = c == 0x0D; cut = c == 0x0F || c == 0x0E || pic; isKey = c == 0x0E; }
                    else
                    {
                        int t = c & 0x1F;
                        pic = t == 1 || t == 5;
                        cut = t == 9 || t == 6 || t == 7 || t == 8 || (pic && p + 4 < d.Length && (d[p + 4] & 0x80) != 0);
                        isKey = t == 5;
                    }
                    if (begin < 0) begin = p;
                    else if (cut && hasPic)
                    {
                        // Each access unit gets a PTS one frame after the last, in stream order,
                        // and the PES header carries no DTS. Streams with B-frames are therefore
                        // not reordered by picture order as a muxer that parses them would do.
                        units.Add(new Unit { Es = es, Pts = es.StartPts + (ulong)(n++ * tick), Data = d, Offset = begin, Length = p - begin, Key = key, Type = (byte)(key ? 1 : 10) });
                        begin = p; hasPic = false; key = false;
                    }
                    hasPic |= pic;
                    key |= isKey;
                }
                if (begin >= 0)
                    units.Add(new Unit { Es = es, Pts = es.StartPts + (ulong)(n * tick), Data = d, Offset = begin, Length = d.Length - begin, Key = key, Type = (byte)(key ? 1 : 10) });
                if (units.Count > 0) return units;
            }
            // audio and graphics: one unit per 1536-sample frame (AC-3 sync frames at 48 kHz when
            // the stream carries them), else per 2880 ticks at the stream's byte rate
            byte type = es.StreamType == 0x90 ? (byte)22 : es.StreamType == 0x91 ? (byte)24 : (byte)0;
            uint rate = es.BytesPerSecond == 0 ? 192000u : es.BytesPerSecond;
            int[] kbps = { 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 384, 448, 512, 576, 640 };
            for (int off = 0, i = 0; off < d.Length; i++)
            {
                int len = (int)(rate * 2880 / 90000);
                // Only AC-3 sync frames with sample-rate code 0 (48 kHz) are measured, at 4 bytes
                // per kbps: for example, frame-size code 30 gives 448 kbps and 1792 bytes. All
                // other audio and graphics is cut by byte rate alone, 6144 bytes at the 192000
                // default, rather than at its own frame or segment boundaries.
                if (off + 5 < d.Length && d[off] == 0x0B && d[off + 1] == 0x77 && (d[off + 4] >> 6) == 0 && (d[off + 4] & 0x3F) < 38)
                    len = kbps[(d[off + 4] & 0x3F) >> 1] * 4;
                len = Math.Min(Math.Max(len, 1), d.Length - off);
                units.Add(new Unit { Es = es, Pts = es.StartPts + (ulong)i * 2880, Data = d, Offset = off, Length = len, Key = true, Type = type });
                off += len;
            }
            return units;
        }

        private static double FrameTicks(byte frameRate)
        {
            switch (frameRate)
            {
                case 1: return 90000.0 * 1001 / 24000;
                case 2: return 3750;
                case 3: return 3600;
                case 6: return 1800;
                case 7: return 90000.0 * 1001 / 60000;
                default: return 3003;
            }
        }

        private static IEnumerable<int> StartCodes(byte[] d)
        {
            for (int i = 0; i + 3 < d.Length; i++)
                if (d[i] == 0 && d[i + 1] == 0 && d[i + 2] == 1) { yield return i; i += 2; }
        }

        // ---- transport packets ----

        private void WritePes(Unit u, long pcr)
        {
            byte sid = IsVideo(u.Es) ? (byte)(u.Es.StreamType == 0xEA ? 0xFD : 0xE0) : (byte)0xBD;
            int pesLen = u.Length + 8;
            byte[] pes = new byte[14 + u.Length];
            pes[2] = 1; pes[3] = sid;
            pes[4] = (byte)(pesLen > 0xFFFF ? 0 : pesLen >> 8); pes[5] = (byte)(pesLen > 0xFFFF ? 0 : pesLen);
            pes[6] = 0x80; pes[7] = 0x80; pes[8] = 5;
            pes[9] = (byte)(0x21 | ((u.Pts >> 29) & 0x0E));
            pes[10] = (byte)(u.Pts >> 22); pes[11] = (byte)(((u.Pts >> 14) & 0xFE) | 1);
            pes[12] = (byte)(u.Pts >> 7); pes[13] = (byte)(((u.Pts << 1) & 0xFE) | 1);
            Buffer.BlockCopy(u.Data, u.Offset, pes, 14, u.Length);
            for (int off = 0; off < pes.Length; )
            {
                off += WritePacket(u.Es.Pid, off == 0, pes, off, off == 0 ? pcr : -1);
            }
        }

        private int WritePacket(ushort pid, bool pusi, byte[] buf, int off, long pcr)
        {
            byte[] p = new byte[192];
            long ats = Ats(spn);
            uint hdr = ((uint)CopyPermission << 30) | (uint)(ats & 0x3FFFFFFF);
            p[0] = (byte)(hdr >> 24); p[1] = (byte)(hdr >> 16); p[2] = (byte)(hdr >> 8); p[3] = (byte)hdr;
            int n = Math.Min(184 - (pcr >= 0 ? 8 : 0), buf.Length - off);
            int af = 184 - n;
            byte c;
            cc.TryGetValue(pid, out c);
            cc[pid] = (byte)((c + 1) & 0x0F);
            p[4] = 0x47; p[5] = (byte)((pusi ? 0x40 : 0) | (pid >> 8)); p[6] = (byte)pid; p[7] = (byte)((af > 0 ? 0x30 : 0x10) | c);
            if (af > 0)
            {
                p[8] = (byte)(af - 1);
                for (int i = 9; i < 8 + af; i++) p[i] = 0xFF;
                if (af > 1) p[9] = (byte)(pcr >= 0 ? 0x10 : 0x00);
                if (pcr >= 0)
                {
                    ulong b = (ulong)(pcr / 300) & 0x1FFFFFFFFUL, e = (ulong)(pcr % 300);
                    p[10] = (byte)(b >> 25); p[11] = (byte)(b >> 17); p[12] = (byte)(b >> 9); p[13] = (byte)(b >> 1);
                    p[14] = (byte)(((b & 1) << 7) | 0x7E | (e >> 8)); p[15] = (byte)e;
                }
            }
            Buffer.BlockCopy(buf, off, p, 8 + af, n);
            output.Write(p, 0, p.Length);
            spn++;
            return n;
        }

        private void WritePsi(ushort pid, byte[] section)
        {
            byte[] payload = Enumerable.Repeat((byte)0xFF, 184).ToArray();
            payload[0] = 0;
            Buffer.BlockCopy(section, 0, payload, 1, section.Length);
            WritePacket(pid, true, payload, 0, -1);
        }

        private static byte[] Pat()
        {
            return Section(0x00, 1, new byte[] { 0, 1, (byte)(0xE0 | (PmtPid >> 8)), (byte)(PmtPid & 0xFF) });
        }

        private static byte[] Pmt(ushort pcrPid, List<CEsInfo> esList)
        {
            var body = new List<byte> { (byte)(0xE0 | (pcrPid >> 8)), (byte)pcrPid, 0xF0, 0 };
            foreach (CEsInfo e in esList)
                body.AddRange(new byte[] { e.StreamType, (byte)(0xE0 | (e.Pid >> 8)), (byte)e.Pid, 0xF0, 0 });
            return Section(0x02, 1, body.ToArray());
        }

        private static byte[] Section(byte tableId, ushort id, byte[] body)
        {
            int len = 5 + body.Length + 4;
            var s = new List<byte> { tableId, (byte)(0xB0 | (len >> 8)), (byte)len, (byte)(id >> 8), (byte)(id & 0xFF), 0xC1, 0, 0 };
            s.AddRange(body);
            uint crc = Crc32(s);
            s.AddRange(new[] { (byte)(crc >> 24), (byte)(crc >> 16), (byte)(crc >> 8), (byte)crc });
            return s.ToArray();
        }

        private static uint Crc32(IEnumerable<byte> data)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in data)
            {
                crc ^= (uint)b << 24;
                for (int i = 0; i < 8; i++) crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
            }
            return crc;
        }

        // ---- intermediate files ----

        private static byte[] CpiRecord(Unit u, uint startSpn, uint endSpn)
        {
            var r = new BitWriter(17);
            r.Put(u.Type, 8); r.Put(u.Pts, 33); r.Put((ulong)u.Length, 24); r.Put(startSpn, 32); r.Put(endSpn, 32);
            r.Put(0, 1); r.Put(0, 1); r.Put(u.Key ? 1UL : 0, 1);
            r.Put(u.Key && u.Type != 0 ? 2UL : 0, 2);
            return r.Bytes;
        }

        private void WriteSequenceFiles(int s, List<CEsInfo> esList, List<Unit> units, Dictionary<ushort, List<byte[]>> records,
            ushort pcrPid, uint spnStcStart, long firstPcr, long lastPcr)
        {
            string dir = Path.Combine(ImfDir, "SSQ" + s);
            Directory.CreateDirectory(Path.Combine(dir, "CPI"));
            var video = units.Where(u => u.Es.Pid == pcrPid).ToList();
            ulong vStart = video.Count > 0 ? video[0].Pts : 0;
            ulong vEnd = video.Count > 0 ? video[video.Count - 1].Pts + (ulong)FrameTicks(video[0].Es.FrameRate) : 0;
            var seq = new BitWriter(26);
            seq.Put(pcrPid, 16); seq.Put(spnStcStart, 32);
            seq.Put((ulong)(firstPcr / 300), 33); seq.Put((ulong)(firstPcr % 300), 9);
            seq.Put((ulong)(lastPcr / 300), 33); seq.Put((ulong)(lastPcr % 300), 9);
            seq.Put(vStart, 33); seq.Put(vEnd, 33);
            using (var w = new FileStream(Path.Combine(dir, "sequence.ifo"), FileMode.Create)) WriteImf(w, "SEQI", seq.Bytes);
            using (var list = new StreamWriter(Path.Combine(dir, "CPI", "cpi.list")))
            {
                foreach (CEsInfo e in esList)
                {
                    string name = e.Pid.ToString("x4") + ".cpi";
                    list.WriteLine("{0:x4} {1:x2} \"{2}\"", e.Pid, e.StreamType, name);
                    using (var w = new FileStream(Path.Combine(dir, "CPI", name), FileMode.Create))
                        WriteImf(w, "CPI ", records[e.Pid].SelectMany(b => b).ToArray());
                }
            }
        }

        /// <summary>10-byte IMF header (type, version "0100", 2 reserved) then the records.</summary>
        private static void WriteImf(Stream w, string type, byte[] records)
        {
            byte[] head = new byte[10];
            System.Text.Encoding.ASCII.GetBytes(type + "0100").CopyTo(head, 0);
            w.Write(head, 0, 10);
            w.Write(records, 0, records.Length);
        }

        private class BitWriter
        {
            public readonly byte[] Bytes;
            private int bit;

            public BitWriter(int size) { Bytes = new byte[size]; }

            public void Put(ulong value, int bits)
            {
                for (int i = bits - 1; i >= 0; i--, bit++)
                    if (((value >> i) & 1) != 0) Bytes[bit >> 3] |= (byte)(0x80 >> (bit & 7));
            }
        }
    }
}
