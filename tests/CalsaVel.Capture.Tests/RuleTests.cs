/*
 * Exercises capture rules through the panel's public surface: relative timecode entry in the
 * timecode box, refusal of clips whose in point follows their out point, clip log round trips
 * through project settings, and clip name numbering. The timecode test drives the control
 * directly; the others log clips with the shared Rig and CaptureTests.LogClip helpers before
 * acting.
 */
using System;
using System.Collections;
using System.IO;
using CalsaVel.RaldaVo;
using CalsaVel.Capture;
using Devices;
using Xunit;

namespace Capture001.Tests
{
	class TestTimecodeControl : CalsaVel.Capture.Controls.TimecodeControl
	{
		public TestTimecodeControl(IVideoDeviceCallback callback) : base(callback) { }
		/// <summary>
		/// Sets the text and then validates it, as a typed entry is committed, so Value holds the
		/// parsed result.
		/// </summary>
		public void Enter(string text) { Text = text; ValidateEditText(); }
	}

	public class RuleTests
	{
		static string Text(ISMPTETimecode tc)
		{
			// Starts as null so that a null timecode yields null rather than a string.
			string text = null;
			if (tc != null)
				tc.CreateTimecodeString(ref text);
			return text;
		}

		[Fact]
		public void TimecodeEntryIsRelativeWithASignAndStopsAtZero()
		{
			DeviceHost host = new DeviceHost();
			using (TestTimecodeControl box = new TestTimecodeControl(host))
			{
				box.SMPTEType = SMPTEType.NTSC;
				box.Enter("00:00:10;00");
				Assert.Equal("00:00:10;00", Text(box.Value));
				// A leading sign makes the entry relative to the current value: +15 adds 15
				// frames, taking 10;00 to 10;15, and -00:00:01;00 then takes one second off,
				// giving 09;15.
				box.Enter("+15");
				Assert.Equal("00:00:10;15", Text(box.Value));
				box.Enter("-00:00:01;00");
				Assert.Equal("00:00:09;15", Text(box.Value));
				// Taking five minutes from 9 s 15 frames would go below zero, so the value stops
				// at 00:00:00;00.
				box.Enter("-00:05:00;00");
				Assert.Equal("00:00:00;00", Text(box.Value));
			}
		}

		[Fact]
		public void BatchCaptureRefusesBadClipsAndNamesThem()
		{
			using (Rig rig = new Rig())
			{
				CaptureTests.LogClip(rig, "Backwards", "00:00:05:00", "00:00:04:00");
				rig.Panel.Do("HandleCaptureAllClips");
				Assert.False(rig.Panel.Capturing);
				// The error names the clip by its full output path, the rig folder plus
				// Backwards.avi.
				Assert.Contains(rig.DevHost.Messages, m => m.Contains("Timecode in must come before timecode out for \"" + Path.Combine(rig.Dir, "Backwards.avi")));
				Assert.Contains(rig.DevHost.Messages, m => m.Contains("One or more clips could not be captured."));
				Assert.Empty(Directory.GetFiles(rig.Dir, "*.avi"));
			}
		}

		[Fact]
		public void ProjectSettingsKeepTheClipLog()
		{
			System.Xml.XmlDocument doc;
			using (Rig rig = new Rig())
			{
				CaptureTests.LogClip(rig, "Kept", "00:00:01:00", "00:00:02:00");
				doc = rig.Panel.GetProjectSettings();
			}
			// A second rig starts with an empty log, so the one clip found can only have come from
			// the saved XML.
			using (Rig rig = new Rig())
			{
				rig.Panel.SetProjectSettings(doc);
				Clip clip = (Clip)Assert.Single(rig.Panel.Clips);
				Assert.Equal("Kept.avi", clip.ShortName);
				// Logged with colons, the in point comes back with a semicolon before the frames.
				Assert.Equal("00:00:01;00", clip.InString);
				Assert.Equal("00:00:02;00", clip.OutString);
			}
		}

		[Fact]
		public void NextClipNameCountsUpPastNamesInUse()
		{
			Clip clip = new Clip(null);
			clip.FilePath = Path.Combine(Path.GetTempPath(), "Take 09.avi");
			Clip used = new Clip(null);
			used.FilePath = Path.Combine(Path.GetTempPath(), "Take 10.avi");
			ArrayList clips = new ArrayList { used };
			// The number after the name is bumped past every number in use: 09 would become 10,
			// which is taken, so it becomes 11, keeping two digits.
			Assert.True(clip.IncrementName(clips, false));
			Assert.Equal("Take 11.avi", clip.ShortName);

			Clip replacement = new Clip(null);
			replacement.FilePath = used.FilePath;
			replacement.TapeName = "B";
			// A clip with the same file path replaces the listed one rather than being added
			// beside it.
			Clip.MergeWithList(clips, replacement);
			Assert.Same(replacement, Assert.Single(clips));
		}
	}
}
