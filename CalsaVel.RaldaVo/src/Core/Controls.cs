/*
 * Holds two WinForms controls. HotSplitter fills itself with the highlight colour while the mouse
 * is over it and snaps drag positions to multiples of Interval. When it is docked left or right,
 * it also copies the final split position into ControlToResize's width. WorkingDirList shows
 * WorkingDir items in a list under a toolbar. Its Add button picks a folder with a browser dialog
 * and its Delete button removes the selected item.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using CalsaVel.RaldaVo.Kernel;

namespace CalsaVel.RaldaVo.Controls
{
	/// <summary>
	/// A splitter that lights up under the mouse; Interval is its drag step in pixels and
	/// ControlToResize the control it sizes.
	/// </summary>
	public class HotSplitter : Splitter
	{
		private bool myHot;

		public Control ControlToResize { get; set; }

		public int Interval { get; set; } = 1;

		protected override void OnMouseEnter(EventArgs e)
		{
			myHot = true;
			Invalidate();
			base.OnMouseEnter(e);
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			myHot = false;
			Invalidate();
			base.OnMouseLeave(e);
		}

		protected override void OnSplitterMoving(SplitterEventArgs sevent)
		{
			// Rounds toward zero to a multiple of the step: with Interval 8, a drag to X 37
			// becomes 32, since 37 % 8 = 5. An Interval of 1 or below leaves the position
			// unchanged, which also avoids a modulo by zero.
			if (Interval > 1)
			{
				sevent.SplitX -= sevent.SplitX % Interval;
				sevent.SplitY -= sevent.SplitY % Interval;
			}
			base.OnSplitterMoving(sevent);
		}

		protected override void OnSplitterMoved(SplitterEventArgs sevent)
		{
			base.OnSplitterMoved(sevent);
			// Only left or right docking sizes the width; top or bottom docking leaves
			// ControlToResize alone. This runs after the base call, so SplitterMoved subscribers
			// are notified before the width changes.
			if (ControlToResize != null && (Dock == DockStyle.Left || Dock == DockStyle.Right))
				ControlToResize.Width = SplitPosition;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The highlight is drawn after the base paint so it covers the whole client area. The
			// Invalidate calls on mouse enter and leave trigger this repaint.
			if (myHot)
				e.Graphics.FillRectangle(SystemBrushes.Highlight, ClientRectangle);
		}
	}

	/// <summary>
	/// An editable list of working folders with Add and Delete buttons; one folder is selected.
	/// </summary>
	public class WorkingDirList : UserControl
	{
		private readonly ListBox myList = new ListBox();
		private readonly ToolBar myToolBar = new ToolBar();
		private readonly ToolBarButton myAddButton = new ToolBarButton();
		private readonly ToolBarButton myDeleteButton = new ToolBarButton();
		private IntPtr myImages, myHotImages, myDisabledImages;

		public WorkingDirList()
		{
			myToolBar.Appearance = ToolBarAppearance.Flat;
			myToolBar.Dock = DockStyle.Top;
			myAddButton.Text = "+";
			myDeleteButton.Text = "-";
			myToolBar.Buttons.AddRange(new ToolBarButton[] { myAddButton, myDeleteButton });
			myToolBar.ButtonClick += HandleButtonClick;
			myList.Dock = DockStyle.Fill;
			myList.IntegralHeight = false;
			// Keeps Delete enabled only while an item is selected.
			myList.SelectedIndexChanged += delegate { myDeleteButton.Enabled = myList.SelectedIndex >= 0; };
			Controls.Add(myList);
			Controls.Add(myToolBar);
		}

		public string AddFolderTitleText { get; set; } = String.Empty;

		/// <summary>
		/// The host's image lists (HIMAGELIST handles) for the Add and Delete glyphs.
		/// </summary>
		public void SetToolBarImages(IntPtr images, IntPtr hotImages, IntPtr disabledImages, int addIndex, int deleteIndex)
		{
			SetToolBarImages(images, hotImages, disabledImages, 0, 0, addIndex, deleteIndex);
		}

		public void SetToolBarImages(IntPtr images, IntPtr hotImages, IntPtr disabledImages, int width, int height, int addIndex, int deleteIndex)
		{
			myImages = images;
			myHotImages = hotImages;
			myDisabledImages = disabledImages;
			myAddButton.ImageIndex = addIndex;
			myDeleteButton.ImageIndex = deleteIndex;
		}

		public void SetWorkingDirs(List<WorkingDir> dirs, int selectedIndex)
		{
			myList.Items.Clear();
			foreach (WorkingDir dir in dirs)
				myList.Items.Add(dir);
			// An index outside the list, such as -1 or one past the end, leaves nothing selected
			// instead of throwing.
			if (selectedIndex >= 0 && selectedIndex < myList.Items.Count)
				myList.SelectedIndex = selectedIndex;
		}

		public List<WorkingDir> WorkingDirs
		{
			get
			{
				List<WorkingDir> dirs = new List<WorkingDir>();
				foreach (WorkingDir dir in myList.Items)
					dirs.Add(dir);
				return dirs;
			}
		}

		public int SelectedWorkingDir
		{
			get { return myList.SelectedIndex; }
		}

		private void HandleButtonClick(object sender, ToolBarButtonClickEventArgs e)
		{
			if (e.Button == myAddButton)
			{
				using (FolderBrowserDialog dialog = new FolderBrowserDialog())
				{
					dialog.Description = AddFolderTitleText;
					if (dialog.ShowDialog(this) == DialogResult.OK)
					{
						WorkingDir dir = new WorkingDir(dialog.SelectedPath);
						// Contains compares with WorkingDir's Equals, so a folder that Equals
						// already finds in the list is not added again but still becomes the
						// selection.
						if (!myList.Items.Contains(dir))
							myList.Items.Add(dir);
						myList.SelectedItem = dir;
					}
				}
			}
			else if (e.Button == myDeleteButton && myList.SelectedIndex >= 0)
			{
				int index = myList.SelectedIndex;
				myList.Items.RemoveAt(index);
				// Keeps the selection at the same position, or moves it to the new last item when
				// the last one was removed. For example, removing index 2 of 3 selects index 1,
				// because Math.Min(2, 1) = 1.
				if (myList.Items.Count > 0)
					myList.SelectedIndex = Math.Min(index, myList.Items.Count - 1);
			}
		}
	}
}
