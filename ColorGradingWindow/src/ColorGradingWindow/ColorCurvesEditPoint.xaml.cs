/*
 * Implements one draggable point of a channel's color curve: a center handle and two tangent
 * handles whose positions live in translate transforms and are mirrored into dependency
 * properties. Mouse handlers move the center inside a box 2 to 202 wide and 0 to 100 high, keep a
 * dragged center at least 4 units from its neighbors, and rescale this point's handles and the
 * neighbors' facing handles so their slopes survive the move. The owning channel list is one of
 * four static collections on ColorGradingColorCurve, chosen by list membership or by whether the
 * control's Name contains "_RGB", "_R", "_G" or "_B". After a transform changes,
 * SyncEditPointCenter must run so neighbors and the exporter see the new values, and
 * UpdateActiveCurve then redraws the path and rewrites that channel's command strings on
 * ColorGradingPanel. Edits are wrapped in undo blocks on the project, with at most one open per
 * control.
 */
using CalsaVel.Vegas;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using WPF = System.Windows.Controls;

namespace ColorGradingWindow
{
    public partial class ColorCurvesEditPoint : UserControl
    {
        /// <summary>
        /// Calls SetupStartOrEndPointContextMenu after InitializeComponent, since the menu items it
        /// toggles are only assigned once the markup is loaded; the flag it reads is whatever
        /// IsStartOrEndPoint holds at that moment, true by its registered default.
        /// </summary>
        public ColorCurvesEditPoint()
        {
            InitializeComponent();
            SetupStartOrEndPointContextMenu();
        }

        /// <summary>
        /// Object whose Project receives undo blocks; besides SetVegas, both mouse-down handlers
        /// reload it from the parent curve, so the menu handlers open undo blocks only if one of
        /// those has already run.
        /// </summary>
        private Vegas _vegas = null;
        /// <summary>
        /// The single undo block this control may have open, or null; StartUndoBlock closes it
        /// before opening a new one and EndUndoBlock disposes and clears it, so blocks never nest
        /// within one control.
        /// </summary>
        private UndoBlock _undoBlock;

        internal void SetVegas(Vegas vegas)
        {
            _vegas = vegas;
        }

        public Brush CenterPointColor
        {
            get { return (Brush)GetValue(CenterPointColorProperty); }
            set { SetValue(CenterPointColorProperty, value); }
        }
        private readonly static DependencyProperty CenterPointColorProperty = DependencyProperty.Register("CenterPointColor", typeof(Brush), typeof(ColorCurvesEditPoint));

        public Brush TangentPointColor
        {
            get { return (Brush)GetValue(TangentPointColorProperty); }
            set { SetValue(TangentPointColorProperty, value); }
        }
        private readonly static DependencyProperty TangentPointColorProperty = DependencyProperty.Register("TangentPointColor", typeof(Brush), typeof(ColorCurvesEditPoint));

        /// <summary>
        /// Mirrors of the handle transforms, set in this class only by SyncEditPointCenter;
        /// neighbor points, TangentPoints_Calculate and CoordinatesToCommandConvertor read these
        /// mirrors, so a transform change is invisible to them until a sync runs.
        /// </summary>
        public static readonly DependencyProperty CenterPointXProperty = DependencyProperty.Register("CenterPoint_X", typeof(Double), typeof(ColorCurvesEditPoint), new PropertyMetadata(default(Double)));
        public Double CenterPoint_X { get { return (Double)GetValue(CenterPointXProperty); } set { SetValue(CenterPointXProperty, value); } }

        public static readonly DependencyProperty CenterPointYProperty = DependencyProperty.Register("CenterPoint_Y", typeof(Double), typeof(ColorCurvesEditPoint), new PropertyMetadata(default(Double)));
        public Double CenterPoint_Y { get { return (Double)GetValue(CenterPointYProperty); } set { SetValue(CenterPointYProperty, value); } }

        /// <summary>
        /// Left and right tangent handle positions, mirrored the same way from
        /// m_LeftTangentPointTranslation and m_RightTangentPointTranslation, in the same
        /// coordinates as the center.
        /// </summary>
        public static readonly DependencyProperty LeftTangentPointXProperty = DependencyProperty.Register("LeftTangentPoint_X", typeof(Double), typeof(ColorCurvesEditPoint), new PropertyMetadata(default(Double)));
        public Double LeftTangentPoint_X { get { return (Double)GetValue(LeftTangentPointXProperty); } set { SetValue(LeftTangentPointXProperty, value); } }
        public static readonly DependencyProperty LeftTangentPointYProperty = DependencyProperty.Register("LeftTangentPoint_Y", typeof(Double), typeof(ColorCurvesEditPoint), new PropertyMetadata(default(Double)));
        public Double LeftTangentPoint_Y { get { return (Double)GetValue(LeftTangentPointYProperty); } set { SetValue(LeftTangentPointYProperty, value); } }

        public static readonly DependencyProperty RightTangentPointXProperty = DependencyProperty.Register("RightTangentPoint_X", typeof(Double), typeof(ColorCurvesEditPoint), new PropertyMetadata(default(Double)));
        public Double RightTangentPoint_X { get { return (Double)GetValue(RightTangentPointXProperty); } set { SetValue(RightTangentPointXProperty, value); } }
        public static readonly DependencyProperty RightTangentPointYProperty = DependencyProperty.Register("RightTangentPoint_Y", typeof(Double), typeof(ColorCurvesEditPoint), new PropertyMetadata(default(Double)));
        public Double RightTangentPoint_Y { get { return (Double)GetValue(RightTangentPointYProperty); } set { SetValue(RightTangentPointYProperty, value); } }

        /// <summary>
        /// True by default: a start or end point keeps its X fixed while dragging, clamps Y to
        /// 0..100 instead of rejecting it, and gets its delete and tangent-lock menu items
        /// disabled; an interior point needs it false for the neighbor clamps to apply.
        /// </summary>
        public static readonly DependencyProperty IsStartOrEndPointProperty = DependencyProperty.Register("IsStartOrEndPoint", typeof(Boolean), typeof(ColorCurvesEditPoint), new UIPropertyMetadata(true));
        public Boolean IsStartOrEndPoint { get { return (Boolean)GetValue(IsStartOrEndPointProperty); } set { SetValue(IsStartOrEndPointProperty, value); } }

        /// <summary>
        /// True by default; while set, dragging one tangent handle re-aims the other handle's Y
        /// through the center so both stay on one line, and switching it back on resets the
        /// handles.
        /// </summary>
        public static readonly DependencyProperty IsTangentLockedProperty = DependencyProperty.Register("IsTangentLocked", typeof(Boolean), typeof(ColorCurvesEditPoint), new UIPropertyMetadata(true));
        public Boolean IsTangentLocked { get { return (Boolean)GetValue(IsTangentLockedProperty); } set { SetValue(IsTangentLockedProperty, value); } }

        public static readonly DependencyProperty HasLeftPointProperty = DependencyProperty.Register("HasLeftPoint", typeof(Boolean), typeof(ColorCurvesEditPoint), new UIPropertyMetadata(true));
        public Boolean HasLeftPoint { get { return (Boolean)GetValue(HasLeftPointProperty); } set { SetValue(HasLeftPointProperty, value); } }

        public static readonly DependencyProperty HasRightPointProperty = DependencyProperty.Register("HasRightPoint", typeof(Boolean), typeof(ColorCurvesEditPoint), new UIPropertyMetadata(true));
        public Boolean HasRightPoint { get { return (Boolean)GetValue(HasRightPointProperty); } set { SetValue(HasRightPointProperty, value); } }

        /// <summary>
        /// Copies alpha, red, green and blue unchanged from a System.Drawing color into a WPF
        /// color.
        /// </summary>
        private System.Windows.Media.Color GetWPFColor(System.Drawing.Color c)
        {
            return System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        /// <summary>
        /// Plain auto-properties rather than dependency properties, so setting them raises no
        /// change notification to bindings.
        /// </summary>
        public Brush TextColor { get; set; }
        public Brush BackgroundColor { get; set; }
        public Brush BorderLineColor { get; set; }

        /// <summary>
        /// Pointer position in m_EditPoints coordinates at the previous mouse event; non-null only
        /// from a drag-starting mouse-down until mouse-up or capture loss, and shared by the center
        /// and tangent handlers, whose move handlers use it to tell a drag from a plain hover.
        /// </summary>
        Point? _lastPoint = null;

        /// <summary>
        /// Starts a center drag, or on a left double-click resets this point's tangents instead.
        /// </summary>
        private void CenterPoint_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Walks the fixed nesting handle Path, inner Grid, m_EditPoints Grid, this control,
            // container Grid and ColorGradingColorCurve; because each step uses as, a different
            // nesting yields null and the next Parent access throws.
            Path displayPoint = sender as Path;
            Grid editPoints = displayPoint.Parent as Grid;
            Grid m_EditPoints = editPoints.Parent as Grid;
            ColorCurvesEditPoint editPoint = m_EditPoints.Parent as ColorCurvesEditPoint;
            Grid editPoint_Container = editPoint.Parent as Grid;
            ColorGradingColorCurve colorCurve = editPoint_Container.Parent as ColorGradingColorCurve;
            // Refreshes _vegas from the curve before StartUndoBlock so the block is opened on the
            // current project.
            _vegas = colorCurve.GetVegas();
            // Opened ahead of the double-click test; on a double-click ResetTangentPoints closes
            // it and runs its own block, while on a drag it stays open until mouse-up or capture
            // loss.
            StartUndoBlock();

            // Left double-click restores the default handles at center X minus and plus 40, Y plus
            // and minus 20, lets TangentPoints_Calculate pull any handle that overshoots a
            // neighbor back in, then redraws; it returns before capturing or setting _lastPoint,
            // so later moves do not drag.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                ResetTangentPoints();
                TangentPoints_Calculate();
                SyncEditPointCenter();
                UpdateActiveCurve(editPoint, colorCurve);
                return; // Don't do any other blocking here.
            }
            // Drag origin; every move measures its offset from here and then replaces it.
            _lastPoint = e.GetPosition(m_EditPoints);

            //enabled mouse point captue. this makes prevents clicking off the window during mouse over
            CenterPoint.CaptureMouse();
            CenterPoint.Cursor = Cursors.SizeAll;
        }

        /// <summary>
        /// Drags the center by the pointer delta while keeping it inside the edit box and at least
        /// 4 units from its neighbors, then rescales this point's handles and the facing handles of
        /// both neighbors to the new spans.
        /// </summary>
        private void CenterPoint_MouseMove(object sender, MouseEventArgs e)
        {
            Path displayPoint = sender as Path;
            Grid editPoints = displayPoint.Parent as Grid;
            Grid m_EditPoints = editPoints.Parent as Grid;
            ColorCurvesEditPoint editPoint = m_EditPoints.Parent as ColorCurvesEditPoint;
            Grid editPoint_Container = editPoint.Parent as Grid;
            ColorGradingColorCurve colorCurve = editPoint_Container.Parent as ColorGradingColorCurve;

            // FindList returns a copy of the channel list, so the index reflects order at this
            // moment, while the elements are the live controls and writes to them take effect.
            List<ColorCurvesEditPoint> pointsList = FindList(editPoint);
            int index = pointsList.IndexOf(editPoint);

            if (_lastPoint.HasValue)
            {
                ColorCurvesEditPoint leftPoint, rightPoint;
                var position = e.GetPosition(m_EditPoints);
                // The offset is the delta since the previous event, not since mouse-down, so each
                // clamp below only drops that one step.
                System.Windows.Vector offset = position - _lastPoint.Value;
                
                // Each _M is a handle's horizontal position as a fraction of the span between
                // centers and each _C is a handle's slope; they are measured before the move and
                // reapplied after it so handles keep proportion and angle. Sides without a
                // neighbor stay 0.
                double leftTangent_M = 0, leftTangent_C = 0, leftPointTangent_M = 0, leftPointTangent_C = 0;
                double rightTangent_M = 0, rightTangent_C = 0, rightPointTangent_M = 0, rightPointTangent_C = 0;
                bool isClamped = false;

                // Endpoints never move in X and freeze Y while the pointer is outside
                // 1.75..101.75; interior points also freeze X outside 4..202. For example pointer
                // Y 103 zeroes offset.Y for that event.
                if (IsStartOrEndPoint)
                {
                    offset.X = 0;
                    if (position.Y < 1.75 || position.Y > 101.75) offset.Y = 0;
                }
                else
                {
                    if (position.X < 4 || position.X > 202) offset.X = 0;
                    if (position.Y < 1.75 || position.Y > 101.75) offset.Y = 0;
                }

                // Clamped EditPoint
                if (!IsStartOrEndPoint)
                {
                    // Both neighbors are read unconditionally here, so an interior point relies on
                    // index - 1 and index + 1 existing in its channel list.
                    leftPoint = pointsList[index - 1];
                    rightPoint = pointsList[index + 1];

                    // Left Clamped with LeftPoint
                    if (editPoint.m_CenterPointTranslation.X + offset.X <= leftPoint.CenterPoint_X + 4)
                    {
                        // Left clamp branch, taken when the step would bring the center within 4
                        // units of the left neighbor: ratios come from the geometry before the
                        // move, then X is pinned to neighbor + 4 and offset.X zeroed so validation
                        // changes only Y. Example: neighbor 50, center 56, offset.X -3 gives 53 ≤
                        // 54, so X becomes 54.
                        double centerPoint_X = editPoint.m_CenterPointTranslation.X;
                        double centerPoint_Y = editPoint.m_CenterPointTranslation.Y;
                        double leftTangent_X0 = editPoint.m_LeftTangentPointTranslation.X;
                        double leftTangent_Y0 = editPoint.m_LeftTangentPointTranslation.Y;
                        double rightTangent_X0 = editPoint.m_RightTangentPointTranslation.X;
                        double rightTangent_Y0 = editPoint.m_RightTangentPointTranslation.Y;

                        if (index > 0)
                        {
                            leftPoint = pointsList[index - 1];
                            double leftPoint_X = leftPoint.m_CenterPointTranslation.X;
                            double leftPoint_Y = leftPoint.m_CenterPointTranslation.Y;
                            double leftPointTangent_X0 = leftPoint.m_RightTangentPointTranslation.X;
                            double leftPointTangent_Y0 = leftPoint.m_RightTangentPointTranslation.Y;
                            double width = centerPoint_X - leftPoint_X;
                            // Example: left neighbor X 2, center X 102 and left handle X 62 give
                            // width 100 and leftTangent_M 0.6; leftTangent_C is the slope from
                            // handle to center, e.g. (50 - 70) / (102 - 62) = -0.5.
                            leftTangent_M = (leftTangent_X0 - leftPoint_X) / width;
                            leftPointTangent_M = (leftPointTangent_X0 - leftPoint_X) / width;
                            leftTangent_C = (centerPoint_Y - leftTangent_Y0) / (centerPoint_X - leftTangent_X0);
                            leftPointTangent_C = (leftPointTangent_Y0 - leftPoint_Y) / (leftPointTangent_X0 - leftPoint_X);
                        }
                        if (index < pointsList.Count - 1)
                        {
                            rightPoint = pointsList[index + 1];
                            double rightPoint_X = rightPoint.m_CenterPointTranslation.X;
                            double rightPoint_Y = rightPoint.m_CenterPointTranslation.Y;
                            double rightPointTangent_X0 = rightPoint.m_LeftTangentPointTranslation.X;
                            double rightPointTangent_Y0 = rightPoint.m_LeftTangentPointTranslation.Y;
                            double width = rightPoint_X - centerPoint_X;
                            rightTangent_M = (rightTangent_X0 - centerPoint_X) / width;
                            rightPointTangent_M = (rightPointTangent_X0 - centerPoint_X) / width;
                            rightTangent_C = (rightTangent_Y0 - centerPoint_Y) / (rightTangent_X0 - centerPoint_X);
                            rightPointTangent_C = (rightPointTangent_Y0 - rightPoint_Y) / (rightPointTangent_X0 - rightPoint_X);
                        }
                        // isClamped stops the unclamped branch below from measuring ratios again,
                        // which would now compare the pinned center with handles still at their
                        // old places.
                        isClamped = true;
                        editPoint.m_CenterPointTranslation.X = leftPoint.CenterPoint_X + 4;
                        offset.X = 0;
                    }

                    // Right Clamped with RightPoint
                    if (editPoint.m_CenterPointTranslation.X + offset.X >= rightPoint.CenterPoint_X - 4)
                    {
                        // Right clamp branch, the mirror of the left one: taken when the step
                        // would come within 4 units of the right neighbor, it pins X to neighbor -
                        // 4. It reads center X after the left clamp, so that value may already be
                        // pinned.
                        double leftTangent_X0 = editPoint.m_LeftTangentPointTranslation.X;
                        double leftTangent_Y0 = editPoint.m_LeftTangentPointTranslation.Y;
                        double rightTangent_X0 = editPoint.m_RightTangentPointTranslation.X;
                        double rightTangent_Y0 = editPoint.m_RightTangentPointTranslation.Y;
                        double centerPoint_X = editPoint.m_CenterPointTranslation.X;
                        double centerPoint_Y = editPoint.m_CenterPointTranslation.Y;

                        if (index > 0)
                        {
                            leftPoint = pointsList[index - 1];
                            double leftPoint_X = leftPoint.m_CenterPointTranslation.X;
                            double leftPoint_Y = leftPoint.m_CenterPointTranslation.Y;

                            double weight = centerPoint_X - leftPoint_X;
                            double leftPointTangent_X0 = leftPoint.m_RightTangentPointTranslation.X;
                            double leftPointTangent_Y0 = leftPoint.m_RightTangentPointTranslation.Y;
                            leftTangent_M = (leftTangent_X0 - leftPoint_X) / weight;
                            leftPointTangent_M = (leftPointTangent_X0 - leftPoint_X) / weight;
                            leftTangent_C = (centerPoint_Y - leftTangent_Y0) / (centerPoint_X - leftTangent_X0);
                            leftPointTangent_C = (leftPointTangent_Y0 - leftPoint_Y) / (leftPointTangent_X0 - leftPoint_X);
                        }

                        if (index < pointsList.Count - 1)
                        {
                            rightPoint = pointsList[index + 1];
                            double rightPoint_X = rightPoint.m_CenterPointTranslation.X;
                            double rightPoint_Y = rightPoint.m_CenterPointTranslation.Y;
                            double width = rightPoint_X - centerPoint_X;
                            double rightPointTangent_X0 = rightPoint.m_LeftTangentPointTranslation.X;
                            double rightPointTangent_Y0 = rightPoint.m_LeftTangentPointTranslation.Y;
                            rightTangent_M = (rightTangent_X0 - centerPoint_X) / width;
                            rightPointTangent_M = (rightPointTangent_X0 - centerPoint_X) / width;
                            rightTangent_C = (rightTangent_Y0 - centerPoint_Y) / (rightTangent_X0 - centerPoint_X);
                            rightPointTangent_C = (rightPointTangent_Y0 - rightPoint_Y) / (rightPointTangent_X0 - rightPoint_X);
                        }
                        isClamped = true;
                        editPoint.m_CenterPointTranslation.X = rightPoint.CenterPoint_X - 4;
                        offset.X = 0;
                    }
                }
                // Stored even when a clamp zeroed the offset, so motion swallowed by a clamp is
                // dropped rather than saved, and the handle can lag behind the pointer afterwards.
                _lastPoint = position;

                // No clamp: ratios are measured from the current geometry, still before the offset
                // is applied.
                if (!isClamped)
                {
                    double centerPoint_X = editPoint.m_CenterPointTranslation.X;
                    double centerPoint_Y = editPoint.m_CenterPointTranslation.Y;
                    double leftTangent_X0 = editPoint.m_LeftTangentPointTranslation.X;
                    double leftTangent_Y0 = editPoint.m_LeftTangentPointTranslation.Y;
                    double rightTangent_X0 = editPoint.m_RightTangentPointTranslation.X;
                    double rightTangent_Y0 = editPoint.m_RightTangentPointTranslation.Y;

                    if (index > 0)
                    {
                        leftPoint = pointsList[index - 1];
                        double leftPoint_X = leftPoint.m_CenterPointTranslation.X;
                        double leftPoint_Y = leftPoint.m_CenterPointTranslation.Y;

                        double weight = centerPoint_X - leftPoint_X;
                        double leftPointTangent_X0 = leftPoint.m_RightTangentPointTranslation.X;
                        double leftPointTangent_Y0 = leftPoint.m_RightTangentPointTranslation.Y;
                        leftTangent_M = (leftTangent_X0 - leftPoint_X) / weight;
                        leftPointTangent_M = (leftPointTangent_X0 - leftPoint_X) / weight;
                        leftTangent_C = (centerPoint_Y - leftTangent_Y0) / (centerPoint_X - leftTangent_X0);
                        leftPointTangent_C = (leftPointTangent_Y0 - leftPoint_Y) / (leftPointTangent_X0 - leftPoint_X);
                    }

                    // Right Tangent
                    if (index < pointsList.Count - 1)
                    {
                        rightPoint = pointsList[index + 1];
                        double rightPoint_X = rightPoint.m_CenterPointTranslation.X;
                        double rightPoint_Y = rightPoint.m_CenterPointTranslation.Y;

                        double weight = rightPoint_X - centerPoint_X;
                        double rightPointTangent_X0 = rightPoint.m_LeftTangentPointTranslation.X;
                        double rightPointTangent_Y0 = rightPoint.m_LeftTangentPointTranslation.Y;
                        rightTangent_M = (rightTangent_X0 - centerPoint_X) / weight;
                        rightPointTangent_M = (rightPointTangent_X0 - centerPoint_X) / weight;
                        rightTangent_C = (rightTangent_Y0 - centerPoint_Y) / (rightTangent_X0 - centerPoint_X);
                        rightPointTangent_C = (rightPointTangent_Y0 - rightPoint_Y) / (rightPointTangent_X0 - rightPoint_X);
                    }
                }
                // Applies the offset to this control's center transform, clamping or rejecting
                // each axis as CenterPoint_Validation decides.
                CenterPoint_Validation(offset, m_CenterPointTranslation, IsStartOrEndPoint);

                // Post-move center, against which both handle sets are rebuilt.
                double centerPoint_X2 = editPoint.m_CenterPointTranslation.X;
                double centerPoint_Y2 = editPoint.m_CenterPointTranslation.Y;

                // Left Tangent Line Cal
                if (index > 0)
                {
                    leftPoint = pointsList[index - 1];
                    double leftPoint_X = leftPoint.m_CenterPointTranslation.X;
                    // Continuing the example, moving the center from 102 to 52 with Y 50 gives
                    // width 50, handle X 2 + 50 × 0.6 = 32 and handle Y -0.5 × (32 - 52) + 50 =
                    // 60, the same slope as before.
                    double width = centerPoint_X2 - leftPoint_X;

                    // Left Tangent Adjustment
                    editPoint.m_LeftTangentPointTranslation.X = leftPoint_X + width * leftTangent_M;
                    editPoint.m_LeftTangentPointTranslation.Y = leftTangent_C * (editPoint.m_LeftTangentPointTranslation.X - centerPoint_X2) + centerPoint_Y2;

                    // Right Tangent of Left Point Adjustment
                    leftPoint.m_RightTangentPointTranslation.X = leftPoint_X + width * leftPointTangent_M;
                    // The left neighbor's right handle is stretched to the new span by its own
                    // ratio and keeps its slope from the neighbor's unmoved center; syncing it
                    // lets the next event and the path read its new mirrors.
                    leftPoint.m_RightTangentPointTranslation.Y = leftPointTangent_C * (leftPoint.m_RightTangentPointTranslation.X - leftPoint_X) + leftPoint.m_CenterPointTranslation.Y;
                    leftPoint.SyncEditPointCenter();
                }

                // Right Tangent Line Calc
                if (index < pointsList.Count - 1)
                {
                    rightPoint = pointsList[index + 1];
                    double rightPoint_X = rightPoint.m_CenterPointTranslation.X;
                    // Same rescaling toward the right neighbor, with the span measured from the
                    // new center to that neighbor.
                    double width = rightPoint_X - centerPoint_X2;

                    // Right Tangent Adjustment
                    editPoint.m_RightTangentPointTranslation.X = centerPoint_X2 + width * rightTangent_M;
                    editPoint.m_RightTangentPointTranslation.Y = rightTangent_C * (editPoint.m_RightTangentPointTranslation.X - centerPoint_X2) + centerPoint_Y2;

                    // Left Tangent of Right Point Adjustment
                    rightPoint.m_LeftTangentPointTranslation.X = centerPoint_X2 + width * rightPointTangent_M;
                    // The right neighbor's left handle keeps its slope relative to that neighbor's
                    // center, which does not move.
                    rightPoint.m_LeftTangentPointTranslation.Y = rightPointTangent_C * (rightPoint.m_LeftTangentPointTranslation.X - rightPoint_X) + rightPoint.m_CenterPointTranslation.Y;
                    rightPoint.SyncEditPointCenter();
                }
            }
            // Runs on every move, including hover with no drag, keeping the mirrors equal to the
            // transforms.
            SyncEditPointCenter();
            if (_lastPoint.HasValue)
            {
                // Redraw and command rewrite happen only during a drag.
                UpdateActiveCurve(editPoint, colorCurve);
            }
        }

        /// <summary>
        /// Ends the drag: clears _lastPoint so moves stop dragging, closes the undo block, and
        /// releases capture.
        /// </summary>
        private void CenterPoint_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                _lastPoint = null;
                EndUndoBlock();

                //Release mouse captue
                CenterPoint.ReleaseMouseCapture();
            }
            catch (Exception ex)
            {
                // Logs the message and rethrows, so the exception still reaches WPF.
                Console.WriteLine("Error in CenterPoint_MouseUp: " + ex.Message);
                throw;
            }
        }
        /// <summary>
        /// Also raised when CenterPoint_MouseUp releases capture; EndUndoBlock then finds the field
        /// already null and does nothing, so the pair closes one block once.
        /// </summary>
        private void CenterPoint_LostMouseCapture(object sender, MouseEventArgs e)
        {
            try
            {
                EndUndoBlock();
                _lastPoint = null;

                //Release mouse captue
                CenterPoint.ReleaseMouseCapture();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in CenterPoint_LostMouseCapture: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Context-menu action that cuts this point's channel back to its two end points and resets
        /// them to a straight line.
        /// </summary>
        private void ResetCurve_Click(object sender, RoutedEventArgs e)
        {
            StartUndoBlock();
            // A menu item's sender chain is MenuItem, ContextMenu, its PlacementTarget handle Path
            // and then the same nesting as the mouse handlers, up to the curve.
            MenuItem menuItem = sender as MenuItem;
            ContextMenu parentContextMenu = menuItem.Parent as ContextMenu;
            Path path = parentContextMenu.PlacementTarget as Path;
            Grid pathParent = path.Parent as Grid;
            Grid editPoints = pathParent.Parent as Grid;
            ColorCurvesEditPoint parentEditPoint = editPoints.Parent as ColorCurvesEditPoint;
            Grid editPoint_Container = parentEditPoint.Parent as Grid;
            ColorGradingColorCurve colorCurve = editPoint_Container.Parent as ColorGradingColorCurve;

            // The channel is found by list membership, not by Name; the four branches are
            // identical apart from the list.
            if (ColorGradingColorCurve.points_RGB.Contains(this))
            {
                // Removing index 1 until two remain keeps the first and last points; each removed
                // control is also taken off m_ColorCurves so its handles disappear.
                while (ColorGradingColorCurve.points_RGB.Count > 2)
                {
                    colorCurve.m_ColorCurves.Children.Remove(ColorGradingColorCurve.points_RGB[1]);
                    ColorGradingColorCurve.points_RGB.RemoveAt(1);
                }

                // Start at (2, 100) and end at (202, 0) export as (0, 0) and (1, 1) in
                // CoordinatesToCommandConvertor, an identity line.
                ColorGradingColorCurve.points_RGB[0].m_CenterPointTranslation.X = 2;
                ColorGradingColorCurve.points_RGB[0].m_CenterPointTranslation.Y = 100;
                // ResetTangentPoints opens its own undo block, which first closes the one from the
                // top of this method, and when loaded also redraws and rewrites the channel
                // commands.
                ColorGradingColorCurve.points_RGB[0].ResetTangentPoints();

                ColorGradingColorCurve.points_RGB[1].m_CenterPointTranslation.X = 202;
                ColorGradingColorCurve.points_RGB[1].m_CenterPointTranslation.Y = 0;
                ColorGradingColorCurve.points_RGB[1].ResetTangentPoints();

                colorCurve.UpdatePath(ColorGradingColorCurve.points_RGB);
            }
            else if (ColorGradingColorCurve.points_R.Contains(this))
            {
                while (ColorGradingColorCurve.points_R.Count > 2)
                {
                    colorCurve.m_ColorCurves.Children.Remove(ColorGradingColorCurve.points_R[1]);
                    ColorGradingColorCurve.points_R.RemoveAt(1);
                }

                ColorGradingColorCurve.points_R[0].m_CenterPointTranslation.X = 2;
                ColorGradingColorCurve.points_R[0].m_CenterPointTranslation.Y = 100;
                ColorGradingColorCurve.points_R[0].ResetTangentPoints();

                ColorGradingColorCurve.points_R[1].m_CenterPointTranslation.X = 202;
                ColorGradingColorCurve.points_R[1].m_CenterPointTranslation.Y = 0;
                ColorGradingColorCurve.points_R[1].ResetTangentPoints();

                colorCurve.UpdatePath(ColorGradingColorCurve.points_R);
            }
            else if (ColorGradingColorCurve.points_G.Contains(this))
            {
                while (ColorGradingColorCurve.points_G.Count > 2)
                {
                    colorCurve.m_ColorCurves.Children.Remove(ColorGradingColorCurve.points_G[1]);
                    ColorGradingColorCurve.points_G.RemoveAt(1);
                }

                ColorGradingColorCurve.points_G[0].m_CenterPointTranslation.X = 2;
                ColorGradingColorCurve.points_G[0].m_CenterPointTranslation.Y = 100;
                ColorGradingColorCurve.points_G[0].ResetTangentPoints();

                ColorGradingColorCurve.points_G[1].m_CenterPointTranslation.X = 202;
                ColorGradingColorCurve.points_G[1].m_CenterPointTranslation.Y = 0;
                ColorGradingColorCurve.points_G[1].ResetTangentPoints();

                colorCurve.UpdatePath(ColorGradingColorCurve.points_G);
            }
            else if (ColorGradingColorCurve.points_B.Contains(this))
            {
                while (ColorGradingColorCurve.points_B.Count > 2)
                {
                    colorCurve.m_ColorCurves.Children.Remove(ColorGradingColorCurve.points_B[1]);
                    ColorGradingColorCurve.points_B.RemoveAt(1);
                }

                ColorGradingColorCurve.points_B[0].m_CenterPointTranslation.X = 2;
                ColorGradingColorCurve.points_B[0].m_CenterPointTranslation.Y = 100;
                ColorGradingColorCurve.points_B[0].ResetTangentPoints();

                ColorGradingColorCurve.points_B[1].m_CenterPointTranslation.X = 202;
                ColorGradingColorCurve.points_B[1].m_CenterPointTranslation.Y = 0;
                ColorGradingColorCurve.points_B[1].ResetTangentPoints();

                colorCurve.UpdatePath(ColorGradingColorCurve.points_B);
            }
            EndUndoBlock();
        }

        /// <summary>
        /// Removes this point from the canvas and from whichever channel list holds it, then
        /// redraws and re-exports that channel. The delete item is disabled for start and end
        /// points by SetupStartOrEndPointContextMenu.
        /// </summary>
        public void DeletePoint_Click(object sender, RoutedEventArgs e)
        {
            StartUndoBlock();
            MenuItem menuItem = sender as MenuItem;
            ContextMenu parentContextMenu = menuItem.Parent as ContextMenu;
            Path path = parentContextMenu.PlacementTarget as Path;
            Grid pathParent = path.Parent as Grid;
            Grid editPoints = pathParent.Parent as Grid;
            ColorCurvesEditPoint parentEditPoint = editPoints.Parent as ColorCurvesEditPoint;
            Grid editPoint_Container = parentEditPoint.Parent as Grid;
            ColorGradingColorCurve colorCurve = editPoint_Container.Parent as ColorGradingColorCurve;

            colorCurve.m_ColorCurves.Children.Remove(this);
            // Remove returns true only for a list that held this point, so only that channel's
            // path is redrawn.
            if (ColorGradingColorCurve.points_RGB.Remove(this))
                colorCurve.UpdatePath(ColorGradingColorCurve.points_RGB);
            if (ColorGradingColorCurve.points_R.Remove(this))
                colorCurve.UpdatePath(ColorGradingColorCurve.points_R);
            if (ColorGradingColorCurve.points_G.Remove(this))
                colorCurve.UpdatePath(ColorGradingColorCurve.points_G);
            if (ColorGradingColorCurve.points_B.Remove(this))
                colorCurve.UpdatePath(ColorGradingColorCurve.points_B);
            // Picks the channel by parentEditPoint's Name and rebuilds its command strings from
            // the list without this point.
            UpdateActiveCurve(parentEditPoint, colorCurve);
            EndUndoBlock();
        }

        /// <summary>
        /// Turning the lock on from an unlocked state snaps the handles back to defaults, fits them
        /// between the neighbors and redraws under undo blocks; IsTangentLocked is set afterwards
        /// either way.
        /// </summary>
        private void TangentLock_Checked(object sender, RoutedEventArgs e)
        {
            if (!IsTangentLocked)
            {
                StartUndoBlock();
                MenuItem menuItem = sender as MenuItem;
                ContextMenu parentContextMenu = menuItem.Parent as ContextMenu;
                Path path = parentContextMenu.PlacementTarget as Path;
                Grid pathParent = path.Parent as Grid;
                Grid editPoints = pathParent.Parent as Grid;
                ColorCurvesEditPoint editPoint = editPoints.Parent as ColorCurvesEditPoint;
                Grid editPoint_Container = editPoint.Parent as Grid;
                ColorGradingColorCurve colorCurve = editPoint_Container.Parent as ColorGradingColorCurve;
                ResetTangentPoints();
                TangentPoints_Calculate();
                UpdateActiveCurve(editPoint, colorCurve);
                EndUndoBlock();
            }
            IsTangentLocked = true;
        }

        private void TangentLock_Unchecked(object sender, RoutedEventArgs e)
        {
            IsTangentLocked = false;
        }

        /// <summary>
        /// Starts a tangent-handle drag; direct casts throw InvalidCastException if the nesting
        /// differs, which is logged and rethrown.
        /// </summary>
        private void TangentPoint_MouseDown(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Path displayPoint = (Path)sender;
                Grid parentGrid = (Grid)displayPoint.Parent;
                Grid editPoints = (Grid)parentGrid.Parent;
                ColorCurvesEditPoint editPoint = (ColorCurvesEditPoint)editPoints.Parent;
                Grid parentGridEditPoint = (Grid)editPoint.Parent;
                ColorGradingColorCurve curve = (ColorGradingColorCurve)parentGridEditPoint.Parent;
                // Same refresh of _vegas before opening the undo block as for the center.
                _vegas = curve.GetVegas();
                StartUndoBlock();

                // Recorded in m_EditPoints coordinates, like the center drag, and used as the drag
                // origin.
                Point location = e.GetPosition(m_EditPoints);

                _lastPoint = location;

                //enabled mouse point captue. this makes prevents clicking off the window during mouse over
                displayPoint.CaptureMouse();
                displayPoint.Cursor = Cursors.SizeAll;
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                throw;
            }
        }

        /// <summary>
        /// Moves the pressed tangent handle by the pointer delta, keeping it between its own center
        /// and the neighbor on that side, and when locked re-aims the opposite handle.
        /// </summary>
        private void TangentPoint_MouseMove(object sender, MouseEventArgs e)
        {
            if (_lastPoint.HasValue)
            {
                Path displayPoint = sender as Path;
                Grid parentGrid = displayPoint.Parent as Grid;
                Grid editPoints = parentGrid.Parent as Grid;
                ColorCurvesEditPoint editPoint = editPoints.Parent as ColorCurvesEditPoint;
                Grid parentGridEditPoint = editPoint.Parent as Grid;
                ColorGradingColorCurve curve = parentGridEditPoint.Parent as ColorGradingColorCurve;

                List<ColorCurvesEditPoint> pointsList = FindList(editPoint);
                int index = pointsList.IndexOf(editPoint);

                // Center X read before any change; the handle may not come within 0.2 of it.
                double centerPointPosition = m_CenterPointTranslation.X;

                var position = e.GetPosition(m_EditPoints);
                System.Windows.Vector offset = position - _lastPoint.Value;

                _lastPoint = position;

                // The handle's Name tells whether the left or right handle is being dragged.
                if (displayPoint.Name == "LeftTangentPoint")
                {
                    // Once the handle sits within 0.2 of the center and the pointer is still past
                    // that line, X is frozen so the handle stays put instead of being clamped back
                    // each event.
                    if (m_LeftTangentPointTranslation.X >= centerPointPosition - 0.2 && position.X > centerPointPosition - 0.2)
                    {
                        offset.X = 0;
                    }
                    ColorCurvesEditPoint leftPoint = pointsList[index - 1];
                    // The same freeze at 0.2 right of the left neighbor's center.
                    if (m_LeftTangentPointTranslation.X <= leftPoint.CenterPoint_X + 0.2 && position.X < leftPoint.CenterPoint_X + 0.2)
                    {
                        offset.X = 0;
                    }


                    // Clamps any remaining overshoot and syncs the mirrors, so the lock code below
                    // reads fresh CenterPoint values.
                    TangentPoint_Validation(offset, m_LeftTangentPointTranslation, leftPoint);

                    if (IsTangentLocked)
                    {
                        double centerPoint_X = editPoint.CenterPoint_X;
                        double centerPoint_Y = editPoint.CenterPoint_Y;
                        double leftTangent_X = editPoint.m_LeftTangentPointTranslation.X;
                        double leftTangent_Y = editPoint.m_LeftTangentPointTranslation.Y;
                        double rightTangent_X = editPoint.m_RightTangentPointTranslation.X;
                        double rightTangent_Y = editPoint.m_RightTangentPointTranslation.Y;
                        // Puts the right handle's Y on the line through the center and the left
                        // handle, leaving its X. Example: center (100, 50), left handle (60, 70),
                        // right handle X 140 gives Y = 40 × 20 / -40 + 50 = 30.
                        editPoint.m_RightTangentPointTranslation.Y = (rightTangent_X - centerPoint_X) * (leftTangent_Y - centerPoint_Y) / (leftTangent_X - centerPoint_X) + centerPoint_Y;
                    }
                }
                // Right handle: same freezes at 0.2 right of the center and 0.2 left of the right
                // neighbor's center.
                if (displayPoint.Name == "RightTangentPoint")
                {
                    if (m_RightTangentPointTranslation.X <= centerPointPosition + 0.2 && position.X < centerPointPosition + 0.2)
                    {
                        offset.X = 0;
                    }
                    ColorCurvesEditPoint rightPoint = pointsList[index + 1];
                    if (m_RightTangentPointTranslation.X >= rightPoint.CenterPoint_X - 0.2 && position.X > rightPoint.CenterPoint_X - 0.2)
                    {
                        offset.X = 0;
                    }

                    TangentPoint_Validation(offset, m_RightTangentPointTranslation, rightPoint);

                    if (IsTangentLocked)
                    {
                        double centerPoint_X = editPoint.CenterPoint_X;
                        double centerPoint_Y = editPoint.CenterPoint_Y;
                        double leftTangent_X = editPoint.m_LeftTangentPointTranslation.X;
                        double leftTangent_Y = editPoint.m_LeftTangentPointTranslation.Y;
                        double rightTangent_X = editPoint.m_RightTangentPointTranslation.X;
                        double rightTangent_Y = editPoint.m_RightTangentPointTranslation.Y;
                        // Mirror of the left case: the left handle's Y is re-aimed through the
                        // center and the moved right handle, with its X unchanged.
                        editPoint.m_LeftTangentPointTranslation.Y = (leftTangent_X - centerPoint_X) * (rightTangent_Y - centerPoint_Y) / (rightTangent_X - centerPoint_X) + centerPoint_Y;
                    }
                }
                SyncEditPointCenter();
                UpdateActiveCurve(editPoint, curve);
            }
        }

        /// <summary>
        /// Ends a tangent drag on the handle that holds capture, closing the undo block first.
        /// </summary>
        private void TangentPoint_MouseUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                Path displayPoint = (Path)sender;
                EndUndoBlock();
                _lastPoint = null;

                //Release mouse captue
                displayPoint.ReleaseMouseCapture();
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in CenterPoint_MouseUp: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Capture is already gone here, so only the undo block and drag state are cleared; a
        /// second call after mouse-up does nothing.
        /// </summary>
        private void TangentPoint_LostMouseCapture(object sender, MouseEventArgs e)
        {
            try
            {
                EndUndoBlock();
                _lastPoint = null;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error in CenterPoint_MouseUp: " + ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Applies a center offset to the given transform in place.
        /// </summary>
        public void CenterPoint_Validation(System.Windows.Vector offset, TranslateTransform transform, bool isStartOrEndPoint)
        {
            double targetX = transform.X;
            double targetY = transform.Y;

            targetX += offset.X;
            targetY += offset.Y;

            //min 2 and max 202
            if (isStartOrEndPoint)
            {
                // Start and end points keep X and clamp Y, e.g. Y 98 plus 5 becomes 100.
                targetX = transform.X;
                targetY = Bound(targetY, 100, 0);
            }
            else
            {
                // Interior points reject rather than clamp: an axis that would leave 2.1..201.9 in
                // X or 0..100 in Y keeps its old value for the whole step. Example: Y 99 plus 3
                // stays 99.
                if (targetX < 2.1 || targetX > 201.9)
                    targetX = transform.X;
                if (targetY < 0 || targetY > 100)
                    targetY = transform.Y;
            }

            // The transform is a shared object, so the caller's handle moves; mirrors are not
            // synced here.
            transform.X = targetX;
            transform.Y = targetY;
        }

        /// <summary>
        /// Applies a handle offset to the given transform, keeping a left handle between the left
        /// neighbor (input) and the center and a right handle between the center and the right
        /// neighbor; Y is not limited.
        /// </summary>
        public void TangentPoint_Validation(Vector offset, TranslateTransform transform, ColorCurvesEditPoint input)
        {
            double targetX = transform.X;
            double targetY = transform.Y;

            targetX += offset.X;
            targetY += offset.Y;

            // Reference comparison tells which of this control's handle transforms was passed.
            if (transform == m_LeftTangentPointTranslation)
            {
                // Example: center X 100 and target 100.5 give 99.8. Only a target past the center
                // is moved, so a target between 99.8 and 100 is kept.
                if (targetX > m_CenterPointTranslation.X)
                {
                    targetX = m_CenterPointTranslation.X - 0.2;
                }
            }
            if (transform == m_RightTangentPointTranslation)
            {
                if (targetX < m_CenterPointTranslation.X)
                {
                    targetX = m_CenterPointTranslation.X + 0.2;
                }
            }

            // Applied after the center check, so when both are violated the neighbor bound wins.
            // Example: left neighbor center 50 and target 48 give 50.2.
            if (transform == m_LeftTangentPointTranslation)
            {
                if (targetX < input.CenterPoint_X)
                {
                    targetX = input.CenterPoint_X + 0.2;
                }
            }
            if (transform == m_RightTangentPointTranslation)
            {
                if (targetX > input.CenterPoint_X)
                {
                    targetX = input.CenterPoint_X - 0.2;
                }
            }

            transform.X = targetX;
            transform.Y = targetY;
            // Syncs so callers read the new handle through the mirrors.
            SyncEditPointCenter();
        }

        /// <summary>
        /// Checks only the left handle: a positive hint skips the right-side test.
        /// </summary>
        public bool IsLeftTangentInDefaultPosition()
        {
            return IsTangentInDefaultPosition(1);
        }
        /// <summary>
        /// A negative hint skips the left-side test.
        /// </summary>
        public bool IsRightTangentInDefaultPosition()
        {
            return IsTangentInDefaultPosition(-1);
        }

        /// <summary>
        /// Compares with exact double equality against the offsets ResetTangentPoints sets, so any
        /// handle move or rescale after a reset makes it false; hint 0 checks both handles.
        /// </summary>
        public bool IsTangentInDefaultPosition(int exclusionHint = 0)
        {
            bool result = true;
            if (exclusionHint >= 0)
            {
                result = result && (m_LeftTangentPointTranslation.X == m_CenterPointTranslation.X - 40);
                result = result && (m_LeftTangentPointTranslation.Y == m_CenterPointTranslation.Y + 20);
            }
            if (exclusionHint <= 0)
            {
                result = result && (m_RightTangentPointTranslation.X == m_CenterPointTranslation.X + 40);
                result = result && (m_RightTangentPointTranslation.Y == m_CenterPointTranslation.Y - 20);
            }
            return result;
        }

        /// <summary>
        /// Puts the handles at center X - 40, Y + 20 and X + 40, Y - 20. skipUndoBlock lets a
        /// caller that already holds an undo block avoid having it closed by StartUndoBlock;
        /// needLoad forces the redraw before the control is loaded.
        /// </summary>
        public void ResetTangentPoints(bool skipUndoBlock = false, bool needLoad = false)
        {
            if (!skipUndoBlock)
            {
                StartUndoBlock();
            }
            m_LeftTangentPointTranslation.X = m_CenterPointTranslation.X - 40;
            m_LeftTangentPointTranslation.Y = m_CenterPointTranslation.Y + 20;
            m_RightTangentPointTranslation.X = m_CenterPointTranslation.X + 40;
            m_RightTangentPointTranslation.Y = m_CenterPointTranslation.Y - 20;
            if (IsLoaded || needLoad)
            {
                // Expects the control to sit in a Grid directly inside the curve.
                Grid parentGrid = Parent as Grid;
                ColorGradingColorCurve curve = parentGrid.Parent as ColorGradingColorCurve;
                SyncEditPointCenter();
                UpdateActiveCurve(this, curve);
            }
            SyncEditPointCenter();
            // always sync, even while parent is not loaded
            if (!skipUndoBlock)
            {
                EndUndoBlock();
            }
        }

        /// <summary>
        /// Copies the three handle transforms into the second set of transforms and into the
        /// dependency-property mirrors with one chained assignment each; every transform change
        /// must be followed by this before neighbors or the exporter read it.
        /// </summary>
        public void SyncEditPointCenter()
        {
            CenterPoint_X = (m_CenterPointCenterTranslation.X = m_CenterPointTranslation.X);
            CenterPoint_Y = (m_CenterPointCenterTranslation.Y = m_CenterPointTranslation.Y);
            LeftTangentPoint_X = (m_LeftPointCenterTranslation.X = m_LeftTangentPointTranslation.X);
            LeftTangentPoint_Y = (m_LeftPointCenterTranslation.Y = m_LeftTangentPointTranslation.Y);
            RightTangentPoint_X = (m_RightPointCenterTranslation.X = m_RightTangentPointTranslation.X);
            RightTangentPoint_Y = (m_RightPointCenterTranslation.Y = m_RightTangentPointTranslation.Y);
        }

        /// <summary>
        /// Clamps input to [min, max], taking max before min. Example: Bound(105, 100, 0) is 100
        /// and Bound(-3, 100, 0) is 0; if min exceeds max the result is max.
        /// </summary>
        public double Bound(double input, double max, double min)
        {
            double output = input;
            output = Math.Max(output, min);
            output = Math.Min(output, max);
            return output;
        }

        /// <summary>
        /// Redraws the point's channel path and rewrites that channel's command list on
        /// ColorGradingPanel.
        /// </summary>
        public void UpdateActiveCurve(ColorCurvesEditPoint point, ColorGradingColorCurve curve)
        {
            // _RGB is tested first because a name containing it also contains _R; a name matching
            // none of the four does nothing.
            if(point.Name.Contains("_RGB"))
            {
                curve.UpdatePath(ColorGradingColorCurve.points_RGB);
                CoordinatesToCommandConvertor(ColorGradingColorCurve.points_RGB, ColorGradingPanel.RGB_Command);
            }
            else if (point.Name.Contains("_R"))
            {
                curve.UpdatePath(ColorGradingColorCurve.points_R);
                CoordinatesToCommandConvertor(ColorGradingColorCurve.points_R, ColorGradingPanel.R_Command);
            }
            else if (point.Name.Contains("_G"))
            {
                curve.UpdatePath(ColorGradingColorCurve.points_G);
                CoordinatesToCommandConvertor(ColorGradingColorCurve.points_G, ColorGradingPanel.G_Command);
            }
            else if (point.Name.Contains("_B"))
            {
                curve.UpdatePath(ColorGradingColorCurve.points_B);
                CoordinatesToCommandConvertor(ColorGradingColorCurve.points_B, ColorGradingPanel.B_Command);
            }

        }

        // Points Information is Send as command chain
        public void CoordinatesToCommandConvertor(ObservableCollection<ColorCurvesEditPoint> pointList, ObservableCollection<string> stringCommand)
        {            
            // Writes the point count followed by six entries per point, each prefixed with a
            // colon: center X and Y, then left and right handle offsets, so a list of n points
            // yields 1 + 6n strings.
            stringCommand.Clear();
            stringCommand.Add(pointList.Count.ToString());
            // Iterates a snapshot, so the loop does not see changes to the collection while it
            // runs.
            foreach (ColorCurvesEditPoint point in pointList.ToList())
            {
                double color_CP_X = 0, color_CP_Y = 0, color_LP_X = 0, color_LP_Y = 0, color_RP_X = 0, color_RP_Y = 0;

                

                // A center outside 2..202 exports six zeros; a handle is exported only if its own
                // X is inside that range, otherwise its two entries are 0.
                if (point.CenterPoint_X >= 2 && point.CenterPoint_X <= 202)
                {
                    // X maps 2..202 to 0..1 and Y is flipped, 100 down to 0 mapping to 0 up to 1.
                    // Example: center (102, 25) gives 0.5 and 0.75.
                    color_CP_X = (point.CenterPoint_X - 2) / 200;
                    color_CP_Y = (100 - point.CenterPoint_Y) / 100;
                    if (point.LeftTangentPoint_X >= 2 && point.LeftTangentPoint_X <= 202)
                    {
                        // Handle entries are offsets from the center on the same scales with Y
                        // flipped. Example: the reset start point (2, 100) has its left handle at
                        // X -38, so 0, and its right handle at (42, 80), giving 0.2 and 0.2.
                        color_LP_X = (point.LeftTangentPoint_X - point.CenterPoint_X) / 200;
                        color_LP_Y = (point.CenterPoint_Y - point.LeftTangentPoint_Y) / 100;
                    }
                    // For the reset end point (202, 0) the left handle (162, 20) gives -0.2 and
                    // -0.2, and the right handle at X 242 exports 0.
                    if (point.RightTangentPoint_X >= 2 && point.RightTangentPoint_X <= 202)
                    {
                        color_RP_X = (point.RightTangentPoint_X - point.CenterPoint_X) / 200;
                        color_RP_Y = (point.CenterPoint_Y - point.RightTangentPoint_Y) / 100;
                    }
                }

                // At least one decimal and up to six, with invariant culture so the decimal mark
                // is a period: 0 prints 0.0 and 0.2 prints 0.2.
                string stringFormat = "0.0#####";
                System.Globalization.CultureInfo provider = System.Globalization.CultureInfo.InvariantCulture;

                stringCommand.Add(":" + color_CP_X.ToString(stringFormat, provider));
                stringCommand.Add(":" + color_CP_Y.ToString(stringFormat, provider));
                stringCommand.Add(":" + color_LP_X.ToString(stringFormat, provider));
                stringCommand.Add(":" + color_LP_Y.ToString(stringFormat, provider));
                stringCommand.Add(":" + color_RP_X.ToString(stringFormat, provider));
                stringCommand.Add(":" + color_RP_Y.ToString(stringFormat, provider));
            }
        }
        /// <summary>
        /// Disables delete and tangent lock for start and end points; it reads IsStartOrEndPoint at
        /// call time, so the menu only follows a later change of that flag if this runs again.
        /// </summary>
        public void SetupStartOrEndPointContextMenu()
        {
            if (IsStartOrEndPoint)
            {
                m_DeleteButton.IsEnabled = false;
                m_TangentLocker.IsEnabled = false;
            }
            else
            {
                m_DeleteButton.IsEnabled = true;
                m_TangentLocker.IsEnabled = true;
            }
        }

        /// <summary>
        /// Returns a copy of the channel list chosen by Name, with _RGB tested before _R for the
        /// same substring reason; an unmatched name gives an empty list, for which IndexOf returns
        /// -1.
        /// </summary>
        public List<ColorCurvesEditPoint> FindList(ColorCurvesEditPoint editPoint)
        {
            List<ColorCurvesEditPoint> pointsList = new List<ColorCurvesEditPoint>();
            if (editPoint.Name.Contains("_RGB"))
            {
                pointsList = ColorGradingColorCurve.points_RGB.ToList();
            }
            else if (editPoint.Name.Contains("_R"))
            {
                pointsList = ColorGradingColorCurve.points_R.ToList();
            }
            else if (editPoint.Name.Contains("_G"))
            {
                pointsList = ColorGradingColorCurve.points_G.ToList();
            }
            else if (editPoint.Name.Contains("_B"))
            {
                pointsList = ColorGradingColorCurve.points_B.ToList();
            }
            return pointsList;
        }

        /// <summary>
        /// Fits this point's handles and its neighbors' facing handles into the spans between
        /// centers after a reset or lock: a handle of this point past a neighbor's center is set to
        /// 40% of the span, and a neighbor handle that the center has passed is pulled back to 40%
        /// while keeping its slope.
        /// </summary>
        public void TangentPoints_Calculate()
        {
            List<ColorCurvesEditPoint> pointsList = FindList(this);
            int index = pointsList.IndexOf(this);
            ColorCurvesEditPoint leftPoint, rightPoint;
            if (index > 0)
            {
                leftPoint = pointsList[index - 1];
                double leftPointCenterPosition_X = leftPoint.CenterPoint_X;
                double leftPointCenterPosition_Y = leftPoint.CenterPoint_Y;
                double width = m_CenterPointTranslation.X - leftPointCenterPosition_X;
                // Example: left neighbor X 52 and center X 102 give width 50, so an overshooting
                // left handle goes to X 82 and Y center + 10.
                if (m_LeftTangentPointTranslation.X < leftPointCenterPosition_X)
                {
                    m_LeftTangentPointTranslation.X = m_CenterPointTranslation.X - width * 0.4;
                    m_LeftTangentPointTranslation.Y = m_CenterPointTranslation.Y + width * 0.2;
                    SyncEditPointCenter();
                }
                // Compares this point's mirrored CenterPoint_X, so it needs a current sync.
                // Example: neighbor center (2, 100), its right handle (42, 80) and this center at
                // 32 give width 30, new X 14, ratio 12 / 40 = 0.3 and Y 100 - 0.3 × 20 = 94,
                // keeping the slope 0.5.
                if (CenterPoint_X < leftPoint.RightTangentPoint_X)
                {
                    double rightPre_X = leftPoint.m_RightTangentPointTranslation.X;
                    leftPoint.m_RightTangentPointTranslation.X = leftPoint.m_CenterPointTranslation.X + width * 0.4;
                    double rightPost_X = leftPoint.m_RightTangentPointTranslation.X;
                    double ratio = (rightPost_X - leftPointCenterPosition_X) / (rightPre_X - leftPointCenterPosition_X);
                    leftPoint.m_RightTangentPointTranslation.Y = leftPointCenterPosition_Y - ratio * (leftPointCenterPosition_Y - leftPoint.m_RightTangentPointTranslation.Y);
                    leftPoint.SyncEditPointCenter();
                }
            }
            if (index < pointsList.Count - 1)
            {
                rightPoint = pointsList[index + 1];
                double rightPointCenterPoosition_X = rightPoint.CenterPoint_X;
                double rightPointCenterPoosition_Y = rightPoint.CenterPoint_Y;
                double width = rightPointCenterPoosition_X - m_CenterPointTranslation.X;
                // Mirror of the left side, with the handle set to center + 40% of the span and Y
                // minus 20%.
                if (m_RightTangentPointTranslation.X > rightPointCenterPoosition_X)
                {
                    m_RightTangentPointTranslation.X = m_CenterPointTranslation.X + width * 0.4;
                    m_RightTangentPointTranslation.Y = m_CenterPointTranslation.Y - width * 0.2;
                    SyncEditPointCenter();
                }
                // Slides the neighbor's left handle along its line toward that neighbor's center.
                // Example: neighbor (202, 0), handle (162, 20), center 180 give width 22, X 193.2,
                // ratio 31.2 / 40 = 0.78 and Y 20 - 0.78 × 20 = 4.4, slope unchanged.
                if (CenterPoint_X > rightPoint.LeftTangentPoint_X)
                {
                    double leftPre_X = rightPoint.m_LeftTangentPointTranslation.X;
                    rightPoint.m_LeftTangentPointTranslation.X = rightPointCenterPoosition_X - width * 0.4;
                    double leftPost_X = rightPoint.m_LeftTangentPointTranslation.X;
                    double ratio = (leftPost_X - leftPre_X) / (rightPointCenterPoosition_X - leftPre_X);
                    rightPoint.m_LeftTangentPointTranslation.Y = rightPoint.m_LeftTangentPointTranslation.Y - ratio * (rightPoint.m_LeftTangentPointTranslation.Y - rightPointCenterPoosition_Y);
                    rightPoint.SyncEditPointCenter();
                }
            }
        }

        private void StartUndoBlock()
        {
            // Closes any open block first so only one is open per control.
            EndUndoBlock();
            // No block is opened without a Vegas object and main window, or when
            // ColorGradingPanel.CheckIsControlUsed returns false; edits then run without undo.
            if (_vegas != null && _vegas.MainWindow != null && ColorGradingPanel.CheckIsControlUsed())
            {
                // The label string is passed through Vegas.LRZ before the block is created on the
                // project.
                _undoBlock = new UndoBlock(_vegas.Project, Vegas.LRZ(String.Format("ColorGradingWindow.ColorWheel.ColorCurves")));
            }
        }

        private void EndUndoBlock()
        {
            // Clearing the field after disposing makes repeat calls harmless, which the paired
            // mouse-up and capture-loss handlers rely on.
            if (_undoBlock != null)
            {
                _undoBlock.Dispose();
                _undoBlock = null;
            }
        }
    }
}
