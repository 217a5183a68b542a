/*
 * Declares every control of the color grading panel as a field, each given a new instance when the
 * panel object is constructed, and connects those controls to the panel's handler methods in
 * InitializeComponent. The fields come in blocks: camera LUT, two tabs of color wheels,
 * input/output and white balance sliders, RGB and HSL curves, HSL sliders, look LUT, and a toolbar
 * of attach-level menu, bypass, add-FX, reset, export, dock and exit. Because the instances exist
 * before any method runs, InitializeComponent only subscribes events. Calling it a second time
 * would add every subscription again, so each handler would then run twice per event.
 * HookWheelGrid gives all eight wheel grids the same five subscriptions: four per-wheel handlers
 * and one shared key-up handler.
 */
using System.Drawing;
using System.IO;
using System.Management.Instrumentation;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Shapes;
using Microsoft.Win32;

using CalsaVel.Vegas;
using CalsaVel.RaldaVo.Skins;
using Label = System.Windows.Controls.Label;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using TabControl = System.Windows.Controls.TabControl;
using TextBox = System.Windows.Controls.TextBox;

using HueVSHue;

namespace ColorGradingWindow
{
    public partial class ColorGradingPanel : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// InitializeComponent attaches no handler to these containers, the menu color rectangle or
        /// the two name text blocks below.
        /// </summary>
        internal Grid m_Grid0 = new Grid();
        internal Grid m_Grid = new Grid();
        internal Grid grid_background_menu = new Grid();
        internal System.Windows.Shapes.Rectangle m_MenuItem_AttachToLevel_Color = new System.Windows.Shapes.Rectangle();
        internal TextBlock m_TabControl_Name_Label = new TextBlock();
        internal TextBlock m_TabControl_Name_Text = new TextBlock();
        /// <summary>
        /// Within this tab control only m_TabControl1_item1 and m_TabControl1_item_LogWheels
        /// observe selection, through the routed Selector.SelectedEvent added with AddHandler. The
        /// log wheels tab also observes UnselectedEvent, and m_TabControl1_item0 observes neither.
        /// </summary>
        internal TabControl m_TabControl1 = new TabControl();
        internal TabItem m_TabControl1_item0 = new TabItem();

        /// <summary>
        /// Camera LUT block. Browse and reset buttons raise Click, both combo boxes raise
        /// SelectionChanged, and the check box reports Checked and Unchecked to separate handlers.
        /// The labels, text box and strength slider get no handler here.
        /// </summary>
        internal Grid m_CameraLUT = new Grid();
        internal Label m_CameraLUT_Title = new Label();
        internal Button m_CameraLUT_BrowseButton = new Button();
        internal TextBlock m_CameraLUT_BrowseButton_TipHeader = new TextBlock();
        internal TextBlock m_CameraLUT_BrowseButton_TipText = new TextBlock();
        internal Button m_CameraLUT_ResetButton = new Button();
        internal TextBlock m_CameraLUT_ResetButton_TipHeader = new TextBlock();
        internal TextBlock m_CameraLUT_ResetButton_TipText = new TextBlock();
        internal Label m_CameraLUT_Preset = new Label();
        /// <summary>
        /// SelectionChanged is raised for selection changes made from code as well as user picks,
        /// so setting SelectedIndex or SelectedItem on this box also runs its handler.
        /// </summary>
        internal ComboBox m_CameraLUT_Preset_ComboBox = new ComboBox();
        /// <summary>
        /// Checked and Unchecked are raised whenever IsChecked changes, including assignments from
        /// code. Setting it to null raises Indeterminate instead, which has no handler here.
        /// </summary>
        internal CheckBox m_CameraLUT_CheckBox = new CheckBox();
        internal Label m_CameraLUT_Label1 = new Label();
        internal TextBox m_CameraLUT_TextBox = new TextBox();
        internal Label m_CameraLUT_Label2 = new Label();
        internal ComboBox m_CameraLUT_ComboBox = new ComboBox();
        internal ComboBoxItem m_CameraLUT_ComboBox1 = new ComboBoxItem();
        internal ComboBoxItem m_CameraLUT_ComboBox2 = new ComboBoxItem();
        internal Label m_CameraLUT_Label3 = new Label();
        internal ColorGradingSlider m_CameraLUT_Strength = new ColorGradingSlider();

        /// <summary>
        /// Its Selected handler runs when this tab becomes the selected one.
        /// </summary>
        internal TabItem m_TabControl1_item1 = new TabItem();
        /// <summary>
        /// Loaded can be raised again each time this grid re-enters the visual tree, such as when
        /// its tab is shown after another tab, so m_TabControl1_item1_Loaded may run more than
        /// once.
        /// </summary>
        internal Grid m_TabControl1_item1_Grid_LogWheels = new Grid();

        /// <summary>
        /// Lift wheel block, the first of eight with the same layout of fields: outer grid hooked
        /// through HookWheelGrid, frame rectangle, wheel, group toggle with tooltip text, group
        /// grid, label, reset button and red, green, blue and Yaw vertical sliders.
        /// </summary>
        internal Grid Grid_LiftWheel = new Grid();
        internal System.Windows.Shapes.Rectangle Grid_LiftWheel_Rectangle = new System.Windows.Shapes.Rectangle();
        internal ColorGradingColorWheel ColorWheel_Lift = new ColorGradingColorWheel();
        internal ToggleButton m_LiftGroupToggle = new ToggleButton();
        internal TextBlock m_LiftGroupToggle_TipHeader = new TextBlock();
        internal TextBlock m_LiftGroupToggle_TipText = new TextBlock();
        internal Grid m_LiftGroup = new Grid();
        internal Label m_LiftLabel = new Label();
        /// <summary>
        /// Only the Lift and Gain blocks carry a color picker button; the other six wheel blocks
        /// have none.
        /// </summary>
        internal Button m_LiftGroup_ColorPickerRectangle = new Button();
        internal TextBlock m_Lift_ColorPickerRectangle_TooltipTitle = new TextBlock();
        internal TextBlock m_Lift_ColorPickerRectangle_TooltipText = new TextBlock();
        internal Button m_LiftGroup_ResetImage = new Button();
        internal TextBlock m_Lift_ResetImage_TooltipTitle = new TextBlock();
        internal TextBlock m_Lift_ResetImage_TooltipText = new TextBlock();
        /// <summary>
        /// The four vertical sliders of each wheel block get no handler in InitializeComponent.
        /// </summary>
        internal ColorGradingVerticalSlider m_LiftRed = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_LiftGreen = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_LiftBlue = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_LiftYaw = new ColorGradingVerticalSlider();

        /// <summary>
        /// Gamma wheel block, hooked through HookWheelGrid with its own key, mouse and focus
        /// handlers.
        /// </summary>
        internal Grid Grid_GammaWheel = new Grid();
        internal System.Windows.Shapes.Rectangle Grid_GammaWheel_Rectangle = new System.Windows.Shapes.Rectangle();
        internal ColorGradingColorWheel ColorWheel_Gamma = new ColorGradingColorWheel();
        internal ToggleButton m_GammaGroupToggle = new ToggleButton();
        internal TextBlock m_GammaGroupToggle_TipHeader = new TextBlock();
        internal TextBlock m_GammaGroupToggle_TipText = new TextBlock();
        /// <summary>
        /// Unlike the other group grids, m_GammaGroup also gets preview key handlers:
        /// m_GammaGroup_KeyDownPress on key down and the shared Group_PreviewKeyUp on key up. If
        /// this grid sits inside Grid_GammaWheel, one key release tunnels through both and reaches
        /// Group_PreviewKeyUp twice.
        /// </summary>
        internal Grid m_GammaGroup = new Grid();
        internal Label m_GammaLabel = new Label();
        internal Button m_GammaGroup_ResetImage = new Button();
        internal TextBlock m_Gamma_ResetImage_TooltipTitle = new TextBlock();
        internal TextBlock m_Gamma_ResetImage_TooltipText = new TextBlock();
        internal ColorGradingVerticalSlider m_GammaRed = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_GammaGreen = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_GammaBlue = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_GammaYaw = new ColorGradingVerticalSlider();

        /// <summary>
        /// Gain wheel block, wired the same way as Lift, color picker button included.
        /// </summary>
        internal Grid Grid_GainWheel = new Grid();
        internal System.Windows.Shapes.Rectangle Grid_GainWheel_Rectangle = new System.Windows.Shapes.Rectangle();
        internal ColorGradingColorWheel ColorWheel_Gain = new ColorGradingColorWheel();
        internal ToggleButton m_GainGroupToggle = new ToggleButton();
        internal TextBlock m_GainGroupToggle_TipHeader = new TextBlock();
        internal TextBlock m_GainGroupToggle_TipText = new TextBlock();
        internal Grid m_GainGroup = new Grid();
        internal Label m_GainLabel = new Label();
        internal Button m_GainGroup_ColorPickerRectangle = new Button();
        internal TextBlock m_Gain_ColorPickerRectangle_TooltipTitle = new TextBlock();
        internal TextBlock m_Gain_ColorPickerRectangle_TooltipText = new TextBlock();
        internal Button m_GainGroup_ResetImage = new Button();
        internal TextBlock m_Gain_ResetImage_TooltipTitle = new TextBlock();
        internal TextBlock m_Gain_ResetImage_TooltipText = new TextBlock();
        internal ColorGradingVerticalSlider m_GainRed = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_GainGreen = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_GainBlue = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_GainYaw = new ColorGradingVerticalSlider();

        /// <summary>
        /// Offset wheel block of the first wheel tab, with toggle and reset Click handlers and no
        /// color picker.
        /// </summary>
        internal Grid Grid_OffsetWheel = new Grid();
        internal System.Windows.Shapes.Rectangle Grid_OffsetWheel_Rectangle = new System.Windows.Shapes.Rectangle();
        internal ColorGradingColorWheel ColorWheel_Offset = new ColorGradingColorWheel();
        internal ToggleButton m_OffsetGroupToggle = new ToggleButton();
        internal TextBlock m_OffsetGroupToggle_TipHeader = new TextBlock();
        internal TextBlock m_OffsetGroupToggle_TipText = new TextBlock();
        internal Grid m_OffsetGroup = new Grid();
        internal Label m_OffsetLabel = new Label();
        internal Button m_OffsetGroup_ResetImage = new Button();
        internal TextBlock m_Offset_ResetImage_TooltipTitle = new TextBlock();
        internal TextBlock m_Offset_ResetImage_TooltipText = new TextBlock();
        internal ColorGradingVerticalSlider m_OffsetRed = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_OffsetGreen = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_OffsetBlue = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_OffsetYaw = new ColorGradingVerticalSlider();

        /// <summary>
        /// Tab holding the log wheels. It handles both Selector.SelectedEvent and UnselectedEvent,
        /// so its handlers run when the tab gains and when it loses selection.
        /// </summary>
        internal TabItem m_TabControl1_item_LogWheels = new TabItem();
        /// <summary>
        /// m_TabControl1_item1_Grid_Loaded is attached to Loaded and, as with any Loaded handler,
        /// can run on each re-entry into the visual tree.
        /// </summary>
        internal Grid m_TabControl1_item1_Grid = new Grid();
        /// <summary>
        /// Checked and Unchecked go to separate handlers, and both are also raised when code
        /// assigns IsChecked.
        /// </summary>
        internal ToggleButton LogColorWheel_ShowThresholdLines = new ToggleButton();
        internal TextBlock LogColorWheel_ShowThresholdLines_TipHeader = new TextBlock();
        internal TextBlock LogColorWheel_ShowThresholdLines_TipText = new TextBlock();
        /// <summary>
        /// The high and low threshold sliders get no handler in InitializeComponent.
        /// </summary>
        internal ColorGradingVerticalSlider LogColorWheel_HighThreshold = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider LogColorWheel_LowThreshold = new ColorGradingVerticalSlider();

        /// <summary>
        /// Shadows wheel block. HookWheelGrid gets Grid_ShadowsWheel_* key and mouse handlers but
        /// Grid_LogColorWheel_Shadows_* focus handlers.
        /// </summary>
        internal Grid Grid_LogColorWheel_Shadows = new Grid();
        internal System.Windows.Shapes.Rectangle Grid_LogColorWheel_Shadows_Rectangle = new System.Windows.Shapes.Rectangle();
        internal ColorGradingColorWheel LogColorWheel_Shadows = new ColorGradingColorWheel();
        internal ToggleButton m_ShadowsGroupToggle = new ToggleButton();
        internal TextBlock m_ShadowsGroupToggle_TipHeader = new TextBlock();
        internal TextBlock m_ShadowsGroupToggle_TipText = new TextBlock();
        internal Grid m_ShadowsGroup = new Grid();
        internal Label m_ShadowsLabel = new Label();
        internal Button m_ShadowsGroup_ResetImage = new Button();
        internal TextBlock m_Shadows_ResetImage_TooltipTitle = new TextBlock();
        internal TextBlock m_Shadows_ResetImage_TooltipText = new TextBlock();
        internal ColorGradingVerticalSlider m_ShadowsRed = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_ShadowsGreen = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_ShadowsBlue = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_ShadowsYaw = new ColorGradingVerticalSlider();

        /// <summary>
        /// Midtones wheel block, wired like Shadows.
        /// </summary>
        internal Grid Grid_LogColorWheel_Midtones = new Grid();
        internal System.Windows.Shapes.Rectangle Grid_LogColorWheel_Midtones_Rectangle = new System.Windows.Shapes.Rectangle();
        internal ColorGradingColorWheel LogColorWheel_Midtones = new ColorGradingColorWheel();
        internal ToggleButton m_MidtonesGroupToggle = new ToggleButton();
        internal TextBlock m_MidtonesGroupToggle_TipHeader = new TextBlock();
        internal TextBlock m_MidtonesGroupToggle_TipText = new TextBlock();
        internal Grid m_MidtonesGroup = new Grid();
        internal Label m_MidtonesLabel = new Label();
        internal Button m_MidtonesGroup_ResetImage = new Button();
        internal TextBlock m_Midtones_ResetImage_TooltipTitle = new TextBlock();
        internal TextBlock m_Midtones_ResetImage_TooltipText = new TextBlock();
        internal ColorGradingVerticalSlider m_MidtonesRed = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_MidtonesGreen = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_MidtonesBlue = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_MidtonesYaw = new ColorGradingVerticalSlider();

        /// <summary>
        /// Highlights wheel block, wired like Shadows, plus focus handlers on its group grid.
        /// </summary>
        internal Grid Grid_LogColorWheel_Highlights = new Grid();
        internal System.Windows.Shapes.Rectangle Grid_LogColorWheel_Highlights_Rectangle = new System.Windows.Shapes.Rectangle();
        internal ColorGradingColorWheel LogColorWheel_Highlights = new ColorGradingColorWheel();
        internal ToggleButton m_HighlightsGroupToggle = new ToggleButton();
        internal TextBlock m_HighlightsGroupToggle_TipHeader = new TextBlock();
        internal TextBlock m_HighlightsGroupToggle_TipText = new TextBlock();
        /// <summary>
        /// This is the only group grid with its own GotFocus and LostFocus. Both events bubble, so
        /// moving focus between two controls inside the group raises LostFocus and then GotFocus on
        /// it.
        /// </summary>
        internal Grid m_HighlightsGroup = new Grid();
        internal Label m_HighlightsLabel = new Label();
        internal Button m_HighlightsGroup_ResetImage = new Button();
        internal TextBlock m_Highlights_ResetImage_TooltipTitle = new TextBlock();
        internal TextBlock m_Highlights_ResetImage_TooltipText = new TextBlock();
        internal ColorGradingVerticalSlider m_HighlightsRed = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_HighlightsGreen = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_HighlightsBlue = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_HighlightsYaw = new ColorGradingVerticalSlider();

        /// <summary>
        /// Offset block of the log wheel tab. Its fields carry a m_Log_ prefix so they do not clash
        /// with the Offset block of the first wheel tab.
        /// </summary>
        internal Grid Grid_LogColorWheel_Offset = new Grid();
        internal System.Windows.Shapes.Rectangle Grid_LogColorWheel_Offset_Rectangle = new System.Windows.Shapes.Rectangle();
        internal ColorGradingColorWheel LogColorWheel_Offset = new ColorGradingColorWheel();
        internal ToggleButton m_Log_OffsetGroupToggle = new ToggleButton();
        internal TextBlock m_Log_OffsetGroupToggle_TipHeader = new TextBlock();
        internal TextBlock m_Log_OffsetGroupToggle_TipText = new TextBlock();
        internal Grid m_Log_OffsetGroup = new Grid();
        internal Label m_Log_OffsetLabel = new Label();
        internal Button m_Log_OffsetGroup_ResetImage = new Button();
        internal TextBlock m_Log_Offset_ResetImage_TooltipTitle = new TextBlock();
        internal TextBlock m_Log_Offset_ResetImage_TooltipText = new TextBlock();
        internal ColorGradingVerticalSlider m_Log_OffsetRed = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_Log_OffsetGreen = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_Log_OffsetBlue = new ColorGradingVerticalSlider();
        internal ColorGradingVerticalSlider m_Log_OffsetYaw = new ColorGradingVerticalSlider();

        /// <summary>
        /// Reuses KeyDownPress, which is also on the panel's PreviewKeyDown. As a bubbling KeyDown
        /// it arrives only if no earlier handler marked the key handled, so one keystroke can run
        /// KeyDownPress twice.
        /// </summary>
        internal TabItem m_TabControl1_item7 = new TabItem();
        internal Grid m_TabControl1_item7_Grid = new Grid();
        /// <summary>
        /// The input and output min/max sliders get no handler here.
        /// </summary>
        internal Grid m_InOutGroup = new Grid();
        internal Label m_InOutLabel = new Label();
        internal Label m_Input_Label = new Label();
        internal ColorGradingSlider m_InputMin = new ColorGradingSlider();
        internal ColorGradingSlider m_InputMax = new ColorGradingSlider();
        internal Label m_Output_Label = new Label();
        internal ColorGradingSlider m_OutputMin = new ColorGradingSlider();
        internal ColorGradingSlider m_OutputMax = new ColorGradingSlider();
        /// <summary>
        /// Group of brightness, contrast, contrast center, saturation and exposure sliders, none of
        /// which gets a handler here.
        /// </summary>
        internal Grid m_IndenpdentGroup = new Grid();
        internal Label m_IndenpdentLabel = new Label();
        internal Label m_Brightness_Label = new Label();
        internal ColorGradingSlider m_Brightness = new ColorGradingSlider();
        internal Label m_Contrast_Label = new Label();
        internal ColorGradingSlider m_Contrast = new ColorGradingSlider();
        internal Label m_ContrastCtr_Label = new Label();
        internal ColorGradingSlider m_ContrastCtr = new ColorGradingSlider();
        internal Label m_Saturation_Label = new Label();
        internal ColorGradingSlider m_Saturation = new ColorGradingSlider();
        internal Label m_ExposureLn_Label = new Label();
        internal ColorGradingSlider m_ExposureLn = new ColorGradingSlider();
        internal Grid m_WhiteBalanceGroup = new Grid();
        internal StackPanel m_Stackpanel_ColorPickerWhiteBalance = new StackPanel();
        /// <summary>
        /// Uses PreviewMouseDown rather than Click, so the handler runs on the press of any mouse
        /// button and before the button's own handling of it.
        /// </summary>
        internal Button m_ColorPickerWhiteBalance = new Button();
        internal TextBlock m_ColorPickerWhiteBalance_TooltipTitle = new TextBlock();
        internal TextBlock m_ColorPickerWhiteBalance_TooltipText = new TextBlock();
        /// <summary>
        /// The white balance preview rectangle, temperature and tint sliders get no handler here.
        /// </summary>
        internal System.Windows.Shapes.Rectangle m_ColorPickerWhiteBalancePreview = new System.Windows.Shapes.Rectangle();
        internal Label m_WhiteBalanceLabel = new Label();
        internal Label m_Temperature_Label = new Label();
        internal ColorGradingSlider m_Temperature = new ColorGradingSlider();
        internal Label m_Tint_Label = new Label();
        internal ColorGradingSlider m_Tint = new ColorGradingSlider();

        /// <summary>
        /// Only MouseEnter and MouseLeave are handled. Dragging the splitter itself needs no
        /// handler.
        /// </summary>
        internal GridSplitter m_Splitter_1 = new GridSplitter();

        /// <summary>
        /// Second tab control, holding curves, HSL curves, HSL sliders and look LUT tabs. None of
        /// its tabs gets a selection handler.
        /// </summary>
        internal TabControl m_TabControl2 = new TabControl();
        internal TabItem m_TabControl2_item1 = new TabItem();
        internal Grid m_CurvesRGBToolbar = new Grid();
        internal Label m_Curves_RGB_Label = new Label();
        /// <summary>
        /// The curve menu receives no handler itself; its four checkable items below are wired
        /// instead.
        /// </summary>
        internal Menu m_CurveMenu = new Menu();
        internal TextBlock m_CurveMenu_TipHeader = new TextBlock();
        internal TextBlock m_CurveMenu_TipText = new TextBlock();
        /// <summary>
        /// All four channel items share ColorCurve_CheckBox_Check and ColorCurve_CheckBox_Uncheck,
        /// so those handlers have to tell the items apart by sender.
        /// </summary>
        internal MenuItem m_CheckBox_RGB = new MenuItem();
        internal MenuItem m_CheckBox_R = new MenuItem();
        internal MenuItem m_CheckBox_G = new MenuItem();
        internal MenuItem m_CheckBox_B = new MenuItem();
        /// <summary>
        /// Click goes to ColorCurvesCalculate_Click.
        /// </summary>
        internal Button m_CalculateButton = new Button();
        internal TextBlock m_AutoFxButton_TipHeader = new TextBlock();
        internal TextBlock m_AutoFxButton_TipText = new TextBlock();
        /// <summary>
        /// m_AutoFxMenu and its m_Menu item get no handler in InitializeComponent.
        /// </summary>
        internal Menu m_AutoFxMenu = new Menu();
        internal TextBlock m_AutoFxMenu_TipHeader = new TextBlock();
        internal TextBlock m_AutoFxMenu_TipText = new TextBlock();
        internal MenuItem m_Menu = new MenuItem();
        /// <summary>
        /// Reset buttons for the curves, each with its own Click handler.
        /// </summary>
        internal Button m_CurvesReset = new Button();
        internal TextBlock m_CurvesReset_TipHeader = new TextBlock();
        internal TextBlock m_CurvesReset_TipText = new TextBlock();
        internal Button m_CurvesResetRGB = new Button();
        internal TextBlock m_CurvesResetRGB_TipHeader = new TextBlock();
        internal TextBlock m_CurvesResetRGB_TipText = new TextBlock();
        /// <summary>
        /// SizeChanged is raised after each layout pass that changes ActualWidth or ActualHeight,
        /// including the first layout from zero size.
        /// </summary>
        internal Grid m_TabControl2_item1_Grid = new Grid();
        internal Grid m_CurveSeperator_1 = new Grid();
        internal Grid m_CurveSeperator_2 = new Grid();
        internal Grid m_CurveSeperator_3 = new Grid();
        /// <summary>
        /// The curve canvas grid and the curve control get no handler here.
        /// </summary>
        internal Grid m_Curves_Canvas = new Grid();
        internal ColorGradingColorCurve m_Curves = new ColorGradingColorCurve();
        internal Grid m_CurvesRToolbar = new Grid();
        internal Label m_Curves_R_Label = new Label();
        /// <summary>
        /// The R, G and B reset buttons are private, unlike the other controls, so only code inside
        /// this class can reach them.
        /// </summary>
        private Button m_CurvesResetR = new Button();
        internal TextBlock m_CurvesResetR_TipHeader = new TextBlock();
        internal TextBlock m_CurvesResetR_TipText = new TextBlock();
        internal Grid m_CurvesGToolbar = new Grid();
        internal Label m_Curves_G_Label = new Label();
        private Button m_CurvesResetG = new Button();
        internal TextBlock m_CurvesResetG_TipHeader = new TextBlock();
        internal TextBlock m_CurvesResetG_TipText = new TextBlock();
        internal Grid m_CurvesBToolbar = new Grid();
        internal Label m_Curves_B_Label = new Label();
        private Button m_CurvesResetB = new Button();
        internal TextBlock m_CurvesResetB_TipHeader = new TextBlock();
        internal TextBlock m_CurvesResetB_TipText = new TextBlock();

        /// <summary>
        /// Hue curve tab built from HueVSHue controls.
        /// </summary>
        internal TabItem m_Tab_HSL_Curves = new TabItem();
        /// <summary>
        /// Its SizeChanged handler runs on the first layout and on every later size change.
        /// </summary>
        internal Grid MainGrid = new Grid();
        /// <summary>
        /// The toolbar and the layered HueVSHue drawing controls below get no handler here.
        /// </summary>
        internal HueVSHue.ToolbarControl Toolbar_HSL = new HueVSHue.ToolbarControl();
        internal Grid CurveGrid = new Grid();
        internal HueVSHue.BackgroundControl BackgroundFill = new HueVSHue.BackgroundControl();
        /// <summary>
        /// All pointer input for the hue curve arrives through this grid: down, move, up, leave and
        /// LostFocus. A drag can end through MouseLeave or LostFocus without a MouseUp reaching
        /// this grid.
        /// </summary>
        internal Grid Grid_Hue_MouseMoveControl = new Grid();
        internal HueVSHue.LinesControl Lines = new HueVSHue.LinesControl();
        internal HueVSHue.TangentLinesControl TangentLines = new HueVSHue.TangentLinesControl();
        internal HueVSHue.MarksControl Marks = new HueVSHue.MarksControl();
        internal HueVSHue.SubDotsControl SubDots = new HueVSHue.SubDotsControl();
        internal HueVSHue.TangentControl Tangents = new HueVSHue.TangentControl();
        internal HueVSHue.DotsControl Dots = new HueVSHue.DotsControl();
        internal HueVSHue.ViewFaderControl ViewFader = new HueVSHue.ViewFaderControl();

        /// <summary>
        /// HSL slider tab. None of its labels or sliders gets a handler here, including the label
        /// field named label.
        /// </summary>
        internal TabItem m_TabControl2_item2 = new TabItem();
        internal Grid m_TabControl2_item2_Grid = new Grid();
        internal Label m_HSLLabel = new Label();
        internal Label m_Hue_Label = new Label();
        internal ColorGradingSlider m_Hue = new ColorGradingSlider();
        internal Label label = new Label();
        internal ColorGradingSlider m_Sat = new ColorGradingSlider();
        internal Label m_Luminance_Label = new Label();
        internal ColorGradingSlider m_Luminance = new ColorGradingSlider();

        /// <summary>
        /// Look LUT tab. Its controls mirror the camera LUT block and subscribe the same six events
        /// to their own m_LookLUT_ handlers.
        /// </summary>
        internal TabItem m_TabControl2_item3 = new TabItem();
        internal Grid m_LookLUT = new Grid();
        internal Label m_LookLUT_Title = new Label();
        internal Button m_LookLUT_BrowseButton = new Button();
        internal TextBlock m_LookLUT_BrowseButton_TipHeader = new TextBlock();
        internal TextBlock m_LookLUT_BrowseButton_TipText = new TextBlock();
        internal Button m_LookLUT_ResetButton = new Button();
        internal TextBlock m_LookLUT_ResetButton_TipHeader = new TextBlock();
        internal TextBlock m_LookLUT_ResetButton_TipText = new TextBlock();
        internal Label m_LookLUT_Preset = new Label();
        internal ComboBox m_LookLUT_Preset_ComboBox = new ComboBox();
        internal Label m_LookLUT_Label1 = new Label();
        internal TextBox m_LookLUT_TextBox = new TextBox();
        internal CheckBox m_LookLUT_CheckBox = new CheckBox();
        internal Label m_LookLUT_Label2 = new Label();
        internal ComboBox m_LookLUT_ComboBox = new ComboBox();
        internal ComboBoxItem m_LookLUT_ComboBox1 = new ComboBoxItem();
        internal ComboBoxItem m_LookLUT_ComboBox2 = new ComboBoxItem();
        internal Label m_LookLUT_Label3 = new Label();
        internal ColorGradingSlider m_LookLUT_Strength = new ColorGradingSlider();

        /// <summary>
        /// Attach-level menu. The parent item gets no handler, and each of its five child items has
        /// its own Click handler.
        /// </summary>
        internal Menu m_Menu_AttachToLevel = new Menu();
        internal TextBlock m_Menu_AttachToLevel_TipHeader = new TextBlock();
        internal TextBlock m_Menu_AttachToLevel_TipText = new TextBlock();
        internal MenuItem m_MenuItem_AttachToLevel = new MenuItem();
        internal Grid m_TabControl_Name_IconBackgroundGrid = new Grid();
        internal System.Windows.Shapes.Path m_TabControl_Name_Icon = new System.Windows.Shapes.Path();
        internal MenuItem m_MenuItem_AttachToLevel_None = new MenuItem();
        internal TextBlock m_Menu_NoneFX_TipHeader = new TextBlock();
        internal TextBlock m_Menu_NoneFX_TipText = new TextBlock();
        internal TextBlock m_MenuItem_AttachToLevel_None_Text = new TextBlock();
        internal MenuItem m_MenuItem_AttachToLevel_Event = new MenuItem();
        internal TextBlock m_Menu_EventFX_TipHeader = new TextBlock();
        internal TextBlock m_Menu_EventFX_TipText = new TextBlock();
        internal TextBlock m_MenuItem_AttachToLevel_Event_Text = new TextBlock();
        internal MenuItem m_MenuItem_AttachToLevel_Track = new MenuItem();
        internal TextBlock m_Menu_TrackFX_TipHeader = new TextBlock();
        internal TextBlock m_Menu_TrackFX_TipText = new TextBlock();
        internal TextBlock m_MenuItem_AttachToLevel_Track_Text = new TextBlock();
        internal MenuItem m_MenuItem_AttachToLevel_Media = new MenuItem();
        internal TextBlock m_Menu_MediaFX_TipHeader = new TextBlock();
        internal TextBlock m_Menu_MediaFX_TipText = new TextBlock();
        internal TextBlock m_MenuItem_AttachToLevel_Media_Text = new TextBlock();
        /// <summary>
        /// Click goes to m_MenuItem_AttachToLevel_Projekt_Click, the name that handler carries.
        /// </summary>
        internal MenuItem m_MenuItem_AttachToLevel_Project = new MenuItem();
        internal StackPanel stackpanel_menu_attach_videobus = new StackPanel();
        internal TextBlock m_Menu_VideoBusFX_TipHeader = new TextBlock();
        internal TextBlock m_Menu_VideoBusFX_TipText = new TextBlock();
        internal TextBlock m_MenuItem_AttachToLevel_Project_Text = new TextBlock();

        /// <summary>
        /// Checked goes to HandleCheck and Unchecked to HandleUnchecked. Both also run when code
        /// sets IsChecked.
        /// </summary>
        internal ToggleButton m_BypassButton = new ToggleButton();
        internal TextBlock m_BypassButton_TipHeader = new TextBlock();
        internal TextBlock m_BypassButton_TipText = new TextBlock();
        /// <summary>
        /// Only the two items m_AddBezierMask and m_AddBroaccastColor are wired, each to its own
        /// Click handler.
        /// </summary>
        internal Menu m_AddFxMenuButton = new Menu();
        internal TextBlock AddFxMenuButton_TipHeader = new TextBlock();
        internal TextBlock AddFxMenuButton_TipText = new TextBlock();
        internal MenuItem m_AddBezierMask = new MenuItem();
        internal MenuItem m_AddBroaccastColor = new MenuItem();
        /// <summary>
        /// Click goes to ResetAll_Click.
        /// </summary>
        internal Button m_ResetAllButton = new Button();
        internal TextBlock m_ResetAllButton_TipHeader = new TextBlock();
        internal TextBlock m_ResetAllButton_TipText = new TextBlock();
        /// <summary>
        /// Click goes to ExportLUT_Click.
        /// </summary>
        internal Button m_ExportLUTButton = new Button();
        internal TextBlock m_ExportLUTButton_TipHeader = new TextBlock();
        internal TextBlock m_ExportLUTButton_TipText = new TextBlock();
        /// <summary>
        /// Wired through Click rather than Checked, so the handler runs only on user clicks, not
        /// when code sets IsChecked. By the time Click is raised, IsChecked already holds its new
        /// value.
        /// </summary>
        internal ToggleButton m_DockToggleButton = new ToggleButton();
        internal TextBlock m_DockToggleButton_TipHeader = new TextBlock();
        internal TextBlock m_DockToggleButton_TipText = new TextBlock();
        /// <summary>
        /// Click goes to Exit_Click.
        /// </summary>
        internal Button m_ExitButton = new Button();
        internal TextBlock m_ExitButton_TipHeader = new TextBlock();
        internal TextBlock m_ExitButton_TipText = new TextBlock();

        public void InitializeComponent()
        {
            PreviewKeyDown += KeyDownPress;
            Loaded += OnLoad;

            m_CameraLUT_BrowseButton.Click += m_CameraLUT_BrowseButton_Click;
            m_CameraLUT_ResetButton.Click += m_CameraLUT_ResetButton_Click;
            m_CameraLUT_Preset_ComboBox.SelectionChanged += m_CameraLUT_Preset_ComboBox_SelectionChanged;
            m_CameraLUT_CheckBox.Checked += m_CameraLUT_CheckBox_Checked;
            m_CameraLUT_CheckBox.Unchecked += m_CameraLUT_CheckBox_UnChecked;
            m_CameraLUT_ComboBox.SelectionChanged += m_CameraLUT_ComboBox_SelectionChanged;

            m_TabControl1_item1.AddHandler(Selector.SelectedEvent, new RoutedEventHandler(m_TabControl1_item1_Selected));
            m_TabControl1_item1_Grid_LogWheels.Loaded += m_TabControl1_item1_Loaded;

            HookWheelGrid(Grid_LiftWheel, Grid_LiftWheel_PreviewKeyDown, Grid_LiftWheel_PreviewMouseDown, Grid_LiftWheel_GotFocus, Grid_LiftWheel_LostFocus);
            m_LiftGroupToggle.Click += m_LiftGroupToggle_Click;
            m_LiftGroup_ColorPickerRectangle.Click += m_LiftGroup_ColorPickerRectangle_Click;
            m_LiftGroup_ResetImage.Click += m_LiftGroup_ResetImage_Click;

            HookWheelGrid(Grid_GammaWheel, Grid_GammaWheel_PreviewKeyDown, Grid_GammaWheel_PreviewMouseDown, Grid_GammaWheel_GotFocus, Grid_GammaWheel_LostFocus);
            m_GammaGroupToggle.Click += m_GammaGroupToggle_Click;
            m_GammaGroup.PreviewKeyDown += m_GammaGroup_KeyDownPress;
            m_GammaGroup.PreviewKeyUp += Group_PreviewKeyUp;
            m_GammaGroup_ResetImage.Click += m_GammaGroup_ResetImage_Click;

            HookWheelGrid(Grid_GainWheel, Grid_GainWheel_PreviewKeyDown, Grid_GainWheel_PreviewMouseDown, Grid_GainWheel_GotFocus, Grid_GainWheel_LostFocus);
            m_GainGroupToggle.Click += m_GainGroupToggle_Click;
            m_GainGroup_ColorPickerRectangle.Click += m_GainGroup_ColorPickerRectangle_Click;
            m_GainGroup_ResetImage.Click += m_GainGroup_ResetImage_Click;

            HookWheelGrid(Grid_OffsetWheel, Grid_OffsetWheel_PreviewKeyDown, Grid_OffsetWheel_PreviewMouseDown, Grid_OffsetWheel_GotFocus, Grid_OffsetWheel_LostFocus);
            m_OffsetGroupToggle.Click += m_OffsetGroupToggle_Click;
            m_OffsetGroup_ResetImage.Click += m_OffsetGroup_ResetImage_Click;

            m_TabControl1_item_LogWheels.AddHandler(Selector.SelectedEvent, new RoutedEventHandler(m_TabControl1_item_LogWheels_Selected));
            m_TabControl1_item_LogWheels.AddHandler(Selector.UnselectedEvent, new RoutedEventHandler(m_TabControl1_item_LogWheels_Unselected));
            m_TabControl1_item1_Grid.Loaded += m_TabControl1_item1_Grid_Loaded;
            LogColorWheel_ShowThresholdLines.Checked += LogColorWheel_ShowThresholdLines_Checked;
            LogColorWheel_ShowThresholdLines.Unchecked += LogColorWheel_ShowThresholdLines_UnChecked;

            HookWheelGrid(Grid_LogColorWheel_Shadows, Grid_ShadowsWheel_PreviewKeyDown, Grid_ShadowsWheel_PreviewMouseDown, Grid_LogColorWheel_Shadows_GotFocus, Grid_LogColorWheel_Shadows_LostFocus);
            m_ShadowsGroupToggle.Click += m_ShadowsGroupToggle_Click;
            m_ShadowsGroup_ResetImage.Click += m_ShadowsGroup_ResetImage_Click;

            HookWheelGrid(Grid_LogColorWheel_Midtones, Grid_MidtonesWheel_PreviewKeyDown, Grid_MidtonesWheel_PreviewMouseDown, Grid_LogColorWheel_Midtones_GotFocus, Grid_LogColorWheel_Midtones_LostFocus);
            m_MidtonesGroupToggle.Click += m_MidtonesGroupToggle_Click;
            m_MidtonesGroup_ResetImage.Click += m_MidtonesGroup_ResetImage_Click;

            HookWheelGrid(Grid_LogColorWheel_Highlights, Grid_HighlightsWheel_PreviewKeyDown, Grid_HighlightsWheel_PreviewMouseDown, Grid_LogColorWheel_Highlights_GotFocus, Grid_LogColorWheel_Highlights_LostFocus);
            m_HighlightsGroupToggle.Click += m_HighlightsGroupToggle_Click;
            m_HighlightsGroup.GotFocus += m_HighlightsGroup_GotFocus;
            m_HighlightsGroup.LostFocus += m_HighlightsGroup_LostFocus;
            m_HighlightsGroup_ResetImage.Click += m_HighlightsGroup_ResetImage_Click;

            HookWheelGrid(Grid_LogColorWheel_Offset, Grid_Log_OffsetWheel_PreviewKeyDown, Grid_Log_OffsetWheel_PreviewMouseDown, Grid_LogColorWheel_Offset_GotFocus, Grid_LogColorWheel_Offset_LostFocus);
            m_Log_OffsetGroupToggle.Click += m_Log_OffsetGroupToggle_Click;
            m_Log_OffsetGroup_ResetImage.Click += m_Log_OffsetGroup_ResetImage_Click;

            m_TabControl1_item7.KeyDown += KeyDownPress;
            m_ColorPickerWhiteBalance.PreviewMouseDown += ColorPickerWhiteBalance_MouseDown;

            m_Splitter_1.MouseEnter += m_Splitter_1_MouseEnter;
            m_Splitter_1.MouseLeave += m_Splitter_1_MouseLeave;

            foreach (MenuItem curveCheckBox in new[] { m_CheckBox_RGB, m_CheckBox_R, m_CheckBox_G, m_CheckBox_B })
            {
                curveCheckBox.Checked += ColorCurve_CheckBox_Check;
                curveCheckBox.Unchecked += ColorCurve_CheckBox_Uncheck;
            }
            m_CalculateButton.Click += ColorCurvesCalculate_Click;
            m_CurvesReset.Click += ColorCurvesReset_Click;
            m_CurvesResetRGB.Click += ColorCurvesResetRGB_Click;
            m_TabControl2_item1_Grid.SizeChanged += m_TabControl2_item1_Grid_SizeChanged;
            m_CurvesResetR.Click += ColorCurvesResetR_Click;
            m_CurvesResetG.Click += ColorCurvesResetG_Click;
            m_CurvesResetB.Click += ColorCurvesResetB_Click;

            MainGrid.SizeChanged += MainGridSizeChanged;
            Grid_Hue_MouseMoveControl.MouseDown += Grid_Hue_MouseMoveControl_MouseDown;
            Grid_Hue_MouseMoveControl.MouseMove += Grid_Hue_MouseMoveControl_MouseMove;
            Grid_Hue_MouseMoveControl.MouseUp += Grid_Hue_MouseMoveControl_MouseUp;
            Grid_Hue_MouseMoveControl.MouseLeave += Grid_Hue_MouseMoveControl_OnMouseLeave;
            Grid_Hue_MouseMoveControl.LostFocus += Grid_Hue_MouseMoveControl_LostFocus;

            m_LookLUT_BrowseButton.Click += m_LookLUT_BrowseButton_Click;
            m_LookLUT_ResetButton.Click += m_LookLUT_ResetButton_Click;
            m_LookLUT_Preset_ComboBox.SelectionChanged += m_LookLUT_Preset_ComboBox_SelectionChanged;
            m_LookLUT_CheckBox.Checked += m_LookLUT_CheckBox_Checked;
            m_LookLUT_CheckBox.Unchecked += m_LookLUT_CheckBox_UnChecked;
            m_LookLUT_ComboBox.SelectionChanged += m_LookLUT_ComboBox_SelectionChanged;

            m_MenuItem_AttachToLevel_None.Click += m_MenuItem_AttachToLevel_None_Click;
            m_MenuItem_AttachToLevel_Event.Click += m_MenuItem_AttachToLevel_Event_Click;
            m_MenuItem_AttachToLevel_Track.Click += m_MenuItem_AttachToLevel_Track_Click;
            m_MenuItem_AttachToLevel_Media.Click += m_MenuItem_AttachToLevel_Media_Click;
            m_MenuItem_AttachToLevel_Project.Click += m_MenuItem_AttachToLevel_Projekt_Click;

            m_BypassButton.Checked += HandleCheck;
            m_BypassButton.Unchecked += HandleUnchecked;
            m_AddBezierMask.Click += BezierMask_Click;
            m_AddBroaccastColor.Click += BroadcastColors_Click;
            m_ResetAllButton.Click += ResetAll_Click;
            m_ExportLUTButton.Click += ExportLUT_Click;
            m_DockToggleButton.Click += DockToggle_Click;
            m_ExitButton.Click += Exit_Click;
        }

        /// <summary>
        /// Gives a wheel grid four per-wheel handlers and the shared Group_PreviewKeyUp. Preview
        /// key and mouse events tunnel, so the grid sees input aimed at any descendant, such as its
        /// wheel or sliders, before that descendant does. Marking the event handled there also
        /// suppresses the matching bubbling KeyDown or MouseDown. GotFocus and LostFocus bubble, so
        /// they fire when any descendant gains or loses focus.
        /// </summary>
        private void HookWheelGrid(Grid grid, KeyEventHandler previewKeyDown, MouseButtonEventHandler previewMouseDown, RoutedEventHandler gotFocus, RoutedEventHandler lostFocus)
        {
            grid.PreviewKeyDown += previewKeyDown;
            // This is the one handler every wheel grid shares, so Group_PreviewKeyUp has to work
            // out which wheel sent the event from its sender or source.
            grid.PreviewKeyUp += Group_PreviewKeyUp;
            grid.PreviewMouseDown += previewMouseDown;
            grid.GotFocus += gotFocus;
            grid.LostFocus += lostFocus;
        }
    }
}
