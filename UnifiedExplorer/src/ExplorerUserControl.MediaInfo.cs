/*
 * Decides which files get media information. Initialize builds a lower-case extension set from the
 * host's comma-separated list, minus a fixed list of excluded types. Create returns a MediaInfo
 * only for paths whose extension is in that set, and null otherwise.
 */
using CalsaVel.RaldaVo.FileExplorer;
using CalsaVel.RaldaVo.MediaInfo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    static class MediaInfoCreator
    {
        public static HashSet<string> SupportedExtensions { get; private set; } = new HashSet<string>();

        public static void Initialize(Vegas vegas)
        {
            vegas.FileUtilities.GetFileExtensions(out string extensions);
            HashSet<string> unsortedExtensions = new HashSet<string>((extensions).ToLower().Split(','));
            unsortedExtensions.Remove(".lnk");
            unsortedExtensions.Remove(".zip");
            unsortedExtensions.Remove(".bak");
            unsortedExtensions.Remove(".veg");
            unsortedExtensions.Remove(".veg_archive");
            unsortedExtensions.Remove(".sfk");

            SupportedExtensions = unsortedExtensions;
        }

        public static CalsaVel.RaldaVo.MediaInfo.MediaInfo Create(string filePath)
        {
            CalsaVel.RaldaVo.MediaInfo.MediaInfo mediaInfo = null;

            // Until Initialize runs the set is empty, so every call returns null. Extensions are
            // compared in lower case, so CLIP.MP4 and clip.mp4 give the same result.
            string extension = Path.GetExtension(filePath).ToLower();
            if (SupportedExtensions.Contains(extension))
            {
                mediaInfo = new CalsaVel.RaldaVo.MediaInfo.MediaInfo(filePath);
            }
            return mediaInfo;
        }
    }
}
