/*
 * Runs the detailed render window on the WPF dispatcher. Host render events are marshalled onto it
 * and stored in a few fields (start and end time, percent, whether a render is running), which
 * UpdateStatistics pushes to the controls. The one-second timer also calls UpdateStatistics, so
 * elapsed time and CPU figures keep moving between events. Expander states and the close-when-done
 * box are mirrored into a PropertiesRenderingDialog, and that flag decides whether a completed
 * render closes the window. The constructor subscribes to the host events, and Window_Closed
 * detaches them, stops the timer and disposes the CPU counter.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using CalsaVel.RaldaVo.Skins;

namespace CalsaVel.Vegas.DetailedRenderLibrary
{
    /// <summary>
    /// The detailed render window: the state and progress of the host's render, its times (started,
    /// elapsed, remaining, estimated end), the process's CPU and memory use, and an option to close
    /// the window when the render is done. Cancel asks first (ConfirmDialog), which cancels the
    /// render through the host.
    /// </summary>
    public partial class DetailedRenderDialog : Window
    {
        private readonly Vegas myVegas;
        /// <summary>
        /// Holds the expander states and the close-when-done choice that HandleRenderFinished
        /// reads.
        /// </summary>
        private readonly PropertiesRenderingDialog m_properties = new PropertiesRenderingDialog();
        private readonly DispatcherTimer m_timer = new DispatcherTimer();
        /// <summary>
        /// Created on the first update made with the performance section open, then reused until
        /// the window closes.
        /// </summary>
        private PerformanceCounter m_cpuCounter;
        /// <summary>
        /// MinValue means no render has been seen yet; the time fields stay untouched until a start
        /// or progress event arrives.
        /// </summary>
        private DateTime m_started = DateTime.MinValue;
        /// <summary>
        /// Its default is MinValue, earlier than any start, which UpdateStatistics reads as no
        /// finish since the current start.
        /// </summary>
        private DateTime m_ended;
        private int m_percent;
        private bool m_rendering;

        // the performance-counter instance of this process, found once (see GetPerformanceCounterProcessName)
        private static string s_counterInstance;
        /// <summary>
        /// Serializes the lookup so that the counter instances are searched at most once per
        /// process.
        /// </summary>
        private static readonly object s_counterLock = new object();

        public DetailedRenderDialog(Vegas vegas)
        {
            myVegas = vegas;
            InitializeComponent();
            SetupStrings();
            SetupSkins();

            m_properties.isEstimatedPropertiesExtended = m_estimatedExpander.IsExpanded;
            // Detached in Window_Closed; without that, the host would keep calling into a closed
            // window.
            myVegas.RenderStarted += HandleRenderStarted;
            myVegas.RenderProgress += HandleRenderProgress;
            myVegas.RenderFinished += HandleRenderFinished;

            m_timer.Interval = TimeSpan.FromSeconds(1);
            m_timer.Tick += delegate { UpdateStatistics(); };
            m_timer.Start();
            // Fills the controls at once instead of waiting for the first tick.
            UpdateStatistics();
        }

        private static string LRZ(string id)
        {
            // Prefixes the key, so LRZ("Started") looks up "DetailedRender.Started".
            return Vegas.LRZ("DetailedRender." + id);
        }

        /// <summary>
        /// The instance name under which the "Process" performance counters report the process of
        /// that ID ("name", "name#1", ...). It is looked up once and kept; the process name itself
        /// when no instance matches or the counters cannot be read.
        /// </summary>
        public static string GetPerformanceCounterProcessName(int pid, string processName)
        {
            lock (s_counterLock)
            {
                // The result is kept even when it is only the fallback, so a failed search is not
                // repeated.
                if (s_counterInstance != null)
                    return s_counterInstance;
                string found = processName;
                try
                {
                    PerformanceCounterCategory category = new PerformanceCounterCategory("Process");
                    // Instances of one program share its name as a prefix; each one is opened and
                    // its process ID compared, stopping at the first match.
                    foreach (string instance in category.GetInstanceNames().Where(n => n.StartsWith(processName, StringComparison.OrdinalIgnoreCase)))
                    {
                        using (PerformanceCounter idCounter = new PerformanceCounter("Process", "ID Process", instance, true))
                        {
                            if ((int)idCounter.RawValue == pid)
                            {
                                found = instance;
                                break;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                s_counterInstance = found;
                return found;
            }
        }

        private void SetupStrings()
        {
            Title = Vegas.LRZ("DetailedRenderTitle");
            m_estimatedExpander.Header = LRZ("EstimatedProperties");
            m_performanceExpander.Header = LRZ("Performance");
            m_optionsExpander.Header = LRZ("Options");
            m_startedLabel.Text = LRZ("Started");
            m_elapsedLabel.Text = LRZ("Elapsed");
            m_remainingLabel.Text = LRZ("Remaining");
            m_finishLabel.Text = LRZ("EstimatedEnd");
            m_cpuLabel.Text = LRZ("CpuUsage");
            m_memoryLabel.Text = LRZ("MemoryUsage");
            m_closeWhenDone.Content = LRZ("CloseWhenDone");
            m_cancelButton.Content = LRZ("CancelRender");
            m_closeButton.Content = LRZ("Close");
            m_statusText.Text = LRZ("Status.Idle");
        }

        private void SetupSkins()
        {
            Background = new SolidColorBrush(FormatUtilities.ConvertToWPFColor(Skins.Colors.ControlLightLight));
            Foreground = new SolidColorBrush(FormatUtilities.ConvertToWPFColor(Skins.Colors.WindowText));
            m_progressBar.Foreground = new SolidColorBrush(FormatUtilities.ConvertToWPFColor(Skins.Colors.Highlight));
        }

        private void HandleRenderStarted(object sender, RenderStatusEventArgs args)
        {
            // The host may raise these events on any thread; BeginInvoke queues the work on the
            // window's dispatcher in the order raised, without blocking the caller.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                m_started = DateTime.Now;
                m_percent = 0;
                m_rendering = true;
                m_statusText.Text = LRZ("Status.Rendering");
                UpdateStatistics();
            }));
        }

        private void HandleRenderProgress(object sender, RenderStatusEventArgs args)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                // A progress event with no start seen before it starts the clock here.
                if (m_started == DateTime.MinValue)
                    m_started = DateTime.Now;
                m_rendering = true;
                m_percent = args.PercentComplete;
                UpdateStatistics();
            }));
        }

        private void HandleRenderFinished(object sender, RenderStatusEventArgs args)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                m_rendering = false;
                m_ended = DateTime.Now;
                // Only a complete render forces the bar to 100; other outcomes keep the last
                // percent.
                if (args.Status == RenderStatus.Complete)
                    m_percent = 100;
                // The status key is built from the enum name, e.g. "Status.Complete".
                m_statusText.Text = LRZ("Status." + args.Status);
                UpdateStatistics();
                if (m_properties.isCloseDialogClicked && args.Status == RenderStatus.Complete)
                    Close();
            }));
        }

        private void UpdateStatistics()
        {
            m_progressBar.Value = m_percent;
            m_cancelButton.IsEnabled = m_rendering;
            DateTime now = DateTime.Now;
            if (m_started != DateTime.MinValue)
            {
                // Elapsed time runs to now while rendering, or while m_ended is older than
                // m_started (no finish since this start); after a finish it stops at m_ended.
                TimeSpan elapsed = (m_rendering || m_ended < m_started ? now : m_ended) - m_started;
                m_startedValue.Text = FormatUtilities.FormatDateTime(m_started, now);
                m_elapsedValue.Text = FormatUtilities.FormatTimeSpan(elapsed);
                if (m_percent > 0 && m_percent < 100 && m_rendering)
                {
                    // Linear estimate from progress: 60 s elapsed at 25 % gives 60 × 75 / 25 = 180
                    // s left, and the end shown is now plus 180 s. Outside 1..99 %, or when no
                    // render is running, the previous texts stay.
                    TimeSpan remaining = TimeSpan.FromTicks(elapsed.Ticks * (100 - m_percent) / m_percent);
                    m_remainingValue.Text = FormatUtilities.FormatTimeSpan(remaining);
                    m_finishValue.Text = FormatUtilities.FormatDateTime(now + remaining, now);
                }
            }

            // Memory and CPU are read only while that section is open.
            if (!m_performanceExpander.IsExpanded)
                return;
            Process self = Process.GetCurrentProcess();
            m_memoryValue.Text = FormatUtilities.FormatBytes(self.WorkingSet64, 1, LRZ);
            try
            {
                if (m_cpuCounter == null)
                    m_cpuCounter = new PerformanceCounter("Process", "% Processor Time", GetPerformanceCounterProcessName(self.Id, self.ProcessName), true);
                // The counter sums time over all cores, so dividing by the processor count gives a
                // 0..100 share. The first sample of a new counter reads 0 because a rate needs two
                // samples.
                m_cpuValue.Text = FormatUtilities.RoundToDecimal(m_cpuCounter.NextValue() / Environment.ProcessorCount) + " %";
            }
            catch (Exception)
            {
                m_cpuValue.Text = string.Empty;
            }
        }

        private void Section_Changed(object sender, RoutedEventArgs e)
        {
            // Expander events can fire while the XAML is still loading, before this field is set.
            if (m_optionsExpander == null)
                return;
            m_properties.isEstimatedPropertiesExtended = m_estimatedExpander.IsExpanded;
            m_properties.isPerformanceExtended = m_performanceExpander.IsExpanded;
            m_properties.isOptionsExtended = m_optionsExpander.IsExpanded;
            // Refreshes at once, so a newly opened performance section shows values without
            // waiting for the timer.
            UpdateStatistics();
        }

        private void CloseWhenDone_Changed(object sender, RoutedEventArgs e)
        {
            m_properties.isCloseDialogClicked = m_closeWhenDone.IsChecked == true;
        }

        private void CancelClick(object sender, RoutedEventArgs e)
        {
            ConfirmDialog confirm = new ConfirmDialog(myVegas, this);
            confirm.Owner = this;
            confirm.ShowDialog();
            // Only a confirmed result changes the local state, which is marked canceled here
            // instead of waiting for HandleRenderFinished.
            if (confirm.GetResult())
            {
                m_rendering = false;
                m_ended = DateTime.Now;
                m_statusText.Text = LRZ("Status.Canceled");
                UpdateStatistics();
            }
        }

        private void CloseClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Stopping the timer and detaching from the host keeps either one from updating a
            // closed window.
            m_timer.Stop();
            myVegas.RenderStarted -= HandleRenderStarted;
            myVegas.RenderProgress -= HandleRenderProgress;
            myVegas.RenderFinished -= HandleRenderFinished;
            if (m_cpuCounter != null)
                m_cpuCounter.Dispose();
        }
    }
}
