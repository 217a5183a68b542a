/*
 * Draws a two-button spinner: the control is split into two halves that are stacked vertically or
 * side by side, and each half shows a triangle. A mouse-down records which half was pressed. The
 * matching mouse-up raises UpPressed for the upper or left half, or DownPressed for the lower or
 * right half, but only if the cursor is still over that half. The paint handler reads the press
 * flags and the live cursor position to decide whether each half looks sunken, raised or
 * highlighted. The halves are recomputed only in the Resize handler.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CalsaVel.RaldaVo.Skins
{
public class Spinner : UserControl
{
  [Browsable(true), Category("Appearance")]
  public OrientationType Orientation
  {
    // Setting this does not recompute the halves or repaint. The new orientation takes effect on
    // the next resize.
    get { return m_Orientation; }
    set { m_Orientation = value; }
  }

  public event EventHandler UpPressed;
  public event EventHandler DownPressed;

  private void OnUpPressed()
  {
    if (UpPressed != null)
      UpPressed(this, new EventArgs());
  }

  private void OnDownPressed()
  {
    if (DownPressed != null)
      DownPressed(this, new EventArgs());
  }
  enum Direction { Up, Down, Left, Right };
  public enum OrientationType { Vertical, Horizontal };

  /// <summary>
  /// Stores the split coordinate so the two halves are the same size. For a 16x32 vertical control
  /// it is 16, giving halves (0,0,16,16) and (0,16,16,16).
  /// </summary>
  private int m_Middle;
  private Rectangle m_rectUL;
  private Rectangle m_rectDR;
  private OrientationType m_Orientation = OrientationType.Vertical;
  /// <summary>
  /// Set by a mouse-down over a half and cleared by every mouse-up.
  /// </summary>
  private bool m_PressedUL = false;
  private bool m_PressedDR = false;

  private IContainer components = null;

  public Spinner()
  {
    // This call is required by the Windows Form Designer.
    InitializeComponent();
  }

  void RecalcRects()
  {
    switch (m_Orientation)
    {
      case OrientationType.Vertical:
        // ClientRectangle starts at zero, so the midpoint doubles as the height of each half.
        m_Middle = (ClientRectangle.Bottom + ClientRectangle.Top) / 2;
        m_rectUL = ClientRectangle;
        m_rectUL.Height = m_Middle;
        m_rectDR = ClientRectangle;
        m_rectDR.Y = m_Middle;
        m_rectDR.Height = m_Middle;
        break;
      case OrientationType.Horizontal:
        m_Middle = (ClientRectangle.Right + ClientRectangle.Left) / 2;
        m_rectUL = ClientRectangle;
        m_rectUL.Width = m_Middle;
        m_rectDR = ClientRectangle;
        m_rectDR.X = m_Middle;
        m_rectDR.Width = m_Middle;
        break;
    }
  }

  void DrawButtonEdge(Graphics g, Rectangle r, bool pressed, bool over)
  {
    // A pressed half looks sunken only while the cursor is still over it. Any hovered or
    // pressed-but-left state looks raised with a ControlLight fill, and an idle half uses the
    // default fill.
    if (pressed && over)
      Skins.DrawEdge(g, r,
        Skins.DrawEdgeFlags.SunkenOuter |
        Skins.DrawEdgeFlags.Left |
        Skins.DrawEdgeFlags.Right |
        Skins.DrawEdgeFlags.Top |
        Skins.DrawEdgeFlags.Bottom |
        Skins.DrawEdgeFlags.Fill, Skins.Colors.ControlLight);
    else if (pressed && !over)
      Skins.DrawEdge(g, r,
        Skins.DrawEdgeFlags.RaisedOuter |
        Skins.DrawEdgeFlags.Left |
        Skins.DrawEdgeFlags.Right |
        Skins.DrawEdgeFlags.Top |
        Skins.DrawEdgeFlags.Bottom |
        Skins.DrawEdgeFlags.Fill, Skins.Colors.ControlLight);
    else if (!pressed && over)
      Skins.DrawEdge(g, r,
        Skins.DrawEdgeFlags.RaisedOuter |
        Skins.DrawEdgeFlags.Left |
        Skins.DrawEdgeFlags.Right |
        Skins.DrawEdgeFlags.Top |
        Skins.DrawEdgeFlags.Bottom |
        Skins.DrawEdgeFlags.Fill, Skins.Colors.ControlLight);
    else
      Skins.DrawEdge(g, r, Skins.DrawEdgeFlags.RaisedOuter |
        Skins.DrawEdgeFlags.Left |
        Skins.DrawEdgeFlags.Right |
        Skins.DrawEdgeFlags.Top |
        Skins.DrawEdgeFlags.Bottom |
        Skins.DrawEdgeFlags.Fill);
  }

  void DrawTriangle(Graphics g, Rectangle r, Direction d, bool pressed)
  {
    Rectangle tr = r;
    // Shrinks the button by 4 pixels on each side horizontally and 3 vertically. An unpressed
    // triangle is shifted up and left by one pixel, so pressing makes it appear to move.
    tr.Inflate(-4, -3);
    if (!pressed)
      tr.Offset(-1, -1);
    Point[] points = new Point[3];
    switch (d)
    {
      case Direction.Up:
        points[0] = new Point(tr.Left, tr.Bottom);
        points[1] = new Point((tr.Left + tr.Right) / 2, tr.Top);
        // The third point is placed by doubling the distance to the apex so the triangle stays
        // symmetric. For example, tr from x=3 to 11 gives an apex at 7 and a third point at
        // 3+(7-3)*2=11.
        points[2] = new Point(tr.Left + (points[1].X - tr.Left) * 2, tr.Bottom);
        break;
      case Direction.Down:
        points[0] = new Point(tr.Left, tr.Top);
        points[1] = new Point((tr.Left + tr.Right) / 2, tr.Bottom);
        points[2] = new Point(tr.Left + (points[1].X - tr.Left) * 2, tr.Top);
        break;
      case Direction.Right:
        points[0] = new Point(tr.Left, tr.Top);
        points[1] = new Point(tr.Right, (tr.Top + tr.Bottom) / 2);
        points[2] = new Point(tr.Left, tr.Top + (points[1].Y - tr.Top) * 2);
        break;
      case Direction.Left:
        points[0] = new Point(tr.Right, tr.Top);
        points[1] = new Point(tr.Left, (tr.Top + tr.Bottom) / 2);
        points[2] = new Point(tr.Right, tr.Top + (points[1].Y - tr.Top) * 2);
        break;
    }
    g.FillPolygon(new SolidBrush(Skins.Colors.ControlDarkDark), points);
    g.DrawPolygon(new Pen(Skins.Colors.ControlDarkDark), points);
  }

  private void RaldaVoSpinner_Paint(object sender, PaintEventArgs e)
  {
    Graphics g = e.Graphics;
    // This flag holds whether the cursor is over the lower or right half, and it is passed with
    // that half below.
    bool over_UL = m_rectDR.Contains(this.PointToClient(Control.MousePosition));
    bool over_DR = m_rectUL.Contains(this.PointToClient(Control.MousePosition));
    // The hover look is computed at paint time, and this control asks for a repaint on mouse down
    // and up.
    DrawButtonEdge(g, m_rectUL, m_PressedUL, over_DR);
    DrawButtonEdge(g, m_rectDR, m_PressedDR, over_UL);
    switch (m_Orientation)
    {
      case OrientationType.Vertical:
        DrawTriangle(g, m_rectUL, Direction.Up, m_PressedUL);
        DrawTriangle(g, m_rectDR, Direction.Down, m_PressedDR);
        break;
      case OrientationType.Horizontal:
        DrawTriangle(g, m_rectUL, Direction.Left, m_PressedUL);
        DrawTriangle(g, m_rectDR, Direction.Right, m_PressedDR);
        break;
    }

  }

  private void RaldaVoSpinner_MouseDown(object sender, MouseEventArgs e)
  {
    // The position is read again here instead of taken from e; the result can be false for both
    // halves.
    m_PressedUL = m_rectUL.Contains(this.PointToClient(Control.MousePosition));
    m_PressedDR = m_rectDR.Contains(this.PointToClient(Control.MousePosition));
    Invalidate();
  }

  private void RaldaVoSpinner_MouseUp(object sender, MouseEventArgs e)
  {
    bool over_UL = m_rectDR.Contains(this.PointToClient(Control.MousePosition));
    bool over_DR = m_rectUL.Contains(this.PointToClient(Control.MousePosition));
    // An event fires only if the button is released over the same half that was pressed, so
    // dragging off a half cancels it.
    if (m_PressedUL && over_DR)
      OnUpPressed();
    if (m_PressedDR && over_UL)
      OnDownPressed();
    m_PressedUL = false;
    m_PressedDR = false;
    Invalidate();
  }

  private void RaldaVoSpinner_Resize(object sender, EventArgs e)
  {
    RecalcRects();
  }

  protected override void Dispose(bool disposing)
  {
    if (disposing && components != null)
      components.Dispose();
    base.Dispose(disposing);
  }

  private void InitializeComponent()
  {
    this.SuspendLayout();
    this.AutoScaleDimensions = new SizeF(6F, 13F);
    this.AutoScaleMode = AutoScaleMode.Font;
    this.DoubleBuffered = true;
    this.Name = "RaldaVoSpinner";
    this.Size = new Size(16, 32);
    this.Paint += new PaintEventHandler(this.RaldaVoSpinner_Paint);
    this.MouseDown += new MouseEventHandler(this.RaldaVoSpinner_MouseDown);
    this.Resize += new EventHandler(this.RaldaVoSpinner_Resize);
    this.MouseUp += new MouseEventHandler(this.RaldaVoSpinner_MouseUp);
    this.ResumeLayout(false);
  }

}
}
