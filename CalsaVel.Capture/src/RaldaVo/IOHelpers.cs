using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Microsoft.Win32;
using System.Collections;

namespace CalsaVel.RaldaVo
{
	///<summary>
  /// Defines a group of public helper methods for dealing with IO. 
  ///</summary>
	public class IOHelpers
	{
    ///<summary>
    /// Contains information about a file object.
    ///</summary>
		[StructLayout(LayoutKind.Sequential)]
    public struct SHFILEINFO
		{
			/// <summary>
			/// Field order and buffer sizes (260 and 80 characters) must match the native
			/// SHFILEINFO. Marshal.SizeOf of this struct is passed as its size.
			/// </summary>
			public IntPtr		hIcon;
			public IntPtr		iIcon;
			public uint		  dwAttributes;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=260)]
			public string		szDisplayName;
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst=80)]
			public string		szTypeName;
		};

		///<summary>
    /// Retrieve information about an icon or cursor.
    ///</summary>
		[StructLayout(LayoutKind.Sequential)]
    public struct ICONINFO
    {
      /// <summary>
      /// bool marshals as a 4-byte Win32 BOOL here.
      /// </summary>
      public bool fIcon;
      public int xHotspot;
      public int yHotspot;
      public IntPtr hbmMask;
      public IntPtr hbmColor;
    }

    ///<summary>
    /// maximum length of a window's path name (when Unicode)
    ///</summary>
    public const int MAX_PATH=260;

    ///<summary>
    /// Retrieve the handle to the icon that represents the file and 
    /// the index of the icon within the system image list.
    /// The handle is copied to the hIcon member of the structure 
    /// specified by psfi, and the index is copied to the iIcon member.
    ///</summary>
    public const uint SHGFI_ICON=0x000000100;     // get icon

    ///<summary>
    /// Retrieve the large icon associated with the file.
    ///</summary>
    public const uint SHGFI_LARGEICON=0x000000000;    // get large icon

    ///<summary>
    /// Retrieve the small icon associated with the file. The handle 
    /// is copied to the hIcon member of the structure specified by psfi. 
    /// This flag cannot be combined with the SHGFI_SYSICONINDEX 
    /// or SHGFI_LARGEICON flags.
    ///</summary>
    public const uint SHGFI_SMALLICON=0x000000001;    // get small icon

    // Shell.dll C/C++ (SHGetFileInfo)
    // Retrieves information about an object in the file system, 
    // such as a file, a folder, a directory, or a drive root.
    [DllImport("shell32.dll")]
    public static extern IntPtr SHGetFileInfo(string pszPath,uint dwFileAttributes,ref SHFILEINFO psfi,uint cbSizeFileInfo,uint uFlags);
    
    [DllImport("gdi32.dll", SetLastError=true)]
    private static extern bool DeleteObject(IntPtr hObject);

    // Retrieve information about the specified icon or cursor.
    [DllImport("user32.dll")]
    private static extern bool GetIconInfo(IntPtr hIcon,out ICONINFO piconinfo);

    ///<summary>
    /// Check string for valid file path name.
    ///</summary>
    public static bool IsValidPathName(string path) {
      if(string.IsNullOrEmpty(path)) {
        return false;
      }
      // A path of exactly 260 characters is accepted; 261 is rejected.
      if(path.Length>MAX_PATH) {
        return false;
      }
      // Only characters are checked; the path need not exist.
      if(-1!=path.IndexOfAny(Path.GetInvalidPathChars())) {
        return false;
      }
      return true;
    }

    /// <summary>
    /// Cache keyed by extension, shared by all callers and never cleared. Hashtable keys are
    /// case-sensitive, so ".TXT" and ".txt" are cached separately.
    /// </summary>
    protected static Hashtable LargeFileTypeBitmaps=new Hashtable();

    ///<summary>
    /// Returns the icon given a file path.
    ///</summary>
    public static Bitmap GetFileIcon(string path) {
      // Look up icon in hash table
      //
      string ext=Path.GetExtension(path);
      if(ext==null) {
        ext=string.Empty;
      }
      // The first icon fetched for an extension is returned for every later path with that
      // extension.
      Bitmap bmp=LargeFileTypeBitmaps[ext] as Bitmap;

      if(bmp==null) {
        SHFILEINFO shinfo=new SHFILEINFO();

        // Get the icon and load it into an Icon object
        //
        IntPtr ret=SHGetFileInfo(path,0,
          ref shinfo,
          (uint)Marshal.SizeOf(shinfo),
          SHGFI_ICON|SHGFI_LARGEICON);
        Icon ico=Icon.FromHandle(shinfo.hIcon);

        // Convert to Bitmap and store it in hash table
        //
        bmp=IconToAlphaBitmap(ico);
        LargeFileTypeBitmaps[ext]=bmp;
      }

      return bmp;
    }
    
    ///<summary>
    /// Creating AlphaBitmap from icon.
    ///</summary>
    public static Bitmap IconToAlphaBitmap(Icon ico) {
      ICONINFO iconInfo=new ICONINFO();

      // Retrieve information about the specified icon or cursor.
      GetIconInfo(ico.Handle,out iconInfo);

      // Convert hbitmap to Bitmap
      Bitmap bmp=Image.FromHbitmap (iconInfo.hbmColor);
      // Image.FromHbitmap copied the pixels, so both GDI bitmaps can be deleted now.
      DeleteObject(iconInfo.hbmColor);
      DeleteObject(iconInfo.hbmMask);

      // Below 32 bits per pixel there is no alpha channel to keep.
      if (Image.GetPixelFormatSize (bmp.PixelFormat)<32) {
        return ico.ToBitmap();
      }

      Rectangle r=new Rectangle(0,0,bmp.Width,bmp.Height);
      BitmapData bitmapData=bmp.LockBits(r,ImageLockMode.ReadOnly,bmp.PixelFormat);

      // Reads the same pixel buffer as 32bppArgb so the fourth byte is taken as alpha.
      Bitmap bmp2=new Bitmap(bitmapData.Width,bitmapData.Height,bitmapData.Stride,PixelFormat.Format32bppArgb,bitmapData.Scan0);

      // does bmp really have alpha?
      bool hasAlpha=false;

      for(int yc=0;yc<=(bitmapData.Height-1);yc++) {
        for(int xc=0;xc<=(bitmapData.Width-1);xc++) {
          // Byte offset is Stride*y + 4*x, e.g. stride 128, y 2, x 3 gives 268.
          Color pixel=Color.FromArgb(Marshal.ReadInt32(bitmapData.Scan0,bitmapData.Stride*yc+4*xc));
          // Only partial alpha counts. If every alpha byte is 0 or 255, the icon's own ToBitmap is
          // used instead.
          if(pixel.A>0 & pixel.A<255) {
            hasAlpha=true;
            break;
          }
        }
        if(hasAlpha) {
          break;
        }
      }
      Bitmap alphaCopy=hasAlpha?new Bitmap(bmp2):null;
      bmp.UnlockBits(bitmapData);

      if(hasAlpha) {
        return alphaCopy;
      } else {
        return new Bitmap(ico.ToBitmap());
      }
    }
  }
}
