/*
 * Reads a few media properties from a file in its constructor. Files ending in .wav have their
 * RIFF chunks parsed; anything else is opened as an image. Properties the reader never reaches
 * stay null. Because failures are caught, a file that breaks partway keeps whatever was set before
 * the error.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;

namespace CalsaVel.RaldaVo.MediaInfo
{
    /// <summary>
    /// Media properties of one file, read when constructed: pictures through System.Drawing, WAVE files from their
    /// RIFF header. What a file does not tell stays null. Duration is in milliseconds, bit rates in bits per second.
    /// </summary>
    public class MediaInfo
    {
        public MediaInfo(string path)
        {
            try
            {
                // The extension test ignores case, so ".WAV" also takes the wave path.
                if (Path.GetExtension(path).ToLowerInvariant() == ".wav")
                    ReadWave(path);
                else
                    ReadPicture(path);
            }
            catch (Exception)
            {
                // unknown or unreadable: no properties
            }
        }

        public int? Width { get; private set; }
        public int? Height { get; private set; }
        public int? Duration { get; private set; }
        public int? BitRate { get; private set; }
        public int? BitDepth { get; private set; }
        public double? FrameRate { get; private set; }
        public double? DisplayAspectRatio { get; private set; }
        public string Format { get; private set; }
        public string FieldOrder { get; private set; }
        public string ChromaSubsampling { get; private set; }
        public string ColorSpace { get; private set; }
        public string BitRateString { get { return RateString(BitRate); } }
        public string AudioFormat { get; private set; }
        public int? AudioChannels { get; private set; }
        public int? AudioSampleRate { get; private set; }
        public int? AudioBitRate { get; private set; }
        public string AudioBitRateString { get { return RateString(AudioBitRate); } }

        private static string RateString(int? bitsPerSecond)
        {
            // Integer division truncates: 1411200 bits per second gives "1411 kb/s".
            return bitsPerSecond == null ? null : string.Format("{0} kb/s", bitsPerSecond.Value / 1000);
        }

        private void ReadPicture(string path)
        {
            using (FileStream stream = File.OpenRead(path))
            using (Image image = Image.FromStream(stream, false, false))
            {
                Width = image.Width;
                Height = image.Height;
                // Computed from pixel counts alone: 1920 by 1080 gives about 1.778.
                DisplayAspectRatio = (double)image.Width / image.Height;
                // Bits per pixel of the pixel format, for example 24 for a 24-bit RGB image.
                BitDepth = Image.GetPixelFormatSize(image.PixelFormat);
                Format = new ImageFormatConverter().ConvertToString(image.RawFormat).ToUpperInvariant();
                ColorSpace = "RGB";
            }
        }

        private void ReadWave(string path)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(path)))
            {
                // Twelve header bytes: "RIFF", the overall size (read and ignored), then "WAVE".
                // Any other file returns with nothing set.
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "RIFF")
                    return;
                reader.ReadInt32();
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "WAVE")
                    return;
                int byteRate = 0;
                // Each chunk starts with a 4-byte id and a 4-byte size; the loop stops when fewer
                // than 8 bytes remain.
                while (reader.BaseStream.Position + 8 <= reader.BaseStream.Length)
                {
                    string id = Encoding.ASCII.GetString(reader.ReadBytes(4));
                    int size = reader.ReadInt32();
                    // Chunks are padded to an even length, so a 5-byte chunk advances 6 bytes past
                    // its size field.
                    long next = reader.BaseStream.Position + size + (size & 1);
                    if (id == "fmt ")
                    {
                        int tag = reader.ReadInt16();
                        AudioFormat = tag == 1 ? "PCM" : tag == 3 ? "PCM float" : string.Format("0x{0:X4}", tag);
                        AudioChannels = reader.ReadInt16();
                        AudioSampleRate = reader.ReadInt32();
                        byteRate = reader.ReadInt32();
                        // Block align is skipped; the next field is bits per sample.
                        reader.ReadInt16();
                        BitDepth = reader.ReadInt16();
                        // Byte rate times 8: 176400 bytes per second gives 1411200 bits per second
                        // for both bit rates.
                        AudioBitRate = BitRate = byteRate * 8;
                        Format = "Wave";
                    }
                    else if (id == "data" && byteRate > 0)
                    {
                        // Multiplying as long avoids int overflow: 1764000 bytes at 176400 bytes
                        // per second gives 10000 ms.
                        Duration = (int)(1000L * size / byteRate);
                    }
                    // Seeking to the computed position skips unread fields, the pad byte and any
                    // unknown chunk.
                    reader.BaseStream.Position = next;
                }
            }
        }
    }
}
