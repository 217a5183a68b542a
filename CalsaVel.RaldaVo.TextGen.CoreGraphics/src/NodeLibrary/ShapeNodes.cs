using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.NodeLibrary
{
    /// <summary>Fill and stroke of a shape; a colour with alpha 0 (e.g. Color.Empty) draws nothing.</summary>
    public class ShapeNodeStyle
    {
        public ShapeNodeStyle()
        {
        }

        public ShapeNodeStyle(Color fill, Color stroke, float strokeWidth)
        {
            Fill = fill;
            Stroke = stroke;
            StrokeWidth = strokeWidth;
        }

        public Color Fill { get; set; }
        public Color Stroke { get; set; }
        public float StrokeWidth { get; set; }
    }

    /// <summary>
    /// A shape drawn antialiased into a PArgb32bpp image through a transform from node space to pixels.
    /// </summary>
    public class ShapeNode
    {
        public bool Visible { get; set; }
        public ShapeNodeStyle Style { get; set; }

        /// <summary>The outline in node space, or null when the shape has none to draw.</summary>
        protected virtual GraphicsPath CreatePath()
        {
            return null;
        }

        public void DrawTo(ImageLock image, Matrix2D transform)
        {
            if (!Visible || Style == null)
                return;
            using (GraphicsPath path = CreatePath())
            {
                if (path == null)
                    return;
                using (var bitmap = new Bitmap(image.Width, image.Height, image.Stride, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, image.Scan0))
                using (var g = Graphics.FromImage(bitmap))
                using (var matrix = transform.ToMatrix())
                {
                    g.SmoothingMode = SmoothingMode.AntiAlias;
                    path.Transform(matrix);
                    if (Style.Fill.A > 0)
                        using (var brush = new SolidBrush(Style.Fill))
                            g.FillPath(brush, path);
                    if (Style.Stroke.A > 0 && Style.StrokeWidth > 0)
                        using (var pen = new Pen(Style.Stroke, Style.StrokeWidth))
                            g.DrawPath(pen, path);
                }
            }
        }
    }

    /// <summary>A rectangle with corners rounded by XRadius and YRadius (node units).</summary>
    public class RectangleNode : ShapeNode
    {
        public RectangleF RectangleF { get; set; }
        public float XRadius { get; set; }
        public float YRadius { get; set; }

        protected override GraphicsPath CreatePath()
        {
            RectangleF r = RectangleF;
            var path = new GraphicsPath();
            float rx = Math.Min(XRadius, r.Width / 2), ry = Math.Min(YRadius, r.Height / 2);
            if (rx <= 0 || ry <= 0)
            {
                path.AddRectangle(r);
                return path;
            }
            path.AddArc(r.Left, r.Top, 2 * rx, 2 * ry, 180, 90);
            path.AddArc(r.Right - 2 * rx, r.Top, 2 * rx, 2 * ry, 270, 90);
            path.AddArc(r.Right - 2 * rx, r.Bottom - 2 * ry, 2 * rx, 2 * ry, 0, 90);
            path.AddArc(r.Left, r.Bottom - 2 * ry, 2 * rx, 2 * ry, 90, 90);
            path.CloseFigure();
            return path;
        }
    }

    /// <summary>The ellipse inside RectangleF.</summary>
    public class EllipseNode : ShapeNode
    {
        public RectangleF RectangleF { get; set; }

        protected override GraphicsPath CreatePath()
        {
            var path = new GraphicsPath();
            path.AddEllipse(RectangleF);
            return path;
        }
    }

    /// <summary>A shape given as SVG path data (as built by the star shape).</summary>
    public class PathNode : ShapeNode
    {
        public string SVGFormattedPath { get; set; }
    }
}
