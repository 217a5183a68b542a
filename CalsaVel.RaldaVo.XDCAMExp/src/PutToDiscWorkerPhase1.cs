using CalsaVel.RaldaVo.Kernel.Threading;

namespace CalsaVel.RaldaVo.XDCAMExp
{
	/// <summary>
	/// First step of putting a clip on the disc: reaches the device, checks that the disc can be
	/// written and asks for the name the new clip gets. Run by the host's progress manager.
	/// </summary>
	public class PutToDiscWorkerPhase1 : ProgManWorkerBase
	{
		private readonly Controller m_controller;
		private readonly DeviceSettings m_settings;
		private WorkerCompleteEventArgs m_completeEventArgs;
		private string m_nextClipFileName;

		public PutToDiscWorkerPhase1(Controller c, DeviceSettings settings)
		{
			m_controller = c;
			m_settings = settings.Clone();
			Complete += delegate(object sender, WorkerCompleteEventArgs e) { m_completeEventArgs = e; };
		}

		/// <summary>
		/// How the query ended (WorkerException on failure); set once the worker has completed.
		/// </summary>
		public WorkerCompleteEventArgs CompleteEventArgs
		{
			get { return m_completeEventArgs; }
		}

		public string NextClipFileName
		{
			get { return m_nextClipFileName; }
		}

		protected override WorkerCompleteEventArgs DoWork(bool cancelRequested, object genericArg)
		{
			XDCAMDevice device = XDCAMDevice.Connect(m_settings.Mode, m_settings.Path, m_settings.IpAddress);
			if (device.IsReadOnly)
				throw new ReadOnlyException("The disc is write-protected.");
			m_nextClipFileName = device.GetNextClipFileName();
			return new WorkerCompleteEventArgs(m_nextClipFileName);
		}
	}
}
