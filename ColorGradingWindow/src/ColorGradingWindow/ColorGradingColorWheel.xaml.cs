/*
 * Implements a WPF color-wheel control that turns a thumb position on a circular wheel into three
 * channel values (R, G, B) and turns those values back into a thumb position, plus a luminance (Y)
 * slider. Mouse drags, the mouse wheel, arrow keys, the three text boxes and a screen color picker
 * all move values through Validation (position to values) or UpdateWheelThumbFromRGBvalues (values
 * to position). After either step the control raises RGB_ValueChanged. Edits are wrapped in undo
 * blocks opened by StartUndoBlock and closed by EndUndoBlock or a 500 ms timer. SetVegas must be
 * called before the control loads, and the static modifier, picker and mouse-speed fields are
 * shared by every instance.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CalsaVel.Vegas;
using System.Windows.Media;
using System.Globalization;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using System.Windows.Threading;
using System.Runtime.InteropServices;
using CalsaVel.RaldaVo.VideoEffectsUI;
using System.IO;
using CalsaVel.Vegas.Utilities.Extension.CSharp;
using System.Windows.Interop;

namespace ColorGradingWindow
{
    /// <summary>
    /// Interaction logic for ColorGradingColorWheel.xaml
    /// </summary>
    public partial class ColorGradingColorWheel : UserControl
    {
        /// <summary>
        /// InitializeComponent must run first, because SetupStrings writes to named elements such
        /// as m_ColorWheelRed that exist only after the XAML is loaded. The scroll timer is only
        /// configured here. UserControl_MouseWheel is what starts it.
        /// </summary>
        public ColorGradingColorWheel()
        {
            this.InitializeComponent();
            SetupSkins();
            SetupStrings();

            // The scroll timer is restarted on every wheel notch, so its Tick fires only after 500
            // ms pass with no further notch, and that marks the end of a scroll burst.
            _mouseMoveTimer = new DispatcherTimer();
            _mouseMoveTimer.Tick += mouseMoveTimer_Check;
            _mouseMoveTimer.Interval = TimeSpan.FromMilliseconds(500);
        }

        /// <summary>
        /// Ends the undo block once scrolling has stopped.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void mouseMoveTimer_Check(object sender, EventArgs e)
        {
            ((DispatcherTimer)sender).Stop();
            // The timer was stopped on the line above, so each burst closes its block exactly
            // once. The next notch finds _undoBlock null, opens a fresh block and restarts the
            // timer.
            EndUndoBlock();
        }

        #region WPF Items
        /// <summary>
        /// Sets the PNG image to center of the wheel
        /// </summary>
        public string WheelBitmap
        {
            get { return (string)GetValue(WheelBitmapProperty); }
            set { SetValue(WheelBitmapProperty, value); }
        }
        /// <summary>
        /// The default is an empty string. Setting the property only stores the path string and
        /// runs no logic in this class.
        /// </summary>
        public static readonly DependencyProperty WheelBitmapProperty =
            DependencyProperty.Register("WheelBitmap", typeof(string), typeof(ColorGradingColorWheel), new PropertyMetadata(""));

        /// <summary>
        /// Shows the color picker button.
        /// </summary>
        public bool IsColorPickerVisible
        {
            get { return (bool)GetValue(IsColorPickerVisibleProperty); }
            set { SetValue(IsColorPickerVisibleProperty, value); }
        }
        public static readonly DependencyProperty IsColorPickerVisibleProperty =
                DependencyProperty.Register("IsColorPickerVisible", typeof(bool), typeof(ColorGradingColorWheel), new PropertyMetadata(false));

        /// <summary>
        /// Sets the color preview of the color picker to invert, and interpolate mid-point
        /// </summary>
        public bool IsColorPickerValueInverted
        {
            get { return (bool)GetValue(IsColorPickerValueInvertedProperty); }
            set { SetValue(IsColorPickerValueInvertedProperty, value); }
        }
        /// <summary>
        /// When true, StopColorPicker converts sampled bytes with the inverted formula and
        /// GetRangeSteps flips each channel as 255 minus the value before mapping it.
        /// </summary>
        public static readonly DependencyProperty IsColorPickerValueInvertedProperty =
            DependencyProperty.Register("IsColorPickerValueInverted", typeof(bool), typeof(ColorGradingColorWheel), new PropertyMetadata(false));

        public bool UseDefaultAsCenter
        {
            get { return (bool)GetValue(UseDefaultAsCenterProperty); }
            set { SetValue(UseDefaultAsCenterProperty, value); }
        }
        public static readonly DependencyProperty UseDefaultAsCenterProperty =
            DependencyProperty.Register("UseDefaultAsCenter", typeof(bool), typeof(ColorGradingColorWheel), new PropertyMetadata(false));
        
        public float R_CurrentValue
        {
            get { return (float)GetValue(R_CurrentValueProperty); }
            set { SetValue(R_CurrentValueProperty, value); }
        }
        /// <summary>
        /// The R, G and B value properties have no change callback, so assigning them raises
        /// nothing. Every input path assigns the values and then raises RGB_ValueChangedEvent
        /// itself, once per edit rather than once per channel.
        /// </summary>
        public static readonly DependencyProperty R_CurrentValueProperty =
            DependencyProperty.Register("R_CurrentValue", typeof(float), typeof(ColorGradingColorWheel), new PropertyMetadata(0.0f));

        // Provide CLR accessors for the event
        public event RoutedEventHandler RGB_ValueChanged
        {
            // The routed event bubbles, so handlers on ancestor elements also receive it after the
            // wheel's values change.
            add { AddHandler(RGB_ValueChangedEvent, value); }
            remove { RemoveHandler(RGB_ValueChangedEvent, value); }
        }

        // Using a RoutedEvent
        public static readonly RoutedEvent RGB_ValueChangedEvent =
            EventManager.RegisterRoutedEvent("RGB_ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(ColorGradingColorWheel));

        public float G_CurrentValue
        {
            get { return (float)GetValue(G_CurrentValueProperty); }
            set { SetValue(G_CurrentValueProperty, value); }
        }
        public static readonly DependencyProperty G_CurrentValueProperty =
            DependencyProperty.Register("G_CurrentValue", typeof(float), typeof(ColorGradingColorWheel), new PropertyMetadata(0.0f));

        public float B_CurrentValue
        {
            get { return (float)GetValue(B_CurrentValueProperty); }
            set { SetValue(B_CurrentValueProperty, value); }
        }
        public static readonly DependencyProperty B_CurrentValueProperty =
                DependencyProperty.Register("B_CurrentValue", typeof(float), typeof(ColorGradingColorWheel), new PropertyMetadata(0.0f));



        public float Y_CurrentValue
        {
            get { return (float)GetValue(Y_CurrentValueProperty); }
            set { SetValue(Y_CurrentValueProperty, value); }
        }
        /// <summary>
        /// Unlike the RGB values, Y has a change callback. WPF calls it only when the stored value
        /// actually differs, so assigning the same Y twice raises Y_ValueChanged once.
        /// </summary>
        public static readonly DependencyProperty Y_CurrentValueProperty =
            DependencyProperty.Register("Y_CurrentValue", typeof(float), typeof(ColorGradingColorWheel),
            new PropertyMetadata(0.0f, new PropertyChangedCallback(On_Y_ValueChanged)));

        private static void On_Y_ValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            // The callback is registered only on this type, so obj is always a
            // ColorGradingColorWheel here.
            ColorGradingColorWheel uc = obj as ColorGradingColorWheel;
            uc.RaiseEvent(new RoutedEventArgs(Y_ValueChangedEvent));
        }

        // Provide CLR accessors for the event
        public event RoutedEventHandler Y_ValueChanged
        {
            add { AddHandler(Y_ValueChangedEvent, value); }
            remove { RemoveHandler(Y_ValueChangedEvent, value); }
        }

        public static readonly RoutedEvent Y_ValueChangedEvent =
            EventManager.RegisterRoutedEvent("Y_ValueChanged", RoutingStrategy.Bubble,
            typeof(RoutedEventHandler), typeof(ColorGradingColorWheel));

        /// <summary>
        /// Copies the slider's current value into Y_CurrentValue. If the value changes, that in
        /// turn fires Y_ValueChanged through On_Y_ValueChanged.
        /// </summary>
        private void m_Y_ValueChanged(object sender, RoutedEventArgs e)
        {
            Y_CurrentValue = m_ColorWheelSlider.SliderCurrentValue;
        }



        public float R_DefaultValue
        {
            get { return (float)GetValue(R_DefaultValueProperty); }
            set { SetValue(R_DefaultValueProperty, value); }
        }
        /// <summary>
        /// The per-channel default is the neutral value. In Validation, a thumb lying on a
        /// channel's axis line gives exactly this default, ThumbReset restores it, and the text
        /// boxes fall back to it when input cannot be parsed.
        /// </summary>
        public static readonly DependencyProperty R_DefaultValueProperty =
    DependencyProperty.Register("R_DefaultValue", typeof(float), typeof(ColorGradingColorWheel), new PropertyMetadata(0.0f));
        public float G_DefaultValue
        {
            get { return (float)GetValue(G_DefaultValueProperty); }
            set { SetValue(G_DefaultValueProperty, value); }
        }
        public static readonly DependencyProperty G_DefaultValueProperty =
            DependencyProperty.Register("G_DefaultValue", typeof(float), typeof(ColorGradingColorWheel), new PropertyMetadata(0.0f));
        public float B_DefaultValue
        {
            get { return (float)GetValue(B_DefaultValueProperty); }
            set { SetValue(B_DefaultValueProperty, value); }
        }
        public static readonly DependencyProperty B_DefaultValueProperty =
            DependencyProperty.Register("B_DefaultValue", typeof(float), typeof(ColorGradingColorWheel), new PropertyMetadata(0.0f));
        public float Y_DefaultValue
        {
            get { return (float)GetValue(Y_DefaultValueProperty); }
            set { SetValue(Y_DefaultValueProperty, value); }
        }
        public static readonly DependencyProperty Y_DefaultValueProperty =
            DependencyProperty.Register("Y_DefaultValue", typeof(float), typeof(ColorGradingColorWheel), new PropertyMetadata(0.0f));


        public float RGBMinimum
        {
            get { return (float)GetValue(RGBMinimumProperty); }
            set { SetValue(RGBMinimumProperty, value); }
        }
        /// <summary>
        /// RGBMinimum and RGBMaximum bound typed and picked values, and they are the targets
        /// Validation scales toward. Whether RGBMaximum is at most 2 also selects the mapping
        /// branch in CalcColorVector and CalcPolarLimitedFromVector.
        /// </summary>
        public static readonly DependencyProperty RGBMinimumProperty =
            DependencyProperty.Register("RGBMinimum", typeof(float), typeof(ColorGradingColorWheel), new PropertyMetadata(0.0f));
        public float RGBMaximum
        {
            get { return (float)GetValue(RGBMaximumProperty); }
            set { SetValue(RGBMaximumProperty, value); }
        }
        public static readonly DependencyProperty RGBMaximumProperty =
            DependencyProperty.Register("RGBMaximum", typeof(float), typeof(ColorGradingColorWheel), new PropertyMetadata(1.0f));
        public float YMinimum
        {
            get { return (float)GetValue(YMinimumProperty); }
            set { SetValue(YMinimumProperty, value); }
        }
        public static readonly DependencyProperty YMinimumProperty =
            DependencyProperty.Register("YMinimum", typeof(float), typeof(ColorGradingColorWheel), new PropertyMetadata(0.0f));
        public float YMaximum
        {
            get { return (float)GetValue(YMaximumProperty); }
            set { SetValue(YMaximumProperty, value); }
        }
        public static readonly DependencyProperty YMaximumProperty =
            DependencyProperty.Register("YMaximum", typeof(float), typeof(ColorGradingColorWheel), new PropertyMetadata(1.0f));

        /// <summary>
        /// Label of the colorwheel
        /// </summary>
        public string ColorWheelName
        {
            // Inside this class, NameProperty refers to the field below, which is registered under
            // "ColorWheelName", not to the inherited Name property.
            get { return GetValue(NameProperty) as string; }
            set { SetValue(NameProperty, value); }
        }
        public static readonly DependencyProperty NameProperty =
            DependencyProperty.Register("ColorWheelName", typeof(string), typeof(ColorGradingColorWheel));

        private System.Windows.Media.Color GetWPFColor(System.Drawing.Color c)
        {
            // Copies the alpha, red, green and blue bytes unchanged from the GDI color to a WPF
            // color.
            return System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
        }

        /// <summary>
        /// These brush properties are plain auto-properties without change notification. SetupSkins
        /// fills them once in the constructor, and reassigning them later notifies no one.
        /// </summary>
        public System.Windows.Media.Brush ColorBG { get; set; }
        public System.Windows.Media.Brush ColorD { get; set; }
        public System.Windows.Media.Brush ColorM { get; set; }
        public System.Windows.Media.Brush ColorL { get; set; }
        public System.Windows.Media.Brush ColorEdge { get; set; }
        public System.Windows.Media.Brush ColorHover { get; set; }
        public System.Windows.Media.Brush ColorFocus { get; set; }
        public System.Windows.Media.Brush ColorText { get; set; }
        public System.Windows.Media.Brush ColorTextGrey { get; set; }
        public System.Windows.Media.Brush ColorIconOutline { get; set; }
        public System.Windows.Media.Brush ColorIconBase { get; set; }
        public System.Windows.Media.Brush ColorIconGray { get; set; }
        private void SetupSkins()
        {
            // Each brush wraps one skin color converted through GetWPFColor. The skin colors are
            // read once, at construction time.
            this.ColorBG = new SolidColorBrush(GetWPFColor(CalsaVel.RaldaVo.Skins.Skins.Colors.ControlDarkDark));
            this.ColorD = new SolidColorBrush(GetWPFColor(CalsaVel.RaldaVo.Skins.Skins.Colors.ControlDark));
            this.ColorM = new SolidColorBrush(GetWPFColor(CalsaVel.RaldaVo.Skins.Skins.Colors.ControlLight));
            this.ColorL = new SolidColorBrush(GetWPFColor(CalsaVel.RaldaVo.Skins.Skins.Colors.ControlLightLight));
            this.ColorEdge = new SolidColorBrush(GetWPFColor(CalsaVel.RaldaVo.Skins.Skins.Colors.Background));
            this.ColorHover = new SolidColorBrush(GetWPFColor(CalsaVel.RaldaVo.Skins.Skins.Colors.ButtonHighlight));
            this.ColorFocus = new SolidColorBrush(GetWPFColor(CalsaVel.RaldaVo.Skins.Skins.Colors.HighlightText));
            this.ColorText = new SolidColorBrush(GetWPFColor(CalsaVel.RaldaVo.Skins.Skins.Colors.ButtonText));
            this.ColorTextGrey = new SolidColorBrush(GetWPFColor(CalsaVel.RaldaVo.Skins.Skins.Colors.GrayText));
            this.ColorIconOutline = new SolidColorBrush(GetWPFColor(CalsaVel.RaldaVo.Skins.Skins.Colors.IconOutline));
            this.ColorIconBase = new SolidColorBrush(GetWPFColor(CalsaVel.RaldaVo.Skins.Skins.Colors.IconBase));
            this.ColorIconGray = new SolidColorBrush(GetWPFColor(CalsaVel.RaldaVo.Skins.Skins.Colors.IconGray));
        }
        #endregion
        
        #region Fields

        /// <summary>
        /// Stays null until SetVegas is called. StartUndoBlock checks for null, but
        /// ColorGradingColorWheel_OnLoaded and UpdatePreviewPickerRectangle dereference it
        /// directly, so SetVegas has to run before the control loads and before the picker is used.
        /// </summary>
        private Vegas _vegas;

        /// <summary>
        /// These are the Win32 SystemParametersInfo actions for setting and reading the pointer
        /// speed, used by SetMouseSpeed and GetMouseSpeed.
        /// </summary>
        private const uint SPI_SETMOUSESPEED = 0x0071;
        private const uint SPI_GETMOUSESPEED = 0x0070;

        /// <summary>
        /// The axis angles are in degrees. thetaG and thetaB feed UpdateWheelThumbFromRGBvalues,
        /// while the red vector there uses the literal 185, which equals thetaR plus 180.
        /// </summary>
        private const double thetaR = 5.0;
        private const double thetaG = -40.0;
        private const double thetaB = 65.0;

        /// <summary>
        /// Three decimals in the invariant culture, so the text written back into a box always
        /// parses again on the first TryParse attempt.
        /// </summary>
        private static readonly string format = "0.000";
        /// <summary>
        /// Both step modifiers are static, so all wheels share them.
        /// ColorGradingColorWheel_OnLoaded overwrites them with 1 divided by the preference, or 1
        /// when the preference is 0; a preference of 10 gives 0.1, the same as the initial value.
        /// </summary>
        private static double leftKeyModifier = 0.1;
        private static double controlKeyModifier = 0.1;
        /// <summary>
        /// Holds the system pointer speed stashed when a thumb drag starts. It is restored on mouse
        /// up, on capture loss and when Thumb_MouseMove catches an exception, so the global setting
        /// does not stay lowered.
        /// </summary>
        private static int _defaultMouseSpeed = 10;
        private static IntPtr systemCursor = IntPtr.Zero;
        // Flag for color picker
        private static double pickerValue_R = 0, pickerValue_G = 0, pickerValue_B = 0;
        /// <summary>
        /// Polls the screen while picking. Its Tick handler is attached in StartColorPicker and
        /// detached in StopColorPicker, so repeated picker sessions do not stack handlers.
        /// </summary>
        private DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Set when Escape is seen during picking. It tells StopColorPicker to restore the UI
        /// without applying any color, and StartColorPicker clears it for the next session.
        /// </summary>
        private static bool isPickerCanceled = false;
        /// <summary>
        /// Becomes true on the first reported click while picking, which records startPickerPoint.
        /// Only a later report with two clicks ends the session, and only while this flag is set.
        /// </summary>
        private static bool isLeftMouseButtonClickedDown = false;
        // Timer to end the undo block after scrolling
        private readonly DispatcherTimer _mouseMoveTimer;
        // Undo block
        private UndoBlock _undoBlock;

        /// <summary>
        /// Created fresh for each picker session. It is unsubscribed, stopped and dropped in
        /// StopColorPicker.
        /// </summary>
        private UserActivity userActivity;

        /// <summary>
        /// Gates UserActivity_OnMouseActivity, so clicks reported outside a picker session are
        /// ignored.
        /// </summary>
        private bool isColorPickerClicked = false;

        /// <summary>
        /// A window showing the dragged sampling rectangle. timer_Tick creates it lazily, and
        /// StopColorPicker closes it and sets it to null.
        /// </summary>
        private ScreenEyedropperArea showArea;

        /// <summary>
        /// True during a thumb drag. m_ColorWheel_LostMouseCapture keeps _lastPoint while this is
        /// set, because capture moves from the wheel to the thumb in the middle of a gesture.
        /// </summary>
        private bool isThumbMoving = false;
        /// <summary>
        /// Makes Thumb_MouseDown return early while a drag is active. It also marks that the
        /// pointer speed was lowered.
        /// </summary>
        private bool isLeftMouseKeyDown = false;

        // points and angles
        private double angleR = Math.Tan(5.0 * (Math.PI / 180.0));
        /// <summary>
        /// These are tangents, that is, slopes of the three axis lines through the wheel center:
        /// tan(5°) ≈ 0.087, tan(-40°) ≈ -0.839 and tan(65°) ≈ 2.145. Validation uses them both to
        /// build the line endpoints and to test which side of each line the thumb is on.
        /// </summary>
        private double angleG = Math.Tan(-40.0 * (Math.PI / 180.0));
        private double angleB = Math.Tan(65.0 * (Math.PI / 180.0));

        /// <summary>
        /// Both picker points are screen pixel coordinates taken from the Windows Forms cursor
        /// position, not WPF device-independent units.
        /// </summary>
        private Point startPickerPoint;
        private Point endPickerPoint;
        /// <summary>
        /// Holds the last sampled color. timer_Tick updates it with the single pixel under the
        /// cursor, and StopColorPicker replaces it with a rectangle average when the two picker
        /// points differ.
        /// </summary>
        private System.Drawing.Color colorPicker;

        /// <summary>
        /// Once set, the axis endpoints are never rebuilt, so they keep the wheel size they were
        /// first computed at.
        /// </summary>
        private bool isPointsSetUp = false;
        private bool isAltKeyModifierPressed = false;

        #region import data
        // import data from colorwheel one time
        // common triangle for b,g,r
        // left point (requires 2 points)
        private Point ptR1;
        /// <summary>
        /// Each pair ptX1/ptX2 holds the endpoints, at plus and minus half the wheel width in x, of
        /// the axis line through the center with slope angleX. Validation fills them once and
        /// passes them to DistanceToSegment.
        /// </summary>
        private Point ptR2;

        // right point
        private Point ptG1;
        private Point ptG2;

        // top point
        private Point ptB1;
        private Point ptB2;

        /// <summary>
        /// Receives the nearest point from each DistanceToSegment call. Every call overwrites it,
        /// so after Validation it holds the result for blue.
        /// </summary>
        private Point closest;
        #endregion

        // save lastpoint for mouse jump
        private Point? _lastPoint;
        #endregion

        #region events
        #region Buttons
        /// <summary>
        /// When wheel scrolled, check the delta in y direction and add value to increase/decrease RGB.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Taking focus here routes later key presses to this control's key handlers.
            Focus();
            // With the default leftKeyModifier of 0.1, modifier is 1. Holding Ctrl divides it by
            // controlKeyModifier, giving 10. One standard notch (Delta 120) then yields a step of
            // 1, or 0.1 with Ctrl. A preference of 5 (modifier 0.2/0.1 inverted to 0.5) yields a
            // step of 2.
            var modifier = (0.1 / leftKeyModifier);
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                modifier /= controlKeyModifier;
            }
            var modifierStep = e.Delta / 120.0;
            var step = modifierStep / modifier;
            var originalPoint = new Point
            {
                X = m_ColorWheelThumbTranslation.X,
                Y = m_ColorWheelThumbTranslation.Y
            };
            var offset = new Vector(0, 0);
            //Y+1. Offset up.
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) || System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.CapsLock))
            {
                // With Shift or Caps Lock, the thumb moves straight by step pixels: along X when
                // the Alt flag from the key handler is set, otherwise along Y.
                if (isAltKeyModifierPressed)
                {
                    offset.X += step;

                    // disables "live" scroll.
                    e.Handled = true;
                }
                else
                {
                    offset.Y += step;
                }
                
            }
            //X-1. Offset left in "polar" plane. cos(angle * π / 180) * radius.
            //Y-1. Offset down in "polar" plane. Sin(angle * π / 180) * radius.
            else if (isAltKeyModifierPressed)
            {
                // With only Alt, the thumb rotates about the center by step degrees and keeps its
                // radius. CartesianToPolar returns the radius in X and an angle in [0, 360) in Y.
                // For example, 359.5 plus a step of 1 gives 360.5, which wraps to 0.5.
                var polarPoint = CartesianToPolar(originalPoint);
                var thetaOffset = polarPoint.Y + step;
                if (thetaOffset >= 360.0)
                {
                    thetaOffset = (polarPoint.Y + step) % 360.0;
                }
                if (thetaOffset < 0.0)
                {
                    thetaOffset = (polarPoint.Y - modifier) + 360.0;
                }
                polarPoint = PolarToCartesian(polarPoint.X, thetaOffset);
                offset = polarPoint - originalPoint;

                // disables "live" scroll
                e.Handled = true;
            }
            else
            {
                // With no modifier, the radius grows or shrinks by step and is clamped at 0, so
                // the thumb stops at the center instead of crossing to the opposite side. A radius
                // of 0.5 with a step of -1 ends at 0.
                var polarPoint = CartesianToPolar(originalPoint);
                double vv = polarPoint.X + step <= 0.0 ? 0 : polarPoint.X + step;
                polarPoint = PolarToCartesian(vv, polarPoint.Y);
                offset = polarPoint - originalPoint;
            }

            // Only the first notch of a burst opens a block. Later notches reuse it until the
            // timer fires.
            if (_undoBlock == null)
            {
                StartUndoBlock();
            }

            // stop the timer and restart
            _mouseMoveTimer.Stop();
            _mouseMoveTimer.Start();

            // Passing the old thumb position as the fallback means that if the moved point falls
            // outside the circle, Validation puts the thumb on the rim in its previous direction.
            Validation(offset, originalPoint);
            RaiseEvent(new RoutedEventArgs(RGB_ValueChangedEvent));

            // Marking the event handled stops the wheel event from also scrolling an enclosing
            // container.
            e.Handled = true;
        }

        /// <summary>
        /// Creates undo block for scroll and other functions.
        /// </summary>
        public void StartUndoBlock()
        {
            // Any open block is closed first, so this control never holds two blocks at once.
            EndUndoBlock();

            if (_vegas != null)
            {
                // A block is created only when a Vegas object has been set and the panel's static
                // check returns true. Otherwise _undoBlock stays null and edits happen outside any
                // block.
                var controlUsed = ColorGradingPanel.CheckIsControlUsed();
                if (controlUsed)
                {
                    // The block label is the wheel label without its trailing colon, followed by
                    // each channel label and the current text of its box. For example, a label
                    // "Wheel:" gives "Wheel R1.000, G1.000, B1.000". The label captures the boxes
                    // at the moment the block opens.
                    _undoBlock =
                        new UndoBlock(_vegas.Project, m_ColorWheelName.Content.ToString().TrimEnd(':') + " " +
                            m_ColorWheelRed.Content + m_ColorWheelRedBox.Text + ", " +
                            m_ColorWheelGreen.Content + m_ColorWheelGreenBox.Text + ", " +
                            m_ColorWheelBlue.Content + m_ColorWheelBlueBox.Text);
                }
            }
        }

        /// <summary>
        /// Disposes undoblock. 
        /// </summary>
        public void EndUndoBlock()
        {
            // Disposing the block closes it. Because the field is then cleared, repeated calls do
            // nothing after the first.
            if (_undoBlock != null)
            {
                _undoBlock.Dispose();
                _undoBlock = null;
                return;
            }
        }

        #region Colorpicker
        private void StartColorPicker()
        {
            // The cancel flag is static and survives from the previous session, so it must be
            // cleared before polling starts.
            isPickerCanceled = false;
            isColorPickerClicked = true;
            // Mouse clicks reported through OnMouseActivity drive the picker from here on, and
            // StopColorPicker undoes this subscription.
            userActivity = new UserActivity(true, false);
            userActivity.OnMouseActivity += UserActivity_OnMouseActivity;
            // OverrideCursor applies the crosshair to the whole application, not just this
            // control, until StopColorPicker sets it back to null.
            Mouse.OverrideCursor = System.Windows.Input.Cursors.Cross;
            this.CaptureMouse();

            // The handler is attached per session. At 100 ms, the preview and readouts refresh
            // about ten times a second.
            timer.Tick += timer_Tick;
            timer.Interval = TimeSpan.FromMilliseconds(100);
            timer.Start();
            m_ColorPickerPreview.Stroke = System.Windows.Media.Brushes.Black;
        }

        /// <summary>
        /// Show the color picker with permanant white border.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void ColorPicker_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Swaps the wheel's value panel for the picker readout panel and preview swatch.
            // StopColorPicker reverses exactly these four visibility changes.
            m_ColorPickerPreview.Visibility = Visibility.Visible;
            m_ColorPickerRectangle.Visibility = Visibility.Collapsed;
            m_StackPanel_RGB_PickerValues.Visibility = Visibility.Visible;
            m_StackPanel_RGB_WheelValues.Visibility = Visibility.Collapsed;
            StartColorPicker();
        }

        /// <summary>
        /// Defines what happens when the CP is stopped. 
        /// </summary>
        private void StopColorPicker()
        {
            // The flag is cleared first, so mouse reports arriving during teardown are ignored by
            // UserActivity_OnMouseActivity.
            isColorPickerClicked = false;

            // The handler is unsubscribed before Stop, so no callback reaches a half-torn-down
            // session.
            if (userActivity != null)
            {
                userActivity.OnMouseActivity -= UserActivity_OnMouseActivity;
                userActivity.Stop();
                userActivity = null;
            }
            // close/hide the eyedropper window
            if (showArea != null)
            {
                showArea.Close();
                showArea = null;
            }
            // Releasing the override cursor and the capture gives normal mouse behavior back to
            // the rest of the application.
            Mouse.OverrideCursor = null;
            this.ForceCursor = false;
            this.ReleaseMouseCapture();


            // The timer is stopped and its handler removed, so the next StartColorPicker attaches
            // exactly one handler again.
            timer.Stop();
            timer.Tick -= timer_Tick;
            var imageBrush = new System.Windows.Media.ImageBrush();
            m_ColorPickerPreview.Visibility = Visibility.Collapsed;
            m_ColorPickerRectangle.Visibility = Visibility.Visible;
            m_StackPanel_RGB_PickerValues.Visibility = Visibility.Collapsed;
            m_StackPanel_RGB_WheelValues.Visibility = Visibility.Visible;


            // A cancelled session still restores the UI above but leaves the wheel values
            // unchanged.
            if (!isPickerCanceled)
            {
                // get average color of what we selected
                if (startPickerPoint != endPickerPoint)
                {
                    // Normalizes the dragged rectangle to a top-left corner plus positive extents.
                    // For example, start (300,200) and end (100,250) give x 100, width 200, y 200
                    // and height 50.
                    double xCoord, yCoord, tmp, height = 0;
                    if (endPickerPoint.X < startPickerPoint.X)
                    {
                        xCoord = endPickerPoint.X;
                        tmp = (startPickerPoint.X - endPickerPoint.X);
                    }
                    else
                    {
                        xCoord = startPickerPoint.X;
                        tmp = (endPickerPoint.X - startPickerPoint.X);
                    }
                    if (endPickerPoint.Y < startPickerPoint.Y)
                    {
                        yCoord = endPickerPoint.Y;
                        height = (startPickerPoint.Y - endPickerPoint.Y);
                    }
                    else
                    {
                        yCoord = startPickerPoint.Y;
                        height = (endPickerPoint.Y - startPickerPoint.Y);
                    }
                    // Sizes and corners are rounded up to whole pixels.
                    var width = (int)Math.Ceiling(tmp);
                    var height2 = (int)Math.Ceiling(height);
                    var xCoord2 = (int)Math.Ceiling(xCoord);
                    var yCoord2 = (int)Math.Ceiling(yCoord);
                    // Math.Max guarantees at least a 1x1 capture, and the using block disposes the
                    // temporary bitmap. When the two points are equal this branch is skipped, so
                    // colorPicker keeps the single pixel last sampled by timer_Tick.
                    using (var tempBmp = GetScreenArea(xCoord2, yCoord2, Math.Max(1, width), Math.Max(1, height2)))
                    {
                        colorPicker = AverageBitmap(tempBmp);
                    }
                }

                var valueRange = Math.Abs(RGBMaximum - R_DefaultValue);
                var valueFactor = (valueRange / 255);

                if (IsColorPickerValueInverted)
                {
                    // Inverted mapping: a byte c below 255 becomes RGBMinimum × (255/(255−c) +
                    // RGBMinimum), and 255 gives RGBMinimum. With RGBMinimum 0.5 and c 127:
                    // 255/128 ≈ 1.992, plus 0.5 is 2.492, times 0.5 is ≈ 1.246 before clamping.
                    pickerValue_R = colorPicker.R != 255 ? RGBMinimum * ((255f / (255f - colorPicker.R)) + RGBMinimum) : RGBMinimum;
                    pickerValue_G = colorPicker.G != 255 ? RGBMinimum * ((255f / (255f - colorPicker.G)) + RGBMinimum) : RGBMinimum;
                    pickerValue_B = colorPicker.B != 255 ? RGBMinimum * ((255f / (255f - colorPicker.B)) + RGBMinimum) : RGBMinimum;
                }
                else
                {
                    // Direct mapping: a byte c becomes 255/c, and 0 gives RGBMaximum. For example,
                    // c 255 gives 1, c 128 gives ≈ 1.992 and c 51 gives 5. The Bound calls below
                    // then clamp these results, so with RGBMaximum 1 every channel ends at 1.
                    pickerValue_R = colorPicker.R != 0 ? 255f / colorPicker.R : RGBMaximum;
                    pickerValue_G = colorPicker.G != 0 ? 255f / colorPicker.G : RGBMaximum;
                    pickerValue_B = colorPicker.B != 0 ? 255f / colorPicker.B : RGBMaximum;
                }

                // clamp the color to the defined minimum and maximum.
                pickerValue_R = (float)Bound(pickerValue_R, RGBMaximum, RGBMinimum);
                pickerValue_G = (float)Bound(pickerValue_G, RGBMaximum, RGBMinimum);
                pickerValue_B = (float)Bound(pickerValue_B, RGBMaximum, RGBMinimum);

                // A single block around all three assignments makes the whole pick one undo step.
                StartUndoBlock();

                R_CurrentValue = (float)pickerValue_R;
                G_CurrentValue = (float)pickerValue_G;
                B_CurrentValue = (float)pickerValue_B;

                // The thumb position is derived from the new values, and the opposite direction
                // (Validation) is not run here.
                UpdateWheelThumbFromRGBvalues();
                RaiseEvent(new RoutedEventArgs(RGB_ValueChangedEvent));

                EndUndoBlock();
            }
        }
        #endregion
        #endregion

        #region private functions
        static BitmapImage LoadBitmapFromBytes(byte[] data)
        {
            // BitmapCacheOption.OnLoad makes EndInit read the whole stream, so the stream can be
            // disposed when the using block ends. Freeze makes the image immutable, so it can be
            // shared across threads.
            var bitmapImage = new BitmapImage();
            using (var stream = new MemoryStream(data))
            {
                bitmapImage.BeginInit();
                bitmapImage.StreamSource = stream;
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
            }
            return bitmapImage;
        }
        /// <summary>
        /// Mouse callback. If colorpicker is true, check if mouse down / left button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserActivity_OnMouseActivity(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // During a session, the first reported click records the start of the sampling
            // rectangle in screen pixels. A report with two clicks ends the session and applies
            // the color, but only once a start has been recorded.
            if (e.Clicks == 1)
            {
                if (isColorPickerClicked)
                {
                    isLeftMouseButtonClickedDown = true;
                    startPickerPoint = new Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);
                }
            }
            else if (e.Clicks == 2)
            {
                if (isLeftMouseButtonClickedDown)
                {
                    isLeftMouseButtonClickedDown = false;
                    StopColorPicker();
                }
            }
        }

        /// <summary>
        /// Listens to enter events and assigns values to RGB_CompatText if valid input.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ColorWheelRedBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter or Tab commits the box. The event is not marked handled, so Tab still moves
            // focus afterwards.
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                StartUndoBlock();

                var text = m_ColorWheelRedBox.Text;
                // The invariant culture is tried first, so "1.5" parses in every locale. The
                // current-culture fallback then accepts forms like "1,5" in comma-decimal locales,
                // because NumberStyles.Float does not allow thousands separators in the invariant
                // parse.
                if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var val) || float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out val))
                {
                    // The value is rounded to three decimals, matching the display format, and
                    // then clamped. With RGBMaximum 1, typing "7.12345" becomes 7.123 and then 1.
                    val = (float)Math.Round(val, 3);
                    val = Math.Max(val, RGBMinimum);
                    val = Math.Min(val, RGBMaximum);
                }
                else
                {
                    // Text that parses in neither culture resets the channel to its default
                    // instead of keeping the old value.
                    val = R_DefaultValue;
                }
                R_CurrentValue = val;
                // The box is rewritten in the canonical invariant format, so it shows exactly the
                // stored value.
                m_ColorWheelRedBox.Text = val.ToString(format, CultureInfo.InvariantCulture);
                UpdateWheelThumbFromRGBvalues();
                RaiseEvent(new RoutedEventArgs(RGB_ValueChangedEvent));
                EndUndoBlock();
            }

        }

        /// <summary>
        /// Listens to enter events and assigns values to RGB_CompatText if valid input.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ColorWheelGreenBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                // The undo label built by StartUndoBlock already contains the newly typed text,
                // because the box is read before being rewritten.
                StartUndoBlock();

                var text = m_ColorWheelGreenBox.Text;
                if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var val) || float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out val))
                {
                    val = (float)Math.Round(val, 3);
                    val = Math.Max(val, RGBMinimum);
                    val = Math.Min(val, RGBMaximum);
                }
                else
                {
                    // Unparsable green text falls back to G_DefaultValue, which CalcColorVector
                    // also uses as the midpoint for every channel when RGBMaximum is above 2.
                    val = G_DefaultValue;
                }
                G_CurrentValue = val;
                m_ColorWheelGreenBox.Text = val.ToString(format, CultureInfo.InvariantCulture);
                UpdateWheelThumbFromRGBvalues();
                RaiseEvent(new RoutedEventArgs(RGB_ValueChangedEvent));
                EndUndoBlock();
            }
        }

        /// <summary>
        /// Listens to enter events and assigns values to RGB_CompatText if valid input.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ColorWheelBlueBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                // The blue handler follows the same order as red: open the block, parse, clamp,
                // store, reposition the thumb, raise the event, close the block.
                StartUndoBlock();

                var text = m_ColorWheelBlueBox.Text;
                if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var val) || float.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out val))
                {
                    val = (float)Math.Round(val, 3);
                    val = Math.Max(val, RGBMinimum);
                    val = Math.Min(val, RGBMaximum);
                }
                else
                {
                    val = B_DefaultValue;
                }
                B_CurrentValue = val;
                m_ColorWheelBlueBox.Text = val.ToString(format, CultureInfo.InvariantCulture);
                UpdateWheelThumbFromRGBvalues();
                RaiseEvent(new RoutedEventArgs(RGB_ValueChangedEvent));
                EndUndoBlock();
            }
        }

        /// <summary>
        /// "Misc" function to update labels from WPF GUI
        /// </summary>
        private void SetupStrings()
        {
            // Only the three channel labels are localized here. The wheel name comes from
            // ColorWheelName.
            m_ColorWheelRed.Content = LRZ("ColorWheel.R");
            m_ColorWheelGreen.Content = LRZ("ColorWheel.G");
            m_ColorWheelBlue.Content = LRZ("ColorWheel.B");
        }

        /// <summary>
        /// Return a localized string.
        /// </summary>
        /// <param name="id">Identifier in strings.</param>
        /// <returns>Returns string.</returns>
        public static string LRZ(string id)
        {
            // Prefixes the id with the window's namespace key. For example, "ColorWheel.R" becomes
            // "ColorGradingWindow.ColorWheel.R".
            return CalsaVel.Vegas.Vegas.LRZ("ColorGradingWindow." + id);
        }

        /// <summary>
        /// Sets the Vegas instance. Called by Plugin.
        /// </summary>
        internal void SetVegas(Vegas vegas)
        {
            _vegas = vegas;
        }

        /// <summary>
        /// SetCursorPos takes screen pixel coordinates, which is why callers convert the thumb
        /// position with PointToScreen first.
        /// </summary>
        [DllImport("User32.dll", EntryPoint = "SetCursorPos")]
        private static extern bool SetCursorPos(int X, int Y);
        [DllImport("User32.dll", EntryPoint = "SystemParametersInfo")]
        private static extern bool SystemParametersInfo(UInt32 uiAction, UInt32 uiParam, IntPtr pvParam, UInt32 fWinIni);

        /// <summary>
        /// Called before each screen copy, so Cursor.Position and CopyFromScreen agree in physical
        /// pixels on scaled displays.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool SetProcessDPIAware();

        /// <summary>
        /// Sets the Color Gradient stops in/out to R,G,B values.
        /// </summary>
        public void UpdateLineColor()
        {
            // FromScRgb takes alpha first, so the gradient runs from a fully transparent version
            // of the current color to the opaque one. The scRGB floats allow channel values above
            // 1.
            m_ColorWheelColorIn.Color = Color.FromScRgb(0.0f, this.R_CurrentValue, this.G_CurrentValue, this.B_CurrentValue);
            m_ColorWheelColorOut.Color = Color.FromScRgb(1.0f, this.R_CurrentValue, this.G_CurrentValue, this.B_CurrentValue);
        }

        #region public functions
        /// <summary>
        /// Calls UpdateLineColor when thumb moved
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ColorWheelThumbTranslation_Changed(object sender, System.EventArgs e)
        {
            // Draws the gradient line from the thumb outward to twice its offset. Each axis with a
            // negative coordinate instead starts at 0 and ends at the thumb. For example, a thumb
            // at (20,-10) gives a line from (20,0) to (40,-10), and the negative Y swaps the stop
            // offsets.
            m_ColorWheelColorLine.X1 = m_ColorWheelThumbTranslation.X;
            m_ColorWheelColorLine.Y1 = m_ColorWheelThumbTranslation.Y;
            m_ColorWheelColorLine.X2 = m_ColorWheelThumbTranslation.X * 2.0f;
            m_ColorWheelColorLine.Y2 = m_ColorWheelThumbTranslation.Y * 2.0f;
            m_ColorWheelColorIn.Offset = 0.0f;
            m_ColorWheelColorOut.Offset = 1.0f;
            if (m_ColorWheelThumbTranslation.X < 0.0f)
            {
                m_ColorWheelColorLine.X1 = 0.0f;
                m_ColorWheelColorLine.X2 = m_ColorWheelThumbTranslation.X;
            }

            if (m_ColorWheelThumbTranslation.Y < 0.0f)
            {
                m_ColorWheelColorLine.Y1 = 0.0f;
                m_ColorWheelColorLine.Y2 = m_ColorWheelThumbTranslation.Y;
                m_ColorWheelColorIn.Offset = 1.0f;
                m_ColorWheelColorOut.Offset = 0.0f;
            }

            UpdateLineColor();
        }

        /// <summary>
        /// Sets the RGB values to default given by parameters.
        /// </summary>
        public void ThumbReset()
        {
            // Restores defaults, texts and a centered thumb, then raises one change event. It
            // opens no undo block, so callers wrap it when one is wanted.
            R_CurrentValue = R_DefaultValue;
            G_CurrentValue = G_DefaultValue;
            B_CurrentValue = B_DefaultValue;
            m_ColorWheelRedBox.Text = R_CurrentValue.ToString(format, CultureInfo.InvariantCulture);
            m_ColorWheelGreenBox.Text = G_CurrentValue.ToString(format, CultureInfo.InvariantCulture);
            m_ColorWheelBlueBox.Text = B_CurrentValue.ToString(format, CultureInfo.InvariantCulture);
            m_ColorWheelThumbTranslation.X = 0;
            m_ColorWheelThumbTranslation.Y = 0;
            RaiseEvent(new RoutedEventArgs(RGB_ValueChangedEvent));
        }

        /// <summary>
        /// Uses 3 colors vectors of angle 120*. "The standard" RGB to color mapping.
        /// </summary>
        /// <param name="colorVal"></param>
        /// <param name="colorAngle"></param>
        /// <returns></returns>
        private Vector CalcColorVector(float colorVal, double colorAngle)
        {
            // Maps a channel value to a signed length along its axis angle. When RGBMaximum is at
            // most 2, [min, max] maps linearly to [-1, 1]: with min 0 and max 2, a value of 1.5
            // gives 0.5. Otherwise the range is split at G_DefaultValue: with min 0, default 1 and
            // max 4, the value 2.5 gives 0.5 and 0.5 gives -0.5.
            double toScale;
            if (this.RGBMaximum <= 2.0)
            {
                var half = (this.RGBMaximum - this.RGBMinimum) / 2.0;
                var mid = this.RGBMinimum + half;
                var factor = 1 / half;

                toScale = (colorVal - mid) * factor;
            }
            else
            {
                if (colorVal >= this.G_DefaultValue)
                {
                    toScale = (colorVal - this.G_DefaultValue) * (1.0 / (this.RGBMaximum - this.G_DefaultValue));
                }
                else
                {
                    toScale = (colorVal - this.G_DefaultValue) * (1.0 / (this.G_DefaultValue - this.RGBMinimum));
                }
            }

            // The returned vector has length |toScale| and points along colorAngle, or the
            // opposite way when toScale is negative.
            var colorAngleRad = colorAngle * Math.PI / 180.0;
            return new Vector(toScale * Math.Cos(colorAngleRad), toScale * Math.Sin(colorAngleRad));
        }

        /// <summary>
        /// Converts a vector into a radius limited to the given value and an angle.
        /// </summary>
        /// <param name="point"></param>
        /// <param name="limit"></param>
        /// <param name="radius"></param>
        /// <param name="angle"></param>
        private void CalcPolarLimitedFromVector(Vector point, float limit, out float radius, out float angle)
        {
            // Scales the vector's length by the limit divided by a branch-specific constant and
            // clamps the result. With limit 100, RGBMaximum 2 and a length of 1, radius is 100/2.8
            // ≈ 35.7. The length is never negative, so only the upper clamp can act.
            var magic = RGBMaximum <= 2.0 ? (limit / 2.8) : (limit / 2.325);
            var tmp = magic * Math.Sqrt(Math.Pow(point.X, 2.0) + Math.Pow(point.Y, 2.0));
            radius = (float)Bound(tmp, limit, -limit);

            // Converts the atan2 angle to degrees and subtracts it from a branch-specific
            // constant, which both mirrors the direction and shifts it.
            angle = (float)(Math.Atan2(point.Y, point.X) * 180.0 / Math.PI);
            angle = (RGBMaximum <= 2 ? 88.50f : 94.79f) - angle;
        }

        /// <summary>
        /// Adds ability to convert between Cartesian and "Atan2" polar coordinates
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        private static Point CartesianToPolar(double x, double y)
        {
            // Returns a Point whose X is the radius and whose Y is the angle in degrees in [0,
            // 360). For example, (0,-1) gives an atan2 of -90°, which becomes 270.
            var r = Math.Sqrt(x * x + y * y);
            var theta = Math.Atan2(y, x);

            return new Point(r, ConvertRadiansToDegrees(theta));
        }

        /// <summary>
        /// Casting for CartesianToPolar
        /// </summary>
        /// <param name="point"></param>
        /// <returns></returns>
        private static Point CartesianToPolar(Point point)
        {
            // Unpacks the point's X and Y into the coordinate overload.
            return CartesianToPolar(point.X, point.Y);
        }

        /// <summary>
        /// Equivalent to calling <see cref="Math.Cos(double)" /> and <see cref="Math.Sin(double)"/>. Does Degree-To-Radian calculation.
        /// </summary>
        /// <param name="radius"></param>
        /// <param name="angle"></param>
        /// <returns></returns>
        private static Point PolarToCartesian(double radius, double angle)
        {
            // The inverse of CartesianToPolar, with the angle in degrees. For example, (2, 90)
            // gives (≈0, 2).
            var x = radius * Math.Cos(angle * Math.PI / 180.0);
            var y = radius * Math.Sin(angle * Math.PI / 180.0);
            return new Point(x, y);
        }
        private static Point PolarToCartesian(Point point)
        {
            // Treats X as the radius and Y as the angle in degrees, matching what CartesianToPolar
            // returns.
            return PolarToCartesian(point.X, point.Y);
        }

        public static double ConvertRadiansToDegrees(double radians)
        {
            // The constant is 180/π. Because atan2 returns values in (-π, π], shifting negatives
            // by 360 puts every result in [0, 360]; -π/2 becomes 270.
            var result = 57.295779513082320876798154814105 * radians;
            if (result < 0)
                return 360 + result;
            return result;
        }

        /// <summary>
        /// Calls the CalcColorVector and then calcpolarlimitedfromvector methods to turn color values into then cartesian coordinate system then to the polar plane.
        /// </summary>
        public void UpdateWheelThumbFromRGBvalues()
        {
            // Builds one vector per channel at its axis angle and sums them, so values at their
            // midpoint contribute nothing. The red axis is placed at 185 degrees.
            var xR = CalcColorVector(this.R_CurrentValue, 185);
            var xG = CalcColorVector(this.G_CurrentValue, thetaG);
            var xB = CalcColorVector(this.B_CurrentValue, thetaB);

            var xVector = xR + xG + xB;

            //convert cartesian coordinate to polar coordinates
            CalcPolarLimitedFromVector(xVector, (float)(this.m_ColorWheel.ActualWidth / 2),
                out float radius, out float angle);
            var vector = new Vector();
            var angleRad = angle * Math.PI / 180.0;
            // Only the X component is stretched by 1.35, and Y is left as computed.
            var magnitudeFactor = 1.35;
            vector.X = magnitudeFactor * radius * Math.Cos(angleRad);
            vector.Y = radius * Math.Sin(angleRad);

            this.m_ColorWheelThumbTranslation.X = vector.X;
            this.m_ColorWheelThumbTranslation.Y = vector.Y;

        }

        /// <summary>
        /// Dual Event Handling for double mouse click and central reset button clicked.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void OnReset(object sender, MouseButtonEventArgs e)
        {
            // Resets the luminance slider and the wheel inside one undo block, so a single undo
            // reverts both.
            StartUndoBlock();
            Y_CurrentValue = Y_DefaultValue;
            m_ColorWheelSlider.SliderCurrentValue = m_ColorWheelSlider.SliderDefaultValue;
            m_ColorWheelSlider.m_sliderValue.Text = m_ColorWheelSlider.SliderCurrentValue.ToString(format, CultureInfo.InvariantCulture);
            // Converts the default value to a pixel offset. With min 0, max 2, default 1 and
            // SliderWidth 202, the offset is 0.5 × 200 = 100.
            m_ColorWheelSlider.ThumbTranslation.X =
                (m_ColorWheelSlider.SliderDefaultValue - m_ColorWheelSlider.SliderMinimum) /
                (m_ColorWheelSlider.SliderMaximum - m_ColorWheelSlider.SliderMinimum) *
                (m_ColorWheelSlider.SliderWidth - 2);

            // The colored track is as wide as the thumb offset, but never negative.
            m_ColorWheelSlider.m_ColoredTrack.Width = Math.Max(0.0, m_ColorWheelSlider.ThumbTranslation.X);

            // ThumbReset raises RGB_ValueChanged. Assigning Y_DefaultValue above raises
            // Y_ValueChanged only if Y actually changed.
            ThumbReset();
            EndUndoBlock();
        }

        public void UpdateSliderThumb()
        {
            // Uses the same mapping as OnReset but with the current value. For example, a current
            // value of 0.5 on a 0-to-2 slider that is 202 wide gives 50.
            m_ColorWheelSlider.ThumbTranslation.X =
                            (m_ColorWheelSlider.SliderCurrentValue - m_ColorWheelSlider.SliderMinimum) /
                (m_ColorWheelSlider.SliderMaximum - m_ColorWheelSlider.SliderMinimum) *
                (m_ColorWheelSlider.SliderWidth - 2);

            m_ColorWheelSlider.m_ColoredTrack.Width = Math.Max(0.0, m_ColorWheelSlider.ThumbTranslation.X);
        }

        /// <summary>
        /// Resets on left double click, jumps the thumb to the cursor on right double click, otherwise starts tracking the mouse.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ColorWheel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Focusing the thumb routes arrow keys to m_ColorWheelThumb_PreviewKeyDown.
            m_ColorWheelThumb.Focus();
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                StartUndoBlock();
                ThumbReset();
                EndUndoBlock();
            }
            else if (e.ChangedButton == MouseButton.Right && e.ClickCount == 2)
            {
                // A right double-click computes the offset from the thumb to the cursor, both
                // relative to the wheel center. The cursor point is also passed as the fallback,
                // so a click outside the circle lands the thumb on the rim toward the cursor.
                var cursorToColorWheelCenter = e.GetPosition(this.m_ColorWheelCenter);
                var difference = new Vector(
                    cursorToColorWheelCenter.X - this.m_ColorWheelThumbTranslation.X,
                    cursorToColorWheelCenter.Y - this.m_ColorWheelThumbTranslation.Y);
                Validation(difference, cursorToColorWheelCenter);
                StartUndoBlock();
                RaiseEvent(new RoutedEventArgs(RGB_ValueChangedEvent));
                EndUndoBlock();
                m_ColorWheelThumb.UpdateLayout();
            }
            else
            {
                // A single press on the wheel starts tracking. m_ColorWheel_MouseMove then turns
                // the first movement into a thumb drag.
                this.m_ColorWheel.CaptureMouse();
                _lastPoint = e.GetPosition(this.m_ColorWheel);
            }
        }

        private void m_ColorWheel_MouseMove(object sender, MouseEventArgs e)
        {
            // Acts only while a wheel press is tracked, and only once the pointer has actually
            // moved from the recorded point.
            if (_lastPoint != null)
            {
                var thisPoint = e.GetPosition(m_ColorWheel);
                if (_lastPoint != thisPoint)
                {
                    // get position of window
                    var position = m_ColorWheelThumb.PointToScreen(new Point(0.0, 0.0));
                    // Moves the system cursor to the thumb's screen center, so the drag continues
                    // from the thumb without making it jump to the cursor.
                    var value = SetCursorPos(
                        (int)(position.X + (this.m_ColorWheelThumb.Width / 2.0)),
                        (int)(position.Y + (this.m_ColorWheelThumb.Height / 2.0)));

                    // forcibly cancel mouse change; might error out.
                    m_ColorWheel_MouseUp(null, null);
                    // Wheel tracking is ended through the MouseUp handler, which ignores its
                    // arguments, and a synthesized left-button event hands the gesture to
                    // Thumb_MouseDown.
                    var eFactory = new System.Windows.Input.MouseButtonEventArgs(e.MouseDevice, e.Timestamp, MouseButton.Left);

                    // Restart by "calling" mousedown
                    Thumb_MouseDown(null, eFactory);
                }
            }

        }

        /// <summary>
        /// Releases the mouse capture and stops tracking the mouse.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void m_ColorWheel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clears tracking, so later moves over the wheel do nothing until the next press.
            this.m_ColorWheel.ReleaseMouseCapture();
            _lastPoint = null;
            m_ColorWheel.Cursor = System.Windows.Input.Cursors.Arrow;
        }

        public static int GetMouseSpeed()
        {
            // Allocates a 4-byte buffer for the int result, reads it and frees it again. Windows
            // reports the pointer speed on a scale of 1 to 20.
            IntPtr pvParam = Marshal.AllocCoTaskMem(4);
            SystemParametersInfo(SPI_GETMOUSESPEED, 0, pvParam, 0);
            int result = Marshal.ReadInt32(pvParam);
            Marshal.FreeCoTaskMem(pvParam);
            return result;
        }
        public static void SetMouseSpeed(int speed = 10)
        {
            // For this action Windows takes the speed itself in pvParam rather than a pointer,
            // hence the IntPtr built from the number. With fWinIni 0, the change is not written to
            // the user profile.
            IntPtr speedPtr = new IntPtr(speed);
            var value = SystemParametersInfo(SPI_SETMOUSESPEED, 0, speedPtr, 0);
        }
        /// <summary>
        /// Dual event handling for both center reset wheel by double mouse left click and for detachment of the thumb aka left mouse click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Thumb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Returns early while a drag is already active. This makes a repeated or synthesized
            // press harmless.
            if (isLeftMouseKeyDown)
                return;
            m_ColorWheelThumb.Focus();
            // The block opens before the branch. A double-click reset closes it at once, while a
            // drag leaves it open until Thumb_MouseUp or Thumb_LostMouseCapture.
            StartUndoBlock();
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                ThumbReset();
                EndUndoBlock();
            }
            else
            {
                isThumbMoving = true;
                m_ColorWheelThumb.CaptureMouse();
                // The cursor is hidden during the drag. Thumb_MouseUp later moves it to the thumb
                // and shows it again.
                m_ColorWheelThumb.Cursor = System.Windows.Input.Cursors.None;

                // STASH MOUSE SPEED
                _defaultMouseSpeed = GetMouseSpeed();
                // The speed is lowered to 1 only when the left button is physically down. That
                // slows the pointer for fine moves and arms the re-entry guard.
                if (Mouse.LeftButton == MouseButtonState.Pressed)
                {
                    isLeftMouseKeyDown = true;
                    SetMouseSpeed(1);
                }
                //normal speed=10
                _lastPoint = e.GetPosition(m_ColorWheel);
            }
        }

        private void Thumb_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                // Each move applies only the delta since the last event. With Ctrl and the default
                // modifier of 0.1, a 10-pixel move shifts the thumb by 1 pixel.
                if (_lastPoint != null)
                {
                    var thisPoint = e.GetPosition(m_ColorWheel);
                    var difference = thisPoint - _lastPoint.Value;

                    // The baseline is updated before scaling, so the next delta is measured from
                    // the real pointer position.
                    _lastPoint = thisPoint;
                    if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                    {
                        difference *= controlKeyModifier;
                    }

                    

                    // The cursor position relative to the center is the fallback for rim
                    // projection when the moved thumb would leave the circle.
                    var cursorToColorWheelCenter = e.GetPosition(m_ColorWheelCenter);
                    Validation(difference, cursorToColorWheelCenter);

                    // The event is raised only while an undo block is open, and StartUndoBlock
                    // opens one only when _vegas is set and the panel check passes.
                    if (_undoBlock != null)
                    {
                        RaiseEvent(new RoutedEventArgs(RGB_ValueChangedEvent));
                    }

                }
            }
            catch (Exception)
            {
                // Any exception during a move restores the system pointer speed and clears the
                // drag flag.
                isLeftMouseKeyDown = false;
                SetMouseSpeed(_defaultMouseSpeed);
            }
        }

        private void Thumb_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Restores the pointer speed and closes the drag's undo block.
            SetMouseSpeed(_defaultMouseSpeed);
            EndUndoBlock();
            _lastPoint = null;
            m_ColorWheelThumb.ReleaseMouseCapture();
            // Puts the hidden cursor back at the thumb's screen center before showing it again,
            // since the slowed pointer no longer matches the thumb's position.
            var position = m_ColorWheelThumb.PointToScreen(new Point(0.0, 0.0));
            SetCursorPos((int)(position.X + (this.m_ColorWheelThumb.Width / 2.0)), (int)(position.Y + (this.m_ColorWheelThumb.Height / 2.0)));

            m_ColorWheelThumb.Cursor = System.Windows.Input.Cursors.Arrow;
            isThumbMoving = false;
            isLeftMouseKeyDown = false;
        }

        private void Thumb_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // Covers capture loss without a mouse up. Releasing capture in Thumb_MouseUp also
            // triggers this handler, where the repeated calls find the block already null.
            SetMouseSpeed(_defaultMouseSpeed);
            EndUndoBlock();
            _lastPoint = null;
            isThumbMoving = false;
            isLeftMouseKeyDown = false;
        }

        /// <summary>
        /// Validation method calls DistanceToSegment to judge how long the thumb is from the actual center and uses parameters to stretch out plane.
        /// Both linear values and polar (theta) values are set.
        /// </summary>
        /// <param name="offset">Offset of the thumb</param>
        /// <param name="cursorToColorWheelCenter">Cursor position relative to the wheel center</param>
        private void Validation(Vector offset, Point cursorToColorWheelCenter)
        {
            // Obtain ActualWidth
            // allows scaling or dynamic window size
            if (!isPointsSetUp && Math.Abs(m_ColorWheel.ActualWidth - m_ColorWheel.ActualHeight) <= double.Epsilon)
            {
                // The axis endpoints are built once, and only when the wheel is square. With width
                // 201 the scale is 100, giving ptR1 (100, 8.7), ptG1 (100, -83.9) and ptB1 (100,
                // 214.5). Until then all six points stay at (0,0).
                var scale = (int)(m_ColorWheel.ActualWidth / 2);
                ptR1 = new Point(scale, scale * angleR);
                ptR2 = new Point(-1 * scale, -1 * scale * angleR);
                ptG1 = new Point(scale, scale * angleG);
                ptG2 = new Point(-1 * scale, -1 * scale * angleG);
                ptB1 = new Point(scale, scale * angleB);
                ptB2 = new Point(-1 * scale, -1 * scale * angleB);
                isPointsSetUp = true;
            }

            // Grab existing coordinate
            Point tmpPoint = new Point(m_ColorWheelThumbTranslation.X, m_ColorWheelThumbTranslation.Y);

            // Add its offset
            var tmpPoint2 = tmpPoint + offset;

            // add squares
            var xsq = tmpPoint2.X * tmpPoint2.X;
            // Compares squared distances to avoid a square root. With width 200, (60,80) gives
            // 10000 against a limit of 10000 and is inside, while (80,80) gives 12800 and is
            // outside.
            var ysq = tmpPoint2.Y * tmpPoint2.Y;
            var halfWindowToSqr = m_ColorWheel.ActualWidth / 2 * (m_ColorWheel.ActualWidth / 2);

            // Check if on the colorwheel valid plane
            var isValid = Math.Round(xsq + ysq, 5) <= Math.Round(halfWindowToSqr, 5);

            // Bound the thumb within the wheel
            if (isValid)
            {
                // Inside the circle, the offset is applied and each axis is also clamped to half
                // the wheel's size.
                tmpPoint.X = Bound(tmpPoint.X + offset.X, m_ColorWheel.ActualWidth / 2, m_ColorWheel.ActualWidth / -2);
                m_ColorWheelThumbTranslation.X = tmpPoint.X;

                tmpPoint.Y = Bound(tmpPoint.Y + offset.Y, m_ColorWheel.ActualHeight / 2, m_ColorWheel.ActualHeight / -2);
                m_ColorWheelThumbTranslation.Y = tmpPoint.Y;
            }
            else
            {
                // transform
                var x = cursorToColorWheelCenter.X;
                // Outside the circle, the fallback point's direction is normalized and scaled to
                // the rim. With a radius of 100, a cursor at (30,40) has length 50 and yields
                // (60,80).
                var y = cursorToColorWheelCenter.Y;

                var factorScalar = Math.Sqrt(Math.Pow(x, 2) + Math.Pow(y, 2));

                // plot the vector onto the circle
                var vectorX = x / factorScalar;
                var vectorY = y / factorScalar;

                // plot this VECTOR onto the circle to get an APPROX POSITION that our cursor is already positioned at.
                tmpPoint.X = (m_ColorWheel.ActualWidth / 2) * vectorX;
                tmpPoint.Y = (m_ColorWheel.ActualHeight / 2) * vectorY;

                m_ColorWheelThumbTranslation.X = tmpPoint.X;
                m_ColorWheelThumbTranslation.Y = tmpPoint.Y;
            }


            //y-"up down".
            tmpPoint.Y *= -1;

            // red
            if (tmpPoint.Y < tmpPoint.X * angleR)
            {
                // After Y is flipped so up is positive, red moves toward RGBMinimum below its line
                // and toward RGBMaximum above it, scaled by the normalized distance d. With
                // default 1, min 0, max 2 and d 0.5, the value is 0.5 below the line and 1.5 above
                // it.
                R_CurrentValue = (float)((RGBMinimum - R_DefaultValue) * DistanceToSegment(tmpPoint, ptR1, ptR2, out closest)) + R_DefaultValue;
            }
            else
            {
                R_CurrentValue = (float)((RGBMaximum - R_DefaultValue) * DistanceToSegment(tmpPoint, ptR1, ptR2, out closest)) + R_DefaultValue;
            }

            Bound(R_CurrentValue, RGBMaximum, RGBMaximum);
            // The box is refreshed after each channel, so the texts always match the stored
            // values.
            m_ColorWheelRedBox.Text = R_CurrentValue.ToString(format, CultureInfo.InvariantCulture);

            // green
            if (tmpPoint.Y < tmpPoint.X * angleG)
                G_CurrentValue = (float)((RGBMaximum - G_DefaultValue) * DistanceToSegment(tmpPoint, ptG1, ptG2, out closest)) + G_DefaultValue;
            else
            {
                // Green and blue use the opposite sides from red: points below their lines move
                // toward RGBMaximum. At the center, d is 0 for all three lines, so every channel
                // equals its default.
                G_CurrentValue = (float)((RGBMinimum - G_DefaultValue) * DistanceToSegment(tmpPoint, ptG1, ptG2, out closest)) + G_DefaultValue;
            }
            Bound(G_CurrentValue, RGBMaximum, RGBMaximum);
            m_ColorWheelGreenBox.Text = G_CurrentValue.ToString(format, CultureInfo.InvariantCulture);

            // blue
            if (tmpPoint.Y < tmpPoint.X * angleB)
            {
                // Blue's line is the steepest (slope ≈ 2.145), so horizontal moves change it
                // mostly through the side test and vertical moves through distance.
                B_CurrentValue = (float)((RGBMaximum - B_DefaultValue) * DistanceToSegment(tmpPoint, ptB1, ptB2, out closest)) + B_DefaultValue;
            }
            else
            {
                B_CurrentValue = (float)((RGBMinimum - B_DefaultValue) * DistanceToSegment(tmpPoint, ptB1, ptB2, out closest)) + B_DefaultValue;
            }
            Bound(B_CurrentValue, RGBMaximum, RGBMaximum);
            m_ColorWheelBlueBox.Text = B_CurrentValue.ToString(format, CultureInfo.InvariantCulture);

            // The gradient is refreshed directly here so the tint follows the new values at once.
            UpdateLineColor();
        }
        #endregion


        #region math
        /// <summary>
        /// Method to calculate distance to pt from closest point on line. Updates the closest point also.
        /// The result is scaled and bounded to the range of the wheel.
        /// </summary>
        /// <param name="pt"></param>
        /// <param name="p1"></param>
        /// <param name="p2"></param>
        /// <param name="closest"></param>
        /// <returns></returns>
        private double DistanceToSegment(Point pt, Point p1, Point p2, out Point closest)
        {
            // Projects pt onto the segment p1–p2 and measures the distance to the nearest point.
            // When p1 equals p2, it returns the raw pixel distance without the normalization
            // below.
            var dx = p2.X - p1.X;
            var dy = p2.Y - p1.Y;

            if (dx == 0.0 && dy == 0.0)
            {
                closest = p1;
                dx = pt.X - p1.X;
                dy = pt.Y - p1.Y;
                return Math.Sqrt(dx * dx + dy * dy);
            }

            // t is the projection's position along the segment: 0 at p1 and 1 at p2. Values
            // outside [0, 1] snap to the nearest endpoint.
            var t = ((pt.X - p1.X) * dx + (pt.Y - p1.Y) * dy) / (dx * dx + dy * dy);
            if (t < 0.0)
            {
                closest = new Point(p1.X, p1.Y);
                dx = pt.X - p1.X;
                dy = pt.Y - p1.Y;
            }
            else if (t > 1.0)
            {
                closest = new Point(p2.X, p2.Y);
                dx = pt.X - p2.X;
                dy = pt.Y - p2.Y;
            }
            else
            {
                closest = new Point(p1.X + t * dx, p1.Y + t * dy);
                dx = pt.X - closest.X;
                dy = pt.Y - closest.Y;
            }
            var ret = Math.Sqrt(dx * dx + dy * dy);
            // Normalizes the distance and clamps it. With p1 (100,0), p2 (-100,0) and pt (0,50), t
            // is 0.5, the distance is 50, and 50/85/0.6 ≈ 0.980. A distance of 60 gives ≈ 1.176,
            // which is clamped to 1.
            ret = ret / 85 / 0.6;
            ret = Bound(ret, 1, -1);
            return ret;
        }

        /// <summary>
        /// Bound value to given range.
        /// </summary>
        /// <param name="input"></param>
        /// <param name="max"></param>
        /// <param name="min"></param>
        /// <returns></returns>
        private double Bound(double input, double max, double min)
        {
            // The minimum is applied before the maximum, so if min exceeds max the result is
            // always max. For example, Bound(5, 1, -1) is 1.
            input = Math.Max(input, min);
            input = Math.Min(input, max);
            return input;
        }
        #endregion

        #region screen_reading
        /// <summary>
        /// Updates the color picker preview and the eyedropper area; cancels on escape.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void timer_Tick(object sender, EventArgs e)
        {
            try
            {
                // Escape is polled on each tick. The cancel flag is set before stopping, so
                // StopColorPicker applies no color.
                if (Keyboard.IsKeyDown(Key.Escape))
                {
                    isPickerCanceled = true;
                    StopColorPicker();
                    return;
                }

                // The end point follows the cursor on each tick, and the preview samples the pixel
                // under it.
                endPickerPoint = new Point(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y);
                colorPicker = UpdatePreviewPickerRectangle();

                // The region window appears only after a start click and once the cursor has moved
                // away from it.
                if (isLeftMouseButtonClickedDown && startPickerPoint != endPickerPoint)
                {
                    if (showArea == null)
                    {
                        // Created lazily on the first tick that needs it, then reused for the rest
                        // of the session.
                        showArea = new ScreenEyedropperArea();
                        showArea.Show();
                    }
                    // create the eyedropper window
                    showArea.Bounds = new System.Drawing.Rectangle(
                        (int)Math.Min(endPickerPoint.X, startPickerPoint.X),
                        (int)Math.Min(endPickerPoint.Y, startPickerPoint.Y),
                        (int)Math.Max(endPickerPoint.X, startPickerPoint.X) - (int)Math.Min(endPickerPoint.X, startPickerPoint.X),
                        (int)Math.Max(endPickerPoint.Y, startPickerPoint.Y) - (int)Math.Min(endPickerPoint.Y, startPickerPoint.Y));
                }
            }
            catch (Exception)
            {
            }
        }

        private System.Drawing.Color UpdatePreviewPickerRectangle()
        {
            var screenColor = GetScreenColor();
            // Integer projects show 0–255 bytes. Otherwise each byte is divided by 255 and shown
            // with three decimals, so 128 becomes 0.502, formatted in the current culture.
            if (_vegas.Project.Video.PixelFormat == CalsaVel.Vegas.PixelFormat.Int8)
            {
                m_ColorWheelPickerRedBox.Text = screenColor.R.ToString();
                m_ColorWheelPickerGreenBox.Text = screenColor.G.ToString();
                m_ColorWheelPickerBlueBox.Text = screenColor.B.ToString();
            }
            else // floating point values
            {
                m_ColorWheelPickerRedBox.Text = (screenColor.R / 255.0f).ToString("0.000");
                m_ColorWheelPickerGreenBox.Text = (screenColor.G / 255.0f).ToString("0.000");
                m_ColorWheelPickerBlueBox.Text = (screenColor.B / 255.0f).ToString("0.000");
            }
            m_ColorPickerPreview.Fill = new System.Windows.Media.SolidColorBrush
            (
                System.Windows.Media.Color.FromArgb(screenColor.A, screenColor.R, screenColor.G, screenColor.B)
            );
            return screenColor;
        }

        private float GetRangeSteps(int color, float defaultValue, float centerValue = 128.0f)
        {
            // In inverted mode the byte is flipped first. Bytes up to 128 map from RGBMinimum up
            // to the default; larger bytes, reduced by 127, map from the default up to RGBMaximum.
            if (IsColorPickerValueInverted)
            {
                color = 255 - color;
            }
            var minSubHalfOfDefault = Math.Abs(defaultValue - RGBMinimum);
            var minOrDefault = RGBMinimum;
            if (color > 128)
            {
                minSubHalfOfDefault = Math.Abs(RGBMaximum - defaultValue);
                minOrDefault = defaultValue;
                color -= 127;
            }

            // With min 0, default 1 and max 2: a byte of 64 gives 0.5, 129 gives 2/128 + 1 ≈
            // 1.016, and 255 gives 128/128 + 1 = 2.
            return (color * (minSubHalfOfDefault / centerValue)) + minOrDefault;
        }

        private System.Drawing.Color GetScreenColor()
        {
            // Copies the single pixel under the cursor into a 1x1 bitmap and returns it with its
            // alpha byte.
            SetProcessDPIAware();
            var bmp = new System.Drawing.Bitmap(1, 1, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            using (System.Drawing.Graphics gdest = System.Drawing.Graphics.FromImage(bmp))
            {
                gdest.CopyFromScreen(System.Windows.Forms.Cursor.Position.X, System.Windows.Forms.Cursor.Position.Y, 0, 0, new System.Drawing.Size(1, 1));
                return bmp.GetPixel(0, 0);
            }
        }
        private System.Drawing.Color AverageScreenArea(int left, int top, int width, int height)
        {
            // Captures the rectangle and averages it.
            var bitmap = GetScreenArea(left, top, width, height);
            return AverageBitmap(bitmap);
        }

        private System.Drawing.Bitmap GetScreenArea(int left, int top, int width, int height)
        {
            SetProcessDPIAware();
            // The caller owns and must dispose the returned bitmap, as StopColorPicker does with
            // its using block.
            var bmp = new System.Drawing.Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            using (System.Drawing.Graphics gdest = System.Drawing.Graphics.FromImage(bmp))
            {
                gdest.CopyFromScreen(left, top, 0, 0, new System.Drawing.Size(width, height));
            }
            return bmp;
        }

        private System.Drawing.Color AverageBitmap(System.Drawing.Bitmap bitmap)
        {
            // Locking the bits as 32bppArgb gives 4 bytes per pixel in blue, green, red, alpha
            // order. Rows of that format have no padding, so width × height × 4 bytes cover the
            // whole image.
            var width = bitmap.Width;
            var height = bitmap.Height;

            var bitmapData = bitmap.LockBits(new System.Drawing.Rectangle(0, 0, width, height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            int bufferSize = width * height;
            int bbp = 4;
            var bitmapBuffer = new byte[bufferSize * bbp];

            System.Runtime.InteropServices.Marshal.Copy(bitmapData.Scan0, bitmapBuffer, 0, bufferSize * bbp);
            bitmap.UnlockBits(bitmapData);

            long b = 0, g = 0, r = 0;
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    // The sums are kept in long and then divided with integer division, and alpha
                    // is ignored. Two pixels with red 10 and 11 average to 21/2 = 10. The result
                    // is fully opaque.
                    b += bitmapBuffer[((y * width) + x) * bbp];
                    g += bitmapBuffer[((y * width) + x) * bbp + 1];
                    r += bitmapBuffer[((y * width) + x) * bbp + 2];
                }
            }
            return System.Drawing.Color.FromArgb((int)(r / bufferSize), (int)(g / bufferSize), (int)(b / bufferSize));
        }
        #endregion

        private void m_ColorWheel_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Key handling on the wheel is forwarded to the thumb's handler, so both behave the
            // same.
            m_ColorWheelThumb_PreviewKeyDown(sender, e);
        }

        private void m_ColorWheel_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Forwarding key-up closes the undo block and clears the Alt flag in the same way as
            // on the thumb.
            m_ColorWheelThumb_PreviewKeyUp(sender, e);
        }

        private void m_ColorWheelThumb_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Keys are handled by default. The default branches switch this back to unhandled and
            // return, so keys like Tab keep their normal behavior.
            e.Handled = true;

            var point = new Point
            {
                X = m_ColorWheelThumbTranslation.X,
                Y = m_ColorWheelThumbTranslation.Y
            };
            var offset = new Vector(0, 0);

            // With the default leftKeyModifier of 0.1 the step is 1, and Ctrl multiplies it by
            // controlKeyModifier to get 0.1. A preference of 5 gives 0.2/0.1 = 2.
            var modifierVal = (leftKeyModifier / 0.1); // variable dependant on overrides, Ctr 0.1x
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
            {
                modifierVal *= controlKeyModifier;
            }
            // With Shift or Caps Lock, the arrows nudge X and Y in pixels; Down increases Y, which
            // moves the thumb down on screen.
            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Shift) || System.Windows.Forms.Control.IsKeyLocked(System.Windows.Forms.Keys.CapsLock))
            {
                switch (e.Key)
                {
                    case Key.Down:
                        offset.Y += modifierVal;
                        break;
                    case Key.Up:
                        offset.Y -= modifierVal;
                        break;
                    case Key.Left:
                        offset.X -= modifierVal;
                        break;
                    case Key.Right:
                        offset.X += modifierVal;
                        break;
                    // Alt only sets the flag that UserControl_MouseWheel reads. The case then
                    // falls through to Validation with a zero offset, which recomputes the values
                    // from the current thumb position.
                    case Key.LeftAlt:
                    case Key.RightAlt:
                        isAltKeyModifierPressed = true;
                        break;
                    // Alt can arrive as Key.System, so the modifier state is checked to recognize
                    // it.
                    case Key.System:
                        if (e.KeyboardDevice.Modifiers == ModifierKeys.Alt)
                        {
                            isAltKeyModifierPressed = true;
                        }
                        break;
                    default:
                        e.Handled = false;
                        return;
                }
            }
            else
            {
                switch (e.Key)
                {
                    case Key.Up:
                        // Without a modifier, Up and Down change the radius, which is clamped at 0
                        // so the thumb stops at the center.
                        var vv0 = CartesianToPolar(point);
                        double vv = vv0.X + modifierVal <= 0.0 ? 0 : vv0.X + modifierVal;
                        vv0 = PolarToCartesian(vv, vv0.Y);
                        offset = vv0 - point;
                        break;
                    case Key.Down:
                        var vv1 = CartesianToPolar(point);
                        double vv2 = vv1.X - modifierVal <= 0.0 ? 0 : vv1.X - modifierVal;
                        vv1 = PolarToCartesian(vv2, vv1.Y);
                        offset = vv1 - point;
                        break;
                    case Key.Right:
                        var theta = CartesianToPolar(point);

                        // Right and Left rotate the thumb by modifierVal degrees. Right wraps at
                        // 360, for example 359.5 + 1 = 0.5.
                        var thetaNew = theta.Y + modifierVal >= 360.0 ? (theta.Y + modifierVal) % 360.0 : theta.Y + modifierVal;
                        theta = PolarToCartesian(theta.X, thetaNew);
                        offset = theta - point;
                        break;
                    case Key.Left:
                        var theta2 = CartesianToPolar(point);

                        // A result at or below 0 has 360 added: an angle of 0.5 minus 1 becomes
                        // 359.5, and exactly 0 becomes 360.
                        var theta2New = theta2.Y - modifierVal <= 0.0 ? (theta2.Y - modifierVal) + 360.0 : theta2.Y - modifierVal;
                        theta2 = PolarToCartesian(theta2.X, theta2New);

                        offset = theta2 - point;
                        break;
                    case Key.LeftAlt:
                    case Key.RightAlt:
                        isAltKeyModifierPressed = true;
                        break;
                    case Key.System:
                        if (e.KeyboardDevice.Modifiers == ModifierKeys.Alt)
                        {
                            isAltKeyModifierPressed = true;
                        }
                        break;
                    default:
                        e.Handled = false;
                        return;
                }

            }

            // Holding an arrow key auto-repeats into the same block, because only key-up closes
            // it.
            if (_undoBlock == null)
            {
                StartUndoBlock();
            }
            // The thumb's own position is the fallback, so a step that leaves the circle lands on
            // the rim in the current direction.
            Validation(offset, point);
            RaiseEvent(new RoutedEventArgs(RGB_ValueChangedEvent));
        }

        private void m_ColorWheelThumb_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            // Any key release closes the block. Only an Alt release, seen as either Key or
            // SystemKey, clears the Alt flag.
            EndUndoBlock();
            if (e.SystemKey == Key.LeftAlt || e.SystemKey == Key.RightAlt || e.Key == Key.LeftAlt || e.Key == Key.RightAlt)
            {
                isAltKeyModifierPressed = false;
                e.Handled = true;
            }
        }

        private void m_ColorWheel_LostMouseCapture(object sender, MouseEventArgs e)
        {
            // While a thumb drag is active, capture moves away from the wheel, and _lastPoint must
            // survive that move.
            if (!isThumbMoving)
            {
                _lastPoint = null;
            }
        }

        private void m_ColorWheel_RootGrid_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking anywhere in the root grid moves focus to the wheel grid, so key presses
            // reach the forwarding handlers.
            m_ColorWheel_WheelGrid.Focus();
        }

        private void m_ColorWheelTextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // Text is selected only when focus arrives through Tab, so a mouse click still places
            // the caret where it was clicked.
            if (e.KeyboardDevice.IsKeyDown(Key.Tab))
            {
                ((TextBox)sender).SelectAll();
            }
        }

        private void m_ColorWheelTextBox_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ((TextBox)sender).Select(0, 0);
        }
        private void m_ColorWheel_WheelGrid_KeyDown(object sender, KeyEventArgs e)
        {
            // Reuses the thumb's key logic for key-down events on the wheel grid.
            m_ColorWheelThumb_PreviewKeyDown(sender, e);
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var width = (sender as Grid).ActualWidth;
            // A zero width means layout has not happened yet, so the resource is left unchanged.
            if (width == 0)
            {
                return;
            }

            // Above 478, the slider width is fixed at 380, and below that it is the width minus
            // 98, which is continuous because 478 − 98 = 380. Convert.ToInt32 rounds halves to
            // even, so 400.5 gives 302.
            if (width > 478)
            {
                this.Resources["WheelSliderWidth"] = Convert.ToInt32(380);
            }
            else
            {
                this.Resources["WheelSliderWidth"] = Convert.ToInt32(width - 98);
            }
        }

        private void ColorGradingColorWheel_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Obtain the step modifiers from the preferences
            int leftKeyModifierPref = _vegas.GetPreference(TPreferenceIntType.ColorWheelLeftAltKeyModifier);
            int controlKeyModifierPref = _vegas.GetPreference(TPreferenceIntType.ColorWheelLeftAltKeyModifier);
            // A preference of 0 maps to 1, and any other value to its reciprocal, so 10 gives 0.1.
            // These fields are static, so the last wheel to load sets the step for every wheel.
            leftKeyModifier = (leftKeyModifierPref == 0 ? 1 : 1.0 / (double)leftKeyModifierPref);
            controlKeyModifier = (controlKeyModifierPref == 0 ? 1 : 1.0 / (double)controlKeyModifierPref);
        }
        #endregion
        #endregion
    }
}
