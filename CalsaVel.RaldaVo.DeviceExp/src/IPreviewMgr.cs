/*
 * Managed preview contract: it receives a list of DeviceClip objects, exposes Start, Stop and
 * IsPreviewing, and raises OnPreviewStart with PreviewEventArgs and OnPreviewStop with plain
 * EventArgs.
 */
using System;
using System.Collections.Generic;

using CalsaVel.RaldaVo.Kernel;


namespace CalsaVel.RaldaVo.DeviceExp
{
    /// <summary>
    /// Handler for preview notifications
    /// </summary>
    public delegate void PreviewEventHandler(object source, PreviewEventArgs e);

    /// <summary>
    /// Interface of preview implementation
    /// </summary>
    public interface IPreviewMgr
    {
        event PreviewEventHandler OnPreviewStart;
        event EventHandler OnPreviewStop;

        void SetPreviewClips(List<DeviceClip> clipList);

        bool Start();

        void Stop();

        bool IsPreviewing();

        DeviceClip PreviewingClip { get; }
    }
}
