/*
 * A WPF user control that lets the user shape four tone curves, one combined RGB curve and one
 * each for red, green and blue, by adding edit points that are drawn as cubic Bézier paths. Each
 * curve's points live in a static ObservableCollection whose change events call
 * UpdateCurveComponents, which rebuilds the tangent connector lines and returns the ordered
 * control points that UpdatePath turns into a PathGeometry. OnLoad seeds every empty list with the
 * start and end points declared in XAML, a double-click on a curve adds a point through AddPoint
 * and InsertPoint, and a context menu item resets a curve to its two endpoints. The grid's aspect
 * ratio chooses between a wide layout with side-by-side canvases and a stacked one, tracked in the
 * static Rsize. Edits are wrapped in UndoBlock objects on the project of the host object passed in
 * through SetVegas, and each instance holds at most one open block.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.Windows.Media;
using CalsaVel.Vegas;
using CalsaVel.RaldaVo.Skins;
using Panel = System.Windows.Controls.Panel;
using ContextMenu = System.Windows.Controls.ContextMenu;

namespace ColorGradingWindow
{
    /// <summary>
    /// Interaction logic for ColorGradingColorCurve.xaml
    /// </summary>
    public partial class ColorGradingColorCurve : UserControl
    {
        /// <summary>
        /// Host object handed in by SetVegas; it supplies the project for undo blocks and is passed
        /// on to the endpoints by AddVegasSetter and to new points in AddPoint. While it is null,
        /// StartUndoBlock opens nothing.
        /// </summary>
        private Vegas _vegas;
        /// <summary>
        /// The undo block currently open for this instance, or null; StartUndoBlock and
        /// EndUndoBlock keep it to at most one.
        /// </summary>
        private UndoBlock _undoBlock;

        /// <summary>
        /// Curve box in path coordinates: X runs from 2 to 202 and Y from 0 to 100. A reset curve
        /// starts at (2, 100) and ends at (202, 0), and because WPF's Y axis points down this is
        /// the bottom-left to top-right diagonal.
        /// </summary>
        private const int DEFAULT_MAX_Y = 100;
        private const int DEFAULT_MAX_X = 202;
        private const int DEFAULT_MIN_Y = 0;
        private const int DEFAULT_MIN_X = 2;

        /// <summary>
        /// Dependency properties so XAML can bind to them; the four visibility flags below default
        /// to true.
        /// </summary>
        public static readonly DependencyProperty ColorCurveNameProperty =
           DependencyProperty.Register("ColorCurveName", typeof(string), typeof(ColorGradingColorCurve));

        private static readonly DependencyProperty CurveColorProperty =
           DependencyProperty.Register("CurveColor", typeof(Brush), typeof(ColorGradingColorCurve));

        public static readonly DependencyProperty IsRGBCurveVisibleProperty =
           DependencyProperty.Register("IsRGBCurveVisible", typeof(bool),
           typeof(ColorGradingColorCurve), new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsRCurveVisibleProperty =
           DependencyProperty.Register("IsRCurveVisible", typeof(bool),
           typeof(ColorGradingColorCurve), new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsGCurveVisibleProperty =
           DependencyProperty.Register("IsGCurveVisible", typeof(bool),
           typeof(ColorGradingColorCurve), new UIPropertyMetadata(true));
        public static readonly DependencyProperty IsBCurveVisibleProperty =
           DependencyProperty.Register("IsBCurveVisible", typeof(bool),
           typeof(ColorGradingColorCurve), new UIPropertyMetadata(true));

        /// <summary>
        /// Tangent connector lines currently on the grid. The list is static, so every instance
        /// shares it, and UpdateCurveComponents clears and refills it on each call.
        /// </summary>
        public static List<Line> connectors = new List<Line>();

        /// <summary>
        /// Edit points of each curve, kept in X order with the start point first and the end point
        /// last; InsertPoint and NewPointGenerator depend on that order. Being static, the lists
        /// outlive a control and are shared by all instances, which is why OnLoad only seeds a list
        /// that is still empty.
        /// </summary>
        public static ObservableCollection<ColorCurvesEditPoint> points_RGB = new ObservableCollection<ColorCurvesEditPoint>();
        public static ObservableCollection<ColorCurvesEditPoint> points_R = new ObservableCollection<ColorCurvesEditPoint>();
        public static ObservableCollection<ColorCurvesEditPoint> points_G = new ObservableCollection<ColorCurvesEditPoint>();
        public static ObservableCollection<ColorCurvesEditPoint> points_B = new ObservableCollection<ColorCurvesEditPoint>();

        /// <summary>
        /// Current layout: 0 before the first size change, 1 for the wide side-by-side layout and 2
        /// for the stacked one. The canvas mouse handlers act only while it is 1.
        /// </summary>
        public static int Rsize = 0; //Responsive Grid size
        /// <summary>
        /// When true, UpdateCurveComponents neither opens nor closes an undo block, so a block
        /// opened by its caller stays in place.
        /// </summary>
        public bool SkipUndoblock { get; set; }
        public ColorGradingColorCurve()
        {
            InitializeComponent();
            SetupSkins();
            // Subscribing here makes any change to a list redraw that list's connectors;
            // AttachPointHandlers removes these before adding again, so each handler stays
            // subscribed at most once per instance.
            points_RGB.CollectionChanged += OnRGBChanged;
            points_R.CollectionChanged += OnRChanged;
            points_G.CollectionChanged += OnGChanged;
            points_B.CollectionChanged += OnBChanged;
            // Unloaded removes the handlers so the static lists stop calling into a control that
            // has left the tree, and Loaded adds them back when it returns.
            Loaded += (s, e) => AttachPointHandlers();
            Unloaded += (s, e) => DetachPointHandlers();
        }

        private void AttachPointHandlers()
        {
            // Removing before adding keeps a repeated Loaded, or the subscription made in the
            // constructor, from doubling the handlers; removing a handler that is not attached
            // does nothing.
            DetachPointHandlers();
            points_RGB.CollectionChanged += OnRGBChanged;
            points_R.CollectionChanged += OnRChanged;
            points_G.CollectionChanged += OnGChanged;
            points_B.CollectionChanged += OnBChanged;
        }

        private void DetachPointHandlers()
        {
            points_RGB.CollectionChanged -= OnRGBChanged;
            points_R.CollectionChanged -= OnRChanged;
            points_G.CollectionChanged -= OnGChanged;
            points_B.CollectionChanged -= OnBChanged;
        }

        public Brush ColorBG { get; set; } // ControlDarkDark
        public Brush ColorD { get; set; } // ControlDark
        public Brush ColorM { get; set; } // ControlLight
        public Brush ColorL { get; set; } // ControlLightLight


        public Brush ColorEdge { get; set; } // Background   
        public Brush ColorHover { get; set; } // ButtonHighlight
        public Brush ColorFocus { get; set; } // HighlightText

        public Brush ColorText { get; set; } // ButtonText
        public Brush ColorTextGrey { get; set; } // GrayText        


        /// <summary>
        /// Converts a System.Drawing colour from the skin into a WPF colour, keeping alpha and all
        /// three channels.
        /// </summary>
        private Color GetWPFColor(System.Drawing.Color color)
        {
            return Color.FromArgb(color.A, color.R, color.G, color.B);
        }

        /// <summary>
        /// Builds one solid brush per skin colour from the current skin values; it runs once from
        /// the constructor.
        /// </summary>
        public void SetupSkins()
        {

            ColorBG = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlDarkDark));
            ColorD = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlDark));
            ColorM = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlLight));
            ColorL = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlLightLight));

            ColorEdge = new SolidColorBrush(GetWPFColor(Skins.Colors.Background));
            ColorHover = new SolidColorBrush(GetWPFColor(Skins.Colors.ButtonHighlight));
            ColorFocus = new SolidColorBrush(GetWPFColor(Skins.Colors.HighlightText));

            ColorText = new SolidColorBrush(GetWPFColor(Skins.Colors.ButtonText));
            ColorTextGrey = new SolidColorBrush(GetWPFColor(Skins.Colors.GrayText));
        }

        /// <summary>
        /// Chooses a layout from the grid's aspect ratio and moves the four curve paths and their
        /// endpoints. For example an 800 by 150 grid has 800 &gt; 600 and gets the wide layout,
        /// with RGB, R, G and B in columns 0, 2, 4 and 6; a 500 by 150 grid gets the stacked
        /// layout, where all curves sit in column 0 spanning 7 columns over the RGB canvas.
        /// </summary>
        private void m_ColorCurves_Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {           
            double h = (sender as Grid).ActualHeight;
            double w = (sender as Grid).ActualWidth;

            // The two tests are complementary, so exactly one of the two branches applies on each
            // call.
            if (w > (h * 4))                                                // Wide case
            {
                // The Rsize check makes the rearrangement run only when the layout switches, not
                // on every size change.
                if (Rsize != 1)
                {
                    Grid.SetColumnSpan(m_Canvas_RGB, 1);
                    m_Canvas_R.Visibility = System.Windows.Visibility.Visible;
                    m_Canvas_G.Visibility = System.Windows.Visibility.Visible;
                    m_Canvas_B.Visibility = System.Windows.Visibility.Visible;

                    Grid.SetColumn(m_ColorCurve_RGB, 0);
                    Grid.SetColumn(m_StartPoint_RGB, 0);
                    Grid.SetColumn(m_EndPoint_RGB, 0);

                    Grid.SetColumn(m_ColorCurve_R, 2);
                    Grid.SetColumn(m_StartPoint_R, 2);
                    Grid.SetColumn(m_EndPoint_R, 2);

                    Grid.SetColumn(m_ColorCurve_G, 4);
                    Grid.SetColumn(m_StartPoint_G, 4);
                    Grid.SetColumn(m_EndPoint_G, 4);

                    Grid.SetColumn(m_ColorCurve_B, 6);
                    Grid.SetColumn(m_StartPoint_B, 6);
                    Grid.SetColumn(m_EndPoint_B, 6);


                    Grid.SetColumnSpan(m_ColorCurve_RGB, 1);
                    Grid.SetColumnSpan(m_StartPoint_RGB, 1);
                    Grid.SetColumnSpan(m_EndPoint_RGB, 1);

                    Grid.SetColumnSpan(m_ColorCurve_R, 1);
                    Grid.SetColumnSpan(m_StartPoint_R, 1);
                    Grid.SetColumnSpan(m_EndPoint_R, 1);

                    Grid.SetColumnSpan(m_ColorCurve_G, 1);
                    Grid.SetColumnSpan(m_StartPoint_G, 1);
                    Grid.SetColumnSpan(m_EndPoint_G, 1);

                    Grid.SetColumnSpan(m_ColorCurve_B, 1);
                    Grid.SetColumnSpan(m_StartPoint_B, 1);
                    Grid.SetColumnSpan(m_EndPoint_B, 1);

                    // Edit points are separate grid children, so they must follow their path into
                    // its new column and span.
                    SetEditpointColumns();

                    Rsize = 1;
                }
            }

            if (w <= (h * 4))                                               // Thin Rooms
            {
                if (Rsize != 2)
                {
                    Grid.SetColumnSpan(m_Canvas_RGB, 7);
                    // Hidden rather than Collapsed keeps these canvases' layout slots while the
                    // RGB canvas spans across all seven columns.
                    m_Canvas_R.Visibility = System.Windows.Visibility.Hidden;
                    m_Canvas_G.Visibility = System.Windows.Visibility.Hidden;
                    m_Canvas_B.Visibility = System.Windows.Visibility.Hidden;

                    Grid.SetColumn(m_ColorCurve_RGB, 0);
                    Grid.SetColumn(m_StartPoint_RGB, 0);
                    Grid.SetColumn(m_EndPoint_RGB, 0);

                    Grid.SetColumn(m_ColorCurve_R, 0);
                    Grid.SetColumn(m_StartPoint_R, 0);
                    Grid.SetColumn(m_EndPoint_R, 0);

                    Grid.SetColumn(m_ColorCurve_G, 0);
                    Grid.SetColumn(m_StartPoint_G, 0);
                    Grid.SetColumn(m_EndPoint_G, 0);

                    Grid.SetColumn(m_ColorCurve_B, 0);
                    Grid.SetColumn(m_StartPoint_B, 0);
                    Grid.SetColumn(m_EndPoint_B, 0);


                    Grid.SetColumnSpan(m_ColorCurve_RGB, 7);
                    Grid.SetColumnSpan(m_StartPoint_RGB, 7);
                    Grid.SetColumnSpan(m_EndPoint_RGB, 7);

                    Grid.SetColumnSpan(m_ColorCurve_R, 7);
                    Grid.SetColumnSpan(m_StartPoint_R, 7);
                    Grid.SetColumnSpan(m_EndPoint_R, 7);

                    Grid.SetColumnSpan(m_ColorCurve_G, 7);
                    Grid.SetColumnSpan(m_StartPoint_G, 7);
                    Grid.SetColumnSpan(m_EndPoint_G, 7);

                    Grid.SetColumnSpan(m_ColorCurve_B, 7);
                    Grid.SetColumnSpan(m_StartPoint_B, 7);
                    Grid.SetColumnSpan(m_EndPoint_B, 7);

                    SetEditpointColumns();

                    Rsize = 2;
                }
            }
        }

        /// <summary>
        /// Moves each list's edit points to the column and span of their curve, then resets point
        /// visibility and redraws connectors for all four lists.
        /// </summary>
        public void SetEditpointColumns()
        {
            foreach (ColorCurvesEditPoint point in points_RGB)
            {
                // The suffix test matches names AddPoint and NewPointGenerator give, such as
                // point_RGB, and also the endpoint names, such as m_StartPoint_RGB.
                if (point.Name.Contains("_RGB"))
                {
                    Grid.SetColumn(point, Grid.GetColumn(m_ColorCurve_RGB));
                    Grid.SetColumnSpan(point, Grid.GetColumnSpan(m_ColorCurve_RGB));
                }
            }

            foreach (ColorCurvesEditPoint point in points_R)
            {
                if (point.Name.Contains("_R"))
                {
                    Grid.SetColumn(point, Grid.GetColumn(m_ColorCurve_R));
                    Grid.SetColumnSpan(point, Grid.GetColumnSpan(m_ColorCurve_R));
                }
            }

            foreach (ColorCurvesEditPoint point in points_G)
            {
                if (point.Name.Contains("_G"))
                {
                    Grid.SetColumn(point, Grid.GetColumn(m_ColorCurve_G));
                    Grid.SetColumnSpan(point, Grid.GetColumnSpan(m_ColorCurve_G));
                }
            }

            foreach (ColorCurvesEditPoint point in points_B)
            {
                if (point.Name.Contains("_B"))
                {
                    Grid.SetColumn(point, Grid.GetColumn(m_ColorCurve_B));
                    Grid.SetColumnSpan(point, Grid.GetColumnSpan(m_ColorCurve_B));
                }
            }

            // Each ShowEditPoints call hides the points of every other list, so after this
            // sequence only the RGB points stay visible.
            ShowEditPoints(points_B);                                   //Z Control on over lay.
            ShowEditPoints(points_G);
            ShowEditPoints(points_R);
            ShowEditPoints(points_RGB);

            // Each UpdateCurveComponents call clears the shared connector list first, so the lines
            // left on the grid are those of the last list passed, here the blue one.
            UpdateCurveComponents(points_RGB);
            UpdateCurveComponents(points_R);
            UpdateCurveComponents(points_G);
            UpdateCurveComponents(points_B);           
        }

        /// <summary>
        /// Passes the stored host object to the eight endpoint controls declared in XAML; it must
        /// run after SetVegas, or they receive null.
        /// </summary>
        public void AddVegasSetter()
        {
            m_StartPoint_RGB.SetVegas(_vegas);
            m_EndPoint_RGB.SetVegas(_vegas);
            m_StartPoint_R.SetVegas(_vegas);
            m_EndPoint_R.SetVegas(_vegas);
            m_StartPoint_G.SetVegas(_vegas);
            m_EndPoint_G.SetVegas(_vegas);
            m_StartPoint_B.SetVegas(_vegas);
            m_EndPoint_B.SetVegas(_vegas);
        }

        /// <summary>
        /// Stores the host object only; the endpoints do not get it until AddVegasSetter runs.
        /// </summary>
        internal void SetVegas(Vegas vegas) { _vegas = vegas; }

        public string ColorCurveName
        {
            get { return GetValue(ColorCurveNameProperty) as string; }
            set { SetValue(ColorCurveNameProperty, value); }
        }

        public Brush CurveColor
        {
            get { return (Brush)GetValue(CurveColorProperty); }
            set { SetValue(CurveColorProperty, value); }
        }

        public bool IsRGBCurveVisible
        {
            get { return (bool)GetValue(IsRGBCurveVisibleProperty); }
            set { SetValue(IsRGBCurveVisibleProperty, value); }
        }

        public bool IsRCurveVisible
        {
            get { return (bool)GetValue(IsRCurveVisibleProperty); }
            set { SetValue(IsRCurveVisibleProperty, value); }
        }

        public bool IsGCurveVisible
        {
            get { return (bool)GetValue(IsGCurveVisibleProperty); }
            set { SetValue(IsGCurveVisibleProperty, value); }
        }

        public bool IsBCurveVisible
        {
            get { return (bool)GetValue(IsBCurveVisibleProperty); }
            set { SetValue(IsBCurveVisibleProperty, value); }
        }

        
        /// <summary>
        /// Adds an edit point at a click position on one curve's path inside an undo block. The
        /// point is placed and ordered into its list by InsertPoint, and only if that succeeds does
        /// it get tangents, size, colour, Z order, a visibility binding and a grid slot before it
        /// joins the grid and all four curves are redrawn.
        /// </summary>
        public void AddPoint(double X, double Y, Path path)
        {
            //Admin
            StartUndoBlock();
            //Insert List
            ColorCurvesEditPoint point = new ColorCurvesEditPoint();
            point.SetVegas(_vegas);

            bool checker = true;
            point.HorizontalAlignment = HorizontalAlignment.Left;
            point.VerticalAlignment = VerticalAlignment.Top;
            point.Margin = new Thickness(-4, -2, 0, 0);
            // X is shifted by 2, the same offset as DEFAULT_MIN_X, so a click at path X 98 gives a
            // point at X 100.
            point.m_CenterPointTranslation.X = X + 2;
            point.m_CenterPointTranslation.Y = Y;


            // InsertPoint compares CenterPoint_X, so it must be set from the translation before
            // insertion.
            point.CenterPoint_X = point.m_CenterPointTranslation.X;
            point.CenterPoint_Y = point.m_CenterPointTranslation.Y;

            //b) Tangent
            point.ResetTangentPoints(false, false);

            // 'm_ColorCurve' is 12 characters, so for the path m_ColorCurve_RGB this yields the
            // name point_RGB, which SetEditpointColumns matches on.
            point.Name = "point" + path.Name.Substring(12);
            // Selects the list by the path's name; the four cases mirror the four curve path
            // fields.
            switch (path.Name)
            {
                case "m_ColorCurve_RGB":
                    checker = InsertPoint(point, points_RGB);
                    break;
                case "m_ColorCurve_R":
                    checker = InsertPoint(point, points_R);
                    break;
                case "m_ColorCurve_G":
                    checker = InsertPoint(point, points_G);
                    break;
                case "m_ColorCurve_B":
                    checker = InsertPoint(point, points_B);
                    break;
            }

            // checker is false when the click fell within 4 units of a neighbour; the point is
            // then dropped and only the undo block is closed.
            if (checker)
            {
                //c) Calculate TangentPoint based on neighbours
                point.ResetTangentPoints(false, false);
                // Tangents are recomputed now that the point has neighbours in its list; the
                // earlier reset ran before insertion.
                point.TangentPoints_Calculate();

                point.IsStartOrEndPoint = false;
                point.SetupStartOrEndPointContextMenu();

                // The 6 by 6 size and Z index 6 put the point above connector lines, which use 5,
                // and above the selected curve, which IncreaseZIndex raises to 4.
                point.Height = 6;
                point.Width = 6;

                //3) Colors
                point.CenterPointColor = point.CenterPoint.Fill = path.Stroke;

                //4) ZIndex
                Panel.SetZIndex(point, 6);

                //5) Bindinds
                var multiBind = new System.Windows.Data.Binding();
                // Binding the point's Visibility to its path's means hiding a curve also hides its
                // edit points.
                multiBind.Source = path;
                multiBind.Path = new System.Windows.PropertyPath(UserControl.VisibilityProperty);
                System.Windows.Data.BindingOperations.SetBinding(point, UserControl.VisibilityProperty, multiBind);

                //6) Grid Child
                Grid.SetColumn(point, Grid.GetColumn(path));
                // Sharing the path's column and span keeps the point in the same coordinate space
                // as its curve in either layout.
                Grid.SetColumnSpan(point, Grid.GetColumnSpan(path));

                m_ColorCurves.Children.Add(point);

                // All four lists are redrawn, which clears and rebuilds the shared connector
                // lines.
                UpdateCurveComponents(points_RGB);
                UpdateCurveComponents(points_R);
                UpdateCurveComponents(points_G);
                UpdateCurveComponents(points_B);
            }
            // Closes whichever undo block is open at this point, including when the point was
            // rejected.
            EndUndoBlock();
        }

        /// <summary>
        /// Inserts the point between the first pair of neighbours whose X values bracket it,
        /// keeping the list sorted by X, and needs more than 4 units of clearance on each side.
        /// With neighbours at 2 and 202, X 100 is inserted at index 1 and true is returned, while X
        /// 5 lies in the gap but not above 6, so nothing is inserted and false is returned.
        /// </summary>
        public bool InsertPoint(ColorCurvesEditPoint point, ObservableCollection<ColorCurvesEditPoint> pointList)
        {
            bool checker = true;
            // Walks adjacent pairs only, so a list with fewer than two points is never changed,
            // and an X that no pair strictly brackets leaves the list unchanged.
            for (int i = 0; i < pointList.Count - 1; i++)
            {
                if (point.CenterPoint_X > pointList[i].CenterPoint_X && point.CenterPoint_X < pointList[i + 1].CenterPoint_X)
                {
                    if (point.CenterPoint_X > pointList[i].CenterPoint_X + 4 && point.CenterPoint_X < pointList[i + 1].CenterPoint_X - 4)
                    {
                        // Inserting fires CollectionChanged, so the list's handler redraws its
                        // connectors right away.
                        pointList.Insert(i + 1, point);
                    }
                    else
                    {
                        checker = false;
                    }
                    return checker;
                }
            }
            return checker;
        }

        /// <summary>
        /// Builds a point from explicit center and tangent translations and places it just before
        /// the last element of its curve's list, which is the end point. Callers must pass points
        /// in rising X order and the list must already hold its endpoints; unlike AddPoint there is
        /// no spacing check, tangent calculation or undo block.
        /// </summary>
        public void NewPointGenerator(double cx, double cy, double lx, double ly, double rx, double ry, Path path)
        {
            ColorCurvesEditPoint point = new ColorCurvesEditPoint();
            point.HorizontalAlignment = HorizontalAlignment.Left;
            point.VerticalAlignment = VerticalAlignment.Top;
            point.Margin = new Thickness(-4, -2, 0, 0);

            point.m_CenterPointTranslation.X = cx;
            point.m_CenterPointTranslation.Y = cy;
            point.m_LeftTangentPointTranslation.X = lx;
            point.m_LeftTangentPointTranslation.Y = ly;
            point.m_RightTangentPointTranslation.X = rx;
            point.m_RightTangentPointTranslation.Y = ry;

            point.SyncEditPointCenter();


            switch (path.Name)
            {
                case "m_ColorCurve_RGB":
                    point.Name = "point" + path.Name.Substring(12);
                    // Count - 1 is the end point's index, so with only the two endpoints present
                    // the new point lands at index 1 and the end point moves to 2.
                    points_RGB.Insert(points_RGB.Count - 1, point);
                    break;
                case "m_ColorCurve_R":
                    point.Name = "point" + path.Name.Substring(12);
                    points_R.Insert(points_R.Count - 1, point);
                    break;
                case "m_ColorCurve_G":
                    point.Name = "point" + path.Name.Substring(12);
                    points_G.Insert(points_G.Count - 1, point);
                    break;
                case "m_ColorCurve_B":
                    point.Name = "point" + path.Name.Substring(12);
                    points_B.Insert(points_B.Count - 1, point);
                    break;
            }

            // The remaining steps repeat AddPoint's setup: size 6, colour from the path stroke, Z
            // index 6, visibility bound to the path and the path's grid slot.
            point.IsStartOrEndPoint = false;
            point.SetupStartOrEndPointContextMenu();

            point.Height = 6;
            point.Width = 6;
            point.CenterPointColor = point.CenterPoint.Fill = path.Stroke;

            Panel.SetZIndex(point, 6);

            var multiBind = new System.Windows.Data.Binding();
            multiBind.Source = path;
            multiBind.Path = new System.Windows.PropertyPath(UserControl.VisibilityProperty);
            System.Windows.Data.BindingOperations.SetBinding(point, UserControl.VisibilityProperty, multiBind);

            Grid.SetColumn(point, Grid.GetColumn(path));
            Grid.SetColumnSpan(point, Grid.GetColumnSpan(path));

            // The list's CollectionChanged handler already redrew connectors on insert, but the
            // path geometry is only rebuilt by UpdatePath.
            m_ColorCurves.Children.Add(point);

        }

        /// <summary>
        /// Draws one purple line from a point's center to one of its tangent handles and records it
        /// in the shared connectors list so the next UpdateCurveComponents call can remove it. Its
        /// visibility follows the edit point's, and Z index 5 puts it below the points and above
        /// the curves.
        /// </summary>
        public void DrawConnectorLines(Point p1, Point p2, ColorCurvesEditPoint point)
        {
            Line TangentConnectorLine = new Line();

            TangentConnectorLine.X1 = p1.X;
            TangentConnectorLine.Y1 = p1.Y;
            TangentConnectorLine.X2 = p2.X;
            TangentConnectorLine.Y2 = p2.Y;

            var Brush = new SolidColorBrush();

            Brush.Color = Colors.Purple;
            TangentConnectorLine.StrokeThickness = 1;
            TangentConnectorLine.Stroke = Brush;

            var multiBind = new System.Windows.Data.Binding();

            multiBind.Source = point;
            multiBind.Path = new System.Windows.PropertyPath(UserControl.VisibilityProperty);
            System.Windows.Data.BindingOperations.SetBinding(TangentConnectorLine, UserControl.VisibilityProperty, multiBind);

            Panel.SetZIndex(TangentConnectorLine, 5);

            Grid.SetColumn(TangentConnectorLine, Grid.GetColumn(point));
            Grid.SetColumnSpan(TangentConnectorLine, Grid.GetColumnSpan(point));

            m_ColorCurves.Children.Add(TangentConnectorLine);
            connectors.Add(TangentConnectorLine);
        }

        /// <summary>
        /// Redraws the tangent connectors of one list and returns its Bézier control points ordered
        /// by center X. For each point the optional left tangent, the center and the optional right
        /// tangent are emitted in that order, each shifted by -1.875 in X and +0.125 in Y. For a
        /// start point at (2, 100) with only a right tangent and an end point at (202, 0) with only
        /// a left tangent, four points result, from (0.125, 100.125) to (200.125, 0.125).
        /// </summary>
        public PointCollection UpdateCurveComponents(ObservableCollection<ColorCurvesEditPoint> pointList)
        {
            // Because StartUndoBlock first ends any open block, this call would close a block
            // opened by a caller such as AddPoint; SkipUndoblock avoids that.
            if (!this.SkipUndoblock)
            {
                StartUndoBlock();
            }
            PointCollection points = new PointCollection(pointList.Count);
            List<Tuple<Point, Point, Point>> pointTriples = new List<Tuple<Point, Point, Point>>();

            // Every connector of every list is removed first, since the static list does not
            // record which curve each line belongs to.
            foreach (Line line in connectors)
            {
                m_ColorCurves.Children.Remove(line);
            }
            connectors.Clear();

            foreach (ColorCurvesEditPoint point in pointList)
            {
                // -9999 marks a tangent the point does not have; only the X value is tested later
                // to skip it.
                Point leftPoint = new Point(-9999, -9999);
                Point centerPoint = new Point(-9999, -9999);
                Point rightPoint = new Point(-9999, -9999);
                centerPoint = new Point(point.CenterPoint_X - 1.875, point.CenterPoint_Y + 0.125);

                // HasLeftPoint and HasRightPoint decide which handles get a connector line and
                // which are emitted as control points.
                if (point.HasLeftPoint == true)
                {
                    leftPoint = new Point(point.LeftTangentPoint_X - 1.875, point.LeftTangentPoint_Y + 0.125);
                    DrawConnectorLines(centerPoint, leftPoint, point);
                }
                if (point.HasRightPoint == true)
                {
                    rightPoint = new Point(point.RightTangentPoint_X - 1.875, point.RightTangentPoint_Y + 0.125);
                    DrawConnectorLines(centerPoint, rightPoint, point);
                }

                var pointTriple = Tuple.Create<Point, Point, Point>(leftPoint, centerPoint, rightPoint);
                pointTriples.Add(pointTriple);
            }
            // Sorting by center X orders the triples along the curve regardless of list order;
            // List.Sort is not stable, so points with equal X may swap.
            pointTriples.Sort(delegate (Tuple<Point, Point, Point> a, Tuple<Point, Point, Point> b)
            { return a.Item2.X.CompareTo(b.Item2.X); });

            foreach (Tuple<Point, Point, Point> pointTriple in pointTriples)
            {
                if (pointTriple.Item1.X != -9999)
                {
                    points.Add(pointTriple.Item1);
                }
                if (pointTriple.Item2.X != -9999)
                {
                    points.Add(pointTriple.Item2);
                }
                if (pointTriple.Item3.X != -9999)
                {
                    points.Add(pointTriple.Item3);
                }
            }
            if (!this.SkipUndoblock)
            {
                EndUndoBlock();
            }
            return points;
        }

        /// <summary>
        /// Seeds each empty list with its XAML start and end points: the start point's Y goes to
        /// 100 and the end point's X to 202, their tangents are reset, and the path is drawn. Lists
        /// that already hold points, which can happen because they are static, are left as they
        /// are.
        /// </summary>
        private void OnLoad(object sender, RoutedEventArgs e)
        {

            if (points_R.Count == 0)
            {
                m_StartPoint_R.m_CenterPointTranslation.Y = DEFAULT_MAX_Y;
                m_StartPoint_R.ResetTangentPoints(true, false);
                m_EndPoint_R.m_CenterPointTranslation.X = DEFAULT_MAX_X;
                m_EndPoint_R.ResetTangentPoints(true, false);
                // Each Add fires the list's CollectionChanged handler, which redraws its
                // connectors before UpdatePath builds the geometry.
                points_R.Add(m_StartPoint_R);
                points_R.Add(m_EndPoint_R);
                UpdatePath(points_R);
            }
            if (points_G.Count == 0)
            {
                m_StartPoint_G.m_CenterPointTranslation.Y = DEFAULT_MAX_Y;
                m_StartPoint_G.ResetTangentPoints(true, false);
                m_EndPoint_G.m_CenterPointTranslation.X = DEFAULT_MAX_X;
                m_EndPoint_G.ResetTangentPoints(true, false);
                points_G.Add(m_StartPoint_G);
                points_G.Add(m_EndPoint_G);
                UpdatePath(points_G);
            }
            if (points_B.Count == 0)
            {
                m_StartPoint_B.m_CenterPointTranslation.Y = DEFAULT_MAX_Y;
                m_StartPoint_B.ResetTangentPoints(true, false);
                m_EndPoint_B.m_CenterPointTranslation.X = DEFAULT_MAX_X;
                m_EndPoint_B.ResetTangentPoints(true, false);
                points_B.Add(m_StartPoint_B);
                points_B.Add(m_EndPoint_B);
                UpdatePath(points_B);
            }
            if (points_RGB.Count == 0)
            {
                m_StartPoint_RGB.m_CenterPointTranslation.Y = DEFAULT_MAX_Y;
                m_StartPoint_RGB.ResetTangentPoints(true, false);
                m_EndPoint_RGB.m_CenterPointTranslation.X = DEFAULT_MAX_X;
                m_EndPoint_RGB.ResetTangentPoints(true, false);
                points_RGB.Add(m_StartPoint_RGB);
                points_RGB.Add(m_EndPoint_RGB);
                UpdatePath(points_RGB);
            }



        }

        /// <summary>
        /// Returns true only for a two-point curve whose endpoints sit at (2, 100) and (202, 0)
        /// with the start's right tangent and the end's left tangent in their default positions. It
        /// reads indexes 0 and 1 directly, so it expects at least two points.
        /// </summary>
        public static bool IsDefaultCurve(ObservableCollection<ColorCurvesEditPoint> pointList)
        {
            if (pointList.Count > 2)
                return false;

            if (pointList[0].m_CenterPointTranslation.X != DEFAULT_MIN_X)
                return false;

            if (pointList[0].m_CenterPointTranslation.Y != DEFAULT_MAX_Y)
                return false;

            if (pointList[1].m_CenterPointTranslation.X != DEFAULT_MAX_X)
                return false;

            if (pointList[1].m_CenterPointTranslation.Y != DEFAULT_MIN_Y)
                return false;

            if (!pointList[0].IsRightTangentInDefaultPosition())
                return false;

            if (!pointList[1].IsLeftTangentInDefaultPosition())
                return false;

            return true;
        } 

        /// <summary>
        /// Rebuilds one curve's geometry: the first control point from UpdateCurveComponents
        /// becomes the figure's start and the rest form a PolyBezierSegment, which consumes them
        /// three at a time as cubic segments. The four control points of a two-point curve give the
        /// start plus one cubic segment.
        /// </summary>
        public void UpdatePath(ObservableCollection<ColorCurvesEditPoint> pointList)
        {
            PathFigure pathFigure = new PathFigure();
            PointCollection points = UpdateCurveComponents(pointList);
            if (pointList.Count > 0)
            {
                pathFigure.StartPoint = points.First();                 // Use First Item in PointCollection
                points.RemoveAt(0);                                     // Use RemoveAt to modify PointCollection.

                PolyBezierSegment bezierSegment = new PolyBezierSegment();
                bezierSegment.Points = points;

                PathSegmentCollection pathSegmentCollection = new PathSegmentCollection();
                pathSegmentCollection.Add(bezierSegment);
                pathFigure.Segments = pathSegmentCollection;

                PathFigureCollection pathFigureCollection = new PathFigureCollection();
                pathFigureCollection.Add(pathFigure);

                PathGeometry pathGeometry = new PathGeometry();
                pathGeometry.Figures = pathFigureCollection;

                // The target path is chosen by the first point's name, so only a list that starts
                // with one of the XAML start points updates a path; any other first name leaves
                // all paths unchanged.
                switch (pointList.ElementAt(0).Name)
                {
                    case "m_StartPoint_RGB":
                        m_ColorCurve_RGB.Data = pathGeometry;
                        break;
                    case "m_StartPoint_R":
                        m_ColorCurve_R.Data = pathGeometry;
                        break;
                    case "m_StartPoint_G":
                        m_ColorCurve_G.Data = pathGeometry;
                        break;
                    case "m_StartPoint_B":
                        m_ColorCurve_B.Data = pathGeometry;
                        break;
                }
            }

        }

        /// <summary>
        /// Context-menu handler that resets the curve the menu was opened on: interior points are
        /// removed from both the grid and the list, and the start goes to (2, 100) and the end to
        /// (202, 0) with reset tangents. The sender must be a MenuItem directly inside a
        /// ContextMenu whose placement target is one of the curve paths.
        /// </summary>
        public void ResetCurve_Click(object sender, RoutedEventArgs e)
        {
            StartUndoBlock();
            MenuItem item = sender as MenuItem;
            ContextMenu parentNode = item.Parent as ContextMenu;
            Path path = parentNode.PlacementTarget as Path;

            switch (path.Name)
            {
                case "m_ColorCurve_RGB":
                    // Removing at index 1 repeatedly deletes every point between the endpoints;
                    // each RemoveAt fires the list's handler, which redraws connectors.
                    while (points_RGB.Count > 2)
                    {
                        m_ColorCurves.Children.Remove(points_RGB[1]);
                        points_RGB.RemoveAt(1);
                    }
                    points_RGB[0].m_CenterPointTranslation.X = DEFAULT_MIN_X;
                    points_RGB[0].m_CenterPointTranslation.Y = DEFAULT_MAX_Y;
                    points_RGB[0].ResetTangentPoints(false, false);
                    points_RGB[1].m_CenterPointTranslation.X = DEFAULT_MAX_X;
                    points_RGB[1].m_CenterPointTranslation.Y = DEFAULT_MIN_Y;
                    points_RGB[1].ResetTangentPoints(false, false);
                    UpdateCurveComponents(points_RGB);
                    break;
                case "m_ColorCurve_R":
                    while (points_R.Count > 2)
                    {
                        m_ColorCurves.Children.Remove(points_R[1]);
                        points_R.RemoveAt(1);
                    }
                    points_R[0].m_CenterPointTranslation.X = DEFAULT_MIN_X;
                    points_R[0].m_CenterPointTranslation.Y = DEFAULT_MAX_Y;
                    points_R[0].ResetTangentPoints(false, false);
                    points_R[1].m_CenterPointTranslation.X = DEFAULT_MAX_X;
                    points_R[1].m_CenterPointTranslation.Y = DEFAULT_MIN_Y;
                    points_R[1].ResetTangentPoints(false, false);
                    UpdateCurveComponents(points_R);
                    break;
                case "m_ColorCurve_G":
                    while (points_G.Count > 2)
                    {
                        m_ColorCurves.Children.Remove(points_G[1]);
                        points_G.RemoveAt(1);
                    }
                    points_G[0].m_CenterPointTranslation.X = DEFAULT_MIN_X;
                    points_G[0].m_CenterPointTranslation.Y = DEFAULT_MAX_Y;
                    points_G[0].ResetTangentPoints(false, false);
                    points_G[1].m_CenterPointTranslation.X = DEFAULT_MAX_X;
                    points_G[1].m_CenterPointTranslation.Y = DEFAULT_MIN_Y;
                    points_G[1].ResetTangentPoints(false, false);
                    UpdateCurveComponents(points_G);
                    break;
                case "m_ColorCurve_B":
                    while (points_B.Count > 2)
                    {
                        m_ColorCurves.Children.Remove(points_B[1]);
                        points_B.RemoveAt(1);
                    }
                    points_B[0].m_CenterPointTranslation.X = DEFAULT_MIN_X;
                    points_B[0].m_CenterPointTranslation.Y = DEFAULT_MAX_Y;
                    points_B[0].ResetTangentPoints(false, false);
                    points_B[1].m_CenterPointTranslation.X = DEFAULT_MAX_X;
                    points_B[1].m_CenterPointTranslation.Y = DEFAULT_MIN_Y;
                    points_B[1].ResetTangentPoints(false, false);
                    UpdateCurveComponents(points_B);
                    break;

            }
            EndUndoBlock();
        }

        /// <summary>
        /// Clicking a curve's own canvas selects it only in the wide layout, where each curve has a
        /// separate canvas: the curve is raised and its points become the only visible ones.
        /// </summary>
        private void ColorCurveCanvas_RGB_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Rsize == 1)
            {
                Path path = m_ColorCurve_RGB;
                IncreaseZIndex(path);
                if (path != null)
                {
                    ShowEditPoints(points_RGB);
                    UpdateCurveComponents(points_RGB);
                }
            }
        }

        private void ColorCurveCanvas_R_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Rsize == 1)
            {
                Path path = m_ColorCurve_R;
                IncreaseZIndex(path);
                if (path != null)
                {
                    ShowEditPoints(points_R);
                    UpdateCurveComponents(points_R);
                }
            }
        }

        private void ColorCurveCanvas_G_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Rsize == 1)
            {
                Path path = m_ColorCurve_G;
                IncreaseZIndex(path);
                if (path != null)
                {
                    ShowEditPoints(points_G);
                    UpdateCurveComponents(points_G);
                }
            }


        }

        private void ColorCurveCanvas_B_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Rsize == 1) { 
                Path path = m_ColorCurve_B;
                 IncreaseZIndex(path);
                 if (path != null)
                {
                    ShowEditPoints(points_B);
                    UpdateCurveComponents(points_B);
                }
            }


        }

        /// <summary>
        /// Handles a mouse press on a curve path: the path is raised above the others, a left
        /// double-click adds a point at the cursor, and the clicked curve's points are shown and
        /// redrawn. The handler opens its own undo block, but the nested AddPoint and
        /// UpdateCurveComponents calls end and reopen the block as they start their own.
        /// </summary>
        private void ColorCurvePath_MouseDown(object sender, MouseButtonEventArgs e)
        {
            StartUndoBlock();

            Path path = sender as Path;
            IncreaseZIndex(path); //right clicks

            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                // The position is taken relative to the path, the same space the curve's points
                // use.
                var pos = e.GetPosition(path);
                AddPoint(pos.X, pos.Y, path);
            }
            if (path != null)
            {
                switch (path.Name)
                {
                    case "m_ColorCurve_RGB":
                        ShowEditPoints(points_RGB);
                        UpdateCurveComponents(points_RGB);
                        break;
                    case "m_ColorCurve_R":
                        ShowEditPoints(points_R);
                        UpdateCurveComponents(points_R);
                        break;
                    case "m_ColorCurve_G":
                        ShowEditPoints(points_G);
                        UpdateCurveComponents(points_G);
                        break;
                    case "m_ColorCurve_B":
                        ShowEditPoints(points_B);
                        UpdateCurveComponents(points_B);
                        break;
                }
            }
            EndUndoBlock();
        }

        /// <summary>
        /// Makes the points of the given list visible and hides those of the other three; lists are
        /// matched by reference, so passing any other collection hides every point.
        /// </summary>
        public static void ShowEditPoints(ObservableCollection<ColorCurvesEditPoint> show)
        {
            foreach (ColorCurvesEditPoint editpoint in points_RGB)
            {
                editpoint.Visibility = points_RGB == show ? Visibility.Visible : Visibility.Hidden;
            }
            foreach (ColorCurvesEditPoint editpoint in points_R)
            {
                editpoint.Visibility = points_R == show ? Visibility.Visible : Visibility.Hidden;
            }
            foreach (ColorCurvesEditPoint editpoint in points_G)
            {
                editpoint.Visibility = points_G == show ? Visibility.Visible : Visibility.Hidden;
            }
            foreach (ColorCurvesEditPoint editpoint in points_B)
            {
                editpoint.Visibility = points_B == show ? Visibility.Visible : Visibility.Hidden;
            }
        }

        /// <summary>
        /// Drops all four curves to Z index 1 and raises the given one to 4, which stays below
        /// connectors at 5 and points at 6.
        /// </summary>
        public void IncreaseZIndex(Path path)
        {
            Panel.SetZIndex(m_ColorCurve_RGB, 1);
            Panel.SetZIndex(m_ColorCurve_R, 1);
            Panel.SetZIndex(m_ColorCurve_G, 1);
            Panel.SetZIndex(m_ColorCurve_B, 1);
            Panel.SetZIndex(path, 4);
        }

        /// <summary>
        /// Each list change redraws that list's connectors only; the path geometry is not rebuilt
        /// here.
        /// </summary>
        private void OnRGBChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateCurveComponents(points_RGB);
        }
        private void OnRChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateCurveComponents(points_R);
        }
        private void OnGChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateCurveComponents(points_G);
        }
        private void OnBChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateCurveComponents(points_B);
        }


        /// <summary>
        /// Opens a new undo block for the project, first closing any block still open so at most
        /// one is held. Nothing is opened while the host object or its main window is missing or
        /// while ColorGradingPanel.CheckIsControlUsed returns false.
        /// </summary>
        internal void StartUndoBlock()
        {
            EndUndoBlock();
            if (this._vegas != null && this._vegas.MainWindow != null && ColorGradingPanel.CheckIsControlUsed())
            {
                this._undoBlock = new UndoBlock(this._vegas.Project, Vegas.LRZ("ColorGradingWindow.ColorWheel.ColorCurves"));
            }
        }
        /// <summary>
        /// Disposes the held block and clears the field, so a second call does nothing.
        /// </summary>
        internal void EndUndoBlock()
        {
            if (this._undoBlock != null)
            {
                this._undoBlock.Dispose();
                this._undoBlock = null;
            }
        }


        /// <summary>
        /// Returns the host object set by SetVegas, or null before it has been called.
        /// </summary>
        public CalsaVel.Vegas.Vegas GetVegas()
        {
            return this._vegas;
        }

    }
}
