// Stands in for Microsoft.WindowsAPICodePack.Shell (ShellFile, ShellThumbnail): the shell's thumbnail of a
// file, made here by loading the picture with System.Drawing and scaling it to the medium size (96 px).
using System;
using System.Drawing;
using System.IO;

namespace Microsoft.WindowsAPICodePack.Shell
{
    public class ShellFile
    {
        private ShellFile(string path)
        {
            Path = path;
            Thumbnail = new ShellThumbnail(this);
        }

        public string Path { get; private set; }

        public ShellThumbnail Thumbnail { get; private set; }

        public static ShellFile FromFilePath(string path)
        {
            if (!File.Exists(path))
                throw new FileNotFoundException(path);
            return new ShellFile(System.IO.Path.GetFullPath(path));
        }
    }

    public class ShellThumbnail
    {
        private const int MediumSize = 96;
        private readonly ShellFile _file;

        internal ShellThumbnail(ShellFile file)
        {
            _file = file;
        }

        /// <summary>The picture scaled so its longer side is 96 px, aspect kept.</summary>
        public Bitmap MediumBitmap
        {
            get
            {
                using (FileStream stream = new FileStream(_file.Path, FileMode.Open, FileAccess.Read))
                using (Image source = Image.FromStream(stream))
                {
                    int w = source.Width, h = source.Height;
                    if (w >= h) { h = Math.Max(1, MediumSize * h / w); w = MediumSize; }
                    else { w = Math.Max(1, MediumSize * w / h); h = MediumSize; }
                    Bitmap thumb = new Bitmap(w, h);
                    using (Graphics g = Graphics.FromImage(thumb))
                        g.DrawImage(source, 0, 0, w, h);
                    return thumb;
                }
            }
        }
    }
}
