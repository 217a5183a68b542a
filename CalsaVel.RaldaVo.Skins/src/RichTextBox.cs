/*
 * Extends the rich edit control so that, while Skins.UsingCustomColors is set, it uses skin
 * colors, draws a skinned 3D edge onto its parent, and repaints its own contents when disabled.
 * WndProc is where most of this is decided: it tracks IME composition, picks a painting path,
 * sends wheel input to SpecialMouseWheel, and drops the release of the context-menu key. The
 * public color properties store the caller's value in shadow fields and pass it to the real
 * control only under custom colors. Where msftedit.dll loads, CreateParams switches the window
 * class to RICHEDIT50W. A set of helpers change bold, italic, underline, face and size of the
 * selection by sending CHARFORMAT messages.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CalsaVel.RaldaVo.Skins
{
public class RichTextBox : System.Windows.Forms.RichTextBox
{
#region eum

  /// <summary>
  /// Message numbers WndProc compares against to know when an IME composition starts and ends.
  /// </summary>
  public enum WM_IME
  {
  WM_IME_STARTCOMPOSITION  = 0x010D,
  WM_IME_ENDCOMPOSITION    = 0x010E
  }

#endregion

#region Custom color properties

    /// <summary>
    /// The getter always returns this field, so it reports the last value set even when the control
    /// shows another color.
    /// </summary>
    Color m_fakeBackColor = System.Drawing.SystemColors.Window;

    [Browsable(true), Category("Appearance")]
    public new Color BackColor
    {
      get { return m_fakeBackColor; }
      set
      {
        m_fakeBackColor = value;
        // Without custom colors the value is only remembered and the control keeps its own color.
        // OnEnabledChanged can later overwrite the real color with a skin color.
        if(Skins.UsingCustomColors)
          base.BackColor = value;
      }
    }

    Color m_fakeForeColor = System.Drawing.SystemColors.WindowText;

    [Browsable(true), Category("Appearance")]
    public new Color ForeColor
    {
      get { return m_fakeForeColor; }
      set
      {
        m_fakeForeColor = value;
        if (Skins.UsingCustomColors)
          base.ForeColor = value;
      }
    }

#endregion

#region Customs edge painting

    /// <summary>
    /// Bounds is in parent coordinates, so the edge is drawn on the parent's surface around this
    /// control rather than inside it. Without a parent there is no surface to draw on.
    /// </summary>
    void DoNCPaint()
    {
      if (Parent == null)
        return;

      IntPtr parentDC = Win32.GetDCEx(Parent.Handle, IntPtr.Zero,
        Win32.DeviceContextValues.ParentClip);
      using (Graphics g = Graphics.FromHdc(parentDC))
      {
        Rectangle r = Bounds;
        Skins.DrawEditEdgeAnd1(g, r, Enabled);
      }
      // Released only after the Graphics built on this DC has been disposed by the using block.
      Win32.ReleaseDC(Parent.Handle, parentDC);
    }
#endregion

#region Event to handle special ("Spinner") mousewheel messages

    const string RichEdit50ClassName = "RICHEDIT50W";

    [DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
    static extern IntPtr LoadLibrary(string lpFileName);

    /// <summary>
    /// Static, so the library is loaded once per process and only on NT platforms. A nonzero handle
    /// is what lets CreateParams pick the newer class name.
    /// </summary>
    static readonly IntPtr s_msftEditModule = Environment.OSVersion.Platform == PlatformID.Win32NT ? LoadLibrary("msftedit.dll") : IntPtr.Zero;

    protected override CreateParams CreateParams
    {
      get
      {
        CreateParams cp = base.CreateParams;
        // If the load failed or was skipped, the base class name is kept.
        if (s_msftEditModule != IntPtr.Zero)
          cp.ClassName = RichEdit50ClassName;
        return cp;
      }
    }

    /// <summary>
    /// When this has a subscriber it replaces the default wheel handling entirely.
    /// </summary>
    public event MouseEventHandler SpecialMouseWheel;

    public event EventHandler ImeCompositionEnded;

    #endregion

#region WndProc

    const int WM_KEYUP = 0x0101;
    const int VK_APPS = 0x5D;

    /// <summary>
    /// True between the start and end composition messages.
    /// </summary>
    public bool imeCompositing = false;

    protected override void WndProc(ref Message m)
    {
      switch(m.Msg)
      {
      case (int)WM_IME.WM_IME_STARTCOMPOSITION:        
        imeCompositing = true;
        base.WndProc(ref m);
        break;
      case (int)WM_IME.WM_IME_ENDCOMPOSITION:
        imeCompositing = false;
        base.WndProc(ref m);
        // Raised after base has handled the end message, so handlers see the committed text.
        if(ImeCompositionEnded != null)
          ImeCompositionEnded(this, EventArgs.Empty);
        break;
        // Base paints the frame first and the skinned edge is then drawn over it. In the reverse
        // order the default frame would cover the skin.
        case Win32.WM_NCPAINT:
          if(Skins.UsingCustomColors && BorderStyle == BorderStyle.Fixed3D)
          {
            base.WndProc(ref m);
            DoNCPaint();
          }
          else
            base.WndProc(ref m);
          break;
        case Win32.WM_PAINT:
          // We don't want the default gray text when we're disabled
          // So we just completely repaint it ourselves
          if(Skins.UsingCustomColors && BorderStyle == BorderStyle.Fixed3D && !Enabled)
          {
            // Tell windows we're handling the painting
            Win32.PAINTSTRUCT ps;
            // BeginPaint validates the update region so the message is not sent again. It must be
            // paired with the EndPaint below.
            Win32.BeginPaint(Handle, out ps);
            // Which dc?  I don't know.  We just want to paint over the text
            using(Graphics g = Graphics.FromHwnd(Handle))
            {
              Rectangle r = ClientRectangle;
              using(Brush b = new SolidBrush(Skins.Colors.ButtonFace))
              {
                g.FillRectangle(b, r);
              }
              Rectangle text = r;
              // Widens the text area by one pixel on each side, leaving the height unchanged.
              text.Inflate(1,0);
              
              StringFormat sf = new StringFormat();
              sf.Alignment = StringAlignment.Near;
              sf.LineAlignment = StringAlignment.Center;
              // Only whole lines are drawn, centred vertically.
              sf.FormatFlags = StringFormatFlags.LineLimit;

              using(Brush b = new SolidBrush(Skins.Colors.GrayText))
              {
                g.DrawString(Text, Font, b, text, sf);
              }
            }
            Win32.EndPaint(Handle, ref ps);
          }
          else
            base.WndProc(ref m);
          break;
        case Win32.WM_MOUSEWHEEL:
          /* The spinner is basically a hacked up way to have a valueless
           * updown without a label to accompany it. We fake it by making a
           * Richtextbox with WordWrap=false, ScrollBars=Both, Multiline=True
           * Text="\r"
           * and positioned such that the textbox's scrollbar is at the far
           * right. Basically poking the scrollbars with our fingers to spin
           * it. */
          if (SpecialMouseWheel != null)
          {
            Point loc = PointToClient(Cursor.Position);
            if(ClientRectangle.Contains(loc))
            {
              // The wheel delta is the signed high word of WParam. Casting to short keeps the
              // sign, so a high word of 120 gives +120 and the negative word gives -120.
              int delta = (short)(((long)m.WParam) >> 16);
              MouseEventArgs mouseArgs = 
                new MouseEventArgs(MouseButtons.None, 0, loc.X, loc.Y, delta);
              SpecialMouseWheel(this, mouseArgs);
              // A result of zero marks the message as handled.
              m.Result = IntPtr.Zero;
            }
            else
              m.Result = new IntPtr(1);
          }
          else
            base.WndProc(ref m);
          break;
          // Hit testing is left to base
        case Win32.WM_NCHITTEST:
          // Base hit testing reports client and scrollbar areas as usual.
          base.WndProc(ref m);
          break;
          // Swallow the release of the context menu key
        case WM_KEYUP:
          // Only the release of the context-menu key is swallowed; all other key releases go to
          // base.
          if(m.WParam.ToInt32() == VK_APPS)
            m.Result = IntPtr.Zero;
          else
            base.WndProc(ref m);
          break;
        default:
          base.WndProc(ref m);
          break;
        
      }      
    }

#endregion

#region Nonclient painting

    protected override void OnLocationChanged(EventArgs e)
    {
      // The edge is drawn on the parent, so it has to be redrawn whenever this control moves.
      if(Skins.UsingCustomColors && BorderStyle == BorderStyle.Fixed3D)
        DoNCPaint();
      base.OnLocationChanged(e);
    }

    protected override void OnSizeChanged(EventArgs e)
    {
      if(Skins.UsingCustomColors && BorderStyle == BorderStyle.Fixed3D)
        DoNCPaint();
      base.OnSizeChanged(e);
    }
#endregion

    // We need to handle the Enabled and Disabled events for dither colors
    protected override void OnEnabledChanged(EventArgs e)
    {
      // Enabled uses HighlightText as the background and disabled uses ButtonFace, the same color
      // the WM_PAINT path fills with. Either one replaces any value given through BackColor.
      if(Skins.UsingCustomColors)
      {
        if(Enabled)
          base.BackColor = Skins.Colors.HighlightText;
        else
          base.BackColor = Skins.Colors.ButtonFace;
      }
      base.OnEnabledChanged(e);
    }
    public  RichTextBox() : base()
    {
      if(Skins.UsingCustomColors)
      {
        base.BackColor = Skins.Colors.HighlightText;
        base.ForeColor = Skins.Colors.ButtonText;
      }
    }
    // These set character styles on the current selection
    void SetCharFormatMessage(ref Win32.CHARFORMAT fmt)    
    {
      Win32.SetCharFormatMessage(Handle, 1, ref fmt);
    }

    public void SetSelectionBoldOn()
    {
      ApplyStyle(Win32.CFE_BOLD, true);
    }
    
    public void SetSelectionBoldOff()
    {
      ApplyStyle(Win32.CFE_BOLD, false);
    }
    
    public void SetSelectionItalicOn()
    {
      ApplyStyle(Win32.CFE_ITALIC, true);
    }
    
    public void SetSelectionItalicOff()
    {
      ApplyStyle(Win32.CFE_ITALIC, false);
    }
    
    public void SetSelectionUnderlineOn()
    {
      ApplyStyle(Win32.CFE_UNDERLINE, true);
    }
    
    public void SetSelectionUnderlineOff()
    {
      ApplyStyle(Win32.CFE_UNDERLINE, false);
    }

    void ApplyStyle(uint style, bool on)
    {
      Win32.CHARFORMAT fmt = new Win32.CHARFORMAT();
      fmt.dwMask = style;
      // The mask limits the change to this one effect and the effects bit turns it on or off. For
      // example, turning bold off sends the CFE_BOLD mask with effects of zero, and every other
      // attribute of the selection is left as it is.
      fmt.dwEffects = on ? style : 0;

      SetCharFormatMessage(ref fmt);
    }
    public void SetSelectionFont(string font)
    {
      Win32.CHARFORMAT fmt = new Win32.CHARFORMAT();
      fmt.dwMask = Win32.CFM_FACE;
      fmt.szFaceName = font;

      SetCharFormatMessage(ref fmt);
    }

    public void SetSelectionFont(string font, byte charset)
    {
      Win32.CHARFORMAT fmt = new Win32.CHARFORMAT();
      fmt.dwMask = Win32.CFM_FACE + Win32.CFM_CHARSET;
      fmt.szFaceName = font;
      fmt.bCharSet = charset;

      SetCharFormatMessage(ref fmt);
    }

    public void SetSelectionFontSize(float size)
    {
      Win32.CHARFORMAT fmt = new Win32.CHARFORMAT();
      fmt.dwMask = Win32.CFM_SIZE;
      // Points are multiplied by Win32.TWIPS_PER_POINT and truncated toward zero.
      fmt.yHeight = (int)(size * Win32.TWIPS_PER_POINT);

      SetCharFormatMessage(ref fmt);
    }
  }
}
