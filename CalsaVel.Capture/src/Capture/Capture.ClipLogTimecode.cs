/*
 * Builds the clip-log tab and the clip edit controls of a capture panel, and tracks the deck's
 * current timecode. Clips built from the edit fields are merged into myClips, and the list view is
 * rebuilt from that collection, after which the toolbar buttons are enabled from the item count
 * and the seek and timecode state. Handlers that change shared controls hold
 * myIgnoreClipEditChanges, so the change events they raise return early instead of re-entering. A
 * refresh timer polls the timecode, capture stats and expiry, and a timecode-changed event fills
 * the same current timecode and skips the next poll. In, Out and Length stay consistent because
 * whichever one is locked is recomputed from the other two.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using System.Drawing;

using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.Skins;
using CalsaVel.RaldaVo.ExternalVideoDevice;
using ContextMenu = CalsaVel.RaldaVo.Skins.ContextMenu;

namespace CalsaVel.Capture {
  public abstract partial class Capture : CalsaVel.RaldaVo.Skins.Panel
  {
      protected void RefreshClipEditToolBar()
      {
			// Clip editing is offered only when the deck supplies timecode and can also seek.
			RefreshClipEditToolBar(IsTimecodeAvailable && CanSeek);
      }

      /// <summary>
      /// Builds a fixed toolbar at the top of the page and fills the remaining client area with the
      /// clip list.
      /// </summary>
      protected void InitClipLogPage()
      {
			Size pageSize = myClipLogPage.ClientSize;
			//
			//	Create the tool bar.
			//
			myClipLogToolBar = new CalsaVel.RaldaVo.Skins.ToolBar();
			myClipLogToolBar.Appearance = ToolBarAppearance.Flat;
			myClipLogToolBar.Dock = DockStyle.Top;
			myClipLogToolBar.AutoSize = false;
			myClipLogToolBar.Size = new Size(pageSize.Width, 30);
			myClipLogToolBar.TextAlign = ToolBarTextAlign.Right;
			myClipLogToolBar.Divider = false;
			myClipLogToolBar.DropDownArrows = false;
			myClipLogToolBar.Wrappable = false;
			myClipLogToolBar.ToolBarImageList = myToolBarImageList;

			myOpenClipLogButton = new CalsaVel.RaldaVo.Skins.ToolBarButton();
			myOpenClipLogButton.Style = ToolBarButtonStyle.PushButton;
			myOpenClipLogButton.ImageIndex = ImageIndexForIconID(IconID.Open);
			myOpenClipLogButton.ToolTipText = LRZ("Open Clip Log");
			myOpenClipLogButton.ButtonClick += new EventHandler(HandleOpenClipLog);
			myClipLogToolBar.Buttons.Add(myOpenClipLogButton);

			mySaveClipLogButton = new CalsaVel.RaldaVo.Skins.ToolBarButton();
			mySaveClipLogButton.Style = ToolBarButtonStyle.PushButton;
			mySaveClipLogButton.ImageIndex = ImageIndexForIconID(IconID.Save);
			mySaveClipLogButton.ToolTipText = LRZ("Save Clip Log");
			mySaveClipLogButton.ButtonClick += new EventHandler(HandleSaveClipLog);
			myClipLogToolBar.Buttons.Add(mySaveClipLogButton);

			myCaptureClipButton = new CalsaVel.RaldaVo.Skins.ToolBarButton();
			myCaptureClipButton.Style = ToolBarButtonStyle.DropDownButton;
			myCaptureClipButton.ImageIndex = ImageIndexForIconID(IconID.CaptureClip);
			myCaptureClipButton.ToolTipText = LRZ("Capture Clips");
			// The drop-down menu starts empty, and HandleCaptureClipMenuPopup fills it each time
			// it opens.
			myCaptureClipButton.DropDownMenu = MakeContextMenu(new EventHandler(HandleCaptureClipMenuPopup));
			myClipLogToolBar.Buttons.Add(myCaptureClipButton);

			myRemoveClipButton = new CalsaVel.RaldaVo.Skins.ToolBarButton();
			myRemoveClipButton.Style = ToolBarButtonStyle.DropDownButton;
			myRemoveClipButton.ImageIndex = ImageIndexForIconID(IconID.DeleteItem);
			myRemoveClipButton.ToolTipText = LRZ("Remove Clips");
			myRemoveClipButton.DropDownMenu = MakeContextMenu(new EventHandler(HandleRemoveClipMenuPopup));
			myClipLogToolBar.Buttons.Add(myRemoveClipButton);

			myClipLogPage.Controls.Add(myClipLogToolBar);

			myClipListView.Anchor = ((((AnchorStyles.Top | AnchorStyles.Bottom) | AnchorStyles.Left) | AnchorStyles.Right));

			// For a 600x400 page with the toolbar ending at y=30, the list sits at (2,32) with
			// size 596x358, leaving a 10-pixel bottom margin.
			int listViewTop = myClipLogToolBar.Bottom + 2;
			int listViewLeft = 2;
			int listViewWidth = pageSize.Width - 4;
			int listViewHeight = pageSize.Height - listViewTop - 10;

			myClipListView.Location = new Point (listViewLeft, listViewTop);
			myClipListView.Size = new Size(listViewWidth, listViewHeight);
			myClipListView.View = View.Details;
			myClipListView.Scrollable = true;
			myClipListView.FullRowSelect = true;
			// Ascending sort order is decided entirely by myClipListViewItemComparer, so new items
			// are placed by its rules, not in insertion order.
			myClipListView.Sorting = SortOrder.Ascending;
			myClipListView.ListViewItemSorter = myClipListViewItemComparer;
			myClipListView.Columns.Add(LRZ("Name"), 160, HorizontalAlignment.Left);
			myClipListView.Columns.Add(LRZ("Status"), 80, HorizontalAlignment.Left);
			myClipListView.Columns.Add(LRZ("Tape"), 80, HorizontalAlignment.Left);
			myClipListView.Columns.Add(LRZ("In"), 80, HorizontalAlignment.Left);
			myClipListView.Columns.Add(LRZ("Out"), 80, HorizontalAlignment.Left);
			myClipListView.Columns.Add(LRZ("Length"), 80, HorizontalAlignment.Left);
			myClipListView.Columns.Add(LRZ("Rating"), 160, HorizontalAlignment.Left);
			myClipListView.Columns.Add(LRZ("Comment"), 320, HorizontalAlignment.Left);
			myClipListView.Columns.Add(LRZ("Path"), 320, HorizontalAlignment.Left);
			myClipListView.GridLines = true;
			myClipListView.KeyDown += new KeyEventHandler(HandleClipListKeyDown);
			myClipListView.SelectedIndexChanged += new EventHandler(RefreshClipLogButtons);
			myClipListView.DoubleClick += new EventHandler(HandleEditSelectedClip);
			myClipListView.ColumnClick += new ColumnClickEventHandler(HandleClipListColumnClick);
			myClipLogPage.Controls.Add(myClipListView);

			myClipListViewContextMenu.Popup += new EventHandler(HandleClipListContextMenuPopup);
			myClipListView.ContextMenu = myClipListViewContextMenu;

			// The first fill passes true, so every clip rereads its file status from disk.
			RefreshClipLogListView(true);
      }

      protected ContextMenu MakeContextMenu(EventHandler popupHandler)
      {
			//	The menu will be populated later when a popup message is received,
			//	but we need to create the main menu earlier so we can pass it to the
			//	constructor for ToolBarButton.
			ContextMenu menu = new ContextMenu();

			menu.Popup += popupHandler;
			return menu;
      }

      /// <summary>
      /// Public entry point so code outside the class can rebuild the list.
      /// </summary>
      public void RefreshClipLogView(bool initClipStatus)
      {
			RefreshClipLogListView(initClipStatus);
      }

      // initClipStatus : if true, reread file status from disk
      protected void RefreshClipLogListView(bool initClipStatus)
      {
			// BeginUpdate is paired with EndUpdate in the finally block, so drawing resumes even
			// if InitFileStatus throws. In that case the list stays cleared, and the button
			// refresh below is skipped.
			myClipListView.BeginUpdate();
			try
			{
			  // The array holds one item per clip and is added in a single AddRange, which avoids
			  // re-sorting after each insert.
			  ClipListViewItem[] items = new ClipListViewItem[myClips.Count];

			  myClipListView.Items.Clear();

			  int i = 0;
			  foreach (Clip clip in myClips)
			  {
					if (initClipStatus)
					{
					  clip.InitFileStatus();
					}

					items[i++] = new ClipListViewItem(clip);
			  }

			  myClipListView.Items.AddRange(items);
			}
			finally
			{
			  myClipListView.EndUpdate();
			}

			// The handler ignores its arguments, so nulls are passed.
			RefreshClipLogButtons(null, null);
      }

      /// <summary>
      /// This counts list items, not myClips, so the list must be rebuilt before it is called. Save
      /// and Remove need at least one clip, and Capture also needs timecode and seeking.
      /// </summary>
      protected void RefreshClipLogButtons(object sender, EventArgs args)
      {
			bool haveClips = 0 < myClipListView.Items.Count;

			mySaveClipLogButton.Enabled = haveClips;
			myCaptureClipButton.Enabled = haveClips && IsTimecodeAvailable && CanSeek;
			myRemoveClipButton.Enabled = haveClips;
      }

      /// <summary>
      /// The lock makes the selection handler return early when SelectedIndex is set below. Index 0
      /// always holds the project directory. The default directory is added as a second entry only
      /// when it differs from the project directory, and when they match the single entry is
      /// flagged as the default.
      /// </summary>
      protected void ReloadCaptureDirCombo()
      {
			using (HandlerLock localLock = myIgnoreClipEditChanges.Lock())
			{
			  myCaptureDirCombo.Items.Clear();

			  CaptureDir defaultDir = new CaptureDir(this, GetDefaultProjectCaptureDir(false));
			  CaptureDir projectDir = new CaptureDir(this, GetProjectCaptureDir(false));
			  if (projectDir.Equals(defaultDir))
			  {
					myCaptureDirCombo.Items.Add(new CaptureDirComboBoxItem(projectDir, true));
			  }
			  else
			  {
					myCaptureDirCombo.Items.Add(new CaptureDirComboBoxItem(projectDir, false));
					myCaptureDirCombo.Items.Add(new CaptureDirComboBoxItem(defaultDir, true));
			  }

			  myCaptureDirCombo.SelectedIndex = 0;
			  myToolTip.SetToolTip(myCaptureDirCombo, projectDir.ToString());
			}
      }

      /// <summary>
      /// Does nothing when there is no combo or no selected item, and reloads only when the
      /// selected entry no longer matches the project directory.
      /// </summary>
      protected void RefreshCaptureDirCombo()
      {
			if (myCaptureDirCombo != null)
			{
			  CaptureDirComboBoxItem item = myCaptureDirCombo.SelectedItem as CaptureDirComboBoxItem;
			  if (item != null)
			  {
					CaptureDir projectDir = new CaptureDir(this, GetProjectCaptureDir(false));
					if (!projectDir.Equals(item.Dir))
					{
					  // We cannot replenish the item from the combo box, because
					  // our item may be related to the default dir (document may have been
					  // closed since we last updated the list).
					  ReloadCaptureDirCombo();
					}
			  }
			}
      }

      protected void HandleCaptureDirComboSelectionChanged(object sender, EventArgs args)
      {
			// Returns during a reload or any other locked update, so items added programmatically
			// never overwrite the project setting.
			if (myIgnoreClipEditChanges.Locked)
			{
			  return;
			}

			using (HandlerLock localLock = myIgnoreClipEditChanges.Lock())
			{
			  CaptureDirComboBoxItem item = myCaptureDirCombo.SelectedItem as CaptureDirComboBoxItem;
			  if (item != null)
			  {
					CaptureDir projectDir = new CaptureDir(this, GetProjectCaptureDir(false));
					CaptureDir newSetting = item.Dir;
					// Picking the entry that already equals the project directory changes nothing.
					// Picking the default entry saves it as the project directory and reloads,
					// which collapses the combo to one entry flagged as default.
					if (!newSetting.Equals(projectDir))
					{
					  SetProjectCaptureDir(newSetting.ToString());

					  if (item.IsDefaultDir)
					  {
							// This will move the default selection over to the project setting,
							// since we're no longer using the default dir.
							ReloadCaptureDirCombo();
					  }

					  RefreshDiskAvailability(newSetting);
					}
			  }
			}
      }

      protected void RefreshClipEncodingBox()
      {
			// A nested call made while the lock is held returns at once.
			if (myIgnoreClipEditChanges.Locked)
			{
			  return;
			}

			using (HandlerLock localLock = myIgnoreClipEditChanges.Lock())
			{
			  myClipEncodingBox.BeginUpdate();
			  myClipEncodingBox.Items.Clear();

			  // With no encodings or before loading, the box is left empty and disabled. EndUpdate
			  // must still be called before returning, or the box would stay frozen.
			  if (myClipEncodings == null || !IsLoaded)
			  {
					myClipEncodingBox.Enabled = false;
					myClipEncodingBox.EndUpdate();
					return;
			  }

			  myClipEncodingBox.Items.AddRange(myClipEncodings);

			  if (myCurrentClipEncoding != null)
			  {
					// The current encoding is found with Array.IndexOf. If it is not in the list,
					// the box keeps no selection.
					int i = Array.IndexOf(myClipEncodings, myCurrentClipEncoding);
					if (0 <= i)
					{
					  myClipEncodingBox.SelectedIndex = i;
					}
			  }

			  myClipEncodingBox.Enabled = true;
			  myClipEncodingBox.EndUpdate();
			}
      }

      protected void HandleClipEncodingChanged(object sender, EventArgs args)
      {
			// Changes are ignored until loaded. SetClipEncoding runs only when the selected ID
			// differs from CapSet.ClipEncodingID, so reselecting the active encoding does nothing.
			if (IsLoaded)
			{
			  if (myClipEncodingBox == null)
			  {
					return;
			  }
			  ClipEncoding encoding = myClipEncodingBox.SelectedItem as ClipEncoding;
			  if (encoding == null)
			  {
					return;
			  }
			  if (CapSet.ClipEncodingID == encoding.ID)
			  {
					return;
			  }
			  SetClipEncoding(encoding);
			}
      }

      /// <summary>
      /// Tries the given directory, then its Parent, and so on, returning the first one that
      /// exists. It returns null when the chain reaches null without finding an existing directory.
      /// </summary>
      protected string GetCaptureDirDialogStartDir(CaptureDir current)
      {
			if (current == null)
			  return null;
			if (current.Exists)
			  return current.ToString();
			return GetCaptureDirDialogStartDir(current.Parent);
      }

      protected void HandleBrowseCaptureDir(Object sender, EventArgs args)
      {
			// Re-entry is blocked while another locked update runs.
			if (myIgnoreClipEditChanges.Locked)
			{
			  return;
			}

			using (HandlerLock localLock = myIgnoreClipEditChanges.Lock())
			{
			  CaptureDir projectDir = new CaptureDir(this, GetProjectCaptureDir(false));
			  String startDir = GetCaptureDirDialogStartDir(projectDir);
			  SaveFocus();
			  CaptureDir newSetting = DoCaptureDirDialog(GetParentWindow().Handle, 
					LRZ("Select Capture Directory"), startDir);
			  // A cancelled dialog yields null and leaves everything unchanged. Only a different
			  // directory is saved, shown as combo entry 0, and has its free space refreshed.
			  if (newSetting != null && !newSetting.Equals (projectDir))
			  {
					SetProjectCaptureDir(newSetting.ToString ());

					// This will move the default selection over to the project setting,
					// since we're no longer using the default dir.
					ReloadCaptureDirCombo();

					RefreshDiskAvailability(newSetting);
			  }
			}
      }

      /// <summary>
      /// When the dialog is cancelled, newSetting falls back to prevSetting. A chosen directory is
      /// registered in the given table through CapSet.AddCaptureDir.
      /// </summary>
      private bool BrowseForCaptureDir(out CaptureDir newSetting, CaptureDir prevSetting,
      Hashtable table)
      {
			bool rc = false;
			String dir = null;
			if (prevSetting != null) 
			  dir = prevSetting.ToString();

			SaveFocus();
			newSetting = DoCaptureDirDialog(GetParentWindow().Handle, 
			  LRZ("Select Capture Directory"), dir);

			if (newSetting == null) 
			{
			  newSetting = prevSetting;
			  rc = true;
			} 
			else 
			{
			  CapSet.AddCaptureDir(table, newSetting);
			  rc = true;
			}
			return rc;
      }

      /// <summary>
      /// Returns the index of the first combo item that, read as a string, matches
      /// case-insensitively, or -1 when none matches.
      /// </summary>
      private int GetCaptureDirBoxIndex(String strDirToFind)
      {
			int index = -1;
			int i;
			for(i = 0; i < myCaptureDirCombo.Items.Count; i++) 
			{
			  String strDirInCombo = myCaptureDirCombo.Items[i] as System.String;
			  if (0 == String.Compare(strDirInCombo, strDirToFind, true)) 
			  {
					index = i;
					break;
			  }
			}

			return index;
      }

      /// <summary>
      /// Returns null when the dialog gives back null. Otherwise it wraps the chosen path.
      /// </summary>
      public CaptureDir DoCaptureDirDialog(IntPtr hwndOwner, string title,
      string initialDir)
      {
			CaptureDir result = null;
			String strResult = ShowSelectDirectoryDlg (hwndOwner, title, initialDir, true);
			if (strResult != null) 
			{
			  result = new CaptureDir (this, strResult);
			}
			return result;
      }

      protected void CaptureDirValidated(object sender, EventArgs args)
      {
			RefreshClipEditToolBar();
      }

      /// <summary>
      /// Setting Cancel makes WinForms keep focus in the name box until the text is a valid path
      /// name.
      /// </summary>
      protected void ValidateCaptureFileName(object sender, 
      System.ComponentModel.CancelEventArgs args)
      {
			string fileName = GetControlTextTrim(myClipNameBox);
			if (!IOHelpers.IsValidPathName(fileName))
			{
			  args.Cancel = true;
			}
      }
	
      protected void CaptureFileNameValidated(object sender, EventArgs args)
      {
			RefreshClipEditToolBar();
      }

      protected void RefreshDiskAvailability()
      {
			RefreshDiskAvailability(new CaptureDir(this, GetProjectCaptureDir(false)));
      }

      /// <summary>
      /// Free space is converted with a divisor of 1000, so 250000 MB is shown as 250.0 through the
      /// localized "fmtGBFree" format. Any exception leaves the text empty, and the finally block
      /// writes it in every case, so a failed lookup clears the button text.
      /// </summary>
      protected void RefreshDiskAvailability(CaptureDir capDir)
      {
			string availText = string.Empty;

			try
			{
			  //	We're assuming that the capture dir corresponds to the drive that's being captured to.
			  //	This is a valid assumption currently.  Should we ever want to capture clips to
			  //	multiple drives from a single capture session, we would want to do something more elaborate.
			  uint freeMB = capDir.FreeMegs;
			  double freeGB = ((double)freeMB) / 1000.0;
			  availText = String.Format(LRZ("fmtGBFree"), freeGB);
			}
			catch (Exception)
			{
			}
			finally
			{
			  myDiskManagementToolBarButton.Text = availText;
			}
      }

      protected void HandleLockEditClipIn(Object sender, EventArgs args)
      {
			// Locking In makes In the value derived from Out and Length. The two handlers below do
			// the same for Out and for Length.
			CapSet.ClipEditLock = ClipEditLockID.In;
			RefreshClipEditControls();
      }

      protected void HandleLockEditClipOut(Object sender, EventArgs args)
      {
			CapSet.ClipEditLock = ClipEditLockID.Out;
			RefreshClipEditControls();
      }

      protected void HandleLockEditClipLength(Object sender, EventArgs args)
      {
			CapSet.ClipEditLock = ClipEditLockID.Length;
			RefreshClipEditControls();
      }

      protected void HandleMarkTimecodeIn(Object sender, EventArgs args)
      {
			if (!IsTimecodeAvailable)
			  return;
			if (myTimecodeInBox == null)
			  return;

			// Reads the deck first so the mark is as fresh as possible. If the read fails,
			// CurrentTimecode becomes null and the box receives null.
			GetCurrentTimecode();
			myTimecodeInBox.Value = CurrentTimecode;
      }

      protected void HandleMarkTimecodeOut(Object sender, EventArgs args)
      {
			if (!IsTimecodeAvailable)
			  return;
			if (myTimecodeOutBox == null)
			  return;

			GetCurrentTimecode();
			myTimecodeOutBox.Value = CurrentTimecode;
      }

      protected void OnTimecodeMarkChanged(object sender, EventArgs args)
      {
			if (myController == null)
			  return;

			// Writing a box Value below raises this handler again, and the lock stops that
			// recursion.
			if (myIgnoreClipEditChanges.Locked)
			{
			  return;
			}

			using (HandlerLock localLock = myIgnoreClipEditChanges.Lock())
			{
			  // A new editable scratch timecode is used on every call, so the arithmetic never
			  // alters the box values.
			  IEditSMPTETimecode scratch = myController.CreateEditTimecode();
			  ISMPTETimecode newInTimecode = myTimecodeInBox.Value;
			  ISMPTETimecode newOutTimecode = myTimecodeOutBox.Value;
			  ISMPTETimecode newLengthTimecode = myClipLengthBox.Value;

			  switch (CapSet.ClipEditLock)
			  {
					case ClipEditLockID.In:
					  // Either input being invalid clears the derived field. For example, Out
					  // 00:01:10:00 minus Length 00:00:10:00 gives In 00:01:00:00.
					  if (!TimecodeIsValid(newOutTimecode) || !TimecodeIsValid(newLengthTimecode))
					  {
						  newInTimecode = null;
					  }
					  else
					  {
						  scratch.InitFromTimecode(newOutTimecode);
						  scratch.SubtractTimecode(newLengthTimecode);
						  newInTimecode = myController.CreateTimecode(scratch as ISMPTETimecode);
					  }
					  myTimecodeInBox.Value = newInTimecode;
					  break;
					case ClipEditLockID.Out:
					  if (!TimecodeIsValid(newInTimecode) || !TimecodeIsValid(newLengthTimecode))
					  {
						  newOutTimecode = null;
					  }
					  else
					  {
						  // In 00:01:00:00 plus Length 00:00:10:00 gives Out 00:01:10:00.
						  scratch.InitFromTimecode(newInTimecode);
						  scratch.AddTimecode(newLengthTimecode);
						  newOutTimecode = myController.CreateTimecode(scratch as ISMPTETimecode);
					  }
					  myTimecodeOutBox.Value = newOutTimecode;
					  break;
					case ClipEditLockID.Length:
					// Any unknown lock value is treated as a Length lock.
					default:
					  if (!TimecodeIsValid(newInTimecode) || !TimecodeIsValid(newOutTimecode))
					  {
						  newLengthTimecode = null;
					  }
					  else
					  {
						  scratch.InitFromTimecode(newOutTimecode);
						  scratch.SubtractTimecode(newInTimecode);
						  newLengthTimecode = myController.CreateTimecode(scratch as ISMPTETimecode);
					  }
					  myClipLengthBox.Value = newLengthTimecode;
					  break;
			  }
			}

			// Runs after the lock is released and passes true, unlike the parameterless overload,
			// which tests timecode and seek.
			RefreshClipEditToolBar(true);
      }

      protected void HandleCueTimecodeIn(Object sender, EventArgs args)
      {
			// Cueing moves the deck, so it needs deck control. A null mark is rejected inside
			// SeekTimecode.
			if (!IsDeckControlEnabled)
			  return;

			SeekTimecode(myTimecodeInBox.Value);
      }

      protected void HandleCueTimecodeOut(Object sender, EventArgs args)
      {
			if (!IsDeckControlEnabled)
			  return;

			SeekTimecode(myTimecodeOutBox.Value);
      }

      //	Returns true is seek began okay; false otherwise.
      public bool SeekTimecode(ISMPTETimecode tc)
      {
			if (tc == null)
				return false;

			if (!CanSeek)
			{
				return false;
			}

			// The deck reports success with zero, and any other code counts as a failed start. A
			// null timecode or a deck that cannot seek returns false without touching the deck.
			int rc = myDeckControl.SeekToTimecode(tc, null);
			return (0 == rc);
      }

      protected void HandleAddClipToLog(Object sender, EventArgs args)
      {
			try
			{
			  // If the name or directory is invalid, this throws, nothing is added, and the error
			  // is shown.
			  Clip clip = CreateClipFromEditFields();

			  // Passes false so the user stays on the edit page to log the next clip.
			  AddClipToLog(clip, false);

			  if (clip.CanBatchCapture)
			  {
					// The pool insertion runs inside an undo block, so it can be undone as one
					// step.
					using (StartUndoBlock(LRZ("uopAddClipToPool")))
					{
					  AddClipToPool(clip);
					}
			  }

			  // Advances the edit fields to the next clip, then selects the name text so the next
			  // name can be typed straight over it.
			  EditNextClip(clip, myClips);
				  myClipNameBox.Focus();
				  myClipNameBox.SelectAll();
			}
			catch (Exception e)
			{
			  ErrMsg(e);
			}
      }

      protected void HandleCaptureClip(Object sender, EventArgs args)
      {
			try
			{
			  // Returns silently when seeking is unavailable, nothing is loaded, or a capture is
			  // already running.
			  if (!CanSeek || !IsLoaded || CaptureInProgress)
			  {
					return;
			  }

			  GetProjectCaptureDir(true);   // Assume the directory will be needed

			  Clip clip = CreateClipFromEditFields();

			  // The clip is logged and the log tab shown before it is queued as a one-clip batch.
			  AddClipToLog(clip, true);

			  ArrayList selectedClips = new ArrayList();
			  selectedClips.Add(clip);
			  QueueBatchCapture(selectedClips, true);
			}
			catch (CaptureException e)
			{
			  // Adds context to capture errors before they are shown. Any other exception is shown
			  // as is.
			  e.AdditionalInfo = LRZ("ExClipCaptureContext");
			  ErrMsg(e);
			}
			catch (Exception e)
			{
			  ErrMsg(e);
			}
      }

      protected void AddClipToLog(Clip clip, bool showClipLogPage)
      {
			// File status is read before merging so the new row shows it. The refresh then passes
			// false because the other clips' status is unchanged.
			clip.InitFileStatus();
			Clip.MergeWithList(myClips, clip);
			RefreshClipLogListView(false);

			//
			//	If we added a clip and we're supposed to, show the clip log to the user.
			//
			if (showClipLogPage)
			{
			  myTabControl.SelectedTab = myClipLogPage;
			}
      }

      protected Clip CreateClipFromEditFields(
      bool includeInOutMarks)
      {
			Clip clip = new Clip(myController);

			// Defaults to ".avi" unless a controller supplies its own extension.
			string captureFileExt = ".avi";
			string fileName = GetControlTextTrim(myClipNameBox);

			string captureDir = GetProjectCaptureDir(false);

			if(myController != null)
				  captureFileExt = myController.CaptureFileExtension;

			if (!IOHelpers.IsValidPathName(fileName))
			{
			  CaptureException ce = new CaptureException();
			  ce.AdditionalInfo = LRZ("ExClipNameNotSpecified");
			  throw ce;
			}
			// The directory is checked even when the file name is rooted and would not use it.
			if (!IOHelpers.IsValidPathName(captureDir))
			{
			  CaptureException ce = new CaptureException();
			  ce.AdditionalInfo = LRZ("ExClipDirNotSpecified");
			  throw ce;
			}

			// Any extension is replaced and a missing one is added. For example, "take1.mov"
			// becomes "take1.avi", and "take1" also becomes "take1.avi".
			if (Path.HasExtension(fileName))
			  fileName = Path.ChangeExtension(fileName, captureFileExt);
			else
			  fileName += captureFileExt;

			//	Check if file name already has a directory.
			if (!Path.IsPathRooted(fileName))
			{
			  // A relative name is joined to the capture directory, so "take1.avi" with
			  // "D:\Capture" gives "D:\Capture\take1.avi". A rooted name keeps its own directory.
			  fileName = Path.Combine(captureDir, fileName);
			}

			clip.FilePath = fileName;
			clip.TapeName = GetControlTextTrim(myTapeNameBox);
			clip.Comment = GetControlTextTrim(myCommentBox);
			clip.Rating = GetControlTextTrim(myRatingBox);

			// With false, the clip keeps whatever In and Out the Clip constructor gives it.
			if (includeInOutMarks)
			{
			  clip.In = myTimecodeInBox.Value;
			  clip.Out = myTimecodeOutBox.Value;
			}
			return clip;
      }

      protected Clip CreateClipFromEditFields()
      {
			return CreateClipFromEditFields(true);
      }

      /// <summary>
      /// Returns an empty string, never null, for a missing control or missing text.
      /// </summary>
      protected String GetControlTextTrim(Control control)
      {
			if (control == null)
			  return String.Empty;

			String result = control.Text;
			if (result == null)
			  return String.Empty;

			return result.Trim();
      }

      protected void InitRefreshTimer()
      {
			myRefreshTimer.Tick += new EventHandler(TimeToRefresh);
			myRefreshTimer.Interval = TimeToRefreshInterval;
			myRefreshTimer.Start();
      }

      /// <summary>
      /// The timecode is read first, so the stats and the expiry check use the fresh value.
      /// </summary>
      protected void TimeToRefresh(object sender, EventArgs args)
      {
			RefreshCurrentTimecode();
			UpdateCaptureStatDisplay(true);
			CheckForCaptureExpired();
      }

      protected void CheckForCaptureExpired()
      {
			// Only manual captures are checked. While the controller still reports capturing, the
			// end notification is left to finish the capture.
			if (ManualCaptureInProgress)
			{
			  if (IsControllerCapturing)
			  {
					//	The controller will send us an end-of-capture notification.
					return;
			  }

			  // The controller is idle but temp files are still open. If the clip has expired, an
			  // error is recorded, the capture is completed with null, and the current clip is
			  // cleared.
			  if (0 < CurrentCaptureClip.OpenTempFileCount)
			  {
					//	Controller claims there is no active capture.  Is it expired?
					if (CurrentCaptureClip.CaptureExpired())
					{
					  CurrentCaptureClip.AddError(new CaptureException(LRZ("errCaptureExpired")));
					  OnCaptureComplete(null);
					  CurrentCaptureClip = null;
					}
			  }
			}
      }

      /// <summary>
      /// A null timecode displays as empty text.
      /// </summary>
      protected void SetTimecodeField(Control control,
      ISMPTETimecode tc)
      {
			string szTC = null;

			if (tc != null)
			  tc.CreateTimecodeString(ref szTC);

			SetTimecodeField(control, szTC);
      }

      protected void SetTimecodeField(Control control,
      IEditSMPTETimecode tc)
      {
			string szTC = null;

			if (tc != null)
			  tc.CreateTimecodeString(out szTC);

			SetTimecodeField(control, szTC);
      }

      protected void SetTimecodeField(Control control, 
      string szTC)
      {
			if (control == null)
			  return;

			if (szTC == null)
			  szTC = String.Empty;

			// Text is written only when it differs, which avoids extra TextChanged events and
			// redraws on every timer tick.
			if (control.Text != szTC)
			  control.Text = szTC;
      }

      public ISMPTETimecode CurrentTimecode
      {
			// Exposes the editable timecode through the read-only interface. It is null when there
			// is no timecode or the object does not implement that interface.
			get { return myCurrentTimecode as ISMPTETimecode; }
      }

      /// <summary>
      /// A timecode is valid when it is non-null and its type is not Invalid. The overload below
      /// applies the same rule to editable timecodes.
      /// </summary>
      public static bool TimecodeIsValid(ISMPTETimecode timecode)
      {
			if (timecode == null)
			  return false;
			if (timecode.Type() == SMPTEType.Invalid)
			  return false;

			//	It's valid!
			return true;
      }

		public static bool TimecodeIsValid(IEditSMPTETimecode timecode)
		{
			if (timecode == null)
			  return false;
			if (timecode.Type() == SMPTEType.Invalid)
			  return false;

			//	It's valid!
			return true;
		}

      public void GetCurrentTimecode()
      {
			bool retrievedTimecode = false;
			// The deck is read only with deck control enabled, and only when the deck reports a
			// timecode reader or the format is DV or HDV. Otherwise, or when the read fails, the
			// timecode is reset to null, and the next read allocates a new one.
			if (IsDeckControlEnabled)
			{
			  //	Clips require a timecode reader.  Without one, the log is useless and no batch capture is possible.
			  if ((DeckCapabilities.HasTimecodeReader == (DeckCapabilities.HasTimecodeReader & DeckCaps)))
			  {
					retrievedTimecode = GetCurrentTimecodeForRealz();
			  }
			  else if (myVideoCaptureFormat != null)
			  {
					if (myVideoCaptureFormat.IsHDV || myVideoCaptureFormat.IsDV)
					{
					  retrievedTimecode = GetCurrentTimecodeForRealz();
					}
			  }
			}

			if (!retrievedTimecode)
			  myCurrentTimecode = null;
      }

		private bool GetCurrentTimecodeForRealz()
		{
			// The editable timecode is created once and reused for later reads.
			if (myCurrentTimecode == null)
      {
          myCurrentTimecode = myController.CreateEditTimecode();
      }

			if (myCurrentTimecode != null)
			{
			  SMPTEType prevSMPTEType = myCurrentTimecode.Type();

			  // An untyped timecode is seeded with the type last seen in a timecode-changed event
			  // before the deck is asked.
			  if (mySMPTETypeGuess != SMPTEType.Invalid &&
					prevSMPTEType == SMPTEType.Invalid)
			  {
					myCurrentTimecode.SetType(mySMPTETypeGuess);
			  }

			  // Zero means the read succeeded. A change of type is pushed to the In, Out and
			  // Length boxes. The method returns false if no timecode object could be created or
			  // the read failed.
			  if (0 == myController.GetCurrentTimecode(myDeckControl, myCurrentTimecode))
			  {
					SMPTEType newSMPTEType = myCurrentTimecode.Type();
					if (prevSMPTEType != newSMPTEType)
					{
					  OnTimecodeTypeChanged(newSMPTEType);
					}

					return true;
			  }
			}

			//	Bad juju.
			return false;
		}


      private void HandleTimecodeChanged(Object sender, TimecodeChangedEventArgs args)
      {
			if (myCurrentTimecode == null)
			{
			  myCurrentTimecode = myController.CreateEditTimecode();
			}

			if (myCurrentTimecode != null)
			{
			  SMPTEType prevSMPTEType = myCurrentTimecode.Type();

			  // The event writes into the shared timecode, and its type is kept as the guess for
			  // later polled reads.
			  args.GetTimecode(myCurrentTimecode);
			  SMPTEType newSMPTEType = myCurrentTimecode.Type();

			  //	Should only get the guess value from DV scenario.
			  if (mySMPTETypeGuess != newSMPTEType)
			  {
					mySMPTETypeGuess = newSMPTEType;
			  }

			  if (prevSMPTEType != newSMPTEType)
			  {
					OnTimecodeTypeChanged(newSMPTEType);
			  }

			  // This flag makes the next timer tick skip its poll, since this event just delivered
			  // the value.
			  myReceivedTimecodeChangedMessage = true;
			}

			CheckCaptureStartTime(false);
			UpdateTimecodeDisplay();
      }

      private void OnTimecodeTypeChanged(SMPTEType newType)
      {
			// Invalid types are ignored, so the boxes keep the last good type.
			if (newType == SMPTEType.Invalid)
			{
			  return;
			}

			if (myTimecodeInBox != null)
			{
			  myTimecodeInBox.SMPTEType = newType;
			}

			if (myTimecodeOutBox != null)
			{
			  myTimecodeOutBox.SMPTEType = newType;
			}

			if (myClipLengthBox != null)
			{
			  myClipLengthBox.SMPTEType = newType;
			}
      }

      private void RefreshCurrentTimecode()
      {
			//	Look out for dupe timecode read vs one we just received, we don't need the chatter.
			if (myReceivedTimecodeChangedMessage)
			{
			  // The flag is cleared here, so each event skips only one poll.
			  myReceivedTimecodeChangedMessage = false;
			  return;
			}

			GetCurrentTimecode();
			CheckCaptureStartTime(false);
			UpdateTimecodeDisplay();
      }

      /// <summary>
      /// Passing true re-arms the capture start. The start is then taken from the first valid
      /// current timecode and stays pending while the timecode is invalid.
      /// </summary>
      private void CheckCaptureStartTime(bool reset)
      {
			if (reset)
			  myCaptureStartTimeNeeded = true;

			if (myCaptureStartTimeNeeded)
			{
			  ISMPTETimecode current = CurrentTimecode;
			  if (TimecodeIsValid(current))
			  {
					myCaptureStartTime = myController.CreateTimecode(current);
					myCaptureStartTimeNeeded = false;
			  }
			}
      }

      protected void UpdateTimecodeDisplay()
      {
			if (myLocationDisplay == null)
			{
			  return;
			}

			ISMPTETimecode current = null;
			// Before loading, the location display is blanked.
			if (LocalIsLoaded)
			{
			  current = myCurrentTimecode as ISMPTETimecode;
			}
			SetTimecodeField(myLocationDisplay, current);

			if (!CaptureInProgress)
			{
			  return;
			}

			//	There is a capture, and we have a display for the duration, so update it.
			if (current == null)
			{
			  return;
			}

			// The duration is shown only during a capture whose start time is known.
			if (!TimecodeIsValid(myCaptureStartTime))
			{
			  return;
			}

			if (myDurationTimecode == null)
			  myDurationTimecode = myController.CreateEditTimecode();

			if (myDurationTimecode != null)
			{
			  // A valid actual Out freezes the end point. Otherwise the live timecode is used.
			  if (CurrentCaptureClip.HasValidActualOut)
			  {
					myDurationTimecode.InitFromTimecode(CurrentCaptureClip.ActualOut);
			  }
			  else if (current != null)
			  {
					myDurationTimecode.InitFromTimecode(current);
			  }
			  else
			  {
					return;
			  }
			  if (TimecodeIsValid(myDurationTimecode))
			  {
					// The duration is shown only when the end is not before the start. For
					// example, a start of 00:10:00:00 and an end of 00:10:05:12 display
					// 00:00:05:12.
					if (-1 != myDurationTimecode.Compare(myCaptureStartTime))
					{
					  myDurationTimecode.SubtractTimecode(myCaptureStartTime);
					  SetTimecodeField(myDurationDisplay, myDurationTimecode);
					}
			  }
			}
      }
  }
}
