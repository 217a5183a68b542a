/*
 * Parses a shortcut file's bytes by hand. It checks the header and skips the optional target ID
 * list. It then follows offsets inside the LinkInfo block to a local base path or a network share
 * name, and appends the common path suffix.
 */
using System;
using System.IO;
using System.Text;

namespace CalsaVel.RaldaVo.FileExplorer
{
    /// <summary>
    /// Reads the target of a shell shortcut (.lnk) from its LinkInfo block (local base path or network share name,
    /// plus the common path suffix). Null when the file holds no such target.
    /// </summary>
    public static class LinkHelper
    {
        private const int HeaderSize = 0x4C;
        private const uint HasLinkTargetIDList = 0x1;
        private const uint HasLinkInfo = 0x2;
        private const uint VolumeIDAndLocalBasePath = 0x1;
        private const uint CommonNetworkRelativeLinkAndPathSuffix = 0x2;

        public static string ResolveShortcut(string shortcutPath)
        {
            byte[] data = File.ReadAllBytes(shortcutPath);
            // The first four bytes must equal the header size itself, which turns away files that
            // are not shortcuts.
            if (data.Length < HeaderSize || BitConverter.ToUInt32(data, 0) != HeaderSize)
                return null;
            uint linkFlags = BitConverter.ToUInt32(data, 0x14);
            int pos = HeaderSize;
            if ((linkFlags & HasLinkTargetIDList) != 0)
                pos += 2 + BitConverter.ToUInt16(data, pos);
            if ((linkFlags & HasLinkInfo) == 0)
                return null;

            int info = pos;
            uint infoFlags = BitConverter.ToUInt32(data, info + 8);
            // LinkInfo offsets are relative to its start: the suffix offset sits at +24, the local
            // base path offset at +16 and the network link offset at +20.
            string suffix = ReadAnsi(data, info + BitConverter.ToInt32(data, info + 24));
            string basePath = null;
            // A local base path wins when both flags are set.
            if ((infoFlags & VolumeIDAndLocalBasePath) != 0)
            {
                basePath = ReadAnsi(data, info + BitConverter.ToInt32(data, info + 16));
            }
            else if ((infoFlags & CommonNetworkRelativeLinkAndPathSuffix) != 0)
            {
                int net = info + BitConverter.ToInt32(data, info + 20);
                basePath = ReadAnsi(data, net + BitConverter.ToInt32(data, net + 8));
            }
            if (basePath == null)
                return null;
            // Base "C:\Docs" with suffix "a.txt" gives "C:\Docs\a.txt". An empty suffix returns
            // the base path alone.
            if (suffix.Length > 0 && !basePath.EndsWith("\\"))
                basePath += "\\";
            return basePath + suffix;
        }

        private static string ReadAnsi(byte[] data, int start)
        {
            int end = start;
            while (end < data.Length && data[end] != 0)
                end++;
            // Bytes run up to the first zero or the end of the array and are decoded with the
            // system's default code page.
            return Encoding.Default.GetString(data, start, end - start);
        }
    }
}
