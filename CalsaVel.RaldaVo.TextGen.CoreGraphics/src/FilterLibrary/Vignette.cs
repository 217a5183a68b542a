/*
 * Applies a vignette: pixels outside a soft-edged shape are blended toward a chosen exterior
 * image. The exterior is either a solid black, white or transparent fill or a blurred copy of the
 * source. The mask comes from running a mask filter over an all-white image, is optionally
 * weakened by Strength through a lookup table, and a native routine then blends the exterior into
 * the source buffer in place. Setting ExteriorEffectType or MaskType rebuilds the matching
 * sub-filter, and the constructor relies on those setters to create both.
 */
using System;
using System.Runtime.InteropServices;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;
using CalsaVel.RaldaVo.TextGen.CoreGraphics.ParamLibrary;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.FilterLibrary
{
    /// <summary>
    /// Et filter er en effekt man kan anvende på et billede.
    /// </summary>
    public class Vignette : StandardFilter
    {
        /// <summary>
        /// Effekttyper
        /// </summary>
        public enum EffectType
        {
            [DisplayAttribute("_None", 0)]
            None = 0,
            [DisplayAttribute("_Blur", 0)]
            Blur = 1,
            [DisplayAttribute("_Black", 0)]
            Black = 4,
            [DisplayAttribute("_White", 0)]
            White = 5,
            [DisplayAttribute("_Transparent", 0)]
            Transparent = 6
        }

        public enum VignetteMaskType
        {
            [DisplayAttribute("_Ellipse", 0)]
            Ellipse = 0,
            [DisplayAttribute("_Rectangle", 0)]
            Rectangle = 1
        }

        #region PROPERTIES

        /// <summary>
        /// Filter used to produce the exterior image. Only the blur type actually runs it, and the
        /// other types use solid fills.
        /// </summary>
        StandardFilter exterior;
        EffectType exteriorType = EffectType.Blur;

        double strength = 1.0;

        /// <summary>
        /// Setting the type always builds a new exterior filter, which replaces any filter assigned
        /// through ExteriorEffect.
        /// </summary>
        [DisplayAttribute("_Exterior_effect", 0)]
        [PeerModifier]
        public EffectType ExteriorEffectType
        {
            get { return exteriorType; }
            set
            {
                exteriorType = value;
                exterior = CreateEffect(exteriorType);
            }
        }

        [DisplayAttribute("_Strength", 1),
        Number(0, 1, 0, 0, 100)]
        public double Strength
        {
            get { return strength; }
            set { strength = value; }
        }

        /// <summary>
        /// Assigning here swaps the filter but leaves ExteriorEffectType unchanged, so the process
        /// core still chooses its branch by the type.
        /// </summary>
        [DisplayAttribute("", 2, Tags = "topleading")]
        public StandardFilter ExteriorEffect
        {
            get { return exterior; }
            set { exterior = value; }
        }

                
        StandardFilter mask;
        public VignetteMaskType maskType = VignetteMaskType.Rectangle;

        /// <summary>
        /// A new preset mask is built only when the type changes or no mask exists yet, so edits to
        /// the current mask survive setting the same type again. Both presets are inverted with
        /// blur 0.2 and size 0.8, and the rectangle also gets a 0.15 corner radius.
        /// </summary>
        [DisplayAttribute("_Vignette_shape", 3)]
        public VignetteMaskType MaskType
        {
            get { return maskType; }
            set
            {
                try
                {
                    if (maskType != value || mask == null)
                    {
                        switch (value)
                        {
                            case VignetteMaskType.Ellipse:
                                EllipseMask ellipse = new EllipseMask();
                                ellipse.Inverted = true;
                                ellipse.Blur = 0.2;
                                ellipse.Width = 0.8;
                                ellipse.Height = 0.8;
                                mask = ellipse;
                                break;
                            default:
                                RectangleMask rect = new RectangleMask();
                                rect.Inverted = true;
                                rect.Blur = 0.2;
                                rect.Width = 0.8;
                                rect.Height = 0.8;
                                rect.CornerRadius = 0.15;
                                mask = rect;
                                break;
                        }
                    }
                }
                catch (Exception exc)
                {
                    throw exc;
                }
                maskType = value;
            }
        }

        [DisplayAttribute("", 4, Tags = "topleading")]
        public StandardFilter VignetteMask
        {
            get { return this.mask; }
            set { this.mask = value; }
        }

       

        #endregion

        #region CTOR & DTOR

        public Vignette()
        {
            
            ProcessCore += new ProcessCallback(Vignette_ProcessCore);           
            // Assigning the field's own value runs the setter, which creates the initial blur
            // filter.
            ExteriorEffectType = exteriorType;
            // The field already holds Rectangle, so the preset mask is built here only because
            // mask is still null.
            MaskType = VignetteMaskType.Rectangle;

            
            FloatProcessingCapable = true;
        }

        public Vignette(bool enabled)
            : this()
        {
            Enabled = enabled;
        }

        public override string ToString()
        {
            return ResManager.GetDisplayString(typeof(Vignette), "_Vignette");
        }

        #endregion

        #region METHODS

        [DllImport("CoreGraphics.Native.dll", EntryPoint = "MaskedFade")]
        private static extern bool MaskedFadeNative(IntPtr ptr0, int cbScan0,
            IntPtr ptr1, int cbScan1, int cbPixelImages,
            IntPtr maskPtr, int cbScanMask,
            int width, int height);
        
        [DllImport("CoreGraphics.Native.dll", EntryPoint = "Lut")]
        private static extern bool LutNative(IntPtr ptr, int cbScan, int width, int height, ARGBPACKED[] lut);
        
        /// <summary>
        /// With None, the source is returned at once and no mask is made. Solid fills use the
        /// source size and pixel format so they line up with the source in the native blend. The
        /// blur branch works on a clone and keeps whatever image the exterior filter returns.
        /// </summary>
        private ImageLock Vignette_ProcessCore(ImageLock imageSrc, double pixelAspect)
        {
            ImageLock image1 = null;

            switch (exteriorType)
            {
                case EffectType.Black:
                    image1 = ImageManager.Instance.GetFilledImageLock(
                        imageSrc.Width, imageSrc.Height, imageSrc.PixelFormat,
                        System.Drawing.Color.FromArgb(255, 0, 0, 0));
                    break;
                case EffectType.White:
                    image1 = ImageManager.Instance.GetFilledImageLock(
                        imageSrc.Width, imageSrc.Height, imageSrc.PixelFormat,
                        System.Drawing.Color.FromArgb(255, 255, 255, 255));
                    break;
                case EffectType.Transparent:
                    image1 = ImageManager.Instance.GetFilledImageLock(
                        imageSrc.Width, imageSrc.Height, imageSrc.PixelFormat,
                        System.Drawing.Color.FromArgb(0, 0, 0, 0));
                    break;
                case EffectType.None:
                    return imageSrc;
                default:
                    image1 = ImageManager.Instance.Clone(imageSrc);
                    image1 = exterior.Process(image1, pixelAspect);
                    break;
            }

            // The mask always starts as opaque white in PArgb32bpp, whatever the source format,
            // and the mask filter then shapes it.
            ImageLock imageMask = ImageManager.Instance.GetFilledImageLock(
                        imageSrc.Width, imageSrc.Height, PixelFormat.PArgb32bpp,
                        System.Drawing.Color.FromArgb(255, 255, 255, 255));
            imageMask = mask.Process(imageMask, pixelAspect);

            // At full strength the mask is used as is. Below that it is remapped through a
            // 256-entry table that runs from zero up to alpha, e.g. strength 0.5 gives alpha 128,
            // so a fully set mask pixel reaches only about half its effect.
            if (strength < 1.0)
            {
                Gradient g = new Gradient();
                int alpha = (int)Math.Round(strength * 255.0);
                g.AddGradientPoint(0.0, XmlColorFloat.FromArgb( 0,  0,  0,  0) );
                g.AddGradientPoint(1.0, XmlColorFloat.FromArgb(alpha, alpha, alpha, alpha));
                LutNative(imageMask.Scan0, imageMask.Stride,
                    imageMask.Width, imageMask.Height, g.GetLUT(256));
            }

            // Blends image1 into imageSrc in place through the mask; both images share the source
            // size and pixel format.
            MaskedFadeNative(imageSrc.Scan0, imageSrc.Stride,
                image1.Scan0, image1.Stride, imageSrc.BytesPerPixel,
                imageMask.Scan0, imageMask.Stride,
                image1.Width, image1.Height);

            // Only the temporary images are released; imageSrc is the caller's buffer and is
            // returned.
            image1.Dispose();
            imageMask.Dispose();

            return imageSrc;
        }

        /// <summary>
        /// Only Blur gets a real filter: a Gaussian blur of 0.1 by 0.1 on all channels. Every other
        /// type gets a plain StandardFilter, which the process core does not run.
        /// </summary>
        private StandardFilter CreateEffect(EffectType effect)
        {
            StandardFilter result = null;
            if (effect == EffectType.Blur)
            {
                result = new GaussianBlur(0.1, 0.1, ColorChannel.All);
            }
            else
            {
                result = new StandardFilter();
            }
            return result;
        }

        #endregion
    }
}
