/*
 * Blurs one or all channels of an image in place by repeated box blurs. The constructor hooks the
 * blur onto StandardFilter's InplaceProcessCore, so Process hands it a writable copy when the
 * source is Locked. The handler reads every pixel into a float array, runs three rounds of a
 * horizontal then a vertical box pass on each chosen channel, and writes the array back.
 */
using System;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics
{
    /// <summary>Channels in pixel order (B, G, R, A), or all of them.</summary>
    public enum ColorChannel
    {
        Blue = 0,
        Green = 1,
        Red = 2,
        Alpha = 3,
        All = 4
    }

    /// <summary>
    /// Blurs an image in place. Radii are fractions of the image height (x corrected by the pixel
    /// aspect); three box passes a direction approximate the Gaussian.
    /// </summary>
    public class GaussianBlur : StandardFilter
    {
        private double radiusX;
        private double radiusY;
        private ColorChannel channel;

        public GaussianBlur()
            : this(0, 0, ColorChannel.All)
        {
        }

        public GaussianBlur(double radiusX, double radiusY, ColorChannel channel)
        {
            this.radiusX = radiusX;
            this.radiusY = radiusY;
            this.channel = channel;
            InplaceProcessCore += new InplaceProcessCallback(GaussianBlur_InplaceProcessCore);
            // Marks the filter as able to take PArgbFloat images, so Process skips the 32bpp round
            // trip for them.
            FloatProcessingCapable = true;
        }

        [System.Xml.Serialization.XmlAttribute("radiusx")]
        public double RadiusX
        {
            get { return radiusX; }
            set { radiusX = value; }
        }

        [System.Xml.Serialization.XmlAttribute("radiusy")]
        public double RadiusY
        {
            get { return radiusY; }
            set { radiusY = value; }
        }

        [System.Xml.Serialization.XmlAttribute("channel")]
        public ColorChannel Channel
        {
            get { return channel; }
            set { channel = value; }
        }

        private void GaussianBlur_InplaceProcessCore(ImageLock image, double pixelAspect)
        {
            // Three box passes of radius r reach 3r pixels in total, hence the division by 3. For
            // example, radiusX 0.03 on a 1080-high image with aspect 1 gives 32.4 / 3 = 10.8,
            // rounded to 11.
            int rx = (int)Math.Round(radiusX * image.Height / pixelAspect / 3.0);
            int ry = (int)Math.Round(radiusY * image.Height / 3.0);
            if (rx <= 0 && ry <= 0)
                return;
            float[] px = ImageManager.ReadPixels(image);
            for (int c = 0; c < 4; c++)
            {
                // ColorChannel values 0..3 equal the offsets of B, G, R and A within each
                // four-float pixel, so they are compared with c directly; All matches every
                // offset.
                if (channel != ColorChannel.All && (int)channel != c)
                    continue;
                for (int pass = 0; pass < 3; pass++)
                {
                    // Horizontal: each row is a line of Width samples 4 floats apart, with rows
                    // Width*4 apart. The next call swaps these, so each column becomes a line of
                    // Height samples.
                    BoxBlur(px, c, image.Width, image.Height, 4, image.Width * 4, rx);
                    BoxBlur(px, c, image.Height, image.Width, image.Width * 4, 4, ry);
                }
            }
            ImageManager.WritePixels(image, px);
        }

        /// <summary>Running mean of width 2r+1 along lines of count samples, edges held.</summary>
        private static void BoxBlur(float[] px, int c, int count, int lines, int step, int lineStep, int r)
        {
            if (r <= 0)
                return;
            // The line is copied first because the loop below overwrites px while the running sum
            // still needs the original neighbours.
            var line = new float[count];
            for (int l = 0; l < lines; l++)
            {
                int b = l * lineStep + c;
                for (int i = 0; i < count; i++)
                    line[i] = px[b + i * step];
                float sum = 0;
                // Indices are clamped to 0..count-1, so samples past the ends repeat the edge. For
                // r = 1 and line [0, 3, 6], the outputs are 1, 3 and 5.
                for (int i = -r; i <= r; i++)
                    sum += line[Math.Max(0, Math.Min(count - 1, i))];
                for (int i = 0; i < count; i++)
                {
                    px[b + i * step] = sum / (2 * r + 1);
                    sum += line[Math.Min(count - 1, i + r + 1)] - line[Math.Max(0, i - r)];
                }
            }
        }
    }
}
