/*
 * Runs the work around a capture on this panel: the steps before and after it, closing and
 * disposal, and the clip menus, clip list and editor. OnCaptureBeginning puts the toolbar,
 * transport, menu and clip panel into their capture state. OnCaptureComplete takes each clip in
 * myCaptureClipList through renaming its temp file, adding it to the project pool, deleting temp
 * files, reporting errors and restoring the UI, and only then clears the list. OnClosing can hold
 * back a close while a capture is stopped. It does this by hooking CaptureComplete, so
 * ReadyToClose runs once the capture has finished.
 */
namespace CalsaVel.Capture {
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using CalsaVel.Capture.Controls;
using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.Tools;
using CalsaVel.RaldaVo.Skins;
using CalsaVel.RaldaVo.ExternalVideoDevice;

public abstract partial class Capture
  : CalsaVel.RaldaVo.Skins.Panel
{
  //
  // Media Io Panel
  //

  protected class VideoPanel:System.Windows.Forms.Panel
  {
    /// <summary>
    /// Setter only. True turns on UserPaint, Opaque and AllPaintingInWmPaint, so Windows Forms no
    /// longer erases the background before painting. False turns those styles off again.
    /// </summary>
    public bool FastMode{set{SetStyle(ControlStyles.UserPaint|ControlStyles.Opaque|ControlStyles.AllPaintingInWmPaint,value);}}
  }

  /// <summary>
  /// Backing delegates for the two events below. The OnCapture methods test them for null and
  /// invoke them directly.
  /// </summary>
  private EventHandler myCaptureBeginning, myCaptureComplete;
  public event EventHandler CaptureBeginning
  {
    add{myCaptureBeginning += value;}
    remove{myCaptureBeginning -= value;}
  }
  public event EventHandler CaptureComplete
  {
    add{myCaptureComplete += value;}
    remove{myCaptureComplete -= value;}
  }
  /// <summary>
  /// FinishCaptureUI calls the same Refresh methods with the boolean arguments reversed to restore
  /// the controls after the capture.
  /// </summary>
  public void OnCaptureBeginning()
  {
    MediaCaptureBeginning();
    RefreshMainToolBar(false);
    RefreshTransportControlsEnabled(false,true);
    RefreshMenuEnabled(false,true);
    RefreshClipPanelEnabled(false);
    RefreshStatusBarControlVisibility();
    if(myCaptureBeginning!=null)
    {
      // Any exception from a subscriber is discarded, so a failing handler never reaches the code
      // that started the capture.
      try
      {
        myCaptureBeginning(this,EventArgs.Empty);
      }
      catch
      {
        // Eat it...
      }
    }
  }

  /// <summary>
  /// The order of steps matters. Temp files are moved to their final paths before clips are pooled
  /// and before DeleteTempFiles runs. Errors that renaming records on clips are shown only
  /// afterwards. The list is cleared last, so every step and every CaptureComplete handler still
  /// sees this capture's clips. The parent is used only as the owner of the error box and may be
  /// null.
  /// </summary>
  public void OnCaptureComplete(IWin32Window parent)
  {
    CompactBufferPools();
    DoPostCaptureDialog();
    RenameCapturedClips();
    MediaCaptureEnded();
    AddCapturedClipsToPool();
    DeleteTempFiles();
    ReportCaptureErrors(parent);
    FinishCapture();
    FinishCaptureUI();
    if(myCaptureComplete!=null)
    {
      try
      {
        myCaptureComplete(this,EventArgs.Empty);
      }
      catch
      {
        // Eat it...
      }
    }
  
    myCaptureClipList.Clear();
  }
  protected void CompactBufferPools()
  {
    // Compaction is best effort; any failure is ignored and completion carries on.
    try
    {
      myController.CompactBufferPools();
    }
    catch(System.Exception)
    {
    }
  }

  protected void DoPostCaptureDialog()
  {
  }
  protected void RenameCapturedClips()
  {
    // A rename failure on one clip is turned into a CaptureException and stored on that clip. The
    // loop then goes on with the remaining clips, and ReportCaptureErrors shows the stored error
    // later.
    foreach(Clip clip in myCaptureClipList)
    {
      try
      {
        RenameCaptureClip(clip);
      }
      catch(System.Exception e)
      {
        string msg = string.Format(LRZ("FmtRenameClipError"),e.Message);
        CaptureException ce = new CaptureException(msg);
        clip.AddError(ce);
      }
    }
  }
  protected void RenameCaptureClip(Clip clip)
  {
    // Clips that did not succeed keep their temp files and paths unchanged.
    if(!clip.Succeeded)
      return;
    string normalizedTempFile = clip.NormalizedTempFile;
    string filePath = clip.FilePath;
    // In a manual capture whose target already exists, the user picks a new path. A null result
    // means the dialog was cancelled: the clip is marked Canceled and its temp file is left in
    // place.
    if(ManualCaptureInProgress && File.Exists(filePath))
    {
      string newFilePath = DoSaveCaptureFileDialog(filePath,normalizedTempFile);
      if(null==newFilePath)
      {
        clip.CaptureStatus = CaptureStatus.Canceled;
        return;
      }

      string fileExtension = Path.GetExtension(clip.FilePath);
      string newFileExtension = Path.GetExtension(newFilePath);
      // The extensions are compared without regard to case. When they differ, the original
      // extension is appended rather than replaced. For example, "clip.avi" saved as "take2"
      // becomes "take2.avi", and saved as "take2.txt" becomes "take2.txt.avi".
      if(null!=fileExtension && null!=newFileExtension && fileExtension.ToLower() != newFileExtension.ToLower())
      {
        newFilePath += fileExtension;
      }

      filePath = newFilePath;

      if(filePath != clip.FilePath)
      {
        clip.FilePath = filePath;
      }
    }
    // If the target normalizes to the temp file itself, nothing needs moving. FilePath is pointed
    // at TempFile and the clip is passed to MediaCaptured straight away.
    if(normalizedTempFile == StringHelpers.NormalizeFilePath(filePath))
    {
      clip.FilePath = clip.TempFile;
      MediaCaptured(clip);
      return;
    }
    string tempMetaFile = normalizedTempFile + ".sfl";
    string metaFile = filePath + ".sfl";
    string tempCcFile = normalizedTempFile + ".scc";
    string ccFile = filePath + ".scc";
    // An existing target is overwritten. It is closed before it is deleted, and its .sfl and .scc
    // files are deleted too, because File.Move throws when the destination already exists.
    if(File.Exists(filePath))
    {
      CloseMediaFile(filePath);
      File.Delete(filePath);
      if(File.Exists(metaFile))
        File.Delete(metaFile);
      if(File.Exists(ccFile))
        File.Delete(ccFile);
    }
    // The side files are moved only if this main move succeeds. If it throws, RenameCapturedClips
    // records the error on the clip.
    File.Move(normalizedTempFile,filePath);
    if(File.Exists(tempMetaFile))
    {
      File.Move(tempMetaFile,metaFile);
      ChangeAttachedMetaFilename(metaFile,filePath);
    }
    if(File.Exists(tempCcFile))
    {
      File.Move(tempCcFile,ccFile);
    }
  }

  /// <summary>
  /// Does nothing unless the setting is on. All additions share one undo block, so a single undo
  /// removes the whole batch, and BringMediaOnline runs inside that block.
  /// </summary>
  protected void AddCapturedClipsToPool()
  {
    if(!CapSet.AddClipsToProjectMedia)
      return;

    string addClipString = LRZ("msgOpeningCapturedClip");
    int clipCount = myCaptureClipList.Count;
    int clipIndex = 0;
    using(StartUndoBlock(LRZ("uopAddClipsToPool")))
    {
    foreach(Clip clip in myCaptureClipList)
    {

      try{
        // The index counts every clip, including skipped failures, so the progress text can read 3
        // of 5 when clip 2 failed. An exception on one clip skips only that clip.
        clipIndex ++;
        if(!clip.Succeeded)
          continue;

        UpdateCaptureStatDisplay(string.Format(addClipString,clipIndex,clipCount),true);

		AddClipToPool(clip);
      }
      catch(System.Exception)
      {
      }
    }
    BringMediaOnline();
    }
    // Clears the progress text after the undo block has closed.
    UpdateCaptureStatDisplay(string.Empty,true);
  }
   protected void DeleteTempFiles()
   {
      foreach(Clip clip in myCaptureClipList)
      {
         clip.DeleteTempFiles();
      }
   }
  /// <summary>
  /// Collects the errors of all clips into one CaptureException and shows it once; with no errors,
  /// no dialog appears. Each error adds a detail line with the clip's short name. Its text is the
  /// CaptureException's AdditionalInfo, else the exception's Message, else a localized unknown
  /// text. hitMsg keeps the text of the last error, so with exactly one error that text becomes the
  /// summary. Two or more errors get a generic context text instead.
  /// </summary>
  protected void ReportCaptureErrors(IWin32Window parent)
  {
    try
    {
      CaptureException ce=null;
      int errCount=0;
      string hitMsg=null;
      foreach(Clip clip in myCaptureClipList)
      {
        if(clip.HasErrors)
        {
          if(null==ce)
            ce = new CaptureException();
          foreach(System.Exception e in clip.Errors)
          {
            hitMsg=null;
            if(e is CaptureException)
              hitMsg = ((CaptureException) e).AdditionalInfo;
            if(string.IsNullOrEmpty(hitMsg))
              hitMsg = e.Message;
            if(string.IsNullOrEmpty(hitMsg))
              hitMsg = LRZ("ExUnknown");

            ce.AddErrorDetails(LRZ("FmtCaptureError"),clip.ShortName,hitMsg);
            ++errCount;
          }
        }
      }
      if(null!=ce)
      {
        if(1==errCount)
          ce.AdditionalInfo = hitMsg;
        else
          ce.AdditionalInfo = LRZ("ExClipCaptureContext");
        if(null!=parent)
          ce.HwndOwner = parent.Handle;
        ErrMsg(ce);
      }
    }
    catch(System.Exception)
    {
    }
  }

  /// <summary>
  /// Clears IsCapturing, so ClipListViewItemComparer ranks these clips by file status again.
  /// </summary>
  protected void FinishCapture()
  {
    try
    {
      foreach(Clip clip in myCaptureClipList)
      {
        clip.IsCapturing = false;
      }
    }
    catch(System.Exception)
    {
    }
  }
  protected void FinishCaptureUI()
  {
    RefreshMainToolBar(true);
    RefreshTransportControlsEnabled(true,false);
    RefreshMenuEnabled(true,false);
    RefreshClipPanelEnabled(true);
    RefreshClipLogListView(true);
    RefreshDiskAvailability();

    // If the most recent capture was manual and it succeeded, set the clip name
    // to the next free automatic clip name
    if(ManualCaptureInProgress && CurrentCaptureClip.Succeeded)
      EditNextClip(CurrentCaptureClip, myClips);

    // ManualCaptureInProgress is read above, before this refresh; it must still describe the
    // finished capture at that point.
    RefreshStatusBarControlVisibility(false);
    RefreshDeckMode(false);
  }

  /// <summary>
  /// Exceptions that are not CaptureException are wrapped, so all errors take one path. The box
  /// shows Message, then a blank line, then AdditionalInfo; if AdditionalInfo is null it shows the
  /// inner exception's message instead, and Message alone if that is missing too. Details go to the
  /// host only when IncludeErrorDetails is set.
  /// </summary>
  public void ErrMsg(Exception e)
  {
    string msg;
    CaptureException ce = e as CaptureException;
    if(null==ce)
      ce = new CaptureException(e);
    if(null!=ce.AdditionalInfo)
      msg = string.Format("{0}\n\n{1}",ce.Message,ce.AdditionalInfo);
    else if(null!=ce.InnerException)
      msg = string.Format("{0}\n\n{1}",ce.Message,ce.InnerException.Message);
    else
      msg = ce.Message;

    // Called before the modal message box is shown.
    SaveFocus();

    if(ce.IncludeErrorDetails)
    {
      myHostApp.AddErrorDetailsString(unchecked((int)0x8004E017),ce.ErrorDetails);
    }

    myHostApp.ShowErrMsgBox(ce.HwndOwner,ce.Style,msg,ce.IsWarning);
  }
  /// <summary>
  /// ProgressManager is created first, and the init steps run in a fixed order. The first step that
  /// throws is reported through ErrMsg, and the steps after it are not run.
  /// </summary>
  public virtual void OnLoad(EventArgs args)
  {
    try
    {
      myProgMan = new ProgressManager(this);
      InitDeviceInfo();
	    InitImageLists();
      InitMainMenu();
      InitToolTip();
      InitMainToolBar();
      InitStatusBar();
      InitControls();
      InitRefreshTimer();
    }
    catch(Exception e)
    {
      ErrMsg(e);
    }
  }

  protected virtual void QueueProgmanEvent(object worker)
  {
    myHostApp.QueueProgmanEvent(worker);
  }

  public virtual void InitToolBarImageList()
  {
	  myToolBarImageList.HILStd = myHILStd;
	  myToolBarImageList.HILHot = myHILHot;
	  myToolBarImageList.HILDis = myHILDis;
  }

  /// <summary>
  /// Only acts while a capture is running. If the user answers Yes, the close is cancelled and the
  /// app stays open. Otherwise a batch capture is cancelled and advanced, or a manual one is
  /// stopped. The close is then cancelled for now, and HandleReadyToClose calls ReadyToClose once
  /// CaptureComplete fires. If neither kind of capture is running, the handler field is cleared and
  /// the close goes ahead.
  /// </summary>
  public virtual void OnClosing(System.ComponentModel.CancelEventArgs args)
  {
    if(CaptureInProgress)
    {
      DialogResult res = PromptCaptureInProgress();
      if(DialogResult.Yes==res)
      {
        args.Cancel = true;
        return;
      }
      // The null check attaches the handler only once, even when closing is tried several times.
      if(null==myReadyToCloseHandler)
      {
        myReadyToCloseHandler = new EventHandler(HandleReadyToClose);
        CaptureComplete += myReadyToCloseHandler;
      }
      if(BatchCaptureInProgress)
      {
        CurrentCaptureClip.CaptureStatus = CaptureStatus.Canceled;
        CurrentBatchCaptureWorker.ProgressBatchCapture();
      }
      else if(ManualCaptureInProgress)
        HandleStopCapture(this,EventArgs.Empty);
      else
      myReadyToCloseHandler = null;
      if(myReadyToCloseHandler!=null)
      {
        args.Cancel = true;
        return;
      }
	}
  }
  /// <summary>
  /// Clearing the field before calling ReadyToClose makes it run at most once per deferred close,
  /// even if CaptureComplete fires again later.
  /// </summary>
  private void HandleReadyToClose(object sender, EventArgs args)
  {
    if(null!=myReadyToCloseHandler)
    {
      myReadyToCloseHandler = null;
      ReadyToClose();
    }
  }
  protected virtual void ReadyToClose()
  {
  }
  public virtual void OnClosed(EventArgs args)
  {
    // Each shutdown step has its own try block, so one failure does not skip the rest. The steps
    // are: release the locker, unload the device, save the layout and device choice, and stop the
    // timer.
    try
    {
      if(null!=myDeactivationModLocker)
      {
        myDeactivationModLocker.Dispose();
        myDeactivationModLocker = null;
      }
    }
    catch(System.Exception) {}

    try
    {
      EnterDeviceState(DeviceState.Unloaded);
    }
    catch(Exception){}
    try
    {
      if(myShowClipPanel && null!=RightPanel)
      {
        CapSet.ClipPanelWidth = RightPanel.Width;
        CapSet.SelectedClipPanelTabIndex = myTabControl.SelectedIndex;
      }

      // No selected device is stored as Guid.Empty, and no sub device is stored as 0.
      if(null==mySelectedDevice)
        CapSet.SelectedDeviceID = Guid.Empty;
      else
        CapSet.SelectedDeviceID = mySelectedDevice.DeviceID;

      if(null==mySelectedSubDevice)
        CapSet.PreferredSubDeviceID = 0;
      else
        CapSet.PreferredSubDeviceID = mySelectedSubDevice.SubDeviceID;

      SaveSettings();
    }
    catch(System.Exception)
    {
    }
    try
    {
      if (myRefreshTimer != null)
      {
        myRefreshTimer.Stop();
        myRefreshTimer.Dispose();
        myRefreshTimer = null;
      }
    }
    catch (System.Exception)
    {
    }
  }
  protected override void Dispose(bool disposing)
  {
    // Set before the teardown below. Each release is guarded on its own, so base.Dispose is always
    // reached.
    myDisposed = true;
    try
    {
      if(myProgMan!=null)
      {
        myProgMan.Exit();
        myProgMan = null;
      }
    }
    catch(System.Exception){}
    try
    {
      if(myVideoPanel!=null)
      {
        myVideoPanel.Dispose();
        myVideoPanel = null;
      }
    }
    catch(System.Exception){}
    try
    {
      if(null!=myController)
      {
        ((VideoDeviceCategory)myController).Dispose();
        myController = null;
      }
    }
    catch(System.Exception){}
    base.Dispose(disposing);
  }

  protected class TransportMenuItem:MenuItem
  {
    public readonly DeckCapabilities Capability = DeckCapabilities.Play;
    public readonly DeckMode DeckMode = DeckMode.Unknown;

    public TransportMenuItem(string name, EventHandler handler, DeckMode mode, DeckCapabilities cap)
      : base(name,handler)
    {
      Capability = cap;
      DeckMode = mode;
    }
    /// <summary>
    /// True only when every bit of Capability is present in currentCaps. For example, if Capability
    /// holds bits A and B and currentCaps holds only A, the AND gives A, which is not equal to
    /// Capability, so the result is false.
    /// </summary>
    public bool IsCapable(DeckCapabilities currentCaps)
    {
      return (Capability == (Capability & currentCaps));
    }
  }

  protected class DeviceMenuItem:MenuItem
  {
    public DeviceInfo Device;
    public SubDeviceInfo SubDevice;
    public DeviceMenuItem(DeviceInfo device, SubDeviceInfo subdevice)
    {
      Device = device;
      SubDevice = subdevice;
      // The sub device's text is preferred, then the device's. With both null, the item keeps its
      // default text.
      if(null!=subdevice)
      {
        this.Text = subdevice.ToString();
        return;
      }
      if(null!=device)
      {
        this.Text = device.ToString();
        return;
      }
    }
    /// <summary>
    /// Gives Guid.Empty when no device is attached, which matches how OnClosed stores "no device".
    /// </summary>
    public Guid DeviceID{get{return (null!=Device) ? Device.DeviceID : Guid.Empty;}}
  }


  //
  // Methods
  //

  private void HandleChangeCaptureDirMenuPopup(object sender, EventArgs eventArgs)
  {
    Menu menu = sender as Menu;
    if(null==menu)
      return;
    MenuItem menuItem;
    // The menu is rebuilt each time it pops up, so the Enabled states follow the current
    // selection.
    menu.MenuItems.Clear();
    menuItem = new MenuItem(LRZ("AllClips"),new EventHandler(HandleChangeAllClipCaptureDir));
    menu.MenuItems.Add(menuItem);
    menuItem = new MenuItem(LRZ("SelectedClips"),new EventHandler(HandleChangeSelectedClipCaptureDir));
    menuItem.Enabled = 0<myClipListView.SelectedItems.Count;
    menu.MenuItems.Add(menuItem);
    menuItem = new MenuItem(LRZ("OfflineClips"),new EventHandler(HandleChangeOfflineClipDir));
    menu.MenuItems.Add(menuItem);
  }
  protected void HandleCaptureClipMenuPopup(object sender, EventArgs args)
  {
    Menu menu = sender as Menu;
    if(null==menu)
      return;
    // Capturing listed clips needs both timecode and seeking. Each item also needs clips to act
    // on.
    bool haveControl = IsTimecodeAvailable && CanSeek;
    MenuItem menuItem;
    menu.MenuItems.Clear();
    menuItem = new MenuItem(LRZ("Capture all clips"),new EventHandler(HandleCaptureAllClips));
    menuItem.Enabled = haveControl && 0<myClips.Count;
    menu.MenuItems.Add(menuItem);
    menuItem = new MenuItem(LRZ("Capture selected clips"),new EventHandler(HandleCaptureSelectedClips));
    menuItem.Enabled = haveControl && 0<myClipListView.SelectedItems.Count;
    menu.MenuItems.Add(menuItem);
    menuItem = new MenuItem(LRZ("Capture offline clips"),new EventHandler(HandleCaptureOfflineClips));
    menuItem.Enabled = haveControl && Clip.HasOfflineClips(myClips);
    menu.MenuItems.Add(menuItem);
  }
  protected void HandleRemoveClipMenuPopup(object sender, EventArgs args)
  {
    Menu menu = sender as Menu;
    if(null==menu)
      return;
    MenuItem menuItem;
    menu.MenuItems.Clear();
    menuItem = new MenuItem(LRZ("Remove all clips"),new EventHandler(HandleRemoveAllClips));
    menuItem.Enabled = 0<myClips.Count;
    menu.MenuItems.Add(menuItem);
    menuItem = new MenuItem(LRZ("Remove selected clips"),new EventHandler(HandleRemoveSelectedClips));
    menuItem.Enabled = 0<myClipListView.SelectedItems.Count;
    menu.MenuItems.Add(menuItem);
    menuItem = new MenuItem(LRZ("Remove online clips"),new EventHandler(HandleRemoveOnlineClips));
    menuItem.Enabled = Clip.HasOnlineClips(myClips);
    menu.MenuItems.Add(menuItem);
  }
  /// <summary>
  /// Copies the clip's fields into the edit controls inside a lock from myIgnoreClipEditChanges. It
  /// switches to the edit tab only when asked, then makes the clip CapSet.CaptureClip.
  /// </summary>
  protected void EditClip(Clip clip, bool selectClipEditPage)
  {
    CaptureDir existingCaptureDir;
    using(myIgnoreClipEditChanges.Lock())
    {
      existingCaptureDir = new CaptureDir(this,clip.Dir);
      myCaptureDirCombo.Text = existingCaptureDir.LeafDirName();
      myClipNameBox.Text = clip.ShortName;
      myTapeNameBox.Text = clip.TapeName;
      myCommentBox.Text = clip.Comment;
      myRatingBox.Text = clip.Rating;
      myTimecodeInBox.Value = clip.In;
      myTimecodeOutBox.Value = clip.Out;
      myClipLengthBox.Value = clip.Length;
    }
    if(selectClipEditPage)
    {
      myTabControl.SelectedTab = myClipEditPage;
    }

    CapSet.CaptureClip = clip;
  }
  protected void HandleEditSelectedClip(object sender, EventArgs args)
  {
    // Acts only when exactly one item is selected.
    if(1!=myClipListView.SelectedItems.Count)
      return;
    ClipListViewItem item = (ClipListViewItem) myClipListView.SelectedItems[0];
    Clip clip = item.Clip;
    if(null==clip)
      return;
    EditClip(clip, true);
  }
  /// <summary>
  /// Works on a clone, so the finished clip stays unchanged. If IncrementName succeeds, the renamed
  /// clone is loaded into the editor without switching tabs. Otherwise only the name box is set, to
  /// a localized temporary name.
  /// </summary>
  protected void EditNextClip(Clip clip, ArrayList clips)
  {
    if(null==clip)
      return;
	Clip newClip = (Clip) clip.Clone();
    if(newClip.IncrementName(clips,true))
    {
      EditClip(newClip, false);
	}
    else
    {
      string newName = LRZ("CaptureTemp");
      using(myIgnoreClipEditChanges.Lock())
      {
        myClipNameBox.Text = newName;
      }
    }
  }


  /// <summary>
  /// Clicking the current sort column reverses the direction; clicking a new column starts
  /// ascending. The comparer gets Order because it applies the direction itself.
  /// </summary>
  public void HandleClipListColumnClick(object sender, ColumnClickEventArgs args)
  {
    if(args.Column == myClipListViewItemComparer.SortColumn)
    {
      if (myClipListView.Sorting == System.Windows.Forms.SortOrder.Ascending)
        myClipListView.Sorting = System.Windows.Forms.SortOrder.Descending;
      else 
        myClipListView.Sorting = System.Windows.Forms.SortOrder.Ascending;
    }
    else
    {
      myClipListViewItemComparer.SortColumn = args.Column;
      myClipListView.Sorting = SortOrder.Ascending;
    }
    myClipListViewItemComparer.Order = myClipListView.Sorting;
    myClipListView.Sort();
  }

  /// <summary>
  /// Shows a clip in the list. The name is in the item text, followed in order by status, tape, in,
  /// out, length, rating, comment and path.
  /// </summary>
  protected class ClipListViewItem:ListViewItem
  {
    public readonly Clip Clip;

    public ClipListViewItem(Clip clip)
    {
      this.Clip = clip;
	  Text = clip.ShortName;
      string[] add={ClipStatusToString(clip),
        clip.TapeName,clip.InString,
        clip.OutString,clip.LengthString,
        clip.Rating,clip.Comment,clip.FilePath};
      SubItems.AddRange(add);
      this.Clip.StatusChanged += new ClipEventHandler(HandleClipStatusChanged);
    }

    /// <summary>
    /// An Index below 0 means the item is no longer in a list, so it unsubscribes. Removing a new
    /// delegate works because delegates compare equal by target and method.
    /// </summary>
    protected void HandleClipStatusChanged(object sender, ClipEventArgs args)
    {
      int index = Index;
      if(0>index)
      {
        this.Clip.StatusChanged -= new ClipEventHandler(HandleClipStatusChanged);
        return;
      }
      SubItems[(int) ClipListColIndex.Status].Text = ClipStatusToString(this.Clip);
    }
  }

  /// <summary>
  /// With Order None, every pair compares equal.
  /// </summary>
  protected class ClipListViewItemComparer : IComparer
  {
    public int SortColumn = (int) ClipListColIndex.Name;
    public SortOrder Order = SortOrder.Ascending;

    public int Compare(object x, object y)
    {
      int retVal= 0;
      if(Order == SortOrder.None)
        return retVal;
      ClipListViewItem xItem = (ClipListViewItem) x;
      ClipListViewItem yItem = (ClipListViewItem) y;
      switch((ClipListColIndex) SortColumn)
      {
      case ClipListColIndex.Name:
        retVal = string.Compare(xItem.Text, yItem.Text);
        break;
      // A clip that is capturing ranks as 100 plus its capture status, so a CaptureStatus value of
      // 2 gives 102. Other clips rank by their FileStatus value.
      case ClipListColIndex.Status:
        int xStatus;
        if(xItem.Clip.IsCapturing)
          xStatus = 100 + (int) xItem.Clip.CaptureStatus;
        else
          xStatus = (int) xItem.Clip.FileStatus;
        int yStatus;
        if(yItem.Clip.IsCapturing)
          yStatus = 100 + (int) yItem.Clip.CaptureStatus;
        else
          yStatus = (int) yItem.Clip.FileStatus;

        retVal = xStatus.CompareTo(yStatus);
        break;
      default:
        // The remaining columns compare as text, so timecode and length columns sort by string,
        // not by number.
        retVal = string.Compare(xItem.SubItems[SortColumn].Text, yItem.SubItems[SortColumn].Text);
        break;
      }
      // For descending order, the result is negated.
      if(SortOrder.Descending == Order)
        retVal *= -1;
      return retVal;
    }
  }

  public void HandleTest(object sender, EventArgs args)
  {
    // ArrayList.Clone makes a shallow copy, so the list is separate but the clips are shared.
    PromptReplaceClips((ArrayList) myClips.Clone());
  }
  protected class CaptureDirComboBoxItem
  {
    public readonly CaptureDir Dir;
    public readonly bool IsDefaultDir;

    public CaptureDirComboBoxItem(CaptureDir dir, bool isDefaultDir)
    {
      Dir = dir;
      IsDefaultDir = isDefaultDir;
    }
    public override string ToString()
    {
      // The combo box shows only the directory's leaf name.
      return Dir.LeafDirName();
    }
  }
}
}
