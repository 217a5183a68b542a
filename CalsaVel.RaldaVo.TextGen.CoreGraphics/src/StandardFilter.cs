using System.Xml.Serialization;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics
{
    /// <summary>
    /// Base of the image filters. A filter does its work in ProcessCore (returns the result image)
    /// and/or InplaceProcessCore (changes the image it is handed).
    /// </summary>
    [XmlInclude(typeof(FilterLibrary.Desaturate))]
    [XmlInclude(typeof(FilterLibrary.FillLight))]
    [XmlInclude(typeof(FilterLibrary.HslAdjust))]
    [XmlInclude(typeof(FilterLibrary.MaskDefinition))]
    [XmlInclude(typeof(FilterLibrary.Opacity))]
    [XmlInclude(typeof(FilterLibrary.SimpleMask))]
    [XmlInclude(typeof(FilterLibrary.Vignette))]
    [XmlInclude(typeof(GaussianBlur))]
    public class StandardFilter
    {
        public delegate ImageLock ProcessCallback(ImageLock imageSrc, double pixelAspect);
        public delegate void InplaceProcessCallback(ImageLock image, double pixelAspect);

        public event ProcessCallback ProcessCore;
        public event InplaceProcessCallback InplaceProcessCore;

        private bool floatProcessingCapable;
        private bool enabled = true;

        [XmlAttribute("enabled")]
        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        [XmlIgnore]
        public bool FloatProcessingCapable
        {
            get { return floatProcessingCapable; }
            set { floatProcessingCapable = value; }
        }

        public virtual bool HasEffect
        {
            get { return ProcessCore != null || InplaceProcessCore != null; }
        }

        /// <summary>
        /// Runs the filter on imageSrc. A read-only (Locked) image is copied before in-place work;
        /// a float image goes through a 32bpp copy when the filter cannot take floats.
        /// </summary>
        public ImageLock Process(ImageLock imageSrc, double pixelAspect)
        {
            if (!enabled || !HasEffect)
                return imageSrc;
            ImageLock image = imageSrc;
            PixelFormat format = image.PixelFormat;
            if (format == PixelFormat.PArgbFloat && !floatProcessingCapable)
                image = ImageManager.Instance.Convert(image, PixelFormat.PArgb32bpp);
            if (InplaceProcessCore != null)
            {
                if (image.LockType == ImageLockType.Locked)
                    image = ImageManager.Instance.Clone(image);
                InplaceProcessCore(image, pixelAspect);
            }
            if (ProcessCore != null)
                image = ProcessCore(image, pixelAspect);
            if (image.PixelFormat != format)
            {
                ImageLock converted = ImageManager.Instance.Convert(image, format);
                image.Dispose();
                image = converted;
            }
            return image;
        }

        public StandardFilter Clone()
        {
            return (StandardFilter)SerializerCache.CloneUsingXmlSerialization(this);
        }
    }
}
