/*
 * A WinForms control that lets the user pick a video device from a category and, for super
 * devices, one of its sub-devices, and hosts the chosen device's COM property page in a panel.
 * OnLoad builds the layout and then calls RefreshDevicePage, which always runs in a fixed order:
 * device combo, sub-device combo (which reads the device combo's selection), property page,
 * Defaults button. Combo refills run under a HandlerLock so the selection handlers ignore
 * programmatic changes; user picks update SelectedDevice or SelectedSubDevice, rebuild the page
 * and raise the matching event. The control also acts as the page's site, forwarding dirty notices
 * as PageDirtyEvent, and ApplyProperties writes the page's edits back to the device.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.Tools;
using CalsaVel.RaldaVo.ExternalVideoDevice;

namespace CalsaVel.Capture.Controls {
  public class VideoDeviceSelector : System.Windows.Forms.UserControl, CalsaVel.RaldaVo.IPropertyPageSite {
    /// <summary>
    /// Starts at -1 only until the constructor overwrites it with the given mode.
    /// </summary>
    private DeviceMode myDeviceMode=(DeviceMode)(-1);
    private VideoDeviceCategory myCategory=null;
    private IHostApplication myHostApp=null;
    public DeviceInfo SelectedDevice=null;
    public SubDeviceInfo SelectedSubDevice=null;

    protected bool myIsLoaded=false;

    protected bool myDevicePropertyPageIsActive=false;
    protected IPropertyPage myDevicePage=null;
    protected ISettings myDeviceSettings=null;

    protected DeviceInfoEventHandler myDeviceAvailableHandler=null;
    protected DeviceInfoEventHandler myDeviceUnavailableHandler=null;
    protected DeviceInfoEventHandler mySubDeviceListChangedHandler=null;

    public VideoDeviceSelector(DeviceMode mode,VideoDeviceCategory category) {
      myDeviceMode=mode;
      myCategory=category;
      // Subscribing here, before OnLoad, is harmless because the category handlers call
      // RefreshDevicePage, which returns early until myIsLoaded is set.
      this.AddDeviceChangeEvents();
    }

    protected override void Dispose(bool disposing) {
      // The page is torn down first, and events are removed before myCategory is cleared, because
      // RemoveDeviceChangeEvents returns early when the category is null and would leave the
      // handlers attached.
      this.DeactivatePropertyPage();

      // Clear ref to HostApp
      if(myHostApp!=null) {
        myHostApp=null;
      }

      if(myCategory!=null) {
        this.RemoveDeviceChangeEvents();
        myCategory=null;
      }

      this.SelectedDevice=null;

      base.Dispose(disposing);
    }

    //
    // IPropertyPageSite
    //

    public int OnStatusChange(PROPPAGESTATUS status) {
      // Only DIRTY is forwarded; every other status is ignored and still answered with 0.
      if(status==PROPPAGESTATUS.DIRTY) {
        this.OnPageDirty(EventArgs.Empty);
      }
      return 0;
    }

    public int GetLocaleID(out IntPtr lcid) {
      // Return the UI language
      lcid=(IntPtr)CultureInfo.CurrentUICulture.LCID;
      return 0;
    }

    public int GetPageContainer(out object unknown) {
      // Return null to indicate that no container exists.
      unknown=null;
      // Reports failure along with a null container so the page does not try to use one.
      return -1;
    }

    public int TranslateAccelerator([In] IntPtr msg) {
      // Return S_OK if Host wants to handle the keystroke.
      // Return S_FALSE if the property page wants to handle the keystroke.
      return 0;
    }

    public DeviceModeFlags ModeFlags {
      get {
        // Turns the mode's ordinal into a single bit flag, e.g. a mode with value 2 gives 1<<2 =
        // 4.
        return (DeviceModeFlags)(1<<(int)myDeviceMode);
      }

    }

    // Localize a resource string
    private string LRZ(string rezName) {
      return RC.LRZ(rezName);
    }

    // Create and initialize controls
    protected override void OnLoad(EventArgs args) {
      base.OnLoad(args);

      VerticalPacker packer1=new VerticalPacker(this);
      packer1.Margin=6;
      packer1.PadY=4;
      packer1.FillWidth=true;


      // ComboBox
      Panel panel1=new Panel();
      panel1.Height=60;
      panel1.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
      packer1.Pack(panel1);
      GridPacker gridPack1=new GridPacker(panel1);
      gridPack1.Pad=2;


      Label deviceLabel=new Label();
      deviceLabel.Text=LRZ("lblDeviceType");
      deviceLabel.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;

      Label subDeviceLabel=new Label();
      subDeviceLabel.Text=LRZ("lblDevice");
      subDeviceLabel.TextAlign=System.Drawing.ContentAlignment.MiddleLeft;

      // compute label width
      int labelWidth=72;
      using(System.Drawing.Graphics g=deviceLabel.CreateGraphics()) {
        string[] labelTexts=new string[]{deviceLabel.Text,subDeviceLabel.Text};
        labelWidth=StringHelpers.MaxStringWidth(labelTexts,g,deviceLabel.Font,labelWidth);
      }
      // Eight pixels of padding are added to the width measured from both label texts, and the
      // result becomes the first grid column's width.
      labelWidth+=8;
      gridPack1.SetColWidths(new int[]{labelWidth,0});

      // Device combo
      myDeviceComboBox.DropDownStyle=ComboBoxStyle.DropDownList;
      myDeviceComboBox.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
      myDeviceComboBox.SelectedIndexChanged+=new EventHandler(this.HandleSelectedDeviceChanged);

      gridPack1.Pack(deviceLabel,myDeviceComboBox);

      // SubDevice combo
      mySubDeviceComboBox.DropDownStyle=ComboBoxStyle.DropDownList;
      mySubDeviceComboBox.Anchor=AnchorStyles.Top|AnchorStyles.Left|AnchorStyles.Right;
      mySubDeviceComboBox.SelectedIndexChanged+=new EventHandler(this.HandleSelectedSubDeviceChanged);

      gridPack1.Pack(subDeviceLabel,mySubDeviceComboBox);


      // Container for Device property page
      myDevicePropertyPagePanel.BorderStyle=System.Windows.Forms.BorderStyle.FixedSingle;
      myDevicePropertyPagePanel.Anchor=AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
      // Set before the property page panel is packed so that panel takes the remaining height.
      packer1.FillHeight=true;

      if(this.ShowDefaultButton) {
        DialogButtonPacker packer2=new DialogButtonPacker(this);
        myDefaultButton.Text=LRZ("btnDeviceDefaults");
        myDefaultButton.FlatStyle=FlatStyle.System;
        myDefaultButton.Width=ControlHelpers.PreferredWidth(myDefaultButton);
        myDefaultButton.Anchor=AnchorStyles.Bottom|AnchorStyles.Right;
        myDefaultButton.Click+=new EventHandler(this.HandleDefaultButtonClick);

        // The bottom margin is grown by the button's height plus the button packer's margins
        // before the panel is packed, so the stretched panel leaves room for the button below it.
        packer1.BottomMargin+=myDefaultButton.Height+packer2.TopMargin+packer2.BottomMargin;

        packer1.Pack(myDevicePropertyPagePanel);

        packer2.Pack(myDefaultButton);
      } else {
        packer1.Pack(myDevicePropertyPagePanel);
      }



      // initialisation done
      myIsLoaded=true;

      // Set contents of controls
      this.RefreshDevicePage();
    }

    //
    // HostApp interfaces
    //

    public void RefreshDevicePage() {
      // Before OnLoad the controls are not laid out; device events arriving in that window are
      // dropped, and OnLoad makes the first real refresh.
      if(!myIsLoaded) {
        return;
      }

      // Update device combo
      this.RefillDeviceCombo();

      // Update sub device combo
      this.RefillSubDeviceCombo();

      // Load the device property page
      this.RefreshDevicePropertyPage();

      // Enable or disable the Defaults button
      this.RefreshDefaultButton();
    }

    /// <summary>
    /// While a Lock() scope is open the selection handlers see Locked and return, so clearing and
    /// refilling the combos neither changes the selected fields nor raises events.
    /// </summary>
    private HandlerLock myIgnoreDeviceChanges=new HandlerLock();
    private void RefillDeviceCombo() {
      using(myIgnoreDeviceChanges.Lock()) {
        myDeviceComboBox.Items.Clear();
  
        myDeviceComboBox.Items.Add(string.Format("<{0}>",LRZ("none")));
  
        int selectedIndex=0;
        foreach(DeviceInfo di in myCategory.Devices) {
          int tryIndex=myDeviceComboBox.Items.Add(di);
          // Matching is by DeviceID rather than by reference, so a fresh DeviceInfo with the same
          // ID is still reselected; if several match, the last one wins.
          if(this.SelectedDevice!=null && this.SelectedDevice.DeviceID==di.DeviceID) {
            selectedIndex=tryIndex;
          }
        }
  
        myDeviceComboBox.SelectedIndex=selectedIndex;
      }
    }

    private void RefillSubDeviceCombo() {
      using(myIgnoreDeviceChanges.Lock()) {
        mySubDeviceComboBox.Items.Clear();
  
        DeviceInfo di=myDeviceComboBox.SelectedItem as DeviceInfo;
        if(di==null) {
          mySubDeviceComboBox.Enabled=false;
          return;
        }
  
        if(!di.IsSuperDevice) {
          mySubDeviceComboBox.Enabled=false;
          return;
        }
  
        System.Collections.ArrayList subDevices=di.SubDevices;
        if(subDevices.Count==0) {
          mySubDeviceComboBox.Enabled=false;
          return;
        }
  
        mySubDeviceComboBox.Enabled=true;
  
        // With no sub-device chosen yet, the device's own SubDevice becomes the default; an
        // existing choice is kept, and if it equals no entry, index 0 is selected.
        if(this.SelectedSubDevice==null) {
          this.SelectedSubDevice=di.SubDevice;
        }
  
        int selectedIndex=0;
        foreach(SubDeviceInfo sdi in subDevices) {
          int tryIndex=mySubDeviceComboBox.Items.Add(sdi);
          if(this.SelectedSubDevice!=null && this.SelectedSubDevice.Equals(sdi)) {
            selectedIndex=tryIndex;
          }
        }
  
        mySubDeviceComboBox.SelectedIndex=selectedIndex;
      }
    }

    // Create property page for device (if available)
    private void RefreshDevicePropertyPage() {
      // Clear existing container controls and property pages
      //
      myDevicePropertyPagePanel.Controls.Clear();

      string message=null;
      // A page that is already active is left as it is; only a missing device, an unavailable
      // device or a failed activation produces a message.
      if(this.SelectedDevice==null) {
        message=LRZ("msgNoDevice");
      } else if(!this.SelectedDevice.IsAvailable) {
        message=LRZ("msgDeviceNotAvailable");
      } else if(!myDevicePropertyPageIsActive) {
        try {
          this.ActivatePropertyPage();
          myDevicePropertyPageIsActive=true;
        } catch(Exception) {
          myDevicePropertyPageIsActive=false;
          message=LRZ("msgNoDeviceProperties");
        }
      }

      if(message!=null) {
        // Every message path resets the page state and fills the panel with one centered label
        // anchored on all sides so it follows the panel's size.
        myDevicePropertyPageIsActive=false;
        this.DeactivatePropertyPage();
        myDevicePropertyPagePanel.Controls.Clear();

        Label label=new Label();
        label.Text=message;
        label.Bounds=myDevicePropertyPagePanel.ClientRectangle;
        label.Anchor=AnchorStyles.Top|AnchorStyles.Bottom|AnchorStyles.Left|AnchorStyles.Right;
        label.TextAlign=System.Drawing.ContentAlignment.MiddleCenter;

        myDevicePropertyPagePanel.Controls.Add(label);
      }
    }

    // Enable or disable the Defaults button
    public bool ShowDefaultButton=true;
    /// <summary>
    /// ShowDefaultButton is read in OnLoad, so it only affects layout if set before the control
    /// loads; when false, the button is never packed and this does nothing.
    /// </summary>
    protected void RefreshDefaultButton() {
      if(this.ShowDefaultButton) {
        if(this.SelectedDevice!=null && this.SelectedDevice.IsAvailable) {
          myDefaultButton.Enabled=true;
        } else {
          myDefaultButton.Enabled=false;
        }
      }
    }



    ComboBox myDeviceComboBox=new ComboBox();
    ComboBox mySubDeviceComboBox=new ComboBox();
    Panel myDevicePropertyPagePanel=new Panel();
    Button myDefaultButton=new Button();

    /// <summary>
    /// Uses only the first page the device offers and throws when there are none; the page and
    /// settings are stored only after Activate succeeds, so a failure leaves myDevicePage null.
    /// </summary>
    protected void ActivatePropertyPage() {
      IntPtr pUnknown=IntPtr.Zero;
      try {
        // Create the property page object
        ObjectList objList1=new ObjectList();
        // Dereferences SelectedDevice, so callers must have checked that it is non-null and
        // available.
        SelectedDevice.device.GetPropPages(myDeviceMode,objList1);
        if(0>=objList1.Count) {
          throw new System.ApplicationException("No property pages");
        }
        IPropertyPage propPage1=(IPropertyPage)objList1[0];

        // Get the settings object
        ISettings settings1=null;
        SelectedDevice.device.GetProps(this.ModeFlags,out settings1);

        // Get an IUnknown reference to the property set object
        pUnknown=Marshal.GetComInterfaceForObject(settings1,typeof(ISettings));

        // Pass device object to the property page
        propPage1.SetPageSite(this);
        propPage1.SetObjects(1,new IntPtr[] {pUnknown});

        // Have the property page create itself and initialize
        RECT rect=new RECT();
        rect.Rectangle=myDevicePropertyPagePanel.ClientRectangle;
        propPage1.Activate(myDevicePropertyPagePanel.Handle,ref rect,false);

        // Save references
        myDevicePage=propPage1;
        myDeviceSettings=settings1;
      } finally {
        // The interface pointer taken for SetObjects is released here whether or not activation
        // succeeded.
        if(IntPtr.Zero!=pUnknown) {
          Marshal.Release(pUnknown);
        }
      }
    }

    /// <summary>
    /// Each teardown step has its own try so one failing call does not skip the rest; the order is
    /// detach objects, clear the site, then deactivate.
    /// </summary>
    public void DeactivatePropertyPage() {
      if(myDevicePage!=null) {
        try {
          myDevicePage.SetObjects(0,null);
        } catch(Exception) {
        }
        try {
          myDevicePage.SetPageSite(null);
        } catch(Exception) {
        }
        try {
          myDevicePage.Deactivate();
        } catch(Exception) {
        }
        myDevicePage=null;
      }
      if(myDeviceSettings!=null) {
        myDeviceSettings=null;
      }
    }

    private void HandleSelectedDeviceChanged(object sender,EventArgs args) {
      if(myIgnoreDeviceChanges.Locked) {
        return;
      }

      // If the device changes, make sure the device property page
      // is reloaded.
      if(myDevicePropertyPageIsActive) {
        // The flag is cleared so the following RefreshDevicePropertyPage activates a page for the
        // newly chosen device.
        myDevicePropertyPageIsActive=false;
        this.DeactivatePropertyPage();
      }

      this.SelectedDevice=myDeviceComboBox.SelectedItem as DeviceInfo;

      // Only the sub-device combo is refilled; SelectedSubDevice keeps its previous value.
      this.RefillSubDeviceCombo();
      this.RefreshDevicePropertyPage();
      this.RefreshDefaultButton();

      this.OnSelectedDeviceChanged(args);
    }

    public event System.EventHandler SelectedDeviceChanged;
    protected void OnSelectedDeviceChanged(EventArgs args) {
      if(SelectedDeviceChanged!=null) {
        SelectedDeviceChanged(this,args);
      }
    }

    private void HandleSelectedSubDeviceChanged(object sender,EventArgs args) {
      if(myIgnoreDeviceChanges.Locked) {
        return;
      }

      // The page stays active here, so RefreshDevicePropertyPage does not create a new one, and
      // the Defaults button is not refreshed.
      SelectedSubDevice=mySubDeviceComboBox.SelectedItem as SubDeviceInfo;

      this.RefreshDevicePropertyPage();

      this.OnSelectedSubDeviceChanged(args);
    }

    public event System.EventHandler SelectedSubDeviceChanged;
    protected void OnSelectedSubDeviceChanged(EventArgs args) {
      if(SelectedSubDeviceChanged!=null) {
        SelectedSubDeviceChanged(this,args);
      }
    }

    //
    // Device Change Event Handling
    //

    protected void AddDeviceChangeEvents() {
      // A null category means nothing is subscribed; each stored handler also acts as a guard so
      // repeated calls never subscribe twice.
      if(myCategory==null) {
        return;
      }

      if(myDeviceAvailableHandler==null) {
        myDeviceAvailableHandler=new DeviceInfoEventHandler(this.HandleDeviceAvailable);
        myCategory.DeviceAvailableEvent+=myDeviceAvailableHandler;
      }
      if(myDeviceUnavailableHandler==null) {
        myDeviceUnavailableHandler=new DeviceInfoEventHandler(this.HandleDeviceUnavailable);
        myCategory.DeviceUnavailableEvent+=myDeviceUnavailableHandler;
      }
      if(mySubDeviceListChangedHandler==null) {
        mySubDeviceListChangedHandler=new DeviceInfoEventHandler(this.HandleSubDeviceListChanged);
        myCategory.SubDeviceListChangedEvent+=mySubDeviceListChangedHandler;
      }
    }

    protected void RemoveDeviceChangeEvents() {
      if(myCategory==null) {
        return;
      }

      // The same stored delegate instances are removed, and the fields are nulled so
      // AddDeviceChangeEvents can subscribe again later.
      if(myDeviceAvailableHandler!=null) {
        myCategory.DeviceAvailableEvent-=myDeviceAvailableHandler;
        myDeviceAvailableHandler=null;
      }
      if(myDeviceUnavailableHandler!=null) {
        myCategory.DeviceUnavailableEvent-=myDeviceUnavailableHandler;
        myDeviceUnavailableHandler=null;
      }
      if(mySubDeviceListChangedHandler!=null) {
        myCategory.SubDeviceListChangedEvent-=mySubDeviceListChangedHandler;
        mySubDeviceListChangedHandler=null;
      }
    }

    // Update when device capabilities change
    //
    protected void HandleDeviceAvailable(object sender,DeviceInfoEventArgs args) {
      // Device arrival, removal and sub-device list changes all trigger the same full refresh of
      // combos, page and button.
      this.RefreshDevicePage();
    }

    protected void HandleDeviceUnavailable(object sender,DeviceInfoEventArgs args) {
      this.RefreshDevicePage();
    }

    protected void HandleSubDeviceListChanged(object sender,DeviceInfoEventArgs args) {
      this.RefreshDevicePage();
    }

    //
    // Event handling
    //

    protected void HandleDefaultButtonClick(object sender,EventArgs args) {
      // Works only while a page is active, since myDeviceSettings is set only then; pending page
      // edits are applied first, then SetDefaults resets the settings for ModeFlags.
      if(this.SelectedDevice!=null && myDeviceSettings!=null) {
        // Apply settings from device page, if any
        if(myDevicePage!=null) {
          myDevicePage.Apply();
        }

        // Reset device to defaults
        myDeviceSettings.SetDefaults((uint)this.ModeFlags);
      }
    }

    /// <summary>
    /// Writes pending page edits into the settings object and then pushes them to the device; does
    /// nothing if no page is active.
    /// </summary>
    public void ApplyProperties() {
      if(this.SelectedDevice!=null && myDeviceSettings!=null) {
        // Apply settings from device page, if any
        if(myDevicePage!=null) {
          myDevicePage.Apply();
        }

        this.SelectedDevice.device.SetProps(this.ModeFlags,myDeviceSettings);
      }
    }

    /// <summary>
    /// Raises the same event that a DIRTY status from the property page produces.
    /// </summary>
    public void PageDirty() {
      this.OnPageDirty(EventArgs.Empty);
    }

    public event EventHandler PageDirtyEvent;
    protected void OnPageDirty(EventArgs args) {
      if(PageDirtyEvent!=null) {
        PageDirtyEvent(this,args);
      }
    }
  }
}
