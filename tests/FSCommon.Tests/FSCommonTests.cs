/*
 * Writes small intermediate files in big-endian layouts under a temporary directory and checks
 * that the readers parse them: the alignment reader's version, record count, seeking and end of
 * data, the CPI list's text lines, and a CPI file whose records are packed bit by bit. The
 * constructor gives each test a fresh directory with an SSQ0/CPI subfolder, and Dispose removes it
 * with all its contents. A last test drives the error-detail object through temporary and lasting
 * errors.
 */
using System;
using System.IO;
using FSCommon;
using MuxCommon;
using Xunit;

namespace FSCommon.Tests
{
    public class ImfReaderTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "imf_" + Guid.NewGuid().ToString("N"));

        public ImfReaderTests() { Directory.CreateDirectory(Path.Combine(dir, "SSQ0", "CPI")); }
        public void Dispose() { Directory.Delete(dir, true); }

        /// <summary>
        /// Builds the ten-byte file header with the file type in its eighth byte; the last two
        /// bytes 0x01, 0x00 are what the readers report as Version 0x0100.
        /// </summary>
        static byte[] Header(byte type) { return new byte[] { 0x24, 0x42, 0x44, 0x52, 0x4f, 0x4d, 0x41, type, 0x01, 0x00 }; }

        /// <summary>
        /// BitConverter uses machine byte order, so reversing on a little-endian machine gives the
        /// big-endian layout the files use; e.g. 10 becomes seven zero bytes and then 0x0A.
        /// </summary>
        static byte[] BE64(ulong v) { byte[] b = BitConverter.GetBytes(v); Array.Reverse(b); return b; }

        [Fact]
        public void Alignment_ReadsVersionCountAndBigEndianRecords()
        {
            using (var fs = File.Create(Path.Combine(dir, "alignment.ifo")))
            {
                fs.Write(Header(4), 0, 10);
                // Four 64-bit values after the header form two 16-byte records of start and end
                // ATC, so the count is 2 and record 1 is (30, 0x0102030405).
                foreach (ulong v in new ulong[] { 10, 20, 30, 0x0102030405 }) fs.Write(BE64(v), 0, 8);
            }
            var aln = new CIMF_alignment(dir, 0);
            Assert.True(aln.Open());
            Assert.Equal(0x0100, aln.Version);
            Assert.Equal(2, aln.GetRecordCount());
            Assert.Equal(1, aln.SeekRecord(1));
            var rec = new IMFData_Alignment();
            Assert.True(aln.ReadRecord(ref rec));
            Assert.Equal(30UL, rec.uiStartATC);
            Assert.Equal(0x0102030405UL, rec.uiEndATC);
            // Reading past the last record fails, and seeking to index 2, one past the end,
            // returns -1 rather than the index.
            Assert.False(aln.ReadRecord(ref rec));
            Assert.Equal(-1, aln.SeekRecord(2));
            aln.Close();
            // Open fails when the directory holds no alignment file.
            Assert.False(new CIMF_alignment(Path.Combine(dir, "none"), 0).Open());
        }

        [Fact]
        public void CpiListAndCpi_ReadLinesAndPackedRecords()
        {
            // The PID and stream coding type are read as hex, so "1011" gives 0x1011 and "1b"
            // gives 0x1b, and the quoted name comes back without its quotes.
            File.WriteAllText(Path.Combine(dir, "SSQ0", "CPI", "cpi.list"), "1011 1b \"00001.cpi\"\n");
            // type 1, PTS 0x100000000 (33 bits), size 5, start SPN 7, end SPN 9, flags 1 0 1, state 2
            byte[] rec = new byte[17];
            // The field widths total 134 bits, which round up to 17 bytes with two trailing zero
            // bits.
            ulong[] fields = { 1, 0x100000000, 5, 7, 9, 1, 0, 1, 2 };
            int[] bits = { 8, 33, 24, 32, 32, 1, 1, 1, 2 };
            int pos = 0;
            // Each field goes most significant bit first into a running bit position; e.g. the
            // 8-bit type 1 sets 0x01 in byte 0, and bit 32 of the PTS lands at position 8, setting
            // 0x80 in byte 1.
            for (int f = 0; f < fields.Length; f++)
                for (int i = bits[f] - 1; i >= 0; i--, pos++)
                    if (((fields[f] >> i) & 1) != 0) rec[pos >> 3] |= (byte)(0x80 >> (pos & 7));
            using (var fs = File.Create(Path.Combine(dir, "SSQ0", "CPI", "00001.cpi")))
            {
                fs.Write(Header(3), 0, 10);
                fs.Write(rec, 0, 17);
            }

            var list = new CIMF_cpilist(dir, 0);
            var line = new IMFData_CPIList();
            Assert.True(list.ReadLine(ref line));
            Assert.Equal(0x1011, line.uiPID);
            Assert.Equal(0x1b, line.byStream_coding_type);
            Assert.Equal("00001.cpi", line.pCPIFileName);
            Assert.False(list.ReadLine(ref line));

            var cpi = new CIMF_cpi(dir, 0);
            Assert.True(cpi.Open(0, line.pCPIFileName));
            var d = new IMFData_CPI();
            Assert.True(cpi.ReadRecord(ref d));
            Assert.Equal(1, d.byType);
            Assert.Equal(0x100000000UL, d.uiPTS);
            Assert.Equal(5u, d.uiSize);
            Assert.Equal(7u, d.uiStartSPN);
            Assert.Equal(9u, d.uiEndSPN);
            Assert.True(d.bIsAngleChangePoint && !d.bIsSequenceEnd && d.bIsStartGop);
            Assert.Equal(2, d.byCompositionState);
            // The file holds one record, so the second read fails.
            Assert.False(cpi.ReadRecord(ref d));
            cpi.Close();
        }

        [Fact]
        public void ErrorDetail_TempErrorsClearAndListHasSixSlots()
        {
            var err = new CErrorDetail();
            // A temporary error fills six slots: the component, the caller's class, the caller's
            // method, two empty ones and the message.
            err.SetTempErrorList(MuxStatusCode.Code_2002, this, "retry");
            Assert.Equal(new[] { "FS Component", "ImfReaderTests", "ErrorDetail_TempErrorsClearAndListHasSixSlots", "", "", "retry" }, err.GetErrorList());
            err.Clear(this);
            Assert.Equal(MuxStatusCode.SUCCESS, err.GetLastError());

            err.SetErrorList(MuxStatusCode.ERR_ALLOCATE, this);
            // Clear brings a temporary error back to SUCCESS, but a lasting one set through
            // SetErrorList survives it and is reported as the FS allocator failure with its text.
            err.Clear(this);
            Assert.Equal(MuxStatusCode.MUX_SN_E_FS_ALLOCATOR_ERROR_FAIL_ALLOCATE, err.GetLastError());
            Assert.Equal("Failed to allocate memory.", err.GetLastErrorDescription());
        }
    }
}
