using System;
using System.Windows.Forms;
using System.Drawing;

namespace CalsaVel.RaldaVo.Skins
{
	/// <summary>
	/// Summary description for ToolBarImageList.
	/// </summary>
	public class ToolBarImageList
	{	
		public ImageList ImageList;
		/// <summary>
		/// Native image list handles for the normal, hot and disabled states; zero means the state
		/// is left as it is.
		/// </summary>
		public IntPtr HILStd = IntPtr.Zero;
		public IntPtr HILHot = IntPtr.Zero;
		public IntPtr HILDis = IntPtr.Zero;

		// must set the ImageList first!
		public ToolBarImageList()
		{
			// Sets 32-bit color and 16x16 images; to change the size, do it before images are
			// added.
			ImageList = new ImageList();
			ImageList.ColorDepth = ColorDepth.Depth32Bit;
			ImageList.ImageSize=new Size(16,16);
		}


	}
}
