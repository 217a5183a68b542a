/*
 * Describes display adapters and their video modes, reading them through user32 on Windows and
 * from the Windows Forms screen list on other platforms. DisplayDevices builds the list: on
 * Win32NT it enumerates device indices from 0 until EnumDisplayDevicesW fails, and elsewhere it
 * wraps each Screen. Each DisplayDeviceInfo keeps one DISPLAY_DEVICE record and that device's
 * current DEVMODE, and answers name, state-flag and geometry queries from those two structs. The
 * full mode list is enumerated only the first time Modes is read, and is then cached.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace CalsaVel.Monitor3D
{
    //----------------------------------------------------------------------------
    // DisplayDeviceInfo
    //----------------------------------------------------------------------------
    public class DisplayDeviceInfo
    {
        //------------------------------------------------------------------------
        // Win32 interop
        //------------------------------------------------------------------------
        const uint DISPLAY_DEVICE_ATTACHED_TO_DESKTOP = 0x00000001;
        const uint DISPLAY_DEVICE_MULTI_DRIVER = 0x00000002;
        const uint DISPLAY_DEVICE_PRIMARY_DEVICE = 0x00000004;
        const uint DISPLAY_DEVICE_MIRRORING_DRIVER = 0x00000008;
        const uint DISPLAY_DEVICE_VGA_COMPATIBLE = 0x00000010;
        const uint DISPLAY_DEVICE_REMOVABLE = 0x00000020;
        const uint DISPLAY_DEVICE_MODESPRUNED = 0x08000000;
        const uint DISPLAY_DEVICE_REMOTE = 0x04000000;
        const uint DISPLAY_DEVICE_DISCONNECT = 0x02000000;

        /// <summary>
        /// When passed as the mode number, this makes EnumDisplaySettingsExW return the mode
        /// currently in use rather than an entry from the mode list.
        /// </summary>
        const uint ENUM_CURRENT_SETTINGS = UInt32.MaxValue; // uint32(-1)

        /// <summary>
        /// This is public so that DisplayDevices can run the same enumeration. A zero lpDevice
        /// enumerates adapters rather than the monitors of one adapter.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool EnumDisplayDevicesW(
            IntPtr              lpDevice, 
            uint                iDevNum, 
            ref DISPLAY_DEVICE	lpDisplayDevice, 
            uint                dwFlags);


        [DllImport("user32.dll")]
        private static extern bool EnumDisplaySettingsExW(
             [MarshalAs(UnmanagedType.LPWStr)] string deviceName, 
             uint                iModeNum, 
             ref DEVMODE         lpDevMode,
             uint                dwFlags
             );


        //------------------------------------------------------------------------
        // Public Methodss
        //------------------------------------------------------------------------
        public DisplayDeviceInfo(
            uint                deviceNum
            )
        {
            // An index past the last adapter makes the call return false, and that becomes an
            // exception instead of a half-filled object.
            if (EnumDisplayDevicesW(IntPtr.Zero, deviceNum, ref myDevice, 0) == false)
            {
                throw new ApplicationException("invalid display device number");
            }

            // The return value is ignored, so the constructor succeeds even when no current mode
            // can be read.
            EnumDisplaySettingsExW(myDevice.DeviceName, ENUM_CURRENT_SETTINGS, ref myCurrentDevMode, 0);
        }


        public DisplayDeviceInfo(
            DISPLAY_DEVICE      device
            )
        {
            myDevice = device;
            // DisplayDevices calls this with a record it has already enumerated, so no index check
            // is needed here.
            EnumDisplaySettingsExW(myDevice.DeviceName, ENUM_CURRENT_SETTINGS, ref myCurrentDevMode, 0);
        }                

        /// <summary>
        /// Off Windows: the screen as the managed layer reports it (no refresh rate).
        /// </summary>
        public DisplayDeviceInfo(
            System.Windows.Forms.Screen screen
            )
        {
            // Screen offers no adapter description, so DeviceString repeats the device name.
            // DeviceID and DeviceKey keep their Create() values.
            myDevice.DeviceName = screen.DeviceName;
            myDevice.DeviceString = screen.DeviceName;
            // Only the attached and primary bits are set, so MirroringDriver, Removable and the
            // other flag queries report false for these screens.
            myDevice.StateFlags = DISPLAY_DEVICE_ATTACHED_TO_DESKTOP | (screen.Primary ? DISPLAY_DEVICE_PRIMARY_DEVICE : 0);
            // The position is stored in dmOrientation and dmPaperLength because DesktopBounds
            // reads X and Y from exactly those fields. A screen at (1920, 0), for example, gives
            // DesktopBounds.Left 1920.
            myCurrentDevMode.dmOrientation = screen.Bounds.X;
            myCurrentDevMode.dmPaperLength = screen.Bounds.Y;
            myCurrentDevMode.dmPelsWidth = screen.Bounds.Width;
            myCurrentDevMode.dmPelsHeight = screen.Bounds.Height;
        }

        public List<DEVMODE> Modes
        {
            get
            {                
                // The first read enumerates the modes and caches them. Later reads return the same
                // list even if the display's modes have changed since.
                if (myModes == null)
                {
                    myModes = new List<DEVMODE>();
                    uint iMode = 0;
                    while (true)
                    {
                        DEVMODE devMode = DEVMODE.Create();
                        // Mode indices start at 0, and the first index the API rejects ends the
                        // list. A device with no readable modes therefore yields an empty list,
                        // not null.
                        if (EnumDisplaySettingsExW(myDevice.DeviceName,iMode++,ref devMode,0) == false)
                        {
                            break;
                        }
                        myModes.Add(devMode);
                    }
                }
                return myModes;
            }
        }


        public string DeviceName
        {
            get
            {
                return myDevice.DeviceName;
            }
        }
       
        public string DeviceString
        {
            get
            {
                return myDevice.DeviceString;
            }
        }

        public string DeviceID
        {
            get
            {
                return myDevice.DeviceID;
            }
        }


        public string DeviceKey
        {
            get
            {
                return myDevice.DeviceKey;
            }
        }

        public bool AttachedToDesktop
        {
            get
            {
                // Each flag property tests one bit of StateFlags. For example, StateFlags 0x5
                // reports both AttachedToDesktop and PrimaryDevice.
                return 0 != (myDevice.StateFlags & DISPLAY_DEVICE_ATTACHED_TO_DESKTOP);
            }
        }
        
        public bool MirroringDriver
        {
            get
            {
                return 0 != (myDevice.StateFlags & DISPLAY_DEVICE_MIRRORING_DRIVER);
            }
        }

        public bool ModesPruned
        {
            get
            {
                return 0 != (myDevice.StateFlags & DISPLAY_DEVICE_MODESPRUNED);
            }
        }

        public bool PrimaryDevice
        {
            get
            {
                return 0 != (myDevice.StateFlags & DISPLAY_DEVICE_PRIMARY_DEVICE);
            }
        }

        public bool Removable
        {
            get
            {
                return 0 != (myDevice.StateFlags & DISPLAY_DEVICE_REMOVABLE);
            }
        }

        public bool VgaCompatible
        {
            get
            {
                return 0 != (myDevice.StateFlags & DISPLAY_DEVICE_VGA_COMPATIBLE);
            }
        }

        public Rectangle DesktopBounds
        {
            get
            {
                // Left and top come from the two fields that the Screen constructor fills with the
                // screen position; on the Win32 path they hold whatever EnumDisplaySettingsExW
                // wrote there.
                return new Rectangle(myCurrentDevMode.dmOrientation, myCurrentDevMode.dmPaperLength, myCurrentDevMode.dmPelsWidth, myCurrentDevMode.dmPelsHeight);
            }
        }


        public int Width
        {
            get
            {
                return myCurrentDevMode.dmPelsWidth;
            }
        }

        public int Height
        {
            get
            {
                return myCurrentDevMode.dmPelsHeight;
            }
        }

        public int RefreshRate
        {
            get
            {
                return myCurrentDevMode.dmDisplayFrequency;
            }
        }
        


        //
        // Private members
        //        
        private DISPLAY_DEVICE          myDevice = DISPLAY_DEVICE.Create();
        private DEVMODE					myCurrentDevMode = DEVMODE.Create();
        private List<DEVMODE>           myModes = null;
    }



    //----------------------------------------------------------------------------
    // DisplayDevices
    //----------------------------------------------------------------------------
    public class DisplayDevices : List<DisplayDeviceInfo>
    {
        public DisplayDevices()
        {
            // On any platform other than Win32NT the Screen list is used, so every entry built
            // there reports as attached and never as mirroring.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT)
            {
                foreach (System.Windows.Forms.Screen screen in System.Windows.Forms.Screen.AllScreens)
                {
                    base.Add(new DisplayDeviceInfo(screen));
                }
                return;
            }
            uint iDevice = 0;
            while (true)
            {
                DISPLAY_DEVICE device = DISPLAY_DEVICE.Create();
                // This is the same enumeration the index constructor uses, but here a false return
                // ends the loop instead of throwing. The list stops at the first index the API
                // rejects.
                if (DisplayDeviceInfo.EnumDisplayDevicesW(IntPtr.Zero, iDevice++, ref device, 0) == false)
                {
                    break;
                }
                base.Add(new DisplayDeviceInfo(device));
            }
        }
    }
}
