/*
 * Keeps the grading panel tied to one instance of a single video plug-in, matched by its UniqueID,
 * on the event, track, media or bus track chosen by _fxLevels. Validation clears _effect,
 * _effectOfx and validationSuccessed, then finds the plug-in on the current target or adds it
 * inside an undo block and stores it in those fields. AttachControlsToSelectedEvent runs
 * validation only when exactly one video event is selected, then enables and fills the controls or
 * disables and clears them. HandleEventDataChange clears isValidated and refreshes the enabled and
 * bypass state without adding any effect.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using CalsaVel.RaldaVo.Skins;
using Label = System.Windows.Controls.Label;
using Button = System.Windows.Controls.Button;
using ComboBox = System.Windows.Controls.ComboBox;
using TabControl = System.Windows.Controls.TabControl;
using TextBox = System.Windows.Controls.TextBox;
using CalsaVel.Vegas;

namespace ColorGradingWindow
{
	public partial class ColorGradingPanel : UserControl
	{
		/// <summary>
		/// Event handler for data changes; any exception is written to the host log and swallowed,
		/// so a failed refresh leaves the panel as it was. Media and BusTrack levels fall through
		/// the switch untouched.
		/// </summary>
		private void HandleEventDataChange(object sender, EventArgs args)
		{
			try
			{
				isValidated = false;
				switch (_fxLevels)
				{
					case FxLevels.None:
						break;
					case FxLevels.Event:
						FindAndEnable_EventLevel();
						break;
					case FxLevels.Track:
						FindAndEnable_TrackLevel();
						break;
				}
			}
			catch (Exception ex)
			{
				m_vegas.LogEvent("Exception: ColorGrading HandleEventDataChange: " + ex.Message);
			}
		}

		/// <summary>
		/// Takes the first selected video track in project order. It returns early when the
		/// UndoBlock query gives 0. When the plug-in is absent the panel is disabled; when present
		/// only the bypass button is synced, and nothing here re-enables the controls.
		/// </summary>
		private void FindAndEnable_TrackLevel()
		{
			List<Track> selectedVideoTracks = GetSelectedVideoTracks();
			// GetSelectedVideoTracks returns null rather than an empty list, so index 0 is only
			// read when at least one track matched.
			_Track = ((selectedVideoTracks != null) ? selectedVideoTracks[0] : null);
			if (!(_Track != null) || Project.COM.GlobalIsInUndoBlock() == 0 || _Track.Effects == null)
			{
				return;
			}
			List<Effect> effects = new List<Effect>(_Track.Effects);
			Effect effect = effects.Find((Effect x) => x.PlugIn != null && x.PlugIn.UniqueID == "{Svfx:com.ellanix:colorgrading}");
			if (effect == null)
			{
				SetEnabled(false);
			}
			else if (effect.Bypass)
			{
				SetBypassButtonState_UI_Sync_Only(true);
			}
			else
			{
				SetBypassButtonState_UI_Sync_Only(false);
			}
		}

		/// <summary>
		/// Copies the project's tracks into a list so FindAll can filter them; an empty result is
		/// turned into null for the caller's null test.
		/// </summary>
		private List<Track> GetSelectedVideoTracks()
		{
			List<Track> tracks = new List<Track>(m_vegas.Project.Tracks);
			List<Track> selectedTracks = tracks.FindAll((Track x) => x.Selected && x.IsVideo());
			if (selectedTracks == null || selectedTracks.Count == 0)
			{
				return null;
			}
			return selectedTracks;
		}

		/// <summary>
		/// Event-level counterpart of FindAndEnable_TrackLevel that also refreshes the name label
		/// and the colour swatch before checking for the plug-in.
		/// </summary>
		private void FindAndEnable_EventLevel()
		{
			_VideoEvent = GetFirstSelectedVideoEvent();
			if (!(_VideoEvent != null) || Project.COM.GlobalIsInUndoBlock() == 0 || _VideoEvent.Effects == null)
			{
				return;
			}
			// The cast assumes the event sits on a video track, which holds because
			// GetFirstSelectedVideoEvent only scans video tracks.
			VideoColor trackColor = ((VideoTrack)_VideoEvent.Track).TrackColor;
			if (_VideoEvent.ActiveTake != null)
			{
				// The fallback label is the localized event text plus a 1-based index, so an event
				// at Index 0 reads as the text followed by "1"; 25 is passed as GetName's third
				// argument.
				m_TabControl_Name_Text.Text = GetName(_VideoEvent.ActiveTake.Name, LRZ("Text.Event") + (_VideoEvent.Index + 1), 25);
			}
			else
			{
				m_TabControl_Name_Text.Text = GetName(null, LRZ("Text.Event") + (_VideoEvent.Index + 1), 25);
			}
			m_MenuItem_AttachToLevel_Color.Fill = new SolidColorBrush(System.Windows.Media.Color.FromRgb(trackColor.R, trackColor.G, trackColor.B));
			List<Effect> effects = new List<Effect>(_VideoEvent.Effects);
			Effect effect = effects.Find((Effect x) => x.PlugIn != null && x.PlugIn.UniqueID == "{Svfx:com.ellanix:colorgrading}");
			if (effect == null)
			{
				SetEnabled(false);
			}
			else if (effect.Bypass)
			{
				SetBypassButtonState_UI_Sync_Only(true);
			}
			else
			{
				SetBypassButtonState_UI_Sync_Only(false);
			}
		}

		/// <summary>
		/// Shortens text to length characters as head + "..." + the last end characters. Example: a
		/// 16-character text with length 10 and end 4 keeps 3 leading characters, adds "...", then
		/// the last 4, giving 10 characters. Text shorter than length, or shorter than end + 3, is
		/// returned unchanged.
		/// </summary>
		private string LimitSize(string text, int length, int end = 4)
		{
			if (length <= text.Length && text.Length >= end + 3)
			{
				string head = text.Substring(0, length - end - 3) + "...";
				string tail = text.Substring(text.Length - end, end);
				return head + tail;
			}
			return text;
		}

		/// <summary>
		/// Toggles every grading control as one group, so enabling or disabling is all-or-nothing
		/// across wheels, tabs, curves and toolbar buttons.
		/// </summary>
		private void SetEnabled(bool enableUI)
		{
			m_TabControl1_item0.IsEnabled = enableUI;
			m_CameraLUT.IsEnabled = enableUI;
			m_TabControl1_item1.IsEnabled = enableUI;
			Grid_LiftWheel.IsEnabled = enableUI;
			Grid_GammaWheel.IsEnabled = enableUI;
			Grid_GainWheel.IsEnabled = enableUI;
			Grid_OffsetWheel.IsEnabled = enableUI;
			m_TabControl1_item_LogWheels.IsEnabled = enableUI;
			Grid_LogColorWheel_Highlights.IsEnabled = enableUI;
			Grid_LogColorWheel_Midtones.IsEnabled = enableUI;
			Grid_LogColorWheel_Shadows.IsEnabled = enableUI;
			Grid_LogColorWheel_Offset.IsEnabled = enableUI;
			m_TabControl1_item7.IsEnabled = enableUI;
			m_TabControl1_item7_Grid.IsEnabled = enableUI;
			m_TabControl2.IsEnabled = enableUI;
			m_BypassButton.IsEnabled = enableUI;
			m_AddFxMenuButton.IsEnabled = enableUI;
			m_ResetAllButton.IsEnabled = enableUI;
			m_ExportLUTButton.IsEnabled = enableUI;
			Lines.IsEnabled = enableUI;
			TangentLines.IsEnabled = enableUI;
			Marks.IsEnabled = enableUI;
			ViewFader.IsEnabled = enableUI;
			Toolbar_HSL.IsEnabled = enableUI;
			BackgroundFill.IsEnabled = enableUI;
			// Disabled state also dims the background to 30% opacity as a visual cue.
			BackgroundFill.Opacity = (enableUI ? 1.0 : 0.3);
		}

		/// <summary>
		/// Main attach path: the two selection queries together require exactly one selected video
		/// event. Controls are enabled before Validation runs and switched back off when it fails.
		/// </summary>
		private void AttachControlsToSelectedEvent()
		{
			_VideoEvent = GetFirstSelectedVideoEvent();
			int selectedCount = SelectedVideoEventCount();
			if (_VideoEvent != null && selectedCount == 1)
			{
				try
				{
					SetEnabled(true);
					Validation();
					if (validationSuccessed)
					{
						UpdateControlValues(false);
						// Scopes get threshold lines only when the log-wheel tab is visible and
						// its checkbox is checked.
						NotifyScopes(isLogWheelTabVisible && ConcreteBool(LogColorWheel_ShowThresholdLines.IsChecked));
					}
					else
					{
						SetEnabled(false);
					}
				}
				catch (Exception ex)
				{
					m_vegas.LogEvent("Error in ColorGrading Panel: " + ex.Message);
				}
			}
			else
			{
				// No single event is selected: scopes are told to drop threshold lines, the name
				// shows the not-active text, the swatch goes transparent and controls are reset.
				NotifyScopes(false);
				m_TabControl_Name_Text.Text = LRZ("Text.NotActive");
				m_MenuItem_AttachToLevel_Color.Fill = new SolidColorBrush(Colors.Transparent);
				SetEnabled(false);
				UpdateControlValues(true);
			}
		}

		private VideoEvent GetFirstSelectedVideoEvent()
		{
			VideoEvent videoEvent = null;
			if (m_vegas.Project.Tracks != null)
			{
				// The outer loop stops at the first track that holds a candidate event, so later
				// tracks are never scanned.
				foreach (Track track in m_vegas.Project.Tracks)
				{
					if (track.IsVideo())
					{
						// Takes the first selected event in this track's order; each item is read
						// as a VideoEvent because only video tracks reach this loop.
						foreach (VideoEvent candidate in track.Events)
						{
							if (candidate.Selected)
							{
								videoEvent = candidate;
								break;
							}
						}
					}
					if (videoEvent != null)
					{
						return videoEvent;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Counts selected events across all video tracks, unlike GetFirstSelectedVideoEvent which
		/// stops at the first; a count of 2 or more makes callers refuse to attach.
		/// </summary>
		private int SelectedVideoEventCount()
		{
			int count = 0;
			if (m_vegas.Project.Tracks != null)
			{
				foreach (Track track in m_vegas.Project.Tracks)
				{
					if (!track.IsVideo())
					{
						continue;
					}
					foreach (VideoEvent videoEvent in track.Events)
					{
						if (videoEvent.Selected)
						{
							count++;
						}
					}
				}
			}
			return count;
		}

		public void Validation()
		{
			// Cleared first so that any early return below leaves the panel with no effect and
			// validationSuccessed false.
			_effect = null;
			_effectOfx = null;
			validationSuccessed = false;
			switch (_fxLevels)
			{
				case FxLevels.None:
					break;
				case FxLevels.Event:
					ValidateEventLevel();
					break;
				case FxLevels.Track:
					ValidateTrackLevel();
					break;
				case FxLevels.Media:
					ValidateMediaLevel();
					break;
				case FxLevels.BusTrack:
					ValidateBusTrackLevel();
					break;
			}
		}

		/// <summary>
		/// Reuses an existing plug-in on the bus track, otherwise adds one inside an undo block.
		/// Success requires the bus track's Effects list to contain the result afterwards; a null
		/// Effects list leaves validation failed.
		/// </summary>
		private void ValidateBusTrackLevel()
		{
			if (_BusTrack == null)
			{
				return;
			}
			Effect effect = null;
			if (_BusTrack.Effects != null)
			{
				List<Effect> effects = new List<Effect>(_BusTrack.Effects);
				effect = effects.Find((Effect x) => x.PlugIn != null && x.PlugIn.UniqueID == "{Svfx:com.ellanix:colorgrading}");
				if (effect == null)
				{
					PlugInNode plugInNode = m_vegas.VideoFX.FindChildByUniqueID("{Svfx:com.ellanix:colorgrading}");
					if (plugInNode == null)
					{
						// If the plug-in is not installed the user is told and validation ends
						// without adding anything.
						System.Windows.MessageBox.Show("Effect not found: {Svfx:com.ellanix:colorgrading}", scriptName);
						return;
					}
					effect = new Effect(plugInNode);
					StartUndoBlock(LRZ("ColorGrading.AddColorGrading"));
					effect = _BusTrack.Effects.AddEffect(plugInNode);
					EndUndoBlock(false);
				}
				if (_BusTrack.Effects.Contains(effect))
				{
					_effect = effect;
					_effectOfx = _effect.OFXEffect;
					validationSuccessed = true;
				}
			}
		}

		/// <summary>
		/// Same find-or-add sequence as the bus track case, applied to _Media's effect chain.
		/// </summary>
		private void ValidateMediaLevel()
		{
			if (_Media == null)
			{
				return;
			}
			Effect effect = null;
			if (_Media.Effects != null)
			{
				List<Effect> effects = new List<Effect>(_Media.Effects);
				effect = effects.Find((Effect x) => x.PlugIn != null && x.PlugIn.UniqueID == "{Svfx:com.ellanix:colorgrading}");
				if (effect == null)
				{
					PlugInNode plugInNode = m_vegas.VideoFX.FindChildByUniqueID("{Svfx:com.ellanix:colorgrading}");
					if (plugInNode == null)
					{
						System.Windows.MessageBox.Show("Effect not found: {Svfx:com.ellanix:colorgrading}", scriptName);
						return;
					}
					effect = new Effect(plugInNode);
					StartUndoBlock(LRZ("ColorGrading.AddColorGrading"));
					effect = _Media.Effects.AddEffect(plugInNode);
					EndUndoBlock(false);
				}
				if (_Media.Effects.Contains(effect))
				{
					_effect = effect;
					_effectOfx = _effect.OFXEffect;
					validationSuccessed = true;
				}
			}
		}

		/// <summary>
		/// Track-level find-or-add; an Index of -1 is rejected along with a null track before the
		/// effect chain is read.
		/// </summary>
		private void ValidateTrackLevel()
		{
			if (_Track == null || _Track.Index == -1)
			{
				return;
			}
			Effect effect = null;
			if (_Track.Effects != null)
			{
				List<Effect> effects = new List<Effect>(_Track.Effects);
				effect = effects.Find((Effect x) => x.PlugIn != null && x.PlugIn.UniqueID == "{Svfx:com.ellanix:colorgrading}");
				if (effect == null)
				{
					PlugInNode plugInNode = m_vegas.VideoFX.FindChildByUniqueID("{Svfx:com.ellanix:colorgrading}");
					if (plugInNode == null)
					{
						System.Windows.MessageBox.Show("Effect not found: {Svfx:com.ellanix:colorgrading}", scriptName);
						return;
					}
					effect = new Effect(plugInNode);
					StartUndoBlock(LRZ("ColorGrading.AddColorGrading"));
					effect = _Track.Effects.AddEffect(plugInNode);
					// A newly added effect is applied after compositing exactly when the track is
					// an adjustment track.
					effect.ApplyAfterComposite = isAdjustmentTrack(_Track);
					EndUndoBlock(false);
				}
				if (_Track.Effects.Contains(effect))
				{
					_effect = effect;
					_effectOfx = _effect.OFXEffect;
					validationSuccessed = true;
				}
			}
		}

		/// <summary>
		/// Returns the plug-in node of an existing effect and sets effect to it, or returns the
		/// installed plug-in node with effect left null. The null-argument check reads the
		/// parameter, while the effect list is read from the _BusTrack field.
		/// </summary>
		private PlugInNode GetColorGradingPluginNode(BusTrack busTrack, out Effect effect)
		{
			effect = null;
			if (busTrack == null)
			{
				return null;
			}
			if (_BusTrack.Effects != null)
			{
				List<Effect> effects = new List<Effect>(_BusTrack.Effects);
				effect = effects.Find((Effect x) => x.PlugIn != null && x.PlugIn.UniqueID == "{Svfx:com.ellanix:colorgrading}");
				if (effect == null)
				{
					return m_vegas.VideoFX.FindChildByUniqueID("{Svfx:com.ellanix:colorgrading}");
				}
				return effect.PlugIn;
			}
			return null;
		}

		/// <summary>
		/// Track overload of the lookup above; the null check reads the parameter and the effect
		/// list comes from _Track.
		/// </summary>
		private PlugInNode GetColorGradingPluginNode(Track track, out Effect effect)
		{
			effect = null;
			if (track == null)
			{
				return null;
			}
			if (_Track.Effects != null)
			{
				List<Effect> effects = new List<Effect>(_Track.Effects);
				effect = effects.Find((Effect x) => x.PlugIn != null && x.PlugIn.UniqueID == "{Svfx:com.ellanix:colorgrading}");
				if (effect == null)
				{
					return m_vegas.VideoFX.FindChildByUniqueID("{Svfx:com.ellanix:colorgrading}");
				}
				return effect.PlugIn;
			}
			return null;
		}

		/// <summary>
		/// Media overload; the null check reads the parameter and the effect list comes from
		/// _Media.
		/// </summary>
		private PlugInNode GetColorGradingPluginNode(Media media, out Effect effect)
		{
			effect = null;
			if (media == null)
			{
				return null;
			}
			if (_Media.Effects != null)
			{
				List<Effect> effects = new List<Effect>(_Media.Effects);
				effect = effects.Find((Effect x) => x.PlugIn != null && x.PlugIn.UniqueID == "{Svfx:com.ellanix:colorgrading}");
				if (effect == null)
				{
					return m_vegas.VideoFX.FindChildByUniqueID("{Svfx:com.ellanix:colorgrading}");
				}
				return effect.PlugIn;
			}
			return null;
		}

		private bool isAdjustmentTrack(Track track)
		{
			// Reads IsAdjustmentTrack through a VideoTrack cast of the given track.
			return (track as VideoTrack).IsAdjustmentTrack;
		}

		/// <summary>
		/// Re-reads the selection rather than trusting _VideoEvent, and returns without validating
		/// when more than one video event is selected.
		/// </summary>
		private void ValidateEventLevel()
		{
			_VideoEvent = GetFirstSelectedVideoEvent();
			if (_VideoEvent == null || SelectedVideoEventCount() > 1)
			{
				return;
			}
			Effect effect = null;
			if (_VideoEvent.Effects != null)
			{
				if (_VideoEvent.Effects != null)
				{
					List<Effect> effects = new List<Effect>(_VideoEvent.Effects);
					effect = effects.Find((Effect x) => x.PlugIn != null && x.PlugIn.UniqueID == "{Svfx:com.ellanix:colorgrading}");
				}
				if (effect == null)
				{
					PlugInNode plugInNode = m_vegas.VideoFX.FindChildByUniqueID("{Svfx:com.ellanix:colorgrading}");
					if (plugInNode == null)
					{
						System.Windows.MessageBox.Show("Effect not found: {Svfx:com.ellanix:colorgrading}", scriptName);
						return;
					}
					effect = new Effect(plugInNode);
					StartUndoBlock(LRZ("ColorGrading.AddColorGrading"));
					// Unlike the track, media and bus levels, the new Effect object is added
					// directly, and the Contains check below tests that same instance.
					_VideoEvent.Effects.Add(effect);
					EndUndoBlock(false);
				}
				if (_VideoEvent.Effects.Contains(effect))
				{
					_effect = effect;
					_effectOfx = _effect.OFXEffect;
					validationSuccessed = true;
				}
			}
		}
	}
}
