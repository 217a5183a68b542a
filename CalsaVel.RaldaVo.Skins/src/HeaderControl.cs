/*
 * Hooks the header window of a skinned ListView and, while Skins.UsingCustomColors is set, paints
 * it in place of the native header. The constructor gets the header handle from the ListView, so
 * that handle must already exist; the ListView builds this wrapper in OnHandleCreated. Each
 * WM_PAINT draws into a back buffer: a StandardBrush fill, then the ListView's border, then each
 * column with its hover or pressed state. Left-button messages only track the press state.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace CalsaVel.RaldaVo.Skins
{
	/// <summary>
	/// The HeaderControl class is a wrapper around the built-in Windows ListView Header class.
    /// Is used to assigned the skinning mode to the associated ListView
    /// </summary>
    /// <remarks>Internal use</remarks>
	internal class HeaderControl : NativeWindow
	{
		/// <summary>
		/// The ListView that owns this header; it supplies the columns, the brushes and both draw
		/// routines used while painting.
		/// </summary>
		private ListView parent;
        /// <summary>
        /// Set between a left-button press and release, so a column is drawn pressed only while the
        /// button is held over it.
        /// </summary>
        private bool mouseDown = false;

        /// <summary>
        /// Client area from the last custom paint; the ListView builds its cached glass brushes
        /// from this rectangle.
        /// </summary>
        public Rectangle ClientRectangle = new Rectangle();
        /// <summary>
        /// Height of the last column rectangle read during painting; stays -1 until the first
        /// custom paint.
        /// </summary>
        public int HeaderHeight = -1;

        public HeaderControl(ListView m)
        {
            parent = m;
            // AssignHandle routes the returned header window's messages through WndProc below.
            IntPtr handle = Win32.SendMessage(parent.Handle, 0x101F, IntPtr.Zero, IntPtr.Zero); //LVM_GETHEADER
            AssignHandle(handle);
        }

        protected override void WndProc(ref Message m)
        {
                    switch (m.Msg)
                    {
                        case (int)Win32.Msgs.WM_PAINT:
                            if (Skins.UsingCustomColors)
                            {
                                Win32.PAINTSTRUCT lpPaint;
                                lpPaint = new Win32.PAINTSTRUCT();
                                //BeginPaint validates the update region, which keeps the header from being repainted continuously.
                                IntPtr hdc = Win32.BeginPaint(m.HWnd, out lpPaint);

                                using (Graphics g = Graphics.FromHwnd(this.Handle))
                                {
                                    Win32.RECT clientRect = Win32.GetClientRect(this.Handle);
                                    using (BufferedGraphics bufferedHeaderGraphics = BufferedGraphicsManager.Current.Allocate(g, clientRect.ToRectangle()))
                                    {
                                        Graphics g2 = bufferedHeaderGraphics.Graphics;

                                        int x = 0;
                                        Win32.RECT r = new Win32.RECT();
                                        // After this loop, r holds the last column's rectangle,
                                        // which supplies HeaderHeight.
                                        for (int j = 0; j < parent.Columns.Count; j++)
                                        {
                                            Win32.SendMessage(m.HWnd, (int)Win32.Msgs.HDM_GETITEMRECT, j, ref r);
                                            x += (r.Right - r.Left);
                                        }
                                        this.HeaderHeight = r.Height;

                                        if (x >= lpPaint.rcPaint.Left)
                                            x = lpPaint.rcPaint.Left;

                                        Rectangle rb = new Rectangle(x + 1, lpPaint.rcPaint.Top + 1, lpPaint.rcPaint.Right - x + 2, lpPaint.rcPaint.Bottom - lpPaint.rcPaint.Top - 1);
                                        Rectangle rod = new Rectangle(lpPaint.rcPaint.Left, lpPaint.rcPaint.Top, lpPaint.rcPaint.Right - x, lpPaint.rcPaint.Bottom - lpPaint.rcPaint.Top);

                                        Rectangle c = clientRect.ToRectangle();
                                        // This is stored before the fill because StandardBrush is
                                        // created once from this rectangle and then reused. If it
                                        // were set afterwards, the first brush would be built from
                                        // an empty rectangle.
                                        this.ClientRectangle = c;
                                        g2.FillRectangle(parent.StandardBrush, c);

                                        parent.DrawHeaderBorder(g2, c, r.Height);
                                        // The hit-test point is the cursor in ListView client
                                        // coordinates, with X shifted by the horizontal scroll
                                        // position.
                                        Win32.SCROLLINFO ScrollInfo = Win32.GetScrollInfo(parent.Handle, 0); //SB_HORZ
                                        Win32.HDHITTESTINFO hdHitInfo = new Win32.HDHITTESTINFO();
                                        hdHitInfo.pt.X = parent.PointToClient(Cursor.Position).X + ScrollInfo.nPos;//Applying scroll offset manually prevents extra messages; increases performance.
                                        hdHitInfo.pt.Y = parent.PointToClient(Cursor.Position).Y;
                                        hdHitInfo.flags = 0;
                                        hdHitInfo.iItem = -1;
                                        int colHover = Win32.SendMessage(m.HWnd, (int)Win32.Msgs.HDM_HITTEST, 0, ref hdHitInfo);
                                        // A cursor on a divider between columns counts as hovering
                                        // over no column.
                                        if (hdHitInfo.flags == 4) //HHT_ONDIVIDER
                                            colHover = -1;

                                        int ii = 0; //Column Index Tracker
                                        foreach (var col in parent.Columns)
                                        {
                                            // Example: with the cursor over column 2 and the
                                            // button held, column 2 gets Selected | HotLight.
                                            // Without the button it gets Default | HotLight. Every
                                            // other column gets Default.
                                            var state = DrawItemState.None;
                                            if (colHover == ii && mouseDown)
                                                state = DrawItemState.Selected;
                                            else
                                                state = DrawItemState.Default;
                                            // The rectangle is read again per column, because r
                                            // still holds the last column from the width loop.
                                            Win32.SendMessage(m.HWnd, (int)Win32.Msgs.HDM_GETITEMRECT, ii, ref r);
                                            state |= (colHover == ii) ? DrawItemState.HotLight : DrawItemState.None;// the cursor is hot over the item
                                            parent.DrawHeader(g2, r, (ColumnHeader)col, state);
                                            ii++;
                                        }

                                        bufferedHeaderGraphics.Render();
                                    }
                                }

                                // EndPaint must pair with the BeginPaint above.
                                Win32.EndPaint(m.HWnd, ref lpPaint);
                            }
                            else
                            {
                                base.WndProc(ref m);
                            }
                            break;
                        // The default erase is skipped because WM_PAINT already covers the whole
                        // client area from the buffer.
                        case (int)Win32.Msgs.WM_ERASEBKGND:
                            if (Skins.UsingCustomColors)
                            {
                                // must handle this message to prevent flicker
                            }
                            else
                            {
                                base.WndProc(ref m);
                            }
                            break;
                        case (int)Win32.Msgs.WM_LBUTTONDOWN:
                            // The flag is set first, and the message still goes to the native
                            // header, so its own click handling is kept.
                            mouseDown = true;
                            base.WndProc(ref m);
                            break;
                        case (int)Win32.Msgs.WM_LBUTTONUP:
                            mouseDown = false;
                            base.WndProc(ref m);
                            break;
                        case 0x1205: //HDM_LAYOUT
                            base.WndProc(ref m);
                            break;
                        case 0x30: //WM_SETFONT
                            base.WndProc(ref m);
                            break;
                        default:
                            base.WndProc(ref m);
                            break;
                    }
        }
	}
}
