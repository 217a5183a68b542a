/*
 * Drives the capture panel as a user would, through its real window and device layer. TestCapture
 * answers the file dialogs with NextFile and exposes the panel's protected state. Do calls a
 * private event handler by name, as a button click would. Rig builds engine, Vegas, device host
 * and layer, hosts the panel in a shown Form, and waits for it to load. PumpUntil runs the message
 * loop until a condition holds, so work the panel does through window messages can finish. Tests
 * log clips, round-trip clip logs, capture live and in batch, and move the deck.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.ExternalVideoDevice;
using CalsaVel.Capture;
using CalsaVel.Vegas;
using Devices;
using Host.Engine;
using Xunit;
using VegasCapture = CalsaVel.Vegas.Capture;

// The tests drive windows and the one process-wide Vegas object: one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Capture001.Tests
{
	/// <summary>
	/// The program's panel with the user's file choices given in advance and its handlers reachable.
	/// </summary>
	class TestCapture : VegasCapture
	{
		public string NextFile;

		/// <summary>
		/// Both dialogs return NextFile whatever the title, filter or default are, and filterIndex
		/// is left as passed.
		/// </summary>
		protected override string ShowCreateFileDlg(string title, string filter, string defaultFile, ref int filterIndex) { return NextFile; }
		protected override string ShowSelectFileDlg(string title, string filter, string defaultFile, ref int filterIndex) { return NextFile; }

		public void Do(string handler)
		{
			// The lookup is on CalsaVel.Capture.Capture, which declares the private handlers. The
			// handler must take (object, EventArgs). A name not found gives null here and then a
			// NullReferenceException on Invoke.
			typeof(CalsaVel.Capture.Capture).GetMethod(handler, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic, null,
				new Type[] { typeof(object), typeof(EventArgs) }, null).Invoke(this, new object[] { this, EventArgs.Empty });
		}

		public ArrayList Clips { get { return myClips; } }
		public TextBox ClipName { get { return myClipNameBox; } }
		/// <summary>
		/// A new pair is built on each read; it only gives access to the In and Out timecode boxes.
		/// </summary>
		public TimecodeControlAccess Marks { get { return new TimecodeControlAccess(myTimecodeInBox, myTimecodeOutBox); } }
		public bool Loaded { get { return IsLoaded; } }
		public bool Capturing { get { return CaptureInProgress; } }
		public DeckMode Mode { get { return myCurrentDeckMode; } }
		public CalsaVel.Capture.Controls.ShuttleControl Shuttle { get { return myShuttleControl; } }
	}

	class TimecodeControlAccess
	{
		public readonly CalsaVel.Capture.Controls.TimecodeControl In, Out;
		public TimecodeControlAccess(CalsaVel.Capture.Controls.TimecodeControl tcIn, CalsaVel.Capture.Controls.TimecodeControl tcOut) { In = tcIn; Out = tcOut; }
	}

	/// <summary>
	/// The capture window as the host builds it: engine, Vegas, device layer, the panel in a form.
	/// </summary>
	class Rig : IDisposable
	{
		public readonly HostEngine Engine = new HostEngine();
		public readonly CalsaVel.Vegas.Vegas Vegas;
		public readonly DeviceHost DevHost = new DeviceHost();
		public readonly VideoDeviceLayer Layer;
		public readonly TestCapture Panel;
		public readonly Form Window = new Form();
		public readonly string Dir = Path.Combine(Path.GetTempPath(), "cap" + Guid.NewGuid().ToString("N"));

		public Rig()
		{
			// Vegas is built over the engine's COM object, and the capture test later finds
			// captured files in its project's media pool.
			Vegas = new CalsaVel.Vegas.Vegas(Engine.COM);
			Panel = new TestCapture();
			Directory.CreateDirectory(Dir);
			// DevHost.Messages collects what the host reports; the tests put it into failure texts
			// and check that it stays empty.
			DevHost.Quiet = true;
			DevHost.AppWindow = Window;
			Layer = new VideoDeviceLayer(DevHost);
			// The controller is set up first; settings go to a file in the temp folder and the
			// project capture folder is Dir, so every clip file lands in Dir.
			Panel.InitCaptureController(Layer);
			Panel.InitSettings(Path.Combine(Dir, "CaptureSettings.xml"), false);
			Panel.SetProjectSettings(null);
			Panel.SetProjectCaptureDir(Dir);
			Panel.Dock = DockStyle.Fill;
			Window.ClientSize = new System.Drawing.Size(900, 500);
			Window.Controls.Add(Panel);
			// The form's lifecycle events are forwarded to the panel, which a host would otherwise
			// do itself.
			Window.Load += delegate(object s, EventArgs e) { Panel.OnLoad(e); Panel.Activate(); };
			Window.FormClosing += delegate(object s, FormClosingEventArgs e) { Panel.OnClosing(e); };
			Window.FormClosed += delegate(object s, FormClosedEventArgs e) { Panel.OnClosed(e); };
			Window.Show();
			// The constructor returns only once the panel reports loaded, or fails after 15
			// seconds.
			PumpUntil(() => Panel.Loaded);
		}

		/// <summary>
		/// DoEvents lets queued window messages and UI-thread callbacks run between checks. After
		/// the time limit, done() is checked once more, so a condition met at the last moment still
		/// passes; otherwise the failure lists the host's messages.
		/// </summary>
		public void PumpUntil(Func<bool> done, int ms = 15000)
		{
			Stopwatch sw = Stopwatch.StartNew();
			while (!done() && sw.ElapsedMilliseconds < ms)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(5);
			}
			Assert.True(done(), "timed out; host messages: " + String.Join(" | ", DevHost.Messages));
		}

		public void Dispose()
		{
			// Closing first runs the panel's OnClosing and OnClosed through the handlers above,
			// before the device layer is disposed.
			Window.Close();
			Window.Dispose();
			Layer.Dispose();
			// Any error while deleting the temp folder is ignored.
			try { Directory.Delete(Dir, true); } catch (Exception) { }
		}
	}

	public class CaptureTests
	{
		static ISMPTETimecode Tc(Rig rig, string text)
		{
			// Parses an NTSC timecode with the panel's controller; the panel's strings come back
			// with a ';' before the frames.
			return rig.Panel.Controller.CreateTimecode(SMPTEType.NTSC, text);
		}

		/// <summary>Logs a clip named name from the edit fields.</summary>
		internal static void LogClip(Rig rig, string name, string tcIn, string tcOut)
		{
			rig.Panel.ClipName.Text = name;
			rig.Panel.Marks.In.Value = Tc(rig, tcIn);
			rig.Panel.Marks.Out.Value = Tc(rig, tcOut);
			// The clip is added from the name box and In/Out boxes that were just filled.
			rig.Panel.Do("HandleAddClipToLog");
		}

		[Fact]
		public void ClipLogSavesAndLoads()
		{
			using (Rig rig = new Rig())
			{
				// Length is Out minus In: 2 s 15 f minus 1 s 0 f gives 00:00:01;15.
				LogClip(rig, "Take 1", "00:00:01:00", "00:00:02:15");
				LogClip(rig, "Take 2", "00:00:03:00", "00:00:04:00");
				Assert.Equal(2, rig.Panel.Clips.Count);
				Clip first = (Clip)rig.Panel.Clips[0];
				// The file path is the clip name plus ".avi" in the capture folder.
				Assert.Equal(Path.Combine(rig.Dir, "Take 1.avi"), first.FilePath);
				Assert.Equal("00:00:01;15", first.LengthString);

				foreach (string ext in new string[] { ".xml", ".csv", ".txt" })
				{
					// The same save, clear and open handlers are used for each extension; the file
					// name chosen is the only thing that changes.
					rig.Panel.NextFile = Path.Combine(rig.Dir, "log" + ext);
					rig.Panel.Do("HandleSaveClipLog");
					Assert.True(File.Exists(rig.Panel.NextFile), ext);
					// The list is emptied before opening, so the two clips counted next can only
					// come from the file.
					rig.Panel.Do("HandleRemoveAllClips");
					Assert.Empty(rig.Panel.Clips);
					rig.Panel.Do("HandleOpenClipLog");
					Assert.True(2 == rig.Panel.Clips.Count, ext + ": " + String.Join(" | ", rig.DevHost.Messages));
					Clip loaded = (Clip)rig.Panel.Clips[0];
					Assert.Equal(first.FilePath, loaded.FilePath);
					Assert.Equal("00:00:01;00", loaded.InString);
					Assert.Equal("00:00:02;15", loaded.OutString);
				}
				// No host messages over all three round trips.
				Assert.Empty(rig.DevHost.Messages);
			}
		}

		[Fact]
		public void CaptureWritesTheClipToTheCaptureFolder()
		{
			using (Rig rig = new Rig())
			{
				rig.Panel.ClipName.Text = "Live";
				rig.Panel.Do("HandleStartCapture");
				Assert.True(rig.Panel.Capturing);
				// Capture sets the deck playing; the test then waits for more than ten frames to
				// pass before stopping.
				rig.PumpUntil(() => rig.Layer.Deck.Mode == DeckMode.Play);
				long start = rig.Layer.Deck.Position;
				rig.PumpUntil(() => rig.Layer.Deck.Position > start + 10);
				rig.Panel.Do("HandleStopCapture");
				rig.PumpUntil(() => !rig.Panel.Capturing);

				string file = Path.Combine(rig.Dir, "Live.avi");
				Assert.True(File.Exists(file), String.Join(" | ", rig.DevHost.Messages));
				// At least ten frames of FrameWidth × FrameHeight × 4 bytes each.
				Assert.True(new FileInfo(file).Length >= 10 * DeckDevice.FrameWidth * DeckDevice.FrameHeight * 4);
				Assert.Single(Directory.GetFiles(rig.Dir, "*.avi"));
				Assert.NotNull(rig.Vegas.Project.MediaPool.Find(file));
				Assert.Equal(DeckMode.Stop, rig.Layer.Deck.Mode);
				// the next clip name is offered for the next capture
				Assert.Equal("Live 2.avi", rig.Panel.ClipName.Text);
			}
		}

		[Fact]
		public void BatchCaptureCapturesEachLoggedClip()
		{
			using (Rig rig = new Rig())
			{
				// One second of preroll before each In point.
				rig.Panel.CapSettings.PrerollSeconds = 1;
				LogClip(rig, "Scene 1", "00:00:02:00", "00:00:02:10");
				// Scene 2 lies earlier on the tape than Scene 1 but is logged after it.
				LogClip(rig, "Scene 2", "00:00:01:00", "00:00:01:05");
				rig.Panel.Do("HandleCaptureAllClips");
				rig.PumpUntil(() => rig.Panel.Capturing);
				rig.PumpUntil(() => !rig.Panel.Capturing, 60000);

				Assert.Empty(rig.DevHost.Messages);
				int frame = DeckDevice.FrameWidth * DeckDevice.FrameHeight * 4;
				// In..Out inclusive, from the In frame on: the preroll is not in the file
				Assert.Equal(11L * frame, new FileInfo(Path.Combine(rig.Dir, "Scene 1.avi")).Length);
				Assert.Equal(6L * frame, new FileInfo(Path.Combine(rig.Dir, "Scene 2.avi")).Length);
				using (FileStream fs = File.OpenRead(Path.Combine(rig.Dir, "Scene 2.avi")))
				{
					byte[] first = new byte[8];
					fs.Read(first, 0, 8);
					// The first eight bytes read as 30, which is 00:00:01:00 counted at 30 frames
					// a second, so Scene 2's file starts at its In frame.
					Assert.Equal(30L, BitConverter.ToInt64(first, 0));
				}
				Assert.Equal(2, Directory.GetFiles(rig.Dir, "*.avi").Length);
				// Each logged clip is online once its file exists.
				foreach (Clip clip in rig.Panel.Clips)
					Assert.True(clip.IsOnline, clip.ShortName);
			}
		}

		[Fact]
		public void DeckControlMovesTheDeck()
		{
			using (Rig rig = new Rig())
			{
				Assert.Empty(rig.DevHost.Messages);
				rig.Panel.Do("HandlePlay");
				rig.PumpUntil(() => rig.Layer.Deck.Mode == DeckMode.Play && rig.Panel.Mode == DeckMode.Play);
				long start = rig.Layer.Deck.Position;
				rig.PumpUntil(() => rig.Layer.Deck.Position > start + 5);
				// the shuttle runs the tape at its rate, both ways
				rig.Panel.Shuttle.Value = 3;
				rig.PumpUntil(() => rig.Layer.Deck.Mode == DeckMode.Var);
				long shuttled = rig.Layer.Deck.Position;
				rig.PumpUntil(() => rig.Layer.Deck.Position > shuttled + 30);
				rig.Panel.Shuttle.Value = -3;
				shuttled = rig.Layer.Deck.Position;
				rig.PumpUntil(() => rig.Layer.Deck.Position < shuttled - 30);
				rig.Panel.Do("HandleStop");
				// Stop halts the deck and also returns the shuttle to 0.
				rig.PumpUntil(() => rig.Layer.Deck.Mode == DeckMode.Stop && rig.Panel.Shuttle.Value == 0);
			}
		}
	}
}
