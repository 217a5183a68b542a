using System;
using System.IO;
using System.Windows.Forms;
using CalsaVel.Capture;

namespace CalsaVel.Vegas
{
	/// <summary>
	/// This class overrides the capture panel to bridge from the generic RaldaVo library to the
	/// Vegas-specific methods: media pool, undo, project capture folder and file dialogs. The host
	/// puts it in its capture window: InitCaptureController, InitSettings, SetProjectSettings, then
	/// OnLoad/Activate/Deactivate/OnClosing/OnClosed from the window's events.
	/// </summary>
	[System.ComponentModel.DesignerCategory("Code")]
	public class Capture : CalsaVel.Capture.Capture
	{
		/// <summary>
		/// Reference to the VEGAS com object.
		/// </summary>
		protected Vegas myVegas;

		/// <summary>
		/// The capture folder chosen for the project; null until one is set.
		/// </summary>
		protected string myProjectCaptureDir;

		public Capture()
		{
			myVegas = DomainManager.VegasDomainManager.GetVegas();
			if (myVegas != null)
				CalsaVel.Capture.RC.SetLCID(Vegas.COM.GetLanguageID());
		}

		/// <summary>
		/// The engine opens media files only while it reads them, so there is no handle to release.
		/// </summary>
		protected override void CloseMediaFile(string path)
		{
		}

		/// <summary>
		/// Captured files are added to the pool by path, so they are online once added.
		/// </summary>
		protected override void BringMediaOnline()
		{
		}

		/// <summary>
		/// The host's toolbar image lists hold the glyphs in IconID order.
		/// </summary>
		public override int ImageIndexForIconID(IconID id)
		{
			return (int)id;
		}

		protected override string ShowSelectFileDlg(string title, string filter, string defaultFile, ref int filterIndex)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				dlg.Title = title;
				dlg.Filter = filter;
				dlg.FilterIndex = Math.Max(1, filterIndex);
				if (Directory.Exists(defaultFile))
					dlg.InitialDirectory = defaultFile;
				if (DialogResult.OK != dlg.ShowDialog(GetParentWindow()))
					return null;
				filterIndex = dlg.FilterIndex;
				return dlg.FileName;
			}
		}

		protected override string ShowCreateFileDlg(string title, string filter, string defaultFile, ref int filterIndex)
		{
			using (SaveFileDialog dlg = new SaveFileDialog())
			{
				dlg.Title = title;
				dlg.Filter = filter;
				dlg.FilterIndex = Math.Max(1, filterIndex);
				if (!String.IsNullOrEmpty(defaultFile))
				{
					dlg.InitialDirectory = Path.GetDirectoryName(defaultFile);
					dlg.FileName = Path.GetFileName(defaultFile);
				}
				if (DialogResult.OK != dlg.ShowDialog(GetParentWindow()))
					return null;
				filterIndex = dlg.FilterIndex;
				return dlg.FileName;
			}
		}

		protected override string ShowSelectDirectoryDlg(IntPtr hwndOwner, string title, string defaultDir, bool useNet)
		{
			string selectedDir = null;
			myVegas.FileUtilities.SelectDirectoryDlg(hwndOwner, title, defaultDir, useNet, out selectedDir);
			return selectedDir;
		}

		public override IWin32Window GetOwnerWindow()
		{
			return myVegas.MainWindow;
		}

		public override IWin32Window GetParentWindow()
		{
			Form form = FindForm();
			return (form != null) ? (IWin32Window)form : GetOwnerWindow();
		}

		public override void SaveFocus()
		{
		}

		public override uint GetDiskTotalSpace(string path, uint divisor)
		{
			return (uint)(Drive(path).TotalSize / Math.Max(1u, divisor));
		}

		public override uint GetDiskFreeSpace(string path, uint divisor)
		{
			return (uint)(Drive(path).AvailableFreeSpace / Math.Max(1u, divisor));
		}

		private static DriveInfo Drive(string path)
		{
			return new DriveInfo(Path.GetPathRoot(Path.GetFullPath(path)));
		}

		protected override IDisposable StartUndoBlock(string label)
		{
			return new UndoBlock(label);
		}

		/// <summary>
		/// A logged clip not captured yet has no file; the engine's pool holds only files on disk,
		/// so it is added once captured.
		/// </summary>
		protected override void AddClipToPool(Clip clip)
		{
			if (File.Exists(clip.FilePath))
				myVegas.Project.MediaPool.AddMedia(clip.FilePath);
		}

		protected override void ChangeAttachedMetaFilename(string metadataFilename, string mediaFilename)
		{
		}

		/// <summary>
		/// The folder set for the project, else the default one.
		/// </summary>
		public override string GetProjectCaptureDir(bool createIfNeeded)
		{
			if (String.IsNullOrEmpty(myProjectCaptureDir))
				return GetDefaultProjectCaptureDir(createIfNeeded);
			if (createIfNeeded)
				Directory.CreateDirectory(myProjectCaptureDir);
			return myProjectCaptureDir;
		}

		/// <summary>
		/// The project file's folder, or the user's documents folder for an unsaved project.
		/// </summary>
		public override string GetDefaultProjectCaptureDir(bool createIfNeeded)
		{
			string dir = null;
			string projectPath = (myVegas != null && myVegas.Project != null) ? myVegas.Project.FilePath : null;
			if (!String.IsNullOrEmpty(projectPath))
				dir = Path.GetDirectoryName(projectPath);
			if (String.IsNullOrEmpty(dir))
				dir = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
			if (createIfNeeded)
				Directory.CreateDirectory(dir);
			return dir;
		}

		public override void SetProjectCaptureDir(string dir)
		{
			myProjectCaptureDir = dir;
		}
	}
}
