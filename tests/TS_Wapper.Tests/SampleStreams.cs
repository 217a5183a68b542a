using System.Collections.Generic;
using System.IO;

namespace PipelineTests
{
    /// <summary>Small elementary streams with the structure the muxer cuts on.</summary>
    static class SampleStreams
    {
        /// <summary>H.264 Annex B: AUD per picture, SPS+PPS+IDR every gop pictures, else P slices.</summary>
        public static string Avc(string dir, int pictures, int gop)
        {
            var b = new List<byte>();
            for (int i = 0; i < pictures; i++)
            {
                b.AddRange(new byte[] { 0, 0, 0, 1, 0x09, 0xF0 });
                if (i % gop == 0)
                {
                    b.AddRange(new byte[] { 0, 0, 0, 1, 0x67, 0x64, 0x00, 0x28 });
                    b.AddRange(new byte[] { 0, 0, 0, 1, 0x68, 0xEE, 0x3C, 0x80 });
                    b.AddRange(new byte[] { 0, 0, 1, 0x65, 0x88 });
                }
                else
                {
                    b.AddRange(new byte[] { 0, 0, 1, 0x41, 0x9A });
                }
                for (int k = 0; k < 3000; k++) b.Add((byte)(k % 251 + 2));
            }
            string path = Path.Combine(dir, "video.264");
            File.WriteAllBytes(path, b.ToArray());
            return path;
        }

        /// <summary>AC-3 sync frames of 384 kbit/s at 48 kHz (1536 bytes each).</summary>
        public static string Ac3(string dir, int frames)
        {
            var b = new List<byte>();
            for (int i = 0; i < frames; i++)
            {
                b.AddRange(new byte[] { 0x0B, 0x77, 0, 0, 0x1C });
                for (int k = 5; k < 1536; k++) b.Add(0x55);
            }
            string path = Path.Combine(dir, "audio.ac3");
            File.WriteAllBytes(path, b.ToArray());
            return path;
        }
    }
}
