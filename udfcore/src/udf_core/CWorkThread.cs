/*
 * Holds one image write's arguments in static fields, runs CVolumeSpace.Write with them in
 * ThreadProc and reports the outcome to the notice object. SetImage, SetVolume and SetNotice must
 * come first, because ThreadProc reads these fields.
 */
using System;
using MuxBase.FS;

namespace udf_core
{
	//========================================================================
	// ; Member          : CWorkThread
	// ; Description     : the image writing job, run on a thread or in the caller
	//========================================================================
	public static class CWorkThread
	{
		/// <summary>
		/// Static state holds one job at a time; a later SetImage overwrites the paths of any
		/// pending job.
		/// </summary>
		private static string m_pImage, m_pImage0, m_pImage1;
		private static string m_pImageDigest, m_pImage0Digest, m_pImage1Digest;
		private static long m_lLayerBreakPoint;
		private static CVolumeSpace m_volume;
		private static CNotice m_notice;
		private static bool m_bResult;

		public static void SetImage(string pImage, string pImage0, string pImage1,
									string pImageDigest, string pImage0Digest, string pImage1Digest,
									long lLayerBreakPoint)
		{
			m_pImage = pImage;
			m_pImage0 = pImage0;
			m_pImage1 = pImage1;
			m_pImageDigest = pImageDigest;
			m_pImage0Digest = pImage0Digest;
			m_pImage1Digest = pImage1Digest;
			m_lLayerBreakPoint = lLayerBreakPoint;
		}

		public static void SetVolume(CVolumeSpace volume)
		{
			m_volume = volume;
		}

		public static void SetNotice(CNotice notice)
		{
			m_notice = notice;
		}

		// result of the last ThreadProc
		public static bool Result
		{
			get { return m_bResult; }
		}

		public static void ThreadProc()
		{
			// Cleared first, so Result reads false while a write is running.
			m_bResult = false;
			try
			{
				m_bResult = m_volume.Write(m_pImage, m_pImage0, m_pImage1,
											m_pImageDigest, m_pImage0Digest, m_pImage1Digest,
											m_lLayerBreakPoint, m_notice);
			}
			catch (Exception)
			{
				// Any exception from Write counts as a failure instead of leaving the thread.
				m_bResult = false;
			}
			// A failed write maps to EC_ABORTED if the notice reports an abort, otherwise to
			// EC_ERROR.
			EndCode code = m_bResult ? EndCode.EC_NO_ERROR
									 : (m_notice.IsAborted() ? EndCode.EC_ABORTED : EndCode.EC_ERROR);
			m_notice.EndNotice(code);
		}
	}
}
