/*
 * Builds the local path where a downloaded stock item is saved. The public entry point checks the
 * item's concrete type and hands it to a video or an audio overload. Each overload strips invalid
 * filename characters from the item name, cuts the result to 40 characters and formats a path
 * under the configured content directory. Video paths go into a Video subfolder and add the
 * resolution key, while audio paths go into an Audio subfolder. In both cases the format key
 * becomes the lower-cased extension.
 */
using System;
using System.IO;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    public class FilenameBuilder
    {
        private StoryblocksIntegrationConfig _config = null;

        public FilenameBuilder(StoryblocksIntegrationConfig config)
        {
            _config = config;
        }

        /// <summary>
        /// The video type is tested first, then audio; an item of any other runtime type raises
        /// ArgumentException naming that type.
        /// </summary>
        public string GetTargetFilename(IStoryblocksItem item, IDownloadInfo downloadInfo)
        {
            var videoItem = item as StoryblocksVideoItem;
            if (videoItem != null)
            {
                return GetTargetFilenameImpl(videoItem, downloadInfo);
            }

            var audioItem = item as StoryblocksAudioItem;
            if (audioItem != null)
            {
                return GetTargetFilenameImpl(audioItem, downloadInfo);
            }

            throw new System.ArgumentException(string.Format("Unsupported item type: {0}", item.GetType()));
        }

        private string TitleToFilename(string title)
        {
            foreach (var invalidChar in Path.GetInvalidFileNameChars())
            {
                title = title.Replace(invalidChar.ToString(), "");
            }

            return title;
        }

        private string ShortenBaseName(string baseName)
        {
            // Runs after invalid characters are removed, so the limit applies to the cleaned name;
            // for example, a 55-character cleaned name keeps its first 40 characters.
            if (baseName.Length > 40) return baseName.Substring(0, 40);
            return baseName;
        }

        private string GetTargetFilenameImpl(StoryblocksVideoItem videoItem, IDownloadInfo downloadInfo)
        {
            // The download info must be a VideoDownloadInfo: the as-cast gives null for any other
            // type, and the property reads in the format call below depend on it.
            var videoDownloadInfo = downloadInfo as VideoDownloadInfo;

            var filenameBase = TitleToFilename(videoItem.Name);
            filenameBase = ShortenBaseName(filenameBase);

            // No separator sits between ID and resolution key; for example, name "Sunset: Beach",
            // ID 123, resolution "HD" and format "MP4" give "<dir>\Video\Sunset Beach_123HD.mp4".
            return string.Format("{0}\\Video\\{1}_{2}{3}.{4}",
                _config.VegasContentDir, filenameBase, videoItem.ID, videoDownloadInfo.ResolutionKey, videoDownloadInfo.FormatKey.ToLower());
        }

        private string GetTargetFilenameImpl(StoryblocksAudioItem audioItem, IDownloadInfo downloadInfo)
        {
            var audioDownloadInfo = downloadInfo as AudioDownloadInfo;

            var filenameBase = TitleToFilename(audioItem.Name);
            filenameBase = ShortenBaseName(filenameBase);

            // For example, name "Rain/Loop", ID 42 and format "WAV" give
            // "<dir>\Audio\RainLoop_42.wav".
            return string.Format("{0}\\Audio\\{1}_{2}.{3}",
                _config.VegasContentDir, filenameBase, audioItem.ID, audioDownloadInfo.FormatKey.ToLower());
        }
    }
}
