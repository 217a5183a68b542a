using System;
using System.Drawing;
using System.Windows.Media.Imaging;
using Microsoft.WindowsAPICodePack.Shell;

namespace CalsaVel.RaldaVo.FileExplorer
{
    /// <summary>
    /// The shell's picture of a file: its thumbnail (through the shell thumbnail) or its associated icon
    /// (Windows only). Null when there is none.
    /// </summary>
    public static class GetShellObjectIcon
    {
        public enum ShellThumbnailFormatOption { ThumbnailOnly, IconOnly }

        public static Bitmap GetBitmap(string filename, ShellThumbnailFormatOption formatOption)
        {
            if (formatOption == ShellThumbnailFormatOption.ThumbnailOnly)
                return ShellFile.FromFilePath(filename).Thumbnail.MediumBitmap;
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                return null;
            using (Icon icon = Icon.ExtractAssociatedIcon(filename))
                return icon == null ? null : icon.ToBitmap();
        }

        /// <summary>Like GetBitmap, as a frozen BitmapSource; null instead of an exception.</summary>
        public static BitmapSource GetBitmapSourceQuiet(string filename, ShellThumbnailFormatOption formatOption)
        {
            try
            {
                using (Bitmap bm = GetBitmap(filename, formatOption))
                    return bm == null ? null : FileIconsLoader.BitmapToBitmapSource(bm);
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
