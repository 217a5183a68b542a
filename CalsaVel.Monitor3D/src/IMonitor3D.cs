/*
 * Declares the COM interface, identified by its GUID and derived from IUnknown, through which
 * managed code drives a COM-implemented 3D monitor output. The output is handed a device callback,
 * an overlay buffer and shader sources, is shown or hidden along with messenger events, and is fed
 * media buffers one frame at a time with per-frame flags.
 */
using System;
using System.Runtime.InteropServices;
using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.ExternalVideoDevice;

namespace CalsaVel.Monitor3D
{
    [Guid("AA74016C-D0A9-4ebd-A1A4-39B28BE2C536"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    public interface IMonitor3D
    {
        void Initialize([In] IVideoDeviceCallback callback);
        void SetOverlaySources([In] IVideoBuffer exitMsgBuffer);
        void Show([In] IMessage msg, [In] IMessenger showEvent);
        void Hide([In] IMessenger unloadEvent);
        /// <summary>
        /// Both shader sources are marshalled as ANSI, null-terminated char pointers rather than as
        /// wide strings.
        /// </summary>
        void SetShaderSources([In, MarshalAs(UnmanagedType.LPStr)] string vertexSource, [In, MarshalAs(UnmanagedType.LPStr)] string fragmentSource);
        void PushFrame([In] IMediaBuffer buffer, [In] OutputFrameFlags flags);
    }
}
