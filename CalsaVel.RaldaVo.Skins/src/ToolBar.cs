using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.Skins
{
	/// <summary>
	/// Summary description for ToolBar.
	/// </summary>
	public class ToolBar : System.Windows.Forms.ToolBar
	{	
		[DllImport("user32.dll")]
		static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

		#region Subclassing SendMessage
		/// <summary>
		/// Send Message constant
		/// </summary>
		private const int WM_USER				= 0x0400;
		/// <summary>
		/// Button Image constants
		/// </summary>
		private const int TB_SETIMAGELIST		= WM_USER + 48;
		private const int TB_SETHOTIMAGELIST	= WM_USER + 52;
		private const int TB_SETDISABLEDIMAGELIST = WM_USER + 54;
		#endregion Subclassing SendMessage

		//I used this class so that the designer would incorporate my implementation.
		protected override void  OnButtonClick(ToolBarButtonClickEventArgs args)
		{
			// Buttons of the skinned type also raise their own ButtonClick before the toolbar's
			// ButtonClick event.
			if (args.Button is ToolBarButton)
				((ToolBarButton)args.Button).PerformButtonClick(this, args);
			base.OnButtonClick(args);
		}

		#region ToolBarImageList

		/// <summary>
		/// object for ToolBarImageList
		/// </summary>
		private ToolBarImageList myImages = null;

		/// <summary>
		/// toolbar image list getter and setter
		/// </summary>
		public ToolBarImageList ToolBarImageList
		{
			get 
			{
				return myImages;
			}
			set 
			{
				myImages = value;
				// A null value throws here. The managed ImageList is assigned first, and then
				// ResetImages sends the raw handles to the native toolbar.
				this.ImageList = value.ImageList;
				ResetImages();
			}
		}
		#endregion ToolBarImageList

		#region Subclassing

		/// <summary>
		/// raised when the control has finished initializing
		/// </summary>
		/// <param name="args">handle created event args</param>
		protected override void OnHandleCreated(System.EventArgs args)
		{
			base.OnHandleCreated(args);

			// Image lists sent by message belong to the native window, so they must be sent again
			// whenever the handle is recreated.
			ResetImages();
		
		}

		public void ResetImages()
		{
			// Before the handle exists nothing is sent; OnHandleCreated sends the lists later.
			if (!IsHandleCreated) return;
				
			if (myImages == null)
				return;

			//if it's not existant these calls will crash!
			if (IntPtr.Zero != myImages.HILStd)
				SendMessage(Handle, TB_SETIMAGELIST, IntPtr.Zero, myImages.HILStd);

			if (IntPtr.Zero != myImages.HILHot)
				SendMessage(Handle, TB_SETHOTIMAGELIST, IntPtr.Zero, myImages.HILHot);

			if (IntPtr.Zero != myImages.HILDis)
				SendMessage(Handle, TB_SETDISABLEDIMAGELIST, IntPtr.Zero, myImages.HILDis);
		}

		#endregion
	}
}
