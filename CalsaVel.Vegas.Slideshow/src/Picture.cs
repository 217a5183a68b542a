/*
 * Represents one image file in the slideshow: its path, display rotation and photo date, plus a
 * cached thumbnail. GetImage builds that thumbnail on first use through the Windows shell and
 * rotates it to match Orientation. In the same pass it sets PhotoDate from the file's creation
 * time, then from the camera date if one is found. Rotating clears the cache so the next GetImage
 * rebuilds it, and a failed load holds the resource error image while later calls try again. The
 * comparer classes order pictures by filename or by PhotoDate, each in both directions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.WindowsAPICodePack.Shell;
using System.Windows.Media.Imaging;
using System.Drawing;

namespace CalsaVel.Vegas.Slideshow
{
	internal class Picture : IComparable
	{
        /// <summary>
        /// Set by UseErrorImage and never cleared in this class.
        /// </summary>
        private bool _hasError;
		private String _path;
        /// <summary>
        /// Cached thumbnail, already turned to match Orientation; null means GetImage must build
        /// it.
        /// </summary>
        private Image _image;

        public Picture(String path)
        {
            Path = path;
        }

		public String Path
		{
			get { return _path; }
			// Setting Path also refreshes Filename, which CompareTo and the filename comparers
			// sort on.
			set { 
                _path = value;
                Filename = System.IO.Path.GetFileName(_path);
            }
		}
        public String Filename { get; private set; }

        public VideoOutputRotation Orientation 
		{ 
			get; 
			set; 
		}

        /// <summary>
        /// Stays default(DateTime) until GetImage has run for this picture.
        /// </summary>
        public DateTime PhotoDate { get; set; }

        public VideoOutputRotation RotateClockwise()
        {
            return Rotate(true);
        }
        
        public VideoOutputRotation RotateCounterClockwise()
        {
            return Rotate(false);
        }

        private VideoOutputRotation Rotate(bool isClockwise)
        {
            // Rotation steps through the enum by integer value, so the values must run 0..n-1 in
            // clockwise order. With four values, counterclockwise from 0 gives -1, which becomes 3
            // below; clockwise from 3 gives 4, and 4 % 4 wraps to 0.
            Int32 numDirections = Enum.GetValues(typeof(VideoOutputRotation)).Length;
            VideoOutputRotation oldOrientation = Orientation;
            Int32 newIntVal = (int)Orientation + (isClockwise ? 1 : -1);
            if (newIntVal < 0) { newIntVal += numDirections; }
            Orientation = (VideoOutputRotation)(newIntVal % numDirections);
            SlideshowDebug.Print("{0} rotated from {1} to {2}", Path, oldOrientation, Orientation);

            // Drops the cached thumbnail so the next GetImage fetches a fresh one and applies the
            // new rotation.
            _image = null;

            return Orientation;
        }

        public Image GetImage(int maxDimension)
        {
            // Both conditions are needed: while _hasError is set, the held error image is not
            // reused and the load is attempted again.
            if (_image != null && !_hasError)
            {
                // return the image we have already made
                return _image;
            }
            Stream imageStreamSource = null;
            try
            {
                // A missing file gets the error image without raising an exception.
                if (System.IO.File.Exists(Path))
                {

                    ShellFile file = ShellFile.FromFilePath(Path);
                    Bitmap thumb = file.Thumbnail.MediumBitmap;
                    // With no shell thumbnail, _image keeps whatever it held before.
                    if (thumb != null)
                    {
                        _image = thumb;
                    }
                    // RotateFlip turns the bitmap in place, so the cached image is already turned
                    // and is returned as is by later cache hits.
                    switch (Orientation)
                    {
                        case VideoOutputRotation.QuarterTurnClockwise:
                            _image.RotateFlip(System.Drawing.RotateFlipType.Rotate90FlipNone);
                            break;
                        case VideoOutputRotation.Inverted:
                            _image.RotateFlip(System.Drawing.RotateFlipType.Rotate180FlipNone);
                            break;
                        case VideoOutputRotation.QuarterTurnCounterclockwise:
                            _image.RotateFlip(System.Drawing.RotateFlipType.Rotate270FlipNone);
                            break;
                        case VideoOutputRotation.None:
                            break;
                    }

                    // The file creation time is the fallback date; the reads below replace it only
                    // when the image carries a camera date.
                    PhotoDate = System.IO.File.GetCreationTime(Path);
                    imageStreamSource = new System.IO.FileStream(Path, FileMode.Open, FileAccess.Read);
                    // WPF imaging is not there off Windows: the date taken is read from the EXIF tag there.
                    if (Environment.OSVersion.Platform != PlatformID.Win32NT)
                    {
                        ReadDateTakenManaged();
                    }
                    else
                    {
                        ReadDateTaken(imageStreamSource);
                    }
                    // The stream is set to null after closing so the finally block, which handles
                    // a stream left open by an exception, skips it.
                    imageStreamSource.Close();
                    imageStreamSource = null;
                }
                else
                {
                    UseErrorImage();
                }
            }
            catch (Exception x)
            {
                // Give us some diagnostic info, and then move on without the image
                SlideshowDebug.Print("Exception trying to read \"{0}\"", Path);
                SlideshowDebug.Print(x.ToString());
                if (x.InnerException != null)
                {
                    SlideshowDebug.Print(x.InnerException.Message);
                }
                // Any exception from the shell, the rotation or the metadata readers ends in the
                // error image.
                UseErrorImage();
            }
            finally
            {
                if (imageStreamSource != null)
                {
                    imageStreamSource.Close();
                }
            }
            
            return _image;
        }

        /// <summary>
        /// NoInlining keeps this a separate JIT unit, so the WPF imaging types it names are
        /// resolved only when it is first called, which happens only on the Win32NT branch of
        /// GetImage.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void ReadDateTaken(Stream imageStreamSource)
        {
                    BitmapDecoder bmd = BitmapDecoder.Create(imageStreamSource, 
                                                             BitmapCreateOptions.PreservePixelFormat,
                                                             BitmapCacheOption.Default);
                    if (bmd.Frames.Count > 0)
                    {
                        BitmapMetadata md = (BitmapMetadata)bmd.Frames[0].Metadata;
                        // Could be null if no metadata on image (e.g. created w/o EXIF)
                        if (md != null)
                        {
                            try
                            {
                                // Prefer the date the camera says it took the photo
                                DateTime result;
                                // DateTaken is parsed with the current culture; text that does not
                                // parse leaves the file date in place.
                                if (DateTime.TryParse(md.DateTaken, out result))
                                {
                                    PhotoDate = result;
                                }
                            }
                            catch (NotSupportedException)
                            {
                                // Image has exif but DateTaken is not filled in
                            }
                        }
                    }
        }

        /// <summary>
        /// The date the camera took the photo from the EXIF DateTimeOriginal tag (0x9003,
        /// "yyyy:MM:dd HH:mm:ss"); a picture without it keeps the file date.
        /// </summary>
        private void ReadDateTakenManaged()
        {
            // read from the file: the picture's tags are not read when it is loaded from a stream
            using (Image img = new Bitmap(Path))
            {
                // Without the tag, the method returns early and PhotoDate keeps the file date.
                if (Array.IndexOf(img.PropertyIdList, 0x9003) < 0)
                    return;
                // The tag value is ASCII bytes ending in a NUL, which must be trimmed or the exact
                // parse below fails.
                string text = System.Text.Encoding.ASCII.GetString(img.GetPropertyItem(0x9003).Value).TrimEnd('\0');
                DateTime result;
                if (DateTime.TryParseExact(text, "yyyy:MM:dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out result))
                {
                    PhotoDate = result;
                }
            }
        }

        /// <summary>
        /// Flags the error and swaps in the resource error image; GetResourceImage can return null,
        /// and then _image becomes null.
        /// </summary>
        private void UseErrorImage()
        {
            _hasError = true;
            _image = SlideshowModule.GetResourceImage("error");
        }

        /// <summary>
        /// Scales a size to fit a square of maxDimension while keeping its aspect ratio, with
        /// integer division truncating the short side. For example, 400x300 with 100 gives width
        /// 100 and height 100*300/400 = 75, and 300x400 gives 75x100. A square, including 0x0,
        /// takes the last branch, so no division by zero occurs.
        /// </summary>
        private System.Drawing.Size GetNewSize(System.Drawing.Size originalSize, int maxDimension)
        {
            System.Drawing.Size newSize;
            newSize = new System.Drawing.Size();
            if (originalSize.Width > originalSize.Height)
            {
                newSize.Height = (maxDimension * originalSize.Height) / originalSize.Width;
                newSize.Width = maxDimension;
            }
            else if (originalSize.Width < originalSize.Height)
            {
                newSize.Width = (maxDimension * originalSize.Width) / originalSize.Height;
                newSize.Height = maxDimension;
            }
            else
            {
                newSize.Width = maxDimension;
                newSize.Height = maxDimension;
            }
            return newSize;
        }

        #region IComparable Members

		/// <summary>
		/// Orders by Filename with String.CompareTo. A non-Picture argument is passed on unchanged:
		/// a string compares against the filename directly, null sorts before this picture, and any
		/// other type makes String.CompareTo throw ArgumentException.
		/// </summary>
		int IComparable.CompareTo( Object obj )
        {
            SlideshowDebug.Print("Comparing Pictures by filename");
            Picture other = obj as Picture;
            return this.Filename.CompareTo(other != null ? other.Filename : obj);
        }

        #endregion

        /// <summary>
        /// Releases the cached image and nulls it, so a later GetImage builds a new one rather than
        /// returning a disposed bitmap.
        /// </summary>
        internal void Dispose()
        {
            // A picture never shown, or rotated since, holds no image.
            if (_image != null)
                _image.Dispose();
            _image = null;
        }
    }

    /// <summary>
    /// Filename order through StrCmpLogicalW, which compares digit runs as numbers, so "img2" sorts
    /// before "img10".
    /// </summary>
    class Alpha : Comparer<Picture>
    {
        public override int Compare(Picture x, Picture y)
        {
            return SafeNativeMethods.StrCmpLogicalW(x.Filename, y.Filename);
        }
    }
    /// <summary>
    /// The same filename comparison with its sign flipped, giving descending order.
    /// </summary>
    class ReverseAlpha : Comparer<Picture>
    {
        public override int Compare(Picture x, Picture y)
        {
            return -SafeNativeMethods.StrCmpLogicalW(x.Filename, y.Filename);
        }
    }

    /// <summary>
    /// Orders by PhotoDate; pictures whose GetImage has not yet run still hold default(DateTime)
    /// and so sort first.
    /// </summary>
    class Chronological : Comparer<Picture>
    {
        public override int Compare(Picture x, Picture y)
        {
            return x.PhotoDate.CompareTo(y.PhotoDate);
        }
    }

    /// <summary>
    /// Negating flips the order, so pictures whose date has not been read yet sort last.
    /// </summary>
    class ReverseChronological : Comparer<Picture>
    {
        public override int Compare(Picture x, Picture y)
        {
            return -x.PhotoDate.CompareTo(y.PhotoDate);
        }
    }
}
