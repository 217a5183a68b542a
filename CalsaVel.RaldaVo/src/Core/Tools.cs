/*
 * Small helpers for a WinForms host. The NativeWin32 window calls go to user32/kernel32 on
 * NT-family Windows and otherwise answer from the WinForms control tree, so callers use the same
 * signatures either way. Its image helpers cut a glyph strip into an ImageList and grey a bitmap.
 * DeviceChangeMonitor turns a two-second poll of the drive letters into arrival and removal
 * events. ShellHelper reshows a folder dialog until a verify handler accepts the choice, and
 * HelpManager finds a help file next to the assembly or keeps paths that callers set.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CalsaVel.RaldaVo.Tools
{
	/// <summary>
	/// Window and image helpers. Off Windows the window calls take the managed path.
	/// </summary>
	public static class NativeWin32
	{
		/// <summary>
		/// True on any NT-family Windows; every wrapper below takes the P/Invoke path when this
		/// holds and the managed fallback otherwise.
		/// </summary>
		private static bool IsWindows
		{
			get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
		}

		[DllImport("user32.dll", EntryPoint = "GetFocus")]
		private static extern IntPtr Win32GetFocus();
		[DllImport("user32.dll", EntryPoint = "SetFocus")]
		private static extern IntPtr Win32SetFocus(IntPtr hwnd);
		[DllImport("user32.dll", EntryPoint = "IsChild")]
		private static extern bool Win32IsChild(IntPtr parent, IntPtr hwnd);
		[DllImport("user32.dll", EntryPoint = "IsWindow")]
		private static extern bool Win32IsWindow(IntPtr hwnd);
		[DllImport("kernel32.dll", EntryPoint = "GetCurrentThreadId")]
		private static extern uint Win32GetCurrentThreadId();

		public static IntPtr GetFocus()
		{
			if (IsWindows)
				return Win32GetFocus();
			// Managed path: starts at the active form and follows ActiveControl down through
			// nested container controls to the innermost focused control; with no active form the
			// result is IntPtr.Zero.
			Form form = Form.ActiveForm;
			Control focused = form;
			while (focused is ContainerControl && ((ContainerControl)focused).ActiveControl != null)
				focused = ((ContainerControl)focused).ActiveControl;
			return focused != null ? focused.Handle : IntPtr.Zero;
		}

		public static IntPtr SetFocus(IntPtr hwnd)
		{
			if (IsWindows)
				return Win32SetFocus(hwnd);
			// Read before focusing so that, as with the Win32 call, the previously focused handle
			// is returned; a handle that maps to no WinForms control changes nothing.
			IntPtr previous = GetFocus();
			Control control = Control.FromHandle(hwnd);
			if (control != null)
				control.Focus();
			return previous;
		}

		public static bool IsChild(IntPtr parent, IntPtr hwnd)
		{
			if (IsWindows)
				return Win32IsChild(parent, hwnd);
			Control p = Control.FromHandle(parent);
			Control c = Control.FromHandle(hwnd);
			// Contains also holds for grandchildren, as Win32 IsChild does; a window is not its
			// own child, and handles that map to no control give false.
			return p != null && c != null && c != p && p.Contains(c);
		}

		public static bool IsWindow(IntPtr hwnd)
		{
			if (IsWindows)
				return Win32IsWindow(hwnd);
			// Only handles of live WinForms controls count as windows here.
			Control c = Control.FromHandle(hwnd);
			return c != null && !c.IsDisposed;
		}

		public static uint GetCurrentThreadId()
		{
			if (IsWindows)
				return Win32GetCurrentThreadId();
			// A managed thread ID is not an OS thread ID, so values from the two paths cannot be
			// compared with each other.
			return (uint)System.Threading.Thread.CurrentThread.ManagedThreadId;
		}

		public static bool IsWinXPOrNewer()
		{
			// Version 5.1 or later counts: 5.1 and 6.x give true, 5.0 gives false, and the result
			// is always false off NT.
			Version v = Environment.OSVersion.Version;
			return IsWindows && (v.Major > 5 || (v.Major == 5 && v.Minor >= 1));
		}

		/// <summary>
		/// Cuts a strip of glyphs into an image list of the given cell size.
		/// </summary>
		public static ImageList CreateImageListFromAlphaBitmap(Bitmap strip, Size cellSize, Color background)
		{
			ImageList list = new ImageList();
			list.ColorDepth = ColorDepth.Depth32Bit;
			list.ImageSize = cellSize;
			list.TransparentColor = Color.Transparent;
			// Steps one cell width at a time and drops a leftover narrower than a cell: a 50-pixel
			// strip with 16-pixel cells gives cells at 0, 16 and 32, three images. The height is
			// clamped so that a strip shorter than the cell is still cloned inside its bounds.
			for (int x = 0; x + cellSize.Width <= strip.Width; x += cellSize.Width)
				list.Images.Add(strip.Clone(new Rectangle(x, 0, cellSize.Width, Math.Min(cellSize.Height, strip.Height)), PixelFormat.Format32bppArgb));
			return list;
		}

		/// <summary>
		/// Turns the bitmap grey in place, keeping its alpha.
		/// </summary>
		public static void DesaturateBitmap(Bitmap bitmap)
		{
			for (int y = 0; y < bitmap.Height; ++y)
			{
				for (int x = 0; x < bitmap.Width; ++x)
				{
					Color c = bitmap.GetPixel(x, y);
					// The weights 30/59/11 sum to 100, so grey stays in 0..255; for (200, 100, 50)
					// it is 12450 / 100 = 124 by integer division.
					int grey = (c.R * 30 + c.G * 59 + c.B * 11) / 100;
					bitmap.SetPixel(x, y, Color.FromArgb(c.A, grey, grey, grey));
				}
			}
		}
	}

	/// <summary>
	/// Scope in which new windows take the visual-styles look; WinForms' own visual styles do
	/// that here.
	/// </summary>
	public class XPThemeActivationContext : IDisposable
	{
		/// <summary>
		/// EnableVisualStyles acts on the whole application, not just this scope.
		/// </summary>
		public XPThemeActivationContext(bool enable)
		{
			if (enable)
				Application.EnableVisualStyles();
		}

		/// <summary>
		/// Nothing is undone here: visual styles stay enabled after the scope ends.
		/// </summary>
		public void Dispose()
		{
		}
	}

	public delegate void ArrivalDelegate(char[] drives, DeviceChangeMonitor.VolumeTypes volumeType);
	public delegate void RemoveCompleteDelegate(char[] drives, DeviceChangeMonitor.VolumeTypes volumeType);

	/// <summary>
	/// Reports drives that appear or go away, by polling the drive list while Enabled.
	/// </summary>
	public class DeviceChangeMonitor : IDisposable
	{
		public enum VolumeTypes
		{
			Unknown,
			Media,
			Network,
		}

		public event ArrivalDelegate OnArrival;
		public event RemoveCompleteDelegate OnRemoveComplete;

		private readonly Control mySyncControl;
		/// <summary>
		/// A WinForms timer, so Poll and both events run on the thread that pumps messages.
		/// </summary>
		private readonly Timer myTimer = new Timer();
		/// <summary>
		/// Drive letters seen at the last poll, one upper-case character each; taken when polling
		/// is switched on.
		/// </summary>
		private string myDrives;

		public DeviceChangeMonitor(IntPtr hwnd)
		{
			mySyncControl = Control.FromHandle(hwnd);
			myTimer.Interval = 2000;
			myTimer.Tick += delegate { Poll(); };
		}

		public bool Enabled
		{
			get { return myTimer.Enabled; }
			set
			{
				// The baseline is taken only when switching on, so drives present at that moment
				// raise no arrival, and setting true while already on keeps the old baseline.
				if (value && !myTimer.Enabled)
					myDrives = CurrentDrives();
				myTimer.Enabled = value;
			}
		}

		private static string CurrentDrives()
		{
			string drives = String.Empty;
			foreach (DriveInfo drive in DriveInfo.GetDrives())
			{
				string name = drive.Name;
				// Keeps only names that start with a letter and a colon, such as "E:\"; any other
				// name is skipped.
				if (name.Length >= 2 && name[1] == ':')
					drives += Char.ToUpperInvariant(name[0]);
			}
			return drives;
		}

		private void Poll()
		{
			string now = CurrentDrives();
			string added = String.Empty, removed = String.Empty;
			// Set difference in both directions: going from "CD" to "CE" gives added "E" and
			// removed "D". Every change is reported as Media.
			foreach (char c in now)
				if (myDrives.IndexOf(c) < 0) added += c;
			foreach (char c in myDrives)
				if (now.IndexOf(c) < 0) removed += c;
			// Stored before the events are raised, so the next tick compares against this poll.
			myDrives = now;
			if (added.Length > 0 && OnArrival != null)
				OnArrival(added.ToCharArray(), VolumeTypes.Media);
			if (removed.Length > 0 && OnRemoveComplete != null)
				OnRemoveComplete(removed.ToCharArray(), VolumeTypes.Media);
		}

		public void Dispose()
		{
			myTimer.Dispose();
		}
	}

	/// <summary>
	/// Folder browsing with a check of the selection before OK.
	/// </summary>
	public class ShellHelper
	{
		[Flags]
		public enum BrowseFolderFlags : uint
		{
			BIF_RETURN_ONLY_FSDIRS = 0x0001,
			BIF_SHOW_SHELL_CONTENTS = 0x0040,
		}

		public class VerifySelectionEventArgs : EventArgs
		{
			public string Path;
			public bool EnableOK = true;
		}

		public delegate void VerifySelectionHandler(ShellHelper sender, VerifySelectionEventArgs args);

		public event VerifySelectionHandler OnVerifySelection;

		public DialogResult BrowseForFolder(IntPtr hwndOwner, string title, string initialPath, BrowseFolderFlags flags, out string path)
		{
			path = initialPath;
			using (FolderBrowserDialog dialog = new FolderBrowserDialog())
			{
				dialog.Description = title;
				dialog.SelectedPath = initialPath;
				// The New Folder button is shown unless BIF_SHOW_SHELL_CONTENTS is set.
				dialog.ShowNewFolderButton = (flags & BrowseFolderFlags.BIF_SHOW_SHELL_CONTENTS) == 0;
				// Reshows the dialog until the user cancels or the handlers leave EnableOK true;
				// path keeps initialPath unless a selection is accepted.
				while (true)
				{
					DialogResult result = dialog.ShowDialog(new Win32WindowWrapper(hwndOwner));
					if (result != DialogResult.OK)
						return result;
					VerifySelectionEventArgs args = new VerifySelectionEventArgs { Path = dialog.SelectedPath };
					if (OnVerifySelection != null)
						OnVerifySelection(this, args);
					if (args.EnableOK)
					{
						path = dialog.SelectedPath;
						return result;
					}
				}
			}
		}
	}

	/// <summary>
	/// Locates and remembers the help files of the application.
	/// </summary>
	public class HelpManager
	{
		public enum HelpFileType
		{
			ScriptHelp,
		}

		public enum HelpPathType
		{
			Installation,
		}

		private static HelpManager theInstance;
		private readonly System.Collections.Generic.Dictionary<HelpFileType, string> myPaths = new System.Collections.Generic.Dictionary<HelpFileType, string>();

		public static HelpManager GetInstance()
		{
			if (theInstance == null)
				theInstance = new HelpManager();
			return theInstance;
		}

		public static string GetHelpFilePath(HelpPathType pathType, HelpFileType fileType)
		{
			// Looks next to this assembly for the enum name plus ".chm", e.g. ScriptHelp.chm, and
			// throws FileNotFoundException when that file does not exist.
			string dir = Path.GetDirectoryName(typeof(HelpManager).Assembly.Location);
			string path = Path.Combine(dir, fileType.ToString() + ".chm");
			if (!File.Exists(path))
				throw new FileNotFoundException("Help file not found.", path);
			return path;
		}

		public void SetHelpFilePath(HelpFileType fileType, string path)
		{
			myPaths[fileType] = path;
		}

		public string GetHelpFilePath(HelpFileType fileType)
		{
			string path;
			// Returns only paths set through SetHelpFilePath, with no file check; null for a type
			// that was never set.
			return myPaths.TryGetValue(fileType, out path) ? path : null;
		}
	}
}
