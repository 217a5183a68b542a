/*
 * Wraps the user32 and gdi32 calls the skinned controls make, so each one runs natively on Win32NT
 * and through Control, NativeWindow and Graphics on other platforms. Each wrapper tests IsWindows
 * and either calls into Native or emulates the call. Off Windows, device contexts are HDCs taken
 * from Graphics objects that s_dcs holds until ReleaseDC frees them, rectangles and points come
 * from the matching Control, and calls with no managed counterpart do nothing and return a fixed
 * value. The structures are laid out sequentially to match the native ones they are marshalled as.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;

// VideoEffectsUI sizes its controls by Win32.DPI.
[assembly: InternalsVisibleTo("CalsaVel.RaldaVo.VideoEffectsUI")]

namespace CalsaVel.RaldaVo.Skins
{
	/// <summary>
	/// The user32/gdi32 calls, messages and structures the skinned controls use. Off Windows the
	/// calls take a plain managed path (Control and Graphics) so the controls run under Mono.
	/// </summary>
	internal class Win32
	{
		/// <summary>
		/// Only Win32NT counts as Windows; every other platform takes the managed paths.
		/// </summary>
		static readonly bool IsWindows = Environment.OSVersion.Platform == PlatformID.Win32NT;

		public const int WM_PAINT = 0x000F;
		public const int WM_NCPAINT = 0x0085;
		public const int WM_NCHITTEST = 0x0084;
		public const int WM_MOUSEWHEEL = 0x020A;
		public const int WM_LBUTTONDOWN = 0x0201;
		public const int WM_LBUTTONUP = 0x0202;
		public const int WM_CTLCOLOREDIT = 0x0133;

		public enum Msgs
		{
			WM_PAINT = 0x000F,
			WM_ERASEBKGND = 0x0014,
			WM_NCPAINT = 0x0085,
			WM_LBUTTONDOWN = 0x0201,
			WM_LBUTTONUP = 0x0202,
			WM_CTLCOLOREDIT = 0x0133,
			WM_CTLCOLORSTATIC = 0x0138,
			HDM_HITTEST = 0x1206,
			HDM_GETITEMRECT = 0x1207
		}

		public enum BkMode
		{
			Transparent = 1,
			Opaque = 2
		}

		public enum SystemMetric
		{
			SM_CYMENU = 15
		}

		[Flags]
		public enum DeviceContextValues : uint
		{
			Window = 0x1,
			Cache = 0x2,
			ClipChildren = 0x8,
			ClipSiblings = 0x10,
			ParentClip = 0x20
		}

		public const uint CFE_BOLD = 0x0001;
		public const uint CFE_ITALIC = 0x0002;
		public const uint CFE_UNDERLINE = 0x0004;
		public const uint CFM_CHARSET = 0x08000000;
		public const uint CFM_FACE = 0x20000000;
		public const uint CFM_SIZE = 0x80000000;
		public const int TWIPS_PER_POINT = 20;
		const int EM_SETCHARFORMAT = 0x0444;

		[StructLayout(LayoutKind.Sequential)]
		public struct RECT
		{
			public int Left, Top, Right, Bottom;

			/// <summary>
			/// Height comes from the edges; for example, Top 10 and Bottom 30 give 20.
			/// </summary>
			public int Height { get { return Bottom - Top; } }

			public Rectangle ToRectangle()
			{
				// FromLTRB keeps the right and bottom edges exclusive, as in Win32, so Left 0 and
				// Right 100 give Width 100.
				return Rectangle.FromLTRB(Left, Top, Right, Bottom);
			}

			public static implicit operator Rectangle(RECT r)
			{
				return r.ToRectangle();
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct POINT
		{
			public int X, Y;

			public static implicit operator Point(POINT p)
			{
				return new Point(p.X, p.Y);
			}

			public static implicit operator POINT(Point p)
			{
				POINT r;
				r.X = p.X;
				r.Y = p.Y;
				return r;
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct PAINTSTRUCT
		{
			public IntPtr hdc;
			public bool fErase;
			public RECT rcPaint;
			public bool fRestore;
			public bool fIncUpdate;
			/// <summary>
			/// A fixed 32-byte array keeps the marshalled struct the same size as the native one.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
			public byte[] rgbReserved;
		}

		/// <summary>A GDI colour: 0x00BBGGRR.</summary>
		public struct COLORREF
		{
			public uint ColorDWORD;

			public COLORREF(Color color)
			{
				// Red goes in the low byte and blue in bits 16 to 23, and alpha is dropped; for
				// example, R 0x11, G 0x22, B 0x33 give 0x00332211.
				ColorDWORD = (uint)color.R | ((uint)color.G << 8) | ((uint)color.B << 16);
			}
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct HDHITTESTINFO
		{
			public POINT pt;
			public uint flags;
			public int iItem;
		}

		[StructLayout(LayoutKind.Sequential)]
		public struct SCROLLINFO
		{
			public uint cbSize;
			public uint fMask;
			public int nMin;
			public int nMax;
			public uint nPage;
			public int nPos;
			public int nTrackPos;
		}

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		public struct CHARFORMAT
		{
			public int cbSize;
			public uint dwMask;
			public uint dwEffects;
			public int yHeight;
			public int yOffset;
			public int crTextColor;
			public byte bCharSet;
			public byte bPitchAndFamily;
			/// <summary>
			/// The face name marshals as a fixed 32-character Unicode buffer.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
			public string szFaceName;
		}

		/// <summary>Screen dots per inch (96 on a standard screen).</summary>
		public static int DPI
		{
			get
			{
				// Takes the horizontal DPI from a Graphics for the whole screen (null window
				// handle) and disposes it right after.
				using (Graphics g = Graphics.FromHwnd(IntPtr.Zero))
					return (int)g.DpiX;
			}
		}

		static class Native
		{
			[DllImport("user32.dll")] public static extern IntPtr BeginPaint(IntPtr hWnd, out PAINTSTRUCT lpPaint);
			[DllImport("user32.dll")] public static extern bool EndPaint(IntPtr hWnd, ref PAINTSTRUCT lpPaint);
			[DllImport("user32.dll")] public static extern IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, DeviceContextValues flags);
			[DllImport("user32.dll")] public static extern IntPtr GetWindowDC(IntPtr hWnd);
			[DllImport("user32.dll")] public static extern int ReleaseDC(IntPtr hWnd, IntPtr hDC);
			[DllImport("user32.dll")] public static extern bool GetWindowRect(IntPtr hWnd, out RECT lpRect);
			[DllImport("user32.dll")] public static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);
			[DllImport("user32.dll")] public static extern bool ScreenToClient(IntPtr hWnd, ref POINT lpPoint);
			[DllImport("user32.dll")] public static extern int GetSystemMetrics(SystemMetric smIndex);
			[DllImport("user32.dll")] public static extern bool GetScrollInfo(IntPtr hWnd, int fnBar, ref SCROLLINFO lpsi);
			[DllImport("user32.dll")] public static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
			[DllImport("user32.dll")] public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref RECT lParam);
			[DllImport("user32.dll")] public static extern int SendMessage(IntPtr hWnd, int msg, int wParam, ref HDHITTESTINFO lParam);
			[DllImport("user32.dll", CharSet = CharSet.Unicode)] public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, ref CHARFORMAT lParam);
			[DllImport("gdi32.dll")] public static extern IntPtr CreateSolidBrush(uint crColor);
			[DllImport("gdi32.dll")] public static extern bool DeleteObject(IntPtr hObject);
			[DllImport("gdi32.dll")] public static extern int SetTextColor(IntPtr hdc, int crColor);
			[DllImport("gdi32.dll")] public static extern int SetBkMode(IntPtr hdc, int iBkMode);
		}

		// Graphics handed out as DCs off Windows, released by ReleaseDC.
		static readonly Dictionary<IntPtr, Graphics> s_dcs = new Dictionary<IntPtr, Graphics>();

		/// <summary>
		/// An empty rectangle when the handle belongs to no managed control.
		/// </summary>
		static Rectangle ClientOf(IntPtr hWnd)
		{
			Control c = Control.FromHandle(hWnd);
			return c == null ? Rectangle.Empty : c.ClientRectangle;
		}

		public static IntPtr BeginPaint(IntPtr hWnd, out PAINTSTRUCT lpPaint)
		{
			if (IsWindows)
				return Native.BeginPaint(hWnd, out lpPaint);
			// Off Windows the returned DC is zero, and rcPaint spans the client area from 0,0.
			lpPaint = new PAINTSTRUCT();
			// The default window procedure validates the paint, as BeginPaint does.
			NativeWindow nw = NativeWindow.FromHandle(hWnd);
			if (nw != null)
			{
				Message m = Message.Create(hWnd, WM_PAINT, IntPtr.Zero, IntPtr.Zero);
				nw.DefWndProc(ref m);
			}
			Rectangle r = ClientOf(hWnd);
			lpPaint.rcPaint.Right = r.Right;
			lpPaint.rcPaint.Bottom = r.Bottom;
			return IntPtr.Zero;
		}

		public static bool EndPaint(IntPtr hWnd, ref PAINTSTRUCT lpPaint)
		{
			// Off Windows there is nothing to end, so it reports success.
			return !IsWindows || Native.EndPaint(hWnd, ref lpPaint);
		}

		public static IntPtr GetDCEx(IntPtr hWnd, IntPtr hrgnClip, DeviceContextValues flags)
		{
			// Off Windows the clip region and flags are ignored, and a whole-window DC from
			// GetWindowDC is returned.
			return IsWindows ? Native.GetDCEx(hWnd, hrgnClip, flags) : GetWindowDC(hWnd);
		}

		public static IntPtr GetWindowDC(IntPtr hWnd)
		{
			if (IsWindows)
				return Native.GetWindowDC(hWnd);
			// The Graphics stays in s_dcs, keyed by its HDC, until ReleaseDC releases the HDC and
			// disposes it.
			Graphics g = Graphics.FromHwnd(hWnd);
			IntPtr hdc = g.GetHdc();
			// The lock guards the static dictionary that every control shares.
			lock (s_dcs)
				s_dcs[hdc] = g;
			return hdc;
		}

		public static int ReleaseDC(IntPtr hWnd, IntPtr hDC)
		{
			if (IsWindows)
				return Native.ReleaseDC(hWnd, hDC);
			Graphics g;
			lock (s_dcs)
			{
				// An unknown or already released HDC returns 0, as the native call does when it
				// releases nothing.
				if (!s_dcs.TryGetValue(hDC, out g))
					return 0;
				s_dcs.Remove(hDC);
			}
			// The HDC is released and the Graphics disposed outside the lock.
			g.ReleaseHdc(hDC);
			g.Dispose();
			return 1;
		}

		public static bool GetWindowRect(IntPtr hWnd, out RECT lpRect)
		{
			if (IsWindows)
				return Native.GetWindowRect(hWnd, out lpRect);
			lpRect = new RECT();
			Control c = Control.FromHandle(hWnd);
			if (c == null)
				return false;
			// Bounds are relative to the parent, so a child's are converted to screen coordinates,
			// while a top-level control's Bounds are already on the screen.
			Rectangle r = c.Parent == null ? c.Bounds : c.Parent.RectangleToScreen(c.Bounds);
			lpRect.Left = r.Left;
			lpRect.Top = r.Top;
			lpRect.Right = r.Right;
			lpRect.Bottom = r.Bottom;
			return true;
		}

		/// <summary>
		/// The client rectangle always starts at 0,0, so Right and Bottom are the width and height.
		/// </summary>
		public static RECT GetClientRect(IntPtr hWnd)
		{
			RECT r = new RECT();
			if (IsWindows)
				Native.GetClientRect(hWnd, out r);
			else
			{
				Rectangle c = ClientOf(hWnd);
				r.Right = c.Width;
				r.Bottom = c.Height;
			}
			return r;
		}

		public static bool ScreenToClient(IntPtr hWnd, ref POINT lpPoint)
		{
			if (IsWindows)
				return Native.ScreenToClient(hWnd, ref lpPoint);
			Control c = Control.FromHandle(hWnd);
			if (c == null)
				return false;
			// Uses the implicit POINT and Point conversions in both directions.
			lpPoint = c.PointToClient(lpPoint);
			return true;
		}

		public static int GetSystemMetrics(SystemMetric smIndex)
		{
			// Off Windows the menu height is returned for any index; SM_CYMENU is the only index
			// the enum defines.
			return IsWindows ? Native.GetSystemMetrics(smIndex) : SystemInformation.MenuHeight;
		}

		public static SCROLLINFO GetScrollInfo(IntPtr hWnd, int fnBar)
		{
			SCROLLINFO si = new SCROLLINFO();
			// The native call needs cbSize to hold the struct size. Off Windows, si comes back
			// with only cbSize and fMask set and the range and position zero.
			si.cbSize = (uint)Marshal.SizeOf(typeof(SCROLLINFO));
			si.fMask = 0x17; // SIF_ALL
			if (IsWindows)
				Native.GetScrollInfo(hWnd, fnBar, ref si);
			return si;
		}

		public static IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			return IsWindows ? Native.SendMessage(hWnd, msg, wParam, lParam) : IntPtr.Zero;
		}

		public static int SendMessage(IntPtr hWnd, int msg, int wParam, ref RECT lParam)
		{
			return IsWindows ? Native.SendMessage(hWnd, msg, wParam, ref lParam) : 0;
		}

		public static int SendMessage(IntPtr hWnd, int msg, int wParam, ref HDHITTESTINFO lParam)
		{
			// Off Windows it returns -1, which a header hit test returns when no item is hit.
			return IsWindows ? Native.SendMessage(hWnd, msg, wParam, ref lParam) : -1;
		}

		/// <summary>
		/// EM_SETCHARFORMAT. Off Windows the masked effects, face and size are applied to the
		/// selection font of the managed rich text box.
		/// </summary>
		public static void SetCharFormatMessage(IntPtr hWnd, int scf, ref CHARFORMAT fmt)
		{
			// cbSize is set before either path, so callers need not fill it.
			fmt.cbSize = Marshal.SizeOf(typeof(CHARFORMAT));
			if (IsWindows)
			{
				Native.SendMessage(hWnd, EM_SETCHARFORMAT, scf, ref fmt);
				return;
			}
			System.Windows.Forms.RichTextBox rtb = Control.FromHandle(hWnd) as System.Windows.Forms.RichTextBox;
			if (rtb == null)
				return;
			// SelectionFont is null for a selection with mixed fonts, and then the box's own font
			// serves as the base.
			Font f = rtb.SelectionFont ?? rtb.Font;
			FontStyle style = f.Style;
			FontStyle[] styles = { FontStyle.Bold, FontStyle.Italic, FontStyle.Underline };
			uint[] effects = { CFE_BOLD, CFE_ITALIC, CFE_UNDERLINE };
			// Each of bold, italic and underline whose mask bit is set is turned on or off by its
			// effect bit, and unmasked styles keep their current value. For example, mask
			// BOLD|ITALIC with effects BOLD on an italic font gives bold, not italic.
			for (int i = 0; i < styles.Length; i++)
				if ((fmt.dwMask & effects[i]) != 0)
					style = (fmt.dwEffects & effects[i]) != 0 ? style | styles[i] : style & ~styles[i];
			string face = (fmt.dwMask & CFM_FACE) != 0 ? fmt.szFaceName : f.FontFamily.Name;
			// yHeight is in twips, so 240 gives 12 points.
			float size = (fmt.dwMask & CFM_SIZE) != 0 ? (float)fmt.yHeight / TWIPS_PER_POINT : f.SizeInPoints;
			rtb.SelectionFont = new Font(face, size, style);
		}

		public static IntPtr CreateSolidBrush(uint crColor)
		{
			// Off Windows no brush is created, and the zero handle passes through DeleteObject as
			// success.
			return IsWindows ? Native.CreateSolidBrush(crColor) : IntPtr.Zero;
		}

		public static bool DeleteObject(IntPtr hObject)
		{
			return !IsWindows || Native.DeleteObject(hObject);
		}

		public static int SetTextColor(IntPtr hdc, int crColor)
		{
			return IsWindows ? Native.SetTextColor(hdc, crColor) : 0;
		}

		public static int SetBkMode(IntPtr hdc, BkMode mode)
		{
			// The enum overload forwards the numeric mode to the int overload.
			return SetBkMode(hdc, (int)mode);
		}

		public static int SetBkMode(IntPtr hdc, int mode)
		{
			return IsWindows ? Native.SetBkMode(hdc, mode) : 0;
		}
	}
}
