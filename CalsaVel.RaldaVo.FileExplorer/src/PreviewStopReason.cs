/*
 * COM-visible int codes for why a preview stopped: end of media, or the host's stop button.
 */
using System;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.FileExplorer
{
	[Guid("00443F7C-B3B9-4e78-B9F8-049FC7E352C7"),
	ComVisible(true)]
	public enum PreviewStopReason : int
	{
		EndOfMedia = 0,
		HostTransportStopButtonPressed = 1,
	}
}
