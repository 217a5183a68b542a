/*
 * Stores the XDCAM module's per-user choices through the kernel's PersistentState under one key,
 * and reads them back with Load through the config manager.
 */
using System;
using System.Drawing;
using CalsaVel.RaldaVo.Kernel;

namespace CalsaVel.RaldaVo.XDCAMExp
{
	/// <summary>
	/// The XDCAM module's settings kept between sessions: the device and the print-to-disc
	/// dialog's choices.
	/// </summary>
	[Serializable]
	public class UIState : PersistentState
	{
		private const string CONFIG_DATA_KEY = "UIState";

		protected override string ConfigDataKey
		{
			get { return CONFIG_DATA_KEY; }
		}

		public static UIState Load(IConfigMgr configMgr)
		{
			// The loaded object is cast to UIState, so the entry stored under CONFIG_DATA_KEY must
			// hold a UIState.
			return (UIState)PersistentState.Load(configMgr, ConfigAffinity.PerUser, typeof(UIState), CONFIG_DATA_KEY);
		}

		/// <summary>
		/// Starts as a default DeviceSettings: file access mode with an empty path, so IsValid is
		/// false until a path or address is set.
		/// </summary>
		public DeviceSettings DeviceSettings { get; set; } = new DeviceSettings();
		public bool EnableMultiChannelMapping { get; set; }
		public bool DeleteFileAfterPrint { get; set; }
		public bool UseAnExistingFile { get; set; }
		public string RenderTemplateName { get; set; } = String.Empty;
		public Rectangle PrintToDiscDialogBounds { get; set; }
	}
}
