/*
 * Fills, scales and blends whole images held as flat float arrays of four channels per pixel in B,
 * G, R, A order, with colour premultiplied by alpha. Each operation reads all pixels, changes them
 * and writes the whole array back. Over is CompositeOp at strength 1.
 */
using System;
using System.Drawing;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics
{
    /// <summary>
    /// Whole-image fills and blends on premultiplied images of the same size.
    /// </summary>
    public static class Composite
    {
        public enum CompositeMode
        {
            Over,
            Add
        }

        public static void Fill(ImageLock image, Color color)
        {
            float a = color.A / 255f;
            // Premultiplies here, so Color.FromArgb(128, 255, 0, 0) gives alpha 0.502, red 0.502,
            // and green and blue 0. The index i & 3 picks the channel.
            float[] c = { color.B / 255f * a, color.G / 255f * a, color.R / 255f * a, a };
            float[] px = new float[image.Width * image.Height * 4];
            for (int i = 0; i < px.Length; i++)
                px[i] = c[i & 3];
            ImageManager.WritePixels(image, px);
        }

        /// <summary>src over dst, written into dst.</summary>
        public static void Over(ImageLock dst, ImageLock src)
        {
            CompositeOp(dst, src, CompositeMode.Over, 1.0);
        }

        /// <summary>Scales every channel (or only alpha) by factor.</summary>
        public static void Multiply(ImageLock image, double factor, bool alphaOnly)
        {
            float[] px = ImageManager.ReadPixels(image);
            for (int i = 0; i < px.Length; i++)
                if (!alphaOnly || (i & 3) == 3)
                    px[i] = (float)(px[i] * factor);
            ImageManager.WritePixels(image, px);
        }

        /// <summary>Blends src, weighted by strength, into dst.</summary>
        public static void CompositeOp(ImageLock dst, ImageLock src, CompositeMode mode, double strength)
        {
            float[] d = ImageManager.ReadPixels(dst);
            float[] s = ImageManager.ReadPixels(src);
            float k = (float)strength;
            for (int i = 0; i < d.Length; i += 4)
            {
                // In Over mode, dst alpha 1 under src alpha 0.5 at strength 1 gives keep 0.5 and
                // alpha 0.5 + 0.5 = 1. Add keeps all of dst and sums, capped at 1. src is read at
                // dst's positions, so it needs at least as many pixels.
                float keep = mode == CompositeMode.Over ? 1f - s[i + 3] * k : 1f;
                for (int c = 0; c < 4; c++)
                    d[i + c] = Math.Min(1f, d[i + c] * keep + s[i + c] * k);
            }
            ImageManager.WritePixels(dst, d);
        }
    }
}
