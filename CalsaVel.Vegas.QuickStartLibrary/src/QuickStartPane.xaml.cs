/*
 * Implements a user control that lists seven steps as buttons, each titled and tooltipped through
 * LRZ, given a numbered icon, and posting one fixed frame command when clicked. The pane
 * subscribes to the Vegas instance's TrackEventCountChanged, and on each change it recounts the
 * events on every track. The transitions, effects and make-movie buttons are enabled only when at
 * least one event exists. SetCondensedMode switches all seven buttons together, and skin colours
 * paint the background, the top bar and the divider.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CalsaVel.RaldaVo.Skins;
using System.Windows.Media.Imaging;

namespace CalsaVel.Vegas.QuickStartLibrary
{
	public partial class QuickStartPane : UserControl
	{
		/// <summary>
		/// Needed for both the event subscription and the project walk in EventCount, so it must be
		/// set before SetButtonEnabledStates runs.
		/// </summary>
		private Vegas m_vegas;

		public QuickStartPane(Vegas vegas)
		{
			this.m_vegas = vegas;
			InitializeComponent();

			this.m_addAndArrangeMedia.Title = QuickStartPane.LRZ("AddMediaTitle");
			this.m_addTextAndTitles.Title = QuickStartPane.LRZ("AddTextTitle");
			this.m_addGraphicElements.Title = QuickStartPane.LRZ("AddGraphicElementsTitle");
			this.m_addTransitions.Title = QuickStartPane.LRZ("TransitionsTitle");
			this.m_addEffects.Title = QuickStartPane.LRZ("FxTitle");
			this.m_powerUserMode.Title = QuickStartPane.LRZ("PowerUserModeTitle");

			// Only the title depends on Appgrade.IsVegasPro; the tooltip below uses
			// "MakeMovieDesc" in both cases.
			if (Appgrade.IsVegasPro())
			{
			    this.m_makeMovie.Title = QuickStartPane.LRZ("RenderAsTitle");
			}
			else
			{
			    this.m_makeMovie.Title = QuickStartPane.LRZ("MakeMovieTitle");
			}

			// Descriptions go into tooltips here, not into the buttons' Desc.
			this.m_addAndArrangeMedia.ToolTip = LRZ("AddMediaDesc");
			this.m_addTextAndTitles.ToolTip = LRZ("AddTextDesc");
			this.m_addGraphicElements.ToolTip = LRZ("AddGraphicElementsDesc");
			this.m_addTransitions.ToolTip = LRZ("TransitionsDesc");
			this.m_addEffects.ToolTip = LRZ("FxDesc");
			this.m_makeMovie.ToolTip = LRZ("MakeMovieDesc");
			this.m_powerUserMode.ToolTip = LRZ("PowerUserModeDesc");

			this.m_addAndArrangeMedia.Image = new BitmapImage(new Uri("Resources/one.png", UriKind.Relative));
			this.m_addTextAndTitles.Image = new BitmapImage(new Uri("Resources/two.png", UriKind.Relative));
			this.m_addGraphicElements.Image = new BitmapImage(new Uri("Resources/three.png", UriKind.Relative));
			this.m_addTransitions.Image = new BitmapImage(new Uri("Resources/four.png", UriKind.Relative));
			this.m_addEffects.Image = new BitmapImage(new Uri("Resources/five.png", UriKind.Relative));
			this.m_makeMovie.Image = new BitmapImage(new Uri("Resources/six.png", UriKind.Relative));
			this.m_powerUserMode.Image = new BitmapImage(new Uri("Resources/power.png", UriKind.Relative));

			// Sets the initial enabled state before subscribing. The handler later reruns the same
			// method on each change.
			SetButtonEnabledStates();
			m_vegas.TrackEventCountChanged += this.EventsChanged;
			SetupSkins();
		}

		private void SetupSkins()
		{
			System.Drawing.Color normal = Skins.Colors.ControlLightLight;
			System.Drawing.Color window_background = Skins.Colors.Background;

			this.Background = new SolidColorBrush(System.Windows.Media.Color.FromArgb(normal.A, normal.R, normal.G, normal.B));

			// The top bar and the divider share one brush built from the window background colour.
			m_topbar.Fill = m_divider.Fill = new SolidColorBrush(System.Windows.Media.Color.FromArgb(window_background.A, window_background.R, window_background.G, window_background.B)); 
		}

		/// <summary>
		/// Applies the same "QuickStart." key prefix as the add-media dialog's LRZ.
		/// </summary>
		static public String LRZ(String id)
		{
			return Vegas.LRZ(String.Format("QuickStart.{0}", id), null);
		}

		private void m_addAndArrangeMedia_Click(object sender, RoutedEventArgs e)
		{
			// Each step button posts its command without closing anything.
			Vegas.COM.PostFrameCommand(44723);
		}

		private void m_addTextAndTitles_Click(object sender, RoutedEventArgs e)
		{
			Vegas.COM.PostFrameCommand(44724);
		}

		private void m_addGraphicElements_Click(object sender, RoutedEventArgs e)
		{
			Vegas.COM.PostFrameCommand(44725);
		}

		private void m_addTransitions_Click(object sender, RoutedEventArgs e)
		{
			Vegas.COM.PostFrameCommand(44726);
		}

		private void m_addEffects_Click(object sender, RoutedEventArgs e)
		{
			Vegas.COM.PostFrameCommand(44727);
		}
		
		private void m_makeMovie_Click(object sender, RoutedEventArgs e)
		{
			Vegas.COM.PostFrameCommand(32134);
		}

		private void m_powerUserMode_Click(object sender, RoutedEventArgs e)
		{
			Vegas.COM.PostFrameCommand(33473);
		}

		/// <summary>
		/// Applies one flag to all seven buttons, and each setter relayouts its own button.
		/// </summary>
		public void SetCondensedMode(bool set)
		{
			this.m_addAndArrangeMedia.CondensedMode = set;
			this.m_addTextAndTitles.CondensedMode = set;
			this.m_addGraphicElements.CondensedMode = set;
			this.m_addTransitions.CondensedMode = set;
			this.m_addEffects.CondensedMode = set;
			this.m_makeMovie.CondensedMode = set;
			this.m_powerUserMode.CondensedMode = set;
		}

		private void EventsChanged(object sender, EventArgs args)
		{
			SetButtonEnabledStates();
		}

		/// <summary>
		/// With zero events the three dependent buttons are disabled, and with one or more they are
		/// enabled. The other four buttons are never changed here.
		/// </summary>
		private void SetButtonEnabledStates()
		{
			if (EventCount() > 0)
			{
				this.m_addTransitions.IsEnabled = true;
				this.m_addEffects.IsEnabled = true;
				this.m_makeMovie.IsEnabled = true;
			}
			else
			{
				this.m_addTransitions.IsEnabled = false;
				this.m_addEffects.IsEnabled = false;
				this.m_makeMovie.IsEnabled = false;
			}
		}

		/// <summary>
		/// Walks every track and counts events one by one, so the cost grows with the total number
		/// of events on each change. For example, tracks holding 3 and 0 events return 3.
		/// </summary>
		private int EventCount()
		{
			int eventCount = 0;

			foreach (Track track in m_vegas.Project.Tracks)
			{
				foreach (TrackEvent eiEvent in track.Events)
				{
					eventCount++;
				}
			}

			return eventCount;
		}
	}
}
