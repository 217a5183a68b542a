/*
 * Serves as the controller of a device-browsing plug-in. The host calls Initialize, then CreateUI,
 * and at the end QueryDestroyUI and Terminate. Initialize builds an ordered list of IDevice types.
 * AddDevice asks each type whether it can handle a drive root, records a match as a DeviceStorage
 * and raises DeviceAdded. Volume arrival and removal messages from a DeviceChangeMonitor call
 * AddDevice and RemoveDevice. Import requests look up clips by local path, pass clips whose local
 * files are missing to ImportManager, and then hand the files on disk to the host. Background work
 * runs either as idle workers tracked in a list or as queued workers started one at a time, both
 * started against a hidden NullForm.
 */
#region Using Directives

using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Forms;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository;
using Log4NetExceptionRenderer = CalsaVel.RaldaVo.Tools.Log4NetExceptionRenderer;
using log4net.Config;
using CalsaVel.RaldaVo.Kernel;
using CalsaVel.RaldaVo.Kernel.Threading;
using CalsaVel.RaldaVo.Tools;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

#endregion

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// The Device Explorer plug-in controller class
	/// </summary>
	public class Controller : IDeviceExp, IDisposable
	{
		#region Construction

		
		/// <summary>
		/// This is a hack needed when running out of Visual Studio.  Only
		/// to be used by developers.
		/// </summary>
		/// 
		public static bool NotInVisualStudioDesignMode = false;

		/// <summary>
		/// Names the single configuration repository used both when UIState is loaded in Initialize
		/// and when it is saved in Terminate.
		/// </summary>
		static string ConfigRepositoryID = "DeviceExplorer";
		/// <summary>
		/// Set by Initialize and cleared by Terminate. The static ConfigDirPerUser reads through
		/// it, so that property only works between those two calls.
		/// </summary>
		private static Controller m_theController = null;

		#region Private Members
		
		
		private bool m_xpThemeMode = false;
		
		PreviewMgr			m_previewMgr;
		UIState				m_uiState;
    
		IFileIOHost				m_fileIOHost;
		IGeneralHost			m_generalHost;
		IProgManHost			m_progManHost;
		UIMainForm				m_UI = null;
		NullForm				m_nullForm;
		IWin32Window			m_appFrameWindow = null;
		ILog					m_log = null;
		/// <summary>
		/// Holds WorkerQueueItem entries. The head is the worker that is running or about to run,
		/// and it stays in the queue until its Complete event dequeues it.
		/// </summary>
		Queue					m_workerQueue = null;
		/// <summary>
		/// Workers started by StartIdleWorker stay here until their Complete event removes them.
		/// CancelAllIdleWorkers waits for this list to become empty.
		/// </summary>
		IList					m_idleWorkers = null;
		CalsaVel.Vegas.Vegas m_vegasScripting;

		/// <summary>
		/// Becomes true only after InitDevices finishes without throwing. Until then, each CreateUI
		/// posts another drive scan.
		/// </summary>
		bool					m_devicesInitialized = false;
		
		string					m_hostLocalDataPath = null;

		/// <summary>
		/// Thread id of whichever thread called Initialize, exposed as GUIThreadId.
		/// </summary>
		uint					m_tidUI = 0;

		CalsaVel.RaldaVo.Tools.DeviceChangeMonitor m_deviceChangeMonitor;

		#endregion


		#region Public Constructor

		/// <summary>
		/// Only creates the containers. Everything that needs host objects or paths waits for
		/// Initialize.
		/// </summary>
		public Controller()
		{
			Application.VisualStyleState = System.Windows.Forms.VisualStyles.VisualStyleState.ClientAndNonClientAreasEnabled;
			// The constructor sets this static flag for every instance, so any code that reads it
			// sees true once a Controller exists.
			Controller.NotInVisualStudioDesignMode = true;

			this.m_workerQueue = new Queue(10);
			this.m_idleWorkers = new ArrayList(5);
			this.m_deviceStorageList = new List<DeviceStorage>();
			this.m_deviceTypes = new List<IDevice>();
		}

		#endregion

		#region IDeviceExp Members

		public void Initialize(string hostLocalDataPath, string hostCommonAppDataPath, bool resetConfig,
								int userLCID,
								Object scriptingDomainManager,
								IGeneralHost ghComObject,
								IFileIOHost fioComObject,
								IProgManHost progManHostObject,
								IPreviewHost phComObject, out IPreviewAdapter paComObject)
		{
			// The exception handlers are installed before anything else, so failures during the
			// rest of Initialize are also logged.
			SetupToCatchUnhandledExceptions();

			try
			{
				// Stored first so that ConfigDirPerUser can already resolve while the remaining
				// setup runs.
				m_theController = this;
				m_hostLocalDataPath = hostLocalDataPath;
				InitializeLog4Net(hostLocalDataPath);

				// get an initial log
				m_log = LogManager.GetLogger(this.GetType());
				
				// The thread that calls Initialize is recorded as the GUI thread.
				m_tidUI = NativeWin32.GetCurrentThreadId();
					
				using (new XPThemeActivationContext(true))
				{
					m_log.Info("Device Explorer initialized with LCID of " + userLCID);

				   	// If user LCID (language of user interface)
					// is different from default LCID, use (and initialize) the resource DLL
					ResourceFactory.GetInstance().LCID = userLCID;
					ResourceFactory.GetInstance().LocalizeThread();
					// The hidden NullForm is created here because later code depends on it: its
					// window handle feeds DeviceChangeMonitor, CreateUI posts drive scans to it,
					// and workers are started against it.
					m_nullForm = new NullForm();

					CalsaVel.Vegas.DomainManager vegasDomainMgr = scriptingDomainManager as CalsaVel.Vegas.DomainManager;
					// scriptingDomainManager must be an CalsaVel.Vegas.DomainManager. Anything else
					// leaves the cast null, and this call throws.
					m_vegasScripting = vegasDomainMgr.GetVegas();

					// The repository must be initialized before UIState.Load asks ConfigMgrFactory
					// for it on the next line.
					ConfigMgrFactory.InitializeRepository(ConfigRepositoryID, hostCommonAppDataPath, hostLocalDataPath, resetConfig);
					m_uiState = UIState.Load(ConfigMgrFactory.GetInstance(ConfigRepositoryID));

					m_previewMgr = new PreviewMgr(this, phComObject);
					m_fileIOHost = fioComObject;
					m_generalHost = ghComObject;
					m_progManHost = progManHostObject;

					if (NativeWin32.IsWinXPOrNewer())
					{
						m_xpThemeMode = true;
					}

					HelpManager help = HelpManager.GetInstance();
					try
					{
						help.SetHelpFilePath(HelpManager.HelpFileType.ScriptHelp,
							HelpManager.GetHelpFilePath(
								HelpManager.HelpPathType.Installation,
								HelpManager.HelpFileType.ScriptHelp));
					}
					catch (Exception ex)
					{
						m_log.Error("Controller.Initialize() failed to find help files.", ex);
					}

					// The out parameter is assigned inside the using block. Every normal return
					// therefore sets it, and any exception path rethrows instead of returning.
					paComObject = m_previewMgr;
				}

				// Terminate removes this same handler with -=, which works because delegates
				// created from the same target and method compare equal.
				VegasApp.RulerFormatChanged += new EventHandler(HandleRulerFormatChanged);

				m_deviceChangeMonitor = new DeviceChangeMonitor(m_nullForm.Handle);
				m_deviceChangeMonitor.OnArrival += new ArrivalDelegate(MediaVolumeInserted);
				m_deviceChangeMonitor.OnRemoveComplete += new RemoveCompleteDelegate(MediaVolumeRemoved);
				m_deviceChangeMonitor.Enabled = true;

                // The order of m_deviceTypes matters. AddDevice tries the types in this order and
                // keeps only the first storage recorded for a root path, so earlier entries win.
                // The edition checks below decide which extra types are registered.
                IDevice devicetest = new AVCHDDevice();
                m_deviceTypes.Add(devicetest);

                if (CalsaVel.Vegas.Appgrade.IsVegasPro())
                {
        			devicetest = new REDDevice();
        			m_deviceTypes.Add(devicetest);

	         		devicetest = new XAVCDevice();
    	     		m_deviceTypes.Add(devicetest);

                    devicetest = new PanasonicP2.PanasonicP2Device();
                    m_deviceTypes.Add(devicetest);
                }
                else if (CalsaVel.Vegas.Appgrade.IsVMSPE())
                {
                    devicetest = new XAVCDevice(true);
                    m_deviceTypes.Add(devicetest);
                }

				devicetest = new XDCAMEX.XDCAMEXDevice();
				m_deviceTypes.Add(devicetest);

                devicetest = new GenericVideoDevice();
                m_deviceTypes.Add(devicetest);

                devicetest = new SRMUDevice();
                m_deviceTypes.Add(devicetest);

                devicetest = new HDDDevice();
                m_deviceTypes.Add(devicetest);
			}
			catch (Exception ex)
			{
				if (m_log != null)
					m_log.Fatal("Controller.Initialize() failed with an unhandled exception.", ex);
				// Terminate is safe to run after a partial initialization because it checks each
				// field for null. The exception is then rethrown to the host.
				this.Terminate();
				throw;
			}
		}
		#endregion

		/// <summary>
		/// Returns the id captured in Initialize, or 0 before that call.
		/// </summary>
		public uint GUIThreadId
		{
			get
			{
				return m_tidUI;
			}
		}
		#region Private Methods

		/// <summary>
		/// Initialize log4net - use existing XML configuration file if exists,
		/// else use (built-in) basic configuration.
		/// </summary>

		private void InitializeLog4Net(string hostLocalDataPath)
		{
			// The data directory holds the log configuration and log file. For a product attribute
			// of "X", the XML file looked for is "XLogConfig.xml" and the fallback log is "X.log".
			string dataDir = hostLocalDataPath;
			Assembly asm = Assembly.GetExecutingAssembly();
			AssemblyProductAttribute productAttr = (AssemblyProductAttribute) Attribute.GetCustomAttribute(asm, typeof(AssemblyProductAttribute));
			string productName = productAttr.Product;
			string xmlCfg = Path.Combine(dataDir, string.Format("{0}LogConfig.xml", productName));

			FileInfo file = new FileInfo(xmlCfg);
			if (file.Exists)
			{
				// When the XML file exists it fully decides appenders and levels, and the built-in
				// setup below is skipped.
				XmlConfigurator.Configure(file);
			}
			else
			{
				// Step 1: Setup the layout parttern
				PatternLayout patternLayout = new PatternLayout();
				patternLayout.ConversionPattern = "%d [%t] %-5p %c [%x] - %m%n";
				patternLayout.ActivateOptions();

				// Step 2: Set up a file appender
				FileAppender fileAppender = new FileAppender();
				fileAppender.AppendToFile = true;
				fileAppender.ImmediateFlush = true;
				fileAppender.Layout = patternLayout;
				// Step 3: File Path
				fileAppender.File = Path.Combine(dataDir, string.Format("{0}.log", productName));
				fileAppender.ActivateOptions();

				// Step 4: configure log4net
				BasicConfigurator.Configure(fileAppender);
				// Step 5: Set to error level.
				ILoggerRepository repository = LogManager.GetRepository();
				// In the fallback setup only Error and Fatal events reach the file, so the Info
				// calls made elsewhere in this class write nothing.
				repository.Threshold = log4net.Core.Level.Error;

			}
			// Custom renders
			ILoggerRepository repo = LogManager.GetRepository();
			// The custom renderer for AccessViolationException is registered in both branches,
			// after either configuration path.
			repo.RendererMap.Put(typeof(AccessViolationException),	new Log4NetExceptionRenderer());
		}

		#endregion


		/// <summary>
		/// Saving configuration comes first and its failures are only logged, so the COM releases
		/// and event unhooking below still run.
		/// </summary>
		public void Terminate()
		{
			try
			{
				if (m_uiState != null)
				{
					// UIState is written back into the repository before that repository is pushed
					// to permanent storage on the next step, so the saved state includes it.
					m_uiState.Save(ConfigMgrFactory.GetInstance(ConfigRepositoryID));
				}
				IConfigMgr config = ConfigMgrFactory.GetInstance(ConfigRepositoryID);
				if (config != null)
				{
					config.PushToPermanentStorage();
				}
			}
			catch (Exception e)
			{
				if (m_log != null)
				{
					m_log.Error("Unable to save configuration.", e);
				}
			}

			if (this.m_previewMgr != null)
			{
				this.m_previewMgr.Dispose();
				this.m_previewMgr = null;
			}

			if (this.m_fileIOHost != null)
			{
				// ReleaseComObject is only valid on a runtime callable wrapper, so it is skipped
				// when the host object is a plain managed object.
				if (Marshal.IsComObject(this.m_fileIOHost))
					Marshal.ReleaseComObject(this.m_fileIOHost);
				this.m_fileIOHost = null;
			}

			if (this.m_generalHost != null)
			{
				if (Marshal.IsComObject(this.m_generalHost))
					Marshal.ReleaseComObject(this.m_generalHost);
				this.m_generalHost = null;
			}

			// From here on ConfigDirPerUser would dereference null.
			m_theController = null;

			// VegasApp is null if Initialize failed before the scripting object was obtained, so
			// the unhook is guarded.
			if (VegasApp != null)
				VegasApp.RulerFormatChanged -= new EventHandler(HandleRulerFormatChanged);
		}

		/// <summary>
		/// The wrapper lets the host's frame window be used wherever an IWin32Window owner is
		/// expected.
		/// </summary>
		public void SetAppFrame(IntPtr hwndAppFrame)
		{
			// save handle to VEGAS Pro app frame as IWin32Window
			m_appFrameWindow = new CalsaVel.RaldaVo.Tools.Win32WindowWrapper(hwndAppFrame);
		}
		public void SetXPThemeMode(bool isActive)
		{
			m_xpThemeMode = isActive;
		}

		/// <summary>
		/// Only refreshes the status line while a UI exists. m_UI is null before CreateUI and after
		/// the form's handle is destroyed.
		/// </summary>
		public void HandleRulerFormatChanged(object sender, EventArgs e)
		{
			if (null != m_UI)
			{
				m_UI.ForceStatusLineUpdate();
			}
		}

		/// <summary>
		/// Runs on the thread of the NullForm it was posted to. A failure is logged and leaves
		/// m_devicesInitialized false, so the next CreateUI posts the scan again.
		/// </summary>
		public void InitDeviceThread()
		{
			try
			{
                InitDevices();

                m_devicesInitialized = true;
			}
			catch (Exception e)
			{
				m_log.Fatal("InitDeviceThread failed due to exception.", e);
			}
		}

		public void CreateUI(out IntPtr hwndChild)
		{
			try
			{
                if (!m_devicesInitialized)
                {
                    // Existing drives are scanned from a message posted to the hidden NullForm, so
                    // the UI can be created straight away and the scan runs on the UI thread.
                    // m_devicesInitialized is set only after a scan finishes without an exception,
                    // so a later CreateUI starts the scan again after a failure or while one is
                    // still pending.
                    m_nullForm.BeginInvoke(new MethodInvoker(InitDeviceThread));
                }

				using (new XPThemeActivationContext(true))
				{
					// create user interface
					m_UI = new UIMainForm(this, VegasApp.UIScaleFactor(), VegasApp.UIGetSplitterWidth());


					// output handle to our plug-in's root window (DeviceExp.UIMainForm)
					hwndChild = m_UI.Handle;

					// set control to be notified when UI form is prepared to be destroyed
					m_UI.HandleDestroyed += new EventHandler(m_UI_HandleDestroyed);

					// tell form to perform start-up processing
					m_UI.OnLoad();

				}
			}
			catch (Exception e)
			{
				// The original exception is logged and then wrapped as the inner exception of a
				// new one that is thrown to the host.
				m_log.Fatal("CreateUI failed due to exception.", e);
				throw new Exception("Rethrow", e);
			}
		}

		/// <summary>
		/// Blocks, pumping messages, until every idle worker has reported completion. It then
		/// always agrees to the UI being destroyed.
		/// </summary>
		public bool QueryDestroyUI()
		{
			// tell worker threads to shut it down
			this.CancelAllIdleWorkers();

			return true;
		}
		#region Unhandled Exception Handler

		/// <summary>
		/// This code catches excepions from the originating
		/// thread (thread A) and from event handlers running
		/// on thread B.
		/// </summary>

		private void SetupToCatchUnhandledExceptions()
		{
			// catch exceptions on thread B
			Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(this.ThreadExceptionEventHandler);
	
			// catch exceptions on thread A
			AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(this.UnhandledExceptionEventHandler);
		}

		/// <summary>
		/// Handle an exception from event handlers running on our
		/// UI thread (thread B).
		/// </summary>
	
		private void ThreadExceptionEventHandler(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			// Only logs. The exception does not reach the host and the application keeps running.
			m_log.Fatal("UI thread had an unhandled exception!", e.Exception);
		}

		/// <summary>
		/// Handle an exception from the plug-in's originating
		/// thread (thread A).
		/// </summary>

		private void UnhandledExceptionEventHandler(object sender, UnhandledExceptionEventArgs e)
		{
			Exception ex = (Exception)(e.ExceptionObject);
			m_log.Fatal("Non-UI thread had an unhandled exception!", ex);

			// The message box and exit are attempted only when the runtime is not already
			// terminating the process.
			if (e.IsTerminating == false)
			{
				// attempt to show an error message if application is not terminating
				MessageBox.Show(ex.Message, "Non UI Thread - Unhandled Exception\r\n\r\n" + ex.ToString());
				Application.Exit();
			}
		}
		#endregion

		public void ApplicationActivate(bool hasActivated)
		{
			if (m_UI != null)
			{
				m_UI.ApplicationActivate(hasActivated);
			}
		}

		public IWin32Window AppFrameWindow
		{
			get { return m_appFrameWindow; }
			set { m_appFrameWindow = value; }
		}

		DeviceStorage m_activeDevice;

		/// <summary>
		/// ActiveDeviceChanged fires only when a different instance is assigned. Assigning the
		/// current instance again, including null to null, raises nothing.
		/// </summary>
		public DeviceStorage ActiveDevice
		{
			get
			{
				return m_activeDevice;
			}
			set
			{
				if (!Object.ReferenceEquals(m_activeDevice, value))
				{
					m_activeDevice = value;

					if (ActiveDeviceChanged != null)
					{
						ActiveDeviceChanged(this, EventArgs.Empty);
					}
				}
			}
		}
		List<DeviceStorage> m_deviceStorageList;

		/// <summary>
		/// Returns the live list that AddDevice and RemoveDevice modify, not a copy.
		/// </summary>
		public List<DeviceStorage> Devices
		{
			get
			{
				return m_deviceStorageList;
			}
		}

		public PreviewMgr PreviewMgr
		{
			get
			{
				return m_previewMgr;
			}
		}

		public IGeneralHost GeneralHost
		{
			get
			{
				return m_generalHost;
			}
		}

		public IFileIOHost FileIOHost
		{
			get
			{
				return m_fileIOHost;
			}
		}
	
		public CalsaVel.Vegas.Vegas VegasApp
		{
			get
			{
				return this.m_vegasScripting;
			}
		}
		#region IDisposable Members

		public void Dispose()
		{
		}

		#endregion

		public UIState UIState
		{
			get
			{
				return m_uiState;
			}
		}
		#region Events

		/// <summary>
		/// After the form is disposed, m_UI is set to null so that the handlers that check it skip
		/// UI work until CreateUI runs again.
		/// </summary>
		private void m_UI_HandleDestroyed(object sender, EventArgs e)
		{
			// undo hookup
			m_UI.HandleDestroyed -= new EventHandler(m_UI_HandleDestroyed);

			m_UI.Dispose();
			m_UI = null;
		}


		#endregion

		/// <summary>
		/// Idle workers bypass the queue. They start at once, in parallel with any queued worker,
		/// and are tracked only so that they can be cancelled and awaited.
		/// </summary>
		public void StartIdleWorker(WorkerBase workerBase, string statusText)
		{
			m_log.Info("Starting idle worker " + workerBase.GetType().FullName);
			workerBase.Complete += new WorkerCompleteEventHandler(this.IdleWorkerBase_Complete);
			m_idleWorkers.Add(workerBase);
			workerBase.Start(m_nullForm, null);
		}


		public void StartProgManWorker(ProgManWorkerBase workerBase)
		{
			// The prog-man host must also implement IProgManHostStatus; otherwise this cast throws
			// InvalidCastException before the worker is prepared.
			IProgManHostStatus progManHostStatus = (IProgManHostStatus) m_progManHost;

			workerBase.PrepareForStart(this.m_nullForm, this.m_progManHost, progManHostStatus);
			this.m_progManHost.StartWorker(workerBase);
		}

		/// <summary>
		/// Every item added here gets Normal priority. The worker starts at once only if the queue
		/// was empty, otherwise when the items ahead of it complete.
		/// </summary>
		public void AddWorkerToQueue(WorkerBase workerBase, bool needsPlexiglass, string statusText)
		{
			m_log.Info("Adding " + workerBase.GetType().FullName + " to worker queue.");
			workerBase.Complete += new WorkerCompleteEventHandler(this.WorkerBase_Complete);
			
			WorkerQueueItem newItem = new WorkerQueueItem();
			newItem.Worker				= workerBase;
			newItem.StatusText			= statusText;
			newItem.NeedsPlexiglass		= needsPlexiglass;
			newItem.Priority			= WorkerQueueItem.WorkerPriority.Normal;

			m_workerQueue.Enqueue(newItem);

			this.TryToStartNextWorker();
		}
		

		/// <summary>
		/// Returns the head of the queue, which is the running or next worker, or null when the
		/// queue is empty.
		/// </summary>
		public WorkerQueueItem GetActiveWorker()
		{
			WorkerQueueItem workerItem = null;

			if (m_workerQueue.Count > 0)
			{
				workerItem = (WorkerQueueItem) m_workerQueue.Peek();
			}

			return workerItem;
		}

		/// <summary>
		/// Keeps the calling thread's message loop running while it waits, so that completions can
		/// dequeue items. Without DoEvents, completions that need this thread's message loop could
		/// never run, and the loop would never end.
		/// </summary>
		public void WaitForWorkerQueueToEmpty()
		{
			while (this.m_workerQueue.Count > 0)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(1);
			}
		}

		/// <summary>
		/// WorkerQueueChange fires on every call, even when the queue is empty. topItem is always
		/// the head, and only the head is ever started.
		/// </summary>
		private void TryToStartNextWorker()
		{
			m_log.Info("Controller firing WorkerQueueChange event");
			if (this.WorkerQueueChange != null)
			{
				this.WorkerQueueChange(this, EventArgs.Empty);
			}
			if (m_workerQueue.Count > 0)
			{
				WorkerQueueItem topItem = null;
				foreach (WorkerQueueItem item in m_workerQueue)
				{
					// Trace: for a queue of [Idle A running, Normal B], A becomes topItem and the
					// loop continues. B is not Idle, so A.RequestCancel is called. A is already
					// running, so nothing starts now. When A completes it is dequeued and B starts
					// on the next pass.
					if (topItem == null)
					{
						topItem = item;
						if (topItem.Priority == WorkerQueueItem.WorkerPriority.Idle)
						{
							// go to the next item if the first one isn't a high priority item.
							continue;
						}
						else
						{
							break;
						}
					}
					else
					{
						// if the high priority item is waiting for something to get done, cancel that next job.
						if (item.Priority != WorkerQueueItem.WorkerPriority.Idle)
						{
							topItem.Worker.RequestCancel();
						}
					}
				}
				// The state check stops a worker that is already running from being started a
				// second time when this method runs again, for example from AddWorkerToQueue.
				if (topItem.Worker.State == WorkerState.NotRunning)
				{
					m_log.Info("Controller about to start worker " + topItem.Worker.GetType().FullName);
					topItem.Worker.Start(this.m_nullForm, null);
				}
			}
		}

		public void CancelAllIdleWorkers()
		{
			foreach (WorkerBase worker in m_idleWorkers)
			{
				worker.RequestCancel();
			}

			// The list shrinks only through IdleWorkerBase_Complete, so this loop returns only
			// once every idle worker has raised Complete.
			while (this.m_idleWorkers.Count > 0)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(1);
			}
		}

		private void IdleWorkerBase_Complete(object sender, WorkerCompleteEventArgs e)
		{
			WorkerBase worker = (WorkerBase) sender;
			worker.Complete -= new WorkerCompleteEventHandler(this.IdleWorkerBase_Complete);
			// Removing the worker is what lets CancelAllIdleWorkers stop waiting.
			m_idleWorkers.Remove(worker);
		}

		private void WorkerBase_Complete(object sender, WorkerCompleteEventArgs e)
		{
			WorkerBase worker = (WorkerBase) sender;
			worker.Complete -= new WorkerCompleteEventHandler(this.WorkerBase_Complete);
			// The finished worker is assumed to be the head, since only the head is ever started
			// by TryToStartNextWorker.
			m_workerQueue.Dequeue();

			TryToStartNextWorker();
		}

        public delegate void WorkerQueueChangeHandler(object sender, EventArgs e);
        public event WorkerQueueChangeHandler WorkerQueueChange;
        public event EventHandler ActiveDeviceChanged;

		public void ExportToDevice()
		{
			throw new NotImplementedException("Device Explorer can't export");
		}
		public void RecaptureMedia(int count, CaptureMediaInfo[] mediaList, IVidCapFeedback feedback)
		{
			throw new NotImplementedException("RecaptureMedia not implemented");
		}


		/// <summary>
		/// Compares paths case-insensitively through ToLower and returns the first match, walking
		/// storages in list order and then their clips. Returns null when nothing matches.
		/// </summary>
		DeviceClip FindDeviceClip(string localFileName)
		{
			foreach (DeviceStorage storage in this.Devices)
			{
				foreach (DeviceClip clip in storage.ClipList)
				{
					if (clip.LocalFilePath.ToLower() == localFileName.ToLower())
					{
						return clip;
					}
				}
			}
			return null;
		}

		public bool FileNeedsToBeImported([MarshalAs(UnmanagedType.LPWStr)] string filePath)
		{
			DeviceClip clip = FindDeviceClip(filePath);
			return (clip != null);
		}
	
		public void GetImportMediaDetails([MarshalAs(UnmanagedType.LPWStr)] string filePath, [MarshalAs(UnmanagedType.Struct)] ref ImportMediaDetails details)
		{
			DeviceClip clip = FindDeviceClip(filePath);

			if (clip != null)
			{
				// Duration is held in units of 10,000 ntLength ticks. For example, a Duration of
				// 5000 is reported as an ntLength of 50,000,000. FillInInfoIfNeeded divides by the
				// same factor.
				details.ntLength		= clip.Duration * 10000L;
				details.iAudioStreams	= (Int16) clip.AudioStreams;
				details.iVideoStreams	= (Int16) clip.VideoStreams;

				// use first M2T if several, else use clip name
				string firstFile = String.Empty;
				// A clip with more than one file on the device reports its first device file. A
				// single-file clip reports FilePath.
				if (clip.VideoFilesOnDevice.Count > 1)
				{
					firstFile = clip.VideoFilesOnDevice[0];
				}
				else
				{
					firstFile = clip.FilePath;
				}

				firstFile.ToCharArray().CopyTo(details.sourceFirstFileName, 0);
				// A terminating NUL is written right after the copied characters, so any stale
				// characters beyond it are ignored by a reader of a NUL-terminated string.
				details.sourceFirstFileName[firstFile.Length] = '\0';
			}
			else
			{
				// zero out output structure
				details.ntLength		= 0L;
				details.iAudioStreams	= 0;
				details.iVideoStreams	= 0;
				// A fresh array of MAX_PATH characters is all NULs, which gives the host an empty
				// file name.
				details.sourceFirstFileName = new char[ImportMediaDetails.MAX_PATH];
			}
		}

		/// <summary>
		/// Only the first count entries of mediaList are read. Paths that match no known clip are
		/// skipped silently.
		/// </summary>
		public void ImportRequestedMedia(int count, [MarshalAs(UnmanagedType.LPArray, SizeParamIndex=0)] ImportMediaInfo[] mediaList)
		{
			try
			{
				List<DeviceClip> clipList = new List<DeviceClip>();
				for(int i = 0; i < count; i++)
				{
					string path = StringHelpers.NullTerminatedCharArrayToString(mediaList[i].fileName);
					DeviceClip clip = FindDeviceClip(path);
					if (clip != null)
					{
						clipList.Add(clip);
					}
				}
				if (clipList.Count > 0)
				{
					// forceimport is false, so clips whose local files already exist are not
					// imported again.
					this.ImportClips(clipList, false);
				}
				// The clip status is refreshed even when no requested path matched a clip.
				m_UI.UpdateClipStatus();
			}
			catch(Exception e)
			{
				m_log.Error("Import requested media failed", e);
				throw e;
			}
		}
		/// <summary>
		/// Returns the abort result of ImportManager.DoImport, where true means aborted, or false
		/// when nothing needed importing. Whether or not the import aborted, every clip in clipList
		/// afterwards gets its Imported flag recomputed from what is on disk.
		/// </summary>
		public bool ImportClips(List<DeviceClip>clipList, bool forceimport)
		{
			ImportManager importManager = new ImportManager(this);
			bool abort = false;

			if (forceimport == true)
			{
				abort = importManager.DoImport(clipList);
			}
			else
			{
				List<DeviceClip> newClipList = new List<DeviceClip>();
				foreach(DeviceClip clip in clipList)
				{
					// check if exists
					if (Path.GetExtension(clip.LocalFilePath).ToLower() == ".m2t" &&
						Directory.Exists(Path.GetDirectoryName(clip.LocalFilePath)))
					{
						// check if there is at least 2 M2T files - or more than
						// one (at least two, or it wouldn't be a clip in the list
						// to import, by definition)
						string wildCard = Path.GetFileNameWithoutExtension(clip.LocalFileName) + '*' + Path.GetExtension(clip.LocalFileName);
						// Example: LocalFileName "00001.m2t" gives the pattern "00001*.m2t", which
						// also matches "00001-1.m2t" and "00001-2.m2t" in the clip's folder.
						string folder = Path.GetDirectoryName(clip.LocalFilePath);
		
						string[] files = Directory.GetFiles(folder, wildCard);
						if (files.Length == 0)
						{
							// no file was found
							newClipList.Add(clip);
						}
					}
					else if (!File.Exists(clip.LocalFilePath))
					{
						// For other clips, and for .m2t clips whose folder is missing, only the
						// exact local file counts.
						newClipList.Add(clip);
					}
				}

				if (newClipList.Count > 0)
				{
					abort = importManager.DoImport(newClipList);
				}
			}

			foreach (DeviceClip clip in clipList)
			{
				// clear previous flags
				// following only for VEGAS
				clip.Status &= ~DeviceClip.StatusFlags.Imported;

				if (Path.GetExtension(clip.LocalFilePath).ToLower() == ".m2t")
				{
					string wildCard = Path.GetFileNameWithoutExtension(clip.LocalFileName) + '*' + Path.GetExtension(clip.LocalFileName);
					string folder = Path.GetDirectoryName(clip.LocalFilePath);
			
					// The .m2t case lists the clip's folder only if it exists. A missing capture
					// folder counts as no matching parts.
					string[] files = Directory.Exists(folder) ? Directory.GetFiles(folder, wildCard) : new string[0];
					if (0 < files.Length)
					{
						// at least one M2T file has been found
						// following only for VEGAS
						clip.Status |= DeviceClip.StatusFlags.Imported;
					}
				}
				else
				{
					if (File.Exists(clip.LocalFilePath))
					{
						// following only for VEGAS
						clip.Status |= DeviceClip.StatusFlags.Imported;
					}
				}
			}
			return abort;
		}
		/// <summary>
		/// Builds the name of a numbered part next to the clip. For example, "C:\cap\clip.m2t" with
		/// idx 2 gives "C:\cap\clip-2.m2t".
		/// </summary>
		string GetM2TFilePart(string fullPath, int idx)
		{
			string fileName = Path.GetFileNameWithoutExtension(fullPath);
			string folder = Path.GetDirectoryName(fullPath);
			string ext = Path.GetExtension(fullPath);

			return Path.Combine(folder, string.Format("{0}-{1}{2}", fileName, idx, ext));
		}

		/// <summary>
		/// Paths longer than ClipInfo.MAX_PATH are cut to that many characters. The start and
		/// length values are set to 0 and -1 for every entry.
		/// </summary>
		private ClipInfo MakeClipInfo(string path)
		{
			// part of all M2T files exist
			ClipInfo ci = new ClipInfo();
			ci.fileName = new char[ClipInfo.MAX_PATH];
			path.CopyTo(0, ci.fileName, 0, Math.Min(path.Length, ClipInfo.MAX_PATH));
			ci.ntStart = 0L;
			ci.ntLength = -1L;
			return ci;
		}

		/// <summary>
		/// Returns quietly for a null or empty list, and also when the import aborts, in which case
		/// nothing is opened.
		/// </summary>
		public void ImportAndOpenInTrimmer(List<DeviceClip> clipList, bool forceimport)
		{
			if (clipList == null)
				return;

			if (clipList.Count == 0)
				return;

			// if abortd, exit
			if (ImportClips(clipList, forceimport) == true)
				return;

			List<ClipInfo> clips = new List<ClipInfo>();
			foreach (DeviceClip clip in clipList)
			{
				// check if exists
				if (File.Exists(clip.LocalFilePath))
				{
					clips.Add(MakeClipInfo(clip.LocalFilePath));
				}
				else if ((Path.GetExtension(clip.LocalFilePath).ToLower() == ".m2t") ||
					(clip.VideoFilesOnDevice.Count > 1))
				{
					// M2T files are limited to 1 after delete (and 2 on device)
					// a couple of M2T files must be imported and added to the project,
					// if they exist
					int idx = 1;
					string fileName = GetM2TFilePart(clip.LocalFilePath, idx);
					while (File.Exists(fileName))
					{
						clips.Add(MakeClipInfo(fileName));
						idx++;
						fileName = GetM2TFilePart(clip.LocalFilePath, idx);
					}
				}
			}
			// The trimmer is opened only when at least one file was found.
			if (0 < clips.Count)
			{
				this.GeneralHost.OpenMediaInTrimmer(clips.Count, clips.ToArray());
				m_UI.UpdateClipStatus();
			}
		}

		/// <summary>
		/// Follows the same file resolution as ImportAndOpenInTrimmer, but adds each file to the
		/// project media one at a time. The UI is refreshed even when no file was added.
		/// </summary>
		public void ImportAndAddToProjectMedia(List<DeviceClip> clipList, bool forceimport)
		{
			// if aborted, exit
			if (ImportClips(clipList, forceimport) == true)
				return;

			foreach (DeviceClip clip in clipList)
			{
				// check if exists
				if (File.Exists(clip.LocalFilePath))
				{
					this.GeneralHost.AddMediaToProjectMedia(clip.LocalFilePath);
				}
				else if ((Path.GetExtension(clip.LocalFilePath).ToLower() == ".m2t") ||
					(clip.VideoFilesOnDevice.Count > 1))
				{
					// M2T files are limited to 1 after delete (and 2 on device)
					// a couple of M2T files must be imported and added to the project,
					// if they exist
					int idx = 1;
					string fileName = GetM2TFilePart(clip.LocalFilePath, idx);
					while (File.Exists(fileName))
					{
						this.GeneralHost.AddMediaToProjectMedia(fileName);
						idx++;
						fileName = GetM2TFilePart(clip.LocalFilePath, idx);
					}
				}
			}
			m_UI.UpdateClipStatus();
		}


		private void MediaVolumeInserted(char[] drives, CalsaVel.RaldaVo.Tools.DeviceChangeMonitor.VolumeTypes volumeType)
		{
			foreach (char cDrive in drives)
			{
				// A drive letter such as 'E' yields the root "E:\", the same form returned by
				// Environment.GetLogicalDrives. This is why RemoveDevice's exact string comparison
				// matches storages added by InitDevices.
				System.IO.DriveInfo dInfo = new System.IO.DriveInfo(cDrive.ToString());
				// Removing first means a reinserted volume is read again. Otherwise AddDevice
				// would find the old RootPath and skip the volume as already added.
				RemoveDevice(dInfo.RootDirectory.FullName);
				List<DeviceStorage> added = AddDevice(dInfo.RootDirectory.FullName, null);
				if (added != null && added.Count > 0)
				{
					// The explorer window is shown only when the new volume produced at least one
					// storage.
					GeneralHost.ShowDeviceExplorer();
				}

			}
		}

		private void MediaVolumeRemoved(char[] drives, CalsaVel.RaldaVo.Tools.DeviceChangeMonitor.VolumeTypes volumeType)
		{
			foreach (char cDrive in drives)
			{
				System.IO.DriveInfo dInfo = new System.IO.DriveInfo(cDrive.ToString());
				RemoveDevice(dInfo.RootDirectory.FullName);
			}
		}

        private List<IDevice> m_deviceTypes;

		/// <summary>
		/// Exceptions thrown by a device type's CanHandleMedia are swallowed here and count as
		/// "cannot handle". AddDevice, by contrast, does not catch them.
		/// </summary>
		public bool IsPathAValidDeviceImage(string path)
		{
			// find out if any device type can handle it
			foreach (IDevice device in m_deviceTypes)
			{
				try
				{
					if (device.CanHandleMedia(path))
					{
						return true;
					}
				}
				catch
				{
					// we don't really care
				}
			}

			return false;
		}

		private void FillInInfoIfNeeded(DeviceStorage storage)
		{
			foreach (DeviceClip clip in storage.ClipList)
			{
				// Only clips with a zero Duration are probed, so clips whose duration is already
				// known are not read again.
				if (0 == clip.Duration)
				{
					// X happens to be the least cumbersome
					try
					{
						ImportMediaDetails details = new ImportMediaDetails();
						if (File.Exists(clip.FilePath))
						{
							this.m_fileIOHost.GetMediaInfoDetails(clip.FilePath, ref details);
                            clip.Duration = (uint)(details.ntLength / 10000);

							clip.AudioStreams = (uint)details.iAudioStreams;
							clip.VideoStreams = (uint)details.iVideoStreams;

                            double displayRatio = details.dPixelAspectRatio * details.iWidth / details.iHeight;

                            // The display ratio is scaled by 1000 and truncated, so only
                            // near-exact 4:3 and 16:9 shapes are recognized. For example, a pixel
                            // aspect of 4/3 at 1440×1080 gives 1.7777…, which becomes 1777 and
                            // maps to 16:9. A 720×576 frame with pixel aspect 1.0 gives 1250,
                            // which maps to Unknown.
                            switch ((int) (1000 * displayRatio))
                            {
                                case 1333:
                                    clip.AspectRatio = DeviceClip.AspectRatioEnum.AR4x3;
                                    break;
                                case 1777:
                                    clip.AspectRatio = DeviceClip.AspectRatioEnum.AR16x9;
                                    break;
                                default:
                                    clip.AspectRatio = DeviceClip.AspectRatioEnum.Unknown;
                                    break;
                            }
						}

						// M2T has special rules
						List<string> files = clip.VideoFilesOnDevice;
						// For a clip made of several device files, the durations of files 2 onward
						// are added to the duration read from FilePath. Missing files are skipped,
						// and the details structure is reused between reads.
						if (files != null && files.Count > 1)
						{
							// somehow VEGAS gets confused with clip duration and M2T count
							for (int j1 = 1; j1 < files.Count; j1++)
							{
								if (File.Exists(files[j1]))
								{
									this.m_fileIOHost.GetMediaInfoDetails(files[j1], ref details);
									clip.Duration += (uint)(details.ntLength / 10000);
								}
							}
						}
					}
					catch (Exception e)
					{
						m_log.Error("Read file information failed", e);
					}
				}
			}

		}

		/// <summary>
		/// Returns null rather than an empty list when nothing new was added. Because a storage
		/// whose RootPath is already listed is skipped, each call adds at most one storage, taken
		/// from the first device type in m_deviceTypes whose GetMediaInformation succeeds.
		/// </summary>
		public List<DeviceStorage> AddDevice(string path, string captureFolder)
		{
			List<DeviceStorage> returnList = new List<DeviceStorage>();
			DeviceStorage storage;
			foreach (IDevice device in m_deviceTypes)
			{
				if (device.CanHandleMedia(path))
				{
					storage = new DeviceStorage();
					storage.RootPath = path;
					storage.Device = device;
					if (captureFolder != null && captureFolder.Length > 0)
					{
						storage.CapturePath = captureFolder;
					}
					else
					{
						// With no explicit capture folder, the active folder from the saved UI
						// state is used, so UIState must already be loaded.
						storage.CapturePath = this.UIState.CaptureFolders.ActiveFolder.ToString();
					}

					try
					{
						System.IO.DriveInfo dInfo = new System.IO.DriveInfo(path);
						storage.Label = dInfo.VolumeLabel;
					}
					catch
					{
						// An unreadable volume label does not stop the device from being added.
						// The label is simply left empty.
						storage.Label = string.Empty;
					}
					try
					{
						// GetMediaInformation is still called for later matching types even when
						// the path is already listed; only the duplicate check below stops a
						// second entry.
						storage = device.GetMediaInformation(storage);

						bool alreadyAdded = false;
						foreach (DeviceStorage s in this.m_deviceStorageList)
						{
							if (s.RootPath == path)
							{
								alreadyAdded = true;
							}
						}
						if (!alreadyAdded)
						{
							//device is unknown
							this.m_deviceStorageList.Add(storage);
							// Missing clip details are filled in after the storage is listed but
							// before DeviceAdded fires, so event handlers already see durations
							// and stream counts.
							this.FillInInfoIfNeeded(storage);

							if (DeviceAdded != null)
							{
								DeviceAdded(this, new DeviceEventArgs(storage));
							}
							returnList.Add(storage);
						}
					}
					catch (Exception exc)
					{
						// A failure from one device type is logged, and the loop goes on to the
						// next type for the same path.
						m_log.Error("Read device information failed perhaps corrupt files", exc);
					}
				}
			}
			if (returnList.Count == 0)
			{
				return null;
			}
			return returnList;
		}

		/// <summary>
		/// Matching entries are gathered first because removing from m_deviceStorageList while
		/// enumerating it would throw InvalidOperationException. DeviceDeleted fires once for each
		/// removed entry.
		/// </summary>
		public void RemoveDevice(string path)
		{
			List<DeviceStorage> itemsToRemove = new List<DeviceStorage>();

			foreach (DeviceStorage storage in this.m_deviceStorageList)
			{
				// The comparison is exact and case-sensitive, so a path only matches if it has the
				// same form as the one given to AddDevice.
				if (storage.RootPath == path)
				{
					itemsToRemove.Add(storage);
				}
			}

			foreach (DeviceStorage item in itemsToRemove)
			{
				this.m_deviceStorageList.Remove(item);
				if (DeviceDeleted != null)
				{
					DeviceDeleted(this, new DeviceEventArgs(item));
				}
			}
			itemsToRemove.Clear();
		}

		public class DeviceEventArgs : EventArgs
		{
			public DeviceStorage Storage;
			public DeviceEventArgs(DeviceStorage s)
			{
				this.Storage = s;
			}
		}

		public delegate void DeviceEventHandler(object sender, DeviceEventArgs e);

		public event DeviceEventHandler DeviceAdded;
		public event DeviceEventHandler DeviceDeleted;

		private void InitDevices()
		{
			// Every logical drive except A: and B: is offered to AddDevice, in the order
			// GetLogicalDrives returns them.
			string[] logicalDriveLetters = System.Environment.GetLogicalDrives();
			foreach (string path in logicalDriveLetters)
			{
				if (path.ToLower() != "a:\\" && path.ToLower() != "b:\\")
				{
					//exclude 'floppy' drives   A: = 0x00 01   B: = 0x00 10
					this.AddDevice(path, null);
				}
			}
		}


		/// <summary>
		/// Special way to retrieve paths for any Device Explorer related files.  This is necessary
		/// because of the high security issue of the Program Files (x86) folder on 64 bit Vista systems!
		/// </summary>
		public static string	ConfigDirPerUser
		{
			// Reads through the static m_theController. Outside the span between Initialize and
			// Terminate that field is null and this getter throws NullReferenceException.
			get
			{
				return m_theController.m_hostLocalDataPath;
			}
		}

		#endregion
	}
}
