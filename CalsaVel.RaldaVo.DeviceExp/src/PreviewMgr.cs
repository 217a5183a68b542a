using System;
using System.Collections.Generic;

namespace CalsaVel.RaldaVo.DeviceExp
{
	public class PreviewEventArgs : EventArgs
	{
		public PreviewEventArgs(DeviceClip clip)
		{
			Clip = clip;
		}

		public DeviceClip Clip;
	}

	/// <summary>
	/// Previews the selected clips through the host's preview; the host reports through
	/// IPreviewAdapter when a clip has played to its end, and the next one is started.
	/// </summary>
	public class PreviewMgr : IPreviewMgr, IPreviewAdapter, IDisposable
	{
		private readonly Controller m_controller;
		private IPreviewHost m_host;
		private List<DeviceClip> m_clips = new List<DeviceClip>();
		private int m_index = -1;

		public event PreviewEventHandler OnPreviewStart;
		public event EventHandler OnPreviewStop;

		public PreviewMgr(Controller c, IPreviewHost host)
		{
			m_controller = c;
			m_host = host;
		}

		public void SetPreviewClips(List<DeviceClip> clipList)
		{
			bool wasPreviewing = IsPreviewing();
			m_clips = new List<DeviceClip>(clipList);
			m_index = -1;
			if (wasPreviewing || (m_controller.UIState != null && m_controller.UIState.AutoPreviewEnabled))
			{
				if (m_clips.Count > 0)
					Start();
				else if (wasPreviewing)
					Stop();
			}
		}

		public bool Start()
		{
			return StartAt(0);
		}

		private bool StartAt(int index)
		{
			if (m_host == null || index >= m_clips.Count)
				return false;
			DeviceClip clip = m_clips[index];
			if (!m_host.Start(clip.FilePath, m_clips.Count > 1))
				return false;
			m_index = index;
			if (OnPreviewStart != null)
				OnPreviewStart(this, new PreviewEventArgs(clip));
			return true;
		}

		public void Stop()
		{
			if (m_host != null)
				m_host.Stop();
			Stopped();
		}

		private void Stopped()
		{
			m_index = -1;
			if (OnPreviewStop != null)
				OnPreviewStop(this, EventArgs.Empty);
		}

		public bool IsPreviewing()
		{
			return m_host != null && m_host.IsPreviewing();
		}

		public DeviceClip PreviewingClip
		{
			get { return m_index >= 0 && m_index < m_clips.Count ? m_clips[m_index] : null; }
		}

		public void PreviewStopped(PreviewStopReason reason)
		{
			if (reason == PreviewStopReason.EndOfMedia && m_index >= 0 && StartAt(m_index + 1))
				return;
			Stopped();
		}

		public void Dispose()
		{
			if (IsPreviewing())
				m_host.Stop();
			m_host = null;
		}
	}
}
