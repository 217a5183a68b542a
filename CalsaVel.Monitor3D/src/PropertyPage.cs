/*
 * Property page that edits the 3D monitor settings. It lists the desktop-attached, non-mirroring
 * displays, builds its table layout on the first load, fills the controls from the Settings object
 * passed to SetObject and writes them back on Apply. It also subscribes to that object's
 * notifications, so that changes made elsewhere refresh the controls. Two locks keep the read and
 * write paths from feeding back into each other. An Identify button shows an identifier window on
 * each listed display for three seconds.
 */
using System;
using System.Text;
using CalsaVel.RaldaVo;
using System.Windows.Forms;
using System.Drawing;
using CalsaVel.RaldaVo.ExternalVideoDevice;

namespace CalsaVel.Monitor3D
{
	public class PropertyPage : ManagedPropertyPage, IMessageRecipient
	{
		/// <summary>
		/// One combo entry per usable display. ToString gives the visible text, e.g. "2. 1920 x
		/// 1080 (60)" for the second display kept by FillDisplayCombo.
		/// </summary>
		class ScreenItem
		{
			public string DeviceID;
			public uint DeviceNumber;
			public int Width;
			public int Height;
			public int RefreshRate;

			public override string ToString()
			{
				return String.Format("{0}. {1} x {2} ({3})", DeviceNumber, Width, Height, RefreshRate);
			}
		}



		IVideoDeviceCallback myCallback;
		Settings mySettings;

		/// <summary>
		/// Multiplier applied to every pixel size on the page; it stays 1.0 unless the screen DPI
		/// ratio reaches HiDPI_RES_LIMIT.
		/// </summary>
		float dpiScale = 1.0f;
		/// <summary>
		/// At 120 DPI the ratio is 1.25, which is below this limit, so nothing scales. At 144 DPI
		/// the ratio of 1.5 is kept.
		/// </summary>
		const float HiDPI_RES_LIMIT = 1.37f;

		TableLayoutPanel myLayoutPanel = new TableLayoutPanel();
		/// <summary>
		/// OnLoad can be raised more than once; without this guard the layout panel and its
		/// controls would be added again.
		/// </summary>
		bool myLoaded = false;
		ComboBox myDisplayCombo = new ComboBox();
		/// <summary>
		/// The first primary display and the first non-primary display that FillDisplayCombo keeps.
		/// They serve as fallback selections when the stored DisplayID matches no entry.
		/// </summary>
		ScreenItem myPrimary = null;
		ScreenItem mySecondary = null;
		CheckBox myScaleToFitCheckbox = new CheckBox();
		CheckBox myEnableDeinterlaceCheckbox = new CheckBox();
		CheckBox myAdjustLevelsCheckbox = new CheckBox();
        CheckBox myEnableVSyncCheckbox = new CheckBox();
        CheckBox myEnableHostGLSharingCheckbox = new CheckBox();
        NumericUpDown myBiasBox = new NumericUpDown();

		/// <summary>
		/// Created on the first Identify click. The timer hides its windows three seconds after the
		/// latest click.
		/// </summary>
		DisplayIdentifier myDisplayIdentifier = null;
		Timer myDisplayIdentfierTimer;

		public PropertyPage(IVideoDeviceCallback callback)
		{
			myCallback = callback;

			this.BackColor = Color.White;

			// A null window handle gives a Graphics object for the whole screen, whose vertical
			// DPI is divided by the 96-DPI baseline.
			Graphics graph = Graphics.FromHwnd(IntPtr.Zero);
			if (graph != null)
			{
				dpiScale = (float)graph.DpiY / 96.0f;
				graph.Dispose();

				if (dpiScale < HiDPI_RES_LIMIT)
				{
					dpiScale = 1.0f; // Regular res, do not scale up
				}
			}

			Size size = DefaultPageSize;
            // Only the height is scaled, e.g. 220 becomes 330 at a scale of 1.5; the width stays
            // at DefaultPageSize.
            size.Height = (int)(220.0f * dpiScale);
			this.Size = size;	

			// The combo is filled here, before OnLoad lays it out, so a ReadSettings call made
			// before the page loads can already select an entry.
			FillDisplayCombo();
		}

		string LRZ(string rezName)
		{
			return DeviceModule.LRZ(rezName);
		}



		protected override void OnLoad(EventArgs args)
		{
			if (myLoaded)
			{
				return;
			}
			myLoaded = true;

			base.OnLoad(args);

			myLayoutPanel.Dock = DockStyle.Fill;
            myLayoutPanel.ColumnCount = 2;
            myLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
            myLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            // Two auto-sized rows hold the display label and the combo with its button. The loop
            // then adds RowCount - 2 = 7 fixed rows for five checkboxes, the latency label and the
            // numeric box.
            myLayoutPanel.RowCount = 9;
            myLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));   // Label for display selection
            myLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));   // Display selected
            for (int row = 0; row < myLayoutPanel.RowCount - 2; row++)
            {
                myLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 22 * dpiScale));  // Attributes
            }
			// Lock changes
			myLayoutPanel.GrowStyle = TableLayoutPanelGrowStyle.FixedSize;
			myLayoutPanel.Margin = new System.Windows.Forms.Padding((int)(4 * dpiScale), (int)(8 * dpiScale), (int)(4 * dpiScale), (int)(4 * dpiScale));

			Controls.Add(myLayoutPanel);

            // The label spans both columns. The combo then fills the stretching first column, and
            // the button sits in the auto-sized second one.
            AddLabel(LRZ("DisplayIDLabel"), myLayoutPanel.ColumnCount);

            myDisplayCombo.DropDownStyle = ComboBoxStyle.DropDownList;
            myDisplayCombo.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            myDisplayCombo.SelectedValueChanged += HandlePageDirty;
            myLayoutPanel.Controls.Add(myDisplayCombo);
            myLayoutPanel.SetColumnSpan(myDisplayCombo, 1);

            Button identifyButton = new Button();
            identifyButton.AutoSize = true;
            identifyButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            identifyButton.FlatStyle = FlatStyle.System;
            identifyButton.Text = LRZ("IdentifyDisplaysButton");
            identifyButton.Click += HandleIdentifyDisplays;
            myLayoutPanel.Controls.Add(identifyButton);
            myLayoutPanel.SetColumnSpan(identifyButton, 1);


            AddCheckBox(myScaleToFitCheckbox, LRZ("ScaleToFitCheckbox"));
            AddCheckBox(myEnableDeinterlaceCheckbox, LRZ("EnableDeinterlaceCheckbox"));
            AddCheckBox(myAdjustLevelsCheckbox, LRZ("AdjustLevelsCheckbox"));

            AddCheckBox(myEnableVSyncCheckbox, LRZ("EnableVSyncCheckbox"));
            AddCheckBox(myEnableHostGLSharingCheckbox, LRZ("EnableHostGLSharingCheckbox"));

            // The row of this label is looked up so that the numeric box can be placed after it.
            // With FixedSize growth, the box takes the next free cell.
            Label previewLatencyLabel = AddLabel(LRZ("PreviewLatencyBar"), myLayoutPanel.ColumnCount);

            int rowIndex = myLayoutPanel.GetRow(previewLatencyLabel);
            LoadNumeric(myBiasBox, rowIndex);
        }


        //===================================
        // Controls
        //===================================

        Label AddLabel(string labelText, int colSpan)
        {
            // The top padding, 6 px scaled, moves the text down to line up with the controls
            // beside it.
            Label label = new Label();
            label.AutoSize = true;
            label.Text = labelText;
            label.Padding = new Padding(0, (int)(6 * dpiScale), 0, 0);
            label.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            myLayoutPanel.Controls.Add(label);
            if (1 < colSpan)
            {
                myLayoutPanel.SetColumnSpan(label, colSpan);
            }
            return label;
        }

        /// <summary>
        /// Click is used rather than CheckedChanged because it is raised only by user clicks, not
        /// when ReadSettings sets Checked.
        /// </summary>
        void AddCheckBox(CheckBox box, string label)
        {
            box.AutoSize = false;
            box.Text = label;
            box.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            box.Click += HandlePageDirty;
            box.Margin = new Padding((int)(4 * dpiScale), 0, 0, 0);
            box.Padding = new Padding(0, 0, 0, 0);
            box.FlatStyle = FlatStyle.System;
            myLayoutPanel.Controls.Add(box);
            myLayoutPanel.SetColumnSpan(box, myLayoutPanel.ColumnCount);
        }

        /// <summary>
        /// The box accepts 0 to 12. UpdateNumericU assigns the stored LatencyBias directly, so the
        /// stored value must lie in that range.
        /// </summary>
        void LoadNumeric(NumericUpDown box, int row)
        {
            box.AutoSize = false;
            box.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            box.Margin = new Padding((int)(50 * dpiScale), (int)(4 * dpiScale), 0, 0);
            box.Padding = new Padding(0, 0, 0, 0);
            box.Minimum = 0;
            box.Maximum = 12;
            box.ValueChanged += HandlePageDirty;
            myLayoutPanel.Controls.Add(box);
        }


        //===================================
        // Combo item management
        //===================================

        void FillDisplayCombo()
		{
			// Numbers count only the displays that are kept, starting at 1. A skipped mirroring
			// driver does not use up a number.
			uint nextDeviceNumber = 0;

			DisplayDevices videoDevices = new DisplayDevices();
			foreach (DisplayDeviceInfo device in videoDevices)
			{
				// Only active displays
				if (!device.AttachedToDesktop || device.MirroringDriver)
				{
					continue;
				}
				ScreenItem item = new ScreenItem();
				item.DeviceID = device.DeviceName;
				item.DeviceNumber = ++nextDeviceNumber;
				item.Width = device.Width;
				item.Height = device.Height;
				item.RefreshRate = device.RefreshRate;

				if ((myPrimary == null) && (device.PrimaryDevice == true))
				{
					myPrimary = item;
				}
				if ((mySecondary == null) && (device.PrimaryDevice == false))
				{
					mySecondary = item;
				}
				myDisplayCombo.Items.Add(item);
			}
		}

		/// <summary>
		/// An exact DeviceID match is tried first, then the first secondary display, then the
		/// primary. With the empty default DisplayID, a system with two monitors therefore selects
		/// the secondary one. If neither exists, the current selection is left unchanged.
		/// </summary>
		void UpdateDisplayIDCombo(string deviceID)
		{
			foreach (ScreenItem item in myDisplayCombo.Items)
			{
				if (item.DeviceID == deviceID)
				{
					myDisplayCombo.SelectedItem = item;
					return;
				}
			}
			if (mySecondary != null)
			{
				myDisplayCombo.SelectedItem = mySecondary;
				return;
			}
			if (myPrimary != null)
			{
				myDisplayCombo.SelectedItem = myPrimary;
			}
		}

		/// <summary>
		/// When nothing is selected, an empty string is returned, and WriteSettings stores it as
		/// the DisplayID.
		/// </summary>
		string SelectedDisplayID()
		{
			ScreenItem item = myDisplayCombo.SelectedItem as ScreenItem;
			if (item != null)
			{
				return item.DeviceID;
			}
			return String.Empty;
		}

		/// <summary>
		/// The identifier is built once, from the combo items present at the first click. Each
		/// click shows the windows again and replaces any running timer, so the three seconds
		/// restart from the latest click.
		/// </summary>
		void HandleIdentifyDisplays(object sender, EventArgs args)
		{
			if (myDisplayIdentifier == null)
			{
				myDisplayIdentifier = new DisplayIdentifier();

				foreach (ScreenItem item in myDisplayCombo.Items)
				{
					myDisplayIdentifier.SetAdapterInfo(item.DeviceID, item.DeviceNumber, true);
				}
			}
			// The callback is cast to IHostApplication to get the host window, which is passed to
			// ShowDisplayIDWindows.
			IntPtr hWnd, hWndOwner;
			((IHostApplication)myCallback).GetAppWindow(out hWnd, out hWndOwner);

			myDisplayIdentifier.ShowDisplayIDWindows(hWnd);

			if (myDisplayIdentfierTimer != null)
			{
				myDisplayIdentfierTimer.Stop();
			}
			myDisplayIdentfierTimer = new Timer();
			myDisplayIdentfierTimer.Interval = 3000;

			myDisplayIdentfierTimer.Tick += new EventHandler(HandleHideDisplayIdentifiers);
			myDisplayIdentfierTimer.Start();
		}

		/// <summary>
		/// Both fields are checked for null, so this works with no identifier or timer present and
		/// with null arguments, as when Deactivate calls it.
		/// </summary>
		void HandleHideDisplayIdentifiers(object sender, EventArgs args)
		{
			if (myDisplayIdentfierTimer != null)
			{
				myDisplayIdentfierTimer.Stop();
				myDisplayIdentfierTimer = null;
			}
			if (myDisplayIdentifier != null)
			{
				myDisplayIdentifier.HideDisplayIDWindows();
			}
		}







		/// <summary>
		/// The page stops receiving notifications from the previous settings object before
		/// switching. An object that is not a Settings leaves mySettings null, which makes a later
		/// Apply throw.
		/// </summary>
		public override void SetObject(object punk)
		{
			if (mySettings != null)
			{
				mySettings.EndNotifications(this);
			}
			mySettings = punk as Settings;
			if (mySettings != null)
			{
				mySettings.BeginNotifications(this);
				// ReadSettings runs inside myIgnorePageDirty's lock because its combo and numeric
				// updates raise the events that are wired to HandlePageDirty.
				using (myIgnorePageDirty.Lock())
				{
					ReadSettings(mySettings);
				}
			}
		}
		
		/// <summary>
		/// The values are written before base.Apply runs, so the settings already hold them when
		/// the base class handles the apply.
		/// </summary>
		public override void Apply()
		{
			if (mySettings == null)
			{
				throw new System.ApplicationException("Apply called when mySettings is null");
			}

			WriteSettings(mySettings);

			base.Apply();
		}

		/// <summary>
		/// This lock is held while WriteSettings runs, so that notifications triggered by the
		/// page's own Set calls do not re-read half-written values into the controls.
		/// </summary>
		protected HandlerLock myIgnoreSettingsMsgs = new HandlerLock();

		#region IMessageRecipient Members

		/// <summary>
		/// Every notification, whatever its content, re-reads all values into the controls.
		/// </summary>
		public void ReceiveMessage(IMessage msg)
		{
			if (mySettings == null)
			{
				return;
			}

			if (myIgnoreSettingsMsgs.Locked)
			{
				return;
			}

			ReadSettings(mySettings);
		}

		#endregion



		void HandlePageDirty(object sender, EventArgs args)
		{
			OnPageDirty();
		}



		
		void UpdateNumericU(ISettingsEx settings, NumericUpDown box, string name, UInt32 flags)
		{
			UInt32 value = 0;
			settings.GetUInt32(name, flags, out value);
			box.Value = value;
		}




		/// <summary>
		/// The object is cast to Settings because the plain Get calls return their values directly.
		/// The flags value 1 matches the one Monitor3DSettings uses.
		/// </summary>
		protected void ReadSettings(ISettingsEx settingsEx)
		{
			Settings settings = (Settings)settingsEx;

			UInt32 flags = 1;

			// When the stored ID matches no listed display, the combo falls back to another entry;
			// that entry is saved only on the next Apply.
			UpdateDisplayIDCombo(settings.GetString("DisplayID", flags));

			myScaleToFitCheckbox.Checked = settings.GetBool("ScaleToFit", flags);
			myEnableDeinterlaceCheckbox.Checked = settings.GetBool("EnableDeinterlace", flags);
			myAdjustLevelsCheckbox.Checked = settings.GetBool("AdjustLevels", flags);
            myEnableVSyncCheckbox.Checked = settings.GetBool("EnableVSync", flags);
            myEnableHostGLSharingCheckbox.Checked = settings.GetBool("EnableHostGLSharing", flags);

            UpdateNumericU(settings, myBiasBox, "LatencyBias", flags);
        }

        protected void WriteSettings(ISettingsEx settings)
		{
			using (myIgnoreSettingsMsgs.Lock())
			{
				UInt32 flags = 1;

				settings.SetString("DisplayID", flags, SelectedDisplayID());

				settings.SetBool("ScaleToFit", flags, myScaleToFitCheckbox.Checked);
				settings.SetBool("EnableDeinterlace", flags, myEnableDeinterlaceCheckbox.Checked);
				settings.SetBool("AdjustLevels", flags, myAdjustLevelsCheckbox.Checked);
                settings.SetBool("EnableVSync", flags, myEnableVSyncCheckbox.Checked);
                settings.SetBool("EnableHostGLSharing", flags, myEnableHostGLSharingCheckbox.Checked);

                // The cast from decimal is exact because the box holds whole numbers from 0 to 12.
                settings.SetUInt32("LatencyBias", flags, (UInt32)myBiasBox.Value);
            }
		}


		/// <summary>
		/// Any identifier windows still on screen are hidden when the page is deactivated, instead
		/// of waiting for the timer.
		/// </summary>
		public override void Deactivate()
		{
			HandleHideDisplayIdentifiers(null, null);
			base.Deactivate();
		}
	}
}
