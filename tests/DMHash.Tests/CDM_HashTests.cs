/*
 * Checks CDM_Hash, which reads or writes a file while optionally hashing it, with the digest going
 * to a file named in init or to a caller's buffer. Calls follow the order init, open, read or
 * write, close. init, open, write and close return 0 on success or -1 on failure, with the reason
 * in GetLastError, while read returns the byte count.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using DM_Hash;
using Xunit;

namespace DM_Hash.Tests
{
    public class CDM_HashTests : IDisposable
    {
        readonly string dir = Path.Combine(Path.GetTempPath(), "dm_" + Guid.NewGuid().ToString("N"));

        public CDM_HashTests() { Directory.CreateDirectory(dir); }
        public void Dispose() { Directory.Delete(dir, true); }

        [Fact]
        public void WriteThenRead_DigestEqualsFileSha1()
        {
            string file = Path.Combine(dir, "data.bin"), wdigest = Path.Combine(dir, "w.sha1");
            // 0x50000 bytes, that is 327680, filled from Random seeded with 1, so every run writes
            // the same data.
            byte[] data = new byte[0x50000];
            new Random(1).NextBytes(data);
            var dm = new CDM_Hash();
            byte[] none = null;

            Assert.Equal(0, dm.init((int)DM_MODE.SHA1, wdigest, ref none));
            Assert.Equal(0, dm.open(file, (int)DM_OFLAG.WRITE));
            Assert.Equal(0, dm.write(ref data, (uint)data.Length));
            Assert.Equal(0, dm.close());

            byte[] rdigest = new byte[20];
            byte[] back = new byte[data.Length];
            // An empty digest path with a 20-byte buffer, the size of a SHA-1 digest, sends the
            // read-side digest into rdigest.
            Assert.Equal(0, dm.init((int)DM_MODE.SHA1, "", ref rdigest));
            Assert.Equal(0, dm.open(file, (int)DM_OFLAG.READ));
            Assert.Equal(data.Length, dm.read(ref back, (uint)back.Length));
            Assert.Equal(0, dm.close());

            byte[] sha1;
            using (var h = SHA1.Create()) sha1 = h.ComputeHash(File.ReadAllBytes(file));
            Assert.Equal(data, back);
            Assert.Equal(sha1, File.ReadAllBytes(wdigest));
            Assert.Equal(sha1, rdigest);
        }

        [Fact]
        public void SetLength_AppliesToWriteOpensOnly()
        {
            string file = Path.Combine(dir, "pre.bin");
            var dm = new CDM_Hash();
            byte[] none = null;
            // SetLength pre-sizes a file opened for writing, so closing without writing leaves
            // 4096 bytes. A later read open is unaffected and leaves no error text.
            dm.SetLength(4096);
            dm.init((int)DM_MODE.NOHASH, "", ref none);
            Assert.Equal(0, dm.open(file, (int)DM_OFLAG.WRITE));
            dm.close();
            Assert.Equal(4096, new FileInfo(file).Length);

            dm.init((int)DM_MODE.NOHASH, "", ref none);
            Assert.Equal(0, dm.open(file, (int)DM_OFLAG.READ));
            Assert.Equal("", dm.GetLastError());
            dm.close();
        }

        [Fact]
        public void Errors_HaveTheirCodesAndTexts()
        {
            var dm = new CDM_Hash();
            byte[] none = null;
            Assert.Equal(-1, dm.init((int)DM_MODE.SHA1, "", ref none));
            Assert.Equal("The digest file and the digest buffer are not specified.", dm.GetLastError());

            byte[] small = new byte[4];
            // init and open accept a 4-byte buffer, but on close the 20-byte SHA-1 digest cannot
            // be copied into it, so close fails.
            dm.init((int)DM_MODE.SHA1, "", ref small);
            Assert.Equal(-1, dm.open(Path.Combine(dir, "x"), 7));
            Assert.Equal("The open flag is invalid.", dm.GetLastError());

            byte[] one = { 1 };
            dm.open(Path.Combine(dir, "x"), (int)DM_OFLAG.WRITE);
            dm.write(ref one, 1);
            Assert.Equal(-1, dm.close());
            Assert.StartsWith("It failed in the copy to the digest buffer.", dm.GetLastError());
        }
    }
}
