/*
 * Holds images that the device explorer UI shares: a colour and a desaturated glyph image list
 * built from an embedded toolbar bitmap, three embedded images for thumbnails and a tag, and the
 * host's main toolbar image list handles. GetInstance returns one lazily created instance. The
 * constructor picks the light or dark bitmap, in its 1x, 2x or 4x version, from the host's
 * interface type and scale factor, then scales it to the exact factor. The image getters throw
 * after Dispose, and Dispose clears the static instance so the next GetInstance builds a new one.
 */
#region Using directives

using System;
using CalsaVel.RaldaVo.Kernel;
using CalsaVel.RaldaVo.Tools;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

#endregion

namespace CalsaVel.RaldaVo.DeviceExp
{
    public class UISharedResources : IDisposable
    {
        //
        // Class stuff
        //

        public enum IconID
        {
            /// <summary>
            /// These values name icons; GetIconIndex maps each one to an image index that is not
            /// the enum value itself.
            /// </summary>
            Play = 0,
            Stop = 1,
            AutoPreview = 2,
            ChangeView = 3,
            Prefs = 4,

            ImportMedia= 5,
            AddFolder = 6,
            DeleteItem = 7
        };



        /// <summary>
        /// Embedded toolbar bitmaps for the light and dark interface at 1x, 2x and 4x; the
        /// constructor picks one by interface type and scale factor.
        /// </summary>
        private const string VEGAS_MAIN_TB_MAPPING_RESOURCE_NAME_DARK = 
            "CalsaVel.RaldaVo.DeviceExp.res.toolbars_dark.png";

        private const string VEGAS_MAIN_TB_MAPPING_RESOURCE_NAME_2X_DARK =
            "CalsaVel.RaldaVo.DeviceExp.res.toolbars_2x_dark.png";

        private const string VEGAS_MAIN_TB_MAPPING_RESOURCE_NAME_4X_DARK =
            "CalsaVel.RaldaVo.DeviceExp.res.toolbars_4x_dark.png";

        private const string VEGAS_MAIN_TB_MAPPING_RESOURCE_NAME_LITE =
            "CalsaVel.RaldaVo.DeviceExp.res.toolbars_lite.png";

        private const string VEGAS_MAIN_TB_MAPPING_RESOURCE_NAME_2X_LITE =
            "CalsaVel.RaldaVo.DeviceExp.res.toolbars_2x_lite.png";

        private const string VEGAS_MAIN_TB_MAPPING_RESOURCE_NAME_4X_LITE =
            "CalsaVel.RaldaVo.DeviceExp.res.toolbars_4x_lite.png";



        private const string NEWSPARKLE_MAPPING_RESOURCE_NAME_DARK = 
            "CalsaVel.RaldaVo.DeviceExp.res.newsparkle_dark.png";

        private const string NEWSPARKLE_MAPPING_RESOURCE_NAME_2X_DARK =
            "CalsaVel.RaldaVo.DeviceExp.res.newsparkle_2x_dark.png";

        private const string NEWSPARKLE_MAPPING_RESOURCE_NAME_4X_DARK =
            "CalsaVel.RaldaVo.DeviceExp.res.newsparkle_4x_dark.png";

        private const string NEWSPARKLE_MAPPING_RESOURCE_NAME_LITE =
            "CalsaVel.RaldaVo.DeviceExp.res.newsparkle_lite.png";

        private const string NEWSPARKLE_MAPPING_RESOURCE_NAME_2X_LITE =
            "CalsaVel.RaldaVo.DeviceExp.res.newsparkle_2x_lite.png";

        private const string NEWSPARKLE_MAPPING_RESOURCE_NAME_4X_LITE =
            "CalsaVel.RaldaVo.DeviceExp.res.newsparkle_4x_lite.png";



        private const string PENDING_THUMBNAIL_AVAILABLE =
            "CalsaVel.RaldaVo.DeviceExp.res.pending_thumbnail.png";

        private const string PENDING_THUMBNAIL_AVAILABLE_2X =
            "CalsaVel.RaldaVo.DeviceExp.res.pending_thumbnail_2x.png";

        private const string PENDING_THUMBNAIL_AVAILABLE_4X =
            "CalsaVel.RaldaVo.DeviceExp.res.pending_thumbnail_4x.png";

        private const string OFFLINE_THUMBNAIL_AVAILABLE =
            "CalsaVel.RaldaVo.DeviceExp.res.offline_thumbnail.png";

        private const string OFFLINE_THUMBNAIL_AVAILABLE_2X =
            "CalsaVel.RaldaVo.DeviceExp.res.offline_thumbnail_2x.png";

        private const string OFFLINE_THUMBNAIL_AVAILABLE_4X =
            "CalsaVel.RaldaVo.DeviceExp.res.offline_thumbnail_4x.png";





        /// <summary>
        /// Set by the first GetInstance call and reset to null by Dispose.
        /// </summary>
        private static UISharedResources singleton = null;

        //
        // Instance stuff
        //

        public static UISharedResources GetInstance()
        {
            // After Dispose this field is null again, so a fresh instance with newly loaded images
            // is made.
            if (singleton == null) {
                singleton = new UISharedResources();
            }

            return singleton;
        }
        
        /// <summary>
        /// Converts a size in the chosen bitmap's pixels to the current scale. Because the bitmap
        /// is picked at 1x, 2x or 4x, the size is multiplied by the real factor, divided by the
        /// picked one and floored. At 1.5 the 2x bitmap is used and 32 becomes floor(32*1.5/2) =
        /// 24; at 2.5 the 4x bitmap is used and 64 becomes 40; at 1.0 sizes are unchanged.
        /// </summary>
        private int Scale(int size)
        {
            double resScale = 1.0;
            // Read from the host again on each call rather than cached.
            Vegas.Vegas.COM.GetScaleFactor(out resScale);
            double imagesScale = resScale > 2.0 ? 4.0 : (resScale > 1.0 ? 2.0 : 1.0);
            return (int)Math.Floor(size * resScale / imagesScale);
        }

        /// <summary>
        /// Handles to the host's main toolbar image lists in normal, hot and disabled states; they
        /// stay IntPtr.Zero when Controller.NotInVisualStudioDesignMode is false.
        /// </summary>
        private IntPtr m_hilVegasStandard = IntPtr.Zero;
        private IntPtr m_hilVegasHot = IntPtr.Zero;
        private IntPtr m_hilVegasDisabled = IntPtr.Zero;


        private UISharedResources()
        {
            m_isDisposed = false;

            //
            // Load the main glyph imagelist from a stream
            //

            double resScale = 1.0;
            Vegas.InterfaceType ifType = Vegas.InterfaceType.Dark;
            Vegas.Vegas.COM.GetScaleFactor(out resScale);
            Vegas.Vegas.COM.GetInterfaceType(out ifType);

            
            // The resource stream below is chosen as follows: Lite and LiteLT use the light
            // bitmaps, and every other interface type uses the dark ones; a factor above 2.0 takes
            // the 4x file, above 1.0 the 2x file, otherwise the 1x file. For example, a dark
            // interface at 1.25 loads toolbars_2x_dark.png.
            Assembly asm = Assembly.GetExecutingAssembly();


            //
            // HACK - standard imagelist can't quite deal with the 
            // background color we're using so we manufacture a
            // desaturated imagelist and swap in or out on the fly.
            //

            Stream str = asm.GetManifestResourceStream(
                (ifType == Vegas.InterfaceType.Lite || ifType == Vegas.InterfaceType.LiteLT) ?
                (resScale > 2.0 ? VEGAS_MAIN_TB_MAPPING_RESOURCE_NAME_4X_LITE :
                (resScale > 1.0 ? VEGAS_MAIN_TB_MAPPING_RESOURCE_NAME_2X_LITE :
                 VEGAS_MAIN_TB_MAPPING_RESOURCE_NAME_LITE)) :
                (resScale > 2.0 ? VEGAS_MAIN_TB_MAPPING_RESOURCE_NAME_4X_DARK :
                (resScale > 1.0 ? VEGAS_MAIN_TB_MAPPING_RESOURCE_NAME_2X_DARK :
                 VEGAS_MAIN_TB_MAPPING_RESOURCE_NAME_DARK))
                );

            Bitmap bm = new Bitmap(str);
            // Scales the whole bitmap by Scale on both axes, so icons drawn at the chosen 1x, 2x
            // or 4x size end up at the current factor.
            Bitmap scaledBm = new Bitmap(bm, new Size(Scale((int)bm.PhysicalDimension.Width), Scale((int)bm.PhysicalDimension.Height)));

            // Each image is a square whose side is the scaled bitmap height, and
            // SystemColors.Control is passed as the background colour.
            m_mainGlyphImageList = NativeWin32.CreateImageListFromAlphaBitmap(scaledBm,
                new Size(Scale((int)bm.PhysicalDimension.Height), Scale((int)bm.PhysicalDimension.Height)),
                SystemColors.Control);

            // Runs between the two image list builds on the same bitmap, so the first list is made
            // before desaturation and the second after; swapping these calls would change which
            // list is grey.
            NativeWin32.DesaturateBitmap(scaledBm);

            m_mainGlyphImageListDesat = NativeWin32.CreateImageListFromAlphaBitmap(scaledBm,
                new Size(Scale((int)bm.PhysicalDimension.Height), Scale((int)bm.PhysicalDimension.Height)),
                SystemColors.Control);


            //
            // Manufacture two special thumbnails
            //
            
            str = asm.GetManifestResourceStream(PENDING_THUMBNAIL_AVAILABLE);
            // The pending and offline images load from fixed resource names without any scaling.
            m_pendingthumbnail =  new Bitmap(str);


            str = asm.GetManifestResourceStream(OFFLINE_THUMBNAIL_AVAILABLE);
            m_offlinethumbnail =  new Bitmap(str);


            // Only the interface type picks the tag image; no scale factor is applied to it.
            str = asm.GetManifestResourceStream((ifType == Vegas.InterfaceType.Lite || ifType == Vegas.InterfaceType.LiteLT)
                ? NEWSPARKLE_MAPPING_RESOURCE_NAME_LITE
                : NEWSPARKLE_MAPPING_RESOURCE_NAME_DARK);
            m_newSparkleTag =  new Bitmap(str);


            if (Controller.NotInVisualStudioDesignMode) {
                CalsaVel.Vegas.Vegas.COM.GetMainToolBarHIL(out m_hilVegasStandard,
                    out m_hilVegasHot, out m_hilVegasDisabled);
            }
        }


        public IntPtr VegasMainToolBarImageList
        {
            get { return m_hilVegasStandard; }
        }

        public IntPtr VegasMainToolBarImageListHot
        {
            get { return m_hilVegasHot; }
        }

        public IntPtr VegasMainToolBarImageListDisabled
        {
            get { return m_hilVegasDisabled; }
        }
        /// <summary>
        /// Returns -1 only for an IconID value outside the eight named members, such as one cast
        /// from an int.
        /// </summary>
        public int GetIconIndex(IconID icon)
        {
            switch (icon) {
            case IconID.Play:
                return 8; 
            case IconID.Stop:
                return 10; 
            case IconID.AutoPreview:
                return 11; 
            case IconID.ChangeView:
                return 19; 
            case IconID.Prefs:
                return 18; 
            case IconID.ImportMedia:
                return 0; 
            case IconID.AddFolder:
                return 23;
            case IconID.DeleteItem:
                return 17;
            }

            return -1;
        }

        /// <summary>
        /// This getter and the image getters below throw ApplicationException once Dispose has run;
        /// the three handle properties above do not check.
        /// </summary>
        public ImageList MainGlyphImageList
        {
            get { 
                ThrowIfDisposedAlready();
                
                return m_mainGlyphImageList; 
            }
        }

        public ImageList MainGlyphImageListDesaturated
        {
            get {
                ThrowIfDisposedAlready();

                return m_mainGlyphImageListDesat; 
            }
        }

        public Image NewSparkleTag
        {
            get
            {
                ThrowIfDisposedAlready();

                return m_newSparkleTag;
            }
        }

        public Image PendingThumbnail
        {
            get
            {
                ThrowIfDisposedAlready();

                return m_pendingthumbnail;
            }
        }

        public Image OfflineThumbnail
        {
            get
            {
                ThrowIfDisposedAlready();

                return m_offlinethumbnail;
            }
        }

        #region My own dispose

        /// <summary>
        /// Makes a second Dispose call return at once and is what ThrowIfDisposedAlready tests.
        /// </summary>
        private bool m_isDisposed;

        private ImageList m_mainGlyphImageList = null;
        private ImageList m_mainGlyphImageListDesat = null;
        private Image m_newSparkleTag = null;
        
        private Image m_pendingthumbnail = null;
        private Image m_offlinethumbnail = null;

        /// <summary>
        /// Clears the static instance before releasing the images, so GetInstance afterwards
        /// returns a new instance, while any caller still holding this one gets exceptions from its
        /// image getters.
        /// </summary>
        public void Dispose()
        {
            if (m_isDisposed) {
                return;
            }

            m_isDisposed = true;
            
            singleton = null;

            m_mainGlyphImageList.Dispose();
            m_mainGlyphImageList = null;

            m_mainGlyphImageListDesat.Dispose();
            m_mainGlyphImageListDesat = null;

            m_newSparkleTag.Dispose();
            m_newSparkleTag = null;

            m_pendingthumbnail.Dispose();
            m_pendingthumbnail = null;

            m_offlinethumbnail.Dispose();
            m_offlinethumbnail = null;        
        }

        /// <summary>
        /// Called first by each image getter, so a stale reference fails with an exception instead
        /// of handing out disposed images.
        /// </summary>
        private void ThrowIfDisposedAlready()
        {
            if (m_isDisposed) {
                string af = ResourceFactory.UT("UISharedResources already disposed - someone is using a stale reference!");

                throw new ApplicationException(af);
            }
        }

        #endregion
        
    }
}
