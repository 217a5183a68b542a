/*
 * Holds one shared color palette and a set of static GDI+ helpers that paint bevelled edges,
 * arrows, rounded glass buttons and edit-box borders from it. The palette lives in a single static
 * SkinColors instance that the Colors getter builds lazily from one of the setup methods, chosen
 * by UsingCustomColors. Changing that flag drops the instance, so the next read rebuilds it.
 * Methods that paint onto a passed Graphics read Skins.Colors at call time, so a palette change
 * shows on the next paint. DrawEdge is the core border painter, and the button and edit-edge
 * helpers choose flag sets and colors for it; the rounded button combines MakeRoundedRect with
 * CreateGlassBrush.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace CalsaVel.RaldaVo.Skins
{
    /// <summary>
    /// Plain mutable bag of colors, one per UI role. Each of the three setup methods assigns every
    /// field, and a fresh instance holds Color.Empty until one of them runs.
    /// </summary>
    public class SkinColors
    {
        public Color ButtonFace;
        public Color ButtonText;
        public Color ButtonShadow;
        public Color ButtonHighlight;
        public Color ControlLight;
        public Color ControlLightLight;
        public Color ControlDarkDark;
        public Color ControlDark;
        public Color GrayText;
        public Color Highlight;
        public Color HighlightText;
        public Color MenuBackground;
        public Color MenuText;
        public Color WindowBackground;
        public Color WindowText;
        public Color Background;
        /// <summary>
        /// The three icon colors get the same fixed RGB values in every setup method, so they do
        /// not follow the chosen palette.
        /// </summary>
        public Color IconOutline;
        public Color IconBase;
        public Color IconGray;
    }

    public class Skins
    {
        /// <summary>
        /// Selects which setup method the Colors getter uses, and is only read when m_Colors is
        /// null.
        /// </summary>
        static bool m_CustomColors = false;
        /// <summary>
        /// Cached palette. Null means the next Colors read builds a new one.
        /// </summary>
        static SkinColors m_Colors = null;

        /// <summary>
        /// Lazily creates and fills the palette on the first read after it was cleared. With
        /// m_CustomColors true it uses the packed-ARGB palette; otherwise it uses the system-color
        /// palette.
        /// </summary>
        public static SkinColors Colors
        {
            get
            {
                if (m_Colors == null)
                {
                    m_Colors = new SkinColors();

                    if (m_CustomColors)
                    {
                        SetupDefaultColorsSony(m_Colors);
                    }
                    else
                    {
                        SetupDefaultColorsClassic(m_Colors);
                    }
                }
                return m_Colors;
            }
            // Replaces the shared instance directly. Assigning null makes the next read rebuild
            // from the current flag, and a later UsingCustomColors assignment discards whatever
            // was set here.
            set 
            {
                m_Colors = value;
            }
        }

        /// <summary>
        /// Fills every field with fixed opaque colors, since FromArgb with three arguments sets
        /// alpha to 255, so the result ignores the system theme.
        /// </summary>
        public static void SetupDefaultColors(SkinColors colors)
        {
            colors.ButtonFace = Color.FromArgb(255, 0, 128); // Pink 
            colors.ButtonShadow = Color.FromArgb(202, 0, 101); // dark pink
            colors.ButtonHighlight = Color.FromArgb(255, 125, 190);
            colors.ButtonText = Color.FromArgb(145, 0, 72); 

            colors.ControlLight = Color.FromArgb(238, 0, 119); // lighter pink
            colors.ControlDarkDark = Color.FromArgb(145, 0, 72);
            colors.ControlDark = Color.FromArgb(202, 0, 101);
            colors.ControlLightLight = Color.FromArgb(255, 0, 128);
            colors.GrayText = Color.FromArgb(92, 92, 92);
            colors.Highlight = Color.FromArgb(255, 128,202); // light pink
            colors.HighlightText = Color.FromArgb(255, 255, 255);
            colors.MenuBackground = Color.FromArgb(255, 0, 128);
            colors.MenuText = Color.FromArgb(145,0,72);
            colors.WindowBackground = Color.FromArgb(255,125,190); //very light pink
            colors.WindowText = Color.FromArgb(145, 0, 72);
            colors.Background = Color.FromArgb(255,0,128);
            
            colors.IconOutline = Color.FromArgb(0xee, 0xee, 0xee);
            colors.IconBase = Color.FromArgb(51, 51, 51 );
            colors.IconGray = Color.FromArgb(0x99, 0x99, 0x99);
        }

        /// <summary>
        /// Maps each role to a KnownColor, so the values follow the system colors. ButtonText is
        /// taken from ControlText and Background from ControlLightLight.
        /// </summary>
        public static void SetupDefaultColorsClassic(SkinColors colors)
        {
            colors.ButtonFace = Color.FromKnownColor(KnownColor.ButtonFace);
            colors.ButtonShadow= Color.FromKnownColor(KnownColor.ButtonShadow);
            colors.ButtonHighlight = Color.FromKnownColor(KnownColor.ButtonHighlight);
            colors.ButtonText = Color.FromKnownColor(KnownColor.ControlText);
            colors.ControlLight = Color.FromKnownColor(KnownColor.ControlLight);
            colors.ControlLightLight = Color.FromKnownColor(KnownColor.ControlLightLight);
            colors.ControlDarkDark = Color.FromKnownColor(KnownColor.ControlDarkDark);
            colors.ControlDark = Color.FromKnownColor(KnownColor.ControlDark);
            colors.GrayText = Color.FromKnownColor(KnownColor.GrayText);
            colors.Highlight = Color.FromKnownColor(KnownColor.Highlight);
            colors.HighlightText = Color.FromKnownColor(KnownColor.HighlightText);
            colors.MenuBackground = Color.FromKnownColor(KnownColor.Menu);
            colors.MenuText = Color.FromKnownColor(KnownColor.MenuText);
            colors.WindowBackground = Color.FromKnownColor(KnownColor.Window);
            colors.WindowText = Color.FromKnownColor(KnownColor.WindowText);

            colors.Background = Color.FromKnownColor(KnownColor.ControlLightLight);

            colors.IconOutline = Color.FromArgb(0xee, 0xee, 0xee);
            colors.IconBase = Color.FromArgb(51, 51, 51 );
            colors.IconGray = Color.FromArgb(0x99, 0x99, 0x99);
        }

        /// <summary>
        /// Color.FromArgb(int) unpacks one 32-bit ARGB value with alpha in the top byte. These
        /// literals are negative because that byte's high bit is set.
        /// </summary>
        public static void SetupDefaultColorsSony(SkinColors colors)
        {
            colors.ControlLight = Color.FromArgb(-14935012);
            colors.ControlDarkDark = Color.FromArgb(-9868951);
            colors.ControlLightLight = Color.FromArgb(-5526613);
            colors.ControlDark = Color.FromArgb(-9868951);
            colors.ButtonFace = Color.FromArgb(-7829368);
            colors.ButtonShadow = Color.FromArgb(-9868951);
            colors.ButtonHighlight = Color.FromArgb(-5526613);
            colors.ButtonText = Color.FromArgb(-16777216);
            colors.GrayText = Color.FromArgb(-10987432);
            colors.Highlight = Color.FromArgb(-8669698);
            colors.HighlightText = Color.FromArgb(-1);
            colors.MenuBackground = Color.FromArgb(-7829368);
            colors.MenuText = Color.FromArgb(-15132391);
            colors.WindowBackground = Color.FromArgb(-6710887);
            colors.WindowText = Color.FromArgb(-15132391);
            colors.Background = Color.FromArgb(-5526613);

            colors.IconOutline = Color.FromArgb(0xee, 0xee, 0xee);
            colors.IconBase = Color.FromArgb(51, 51, 51);
            colors.IconGray = Color.FromArgb(0x99, 0x99, 0x99);
        }

        /// <summary>
        /// Setting this, even to the same value, clears the cache so the next Colors read rebuilds
        /// the palette from the matching setup method.
        /// </summary>
        public static bool UsingCustomColors
        {
            get
            {
                return m_CustomColors;
            }
            set
            {
                m_CustomColors = value;
                m_Colors = null; // Force re-get the colors
            }
        }
        
        /// <summary>
        /// Bit flags combined to describe an edge. They give a style (RaisedOuter, SunkenOuter,
        /// RasiedInner, SunkenInner), optional Mono, Flat or Soft color variants, the sides to
        /// draw, and Fill for the interior.
        /// </summary>
        [Flags]
        public enum DrawEdgeFlags : ulong
        {
            Mono = 1,
            Flat = 2,
            RaisedOuter = 4,
            SunkenOuter = 8,
            RasiedInner = 16,
            SunkenInner = 32,
            Left = 64,
            Right = 128,
            Top = 256,
            Bottom = 512,
            Rect = Left | Right | Top | Bottom,
            Soft = 1024,
            Fill = 2048,
        }

        /// <summary>
        /// True when the two masks share any bit. The test is symmetric, and for a multi-bit mask
        /// such as Rect it is true if any one side is set, not only when all are.
        /// </summary>
        public static bool IsDrawEdgeFlagSet(DrawEdgeFlags flags, DrawEdgeFlags flagsset)
        {
            return (flags & flagsset) != 0;
        }

        /// <summary>
        /// Uses ButtonFace as the interior color, which only matters when Fill is in flags.
        /// </summary>
        public static void DrawEdge(Graphics g, Rectangle r, DrawEdgeFlags flags)
        {
            Skins.DrawEdge(g, r, flags, Skins.Colors.ButtonFace);
        }


        /// <summary>
        /// Paints up to two one-pixel rings inside r and can fill what is left. The first color of
        /// a ring (edgeclr1 or iedgeclr1) goes on the left and top sides and the second on the
        /// right and bottom, which gives the raised or sunken look.
        /// </summary>
        public static void DrawEdge(Graphics g, Rectangle r, DrawEdgeFlags flags, Color fillColor)
        {
            Color clr1 = Skins.Colors.ButtonHighlight;  // Mono or flat edge color
            Color clr2 = Skins.Colors.ButtonShadow;     // Flat edge color and inner edge sunken color
            Color clr3 = Skins.Colors.ControlLight;     // Button sunken inner edge color 
            Color clr4 = Skins.Colors.ControlDarkDark;  // Button sunken outer edge color

            // Edge highlight color
            Color edgeclrH = fillColor;

            // RaisedOuter border colors
            Color edgeclr1 = Color.Black;
            Color edgeclr2 = Color.Black;

            Color iedgeclr1 = Color.Black;
            Color iedgeclr2 = Color.Black;

            bool drawinner = false;

            bool drawouter = true;
            // Soft swaps the color used for the left and top line of each ring.
            bool soft = IsDrawEdgeFlagSet(DrawEdgeFlags.Soft, flags);
            // The 1st width for the outer edge
            if (IsDrawEdgeFlagSet(DrawEdgeFlags.RaisedOuter, flags))
            {
                // An inner ring is drawn only when an outer style is also given. RaisedOuter takes
                // precedence if both outer styles are set.
                edgeclr1 = soft ? clr1 : clr3;
                edgeclr2 = clr4;

                if (IsDrawEdgeFlagSet(DrawEdgeFlags.RasiedInner, flags))
                {
                    iedgeclr1 = soft ? clr3 : clr1;
                    iedgeclr2 = clr2;
                    drawinner = true;
                }
                else if (IsDrawEdgeFlagSet(DrawEdgeFlags.SunkenInner, flags))
                {
                    iedgeclr1 = soft ? clr2 : clr4;
                    iedgeclr2 = clr3;
                    drawinner = true;
                }
            }
            else if (IsDrawEdgeFlagSet(DrawEdgeFlags.SunkenOuter, flags))
            {
                edgeclr1 = soft ? clr4 : clr2;
                edgeclr2 = clr1;

                if (IsDrawEdgeFlagSet(DrawEdgeFlags.RasiedInner, flags))
                {
                    iedgeclr1 = soft ? clr3 : clr1;
                    iedgeclr2 = clr2;
                    drawinner = true;
                }
                else if (IsDrawEdgeFlagSet(DrawEdgeFlags.SunkenInner, flags))
                {
                    iedgeclr1 = soft ? clr2 : clr4;
                    iedgeclr2 = clr3;
                    drawinner = true;
                }

            }
            else if (IsDrawEdgeFlagSet(DrawEdgeFlags.RasiedInner, flags))
            {
                // With only an inner style, drawinner stays false and the inner colors are painted
                // as the single outer ring.
                edgeclr1 = soft ? clr3 : clr1;
                edgeclr2 = clr2;
            }
            else if (IsDrawEdgeFlagSet(DrawEdgeFlags.SunkenInner, flags))
            {
                edgeclr1 = soft ? clr2 : clr4;
                edgeclr2 = clr3;
            }
            else 
            {
                // With no style flag no lines are drawn, but Fill still covers the whole of r.
                drawouter = false;
            }

            // Mono and Flat replace the colors chosen above with flat ones, and Mono wins if both
            // are set. Neither changes which rings are drawn.
            if (IsDrawEdgeFlagSet(DrawEdgeFlags.Mono, flags))
            {
                if (IsDrawEdgeFlagSet(DrawEdgeFlags.RaisedOuter, flags) || 
                    IsDrawEdgeFlagSet(DrawEdgeFlags.SunkenOuter, flags))
                {
                    edgeclr1 = clr4;
                    edgeclr2 = clr4;

                    iedgeclr1 = clr1;
                    iedgeclr2 = clr1;
                }
                else if (IsDrawEdgeFlagSet(DrawEdgeFlags.RasiedInner, flags) || 
                    IsDrawEdgeFlagSet(DrawEdgeFlags.SunkenInner, flags))
                {
                    edgeclr1 = clr1;
                    edgeclr2 = clr1;
                }
                
            }
            else if (IsDrawEdgeFlagSet(DrawEdgeFlags.Flat, flags))
            {
                if (IsDrawEdgeFlagSet(DrawEdgeFlags.RaisedOuter, flags) || 
                    IsDrawEdgeFlagSet(DrawEdgeFlags.SunkenOuter, flags))
                {
                    edgeclr1 = clr2;
                    edgeclr2 = clr2;
                    iedgeclr1 = clr3;
                    iedgeclr2 = clr3;
                }
                else if (IsDrawEdgeFlagSet(DrawEdgeFlags.RasiedInner, flags) || 
                    IsDrawEdgeFlagSet(DrawEdgeFlags.SunkenInner, flags))
                {
                    edgeclr1 = clr3;
                    edgeclr2 = clr3;
                }
            }

            // newinner starts as r and shrinks by one pixel for each line drawn on a side, leaving
            // the area used by Fill. Example: r = (0,0,10,10) with RaisedOuter, RasiedInner, Rect
            // and Fill draws inner lines at x=1, y=1, x=8 and y=8, and outer lines at x=0, y=0,
            // x=9 and y=9; newinner ends as (2,2,6,6), covering pixels 2 to 7.
            Rectangle newinner = r;
            Pen p = new Pen(Color.Black);

            // The inner ring is drawn first, one pixel in from r. Its lines reach the corner of r,
            // so the outer ring drawn after it overwrites those corner pixels.
            if (drawinner)
            {

                p = new Pen(iedgeclr1);
                if (IsDrawEdgeFlagSet(DrawEdgeFlags.Left, flags))
                {
                    g.DrawLine(p, r.Left + 1, r.Top, r.Left + 1, r.Bottom - 2);
                    newinner.X++;
                    newinner.Width--;
                }
                if (IsDrawEdgeFlagSet(DrawEdgeFlags.Top, flags))
                {
                    g.DrawLine(p, r.Left, r.Top + 1, r.Right - 2, r.Top + 1);
                    newinner.Y++;
                    newinner.Height--;
                }

                p = new Pen(iedgeclr2);
                if (IsDrawEdgeFlagSet(DrawEdgeFlags.Right, flags))
                {
                    g.DrawLine(p, r.Right - 2, r.Top, r.Right - 2, r.Bottom - 2);
                    newinner.Width--;
                }
                if (IsDrawEdgeFlagSet(DrawEdgeFlags.Bottom, flags))
                {
                    g.DrawLine(p, r.Left, r.Bottom - 2, r.Right - 2, r.Bottom - 2);
                    newinner.Height--;
                }
            }

            // Outer lines sit on the first and last pixel rows and columns of r, using Right-1 and
            // Bottom-1, since r.Right and r.Bottom lie just outside the rectangle.
            if (drawouter)
            {
                p = new Pen(edgeclr1);
                if (IsDrawEdgeFlagSet(DrawEdgeFlags.Left, flags))
                {
                    g.DrawLine(p, r.Left, r.Top, r.Left, r.Bottom - 1);
                    newinner.X++;
                    newinner.Width--;
                }
                if (IsDrawEdgeFlagSet(DrawEdgeFlags.Top, flags))
                {
                    g.DrawLine(p, r.Left, r.Top, r.Right - 1, r.Top);
                    newinner.Y++;
                    newinner.Height--;
                }

                p = new Pen(edgeclr2);
                if (IsDrawEdgeFlagSet(DrawEdgeFlags.Right, flags))
                {
                    g.DrawLine(p, r.Right - 1, r.Top, r.Right - 1, r.Bottom - 1);
                    newinner.Width--;
                }
                if (IsDrawEdgeFlagSet(DrawEdgeFlags.Bottom, flags))
                {
                    g.DrawLine(p, r.Left, r.Bottom - 1, r.Right - 1, r.Bottom - 1);
                    newinner.Height--;
                }
            }

            // The fill uses the passed fillColor whatever edge colors were chosen.
            if (IsDrawEdgeFlagSet(DrawEdgeFlags.Fill, flags))
            {
                g.FillRectangle(new SolidBrush(edgeclrH), newinner);
            }

        }

        public enum Direction
        { 
            Up = 0,  
            Down = 1,  
            Left = 2,
            Right = 3
        }

        /// <summary>
        /// Draws a solid arrow inside r pointing in direction d. The box shrinks by 4 pixels on
        /// each side horizontally and 3 vertically. When not pressed it moves one pixel up and
        /// left, so pressing shifts the arrow down and right.
        /// </summary>
        public static void DrawTriangle(Graphics g, Rectangle r, Direction d, bool pressed, bool enabled)
        {
            Rectangle newr = r;
            newr.Inflate(-4, -3); 
            if (!pressed)
            {
                newr.Offset(-1, -1);
            }

            Point[] points = new Point[3];
            switch (d)
            {
                case Direction.Up:
                    points[0] = new Point(newr.Left, newr.Bottom);
                    points[1] = new Point((newr.Left + newr.Right) / 2, newr.Top);
                    // The third point mirrors the first about the apex rather than using
                    // newr.Right, so the triangle stays symmetric when integer halving rounds
                    // down. For example, Left 3 and Right 12 give an apex at 7 and a third x of
                    // 11.
                    points[2] = new Point(newr.Left + (points[1].X - newr.Left) * 2, newr.Bottom);
                    break;
                case Direction.Down:
                    points[0] = new Point(newr.Left, newr.Top);
                    points[1] = new Point((newr.Left + newr.Right) / 2, newr.Bottom);
                    points[2] = new Point(newr.Left + (points[1].X - newr.Left) * 2, newr.Top);
                    break;
                case Direction.Right:
                    points[0] = new Point(newr.Left, newr.Top);
                    points[1] = new Point(newr.Right, (newr.Top + newr.Bottom) / 2);
                    points[2] = new Point(newr.Left, newr.Top + (points[1].Y - newr.Top) * 2);
                    break;
                case Direction.Left:
                    points[0] = new Point(newr.Right, newr.Top);
                    points[1] = new Point(newr.Left, (newr.Top + newr.Bottom) / 2);
                    points[2] = new Point(newr.Right, newr.Top + (points[1].Y - newr.Top) * 2);
                    break;
            }
            Color c = Skins.Colors.ButtonText;
            // Disabled arrows use ControlDarkDark instead of ButtonText.
            if (!enabled)
            {
                c = Skins.Colors.ControlDarkDark;
            }
            g.FillPolygon(new SolidBrush(c), points);
            // Outlining in the same color after the fill also paints the polygon's border pixels,
            // giving a slightly fuller arrow.
            g.DrawPolygon(new Pen(c), points);
        }

        /// <summary>
        /// Bevelled rectangular button. It is sunken only when pressed with the pointer over it and
        /// raised in the other enabled states. Pressed or hover states fill with ButtonHighlight,
        /// while the idle state adds Soft and fills with ButtonFace.
        /// </summary>
        public static void DrawButtonEdge_old(Graphics g, Rectangle r, bool pressed, bool over, bool enabled, bool focused)
        {
            if (enabled)
            {
                if (pressed & over)
                {
                    Skins.DrawEdge(g, r, DrawEdgeFlags.SunkenOuter | DrawEdgeFlags.Left | DrawEdgeFlags.Right | DrawEdgeFlags.Top | DrawEdgeFlags.Bottom | DrawEdgeFlags.Fill, Skins.Colors.ButtonHighlight);
                }
                else if (pressed && ! over)
                {
                    Skins.DrawEdge(g, r, DrawEdgeFlags.RaisedOuter | DrawEdgeFlags.Left | DrawEdgeFlags.Right | DrawEdgeFlags.Top | DrawEdgeFlags.Bottom | DrawEdgeFlags.Fill, Skins.Colors.ButtonHighlight);
                }
                else if (!pressed & over)
                {
                    Skins.DrawEdge(g, r, DrawEdgeFlags.RaisedOuter | DrawEdgeFlags.Left | DrawEdgeFlags.Right | DrawEdgeFlags.Top | DrawEdgeFlags.Bottom | DrawEdgeFlags.Fill, Skins.Colors.ButtonHighlight);
                }
                else
                {
                    Skins.DrawEdge(g, r, DrawEdgeFlags.RaisedOuter | DrawEdgeFlags.Left | DrawEdgeFlags.Right | DrawEdgeFlags.Top | DrawEdgeFlags.Bottom | DrawEdgeFlags.Soft | DrawEdgeFlags.Fill);
                }

                if (focused)
                {
                    // The focus rectangle sits 2 pixels inside r.
                    Rectangle newr = r;
                    newr.Inflate(-2, -2);
                    ControlPaint.DrawFocusRectangle(g, newr);
                }
            }
            else
            {
                g.FillRectangle(new SolidBrush(Skins.Colors.ButtonFace), r);

                Rectangle newr = r;
                // DrawRectangle covers width+1 by height+1 pixels, so shrinking by one keeps the
                // outline inside r.
                newr.Width -= 1;
                newr.Height -= 1;
                g.DrawRectangle(new Pen(Skins.Colors.ButtonHighlight), newr);
            }
        }

        /// <summary>
        /// Builds a closed path with four quarter-ellipse corners, going clockwise from the
        /// top-left; corner is the arc's bounding-box size, about twice the radius. The right and
        /// bottom arcs are placed so the path ends at r.Right-1 and r.Bottom-1. For example, corner
        /// 3 with r width 20 puts the top-right arc at x 15 with width 4, reaching x 19, so a drawn
        /// outline stays inside r.
        /// </summary>
        public static GraphicsPath MakeRoundedRect( Rectangle r, int corner )
        {
            GraphicsPath path = new GraphicsPath();
            path.AddArc(r.X, r.Y, corner, corner, 180, 90);
            path.AddArc(r.Right - corner-2, r.Y, corner+1, corner, 270, 90);
            path.AddArc(r.Right - corner-2, r.Bottom - corner-2, corner+1, corner+1, 0, 90);
            path.AddArc(r.X, r.Bottom - corner-2, corner, corner+1, 90, 90);
            path.CloseFigure();
            return path;
        }

        /// <summary>
        /// Linear interpolation from a toward b: percent 0 gives a and 1 gives b. The cast
        /// truncates, so a=0, b=255 and 0.25 give 63.
        /// </summary>
        private static int ScaleInt(int a, int b, double percent)
        {
            return (int)((b - a) * percent + a);
        }
        /// <summary>
        /// Interpolates each channel, alpha included, with the same percent.
        /// </summary>
        private static Color ScaleColor(Color a, Color b, double percent)
        {
            return Color.FromArgb(
                ScaleInt(a.A, b.A, percent),
                ScaleInt(a.R, b.R, percent),
                ScaleInt(a.G, b.G, percent),
                ScaleInt(a.B, b.B, percent) );
        }

        /// <summary>
        /// Returns a tiled TextureBrush holding a two-band vertical gradient the size of r. The
        /// upper half runs from top to a color a quarter of the way to bottom, and the lower half
        /// runs from the halfway color to bottom, leaving a step in the middle. The caller owns the
        /// brush and must dispose it. A zero or negative size in r makes the Bitmap constructor
        /// throw.
        /// </summary>
        public static Brush CreateGlassBrush(Rectangle r, Color top, Color bottom)
        {
            Brush brush = null;
            
            using (Bitmap bits = new Bitmap(r.Width, r.Height))
            {
                using (Graphics big = Graphics.FromImage(bits))
                {
                    Color topcolor = ScaleColor(top, bottom, 0.25);
                    Color middlecolor = ScaleColor(top, bottom, 0.5);

                    // Both bands are laid out in bitmap coordinates from (0,0), whatever r's
                    // position.
                    Rectangle up = r;
                    up.X = 0;
                    up.Y = 0;
                    // Example: r.Height 20 gives up.Height 11 (rows 0 to 10) and down at y 9 with
                    // height 15. The lower fill starts at row 10 and runs past the bitmap, which
                    // clips it at row 19.
                    up.Height = ((r.Height + 1) / 2)+1;

                    Rectangle down = up;
                    down.Y = up.Height - 2;
                    down.Height = up.Height + 4;

                    // An angle of 90 makes each gradient run from the top of its rectangle to the
                    // bottom.
                    big.FillRectangle(new System.Drawing.Drawing2D.LinearGradientBrush(up, top, topcolor, 90.0f), up);
                    // Drawn second, so it overwrites the last row of the upper band where the two
                    // meet.
                    big.FillRectangle(new System.Drawing.Drawing2D.LinearGradientBrush(down, middlecolor, bottom, 90.0f), down.X, down.Y + 1, down.Width, down.Height);

                    brush = new TextureBrush(bits, System.Drawing.Drawing2D.WrapMode.Tile);
                }
            }

            return brush;
        }

        /// <summary>
        /// Same as the full overload with the background fill turned on.
        /// </summary>
        public static void DrawButtonEdge(Graphics g, Rectangle r, bool pressed, bool over, bool enabled, bool focused)
        {
            DrawButtonEdge( g, r, pressed, over, enabled, focused, true);
        }
        /// <summary>
        /// Rounded glass button. With background set, r is first filled with WindowBackground so
        /// the area outside the rounded corners matches the window.
        /// </summary>
        public static void DrawButtonEdge(Graphics g, Rectangle r, bool pressed, bool over, bool enabled, bool focused, bool background)
        {
            if (background)
            {
                g.FillRectangle(new SolidBrush(Skins.Colors.WindowBackground), r);
            }

            // Buttons under 20 pixels high get a corner size of 3, and taller ones get 5.
            GraphicsPath path = MakeRoundedRect(r, (r.Height < 20) ? 3: 5);
            if (enabled)
            {
                // Pressed with the pointer over it uses a dark-to-face gradient. Pressed-away and
                // hover both use highlight-to-face, and idle uses face-to-dark, so the pressed
                // look reverses the idle one.
                if (pressed & over)
                {
                    // The using block disposes the glass brush once the path is filled and
                    // outlined.
                    using (Brush brush = CreateGlassBrush(r, Skins.Colors.ControlDarkDark, Skins.Colors.ButtonFace))
                    {
                        g.FillPath(brush, path);
                        g.DrawPath(new Pen(Skins.Colors.ButtonShadow), path);
                    }
                }
                else if (pressed && !over)
                {
                    using (Brush brush = CreateGlassBrush(r, Skins.Colors.ButtonHighlight, Skins.Colors.ButtonFace))
                    {
                        g.FillPath(brush, path);
                        g.DrawPath(new Pen(Skins.Colors.ButtonShadow), path);
                    }
                }
                else if (!pressed & over)
                {
                    using (Brush brush = CreateGlassBrush(r, Skins.Colors.ButtonHighlight, Skins.Colors.ButtonFace))
                    {
                        g.FillPath(brush, path);
                        g.DrawPath(new Pen(Skins.Colors.ButtonShadow), path);
                    }
                }
                else
                {
                    using (Brush brush = CreateGlassBrush(r, Skins.Colors.ButtonFace, Skins.Colors.ControlDarkDark))
                    {
                        g.FillPath(brush, path);
                        g.DrawPath(new Pen(Skins.Colors.ButtonShadow), path);
                    }
                }

                if (focused)
                {
                    Rectangle newr = r;
                    newr.Inflate(-2, -2);
                    ControlPaint.DrawFocusRectangle(g, newr);
                }
            }
            else
            {
                // Disabled buttons get a flat ButtonFace fill with a ButtonHighlight outline and
                // no focus rectangle.
                g.FillPath(new SolidBrush(Skins.Colors.ButtonFace), path);
                g.DrawPath(new Pen(Skins.Colors.ButtonHighlight), path);
            }
         }

        /// <summary>
        /// With no style flag, DrawEdge draws no lines here and only fills all of r with
        /// ButtonHighlight. The disabled case fills with ButtonFace and adds a one-pixel
        /// ButtonHighlight border.
        /// </summary>
        public static void DrawEditEdgeAndFill(Graphics g, Rectangle r, bool enabled)
        {
            if (enabled)
            {
                Skins.DrawEdge(g, r, DrawEdgeFlags.Left | DrawEdgeFlags.Right | DrawEdgeFlags.Top | DrawEdgeFlags.Bottom | DrawEdgeFlags.Fill, Skins.Colors.ButtonHighlight);
            }
            else
            {
                g.FillRectangle(new SolidBrush(Skins.Colors.ButtonFace), r);

                Rectangle newr = r;
                newr.Width -= 1;
                newr.Height -= 1;
                g.DrawRectangle(new Pen(Skins.Colors.ButtonHighlight), newr);
            }
        }

        /// <summary>
        /// When enabled it draws one sunken ring, ButtonShadow on the left and top and
        /// ButtonHighlight on the right and bottom, with no fill. When disabled it draws two
        /// one-pixel rings, ButtonHighlight outside and ButtonFace just inside.
        /// </summary>
        public static void DrawEditEdge(Graphics g, Rectangle r, bool enabled)
        {
            if (enabled)
            {
                Skins.DrawEdge(g, r, DrawEdgeFlags.SunkenOuter | DrawEdgeFlags.Left | DrawEdgeFlags.Right | DrawEdgeFlags.Top | DrawEdgeFlags.Bottom );
            }
            else
            {
                Rectangle newr = r;
                newr.Width -= 1;
                newr.Height -= 1;
                g.DrawRectangle(new Pen(Skins.Colors.ButtonHighlight), newr);

                // Inflate(-1,-1) moves the rectangle one pixel in on every side for the second
                // ring.
                newr.Inflate(-1, -1);
                g.DrawRectangle(new Pen(Skins.Colors.ButtonFace), newr);
            }
         }

        /// <summary>
        /// Like DrawEditEdge, but when enabled it adds a ButtonHighlight ring just inside the
        /// sunken ring. For r = (0,0,10,10) the inner rectangle is (1,1,7,7), outlined on pixels 1
        /// to 8, while the sunken ring uses 0 and 9.
        /// </summary>
        public static void DrawEditEdgeAnd1(Graphics g, Rectangle r, bool enabled)
        {
            if (enabled)
            {
                Skins.DrawEdge(g, r, DrawEdgeFlags.SunkenOuter | DrawEdgeFlags.Left | DrawEdgeFlags.Right | DrawEdgeFlags.Top | DrawEdgeFlags.Bottom);

                Rectangle newr = r;
                newr.Width -= 1;
                newr.Height -= 1;
                newr.Inflate(-1, -1);
                g.DrawRectangle(new Pen(Skins.Colors.ButtonHighlight), newr);
            }
            else
            {
                Rectangle newr = r;
                newr.Width -= 1;
                newr.Height -= 1;
                g.DrawRectangle(new Pen(Skins.Colors.ButtonHighlight), newr);

                newr.Inflate(-1, -1);
                g.DrawRectangle(new Pen(Skins.Colors.ButtonFace), newr);
            }
        }

        /// <summary>
        /// Flat version with no DrawEdge call. When enabled it draws a ButtonShadow ring on all
        /// four sides with a ButtonHighlight ring inside, and when disabled it matches the other
        /// edit edges.
        /// </summary>
        public static void DrawEditEdgeAnd1Flat(Graphics g, Rectangle r, bool enabled)
        {
            if (enabled)
            {
                Rectangle newr = r;
                newr.Width -= 1;
                newr.Height -= 1;
                g.DrawRectangle(new Pen(Skins.Colors.ButtonShadow), newr);
                newr.Inflate(-1, -1);
                g.DrawRectangle(new Pen(Skins.Colors.ButtonHighlight), newr);
            }
            else
            {
                Rectangle newr = r;
                newr.Width -= 1;
                newr.Height -= 1;
                g.DrawRectangle(new Pen(Skins.Colors.ButtonHighlight), newr);

                newr.Inflate(-1, -1);
                g.DrawRectangle(new Pen(Skins.Colors.ButtonFace), newr);
            }
         }
    }
}
