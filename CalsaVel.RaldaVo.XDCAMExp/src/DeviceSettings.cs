using System;

namespace CalsaVel.RaldaVo.XDCAMExp
{
	/// <summary>
	/// Where the XDCAM device is: a mounted disc folder (file access mode) or a network address
	/// (FTP). Kept in UIState between sessions.
	/// </summary>
	[Serializable]
	public class DeviceSettings
	{
		public XDCAMDevice.AccessMode Mode { get; set; } = XDCAMDevice.AccessMode.FileAccessMode;
		public string Path { get; set; } = String.Empty;
		public string IpAddress { get; set; } = String.Empty;

		public bool IsValid
		{
			get { return Mode == XDCAMDevice.AccessMode.FileAccessMode ? Path.Length > 0 : IpAddress.Length > 0; }
		}

		public string DisplayString
		{
			get
			{
				if (!IsValid)
					return String.Empty;
				return Mode == XDCAMDevice.AccessMode.FileAccessMode ? Path : "FTP " + IpAddress;
			}
		}

		public DeviceSettings Clone()
		{
			return (DeviceSettings)MemberwiseClone();
		}
	}
}
