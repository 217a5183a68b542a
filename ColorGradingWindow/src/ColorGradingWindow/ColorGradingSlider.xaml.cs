/*
 * Draws a horizontal value slider whose thumb offset, colored track width, default mark and
 * three-decimal text box are all recomputed by UpdateVisuals from SliderMinimum, SliderMaximum,
 * SliderWidth, SliderDefaultValue and SliderCurrentValue. Every input path (thumb drag, track
 * click, double-click, mouse wheel, Return or Tab in the text box) writes SliderCurrentValue. The
 * change callback for that property redraws the control and raises the bubbling ValueChanged
 * event. Each user change is wrapped by StartUndoBlock and EndUndoBlock, which keep at most one
 * UndoBlock open on the project passed to SetVegas. Without SetVegas no undo entries are made and
 * the wheel keeps its starting damping.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using CalsaVel.Vegas;

namespace ColorGradingWindow
{
    /// <summary>
    /// Horizontal twin of ColorGradingVerticalSlider: a value slider with a default mark, a value box,
    /// drag/click/wheel input, double-click reset and one undo block per user change.
    /// </summary>
    public partial class ColorGradingSlider : UserControl
    {
        /// <summary>
        /// Shared by all instances: the text box always shows three decimals in the invariant
        /// culture, so 1.5 displays as 1.500.
        /// </summary>
        private static readonly string format = "0.000";
        /// <summary>
        /// Static, so the damping that any instance reads in ColorGradingSlider_OnLoaded applies to
        /// every slider; 0.1 is used until then.
        /// </summary>
        private static double leftKeyModifier = 0.1;
        private static double controlKeyModifier = 0.1;
        private Vegas _vegas;
        private UndoBlock _undoBlock;
        /// <summary>
        /// Restarted on each wheel notch; its tick after 500 ms without wheel input ends the open
        /// undo block, so a burst of notches becomes one undo entry.
        /// </summary>
        private readonly DispatcherTimer _mouseMoveTimer;
        /// <summary>
        /// Track position of the previous drag event; null when no thumb drag is in progress, which
        /// makes Thumb_MouseMove do nothing.
        /// </summary>
        private Point? _lastPoint;

        public static readonly DependencyProperty SliderNameProperty =
            DependencyProperty.Register("SliderName", typeof(string), typeof(ColorGradingSlider));
        public static readonly DependencyProperty SliderWidthProperty =
            DependencyProperty.Register("SliderWidth", typeof(int), typeof(ColorGradingSlider),
                new PropertyMetadata(200, OnSliderLayoutChanged));
        public static readonly DependencyProperty SliderMinimumProperty =
            DependencyProperty.Register("SliderMinimum", typeof(float), typeof(ColorGradingSlider),
                new PropertyMetadata(0.0f, OnSliderLayoutChanged));
        public static readonly DependencyProperty SliderMaximumProperty =
            DependencyProperty.Register("SliderMaximum", typeof(float), typeof(ColorGradingSlider),
                new PropertyMetadata(10.0f, OnSliderLayoutChanged));
        /// <summary>
        /// Setting this also overwrites SliderCurrentValue with the new default (see
        /// OnSliderDefaultValueChanged).
        /// </summary>
        public static readonly DependencyProperty SliderDefaultValueProperty =
            DependencyProperty.Register("SliderDefaultValue", typeof(float), typeof(ColorGradingSlider),
                new PropertyMetadata(999f, OnSliderDefaultValueChanged));
        /// <summary>
        /// The change callback redraws and raises ValueChanged; WPF calls it only when the value
        /// actually differs, so assigning the same value raises nothing.
        /// </summary>
        public static readonly DependencyProperty SliderCurrentValueProperty =
            DependencyProperty.Register("SliderCurrentValue", typeof(float), typeof(ColorGradingSlider),
                new PropertyMetadata(999f, OnSliderCurrentValueChanged));

        public static readonly RoutedEvent ValueChangedEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(ColorGradingSlider));

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangedEvent, value); }
            remove { RemoveHandler(ValueChangedEvent, value); }
        }

        public ColorGradingSlider()
        {
            InitializeComponent();
            _mouseMoveTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            // The tick handler stops the timer first, so it fires once per burst rather than every
            // 500 ms.
            _mouseMoveTimer.Tick += (s, e) => { _mouseMoveTimer.Stop(); EndUndoBlock(); };
        }

        internal void SetVegas(Vegas vegas)
        {
            _vegas = vegas;
        }

        public string SliderName
        {
            get { return GetValue(SliderNameProperty) as string; }
            set { SetValue(SliderNameProperty, value); }
        }

        public int SliderWidth
        {
            get { return (int) GetValue(SliderWidthProperty); }
            set { SetValue(SliderWidthProperty, value); }
        }

        public float SliderMinimum
        {
            get { return (float) GetValue(SliderMinimumProperty); }
            set { SetValue(SliderMinimumProperty, value); }
        }

        public float SliderMaximum
        {
            get { return (float) GetValue(SliderMaximumProperty); }
            set { SetValue(SliderMaximumProperty, value); }
        }

        public float SliderDefaultValue
        {
            get { return (float) GetValue(SliderDefaultValueProperty); }
            set { SetValue(SliderDefaultValueProperty, value); }
        }

        public float SliderCurrentValue
        {
            get { return (float) GetValue(SliderCurrentValueProperty); }
            set { SetValue(SliderCurrentValueProperty, value); }
        }

        /// <summary>Thumb offset for a value: (value - min) / (max - min) * (SliderWidth - 2).</summary>
        private double Translation(float value)
        {
            // With min 0, max 10 and width 200, a value of 2.5 gives 2.5 / 10 * 198 = 49.5; values
            // outside the range give offsets below 0 or beyond 198.
            return (value - SliderMinimum) / (SliderMaximum - SliderMinimum) * (SliderWidth - 2);
        }

        private void UpdateVisuals()
        {
            m_sliderValue.Text = SliderCurrentValue.ToString(format, CultureInfo.InvariantCulture);
            ThumbTranslation.X = Translation(SliderCurrentValue);
            // A value below SliderMinimum yields a negative offset, so the colored track width is
            // clamped at 0.
            m_ColoredTrack.Width = Math.Max(0, ThumbTranslation.X);
            MarkTranslation.X = Translation(SliderDefaultValue);
        }

        private static void OnSliderLayoutChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((ColorGradingSlider) obj).UpdateVisuals();
        }

        private static void OnSliderDefaultValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var slider = (ColorGradingSlider) obj;
            // Moving the default also resets the current value to it, which raises ValueChanged
            // through OnSliderCurrentValueChanged.
            slider.SliderCurrentValue = Convert.ToSingle(e.NewValue);
            slider.UpdateVisuals();
        }

        private static void OnSliderCurrentValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var slider = (ColorGradingSlider) obj;
            slider.UpdateVisuals();
            slider.RaiseEvent(new RoutedEventArgs(ValueChangedEvent));
        }

        private void ColorGradingSlider_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (_vegas == null)
                return;
            var mouseWheelDampFactor = _vegas.GetPreference(TPreferenceIntType.MouseWheelDampFactor);
            // A damping factor of 10 gives 0.1, and 0 is mapped to 1 so there is no division by
            // zero; both static modifiers get the same value.
            leftKeyModifier = mouseWheelDampFactor == 0 ? 1d : 1d / mouseWheelDampFactor;
            controlKeyModifier = leftKeyModifier;
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            UpdateVisuals();
        }

        private void Thumb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // The undo block opened here stays open for the whole drag and is closed by
            // Thumb_MouseUp or Thumb_LostMouseCapture.
            StartUndoBlock();
            _lastPoint = e.GetPosition(Track);
            // Capture keeps move events coming when the pointer leaves the thumb; marking the
            // event handled stops it reaching handlers further up the route.
            Thumb.CaptureMouse();
            e.Handled = true;
        }

        private void Thumb_MouseMove(object sender, MouseEventArgs e)
        {
            if (!_lastPoint.HasValue)
                return;
            Point newPoint = e.GetPosition(Track);
            // Movement is measured from the last event, not the press point, so pressing or
            // releasing Ctrl mid-drag changes the speed without making the thumb jump.
            Vector dirPoint = newPoint - _lastPoint.Value;
            _lastPoint = newPoint;
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                dirPoint *= controlKeyModifier;
            // Example: with a track width of 198, min 0, max 10 and the thumb at 99, a 20 px move
            // with Ctrl (modifier 0.1) gives offset 101 and value round(101 / 198 * 10, 3) =
            // 5.101.
            var newTranslationX = Math.Min(Math.Max(ThumbTranslation.X + dirPoint.X, 0), Track.ActualWidth);
            // The width check avoids dividing by zero before layout.
            if (Track.ActualWidth > 0)
                SliderCurrentValue = (float) Math.Round(SliderMinimum + newTranslationX / Track.ActualWidth *
                                                        (SliderMaximum - SliderMinimum), 3);
        }

        private void Thumb_MouseUp(object sender, MouseButtonEventArgs e)
        {
            EndUndoBlock();
            _lastPoint = null;
            // Releasing capture raises LostMouseCapture, whose handler repeats this cleanup with
            // no further effect because EndUndoBlock has already cleared _undoBlock.
            Thumb.ReleaseMouseCapture();
        }

        private void Thumb_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // Covers capture lost without a mouse-up, so the drag's undo block still closes.
            EndUndoBlock();
            _lastPoint = null;
        }

        private void OnMouseDown_Event(object sender, MouseButtonEventArgs e)
        {
            if (Track.ActualWidth <= 0)
                return;
            StartUndoBlock();
            var positionX = Math.Min(Math.Max(e.GetPosition(Track).X, 0), Track.ActualWidth);
            // A click jumps straight to the clicked position without the three-decimal rounding
            // used when dragging; the undo block wraps just this one assignment.
            SliderCurrentValue = (float) (SliderMinimum + positionX / Track.ActualWidth * (SliderMaximum - SliderMinimum));
            EndUndoBlock();
        }

        private void OnSliderReset(object sender, MouseButtonEventArgs e)
        {
            // Only a left double-click resets, and the reset is its own undo entry.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                StartUndoBlock();
                SliderCurrentValue = SliderDefaultValue;
                EndUndoBlock();
            }
        }

        private void UserControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
            // A new block opens only at the start of a burst; later notches reuse it while the
            // timer keeps being restarted.
            if (_undoBlock == null)
                StartUndoBlock();
            _mouseMoveTimer.Stop();
            _mouseMoveTimer.Start();

            // Each 120-unit notch changes the value by 1 / step: with modifier 0.1 that is 0.01,
            // or 0.001 with Ctrl; with modifier 1 it is 0.1, or 0.01 with Ctrl.
            var step = (float) (10 / leftKeyModifier);
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                step = (float) (100 / leftKeyModifier);
            var value = SliderCurrentValue + e.Delta / 120f / step;
            // The wheel result is clamped to the range but not rounded.
            SliderCurrentValue = Math.Min(Math.Max(value, SliderMinimum), SliderMaximum);
        }

        private void m_sliderValue_KeyDown(object sender, KeyEventArgs e)
        {
            // Other keys just edit the text; only Return and Tab commit it.
            if (e.Key != Key.Return && e.Key != Key.Tab)
                return;
            StartUndoBlock();
            float value;
            // The invariant culture is tried first, then the current culture, so "1,5" is also
            // accepted where a comma is the decimal separator; text that parses in neither resets
            // to SliderDefaultValue.
            if (float.TryParse(m_sliderValue.Text, NumberStyles.Float, CultureInfo.InvariantCulture, out value) ||
                float.TryParse(m_sliderValue.Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
                SliderCurrentValue = Math.Min(Math.Max((float) Math.Round(value, 3), SliderMinimum), SliderMaximum);
            else
                SliderCurrentValue = SliderDefaultValue;
            // Needed when the committed value equals the current one: no change callback fires
            // then, and this call rewrites the typed text in the three-decimal format.
            UpdateVisuals();
            EndUndoBlock();
        }

        private void StartUndoBlock()
        {
            // Closing any open block first keeps at most one UndoBlock alive per slider.
            EndUndoBlock();
            // The label is the caption without its trailing colon plus the value text from before
            // the change, e.g. "Gain:" and "1.000" give "Gain: 1.000"; no block is made unless
            // ColorGradingPanel.CheckIsControlUsed() returns true.
            if (_vegas != null && ColorGradingPanel.CheckIsControlUsed())
                _undoBlock = new UndoBlock(_vegas.Project, m_sliderName.Text.TrimEnd(':') + ": " + m_sliderValue.Text);
        }

        private void EndUndoBlock()
        {
            if (_undoBlock != null)
            {
                // Disposing the block ends it, and clearing the field makes repeated calls do
                // nothing.
                _undoBlock.Dispose();
                _undoBlock = null;
            }
        }
    }
}
