/*
 * Declares the explorer's node kinds and the WNet constants that ServerEnum passes to Mpr.dll and
 * reads back from NETRESOURCE. The WNet values are marshalled to and from native code unchanged,
 * so they must keep their numbers.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Policy;
using System.Security.Principal;
using System.Windows;
using Microsoft.WindowsAPICodePack.Shell;


namespace CalsaVel.RaldaVo.FileExplorer
{
    #region Enums
    /// <summary>
    /// Members take the values 0, 1, 2 and so on in order, so inserting one shifts the number of
    /// every later member.
    /// </summary>
    public enum FileSystemNodeType { Root, Computer, Favorites, Libraries, RecentLocations, Network, Workgroup, NetworkComputer, 
        Drive, RemovableDrive, CDRomDrive, Directory, File, AudioTrack, AudioDisc,
        // node kinds the unified explorer (035) tells apart
        MyComputerFolder, ThisPC, Recent, NetworkDrive, NetworkShare, LocalDrive, Device, Medium, FavoriteShortcut
    };
    #endregion

    public enum ResourceScope
    {
        RESOURCE_CONNECTED = 0x00000001,
        RESOURCE_GLOBALNET = 0x00000002,
        RESOURCE_REMEMBERED = 0x00000003,
        RESOURCE_RECENT = 0x00000004,
        RESOURCE_CONTEXT = 0x00000005
    }

    public enum ResourceType
    {
        RESOURCETYPE_ANY = 0x00000000,
        RESOURCETYPE_DISK = 0x00000001,
        RESOURCETYPE_PRINT = 0x00000002,
        RESOURCETYPE_RESERVED = 0x00000003,
    }

    public enum ResourceDisplayType
    {
        RESOURCEDISPLAYTYPE_GENERIC = 0x00000000,
        RESOURCEDISPLAYTYPE_DOMAIN = 0x00000001,
        RESOURCEDISPLAYTYPE_SERVER = 0x00000002,
        RESOURCEDISPLAYTYPE_SHARE = 0x00000003,
        RESOURCEDISPLAYTYPE_FILE = 0x00000004,
        RESOURCEDISPLAYTYPE_GROUP = 0x00000005,
        RESOURCEDISPLAYTYPE_NETWORK = 0x00000006,
        /// <summary>
        /// Not a Win32 value: asks EnumerateServers for every display type.
        /// </summary>
        RESOURCEDISPLAYTYPE_ALL = 0x0000FFFF,
    }

    public enum ResourceUsage
    {
        RESOURCEUSAGE_CONNECTABLE = 0x00000001,
        /// <summary>
        /// EnumerateServers tests this bit on each entry to decide whether to recurse into it.
        /// </summary>
        RESOURCEUSAGE_CONTAINER = 0x00000002,
        RESOURCEUSAGE_NOLOCALDEVICE = 0x00000004,
        RESOURCEUSAGE_SIBLING = 0x00000008,
        RESOURCEUSAGE_ATTACHED = 0x00000010,
        /// <summary>
        /// Combines connectable, container and attached: 0x1 | 0x2 | 0x10 = 0x13.
        /// </summary>
        RESOURCEUSAGE_ALL = (RESOURCEUSAGE_CONNECTABLE | RESOURCEUSAGE_CONTAINER | RESOURCEUSAGE_ATTACHED),
    }
}
