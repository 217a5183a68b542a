/*
 * Builds a rectangular, optionally round-cornered and soft-edged mask and multiplies the source
 * image by it in place. It follows the same sequence as the ellipse mask: the constructor hooks
 * the in-place callback, and the routine draws in unit coordinates onto a transparent, possibly
 * enlarged mask, blurs it and passes a centred window to MaskMultiply. In addition, it skips
 * drawing and multiplying entirely when the rectangle is almost empty, and it scales the corner
 * radii so that corners look round on non-square images.
 */
using System;
using System.Drawing;
using CalsaVel.RaldaVo.TextGen.CoreGraphics.FilterLibrary;
using CalsaVel.RaldaVo.TextGen.CoreGraphics.NodeLibrary;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.FilterLibrary
{
    public class RectangleMask : MaskDefinition
    {
        private double width = 0.5;
        private double height = 0.5;
        private double corner = 0;
        private double xpos = 0.5;
        private double ypos = 0.5;
        private double blur = 0;
        private bool inverted = false;

        public RectangleMask()
        {
            // The base filter calls this handler during in-place processing.
            InplaceProcessCore += new InplaceProcessCallback(RectangleMask_ProcessCore);
        }

        [Display("_Softness", 0)]
        [Number(0.0, 0.5, 0.0, 0.0, 100.0)]
        public double Blur
        {
            get { return blur; }
            set { blur = value; }
        }

        [Display("_Width", 1)]
        [Number(0.0, 1.0, 0.5, 0.0, 100.0)]
        public double Width
        {
            get { return width; }
            set { width = value; }
        }

        [Display("_Height", 2)]
        [Number(0.0, 1.0, 0.5, 0.0, 100.0)]
        public double Height
        {
            get { return height; }
            set { height = value; }
        }

        [Display("_Corner_radius", 3)]
        [Number(0.0, 1.0, 0, 0.0, 100.0)]
        public double CornerRadius
        {
            get { return corner; }
            set { corner = value; }
        }

        [Display("_X_position", 4)]
        [Number(0.0, 1.0, 0.5, 0.0, 100.0)]
        public double XPosition
        {
            get { return xpos; }
            set { xpos = value; }
        }

        [Display("_Y_position", 5)]
        [Number(0.0, 1.0, 0.5, 0.0, 100.0)]
        public double YPos
        {
            get { return ypos; }
            set { ypos = value; }
        }

        public bool Inverted
        {
            get { return inverted; }
            set { inverted = value; }
        }

        private void RectangleMask_ProcessCore(ImageLock imageSrc, double pixelaspect)
        {
            Color backgroundColor = Color.FromArgb(0, 0, 0, 0);
            Color foregroundColor = Color.FromArgb(255, 255, 255, 255);

            int maskWidth = imageSrc.Width;
            int maskHeight = imageSrc.Height;

            // Enlarging by a quarter gives the blur room; e.g. 1920x1080 becomes 2400x1350, which
            // leaves 240 and 135 pixels of margin on each side.
            if (blur > 0)
            {
                // add room for blur from just outside image
                maskWidth = (int)(imageSrc.Width * 1.25);
                maskHeight = (int)(imageSrc.Height * 1.25);
            }

            // The mask is allocated before the size check, so it is disposed at the end on both
            // paths.
            ImageLock imageMask = ImageManager.Instance.GetFilledImageLock(maskWidth, maskHeight, PixelFormat.PArgb32bpp, backgroundColor);

            RectangleNode node = new RectangleNode();
            node.Visible = true;
            // The rectangle is centred on (xpos, ypos) in unit space; the defaults give (0.25,
            // 0.25, 0.5, 0.5).
            node.RectangleF = new RectangleF((float)(xpos - width / 2), (float)(ypos - height / 2), (float)width, (float)height);

            // When either size is 0.00001 or less, nothing is drawn and MaskMultiply is not
            // called, so the source pixels are left unchanged.
            if (width > 0.00001 && height > 0.00001)
            {
                node.Style = new ShapeNodeStyle(foregroundColor, Color.Empty, 0.0f);

                // Maintain same apparent corner radius for horizontal and vertical
                // corners, taking into account whether image is wide or tall.
                double aspect = ((double)imageSrc.Width) / ((double)imageSrc.Height);
                // For example, with 1920x1080, pixelaspect 1 and corner 0.3: YRadius = 0.1, which
                // is 108 pixels of height, and XRadius = 0.3 / 3 / 1.7778 = 0.05625, which is also
                // 108 pixels of width.
                node.XRadius = (float)(corner / pixelaspect / 3.0 / aspect);
                node.YRadius = (float)(corner / 3.0);

                Matrix2D renderingTransform = new Matrix2D();

                // These steps centre the image-sized unit square in the mask and scale unit steps
                // to source pixels, so the corner radii are measured in the same unit space.
                renderingTransform.Translate((float)maskWidth / 2.0f, (float)maskHeight / 2.0f);
                renderingTransform.Scale((float)imageSrc.Width, (float)imageSrc.Height);
                renderingTransform.Translate(-0.5f, -0.5f);

                node.DrawTo(imageMask, renderingTransform);

                if (blur > 0)
                {
                    // Softness applies equally on both axes, and the blurred result replaces
                    // imageMask.
                    GaussianBlur gb = new GaussianBlur(blur, blur, ColorChannel.Blue);
                    imageMask = gb.Process(imageMask, pixelaspect);
                }

                // The offsets are zero without blur; otherwise they are half the added margin,
                // e.g. 240 and 135.
                int offsetX = ((maskWidth - imageSrc.Width) / 2);
                int offsetY = ((maskHeight - imageSrc.Height) / 2);
                // Mask pixels are 4 bytes each in PArgb32bpp, so the column offset is scaled by 4
                // and the row offset by the mask's stride.
                IntPtr ptrMask = new IntPtr(imageMask.Scan0.ToInt64() + offsetY * imageMask.Stride + offsetX * 4);

                double maskMultiplier = 1;
                double maskOffset = 0;
                if (inverted)
                {
                    maskMultiplier = -1;
                    // Inversion maps each mask value v to offset - v, with the offset set to the
                    // source's full value: 1.0 for float, 255 otherwise.
                    maskOffset = imageSrc.PixelFormat == PixelFormat.PArgbFloat ? 1.0 : 255.0;
                }
                MaskMultiply(imageSrc, ptrMask, imageMask.Stride, 0, maskMultiplier, maskOffset);
            }

            imageMask.Dispose();
        }
    }
}
