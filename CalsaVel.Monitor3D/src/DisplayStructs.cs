using System;
using System.Runtime.InteropServices;

namespace CalsaVel.Monitor3D
{
    /// <summary>
    /// Win32 DISPLAY_DEVICEW, filled by EnumDisplayDevicesW.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DISPLAY_DEVICE
    {
        /// <summary>
        /// cb must hold the marshalled size before the call. Create sets it, but a plain new
        /// DISPLAY_DEVICE() leaves it 0.
        /// </summary>
        public int cb;
        /// <summary>
        /// SizeConst counts characters. With CharSet.Unicode each character is two bytes, so this
        /// field is 64 bytes.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string DeviceName;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceString;
        public uint StateFlags;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceID;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
        public string DeviceKey;

        public static DISPLAY_DEVICE Create()
        {
            DISPLAY_DEVICE dd = new DISPLAY_DEVICE();
            // The size comes from this layout, so the field order and the SizeConst values must
            // stay as in the native struct.
            dd.cb = Marshal.SizeOf(typeof(DISPLAY_DEVICE));
            return dd;
        }
    }

    /// <summary>
    /// Win32 DEVMODEW. For display devices dmOrientation/dmPaperSize... overlay dmPosition, so
    /// dmOrientation and dmPaperLength carry the desktop X and Y.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct DEVMODE
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmDeviceName;
        public short dmSpecVersion;
        public short dmDriverVersion;
        /// <summary>
        /// dmSize is set by Create; the API reads it to tell which layout it was given.
        /// </summary>
        public short dmSize;
        public short dmDriverExtra;
        public int dmFields;
        // dmPosition.x overlays dmOrientation and dmPaperSize, dmPosition.y dmPaperLength and
        // dmPaperWidth: each pair is read here as one int.
        public int dmOrientation;
        public int dmPaperLength;
        public int dmDisplayOrientation;
        public int dmDisplayFixedOutput;
        public short dmColor;
        public short dmDuplex;
        public short dmYResolution;
        public short dmTTOption;
        public short dmCollate;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string dmFormName;
        public short dmLogPixels;
        public int dmBitsPerPel;
        public int dmPelsWidth;
        public int dmPelsHeight;
        public int dmDisplayFlags;
        public int dmDisplayFrequency;
        public int dmICMMethod;
        public int dmICMIntent;
        public int dmMediaType;
        public int dmDitherType;
        public int dmReserved1;
        public int dmReserved2;
        public int dmPanningWidth;
        public int dmPanningHeight;

        public static DEVMODE Create()
        {
            DEVMODE dm = new DEVMODE();
            // dmDriverExtra stays 0, so no driver-private bytes follow the struct.
            dm.dmSize = (short)Marshal.SizeOf(typeof(DEVMODE));
            return dm;
        }
    }
}
