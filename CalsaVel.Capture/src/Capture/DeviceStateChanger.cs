/*
 * Loads, unloads, reloads or switches the capture device as a progress manager worker that asks
 * for untimed work on the capture thread. SyncChangeState runs the same steps directly on the
 * calling thread. StatusBegin and StatusEnd tell the Capture app before and after the change.
 * DoWork runs ChangeState, which each subclass overrides. The controller, target device, sub
 * device and target state are read once, in the constructor.
 */
namespace CalsaVel.Capture
{
using System;
using System.Timers;
using System.Xml.Serialization;
using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.ExternalVideoDevice;
public class DeviceStateChanger : IProgressManagerWorker
{
  public DeviceStateChanger(Capture app, DeviceState state)
  {
    myApp = app;
    myController = myApp.Controller;
    myTargetDevice = myApp.SelectedDevice;
    myTargetSubDevice = myApp.SelectedSubDevice;
    myTargetState = state;
  }
  public void GetProgmanWorkerFlags(out ProgmanWorkerFlags flags)
  {
    flags = ProgmanWorkerFlags.UntimedWork
      | ProgmanWorkerFlags.RunOnCaptureThread;
  }
  public void SetCallback(IProgressManagerCallback callback)
  {
    myProgressCallback = callback;
  }
  public void GetProgressText(out string text)
  {
    text = string.Empty;
  }
  public int GetStatusDlog(IntPtr hwndOwner, out IntPtr hwndStatusDlog)
  {
    hwndStatusDlog = IntPtr.Zero;
    return 1;
  }
  public void StatusBegin()
  {
    myApp.OnDeviceStateChanging(myTargetState);
  }
  /// <summary>
  /// Exceptions are swallowed and 0 is returned, so StatusEnd still reports the state change.
  /// </summary>
  public int DoWork()
  {
    try
    {
      ChangeState();
    }
    catch (Exception)
    {
    }
    return 0;
  }
  public int DoGuiCompletion(bool wasCanceled)
  {
    return 0;
  }
  public void StatusUpdate()
  {
  }
  public void StatusEnd(bool wasCanceled)
  {
    myApp.OnDeviceStateChanged(myTargetState);
  }
  public int ShouldKillStatusDlog()
  {
    return 0;
  }
  virtual protected void ChangeState()
  {
    EnterDeviceState(myTargetState);
  }
  /// <summary>
  /// Runs the worker steps in order without the progress manager, with the cancel flag always
  /// false.
  /// </summary>
  public void SyncChangeState()
  {
    StatusBegin();
    DoWork();
    DoGuiCompletion(false);
    StatusEnd(false);
  }
  /// <summary>
  /// Does nothing when there is no controller, when it is disabled, or when it cannot be modified.
  /// Loading also needs a target device and an unloaded controller. Pending settings are pushed
  /// just before Load.
  /// </summary>
  protected void EnterDeviceState(DeviceState state)
  {
    if(null==myController)
      return;
    if(myController.IsDisabled)
      return;
    if(!myController.CanModify)
      return;

    if(DeviceState.Unloaded == state)
    {
      myController.Unload();
    }
    else if(DeviceState.Loaded == state)
    {
      if(null!=myTargetDevice && !myController.IsLoaded)
      {
        RefreshControllerSettings();
        myController.Load();
      }
    }
  }
  /// <summary>
  /// Only stores the values and marks them as pending. They reach the controller at the next load
  /// through RefreshControllerSettings.
  /// </summary>
  public void LoadControllerSettings(CaptureSettings settings)
  {
    myRefreshControllerSettings = true;
    mySimulateDeviceAspectRatio = settings.SimulateDeviceAspectRatio;
    myMaxBufferQueueMemoryLoad = settings.MaxBufferQueueMemoryLoad;
    myEnableSceneDetection = settings.EnableSceneDetection;
  }
  protected void RefreshControllerSettings()
  {
    if(myRefreshControllerSettings)
    {
      // The flag is cleared before the push, so a push that fails is not tried again until new
      // settings are loaded.
      myRefreshControllerSettings = false;
      try
      {
        myController.SimulateDeviceAspectRatio = mySimulateDeviceAspectRatio;
        Message msg = new Message(0x4650485Fu);
        msg.AddDouble("MaxBufferQueueMemoryLoad",myMaxBufferQueueMemoryLoad);
        msg.AddBool("EnableSceneDetection",myEnableSceneDetection);
        myController.CaptureHandlerPrefs = msg;
      }
      catch(System.Exception){}
    }
  }
  protected Capture myApp;
  protected CaptureController myController;
  protected DeviceInfo myTargetDevice;
  protected SubDeviceInfo myTargetSubDevice;
  protected IProgressManagerCallback myProgressCallback;
  protected DeviceState myTargetState;
  protected bool myRefreshControllerSettings = false;
  protected double myMaxBufferQueueMemoryLoad;
  protected bool myEnableSceneDetection;
  protected bool mySimulateDeviceAspectRatio;
}
public class DeviceReloader : DeviceStateChanger
{
  public DeviceReloader(Capture app)
    : base(app,DeviceState.Loaded)
  {
  }
  /// <summary>
  /// Unloads and then loads, so a loaded device is restarted with any pending settings.
  /// </summary>
  override protected void ChangeState()
  {
    EnterDeviceState(DeviceState.Unloaded);
    EnterDeviceState(DeviceState.Loaded);
  }
}
public class DeviceSelecter : DeviceStateChanger
{
  public DeviceSelecter(Capture app)
    : base(app,DeviceState.Loaded)
  {
  }
  override protected void ChangeState()
  {
    EnterDeviceState(DeviceState.Unloaded);

    // The sub device is assigned only when both targets are set and the device is a super device.
    if(null!=myTargetDevice
      && null!=myTargetSubDevice 
      && myTargetDevice.IsSuperDevice)
    {
      myTargetDevice.SubDevice = myTargetSubDevice;
    }
    // SelectDevice is called even with a null target, but loading then happens only when a device
    // is selected.
    myController.SelectDevice(myTargetDevice);

    if(null!=myTargetDevice)
    {
      EnterDeviceState(DeviceState.Loaded);
    }
  }
}
}
