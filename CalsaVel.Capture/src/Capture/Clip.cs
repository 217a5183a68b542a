using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.Tools;
using CalsaVel.RaldaVo.ExternalVideoDevice;

namespace CalsaVel.Capture
{
	/// <summary>
	/// One entry of the clip log: the file it captures to, its tape and timecode marks, and the
	/// state of its capture (temp files, status, errors). Clips sort by tape name, then In.
	/// </summary>
	public class Clip : ICloneable, IComparable
	{
		private readonly CaptureController myController;
		private string myFilePath = String.Empty;
		private CaptureStatus myCaptureStatus = CaptureStatus.Pending;
		private FileStatus myFileStatus = FileStatus.Offline;
		private ArrayList myErrors = new ArrayList();
		private ArrayList myOpenTempFiles = new ArrayList();
		private DateTime myStatusTime = DateTime.Now;

		public string TapeName = String.Empty;
		public string Comment = String.Empty;
		public string Rating = String.Empty;
		public ISMPTETimecode In;
		public ISMPTETimecode Out;
		public ISMPTETimecode ActualIn;
		public ISMPTETimecode ActualOut;
		public Guid MediaIdentity = Guid.Empty;
		public string TempFile;
		public string NormalizedTempFile;
		public bool IsCapturing;
		public long DroppedFrameCount;
		public double FileSize;

		public event ClipEventHandler StatusChanged;

		public Clip(CaptureController controller)
		{
			myController = controller;
		}

		public CaptureController Controller
		{
			get { return myController; }
		}

		public string FilePath
		{
			get { return myFilePath; }
			set { myFilePath = value ?? String.Empty; }
		}

		/// <summary>
		/// The folder of FilePath; setting it moves the file name to the new folder.
		/// </summary>
		public string Dir
		{
			get { return Path.GetDirectoryName(myFilePath) ?? String.Empty; }
			set { myFilePath = Path.Combine(value ?? String.Empty, Path.GetFileName(myFilePath)); }
		}

		/// <summary>
		/// The file name without its folder, as the clip name box shows it.
		/// </summary>
		public string ShortName
		{
			get { return Path.GetFileName(myFilePath); }
		}

		public ISMPTETimecode Length
		{
			get
			{
				if (!Capture.TimecodeIsValid(In) || !Capture.TimecodeIsValid(Out) || myController == null)
					return null;
				IEditSMPTETimecode length = myController.CreateEditTimecode(Out);
				length.SubtractTimecode(In);
				return myController.CreateTimecode(length as ISMPTETimecode);
			}
		}

		public string InString { get { return TimecodeString(In); } }
		public string OutString { get { return TimecodeString(Out); } }
		public string LengthString { get { return TimecodeString(Length); } }

		private static string TimecodeString(ISMPTETimecode tc)
		{
			string text = null;
			if (tc != null)
				tc.CreateTimecodeString(ref text);
			return text ?? String.Empty;
		}

		public bool HasValidActualOut
		{
			get { return Capture.TimecodeIsValid(ActualOut); }
		}

		public CaptureStatus CaptureStatus
		{
			get { return myCaptureStatus; }
			set
			{
				if (value == myCaptureStatus)
					return;
				myCaptureStatus = value;
				myStatusTime = DateTime.Now;
				OnStatusChanged();
			}
		}

		public FileStatus FileStatus
		{
			get { return myFileStatus; }
		}

		/// <summary>
		/// Reads from disk whether the clip's file is there.
		/// </summary>
		public FileStatus InitFileStatus()
		{
			FileStatus status = (myFilePath.Length > 0 && File.Exists(myFilePath)) ? FileStatus.Online : FileStatus.Offline;
			if (status != myFileStatus)
			{
				myFileStatus = status;
				OnStatusChanged();
			}
			return status;
		}

		protected void OnStatusChanged()
		{
			if (StatusChanged != null)
				StatusChanged(this, new ClipEventArgs(this));
		}

		public bool IsOnline { get { return FileStatus.Online == myFileStatus; } }
		public bool IsOffline { get { return FileStatus.Offline == myFileStatus; } }

		public bool IsDone
		{
			get { return CaptureStatus.Complete == myCaptureStatus || CaptureStatus.Canceled == myCaptureStatus || CaptureStatus.Failed == myCaptureStatus; }
		}

		/// <summary>
		/// The capture was stopped by the user or the panel rather than ended by the device.
		/// </summary>
		public bool WasKilled
		{
			get { return CaptureStatus.Canceled == myCaptureStatus; }
		}

		/// <summary>
		/// Captured to a temp file that was closed, without errors.
		/// </summary>
		public bool Succeeded
		{
			get { return CaptureStatus.Complete == myCaptureStatus && !HasErrors && NormalizedTempFile != null; }
		}

		/// <summary>
		/// A clip can be batch captured when it names a file and has In before Out.
		/// </summary>
		public bool CanBatchCapture
		{
			get
			{
				return IOHelpers.IsValidPathName(myFilePath) && Capture.TimecodeIsValid(In) && Capture.TimecodeIsValid(Out)
					&& -1 == In.Compare(Out);
			}
		}

		public void AddError(Exception e)
		{
			myErrors.Add(e);
		}

		public ICollection Errors
		{
			get { return myErrors; }
		}

		public bool HasErrors
		{
			get { return myErrors.Count > 0; }
		}

		/// <summary>
		/// Resets the capture state before the clip is captured (again).
		/// </summary>
		public void InitCaptureFields(bool capturing)
		{
			IsCapturing = capturing;
			myErrors = new ArrayList();
			myOpenTempFiles = new ArrayList();
			TempFile = null;
			NormalizedTempFile = null;
			ActualIn = null;
			ActualOut = null;
			DroppedFrameCount = 0;
			FileSize = 0;
			myCaptureStatus = CaptureStatus.Pending;
			myStatusTime = DateTime.Now;
			OnStatusChanged();
		}

		public void TempFileOpened(string fileName)
		{
			TempFile = fileName;
			NormalizedTempFile = StringHelpers.NormalizeFilePath(fileName);
			myOpenTempFiles.Add(NormalizedTempFile);
		}

		/// <summary>
		/// Returns how many of the clip's temp files are still open.
		/// </summary>
		public uint TempFileClosed(string fileName)
		{
			myOpenTempFiles.Remove(StringHelpers.NormalizeFilePath(fileName));
			UpdateFileSize();
			return (uint)myOpenTempFiles.Count;
		}

		public uint OpenTempFileCount
		{
			get { return (uint)myOpenTempFiles.Count; }
		}

		/// <summary>
		/// A clip that is finishing or was stopped waits this long for its files to close.
		/// </summary>
		public bool CaptureExpired()
		{
			if (CaptureStatus.Finishing != myCaptureStatus && CaptureStatus.Canceled != myCaptureStatus)
				return false;
			return (DateTime.Now - myStatusTime).TotalMilliseconds > CaptureSettings.MaxMillisecondsToWaitAfterClipKilled;
		}

		/// <summary>
		/// Removes a temp file that was not moved to the clip's path (failed or canceled captures).
		/// </summary>
		public void DeleteTempFiles()
		{
			if (NormalizedTempFile == null || NormalizedTempFile == StringHelpers.NormalizeFilePath(myFilePath))
				return;
			try
			{
				if (File.Exists(NormalizedTempFile))
					File.Delete(NormalizedTempFile);
			}
			catch (Exception)
			{
			}
		}

		public void UpdateFileSize()
		{
			try
			{
				string file = TempFile ?? myFilePath;
				FileSize = File.Exists(file) ? new FileInfo(file).Length : 0;
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Gives the clip the next free name: the number at the end of the name goes up by one
		/// ("Tape 01.avi" to "Tape 02.avi"; a name without one gets " 2") until no clip in the list, and with
		/// checkFiles no file on disk, has it. Returns false when no free name was found.
		/// </summary>
		public bool IncrementName(ArrayList clips, bool checkFiles)
		{
			string ext = Path.GetExtension(myFilePath);
			string dir = Dir;
			string name = Path.GetFileNameWithoutExtension(myFilePath);
			Match m = Regex.Match(name, @"^(.*?)(\d+)$");
			string stem = m.Success ? m.Groups[1].Value : name + " ";
			int width = m.Success ? m.Groups[2].Value.Length : 1;
			long n = m.Success ? long.Parse(m.Groups[2].Value) : 1;
			for (int tries = 0; tries < 10000; ++tries)
			{
				string path = Path.Combine(dir, stem + (++n).ToString().PadLeft(width, '0') + ext);
				if (checkFiles && File.Exists(path))
					continue;
				bool used = false;
				if (clips != null)
				{
					foreach (Clip other in clips)
						used |= String.Equals(other.FilePath, path, StringComparison.OrdinalIgnoreCase);
				}
				if (!used)
				{
					FilePath = path;
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A copy of the log fields with a fresh capture state.
		/// </summary>
		public object Clone()
		{
			Clip clip = new Clip(myController);
			clip.FilePath = myFilePath;
			clip.TapeName = TapeName;
			clip.Comment = Comment;
			clip.Rating = Rating;
			clip.In = In;
			clip.Out = Out;
			clip.MediaIdentity = MediaIdentity;
			clip.myFileStatus = myFileStatus;
			return clip;
		}

		public int CompareTo(object obj)
		{
			Clip other = (Clip)obj;
			int result = String.Compare(TapeName, other.TapeName, StringComparison.CurrentCultureIgnoreCase);
			if (result != 0)
				return result;
			if (In == null || other.In == null)
				return (In == null ? 0 : 1) - (other.In == null ? 0 : 1);
			return In.Compare(other.In);
		}

		#region List helpers

		/// <summary>
		/// Two logs can be merged when their timecodes are of one type (or one of them is empty).
		/// </summary>
		public static bool CanMergeLists(ArrayList newClips, ArrayList clips)
		{
			SMPTEType type = SMPTEType.Invalid;
			foreach (ArrayList list in new ArrayList[] { newClips, clips })
			{
				foreach (Clip clip in list)
				{
					if (!Capture.TimecodeIsValid(clip.In))
						continue;
					if (type == SMPTEType.Invalid)
						type = clip.In.Type();
					else if (type != clip.In.Type())
						return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Merges newClips into clips; logs that can't be merged are replaced.
		/// </summary>
		public static void MergeLists(ArrayList clips, ArrayList newClips)
		{
			if (!CanMergeLists(newClips, clips))
				clips.Clear();
			foreach (Clip clip in newClips)
				MergeWithList(clips, clip);
		}

		/// <summary>
		/// A clip with the same file path takes the place of the one in the list; others are added.
		/// </summary>
		public static void MergeWithList(ArrayList clips, Clip clip)
		{
			for (int i = 0; i < clips.Count; ++i)
			{
				if (String.Equals(((Clip)clips[i]).FilePath, clip.FilePath, StringComparison.OrdinalIgnoreCase))
				{
					clips[i] = clip;
					return;
				}
			}
			clips.Add(clip);
		}

		public static Clip FindByTempFile(ArrayList clips, string fileName)
		{
			string normalized = StringHelpers.NormalizeFilePath(fileName);
			foreach (Clip clip in clips)
			{
				if (clip.NormalizedTempFile == normalized)
					return clip;
			}
			return null;
		}

		public static uint CountOpenTempFiles(ArrayList clips)
		{
			uint count = 0;
			foreach (Clip clip in clips)
				count += clip.OpenTempFileCount;
			return count;
		}

		public static bool HasOfflineClips(ArrayList clips)
		{
			foreach (Clip clip in clips)
			{
				if (clip.IsOffline)
					return true;
			}
			return false;
		}

		public static bool HasOnlineClips(ArrayList clips)
		{
			foreach (Clip clip in clips)
			{
				if (clip.IsOnline)
					return true;
			}
			return false;
		}

		#endregion
	}
}
