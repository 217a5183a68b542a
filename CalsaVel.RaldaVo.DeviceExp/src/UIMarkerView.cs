/*
 * Shows a list of device clips as 128×72 thumbnail tiles and keeps them current while a background
 * worker makes thumbnails. Setting Clips rebuilds every tile. A tile draws a cached thumbnail when
 * one exists; otherwise its clip is queued. RequestThumbnail starts a worker when none is running,
 * and that worker is handed this view, which serves queued clips through Next. Progress events
 * store each result in the cache and redraw that one tile. Completion starts a fresh worker while
 * the queue still holds clips. The image list, m_clips and m_drawnStatus are kept parallel, so a
 * clip's position in m_clips is also its image index.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CalsaVel.RaldaVo.Kernel.Threading;

namespace CalsaVel.RaldaVo.DeviceExp
{
	/// <summary>
	/// The clips of the active device as thumbnails with name, duration and size. Thumbnails come
	/// from the thumbnail worker (which asks this view for clips through IWorkItemRequest); until
	/// then a clip shows the pending image, or the offline image when its file is gone. Clips not
	/// yet imported carry the "new" tag. Double-click imports the selected clips and opens them.
	/// </summary>
	public class UIMarkerView : UserControl, IWorkItemRequest, IThumbRefresh
	{
		/// <summary>
		/// Size of every tile bitmap and of the image list, and the size passed to GetClosestSize.
		/// </summary>
		private static readonly Size ThumbSize = new Size(128, 72);

		private readonly ListView m_list = new ListView();
		private readonly ImageList m_images = new ImageList();
		private readonly ThumbnailCollectionCache m_cache = new ThumbnailCollectionCache();
		/// <summary>
		/// Clips waiting for a thumbnail. Every access locks the queue, because the worker is given
		/// this view and reads the queue through Next.
		/// </summary>
		private readonly Queue<DeviceClip> m_pending = new Queue<DeviceClip>();
		/// <summary>
		/// The Status each clip had when its tile was last drawn. OnInvalidated compares against it
		/// to find tiles whose new tag is out of date.
		/// </summary>
		private readonly Dictionary<DeviceClip, DeviceClip.StatusFlags> m_drawnStatus = new Dictionary<DeviceClip, DeviceClip.StatusFlags>();
		private List<DeviceClip> m_clips = new List<DeviceClip>();
		private Controller m_controller;
		private ThumbnailWorker m_worker;

		public event EventHandler SelectionChanged;

		public UIMarkerView()
		{
			m_images.ColorDepth = ColorDepth.Depth32Bit;
			m_images.ImageSize = ThumbSize;
			m_list.Dock = DockStyle.Fill;
			m_list.View = View.LargeIcon;
			m_list.LargeImageList = m_images;
			m_list.MultiSelect = true;
			m_list.HideSelection = false;
			m_list.ShowItemToolTips = true;
			m_list.BorderStyle = BorderStyle.None;
			m_list.SelectedIndexChanged += delegate
			{
				if (SelectionChanged != null)
					SelectionChanged(this, EventArgs.Empty);
			};
			m_list.DoubleClick += delegate
			{
				if (m_controller != null)
					m_controller.ImportAndOpenInTrimmer(SelectedClips, false);
			};
			Controls.Add(m_list);
		}

		public void SetController(Controller c)
		{
			m_controller = c;
		}

		public List<DeviceClip> Clips
		{
			get { return m_clips; }
			set
			{
				// A null list is replaced by an empty one, so the view then shows no tiles.
				m_clips = value ?? new List<DeviceClip>();
				Rebuild();
			}
		}

		public List<DeviceClip> SelectedClips
		{
			get
			{
				List<DeviceClip> clips = new List<DeviceClip>();
				// Each item's Tag holds the clip it was built from, as set in Rebuild.
				foreach (ListViewItem item in m_list.SelectedItems)
					clips.Add((DeviceClip)item.Tag);
				return clips;
			}
		}

		public void EnsureIndexIsVisible(int index)
		{
			if (index >= 0 && index < m_list.Items.Count)
				m_list.EnsureVisible(index);
		}

		public void RefreshClipWithThumbnailPurge(DeviceClip clip)
		{
			ThumbnailCollection tc = m_cache.Get(clip);
			if (tc != null)
			{
				foreach (Thumbnail tn in tc)
					tn.DeleteImage();
			}
			m_cache.Purge(clip);
			RefreshMarker(clip);
			// Purging first leaves nothing cached, so the tile falls back to the pending or
			// offline image until a new thumbnail arrives.
			RequestThumbnail(clip);
		}

		private void Rebuild()
		{
			m_list.BeginUpdate();
			m_list.Items.Clear();
			// Images are then added in the same order as m_clips, which keeps index i of the list,
			// the image list and m_clips on the same clip.
			m_images.Images.Clear();
			m_drawnStatus.Clear();
			foreach (DeviceClip clip in m_clips)
			{
				ThumbnailCollection tc = m_cache.Get(clip);
				m_images.Images.Add(MakeImage(clip, tc));
				m_drawnStatus[clip] = clip.Status;
				// The item shows two text lines: the name, then duration and file size. Its image
				// index is the image just added.
				ListViewItem item = new ListViewItem(clip.Name + "\n" + clip.DurationString + "  " + clip.FileSizeString, m_images.Images.Count - 1);
				item.Tag = clip;
				item.ToolTipText = clip.InfoLine1;
				m_list.Items.Add(item);
				// Only clips with nothing cached are queued, so a rebuild with a full cache starts
				// no worker.
				if (tc == null)
					RequestThumbnail(clip);
			}
			m_list.EndUpdate();
			// Clearing the items drops the selection, so listeners are told it changed.
			if (SelectionChanged != null)
				SelectionChanged(this, EventArgs.Empty);
		}

		private Image MakeImage(DeviceClip clip, ThumbnailCollection tc)
		{
			UISharedResources rc = UISharedResources.GetInstance();
			Thumbnail tn = tc != null ? tc.GetClosestSize(ThumbSize) : null;
			// Image choice: the cached thumbnail's image first, otherwise the pending image if the
			// file exists on disk, otherwise the offline image.
			Image source = tn != null && tn.Image != null ? tn.Image
				: File.Exists(clip.FilePath) ? rc.PendingThumbnail : rc.OfflineThumbnail;
			Bitmap bitmap = new Bitmap(ThumbSize.Width, ThumbSize.Height);
			using (Graphics g = Graphics.FromImage(bitmap))
			{
				// The source is stretched to fill 128×72, whatever its own size.
				g.DrawImage(source, new Rectangle(Point.Empty, ThumbSize));
				// A clip whose Status lacks the Imported flag gets the sparkle tag drawn at the
				// top-left corner, over its image.
				if ((clip.Status & DeviceClip.StatusFlags.Imported) == 0)
					g.DrawImage(rc.NewSparkleTag, 0, 0);
			}
			return bitmap;
		}

		private void RequestThumbnail(DeviceClip clip)
		{
			// The clip is queued even with no controller, so it waits until a later request can
			// start a worker.
			lock (m_pending)
				m_pending.Enqueue(clip);
			if (m_controller == null || m_controller.FileIOHost == null)
				return;
			// A worker is made only when none exists or the last one is no longer Running;
			// otherwise only the queue grows.
			if (m_worker == null || m_worker.State != WorkerState.Running)
			{
				m_worker = new ThumbnailWorker(m_controller.UIState, m_controller.FileIOHost, this, this);
				m_worker.Progress += Worker_Progress;
				m_worker.Complete += Worker_Complete;
				m_controller.StartIdleWorker(m_worker, String.Empty);
			}
		}

		public DeviceClip Next()
		{
			lock (m_pending)
				return m_pending.Count > 0 ? m_pending.Dequeue() : null;
		}

		private void Worker_Progress(object sender, WorkerProgressEventArgs e)
		{
			ThumbnailWorkerProgressEventArgs args = e as ThumbnailWorkerProgressEventArgs;
			if (args == null || IsDisposed)
				return;
			// Results are cached before the redraw, since RefreshMarker reads the thumbnail from
			// the cache.
			m_cache.Set(args.TheClip, args.ThumbnailCollection);
			RefreshMarker(args.TheClip);
		}

		private void Worker_Complete(object sender, WorkerCompleteEventArgs e)
		{
			ThumbnailWorker worker = (ThumbnailWorker)sender;
			// Handlers come off every finished worker, current or replaced, so its later events
			// are not handled here.
			worker.Progress -= Worker_Progress;
			worker.Complete -= Worker_Complete;
			bool more;
			lock (m_pending)
				more = m_pending.Count > 0;
			// A replacement starts only when this is the current worker, it was not canceled,
			// clips remain and the view is not disposed. Clearing m_worker forces RequestThumbnail
			// to build a new worker, and the clip taken by Next goes back to the tail of the
			// queue.
			if (worker == m_worker && !e.WasCanceled && more && !IsDisposed)
			{
				m_worker = null;
				RequestThumbnail(Next());
			}
		}

		public void RefreshMarker(DeviceClip clip)
		{
			// IndexOf returns the first match, so a clip listed twice refreshes only its first
			// tile. An unknown clip, or an index with no image, is ignored.
			int index = m_clips.IndexOf(clip);
			if (index < 0 || index >= m_images.Images.Count)
				return;
			m_images.Images[index] = MakeImage(clip, m_cache.Get(clip));
			// Recording the drawn status stops OnInvalidated from redrawing the same tile again.
			m_drawnStatus[clip] = clip.Status;
			m_list.Invalidate();
		}

		/// <summary>
		/// Redrawing picks up clips whose import state changed since they were drawn.
		/// </summary>
		protected override void OnInvalidated(InvalidateEventArgs e)
		{
			foreach (DeviceClip clip in m_clips)
			{
				DeviceClip.StatusFlags drawn;
				// Clips with no recorded status are skipped. A clip whose Status changed, for
				// example by being imported, has its tile redrawn without the tag.
				if (m_drawnStatus.TryGetValue(clip, out drawn) && drawn != clip.Status)
					RefreshMarker(clip);
			}
			base.OnInvalidated(e);
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			base.OnBackColorChanged(e);
			m_list.BackColor = BackColor;
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			base.OnForeColorChanged(e);
			m_list.ForeColor = ForeColor;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (m_worker != null)
					m_worker.RequestCancel();
				m_cache.Purge();
				m_images.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
