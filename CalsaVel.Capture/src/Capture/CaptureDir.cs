using System;
using System.IO;
using CalsaVel.RaldaVo.Tools;

namespace CalsaVel.Capture
{
	/// <summary>
	/// A capture folder. Two CaptureDirs are equal when their normalized paths are, so they can key
	/// the capture folder tables.
	/// </summary>
	public class CaptureDir
	{
		private readonly Capture myApp;
		private readonly string myDir;

		public CaptureDir(Capture app, string dir)
		{
			myApp = app;
			myDir = (dir ?? String.Empty).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
			if (myDir.Length == 0 && !String.IsNullOrEmpty(dir))
				myDir = dir;
		}

		public override string ToString()
		{
			return myDir;
		}

		private string Key
		{
			get
			{
				try { return StringHelpers.NormalizeFilePath(myDir) ?? String.Empty; }
				catch (Exception) { return myDir; }
			}
		}

		public override bool Equals(object obj)
		{
			CaptureDir other = obj as CaptureDir;
			return other != null && Key == other.Key;
		}

		public override int GetHashCode()
		{
			return Key.GetHashCode();
		}

		public bool Exists
		{
			get { return myDir.Length > 0 && Directory.Exists(myDir); }
		}

		/// <summary>
		/// The folder above, or null at a root or for an empty path.
		/// </summary>
		public CaptureDir Parent
		{
			get
			{
				string parent = null;
				try { parent = Path.GetDirectoryName(myDir); }
				catch (Exception) { }
				return String.IsNullOrEmpty(parent) ? null : new CaptureDir(myApp, parent);
			}
		}

		/// <summary>
		/// The last folder name, or the whole path at a root.
		/// </summary>
		public string LeafDirName()
		{
			string leaf = Path.GetFileName(myDir);
			return String.IsNullOrEmpty(leaf) ? myDir : leaf;
		}

		/// <summary>
		/// Free space of the folder's drive in megabytes (10^6 bytes), as the host counts it.
		/// </summary>
		public uint FreeMegs
		{
			get { return myApp.GetDiskFreeSpace(myDir, 1000000); }
		}
	}
}
