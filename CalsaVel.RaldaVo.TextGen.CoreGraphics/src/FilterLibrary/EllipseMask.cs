/*
 * Builds a soft-edged elliptical mask and multiplies the source image by it in place. The shape is
 * given in unit coordinates, where 0..1 spans the source width or height. The constructor hooks
 * the private routine onto the inherited in-place callback, and the properties only store values
 * that the routine reads when it runs. Each run draws a white ellipse onto a transparent mask,
 * blurs it when Softness is above zero, and passes an image-sized window of the mask to
 * MaskMultiply.
 */
using System;
using System.Drawing;
using CalsaVel.RaldaVo.TextGen.CoreGraphics.NodeLibrary;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.FilterLibrary
{
    public class EllipseMask : MaskDefinition
    {
        private double width = 0.5;
        private double height = 0.5;
        private double xpos = 0.5;
        private double ypos = 0.5;
        private double blur = 0;
        private bool inverted = false;

        public EllipseMask()
        {
            // The base filter calls this handler when it processes an image in place, so the class
            // needs nothing else to take part in processing.
            InplaceProcessCore += new InplaceProcessCallback(EllipseMask_ProcessCore);
        }

        [Display("_Softness", 0)]
        [Number(0.0, 0.7, 0.0, 0.0, 100.0)]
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

        [Display("_X_position", 3)]
        [Number(0.0, 1.0, 0.5, 0.0, 100.0)]
        public double XPosition
        {
            get { return xpos; }
            set { xpos = value; }
        }

        [Display("_Y_position", 4)]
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

        private void EllipseMask_ProcessCore(ImageLock imageSrc, double pixelaspect)
        {
            Color backgroundColor = Color.FromArgb(0, 0, 0, 0);
            Color foregroundColor = Color.FromArgb(255, 255, 255, 255);

            int maskWidth = imageSrc.Width;
            int maskHeight = imageSrc.Height;

            // With blur the mask grows by a quarter; for example, a 640x480 source gets an 800x600
            // mask, centred so that 80 and 60 pixels lie outside the source on each side.
            if (blur > 0)
            {
                // add room for blur from just outside image
                maskWidth = (int)(imageSrc.Width * 1.25);
                maskHeight = (int)(imageSrc.Height * 1.25);
            }

            ImageLock imageMask = ImageManager.Instance.GetFilledImageLock(maskWidth, maskHeight, PixelFormat.PArgb32bpp, backgroundColor);

            EllipseNode node = new EllipseNode();
            node.Visible = true;
            // The rectangle is centred on (xpos, ypos) in unit space; the defaults give (0.25,
            // 0.25, 0.5, 0.5), a centred ellipse half the image's size.
            node.RectangleF = new RectangleF((float)(xpos - width / 2), (float)(ypos - height / 2), (float)width, (float)height);
            // The fill is opaque white with an empty stroke colour and zero stroke width, so only
            // the fill reaches the mask.
            node.Style = new ShapeNodeStyle(foregroundColor, Color.Empty, 0.0f);

            Matrix2D renderingTransform = new Matrix2D();

            // Read from the last call to the first, these steps move the unit square's centre to
            // the origin, scale it to the source's pixel size and place it at the mask centre.
            // Without blur, the square then covers the mask exactly.
            renderingTransform.Translate((float)maskWidth / 2.0f, (float)maskHeight / 2.0f);
            renderingTransform.Scale((float)imageSrc.Width, (float)imageSrc.Height);
            renderingTransform.Translate(-0.5f, -0.5f);

            node.DrawTo(imageMask, renderingTransform);

            if (blur > 0)
            {
                // The same softness value is used on both axes, and the returned image replaces
                // imageMask for the rest of the routine.
                GaussianBlur gb = new GaussianBlur(blur, blur, ColorChannel.Blue);
                imageMask = gb.Process(imageMask, pixelaspect);
            }

            // Both offsets are zero without blur; in the 800x600 example they are 80 and 60.
            int offsetX = ((maskWidth - imageSrc.Width) / 2);
            int offsetY = ((maskHeight - imageSrc.Height) / 2);
            // The mask is always PArgb32bpp, so a pixel takes 4 bytes: the pointer starts at the
            // window's top-left corner, e.g. 60 rows down and 320 bytes in.
            IntPtr ptrMask = new IntPtr(imageMask.Scan0.ToInt64() + offsetY * imageMask.Stride + offsetX * 4);
            double maskMultiplier = 1;
            double maskOffset = 0;
            // Inversion turns each mask value v into offset - v, using 1.0 for a PArgbFloat source
            // and 255 for other formats, so full coverage becomes zero.
            if (inverted)
            {
                maskMultiplier = -1;
                maskOffset = imageSrc.PixelFormat == PixelFormat.PArgbFloat ? 1.0 : 255.0;
            }

            // The mask's own stride is passed so that each row of the window is found inside the
            // wider mask, and mask channel index 0 is read.
            MaskMultiply(imageSrc, ptrMask, imageMask.Stride, 0, maskMultiplier, maskOffset);

            // The mask is released only after the native multiply has finished reading through
            // ptrMask.
            imageMask.Dispose();
        }
    }
}
