/*
 * Builds card trees for the device explorer readers: each layout method writes files under a root,
 * in the folder structure of one camera format, and the AVCHD layout also writes binary play list
 * and clip information files built byte by byte. File creates parent folders first and accepts
 * forward slashes. The binary writers use big-endian integers and pad headers to fixed offsets, so
 * a change in field order moves every later offset.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace DeviceExpTests
{
    /// <summary>Writes small card trees in the layouts the readers know.</summary>
    public static class Cards
    {
        public static string File(string root, string relative, string text = "video")
        {
            // Forward slashes in the relative path become the platform's separator, so layouts can
            // be written as a/b/c.
            string path = Path.Combine(root, relative.Replace('/', Path.DirectorySeparatorChar));
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Big-endian, high byte first: 0x1234 is written as 0x12, 0x34, and U32 writes its high
        /// half and then its low half the same way.
        /// </summary>
        private static void U16(List<byte> b, int v) { b.Add((byte)(v >> 8)); b.Add((byte)v); }
        private static void U32(List<byte> b, uint v) { U16(b, (int)(v >> 16)); U16(b, (int)(v & 0xFFFF)); }
        private static void Text(List<byte> b, string s) { b.AddRange(Encoding.ASCII.GetBytes(s)); }
        private static void Zero(List<byte> b, int n) { b.AddRange(new byte[n]); }

        /// <summary>An AVCHD play list: (clip name, connection condition, length in 45 kHz ticks).</summary>
        public static byte[] Playlist(params Tuple<string, int, uint>[] items)
        {
            List<byte> b = new List<byte>();
            Text(b, "MPLS0100");
            U32(b, 40); U32(b, 0); U32(b, 0);
            // Magic and version take 8 bytes and the three numbers 12 more, so 20 zero bytes pad
            // the header to 40, the offset the first number gives.
            Zero(b, 40 - b.Count);
            // The list section begins at offset 40 with its length, two zero bytes and the item
            // count.
            U32(b, (uint)(10 + 36 * items.Length)); Zero(b, 2); U16(b, items.Length); U16(b, 0);
            foreach (Tuple<string, int, uint> item in items)
            {
                // With five-character clip names each item is 36 bytes: a two-byte length of 34
                // and 34 bytes after it, holding the name, M2TS, the connection condition and the
                // length in ticks.
                U16(b, 34); Text(b, item.Item1); Text(b, "M2TS"); b.Add(0); b.Add((byte)item.Item2); b.Add(0);
                U32(b, 0); U32(b, item.Item3); Zero(b, 8); b.Add(0); b.Add(0); U16(b, 0); U16(b, 0);
            }
            return b.ToArray();
        }

        /// <summary>An AVCHD clip information file: 24 Mbps, AVC 16x9 video, AC-3 stereo 48 kHz audio.</summary>
        public static byte[] ClipInfo()
        {
            List<byte> b = new List<byte>();
            Text(b, "HDMV0100");
            U32(b, 0); U32(b, 220); U32(b, 0); U32(b, 0); U32(b, 0);
            // 8 bytes of magic and 20 of numbers are padded to offset 40.
            Zero(b, 40 - b.Count);
            // 24000000 is the 24 Mbps rate written in bits per second.
            U32(b, 176); Zero(b, 2); b.Add(1); b.Add(1); U32(b, 0); U32(b, 24000000); U32(b, 100); Zero(b, 128);
            // The block above ends at 40 + 148 = 188; this 32-byte block ends at 220, the offset
            // given by the second header number, where the next section begins.
            U16(b, 30); Zero(b, 30);
            U32(b, 20); Zero(b, 2); U32(b, 0); U16(b, 0x100); b.Add(2); b.Add(0);
            U16(b, 0x1011); b.Add(5); b.Add(0x1B); b.Add(0x44); b.Add(0x30); Zero(b, 2);
            U16(b, 0x1100); b.Add(5); b.Add(0x81); b.Add(0x31); Text(b, "eng");
            return b.ToArray();
        }

        /// <summary>
        /// AVCHD: clip 00001 (10 s) continued seamlessly by 00002 (5 s), then clip 00003 (3 s).
        /// </summary>
        public static void Avchd(string root)
        {
            string bdmv = Path.Combine(root, "private", "avchd", "bdmv");
            // The part texts are written so that joining the two parts end to end, as
            // FakeHost.ImportM2TFiles does, reads part one part two.
            File(bdmv, "stream/00001.mts", "part one ");
            File(bdmv, "stream/00002.mts", "part two");
            File(bdmv, "stream/00003.mts", "third clip");
            Directory.CreateDirectory(Path.Combine(bdmv, "clipinf"));
            System.IO.File.WriteAllBytes(Path.Combine(bdmv, "clipinf", "00001.cpi"), ClipInfo());
            System.IO.File.WriteAllBytes(Path.Combine(bdmv, "clipinf", "00003.cpi"), ClipInfo());
            Directory.CreateDirectory(Path.Combine(bdmv, "playlist"));
            // At 45 kHz, 450000 ticks is 10 s, 225000 is 5 s and 135000 is 3 s; 00002 carries
            // connection condition 6 and has no clip information file of its own, while 00001 and
            // 00003 each get one.
            System.IO.File.WriteAllBytes(Path.Combine(bdmv, "playlist", "00000.mpl"), Playlist(
                Tuple.Create("00001", 1, 450000u), Tuple.Create("00002", 6, 225000u), Tuple.Create("00003", 1, 135000u)));
        }

        public static void Xavc(string root)
        {
            File(root, "XDROOT/Clip/C0001.MXF");
            File(root, "XDROOT/Clip/C0001M01.XML", "<x/>");
            // The material entry names the clip relative to XDROOT and ties it to its metadata
            // file through RelevantInfo.
            File(root, "XDROOT/mediapro.xml", "<?xml version=\"1.0\"?><MediaProfile><Contents>" +
                "<Material uri=\"./Clip/C0001.MXF\" type=\"MXF\" fps=\"25p\" dur=\"250\" ch=\"4\" aspectRatio=\"4:3\">" +
                "<RelevantInfo uri=\"./Clip/C0001M01.XML\" type=\"XML\"/></Material></Contents></MediaProfile>");
        }

        public static void XdcamEx(string root)
        {
            File(root, "bpav/CLPR/841_0001_01/841_0001_01.MP4");
            File(root, "bpav/CLPR/841_0001_01/841_0001_01M01.XML", "<x/>");
            // Here the material's MP4 is given as a Component inside the material rather than by
            // the material's own uri.
            File(root, "bpav/mediapro.xml", "<?xml version=\"1.0\"?><MediaProfile><Contents>" +
                "<Material uri=\"./CLPR/841_0001_01/841_0001_01.SMI\" type=\"PD-EDL\" fps=\"25p\" dur=\"500\" ch=\"2\" aspectRatio=\"16:9\">" +
                "<Component uri=\"./CLPR/841_0001_01/841_0001_01.MP4\" type=\"MP4\"/>" +
                "<RelevantInfo uri=\"./CLPR/841_0001_01/841_0001_01M01.XML\" type=\"XML\"/></Material></Contents></MediaProfile>");
        }

        public static void P2(string root)
        {
            File(root, "CONTENTS/VIDEO/0001AB.MXF");
            File(root, "CONTENTS/AUDIO/0001AB00.MXF", "a0");
            File(root, "CONTENTS/AUDIO/0001AB01.MXF", "a1");
            // The video file and both audio files share the clip name 0001AB, which the clip XML
            // names, with a duration of 100.
            File(root, "CONTENTS/CLIP/0001AB.XML", "<P2Main><ClipContent><ClipName>0001AB</ClipName><Duration>100</Duration></ClipContent></P2Main>");
        }

        public static void Red(string root) { File(root, "A001_0101.RDM/A001_C001_0101.RDC/A001_C001_0101_001.R3D"); }

        public static void SonyM2U(string root) { File(root, "mp_root/101PNV01/M2U00001.MPG"); }

        public static void Srmu(string root) { File(root, "VIDEO/HVR/10_0916_2020-01-02_030405.M2T"); }

        public static void Hdd(string root) { File(root, "HDVF/100HDV01/HDV10001.M2T"); }
    }
}
