/*
 * Describes a Storyblocks item with a nullable ID, a name, an icon category, thumbnail and preview
 * URLs and its download options, plus enums for icon categories, quality levels and usage rights.
 */
using System.Collections.Generic;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    /// <summary>
    /// Some kind of storyblocks item with a thumbnail
    /// </summary>
    public interface IStoryblocksItem
    {
        long? ID { get; }
        string Name { get; }
        IconType IconType { get; }
        string ThumbnailUrl { get; }
        string PreviewUrl { get; }
        /// <summary>
        /// Each entry is an IDownloadInfo, which carries a title and a size in bytes.
        /// </summary>
        List<IDownloadInfo> DownloadInfos { get; }
    }

    public enum IconType
    {
        Root,
        Video,
        Audio,
        Downloads,
        DownloadsVideo,
        DownloadsAudio,
        VideoItem,
        AudioItem,
        Footage,
        MotionBackground,
        Music,
        SoundEffects
    }

    public enum Quality
    {
        All,
        HD,
        UHD,
        UHD2
    }

    public enum UsageRights
    {
        All,
        Commercial,
        Editorial
    }

}
