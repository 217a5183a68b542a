using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Forms;
using System.Drawing;

namespace CalsaVel.RaldaVo.ExternalVideoDevice
{
	/// <summary>
	/// Implementation of the IDisplayIdentifier interface to display a semi-transparent window
	/// with the DisplayID on top of each display.
	/// </summary>
	public class DisplayIdentifier : IDisplayIdentifier
	{
		/// <summary>
		/// Remeber the display adapters for use later, when the client wants to actually show/hide the 
		/// display identifiers.
		/// </summary>
		/// <param name="displayName"></param>
		/// <param name="displayID"></param>
		/// <param name="supported"></param>
		public void SetAdapterInfo(string displayName, uint displayID, bool supported)
		{
			// Add an entry (with replacement) into the list of adapters.
			myAdapterMap[displayName] = new AdapterInfo(displayID, supported);
		}

		/// <summary>
		/// Show a display identification window on top of each display.
		/// </summary>
		/// <param name="hwndParent"></param>
		public void ShowDisplayIDWindows(IntPtr hwndParent)
		{
			// Forget about the old windows, if we have any.
			HideDisplayIDWindows();

			// Remeber the parent window for later.
			myParentWindow = new ParentWindow(hwndParent);

			// Create a window for each display adapter.
			foreach (Screen theScreen in System.Windows.Forms.Screen.AllScreens) {
				// Map keys are compared with the name cut at its first NUL, so names given to
				// SetAdapterInfo must match without a terminator. Screens with no map entry get no
				// window.
				string sDisplayName = TrimStringChars(theScreen.DeviceName);
				AdapterInfo theAdapter;
				if (myAdapterMap.TryGetValue(sDisplayName, out theAdapter)) {
					AdapterWindow theWindow = new AdapterWindow(theScreen, theAdapter);
					myWindows.Add(theWindow);
				}
			}

			// Show the new windows.
			foreach (Form f in myWindows) {
				// Passing the parent as owner keeps each window owned by the client's native
				// window rather than free-standing.
				f.Show(myParentWindow);
			}
		}

		/// <summary>
		/// Hide (and destory) the on-screen display window for each display adapter.
		/// </summary>
		public void HideDisplayIDWindows()
		{
			// Close the windows first.
			foreach (Form f in myWindows) {
				// Closing a modeless form that was shown disposes it, so these windows cannot be
				// shown again. The list is cleared only after the loop because changing a List
				// during foreach throws.
				f.Close();
			}

			// Then remove our reference to them.
			myWindows.Clear();

			// And remove the native window handle.
			myParentWindow = null;
		}

		/// <summary>
		/// Build a string out of the source buffer until we hit a null character.
		/// </summary>
		/// <param name="src"></param>
		/// <returns></returns>
		private string TrimStringChars(string src)
		{
			// Returns the text before the first '\0'. For "abc\0\0" that is "abc", a string with
			// no NUL comes back whole, and "" gives "". A null src throws.
			char[] charArray = src.ToCharArray();
			int theIndex = 0;
			foreach (char c in charArray) {
				if (c == '\0') {
					break;
				} else {
					theIndex += 1;
				}
			}
			return new String(charArray, 0, theIndex);
		}

		/// <summary>
		/// Simple class to hold just the DisplayID and supported/not-supported flag. This will be used
		/// as a "value" by myAdapterMap.
		/// </summary>
		private class AdapterInfo
		{
			public uint DisplayID;
			public bool Supported;
			public AdapterInfo(uint id, bool supported)
			{
				DisplayID = id;
				Supported = supported;
			}
		}

		/// <summary>
		/// Map of display adapter device names to their adapter information.
		/// </summary>
		private Dictionary<string, AdapterInfo> myAdapterMap = new Dictionary<string, AdapterInfo>();

		/// <summary>
		/// List of windows that we've created for each display.
		/// </summary>
		private List<Form> myWindows = new List<Form>();
		private ParentWindow myParentWindow = null;

		/// <summary>
		/// Implementation of the IWin32Window interface to
		/// return our native window parent window for the on-screen displays.
		/// </summary>
		private class ParentWindow : IWin32Window
		{
			private readonly IntPtr myHwnd;
			public ParentWindow(IntPtr hwndParent)
			{
				myHwnd = hwndParent;
			}
			public IntPtr Handle
			{
				get { return myHwnd; }
			}
		}

		/// <summary>
		/// Custom Form class to identify a display with a semi-transparent window that sits on top
		/// of the display adapter.
		/// </summary>
		private class AdapterWindow : Form
		{
			public AdapterWindow(Screen screen, AdapterInfo info)
			{
				// We want no frame or border on the window.
				this.FormBorderStyle = FormBorderStyle.None;

				// Set the transparent background.
				this.AllowTransparency = true;
				// With TransparencyKey equal to BackColor, the black background is fully
				// see-through. Only the text is drawn, at 75% opacity.
				this.Opacity = 0.75;
				this.BackColor = Color.Black;
				this.TransparencyKey = Color.Black;

				// Supported adapters get Green text and unsupported adapters get Red text.
				if (info.Supported) {
					this.ForeColor = Color.Green;
				} else {
					this.ForeColor = Color.Red;
				}

				// Explicit size and positition on the correct adapter.
				this.StartPosition = FormStartPosition.Manual;
				// Covers the whole screen; this only takes effect because StartPosition is Manual.
				this.DesktopBounds = screen.Bounds;

				// Use full screen size and always show on top of other windows.
				this.TopMost = true;
				this.ShowInTaskbar = false;

				// Font size is 75% of the window height.
				float emSize = (screen.Bounds.Height * 75) / 100;
				this.Font = new Font(FontFamily.GenericSansSerif, emSize, FontStyle.Regular);

				// Set the Text property (the one that gets drawn in our OnPaint override method.
				this.Text = info.DisplayID.ToString();
			}

			// Override the Forms' OnPaint method.
			protected override void OnPaint(PaintEventArgs args)
			{
				// Format the text to be centered in both X and Y.
				StringFormat stringFormat = new StringFormat();
				stringFormat.Alignment = StringAlignment.Center;
				stringFormat.LineAlignment = StringAlignment.Center;
				// Draw the text in the specified ForeColor.
				args.Graphics.DrawString(this.Text, this.Font, new
				SolidBrush(this.ForeColor), this.ClientRectangle, stringFormat);
			}
		}
	}
}
