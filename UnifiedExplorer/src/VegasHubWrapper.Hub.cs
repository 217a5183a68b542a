using Belrinor.Hub.Sdk.SdkInterface;
using System;
using System.IO;

namespace CalsaVel.Vegas.UnifiedExplorer
{
	/// <summary>
	/// The hub catalogue and the worker queue the hub collection nodes share.
	/// </summary>
	public partial class VegasHubWrapper
	{
		private MxAssetManager m_assetManager;
		private WorkerThread m_hubWorker;

		/// <summary>
		/// Opened on first use; the same local catalogue the host's other hub views open.
		/// </summary>
		public MxAssetManager AssetManager
		{
			get
			{
				return m_assetManager ?? (m_assetManager = new MxAssetManager("VegasDMAM", Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "VEGAS", "HubDB"), false));
			}
		}

		/// <summary>
		/// Hub queries run one after another on this worker.
		/// </summary>
		public WorkerThread HubWorker
		{
			get { return m_hubWorker ?? (m_hubWorker = new WorkerThread()); }
		}
	}
}
