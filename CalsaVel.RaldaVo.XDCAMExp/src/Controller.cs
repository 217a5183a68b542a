/*
 * Plugs an XDCAM export into the host through IDeviceExp, many of whose members do nothing or
 * throw here. Initialize must run first: it sets up logging, the scripting object, the
 * configuration repository, the saved UI state and a window for cross-thread calls, all of which
 * ExportToDevice and StartProgManWorker read. ExportToDevice takes a file from the dialog, either
 * an existing one or a fresh project render, and puts it on the device as the clip the dialog
 * named, reporting exceptions. Terminate saves the UI state and disposes the window.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using log4net;
using log4net.Config;
using CalsaVel.RaldaVo.DeviceExp;
using CalsaVel.RaldaVo.Dialogs;
using CalsaVel.RaldaVo.Kernel;
using CalsaVel.RaldaVo.Kernel.Threading;
using CalsaVel.RaldaVo.Tools;
using CalsaVel.Vegas;

namespace CalsaVel.RaldaVo.XDCAMExp
{
	/// <summary>
	/// The XDCAM module as the host loads it (through IDeviceExp, like the device explorer):
	/// ExportToDevice asks in UIPrintToDisc what to put on the disc, renders the project when
	/// asked to and writes the file to the device as the clip the device named.
	/// </summary>
	public class Controller : IDeviceExp, IDisposable
	{
		private static readonly string ConfigRepositoryID = "XDCAMExplorer";

		private UIState m_uiState;
		private CalsaVel.Vegas.Vegas m_vegasScripting;
		private IProgManHost m_progManHost;
		private IGeneralHost m_generalHost;
		private IWin32Window m_appFrameWindow;
		private Control m_syncControl;
		private ILog m_log;

		public void Initialize(string hostLocalDataPath, string hostCommonAppDataPath, bool resetConfig, int userLCID,
			object scriptingDomainManager, IGeneralHost ghComObject, IFileIOHost fioComObject, IProgManHost progManHostObject,
			IPreviewHost phComObject, out IPreviewAdapter paComObject)
		{
			// log4net gets a basic console setup only when the host has not configured it already.
			if (!LogManager.GetRepository().Configured)
				BasicConfigurator.Configure();
			m_log = LogManager.GetLogger(GetType());
			ResourceFactory.GetInstance().LCID = userLCID;
			// The cast throws InvalidCastException unless the host passes a
			// CalsaVel.Vegas.DomainManager.
			m_vegasScripting = ((CalsaVel.Vegas.DomainManager)scriptingDomainManager).GetVegas();
			// The repository must be initialized before GetInstance is asked for it here and in
			// Terminate.
			ConfigMgrFactory.InitializeRepository(ConfigRepositoryID, hostCommonAppDataPath, hostLocalDataPath, resetConfig);
			m_uiState = UIState.Load(ConfigMgrFactory.GetInstance(ConfigRepositoryID));
			m_generalHost = ghComObject;
			m_progManHost = progManHostObject;
			// the workers' events come back to this thread through the control's window
			m_syncControl = new Control();
			// Reading Handle creates the window on the calling thread now; the value itself is not
			// used.
			m_syncControl.Handle.ToInt64();
			paComObject = null;
		}

		public void ApplicationActivate(bool hasActivated)
		{
		}

		public void Terminate()
		{
			if (m_uiState != null)
				m_uiState.Save(ConfigMgrFactory.GetInstance(ConfigRepositoryID));
			if (m_syncControl != null)
				m_syncControl.Dispose();
			m_syncControl = null;
		}

		public void SetAppFrame(IntPtr hwndAppFrame)
		{
			m_appFrameWindow = new Win32WindowWrapper(hwndAppFrame);
		}

		public void CreateUI(out IntPtr hwndChild)
		{
			throw new NotImplementedException("The XDCAM module has no explorer view");
		}

		public bool QueryDestroyUI()
		{
			return true;
		}

		public void SetXPThemeMode(bool isActive)
		{
		}

		public void ImportRequestedMedia(int count, ImportMediaInfo[] mediaList)
		{
		}

		public bool FileNeedsToBeImported(string filePath)
		{
			return false;
		}

		public void GetImportMediaDetails(string filePath, ref ImportMediaDetails details)
		{
			details.ntLength = 0L;
		}

		public void RecaptureMedia(int count, CalsaVel.RaldaVo.DeviceExp.CaptureMediaInfo[] mediaList, CalsaVel.RaldaVo.DeviceExp.IVidCapFeedback feedback)
		{
			throw new NotImplementedException("RecaptureMedia not implemented");
		}

		public void ExportToDevice()
		{
			using (UIPrintToDisc dialog = new UIPrintToDisc(this))
			{
				if (dialog.ShowDialog(m_appFrameWindow) != DialogResult.OK)
					return;
				bool render = dialog.Source == UIPrintToDisc.MediaSource.ProjectRender;
				string file = render ? dialog.RenderArgs.OutputFile : dialog.ExistingFilePath;
				try
				{
					// A render that ends in any status other than Complete stops the export with
					// no message, and nothing is put on the device.
					if (render && VegasApp.Render(dialog.RenderArgs) != RenderStatus.Complete)
						return;
					DeviceSettings settings = UIState.DeviceSettings;
					XDCAMDevice.Connect(settings.Mode, settings.Path, settings.IpAddress).PutClip(file, dialog.NextClipFileName);
					// This line is reached only after PutClip has returned, since a throw goes to
					// the catch, so the rendered file is kept when the put fails.
					if (render && dialog.DeleteRenderedFileAfterPrint)
						File.Delete(file);
				}
				catch (Exception e)
				{
					m_log.Error("Put to disc failed", e);
					MessageBoxCustom.Show(m_appFrameWindow, e.Message, ResourceFactory.GetInstance().GetString("msgBoxTitle"),
						MessageBoxCustomButtons.OK, MessageBoxCustomIcon.Error);
				}
			}
		}

		public void StartProgManWorker(ProgManWorkerBase workerBase)
		{
			// The worker is handed the window made in Initialize; the status argument is null when
			// the host object does not implement IProgManHostStatus.
			workerBase.PrepareForStart(m_syncControl, m_progManHost, m_progManHost as IProgManHostStatus);
			m_progManHost.StartWorker(workerBase);
		}

		public UIState UIState
		{
			get { return m_uiState; }
		}

		public CalsaVel.Vegas.Vegas VegasApp
		{
			get { return m_vegasScripting; }
		}

		public IWin32Window AppFrameWindow
		{
			get { return m_appFrameWindow; }
		}

		public void Dispose()
		{
		}
	}
}
