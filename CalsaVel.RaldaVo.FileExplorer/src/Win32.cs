/*
 * Collects shell interop declarations and small file helpers; each helper uses the IsWindows test
 * to choose a Windows path or a managed one. Renames and recycle-bin moves catch every exception
 * and report failure as false instead of throwing.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;

namespace CalsaVel.RaldaVo.FileExplorer
{
    /// <summary>
    /// Shell, image-list and file calls of the explorer. Off Windows the file operations take the plain managed path.
    /// </summary>
    public static class Win32
    {
        /// <summary>
        /// Sequential Unicode layout with inline strings of fixed length (260 and 80 characters),
        /// so the struct has a fixed marshaled size.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [Flags]
        public enum SHGFI : uint
        {
            Icon = 0x000000100,
            DisplayName = 0x000000200,
            TypeName = 0x000000400,
            SysIconIndex = 0x000004000,
            /// <summary>
            /// LargeIcon is zero, so OR-ing it in changes nothing; a large icon is what you get
            /// whenever SmallIcon is not set.
            /// </summary>
            LargeIcon = 0x000000000,
            SmallIcon = 0x000000001,
        }

        [Flags]
        public enum ILD : uint
        {
            NORMAL = 0x00000000,
            TRANSPARENT = 0x00000001,
        }

        public const int SHIL_LARGE = 0x0;
        public const int SHIL_SMALL = 0x1;
        public const int SHIL_EXTRALARGE = 0x2;
        public const int SHIL_JUMBO = 0x4;

        public static readonly Guid IID_ISystemImageList = new Guid("46EB5926-582E-4017-9FDF-E8998DAA0950");

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        /// <summary>
        /// Imported by ordinal rather than by name.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "#727")]
        public static extern int SHGetImageList(int iImageList, ref Guid riid, out IntPtr ppv);

        /// <summary>
        /// The returned icon handle belongs to the caller and must be released with DestroyIcon.
        /// </summary>
        [DllImport("comctl32.dll", SetLastError = true)]
        public static extern IntPtr ImageList_GetIcon(IntPtr himl, int i, ILD flags);

        [DllImport("user32.dll", SetLastError = true)]
        public static extern bool DestroyIcon(IntPtr hIcon);

        private static bool IsWindows
        {
            // Only the NT platform family counts as Windows; every other platform takes the
            // managed branches.
            get { return Environment.OSVersion.Platform == PlatformID.Win32NT; }
        }

        /// <summary>Shows the file or folder in the system's file manager.</summary>
        public static void OpenInExplorer(string path)
        {
            if (IsWindows)
                Process.Start("explorer.exe", "/select,\"" + path + "\"");
            else
                Process.Start(Directory.Exists(path) ? path : Path.GetDirectoryName(path));
        }

        /// <summary>Opens the file with the program the system associates with it.</summary>
        public static void OpenInPlayer(string path)
        {
            // Unlike the rename and delete helpers, this catches nothing, so a failure throws to
            // the caller.
            Process.Start(path);
        }

        /// <summary>Renames a file or folder; false when the rename failed.</summary>
        public static bool RenameFileOrDir(string oldPath, string newPath)
        {
            try
            {
                // Directory.Exists decides between a folder move and a file move. A missing source
                // falls to File.Move, whose exception becomes false.
                if (Directory.Exists(oldPath))
                    Directory.Move(oldPath, newPath);
                else
                    File.Move(oldPath, newPath);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Unicode file-operation block for SHFileOperation; only wFunc, pFrom and fFlags are
        /// filled here.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEOPSTRUCT
        {
            public IntPtr hwnd;
            public uint wFunc;
            public string pFrom;
            public string pTo;
            public ushort fFlags;
            public bool fAnyOperationsAborted;
            public IntPtr hNameMappings;
            public string lpszProgressTitle;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern int SHFileOperation(ref SHFILEOPSTRUCT lpFileOp);

        private const uint FO_DELETE = 0x0003;
        private const ushort FOF_ALLOWUNDO = 0x0040;
        private const ushort FOF_NOCONFIRMATION = 0x0010;

        /// <summary>Moves a file or folder to the recycle bin; off Windows it is deleted. False when that failed.</summary>
        public static bool MoveFileOrDirToRecycleBin(string path)
        {
            try
            {
                if (IsWindows)
                {
                    // pFrom is a list of names ended by an empty entry, hence the two added NULs.
                    // ALLOWUNDO sends the item to the recycle bin, and NOCONFIRMATION suppresses
                    // the prompt.
                    SHFILEOPSTRUCT op = new SHFILEOPSTRUCT { wFunc = FO_DELETE, pFrom = path + "\0\0", fFlags = FOF_ALLOWUNDO | FOF_NOCONFIRMATION };
                    // Success needs both a zero result and no aborted operation.
                    return 0 == SHFileOperation(ref op) && !op.fAnyOperationsAborted;
                }
                // Off Windows nothing goes to a recycle bin: a folder is deleted recursively with
                // its contents, and a file is removed outright.
                if (Directory.Exists(path))
                    Directory.Delete(path, true);
                else
                    File.Delete(path);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
