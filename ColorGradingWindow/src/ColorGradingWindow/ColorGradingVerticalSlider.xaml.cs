using CalsaVel.RaldaVo.Skins;
using TextBox = System.Windows.Controls.TextBox;
using CalsaVel.Vegas;
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Shapes;
using System.Windows.Threading;
using Color = System.Drawing.Color;
using Keyboard = System.Windows.Input.Keyboard;
using Point = System.Windows.Point;
using UserControl = System.Windows.Controls.UserControl;

namespace ColorGradingWindow
{
    /// <summary>
    /// Interaction logic for ColorGradingVerticalSlider.xaml
    /// </summary>
    public class ColorGradingVerticalSlider : UserControl, System.Windows.Markup.IComponentConnector
    {
        private static readonly string format = "0.000";
        private static double leftKeyModifier = 0.1;
        private static double controlKeyModifier = 0.1;
        private Vegas _vegas;
        private UndoBlock _undoBlock;
        private static int _defaultMouseSpeed = 10;
        private DispatcherTimer _mouseMoveTimer;

        private const UInt32 SPI_SETMOUSESPEED = 0x0071;
        private const UInt32 SPI_GETMOUSESPEED = 0x0070;
        [DllImport("User32.dll")]
        private static extern bool SystemParametersInfo(
            UInt32 uiAction,
            UInt32 uiParam,
            IntPtr pvParam,
            UInt32 fWinIni);


        [DllImport("User32.dll")]
        private static extern bool SetCursorPos(int x, int y);


        public static readonly DependencyProperty VerticalNameProperty =
    DependencyProperty.Register("VerticalSliderName", typeof(string), typeof(ColorGradingVerticalSlider));
        public static readonly DependencyProperty VerticalUnitProperty =
            DependencyProperty.Register("VerticalSliderUnit", typeof(string), typeof(ColorGradingVerticalSlider));
        public static readonly DependencyProperty VerticalHeightProperty =
            DependencyProperty.Register("VerticalSliderHeight", typeof(int), typeof(ColorGradingVerticalSlider));
        public static readonly DependencyProperty VerticalWidthProperty =
            DependencyProperty.Register("VerticalSliderWidth", typeof(int), typeof(ColorGradingVerticalSlider));
        public static readonly DependencyProperty VerticalMinimumProperty =
            DependencyProperty.Register("VerticalSliderMinimum", typeof(float), typeof(ColorGradingVerticalSlider),
                new PropertyMetadata(0.0f)); // Set Default Minimal value
        public static readonly DependencyProperty VerticalMaximumProperty =
            DependencyProperty.Register("VerticalSliderMaximum", typeof(float), typeof(ColorGradingVerticalSlider),
                new PropertyMetadata(10.0f)); // Set Default Maximum value

        public static readonly DependencyProperty VerticalDefaultValueProperty =
            DependencyProperty.Register("VerticalSliderDefaultValue",
                typeof(float), typeof(ColorGradingVerticalSlider), new PropertyMetadata(999f,
                    OnSliderDefaultValueChanged));

        private static void OnSliderDefaultValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var slider = obj as ColorGradingVerticalSlider;
            slider.VerticalSliderCurrentValue = Convert.ToSingle(e.NewValue);

            slider.m_sliderValue.Text =
                slider.VerticalSliderCurrentValue.ToString(format, CultureInfo.InvariantCulture);

            var translationValue = (slider.VerticalSliderCurrentValue - slider.VerticalSliderMinimum) /
                                   (slider.VerticalSliderMaximum - slider.VerticalSliderMinimum) *
                                   (slider.VerticalSliderHeight - 2);
            slider.ThumbTranslation.Y = translationValue * -1;
            slider.MarkTranslation.Y = translationValue * -1;
            slider.m_ColoredTrack.Height = translationValue;
        }

        public static readonly DependencyProperty VerticalCurrentValueProperty =
            DependencyProperty.Register("VerticalSliderCurrentValue",
                typeof(float), typeof(ColorGradingVerticalSlider), new PropertyMetadata(999f,
                    OnSliderCurrentValueChanged));

        private static void OnSliderCurrentValueChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var slider = obj as ColorGradingVerticalSlider;
            slider.VerticalSliderCurrentValue = Convert.ToSingle(e.NewValue);

            slider.m_sliderValue.Text =
                slider.VerticalSliderCurrentValue.ToString(format, CultureInfo.InvariantCulture);

            slider.ThumbTranslation.Y = -1 * ((slider.VerticalSliderCurrentValue - slider.VerticalSliderMinimum) /
                                              (slider.VerticalSliderMaximum - slider.VerticalSliderMinimum) *
                                              (slider.VerticalSliderHeight - 2));
            slider.m_ColoredTrack.Height = slider.ThumbTranslation.Y * -1;

            // Raise Value Changed Event!
            slider.RaiseEvent(new RoutedEventArgs(ValueChangeddEvent));
        }

        public static readonly RoutedEvent ValueChangeddEvent =
            EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(ColorGradingVerticalSlider));

        public event RoutedEventHandler ValueChanged
        {
            add { AddHandler(ValueChangeddEvent, value); }
            remove { RemoveHandler(ValueChangeddEvent, value); }
        }

        public static readonly DependencyProperty VerticalDisplayValueProperty
            = DependencyProperty.Register("VerticalSliderDisplayValue",
                typeof(bool), typeof(ColorGradingVerticalSlider), new UIPropertyMetadata(true));

        public static readonly DependencyProperty VerticalDisplayLabelProperty
            = DependencyProperty.Register("VerticalSliderDisplayLabel",
                typeof(bool), typeof(ColorGradingVerticalSlider), new UIPropertyMetadata(true));

        public static readonly DependencyProperty VerticalDisplayMinMaxProperty
            = DependencyProperty.Register("VerticalSliderDisplayMinMax",
                typeof(bool), typeof(ColorGradingVerticalSlider), new UIPropertyMetadata(true));

        public static readonly DependencyProperty VerticalDisplayUnitProperty
            = DependencyProperty.Register("VerticalSliderDisplayUnit",
                typeof(bool), typeof(ColorGradingVerticalSlider), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsVerticalProperty
            = DependencyProperty.Register("IsSliderVertical",
                typeof(bool), typeof(ColorGradingVerticalSlider), new UIPropertyMetadata(true));

        public static readonly DependencyProperty VerticalColorProperty =
            DependencyProperty.Register("VerticalSliderColor",
                typeof(System.Windows.Media.Color), typeof(ColorGradingVerticalSlider));

        public static readonly DependencyProperty VerticalColorPropertyColorBG =
            DependencyProperty.Register("VerticalSliderColorBG",
                typeof(System.Windows.Media.SolidColorBrush), typeof(ColorGradingVerticalSlider));

        public static readonly DependencyProperty VerticalIconOutlineDataProperty =
            DependencyProperty.Register("VerticalIconOutlineData",
                typeof(System.Windows.Media.Geometry), typeof(ColorGradingVerticalSlider));

        public static readonly DependencyProperty VerticalIconBaseDataProperty =
            DependencyProperty.Register("VerticalIconBaseData",
                typeof(System.Windows.Media.Geometry), typeof(ColorGradingVerticalSlider));

        public static readonly DependencyProperty VerticalDisplayMarkProperty
            = DependencyProperty.Register("VerticalSliderDisplayMark",
                typeof(bool), typeof(ColorGradingVerticalSlider), new UIPropertyMetadata(true));


        public static readonly DependencyProperty VerticalSliderRowProperty
            = DependencyProperty.Register("VerticalSliderRow",
                typeof(int), typeof(ColorGradingVerticalSlider));

        public static readonly DependencyProperty VerticalPanelRowProperty
            = DependencyProperty.Register("VerticalPanelRow",
                typeof(int), typeof(ColorGradingVerticalSlider));


        public ColorGradingVerticalSlider()
        {
            InitializeComponent();
            SetupSkins();

            _mouseMoveTimer = new DispatcherTimer();
            _mouseMoveTimer.Tick += mouseMoveTimer_Check;
            _mouseMoveTimer.Interval = TimeSpan.FromMilliseconds(500);
        }

        internal void SetVegas(Vegas vegas)
        {
            _vegas = vegas;
        }

        private void mouseMoveTimer_Check(object sender, EventArgs e)
        {
            ((DispatcherTimer) sender).Stop();
            EndUndoBlock();
        }


        private System.Windows.Media.Color GetWPFColor(System.Drawing.Color c)
        {
            return System.Windows.Media.Color.FromArgb(c.A, c.R, c.G, c.B);
        }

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
            ColorBG = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlDarkDark));
            ColorD = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlDark));
            ColorM = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlLight));
            ColorL = new SolidColorBrush(GetWPFColor(Skins.Colors.ControlLightLight));
            ColorEdge = new SolidColorBrush(GetWPFColor(Skins.Colors.Background));
            ColorHover = new SolidColorBrush(GetWPFColor(Skins.Colors.ButtonHighlight));
            ColorFocus = new SolidColorBrush(GetWPFColor(Skins.Colors.HighlightText));
            ColorText = new SolidColorBrush(GetWPFColor(Skins.Colors.ButtonText));
            ColorTextGrey = new SolidColorBrush(GetWPFColor(Skins.Colors.GrayText));
            ColorIconOutline = new SolidColorBrush(GetWPFColor(Skins.Colors.IconOutline));
            ColorIconBase = new SolidColorBrush(GetWPFColor(Skins.Colors.IconBase));
            ColorIconGray = new SolidColorBrush(GetWPFColor(Skins.Colors.IconGray));
        }

        public string VerticalSliderName
        {
            get { return GetValue(VerticalNameProperty) as string; }
            set { SetValue(VerticalNameProperty, value); }
        }

        public string VerticalSliderUnit
        {
            get { return GetValue(VerticalUnitProperty) as string; }
            set { SetValue(VerticalUnitProperty, value); }
        }


        public int VerticalSliderHeight
        {
            get { return (int) GetValue(VerticalHeightProperty); }
            set { SetValue(VerticalHeightProperty, value); }
        }


        public int VerticalSliderWidth
        {
            get { return (int) GetValue(VerticalWidthProperty); }
            set { SetValue(VerticalWidthProperty, value); }
        }

        public float VerticalSliderMinimum
        {
            get { return (float) GetValue(VerticalMinimumProperty); }
            set { SetValue(VerticalMinimumProperty, value); }
        }

        public float VerticalSliderMaximum
        {
            get { return (float) GetValue(VerticalMaximumProperty); }
            set { SetValue(VerticalMaximumProperty, value); }
        }

        public float VerticalSliderDefaultValue
        {
            get { return (float) GetValue(VerticalDefaultValueProperty); }
            set { SetValue(VerticalDefaultValueProperty, value); }
        }


        public float VerticalSliderCurrentValue
        {
            get { return (float) GetValue(VerticalCurrentValueProperty); }
            set { SetValue(VerticalCurrentValueProperty, value); }
        }

        public bool VerticalSliderDisplayValue
        {
            get { return (bool) GetValue(VerticalDisplayValueProperty); }
            set { SetValue(VerticalDisplayValueProperty, value); }
        }

        public bool VerticalSliderDisplayLabel
        {
            get { return (bool) GetValue(VerticalDisplayLabelProperty); }
            set { SetValue(VerticalDisplayLabelProperty, value); }
        }

        public bool VerticalSliderDisplayMinMax
        {
            get { return (bool) GetValue(VerticalDisplayMinMaxProperty); }
            set { SetValue(VerticalDisplayMinMaxProperty, value); }
        }

        public bool VerticalSliderDisplayUnit
        {
            get { return (bool) GetValue(VerticalDisplayUnitProperty); }
            set { SetValue(VerticalDisplayUnitProperty, value); }
        }

        public bool IsSliderVertical
        {
            get { return (bool) GetValue(IsVerticalProperty); }
            set { SetValue(IsVerticalProperty, value); }
        }

        public System.Windows.Media.Color VerticalSliderColor
        {
            get { return (System.Windows.Media.Color) GetValue(VerticalColorProperty); }
            set { SetValue(VerticalColorProperty, value); }
        }

        public System.Windows.Media.SolidColorBrush VerticalSliderColorBG
        {
            get { return (System.Windows.Media.SolidColorBrush) GetValue(VerticalColorPropertyColorBG); }
            set { SetValue(VerticalColorPropertyColorBG, value); }
        }

        public System.Windows.Media.Geometry VerticalIconOutlineData
        {
            get { return (System.Windows.Media.Geometry) GetValue(VerticalIconOutlineDataProperty); }
            set { SetValue(VerticalIconOutlineDataProperty, value); }
        }

        public System.Windows.Media.Geometry VerticalIconBaseData
        {
            get { return (System.Windows.Media.Geometry) GetValue(VerticalIconBaseDataProperty); }
            set { SetValue(VerticalIconBaseDataProperty, value); }
        }

        public bool VerticalSliderDisplayMark
        {
            get { return (bool) GetValue(VerticalDisplayMarkProperty); }
            set { SetValue(VerticalDisplayMarkProperty, value); }
        }

        public int VerticalSliderRow
        {
            get { return (int) GetValue(VerticalSliderRowProperty); }
            set { SetValue(VerticalSliderRowProperty, value); }
        }

        public int VerticalPanelRow
        {
            get { return (int) GetValue(VerticalPanelRowProperty); }
            set { SetValue(VerticalPanelRowProperty, value); }
        }


        private void Thumb_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (leftMouseKeyStillHolding == true) //double click supression
                return;
            Thumb.Cursor = Cursors.None;
            _defaultMouseSpeed = GetMouseSpeed();
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                leftMouseKeyStillHolding = true;
                SetMouseSpeed(1);
            }


            StartUndoBlock();
            _lastPoint = e.GetPosition(Track);
            Thumb.CaptureMouse();
        }

        private Point? _lastPoint;

        private void Thumb_MouseMove(object sender, MouseEventArgs e)
        {
            try
            {
                if (_lastPoint.HasValue)
                {
                    //Get the current mouse position for checking it into the range
                    Point posAbsoluteSlider = e.GetPosition(Thumb);
                    Point newPoint = e.GetPosition(Track);
                    Vector dirPoint = newPoint - _lastPoint.Value;


                    _lastPoint = newPoint;
                    //Check for various modifier keys
                    if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                        dirPoint *= controlKeyModifier;
                    //Check if we are inside the range of the slider (for vertical)
                    //e.GetPosition(Thumb) will always be inside the Thumb range because of CaptureMouse()
                    if ((dirPoint.Y < 0 && posAbsoluteSlider.Y < 0) || (dirPoint.Y >= 0 && posAbsoluteSlider.Y >= 0))
                        if (_undoBlock != null)
                            SetThumbTranslation(dirPoint.Y);
                }
            }
            catch (Exception ex)
            {
                SetMouseSpeed(_defaultMouseSpeed);
            }
        }


        private void Thumb_MouseUp(object sender, MouseButtonEventArgs e)
        {
            leftMouseKeyStillHolding = false;
            SetMouseSpeed(_defaultMouseSpeed);
            EndUndoBlock();
            _lastPoint = null;
            Thumb.ReleaseMouseCapture();
            Point absoluteThumbPos = Thumb.PointToScreen(new Point(0, 0));

            SetCursorPos((int) (absoluteThumbPos.X + Thumb.Width / 2), (int) (absoluteThumbPos.Y + Thumb.Height / 2));


            Thumb.Cursor = Cursors.Arrow;
        }

        private void Thumb_LostMouseCapture(object sender, MouseEventArgs e)
        {
            if (leftMouseKeyStillHolding)
            {
                leftMouseKeyStillHolding = false;
                SetMouseSpeed(_defaultMouseSpeed);
                Thumb.Cursor = Cursors.Arrow;
            }
            EndUndoBlock();
            _lastPoint = null;
        }

        public void UpdatePositionFromValue(float value)
        {
            m_sliderValue.Text = value.ToString(format, CultureInfo.InvariantCulture);
            ThumbTranslation.Y = -1 * ((value - VerticalSliderMinimum) /
                                       (VerticalSliderMaximum - VerticalSliderMinimum) * (VerticalSliderHeight - 2));
            m_ColoredTrack.Height = ThumbTranslation.Y * -1;
        }

        private bool leftMouseKeyStillHolding = false;

        private void SetThumbTranslation(double offsetY)
        {
            //We then get the value and keep it in the range
            var newTranslationY = ThumbTranslation.Y + offsetY;
            newTranslationY = Math.Max(newTranslationY, Track.ActualHeight * -1);
            newTranslationY = Math.Min(newTranslationY, 0);

            ////Set the thumbs transform to the new position
            VerticalSliderCurrentValue =
                (float) Math.Round((VerticalSliderMinimum + newTranslationY * -1 / Track.ActualHeight *
                    (VerticalSliderMaximum - VerticalSliderMinimum)), 2);

            m_sliderValue.Text = VerticalSliderCurrentValue.ToString(format, CultureInfo.InvariantCulture);
        }

        private void m_sliderValue_TextChanged(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return || e.Key == Key.Tab)
            {
                StartUndoBlock();

                var userInput = m_sliderValue.Text;


                float tmpValue = 0;

                bool parse_success = false;
                bool parse_success_retried = false;

                parse_success = float.TryParse(userInput,
                    System.Globalization.NumberStyles.Float,
                    CultureInfo.InvariantCulture,
                    out tmpValue);

                if (!parse_success)
                {
                    parse_success_retried = float.TryParse(userInput,
                        System.Globalization.NumberStyles.Float,
                        CultureInfo.CurrentCulture,
                        out tmpValue);
                }


                if (parse_success || parse_success_retried)
                {
                    tmpValue =
                        (float) Math.Round(tmpValue,
                            3); //Cut off the number also when wrote in the input textbox in order to not exceed the maximal decimal value when setting the paramotor value

                    //Keep the value in the range if user input is greater then max or less then min....
                    tmpValue = Math.Max(tmpValue, VerticalSliderMinimum);

                    tmpValue = Math.Min(tmpValue, VerticalSliderMaximum);

                    //...and finally set the value!

                    VerticalSliderCurrentValue = tmpValue;
                }
                else
                {
                    VerticalSliderCurrentValue = VerticalSliderDefaultValue;
                }

                m_sliderValue.Text = VerticalSliderCurrentValue.ToString(format, CultureInfo.InvariantCulture);

                var translationValue = (VerticalSliderCurrentValue - VerticalSliderMinimum) /
                                       (VerticalSliderMaximum - VerticalSliderMinimum) * (VerticalSliderHeight - 2);
                ThumbTranslation.Y = translationValue * -1;
                m_ColoredTrack.Height = translationValue;

                EndUndoBlock();
            }
        }

        private void OnSliderReset(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                StartUndoBlock();

                VerticalSliderCurrentValue = VerticalSliderDefaultValue;
                m_sliderValue.Text = VerticalSliderCurrentValue.ToString(format, CultureInfo.InvariantCulture);
                var translationValue = (VerticalSliderDefaultValue - VerticalSliderMinimum) /
                                       (VerticalSliderMaximum - VerticalSliderMinimum) * (VerticalSliderHeight - 2);
                ThumbTranslation.Y = translationValue * -1;
                m_ColoredTrack.Height = translationValue;

                EndUndoBlock();
            }
        }

        private void UserControl_MouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
            if (_undoBlock == null)
                if (_vegas != null)
                    _undoBlock = new UndoBlock(_vegas.Project, m_sliderName.Text.TrimEnd(':') + ": " + m_sliderValue.Text);

            _mouseMoveTimer.Stop();
            _mouseMoveTimer.Start();

            var wheelStepDivisor = (float) (10 / leftKeyModifier);

            if (Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                wheelStepDivisor = (float) (100 / leftKeyModifier);

            var delta = e.Delta / 120f;
            var deltaStep = delta / wheelStepDivisor;
            if (deltaStep + VerticalSliderCurrentValue > VerticalSliderMaximum)
            {
                VerticalSliderCurrentValue = VerticalSliderMaximum;
                return;
            }

            if (deltaStep + VerticalSliderCurrentValue < VerticalSliderMinimum)
            {
                VerticalSliderCurrentValue = VerticalSliderMinimum;
                return;
            }

            VerticalSliderCurrentValue += deltaStep;
            m_sliderValue.Text = VerticalSliderCurrentValue.ToString(format, CultureInfo.InvariantCulture);
        }

        private void OnMouseDown_Event(object sender, MouseButtonEventArgs e)
        {
            StartUndoBlock();
            var positionY = Track.ActualHeight - e.GetPosition(Track).Y;

            positionY = Math.Max(positionY, 0);
            positionY = Math.Min(positionY, Track.ActualHeight);

            VerticalSliderCurrentValue =
                (float) (VerticalSliderMinimum + positionY / Track.ActualHeight *
                    (VerticalSliderMaximum - VerticalSliderMinimum));
            m_sliderValue.Text = VerticalSliderCurrentValue.ToString(format, CultureInfo.InvariantCulture);
            EndUndoBlock();
        }

        private void StartUndoBlock()
        {
            EndUndoBlock();
            if (_vegas != null && ColorGradingPanel.CheckIsControlUsed())
                _undoBlock = new UndoBlock(_vegas.Project, m_sliderName.Text.TrimEnd(':') + ": " + m_sliderValue.Text);
        }

        private void EndUndoBlock()
        {
            if (_undoBlock != null)
            {
                _undoBlock.Dispose();
                _undoBlock = null;
            }
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var slider = (sender as Grid).Parent as ColorGradingVerticalSlider;

            var newTranslationValue =
                (slider.VerticalSliderCurrentValue - slider.VerticalSliderMinimum) /
                (slider.VerticalSliderMaximum - slider.VerticalSliderMinimum) *
                (slider.VerticalSliderHeight - 2);
            slider.ThumbTranslation.Y = newTranslationValue * -1;

            var newDefVal = (slider.VerticalSliderDefaultValue - slider.VerticalSliderMinimum) /
                            (slider.VerticalSliderMaximum - slider.VerticalSliderMinimum) *
                            (slider.VerticalSliderHeight - 2);

            slider.MarkTranslation.Y = newDefVal * -1;
            slider.m_ColoredTrack.Height = newTranslationValue;
        }

        private void ColorGradingVerticalSlider_OnLoaded(object sender, RoutedEventArgs e)
        {
            var mouseWheelDampFactor = _vegas.GetPreference(TPreferenceIntType.MouseWheelDampFactor);
            var mouseMoveDampFactor = _vegas.GetPreference(TPreferenceIntType.MouseWheelDampFactor);
            leftKeyModifier = mouseWheelDampFactor == 0 ? 1d : 1d / mouseWheelDampFactor;
            controlKeyModifier = mouseMoveDampFactor == 0 ? 1d : 1d / mouseMoveDampFactor;
        }

        public static int GetMouseSpeed()
        {
            IntPtr pv = Marshal.AllocCoTaskMem(4);


            SystemParametersInfo(SPI_GETMOUSESPEED,
                0, pv, 0);


            int result = Marshal.ReadInt32(pv);
            Marshal.FreeCoTaskMem(pv);
            return result;
        }

        public static void SetMouseSpeed(int speed = 10)
        {
            IntPtr pv = new IntPtr(speed);
            bool result = SystemParametersInfo(SPI_SETMOUSESPEED,
                0, pv, 0);
        }

        private void m_sliderValue_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            if (e.KeyboardDevice.IsKeyDown(Key.Tab))
            {
                ((TextBox) sender).SelectAll();
            }
        }

        private void m_sliderValue_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            ((TextBox) sender).Select(0, 0);
        }

        internal System.Windows.Controls.Label m_sliderMax;
        internal System.Windows.Controls.Border TrackerTopBorder;
        internal System.Windows.Controls.Border TrackerBorder;
        internal System.Windows.Controls.Label Track;
        internal System.Windows.Shapes.Rectangle m_ColoredTrack;
        internal System.Windows.Shapes.Rectangle m_sliderMark;
        internal System.Windows.Media.TranslateTransform MarkTranslation;
        internal System.Windows.Controls.Grid Thumb;
        internal System.Windows.Media.TranslateTransform ThumbTranslation;
        internal System.Windows.Shapes.Path IconOutline;
        internal System.Windows.Shapes.Path IconBase;
        internal System.Windows.Controls.Label m_sliderMin;
        internal System.Windows.Controls.TextBox m_sliderValue;
        internal System.Windows.Controls.Label m_sliderUnit;
        internal System.Windows.Controls.TextBox m_sliderName;
        private bool _contentLoaded;

        /// <summary>
        /// InitializeComponent
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }

            _contentLoaded = true;
            System.Uri resourceLocater =
                new System.Uri("/ColorGradingWindow;component/colorgradingverticalslider.xaml", System.UriKind.Relative);

            System.Windows.Application.LoadComponent(this, resourceLocater);
        }

        [System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [System.CodeDom.Compiler.GeneratedCodeAttribute("PresentationBuildTasks", "4.0.0.0")]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design",
            "CA1033:InterfaceMethodsShouldBeCallableByChildTypes")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity",
            Justification = "Generated code.")]
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance",
            "CA1800:DoNotCastUnnecessarily", Justification = "Generated code.")]
        void System.Windows.Markup.IComponentConnector.Connect(int connectionId, object target)
        {
            switch (connectionId)
            {
                case 1:
                    ((ColorGradingWindow.ColorGradingVerticalSlider) (target)).Loaded +=
                        new System.Windows.RoutedEventHandler(this.ColorGradingVerticalSlider_OnLoaded);
                    return;
                case 2:
                    ((System.Windows.Controls.Grid) (target)).SizeChanged +=
                        new System.Windows.SizeChangedEventHandler(this.Grid_SizeChanged);
                    return;
                case 3:
                    this.m_sliderMax = ((System.Windows.Controls.Label) (target));
                    return;
                case 4:
                    ((System.Windows.Controls.Grid) (target)).MouseDown +=
                        new System.Windows.Input.MouseButtonEventHandler(this.OnSliderReset);
                    ((System.Windows.Controls.Grid) (target)).MouseWheel +=
                        new System.Windows.Input.MouseWheelEventHandler(this.UserControl_MouseWheel);
                    return;
                case 5:
                    this.TrackerTopBorder = ((System.Windows.Controls.Border) (target));
                    return;
                case 6:
                    this.TrackerBorder = ((System.Windows.Controls.Border) (target));
                    return;
                case 7:
                    this.Track = ((System.Windows.Controls.Label) (target));
                    this.Track.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.OnMouseDown_Event);
                    return;
                case 8:
                    ((System.Windows.Controls.Grid) (target)).MouseDown +=
                        new System.Windows.Input.MouseButtonEventHandler(this.OnMouseDown_Event);
                    return;
                case 9:
                    this.m_ColoredTrack = ((System.Windows.Shapes.Rectangle) (target));
                    return;
                case 10:
                    this.m_sliderMark = ((System.Windows.Shapes.Rectangle) (target));
                    return;
                case 11:
                    this.MarkTranslation = ((System.Windows.Media.TranslateTransform) (target));
                    return;
                case 12:
                    this.Thumb = ((System.Windows.Controls.Grid) (target));
                    this.Thumb.MouseDown += new System.Windows.Input.MouseButtonEventHandler(this.Thumb_MouseDown);
                    this.Thumb.MouseMove += new System.Windows.Input.MouseEventHandler(this.Thumb_MouseMove);
                    this.Thumb.MouseUp += new System.Windows.Input.MouseButtonEventHandler(this.Thumb_MouseUp);
                    this.Thumb.LostMouseCapture +=
                        new System.Windows.Input.MouseEventHandler(this.Thumb_LostMouseCapture);
                    return;
                case 13:
                    this.ThumbTranslation = ((System.Windows.Media.TranslateTransform) (target));
                    return;
                case 14:
                    this.IconOutline = ((System.Windows.Shapes.Path) (target));
                    return;
                case 15:
                    this.IconBase = ((System.Windows.Shapes.Path) (target));
                    return;
                case 16:
                    this.m_sliderMin = ((System.Windows.Controls.Label) (target));
                    return;
                case 17:
                    this.m_sliderValue = ((System.Windows.Controls.TextBox) (target));
                    this.m_sliderValue.MouseWheel +=
                        new System.Windows.Input.MouseWheelEventHandler(this.UserControl_MouseWheel);
                    this.m_sliderValue.KeyDown +=
                        new System.Windows.Input.KeyEventHandler(this.m_sliderValue_TextChanged);
                    this.m_sliderValue.GotKeyboardFocus +=
                        new System.Windows.Input.KeyboardFocusChangedEventHandler(this.m_sliderValue_GotKeyboardFocus);
                    this.m_sliderValue.LostKeyboardFocus +=
                        new System.Windows.Input.KeyboardFocusChangedEventHandler(this.m_sliderValue_LostKeyboardFocus);
                    return;
                case 18:
                    this.m_sliderUnit = ((System.Windows.Controls.Label) (target));
                    return;
                case 19:
                    this.m_sliderName = ((System.Windows.Controls.TextBox) (target));
                    return;
            }

            this._contentLoaded = true;
        }
    }
}
