/*
 * The mediator owns the picture list. Toolbar actions, keys and drops send it list indexes taken
 * from the tiles' positions in the panel, and its events bring the tiles back in line. SyncOrder
 * keeps each tile's panel child index equal to its picture's list index, which SelectedIndexes
 * relies on. OnPictureListChanged refreshes the buttons and reports tile and selection counts
 * after selection or list changes. Thumbnails pass through a locked queue to a BackgroundWorker
 * and reach the tiles on the UI thread. Closed must run before the control goes away to detach
 * from the mediator.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CalsaVel.RaldaVo.Skins;
using DomainManager = CalsaVel.Vegas.DomainManager;
using ToolBar = CalsaVel.RaldaVo.Skins.ToolBar;
using ToolBarButton = CalsaVel.RaldaVo.Skins.ToolBarButton;

namespace CalsaVel.Vegas.Slideshow
{
	/// <summary>
	/// The pictures tab: a toolbar (add, delete, rotate, move, sort, shuffle) over a flow of picture
	/// tiles. Every change goes through the mediator; the tiles follow its picture list through the
	/// mediator's events. Tiles are selected by click (Ctrl toggles, Shift extends), reordered by
	/// dragging, and picture files dropped on the flow are inserted where they land. Thumbnails are
	/// loaded in the background.
	/// </summary>
	class PictureExplorer : UserControl
	{
		/// <summary>
		/// The only source of the picture list and of every change to it.
		/// </summary>
		private readonly SlideshowMediator _mediator;
		private readonly ToolBar toolBar;
		private readonly ToolBarImageList toolBarImages;
		/// <summary>
		/// One entry per toolbar button, keyed by icon, used for tooltips, enabling and the tutor
		/// rectangle.
		/// </summary>
		private readonly Dictionary<IconID, ToolBarButton> _buttons = new Dictionary<IconID, ToolBarButton>();
		private readonly NoAutoScrollFlowLayoutPanel picturePanel;
		/// <summary>
		/// A Windows Forms timer, so its ticks run on the UI thread alongside the drag handlers.
		/// </summary>
		private readonly Timer scrollTimer = new Timer();
		private ScrollMode _scrollMode = ScrollMode.None;

		// one tile a picture, in no order: the panel holds them in the list's order
		private readonly Dictionary<Picture, PictureControl> _tiles = new Dictionary<Picture, PictureControl>();
		/// <summary>
		/// Tiles shown with a border. Its order is not list order, which is why SelectedIndexes
		/// sorts.
		/// </summary>
		private readonly HashSet<PictureControl> _selected = new HashSet<PictureControl>();
		/// <summary>
		/// The start of a Shift range. Kept across clicks, and ignored when its tile no longer sits
		/// in the panel.
		/// </summary>
		private PictureControl _anchor;

		// drag state: where the mouse went down, and the tile showing the drop mark
		private Point _dragStart;
		/// <summary>
		/// True from a left press on a tile until a drag starts or the button comes up.
		/// </summary>
		private bool _mouseDown;
		private PictureControl _dragTarget;
		/// <summary>
		/// Marks a drag that started in this control, so panel_DragOver and panel_DragDrop can tell
		/// a reorder from a file drop.
		/// </summary>
		private const string DRAG_FORMAT = "CalsaVel.Vegas.Slideshow.PictureExplorer";

		// thumbnails still to load, and the worker loading a snapshot of them
		private readonly List<Picture> _pendingThumbs = new List<Picture>();
		private readonly BackgroundWorker thumbWorker = new BackgroundWorker();
		/// <summary>
		/// The snapshot the worker is processing. ProgressChanged maps its reported index back
		/// through this list; it is null between runs.
		/// </summary>
		private List<Picture> _loading;

		internal event EventHandler<PictureListChangedEventArgs> PictureListChanged;

		internal PictureExplorer(SlideshowMediator mediator)
		{
			_mediator = mediator;

			toolBar = new ToolBar();
			toolBarImages = new ToolBarImageList();
			picturePanel = new NoAutoScrollFlowLayoutPanel();
			SuspendLayout();

			// The host hands its native image lists; the managed list holds one slot an icon so
			// the buttons' image indexes are valid either way.
			IntPtr imgX, imgY;
			// The host fills the three native image lists and the icon size through out
			// parameters.
			_mediator.GetSlideshowToolBarHIL(out toolBarImages.HILStd, out toolBarImages.HILHot, out toolBarImages.HILDis, out imgX, out imgY);
			// The managed list's size is changed only when the host reports both dimensions.
			if (imgX != IntPtr.Zero && imgY != IntPtr.Zero)
				toolBarImages.ImageList.ImageSize = new Size(imgX.ToInt32(), imgY.ToInt32());
			foreach (IconID id in Enum.GetValues(typeof(IconID)))
				toolBarImages.ImageList.Images.Add(new Bitmap(toolBarImages.ImageList.ImageSize.Width, toolBarImages.ImageList.ImageSize.Height));

			toolBar.Appearance = ToolBarAppearance.Flat;
			toolBar.Divider = false;
			toolBar.ShowToolTips = true;
			toolBar.Dock = DockStyle.Top;
			toolBar.ToolBarImageList = toolBarImages;
			AddButton(IconID.Open, OpenPictures);
			AddSeparator();
			AddButton(IconID.Delete, DeleteSelected);
			AddButton(IconID.RotateLeft, delegate { _mediator.RotatePictureCounterClockwise(SelectedIndexes()); });
			AddButton(IconID.RotateRight, delegate { _mediator.RotatePictureClockwise(SelectedIndexes()); });
			AddSeparator();
			AddButton(IconID.Decrement, delegate { _mediator.MovePicturesBackward(SelectedIndexes()); });
			AddButton(IconID.Increment, delegate { _mediator.MovePicturesForward(SelectedIndexes()); });
			AddSeparator();
			AddButton(IconID.Alphabetical, delegate { Sort(SortOrder.Alphabetical); });
			AddButton(IconID.ReverseAlphabetical, delegate { Sort(SortOrder.ReverseAlphabetical); });
			AddButton(IconID.Chronological, delegate { Sort(SortOrder.Chronological); });
			AddButton(IconID.ReverseChronological, delegate { Sort(SortOrder.ReverseChronological); });
			AddButton(IconID.Shuffle, delegate { Sort(SortOrder.Random); });

			picturePanel.Dock = DockStyle.Fill;
			picturePanel.AutoScroll = true;
			picturePanel.AllowDrop = true;
			picturePanel.BackColor = Skins.Colors.WindowBackground;
			picturePanel.MouseDown += panel_MouseDown;
			// DragEnter shares the DragOver handler, so the effect and drop mark are set as soon
			// as a drag enters.
			picturePanel.DragEnter += panel_DragOver;
			picturePanel.DragOver += panel_DragOver;
			picturePanel.DragLeave += panel_DragLeave;
			picturePanel.DragDrop += panel_DragDrop;

			// The fill panel is added before the top-docked toolbar, so docking places the toolbar
			// first and the panel takes the remaining space.
			Controls.Add(picturePanel);
			Controls.Add(toolBar);
			Name = "PictureExplorer";
			ResumeLayout(false);

			// At 50 ms the flow scrolls one step about twenty times a second while the pointer
			// stays in an edge band.
			scrollTimer.Interval = 50;
			scrollTimer.Tick += scrollTimer_Tick;

			// ReportProgress requires this flag; without it, the call in thumbWorker_DoWork
			// throws.
			thumbWorker.WorkerReportsProgress = true;
			thumbWorker.DoWork += thumbWorker_DoWork;
			thumbWorker.ProgressChanged += thumbWorker_ProgressChanged;
			thumbWorker.RunWorkerCompleted += thumbWorker_RunWorkerCompleted;

			_mediator.PicturesAdded += mediator_PicturesAdded;
			_mediator.PicturesDeleted += mediator_PicturesDeleted;
			_mediator.PicturesRotated += mediator_PicturesRotated;
			_mediator.PictureMoved += mediator_PicturesMoved;
			// The single-move and multi-move events share one handler, since both only need the
			// tiles reordered.
			_mediator.PicturesMoved += mediator_PicturesMoved;

			// Pictures already in the list (the window was closed and opened again) get tiles.
			AddTiles(new List<Picture>(_mediator.TempGetPictures()));
			ReloadToolTips();
			UpdateButtons();
		}

		private void AddButton(IconID id, EventHandler handler)
		{
			ToolBarButton button = new ToolBarButton();
			// The button's image is chosen by the icon value as an index; the Tag keeps the icon
			// for lookups.
			button.ImageIndex = (int)id;
			button.Tag = id;
			button.ButtonClick += handler;
			toolBar.Buttons.Add(button);
			_buttons[id] = button;
		}

		private void AddSeparator()
		{
			toolBar.Buttons.Add(new ToolBarButton { Style = ToolBarButtonStyle.Separator });
		}

		private static string LRZ(string rezID)
		{
			return SlideshowModule.LRZ(rezID);
		}

		internal void ReloadToolTips()
		{
			foreach (KeyValuePair<IconID, ToolBarButton> entry in _buttons)
				entry.Value.ToolTipText = LRZ("toolTip" + entry.Key);
		}

		internal void InitTutorCallbacks()
		{
			// Under the one tutor key, this callback gives the Open button's screen rectangle, and
			// the next tells whether any picture tile exists yet.
			DomainManager.VegasDomainManager.SetTutorCallback("CalsaVel.Vegas.Slideshow.SlideshowDialog.AddPictures", new DomainManager.TutorRectHandler(delegate ()
			{
				return RectangleToScreen(_buttons[IconID.Open].Rectangle);
			}));
			DomainManager.VegasDomainManager.SetTutorCallback("CalsaVel.Vegas.Slideshow.SlideshowDialog.AddPictures", new DomainManager.TutorProceedHandler(delegate ()
			{
				return _tiles.Count > 0;
			}));
		}

		internal void FreeTutorCallbacks()
		{
			DomainManager.VegasDomainManager.RemoveTutorCallback("CalsaVel.Vegas.Slideshow.SlideshowDialog.AddPictures");
		}

		/// <summary>
		/// Detaches from the mediator and stops loading thumbnails; the tiles go with the control.
		/// </summary>
		internal void Closed()
		{
			// Each subscription made in the constructor is removed here; otherwise the mediator
			// would keep calling into this control.
			_mediator.PicturesAdded -= mediator_PicturesAdded;
			_mediator.PicturesDeleted -= mediator_PicturesDeleted;
			_mediator.PicturesRotated -= mediator_PicturesRotated;
			_mediator.PictureMoved -= mediator_PicturesMoved;
			_mediator.PicturesMoved -= mediator_PicturesMoved;
			scrollTimer.Stop();
			// Emptying the queue stops further worker runs after the current snapshot finishes.
			lock (_pendingThumbs)
				_pendingThumbs.Clear();
		}

		#region selection

		/// <summary>The list indexes of the selected pictures, ascending.</summary>
		internal List<int> SelectedIndexes()
		{
			List<int> indexes = new List<int>();
			foreach (PictureControl tile in _selected)
				indexes.Add(picturePanel.Controls.GetChildIndex(tile));
			indexes.Sort();
			return indexes;
		}

		private void Select(PictureControl tile, bool selected)
		{
			if (selected)
				_selected.Add(tile);
			else
				_selected.Remove(tile);
			// The border always follows membership in _selected.
			tile.EnableBorder(selected);
		}

		private void ClearSelection()
		{
			// Iterates over a copy because Select removes from the set being walked.
			foreach (PictureControl tile in new List<PictureControl>(_selected))
				Select(tile, false);
		}

		private void tile_MouseDown(object sender, MouseEventArgs e)
		{
			PictureControl tile = (PictureControl)sender;
			// Takes focus so Delete and Ctrl+A reach ProcessCmdKey.
			picturePanel.Focus();
			if ((ModifierKeys & Keys.Control) != 0)
			{
				// Ctrl toggles only this tile and moves the anchor to it.
				Select(tile, !_selected.Contains(tile));
				_anchor = tile;
			}
			else if ((ModifierKeys & Keys.Shift) != 0 && _anchor != null && _anchor.Parent == picturePanel)
			{
				// Shift selects the whole span between anchor and tile and keeps the anchor. With
				// the anchor at 2 and a click on 5, tiles 2 to 5 become selected; a click on 1
				// then gives 1 to 2.
				int from = picturePanel.Controls.GetChildIndex(_anchor), to = picturePanel.Controls.GetChildIndex(tile);
				ClearSelection();
				for (int i = Math.Min(from, to); i <= Math.Max(from, to); i++)
					Select((PictureControl)picturePanel.Controls[i], true);
			}
			else if (!_selected.Contains(tile) || e.Button != MouseButtons.Left)
			{
				ClearSelection();
				Select(tile, true);
				_anchor = tile;
			}
			_mouseDown = e.Button == MouseButtons.Left;
			_dragStart = Control.MousePosition;
			OnPictureListChanged();
		}

		private void tile_MouseMove(object sender, MouseEventArgs e)
		{
			if (!_mouseDown || e.Button != MouseButtons.Left)
				return;
			// The pointer must leave the system drag rectangle before a drag starts. With a 4 by 4
			// size, moving 3 right and 2 down does nothing, while moving 4 right starts a drag.
			Size drag = SystemInformation.DragSize;
			Point now = Control.MousePosition;
			if (Math.Abs(now.X - _dragStart.X) < drag.Width && Math.Abs(now.Y - _dragStart.Y) < drag.Height)
				return;
			// Cleared before DoDragDrop so the MouseUp after the drop does not collapse the
			// dragged selection. DoDragDrop returns when the drop ends, and EndDrag then removes
			// the mark and stops scrolling.
			_mouseDown = false;
			DoDragDrop(new DataObject(DRAG_FORMAT, this), DragDropEffects.Move);
			EndDrag();
		}

		private void tile_MouseUp(object sender, MouseEventArgs e)
		{
			// a plain click that started no drag leaves only this tile selected
			if (_mouseDown && (ModifierKeys & (Keys.Control | Keys.Shift)) == 0 && _selected.Count > 1)
			{
				ClearSelection();
				Select((PictureControl)sender, true);
				OnPictureListChanged();
			}
			_mouseDown = false;
		}

		private void panel_MouseDown(object sender, MouseEventArgs e)
		{
			// a click beside the tiles clears the selection
			ClearSelection();
			picturePanel.Focus();
			OnPictureListChanged();
		}

		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// With nothing selected, Delete is passed on to the base handling.
			if (keyData == Keys.Delete && _selected.Count > 0)
			{
				DeleteSelected(this, EventArgs.Empty);
				return true;
			}
			if (keyData == (Keys.Control | Keys.A))
			{
				// Selects every tile in the panel, in panel order.
				foreach (PictureControl tile in picturePanel.Controls)
					Select(tile, true);
				OnPictureListChanged();
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}

		#endregion

		#region toolbar actions

		private void OpenPictures(object sender, EventArgs e)
		{
			using (OpenFileDialog dlg = new OpenFileDialog())
			{
				// The filter's pattern part is the image formats joined by semicolons, after the
				// localized description.
				string formats = string.Join(";", new List<string>(SlideshowConstants.ImageFormats).ToArray());
				dlg.Title = LRZ("openPicturesTitle");
				dlg.Filter = LRZ("openPicturesFilter") + "|" + formats;
				dlg.Multiselect = true;
				dlg.InitialDirectory = _mediator.LastAddPicturesDirectory;
				// Cancelling the dialog changes nothing, including the remembered folder.
				if (dlg.ShowDialog(_mediator.VegasMainWindow) != DialogResult.OK)
					return;
				// The folder of the first chosen file becomes the next starting folder.
				_mediator.LastAddPicturesDirectory = Path.GetDirectoryName(dlg.FileNames[0]);
				InsertPictures(dlg.FileNames);
			}
		}

		/// <summary>
		/// Pictures go after the last selected one, or at the end when nothing is selected.
		/// </summary>
		internal void InsertPictures(ICollection<string> paths)
		{
			// For a selection of [1, 4], the new pictures are inserted at index 5.
			List<int> selected = SelectedIndexes();
			if (selected.Count == 0)
				_mediator.AddPictures(paths);
			else
				_mediator.InsertPictures(selected[selected.Count - 1] + 1, paths);
		}

		private void DeleteSelected(object sender, EventArgs e)
		{
			if (_selected.Count > 0)
				_mediator.DeletePhotos(SelectedIndexes());
		}

		private void Sort(SortOrder order)
		{
			_mediator.TempGetPictures().SortBy = order;
			// After SortBy is set on the mediator's list, SyncOrder puts the tiles in the list's
			// current order.
			SyncOrder();
		}

		private void UpdateButtons()
		{
			// Open is never disabled. Buttons that act on the selection need at least one selected
			// tile, and sort and shuffle need at least two tiles.
			bool selected = _selected.Count > 0;
			foreach (KeyValuePair<IconID, ToolBarButton> entry in _buttons)
			{
				switch (entry.Key)
				{
					case IconID.Open:
						break;
					case IconID.Delete:
					case IconID.RotateLeft:
					case IconID.RotateRight:
					case IconID.Increment:
					case IconID.Decrement:
						entry.Value.Enabled = selected;
						break;
					default:
						entry.Value.Enabled = _tiles.Count > 1;
						break;
				}
			}
		}

		#endregion

		#region mediator events

		private void mediator_PicturesAdded(object sender, PictureAddedEventArgs e)
		{
			// The new pictures get tiles and become the whole selection.
			List<Picture> added = new List<Picture>(e.Pictures);
			AddTiles(added);
			ClearSelection();
			foreach (Picture p in added)
				Select(_tiles[p], true);
			OnPictureListChanged();
		}

		private void AddTiles(List<Picture> pictures)
		{
			picturePanel.SuspendLayout();
			foreach (Picture p in pictures)
			{
				// A tile starts without an image; the background loader fills it in later.
				PictureControl tile = new PictureControl(p.Filename, null, -1);
				tile.MouseDown += tile_MouseDown;
				tile.MouseMove += tile_MouseMove;
				tile.MouseUp += tile_MouseUp;
				_tiles[p] = tile;
				picturePanel.Controls.Add(tile);
			}
			// Controls.Add appends at the end, while the mediator may have inserted in the middle,
			// so the tiles are reordered to the list.
			SyncOrder();
			picturePanel.ResumeLayout();
			QueueThumbnails(pictures);
		}

		private void mediator_PicturesDeleted(object sender, PicturesDeletedEventArgs e)
		{
			// Deleted tiles are found by comparing against the list's current contents, not from
			// the event arguments. Every tile whose picture is gone is removed, deselected and
			// disposed.
			HashSet<Picture> remaining = new HashSet<Picture>(_mediator.TempGetPictures());
			picturePanel.SuspendLayout();
			foreach (Picture p in new List<Picture>(_tiles.Keys))
			{
				if (remaining.Contains(p))
					continue;
				PictureControl tile = _tiles[p];
				_tiles.Remove(p);
				_selected.Remove(tile);
				picturePanel.Controls.Remove(tile);
				tile.Dispose();
			}
			SyncOrder();
			picturePanel.ResumeLayout();
			OnPictureListChanged();
		}

		private void mediator_PicturesRotated(object sender, PicturesRotatedEventArgs e)
		{
			PictureControl tile;
			// The thumbnail is reloaded synchronously on the UI thread; pictures without a tile
			// are ignored.
			if (_tiles.TryGetValue(e.RotatedPicture, out tile))
				tile.Image = e.RotatedPicture.GetImage(SlideshowConstants.THUMBNAIL_DIMENSION);
		}

		private void mediator_PicturesMoved(object sender, EventArgs e)
		{
			SyncOrder();
			OnPictureListChanged();
		}

		/// <summary>
		/// Puts the tiles in the order of the mediator's list; a tile's Tag is its list index.
		/// </summary>
		private void SyncOrder()
		{
			int i = 0;
			foreach (Picture p in _mediator.TempGetPictures())
			{
				PictureControl tile;
				// Pictures without a tile are skipped and do not advance i. With list [A, B, C]
				// and tiles only for A and C, C gets index 1.
				if (!_tiles.TryGetValue(p, out tile))
					continue;
				picturePanel.Controls.SetChildIndex(tile, i);
				tile.Tag = i++;
			}
		}

		private void OnPictureListChanged()
		{
			UpdateButtons();
			if (PictureListChanged != null)
				PictureListChanged(this, new PictureListChangedEventArgs(_tiles.Count, _selected.Count));
		}

		#endregion

		#region thumbnails

		private void QueueThumbnails(IEnumerable<Picture> pictures)
		{
			// The queue is guarded by this lock in every method that touches it.
			lock (_pendingThumbs)
				_pendingThumbs.AddRange(pictures);
			// If the worker is busy, RunWorkerCompleted starts the next run for whatever is queued
			// by then.
			if (!thumbWorker.IsBusy)
				StartThumbWorker();
		}

		private void StartThumbWorker()
		{
			lock (_pendingThumbs)
			{
				if (_pendingThumbs.Count == 0)
					return;
				// The queue is copied and emptied under the lock, so pictures queued later wait
				// for the next run.
				_loading = new List<Picture>(_pendingThumbs);
				_pendingThumbs.Clear();
			}
			thumbWorker.RunWorkerAsync(_loading);
		}

		private void thumbWorker_DoWork(object sender, DoWorkEventArgs e)
		{
			List<Picture> pictures = (List<Picture>)e.Argument;
			for (int i = 0; i < pictures.Count; i++)
			{
				Image image = pictures[i].GetImage(SlideshowConstants.THUMBNAIL_DIMENSION);
				// Progress uses integer percent: for three pictures the reports are 33, 66 and
				// 100. Each report carries the snapshot index and the loaded image.
				thumbWorker.ReportProgress(100 * (i + 1) / pictures.Count, new ProgressState(i, image));
			}
		}

		private void thumbWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			ProgressState state = (ProgressState)e.UserState;
			PictureControl tile;
			// Runs on the UI thread. A picture deleted during loading has no tile and is skipped,
			// as is a failed load that returned null.
			if (_loading != null && _tiles.TryGetValue(_loading[state.Index], out tile) && state.Image != null)
				tile.Image = state.Image;
		}

		private void thumbWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// Clearing the snapshot and starting again drains whatever was queued during the run.
			_loading = null;
			StartThumbWorker();
		}

		#endregion

		#region drag and drop

		/// <summary>
		/// The list index a drop at the screen point lands on: before the tile under it when on its
		/// left half, after it when on its right half, at the end below the last tile.
		/// </summary>
		private int DropIndex(Point screenPoint, out PictureControl target, out DragTargetStyle style)
		{
			Point p = picturePanel.PointToClient(screenPoint);
			target = null;
			style = DragTargetStyle.None;
			for (int i = 0; i < picturePanel.Controls.Count; i++)
			{
				Control tile = picturePanel.Controls[i];
				// The hit area includes half the margin on each side. With a 3-pixel margin all
				// round, Horizontal is 6 and the bounds grow by 3 per side, so the gaps between
				// tiles also count.
				Rectangle area = Rectangle.Inflate(tile.Bounds, tile.Margin.Horizontal / 2, tile.Margin.Vertical / 2);
				if (!area.Contains(p))
					continue;
				target = (PictureControl)tile;
				bool left = p.X < tile.Left + tile.Width / 2;
				style = left ? DragTargetStyle.Left : DragTargetStyle.Right;
				// A pointer on the left half of tile 2 gives 2, and on its right half gives 3.
				return left ? i : i + 1;
			}
			if (picturePanel.Controls.Count > 0)
			{
				target = (PictureControl)picturePanel.Controls[picturePanel.Controls.Count - 1];
				// A point outside every tile marks the last tile's right side and drops at the
				// end; an empty panel gives 0 with no target.
				style = DragTargetStyle.Right;
			}
			return picturePanel.Controls.Count;
		}

		private void panel_DragOver(object sender, DragEventArgs e)
		{
			// An internal reorder moves, files from outside copy, and anything else is refused
			// without a drop mark or scrolling.
			if (e.Data.GetDataPresent(DRAG_FORMAT))
				e.Effect = DragDropEffects.Move;
			else if (e.Data.GetDataPresent(DataFormats.FileDrop))
				e.Effect = DragDropEffects.Copy;
			else
			{
				e.Effect = DragDropEffects.None;
				return;
			}

			PictureControl target;
			DragTargetStyle style;
			DropIndex(new Point(e.X, e.Y), out target, out style);
			// The mark on the previous target is cleared before the new one is set.
			if (_dragTarget != null && _dragTarget != target)
				_dragTarget.DragTargetStyle = DragTargetStyle.None;
			_dragTarget = target;
			if (target != null)
				target.DragTargetStyle = style;

			// Near the top or bottom edge the flow scrolls, faster at the very edge.
			Point p = picturePanel.PointToClient(new Point(e.X, e.Y));
			// Bands are measured from the panel's client edges. A point above
			// PICTURE_EXP_SCROLL_AREA_SMALL scrolls up by the large step; a point between that and
			// PICTURE_EXP_SCROLL_AREA scrolls up by the small step. The bottom edge mirrors this.
			if (p.Y < SlideshowConstants.PICTURE_EXP_SCROLL_AREA_SMALL)
				_scrollMode = ScrollMode.UpLarge;
			else if (p.Y < SlideshowConstants.PICTURE_EXP_SCROLL_AREA)
				_scrollMode = ScrollMode.UpSmall;
			else if (p.Y > picturePanel.ClientSize.Height - SlideshowConstants.PICTURE_EXP_SCROLL_AREA_SMALL)
				_scrollMode = ScrollMode.DownLarge;
			else if (p.Y > picturePanel.ClientSize.Height - SlideshowConstants.PICTURE_EXP_SCROLL_AREA)
				_scrollMode = ScrollMode.DownSmall;
			else
				_scrollMode = ScrollMode.None;
			// The timer runs only while the pointer is inside an edge band.
			scrollTimer.Enabled = _scrollMode != ScrollMode.None;
		}

		private void scrollTimer_Tick(object sender, EventArgs e)
		{
			int step = 0;
			switch (_scrollMode)
			{
				case ScrollMode.UpLarge: step = -SlideshowConstants.PICTURE_EXP_SCROLL_LARGE; break;
				case ScrollMode.UpSmall: step = -SlideshowConstants.PICTURE_EXP_SCROLL_SMALL; break;
				case ScrollMode.DownSmall: step = SlideshowConstants.PICTURE_EXP_SCROLL_SMALL; break;
				case ScrollMode.DownLarge: step = SlideshowConstants.PICTURE_EXP_SCROLL_LARGE; break;
				// With no scroll mode set, a tick stops the timer.
				default: scrollTimer.Stop(); return;
			}
			Point pos = picturePanel.AutoScrollPosition;
			// AutoScrollPosition reads back negative and is set with positive values. From (0,
			// -120) with a step of -10, it is set to (0, 110), and it never goes below 0.
			picturePanel.AutoScrollPosition = new Point(-pos.X, Math.Max(0, -pos.Y + step));
		}

		private void panel_DragLeave(object sender, EventArgs e)
		{
			EndDrag();
		}

		/// <summary>
		/// Shared by drag leave, drop and the end of DoDragDrop, so running it twice is harmless.
		/// </summary>
		private void EndDrag()
		{
			scrollTimer.Stop();
			_scrollMode = ScrollMode.None;
			if (_dragTarget != null)
				_dragTarget.DragTargetStyle = DragTargetStyle.None;
			_dragTarget = null;
		}

		private void panel_DragDrop(object sender, DragEventArgs e)
		{
			PictureControl target;
			DragTargetStyle style;
			// The index is taken at the drop point before EndDrag clears the mark.
			int index = DropIndex(new Point(e.X, e.Y), out target, out style);
			EndDrag();
			if (e.Data.GetDataPresent(DRAG_FORMAT))
			{
				// A reorder moves the current selection, which is the dragged group because
				// dragging starts from a selected tile.
				List<int> selected = SelectedIndexes();
				if (selected.Count > 0)
					_mediator.MovePicturesTo(selected, index);
			}
			else if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);
				// Dropped file paths are passed to the mediator as they come, inserted at the drop
				// index.
				_mediator.InsertPictures(index, files);
			}
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// The scroll timer is disposed along with the control.
				scrollTimer.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
