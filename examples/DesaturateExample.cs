// 027: the Desaturate filter over a picture; its work is done by the native renderer (stubs/CoreGraphicsNative).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using CalsaVel.RaldaVo.TextGen.CoreGraphics;
using CalsaVel.RaldaVo.TextGen.CoreGraphics.FilterLibrary;

namespace Examples
{
    static class DesaturateExample
    {
        public static void Run(string picture, string output)
        {
            using (Bitmap source = new Bitmap(picture))
            {
                Rectangle all = new Rectangle(0, 0, source.Width, source.Height);
                // Locking as Format32bppPArgb hands the filter premultiplied 32-bit pixels,
                // whatever the file's own format, matching the PArgb32bpp format declared in the
                // ImageLock below.
                BitmapData data = source.LockBits(all, ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppPArgb);
                ImageLock image = new ImageLock(data.Scan0, data.Stride, data.Width, data.Height,
                    CalsaVel.RaldaVo.TextGen.CoreGraphics.PixelFormat.PArgb32bpp, ImageLockType.Locked);
                // The result Bitmap is built over grey's Scan0 memory, so it must be disposed
                // before grey; the nested using statements dispose result first.
                using (ImageLock grey = new Desaturate().Process(image, 1.0))
                using (Bitmap result = new Bitmap(grey.Width, grey.Height, grey.Stride, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, grey.Scan0))
                {
                    result.Save(output, ImageFormat.Png);
                    Point middle = new Point(source.Width / 2, source.Height / 2);
                    // GetPixel fails on a bitmap that is still locked, so the source is unlocked
                    // before its middle pixel is read.
                    source.UnlockBits(data);
                    Console.WriteLine("{0} ({1}x{2}) -> {3}; middle pixel {4} -> {5}", picture, source.Width, source.Height, output,
                        Hex(source.GetPixel(middle.X, middle.Y)), Hex(result.GetPixel(middle.X, middle.Y)));
                }
            }
        }

        static string Hex(Color c)
        {
            // Alpha comes first, then red, green and blue, two hex digits each; for example,
            // opaque mid grey (255, 128, 128, 128) prints as #FF808080.
            return string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", c.A, c.R, c.G, c.B);
        }
    }
}
