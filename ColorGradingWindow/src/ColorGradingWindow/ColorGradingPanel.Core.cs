using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Threading;
using CalsaVel.Vegas;
using MPoint = System.Windows.Point;

namespace ColorGradingWindow
{
    /// <summary>
    /// Core of the grading panel: the constructor, the shared state the other ColorGradingPanel parts
    /// read and write, the host event handlers and the attach-level entry points.
    /// </summary>
    public partial class ColorGradingPanel : UserControl
    {
        public const string FXID_COLORGRADING = "{Svfx:com.ellanix:colorgrading}";
        public const string FXID_BEZIER_MASK = "{Svfx:beziermasking}";
        public const string FXID_BROADCAST_COLORS = "{Svfx:broadcastcolors}";

        /// <summary>The panel instance; the HSL curve controls reach the panel through it.</summary>
        public static ColorGradingPanel Instance;

        private Vegas m_vegas;
        private Effect _effect;
        private OFXEffect _effectOfx;
        private bool isValidated;
        private bool validationSuccessed;
        private bool fBypassInternalUpdate;
        private bool fBlockExtrainiousUpdateEvents;
        private bool DoNotUpdateOnWheels;
        private bool SkipUndoBlockDueToSimpleEventChange;
        private bool useUndoBlock = true;
        private UndoBlock _undoBlock;
        private readonly object _undoBlockLock = new object();
        private AutoAdjust selectedMode = AutoAdjust.None;
        private bool isLogWheelTabVisible;
        private bool suppressAllOfxActionsForOfxFreeReset;
        private double startPositionDrag;

        // white-balance screen picker
        private MPoint startPickerPoint, endPickerPoint;
        private System.Drawing.Color colorPicker;
        private bool isPickerCanceled, isColorPickerClicked, isLeftMouseButtonClickedDown;
        private CalsaVel.RaldaVo.VideoEffectsUI.ScreenEyedropperArea showArea;
        private DispatcherTimer timer = new DispatcherTimer();
        private CalsaVel.Vegas.Utilities.Extension.CSharp.UserActivity userActivity;

        // host event subscriptions (0 or 1 each)
        private int TESCHandlerCount, TECCHandlerCount, TEDCHandlerCount, TSCHandlerCount, MSCHandlerCount, BICHandlerCount;

        public event PerformUndoEventHandler PerformUndo;
        public event PerformRedoEventHandler PerformRedo;

        /// <summary>Robertson's isotemperature lines: reciprocal megakelvin r, CIE 1960 u, v and slope t.</summary>
        private static readonly Ruvt[] TempTable =
        {
            new Ruvt(0, 0.18006, 0.26352, -0.24341), new Ruvt(10, 0.18066, 0.26589, -0.25479),
            new Ruvt(20, 0.18133, 0.26846, -0.26876), new Ruvt(30, 0.18208, 0.27119, -0.28539),
            new Ruvt(40, 0.18293, 0.27407, -0.30470), new Ruvt(50, 0.18388, 0.27709, -0.32675),
            new Ruvt(60, 0.18494, 0.28021, -0.35156), new Ruvt(70, 0.18611, 0.28342, -0.37915),
            new Ruvt(80, 0.18740, 0.28668, -0.40955), new Ruvt(90, 0.18880, 0.28997, -0.44278),
            new Ruvt(100, 0.19032, 0.29326, -0.47888), new Ruvt(125, 0.19462, 0.30141, -0.58204),
            new Ruvt(150, 0.19962, 0.30921, -0.70471), new Ruvt(175, 0.20525, 0.31647, -0.84901),
            new Ruvt(200, 0.21142, 0.32312, -1.0182), new Ruvt(225, 0.21807, 0.32909, -1.2168),
            new Ruvt(250, 0.22511, 0.33439, -1.4512), new Ruvt(275, 0.23247, 0.33904, -1.7298),
            new Ruvt(300, 0.24010, 0.34308, -2.0637), new Ruvt(325, 0.24792, 0.34655, -2.4681),
            new Ruvt(350, 0.25591, 0.34951, -2.9641), new Ruvt(375, 0.26400, 0.35200, -3.5814),
            new Ruvt(400, 0.27218, 0.35407, -4.3633), new Ruvt(425, 0.28039, 0.35577, -5.3762),
            new Ruvt(450, 0.28863, 0.35714, -6.7262), new Ruvt(475, 0.29685, 0.35823, -8.5955),
            new Ruvt(500, 0.30505, 0.35907, -11.324), new Ruvt(525, 0.31320, 0.35968, -15.628),
            new Ruvt(550, 0.32129, 0.36011, -23.325), new Ruvt(575, 0.32931, 0.36038, -40.770),
            new Ruvt(600, 0.33724, 0.36051, -116.45)
        };
        private const double TintScale = -3000.0;

        [DllImport("user32.dll")]
        private static extern bool SetProcessDPIAware();

        /// <summary>
        /// Builds the panel for the host. The caller (the dock view) calls InitializeComponent
        /// afterwards to attach the control handlers.
        /// </summary>
        public ColorGradingPanel(Vegas vegas)
        {
            m_vegas = vegas;
            Instance = this;
            Resources.MergedDictionaries.Add((ResourceDictionary) Application.LoadComponent(
                new Uri("/ColorGradingWindow;component/src/colorgradingwindow/colorgradingpanel.xaml", UriKind.Relative)));
            BuildLayout();
            HandOnVegas();
            WireValueHandlers();
            PerformUndo += HandlePerformUndo;
            PerformRedo += HandlePerformRedo;
            // the panel starts on the level _fxLevels starts with: the selected event
            m_MenuItem_AttachToLevel_Event_Click(this, null);
        }

        public static string LRZ(string id)
        {
            return Vegas.LRZ("ColorGradingWindow." + id);
        }

        /// <summary>
        /// True while the panel is attached to a level and holds a validated grading effect: the
        /// child controls open undo blocks only then.
        /// </summary>
        public static bool CheckIsControlUsed()
        {
            return Instance != null && Instance._fxLevels != FxLevels.None && Instance._effect != null;
        }

        private static bool ConcreteBool(bool? value)
        {
            return value == true;
        }

        /// <summary>The name, or the fallback when it is empty, shortened to length characters.</summary>
        private string GetName(string name, string fallback, int length)
        {
            return LimitSize(string.IsNullOrEmpty(name) ? fallback : name, length);
        }

        #region Host events

        private void HandleEventChange(object sender, EventArgs args)
        {
            try
            {
                isValidated = false;
                SkipUndoBlockDueToSimpleEventChange = true;
                AttachControlsToSelectedEvent();
            }
            catch (Exception ex)
            {
                m_vegas.LogEvent("Exception: ColorGrading HandleEventChange: " + ex.Message);
            }
            finally
            {
                SkipUndoBlockDueToSimpleEventChange = false;
            }
        }

        private void HandleTrackChange(object sender, EventArgs args)
        {
            isValidated = false;
            Add_TrackLevel();
        }

        private void HandleMediaChange(object sender, EventArgs args)
        {
            isValidated = false;
            Add_MediaLevel();
        }

        /// <summary>Bin/object changes re-read whichever level the panel is attached to.</summary>
        private void HandleObjectChange(object sender, EventArgs args)
        {
            isValidated = false;
            switch (_fxLevels)
            {
                case FxLevels.Track: Add_TrackLevel(); break;
                case FxLevels.Media: Add_MediaLevel(); break;
                case FxLevels.BusTrack: Add_BusTrackLevel(); break;
            }
        }

        #endregion

        #region Attach levels

        private void Add_EventLevel(object sender, RoutedEventArgs e)
        {
            isValidated = false;
            AttachControlsToSelectedEvent();
        }

        private void Add_TrackLevel()
        {
            var tracks = GetSelectedVideoTracks();
            _Track = tracks != null ? tracks[0] : null;
            if (_Track != null)
                m_TabControl_Name_Text.Text = GetName(_Track.Name, LRZ("Text.Track") + (_Track.Index + 1), 25);
            AttachToTarget(_Track != null);
        }

        /// <summary>The media level grades the media of the first selected video event's active take.</summary>
        private void Add_MediaLevel()
        {
            var videoEvent = GetFirstSelectedVideoEvent();
            _Media = videoEvent != null && videoEvent.ActiveTake != null ? videoEvent.ActiveTake.Media : null;
            if (_Media != null)
                m_TabControl_Name_Text.Text = GetName(System.IO.Path.GetFileName(_Media.FilePath), LRZ("Text.Media"), 25);
            AttachToTarget(_Media != null);
        }

        /// <summary>The project level grades the video bus (the "video output" bus track).</summary>
        private void Add_BusTrackLevel()
        {
            _BusTrack = null;
            foreach (BusTrack busTrack in m_vegas.Project.BusTracks)
                if (busTrack is VideoBusTrack)
                    _BusTrack = busTrack;
            m_TabControl_Name_Text.Text = LRZ("Text.VideoBus");
            AttachToTarget(_BusTrack != null);
        }

        private void AttachToTarget(bool hasTarget)
        {
            if (!hasTarget)
            {
                m_TabControl_Name_Text.Text = LRZ("Text.NotActive");
                SetEnabled(false);
                UpdateControlValues(true);
                return;
            }
            SetEnabled(true);
            Validation();
            if (validationSuccessed)
                UpdateControlValues(false);
            else
                SetEnabled(false);
        }

        #endregion
    }
}
