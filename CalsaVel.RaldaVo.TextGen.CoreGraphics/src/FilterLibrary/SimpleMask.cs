/*
 * Wraps one mask, chosen by type, as a filter with a mode setting. Setting Type always replaces
 * Mask with a fresh default instance from MaskDefinition.Create. Processing runs that mask over
 * the image, except in MaskOnly mode, where it runs the mask over a white image and shows the
 * result on opaque black. Any mode other than MaskOnly takes the same delegating path in this
 * routine.
 */
using System;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;
using CalsaVel.RaldaVo.TextGen.CoreGraphics;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.FilterLibrary
{
    public class SimpleMask : StandardFilter
    {
        private MaskDefinition mask;
        private MaskMode mode;
        private MaskDefinition.Type type = MaskDefinition.Type.Wipe;
        /// <summary>
        /// The default is a Wipe mask in Disabled mode, reached through the main constructor so
        /// that a mask instance always exists.
        /// </summary>
        public SimpleMask() : this(MaskDefinition.Type.Wipe, MaskMode.Disabled) { }

        public SimpleMask(MaskDefinition.Type type, MaskMode mode)
        {
            // The callback is hooked before Type is assigned, and assigning Type creates the
            // wrapped mask that processing needs.
            ProcessCore += new ProcessCallback(SimpleMask_ProcessCore);
            Type = type;
            Mode = mode;
            FloatProcessingCapable = true;
        }

        public SimpleMask(bool enabled) : this() { Enabled = enabled; }

        [Display("_Mask_mode", 0)]
        public MaskMode Mode
        {
            get{return mode;}
            set { mode = value; }
        }

        [Display("_Mask_type", 1)]
        [PeerModifier]
        public MaskDefinition.Type Type
        {
            get { return type; }
            // The field is updated only after Create returns, but a value Create does not know
            // leaves Mask null. Re-assigning the same type still discards the current mask and its
            // settings.
            set
            {
                try
                {
                    mask = MaskDefinition.Create(value);
                }
                catch (Exception ex) { throw ex; }

                type = value;
            }
        }

        [Display("", 2, Tags = "topleading")]
        public MaskDefinition Mask
        {
            // Assigning a mask here does not change Type, so the two are kept in step only through
            // the Type setter.
            get { return mask; }
            set { mask = value; }
        }

        public override string ToString()
        {
            return ResManager.GetDisplayString(typeof(FillLight), "_Simple_Mask");
        }

        public enum MaskMode
        {
            [Display("_Disabled", 0)]
            Disabled,
            [Display("_Effect", 0)]
            Effect,
            [Display("_Source", 0)]
            Source,
            [Display("_Show_mask_only", 0)]
            MaskOnly
        }

        private ImageLock SimpleMask_ProcessCore(ImageLock imageSrc, double pixelAspect)
        {
            // A fully opaque white image of the same size and format goes through the mask, so its
            // pixels end up holding the mask's coverage.
            if (mode == MaskMode.MaskOnly)
            {
                ImageLock source = ImageManager.Instance.GetFilledImageLock(imageSrc.Width, imageSrc.Height, imageSrc.PixelFormat, System.Drawing.Color.FromArgb(255, 255, 255, 255));
                source = mask.Process(source, pixelAspect);

                // A read-only lock is cloned and the original is disposed, so the fill and
                // composite below write into a copy that the filter owns.
                if (imageSrc.LockType == ImageLockType.Locked) // Copy readonly image
                {
                    ImageLock imageDst = ImageManager.Instance.Clone(imageSrc);
                    imageSrc.Dispose();
                    imageSrc = imageDst;
                }

                // Opaque black is laid down first, so only the masked white image shows through
                // once it is composited on top.
                Composite.Fill(imageSrc, System.Drawing.Color.FromArgb(255, 0, 0, 0));
                Composite.Over(imageSrc, source);
                source.Dispose();
                return imageSrc;
            }
            else
                return mask.Process(imageSrc, pixelAspect);
        }
    }
}
