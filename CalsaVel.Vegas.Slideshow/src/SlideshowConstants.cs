/*
 * Holds shared defaults, sizes and lookup tables for the slideshow code. Most values are
 * compile-time constants, but two members are built lazily on first access and cached in static
 * fields: the list of image file patterns, taken from the host application's list of image
 * extensions, and the table from transition effect names to plug-in IDs. PictureControl reads the
 * padding and highlight color from here, and SlideshowSettings reads the milliseconds-per-second
 * factor.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;

namespace CalsaVel.Vegas.Slideshow
{
    class SlideshowConstants
    {
        /// <summary>
        /// Divisor in SlideshowSettings.GetComputedPictureLength that turns a timecode's
        /// milliseconds into seconds.
        /// </summary>
        public const double MILLISECONDS_PER_SECOND             = 1000.0f;
        public const double DEFAULT_START_POSITION              = 0.0f;
        public const double DEFAULT_DURATION                    = 3.0f;
        public const double DEFAULT_OVERLAP                     = 1.0f;
        public const double DEFAULT_TOTAL_LENGTH                = 60.0f;
        public const bool   DEFAULT_START_AT_CURSOR             = true;
        public const int    DEFAULT_EFFECT_INDEX                = 4;
        /// <summary>
        /// Standard .NET numeric format with two decimals, so 3.95 shows as "3.95" and 3 as "3.00".
        /// </summary>
        public const string SECS_PER_SLIDE_FORMAT_STRING        = "F2";

        /// <summary>
        /// Static rather than const, so it can be changed at run time.
        /// </summary>
        public static bool  PRINT_DEBUG_MESSAGES                = false;
        public static SlideshowLengthSetting DEFAULT_LENGTH_SETTING = SlideshowLengthSetting.PictureLength;

        public const float PAN_SCALE_AMOUNT                     = .95f;

        // context help id for the new slideshow dialog
        public const uint IDH_IDD_NEW_SLIDESHOW                 = 99073;

        // the slideshow settings file name
        public const string SETTINGS_FILE                       = "SlideshowSettings.xml";
        public const string TRANSITIONS_FILE                    = "CalsaVel.Vegas.Slideshow.xml";

        // the name to use for the dockable slideshow tool window
        public const string DOCK_VIEW_INSTANCE_NAME             = "NewSlideshow";

        /// <summary>
        /// Matches the 92x92 picture box in PictureControl.
        /// </summary>
        public const int    THUMBNAIL_DIMENSION                 = 92;

        /// <summary>
        /// Used as the Margin of each PictureControl on all four sides.
        /// </summary>
        public const int    PICTURE_PADDING                     = 3; // the padding between pictures in pixels

        public const int    PICTURE_EXP_SCROLL_SMALL            = 10;

        public const int    PICTURE_EXP_SCROLL_LARGE            = 50;

        public const int    PICTURE_EXP_SCROLL_AREA             = 40;
        
        public const int    PICTURE_EXP_SCROLL_AREA_SMALL       = 10;

        /// <summary>
        /// Static readonly because a Color cannot be a const. PictureControl paints the active drag
        /// strip with it.
        /// </summary>
        public static readonly Color DRAG_HIGHLIGHT             = SystemColors.ControlText;

        //
        // image extensions supported by slideshow gui
        private static List<String> _imageFormats               = null;
        /// <summary>
        /// Built on the first call, then reused. For an extension string ".JPG,.png" the list
        /// becomes "*.jpg" and "*.png", ready for file-dialog style filters.
        /// </summary>
        public static IList<String> ImageFormats
        {
            get
            {
                try
                {
                    if (_imageFormats == null)
                    {
                        string imgExt;
                        DomainManager.VegasDomainManager.GetVegas().FileUtilities.GetImageExtensions(out imgExt);
                        // lower case all, split by comma, then insert "*" as wildcard to each element before adding to list
                        _imageFormats = new List<string>(from element in new List<string>(imgExt.ToLower().Split(',')) select "*" + element);
                    }
                }
                catch (Exception)
                {
                }
                // A read-only wrapper around the cache, so callers cannot add or remove patterns.
                return _imageFormats.AsReadOnly();
            }
        }

        //
        // slideshow effect name to ID map
        private static Dictionary<string, Guid> _dictionary     = null;
        /// <summary>
        /// Built on the first call and then the same instance is returned each time. It is not
        /// wrapped, so changes made by a caller are seen by every later caller.
        /// </summary>
        public static Dictionary<string, Guid> TransitionDict
        {
            get
            {
                if (_dictionary == null)
                {
                    _dictionary = new Dictionary<string, Guid>();

                    // Dictionary.Add throws on a repeated key, so each effect name here must be
                    // unique.
                    _dictionary.Add("Sony Page Roll",           new Guid("1683f168-fa47-4a82-98f4-be52a7f36a31"));
                    _dictionary.Add("Sony Page Peel",           new Guid("99418c6a-19fd-4c62-b692-24a0d315a878"));
                    _dictionary.Add("Sony Page Loop",           new Guid("f8e30798-ee56-49e1-82be-bd56e52e4007"));
                    _dictionary.Add("Sony Portals",             new Guid("5856937c-3603-4378-83cf-889423820f39"));
                    _dictionary.Add("Sony Swap",                new Guid("59caf1a5-1c2f-11d4-817e-00b0d0205515"));
                    _dictionary.Add("Sony Split",               new Guid("af080382-201f-11d4-817e-00b0d0205515"));
                    _dictionary.Add("Sony Slide",               new Guid("3f2b7302-211c-11d4-817e-00b0d0205515"));
                    _dictionary.Add("Sony Spiral",              new Guid("1d96d3e2-227c-11d4-817e-00b0d0205515"));
                    _dictionary.Add("Sony Cross Effect",        new Guid("e6206561-24cf-11d4-817e-00b0d0205515"));
                    _dictionary.Add("Sony Venetian Blinds",     new Guid("bf8ef6da-4ed5-4f9c-b549-919490f88b2f"));
                    _dictionary.Add("Sony 3D Cascade",          new Guid("f4d82040-d40f-44ad-bb24-6aab29dc21f1"));
                    _dictionary.Add("Sony 3D Fly In/Out",       new Guid("573fa5a1-f314-4539-9bb1-77fa92d4e7cd"));
                    _dictionary.Add("Sony 3D Shuffle",          new Guid("e38b2b4a-ba99-4f67-b533-1997297850dd"));
                    _dictionary.Add("Sony 3D Blinds",           new Guid("c843a552-aaeb-411c-8481-cf4c52a336e3"));
                    _dictionary.Add("Sony Flash",               new Guid("51a37fe8-9c77-430d-b32a-ab5db25739e9"));
                    _dictionary.Add("Sony Dissolve",            new Guid("a6c9ef42-1467-47be-8dff-0fc2fec07502"));
                    _dictionary.Add("Sony Clock Wipe",          new Guid("af87b431-d301-11d2-8305-00c04f68f454"));
                    _dictionary.Add("Sony Iris",                new Guid("b520e402-3dee-11d3-afd4-00c04f6b807e"));
                    _dictionary.Add("Sony Push",                new Guid("f611a8e3-d63c-11d2-8305-00c04f68f454"));
                    _dictionary.Add("Sony Squeeze",             new Guid("f611a8e7-d63c-11d2-8305-00c04f68f454"));
                    _dictionary.Add("Sony Linear Wipe",         new Guid("a09106d0-5344-11d2-95cc-00c04f8edc2d"));
                    _dictionary.Add("Sony Barn Door",           new Guid("b3b78e01-d147-11d2-8305-00c04f68f454"));
                    _dictionary.Add("Sony Zoom",                new Guid("f611a8e5-d63c-11d2-8305-00c04f68f454"));
                    _dictionary.Add("Sony Gradient Wipe",       new Guid("e97a8331-d099-440d-aac5-9b7cc856ae9f"));
                    _dictionary.Add("Sony Morph Wipe",          new Guid("ef2e7a99-d7af-41bc-ae9a-b1f91bd1df8b"));
                    _dictionary.Add("Sony Heart Wipe",          new Guid("b3a9f74b-1a34-4279-bc6b-98655d002767"));
                }
                return _dictionary;
            }
        }

    }
}
