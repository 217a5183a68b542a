/*
 * Serves as the common base of the mask filters and ties three things together. XmlInclude
 * registers the four subclasses for XML serialization through this base type. The Type enum and
 * Create map a user's choice to a new subclass instance. MaskMultiply passes an image and a mask
 * pointer to one of two native routines, chosen by AlphaMask.
 */
using System;
using System.Runtime.InteropServices;
using System.Xml.Serialization;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.FilterLibrary
{
    [XmlInclude(typeof(RectangleMask))]
    [XmlInclude(typeof(BarMask))]
    [XmlInclude(typeof(WipeMask))]
    [XmlInclude(typeof(EllipseMask))]
    public class MaskDefinition : StandardFilter
    {
        public enum Type
        {
            [Display("_Rectangle", 0)]
            Rectangle,

            [Display("_Bar", 0)]
            Bar,

            [Display("_Wipe", 0)]
            Wipe,

            [Display("_Ellipse", 0)]
            Ellipse
        }

        private bool alphamask = false;

        public MaskDefinition()
        {
            // Set for every mask, which is why subclasses choose an inversion offset of 1.0 when
            // the source is PArgbFloat.
            FloatProcessingCapable = true;
        }

        /// <summary>
        /// Both entry points take raw pixel pointers, row strides in bytes and sizes, with the mask
        /// scale and offset passed through unchanged.
        /// </summary>
        [DllImport("CoreGraphics.Native.dll", EntryPoint = "MaskMultiply")]
        protected static extern bool MaskMultiplyNative(IntPtr ptr, int cbScan, int cbPixel, IntPtr ptrMask, int cbScanMask, int width, int height, int ixChannel, double maskScale, double maskOffset);
        [DllImport("CoreGraphics.Native.dll", EntryPoint = "MultiplyChannel")]
        protected static extern bool MultiplyChannelNative(IntPtr ptr, int cbScan, int cbPixel, int ixChannel, IntPtr ptrMask, int cbScanMask, int ixChannelMask, int width, int height, double maskScale, double maskOffset);

        public bool AlphaMask
        {
            get { return alphamask; }
            set { alphamask = value; }
        }

        /// <summary>
        /// Width and height come from the image, so the memory from ptrMask onward must hold at
        /// least that many rows and columns at cbScanMask bytes per row. With AlphaMask set, only
        /// channel index 3 of each image pixel is scaled by mask channel ixChannel; otherwise the
        /// MaskMultiply entry point is used, which takes no target-channel index.
        /// </summary>
        protected void MaskMultiply(ImageLock image, IntPtr ptrMask, int cbScanMask, int ixChannel, double maskScale, double maskOffset)
        {
            if (alphamask)
                MultiplyChannelNative(image.Scan0, image.Stride, image.BytesPerPixel, 3, ptrMask, cbScanMask, ixChannel, image.Width, image.Height, maskScale, maskOffset);
            else
                MaskMultiplyNative(image.Scan0, image.Stride, image.BytesPerPixel, ptrMask, cbScanMask, image.Width, image.Height, ixChannel, maskScale, maskOffset);
        }

        /// <summary>
        /// Each call returns a new instance with default settings, and any value outside the four
        /// named members returns null.
        /// </summary>
        public static MaskDefinition Create(Type type)
        {
            switch (type)
            {
                case MaskDefinition.Type.Rectangle:
                    return new RectangleMask();
                case MaskDefinition.Type.Bar:
                    return new BarMask();
                case MaskDefinition.Type.Wipe:
                    return new WipeMask();
                case MaskDefinition.Type.Ellipse:
                    return new EllipseMask();
                default:
                    return null;
            }
        }
    }
}
