using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    /// <summary>
    /// Watches WM_DEVICECHANGE through a hidden WPF window and raises events when a volume is
    /// attached or removed.
    /// </summary>
    public class ExplorerDeviceMonitor
    {
        // MSDN references: http://msdn.microsoft.com/en-us/library/aa363480%28v=vs.85%29.aspx
        // http://msdn.microsoft.com/en-us/library/aa363246%28v=vs.85%29.aspx

        // EventArgs
        public event EventHandler<DriveInfo> DeviceArrivalEvent;
        public event EventHandler<DriveInfo> DeviceRemovedEvent;


        // Win messages
        static int WM_DEVICECHANGE = 0x0219;
        static int DBT_DEVICEARRIVAL = 0x8000;
        static int DBT_DEVICEREMOVECOMPLETE = 0x8004;

        /// <summary>
        /// Broadcast message types
        /// </summary>
        [Flags]
        internal enum EDeviceType : uint
        {
            DBT_DEVTYP_OEM = 0x00000000,
            DBT_DEVTYP_DEVNODE = 0x00000001,
            DBT_DEVTYP_VOLUME = 0x00000002,
            DBT_DEVTYP_PORT = 0x00000003,
            DBT_DEVTYP_NET = 0x00000004,
        }


        /// <summary>
        /// DEV_BROADCAST_VOLUME changes
        /// </summary>
        [Flags]
        internal enum EVolumeChangeFlags : ushort
        {
            DBTF_MEDIA = 0x0001,
            DBTF_NET = 0x0002,
        }

        /// <summary>
        /// Helper Windows structure: Alerts applications and device drivers that 
        /// a device or piece of media has been inserted and is now available.
        /// </summary>
        internal struct DEV_BROADCAST_VOLUME
        {
            public uint dbcv_size;       // specifies the size of the structure
            public EDeviceType dbcv_devicetype; // DBT_DEVTYP_VOLUME
            uint dbcv_reserved;          // reserved; do not use
            /// <summary>
            /// Bit n set means drive letter 'A'+n. For example, 0x14 (bits 2 and 4) means C and E.
            /// </summary>
            uint dbcv_unitmask;      // Logical unit mask that identifies one or more logical units.
            public EVolumeChangeFlags dbcv_flags;

            public char[] Drives
            {
                get
                {
                    string drive = "";

                    for (char c = 'A'; c <= 'Z'; c++)
                    {
                        // The shift is done in long, and only bits 0 to 25 are tested.
                        if ((dbcv_unitmask & (1L << (c - 'A'))) != 0)
                        {
                            drive += c;
                        }
                    }
                    return drive.ToCharArray();
                }
            }
        };

        /// <summary>
        /// Helper Windows structure: Alerts applications and device drivers that 
        /// a device or piece of media has been inserted and is now available.
        /// </summary>
        internal struct DEV_BROADCAST_HDR
        {
            public uint dbch_size;
            public EDeviceType dbch_devicetype;
            /// <summary>
            /// The size and device type come first in both structures, so the header can be read
            /// before the code knows which structure lParam points to.
            /// </summary>
            uint dbch_reserved;
        };

        #region "Mostly just some junk to get the WndProc"

        public ExplorerDeviceMonitor()
        {
            RegisterDeviceChangedEvent();
        }

        ~ExplorerDeviceMonitor()
        {
            UnregisterDeviceChangedEvent();
        }

        /// <summary>
        /// Windows hidden window used to watch the system device changes.
        /// </summary>
        private Window _hiddenWindow;

        /// <summary>
        /// Create and open the hidden window
        /// </summary>
        private void CreateHiddenWindow()
        {
            _hiddenWindow = new Window();
            _hiddenWindow.Width = 0;
            _hiddenWindow.Height = 0;
            // Showing the window creates its HWND, which is needed to hook messages. Hiding it
            // right away keeps it off screen.
            _hiddenWindow.Show();
            _hiddenWindow.Hide();
        }

        /// <summary>
        /// Delegate attach to hidden window to monitor the incoming messages
        /// </summary>
        /// <param name="hWnd">Windows Handle</param>
        /// <param name="msg">Windows Message code</param>
        /// <param name="wParam">WParam</param>
        /// <param name="lParam">LParam</param>
        /// <param name="handled">Handled message</param>
        /// <returns>Returns the message identifier</returns>
        private IntPtr WndProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            // Method WM_DEVICECHANGE (wParam: http://msdn.microsoft.com/en-us/library/aa363204%28v=vs.85%29.aspx)
            if (msg == WM_DEVICECHANGE)
            {
                AdvancedDebugOutput.DebugLog(AdvancedDebugOutput.DebugType.FileSystemWatcher, "WM_DEVICECHANGE ");

                // Other device-change codes are ignored. Only arrival and removal complete are
                // turned into events.
                if ((wParam.ToInt32() == DBT_DEVICEARRIVAL) || (wParam.ToInt32() == DBT_DEVICEREMOVECOMPLETE))
                {
                    // If something has been inserted or removed look for a drive inserted
                    if (((DEV_BROADCAST_HDR)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_HDR))).dbch_devicetype == EDeviceType.DBT_DEVTYP_VOLUME)
                    {
                        DEV_BROADCAST_VOLUME broadcastVolume = (DEV_BROADCAST_VOLUME)Marshal.PtrToStructure(lParam, typeof(DEV_BROADCAST_VOLUME));

                        if (broadcastVolume.Drives.Length > 0)
                        {
                            // When the mask holds several drives, only the lowest letter is
                            // reported.
                            DriveInfo driveInfo = new DriveInfo(broadcastVolume.Drives[0].ToString());

                            if (wParam.ToInt32() == DBT_DEVICEARRIVAL)
                            {
                                DeviceArrivalEvent?.Invoke(this, driveInfo);
                            }
                            else if (wParam.ToInt32() == DBT_DEVICEREMOVECOMPLETE)
                            {
                                DeviceRemovedEvent?.Invoke(this, driveInfo);
                            }
                        }
                    }
                }
            }

            // The message is left unhandled so other hooks and the default procedure still see it.
            handled = false;
            return IntPtr.Zero;
        }

        /// <summary>
        /// Delegate attaches to hidden window
        /// </summary>
        private void RegisterDeviceChangedEvent()
        {
            CreateHiddenWindow();

            // http://msdn.microsoft.com/en-us/library/system.windows.interop.windowinterophelper.aspx
            WindowInteropHelper ownerInteropHelper = new WindowInteropHelper(_hiddenWindow);
            IntPtr ownerHwnd = ownerInteropHelper.Handle;

            HwndSource src = HwndSource.FromHwnd(ownerHwnd);
            src.AddHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// Detach the delegate
        /// </summary>
        private void UnregisterDeviceChangedEvent()
        {
            // This only drops the reference. The hook added in RegisterDeviceChangedEvent stays
            // attached to the window.
            _hiddenWindow = null;
        }
        #endregion
    }
}
