using System;
using System.Linq;
using System.Reflection;

namespace Belrinor.Hub.Sdk.helpers
{
    /// <summary>
    /// File extensions (lowercase, with the dot) of the media kinds the hub knows; each nested class
    /// lists one kind.
    /// </summary>
    internal static class MimeTypes
    {
        public static class Image
        {
            public const string Jpg = ".jpg", Jpeg = ".jpeg", Png = ".png", Gif = ".gif", Bmp = ".bmp", Tif = ".tif", Tiff = ".tiff", Heic = ".heic", Webp = ".webp";
        }

        public static class Video
        {
            public const string Mp4 = ".mp4", Mov = ".mov", M4v = ".m4v", Avi = ".avi", Wmv = ".wmv", Mkv = ".mkv", Mxf = ".mxf", Mts = ".mts", M2ts = ".m2ts", Mpg = ".mpg", Mpeg = ".mpeg", Webm = ".webm";
        }

        public static class Audio
        {
            public const string Mp3 = ".mp3", Wav = ".wav", Aac = ".aac", M4a = ".m4a", Flac = ".flac", Ogg = ".ogg", Wma = ".wma", Aif = ".aif", Aiff = ".aiff";
        }

        /// <summary>
        /// True when the extension is one of the constants of the given kind (Image, Video or Audio).
        /// </summary>
        public static bool IsValidType(string extension, Type type)
        {
            return type.GetFields(BindingFlags.Public | BindingFlags.Static).Any(f => (string)f.GetValue(null) == extension);
        }
    }
}
