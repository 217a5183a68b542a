/*
 * Background worker that pulls clips from the request until it returns null or a cancel is seen.
 * For each clip it builds the shallow thumbnail collection and tries to load each thumbnail from
 * the file cache. Missing ones are rendered with one video reader, opened only when first needed
 * and shared by the clip's thumbnails, then saved back. After each clip the reader is released and
 * a progress event carries the clip, its collection and the control to update.
 */
using System.Drawing.Imaging;

using System.Windows.Forms;

using log4net;

using CalsaVel.RaldaVo.Kernel.Threading;

namespace CalsaVel.RaldaVo.DeviceExp
{
	public class ThumbnailWorker : WorkerBase
	{
		private object m_ControlToUpdate;
		private IFileIOHost m_fio;
		private IWorkItemRequest m_Request;
		private ThumbThinker m_thinker;
		private ThumbnailFileCache m_FileCache;
		private ILog m_log;

		public ThumbnailWorker(  UIState state
								, IFileIOHost fio
								, IWorkItemRequest request
								, object controlToUpdate)
		{
			m_log = LogManager.GetLogger(GetType());

			m_FileCache = new ThumbnailFileCache( state );
			
			m_fio = fio;
			m_Request = request;
			m_ControlToUpdate = controlToUpdate;
			m_thinker = new ThumbThinker(m_FileCache);
		}

		protected override WorkerCompleteEventArgs DoWork(bool cancelRequested, object genericArg)
		{
			DeviceClip nextClip = m_Request.Next();
			while(nextClip != null)
			{
				// Cancellation is checked only between clips, so a clip already being processed
				// finishes first.
				if(IsCancelRequested())
				{
					break;
				}

				ThumbnailCollection tc = m_thinker.GetShallowThumbnailCollection(nextClip);

				IVideoReader reader = null;
				foreach(Thumbnail tn in tc)
				{
					if(tn.LoadImage() == null)
					{
						// Opens the reader lazily, so clips whose thumbnails all load from the
						// cache never open the file.
						if(reader == null)
						{
							string path = nextClip.FilePath;
							int hr;
							m_fio.GetIVideoReader(path, out reader, out hr);
							// A negative hr is a failure code; it is logged in hex and the
							// thumbnail is left with no image.
							if(hr < 0)
							{
								reader = null;
								m_log.Info("Could not get reader for " + path + " hr is " + string.Format("{0:x}", hr));
							}
						}

						if(reader != null)
						{
							tn.GenerateImage(reader);
							tn.SaveImage();
						}
					}
				}

				if(reader != null)
				{
					// Releases the reader right after each clip rather than waiting for garbage
					// collection, when it is a COM object.
					if(System.Runtime.InteropServices.Marshal.IsComObject(reader))
						System.Runtime.InteropServices.Marshal.ReleaseComObject(reader);
					reader = null;
				}

				// Sent even when no image could be produced, so the control still gets its
				// collection.
				ThumbnailWorkerProgressEventArgs tea = new ThumbnailWorkerProgressEventArgs();
				tea.ControlToUpdate = m_ControlToUpdate;
				tea.TheClip = nextClip;
				tea.ThumbnailCollection = tc;
				DispatchProgressEvent(tea);

				nextClip = m_Request.Next();
			}

			WorkerCompleteEventArgs wc = new WorkerCompleteEventArgs(null);
			// Marks the run as canceled when a cancel was requested, even if every clip had
			// already been handled.
			wc.WasCanceled = IsCancelRequested();
			return wc;
		} 
	}

	public class ThumbnailWorkerProgressEventArgs : WorkerProgressEventArgs
	{
		private object m_ControlToUpdate;
		private DeviceClip m_clip;
		private ThumbnailCollection m_ThumbCollection;

		public ThumbnailWorkerProgressEventArgs()
		{
		}

		/// <summary>
		/// Copies the references only, so both event args share the same control, clip and
		/// collection.
		/// </summary>
		public ThumbnailWorkerProgressEventArgs(ThumbnailWorkerProgressEventArgs copy) : base(copy)
		{
			m_ControlToUpdate = copy.m_ControlToUpdate;
			m_clip = copy.m_clip;
			m_ThumbCollection = copy.m_ThumbCollection;
		}

		public object ControlToUpdate
		{
			get { return m_ControlToUpdate; }
			set { m_ControlToUpdate = value; }
		}

		public DeviceClip TheClip
		{
			get { return m_clip; }
			set{ m_clip = value; }
		}

		public ThumbnailCollection ThumbnailCollection
		{
			get{ return m_ThumbCollection; }
			set{ m_ThumbCollection = value; }
		}
	}
}
