/*
 * Adapts Storyblocks video and audio items to the IStoryblocksItem interface and describes each
 * downloadable format as an IDownloadInfo. On first access, each item flattens its format map into
 * a sorted list and keeps it, so later reads return the same instance. The info objects supply the
 * title the download manager uses to detect duplicates and the expected size it uses for totals
 * and progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using CalsaVel.Vegas.Storyblocks.Request;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    public class VideoDownloadInfo : IDownloadInfo
    {
        public VideoDownloadInfo(string formatKey, string resolutionKey, VideoDownloadFormat videoDownloadFormat)
        {
            FormatKey = formatKey;
            ResolutionKey = resolutionKey;
            VideoDownloadFormat = videoDownloadFormat;
        }

        public VideoDownloadFormat VideoDownloadFormat { get; }
        
        /// <summary>
        /// For example, format key X with resolution 720 gives "X (720p)". The number comes from
        /// the format record, not from ResolutionKey.
        /// </summary>
        public string Title => $"{FormatKey} ({VideoDownloadFormat.Resolution}p)";
        /// <summary>
        /// A missing size becomes 0, which adds nothing to the download manager's total and yields
        /// 0 progress.
        /// </summary>
        public long FileSizeBytes => VideoDownloadFormat.FileSizeBytes ?? 0;
        public string FormatKey { get; }
        public string ResolutionKey { get; }
    }
    
    public class StoryblocksVideoItem : IStoryblocksItem
    {
        public StoryblocksVideoItem(VideoItem videoItem)
        {
            VideoItem = videoItem;
        }
        
        public VideoItem VideoItem { get; }
        public long? ID => VideoItem.ID;
        public string Name => VideoItem.Title;
        public IconType IconType => IconType.VideoItem;
        public string? ThumbnailUrl => VideoItem.ThumbnailUrl;
        public string? PreviewUrl {
            get
            {
                // Picks the second preview when there are two or more, the only one when there is
                // one, and null when the collection is empty or null. Counts 0, 1 and 3 give
                // indexes -1, 0 and 1, taken in the collection's enumeration order.
                var idx = Math.Min(1, (VideoItem.PreviewUrls?.Count ?? 0) - 1);
                if (idx < 0)
                {
                    return null;
                }

                return VideoItem.PreviewUrls.ElementAt(idx).Value;
            }
        }

        private List<IDownloadInfo>? _downloadInfos;

        public List<IDownloadInfo> DownloadInfos
        {
            get
            {
                // Built on first read and cached. The same list object is returned afterwards, so
                // changes made to it persist.
                if (_downloadInfos == null)
                {
                    _downloadInfos = ConvertDownloadInfos();
                }

                return _downloadInfos;
            }
        }

        List<IDownloadInfo> ConvertDownloadInfos()
        {
            List<IDownloadInfo> downloadInfos = new List<IDownloadInfo>();
            // Adds one entry per format and resolution pair of the nested map.
            foreach (var formatKeyValue in VideoItem.DownloadFormats)
            {
                var formatKey = formatKeyValue.Key;
                foreach (var resolutionKeyValue in formatKeyValue.Value)
                {
                    var resolutionKey = resolutionKeyValue.Key;
                    downloadInfos.Add(new VideoDownloadInfo(formatKey, resolutionKey, resolutionKeyValue.Value));
                }
            }
            
            // The casts hold because this list contains only VideoDownloadInfo. It is sorted by
            // format key ascending, then by resolution descending through the negated value; for
            // example (B,720), (A,480), (A,1080) become A 1080, A 480, B 720.
            downloadInfos.Sort((a, b) =>
            {
                    var __a = (VideoDownloadInfo)a;
                    var __b = (VideoDownloadInfo)b;
                    return (__a.FormatKey, -__a.VideoDownloadFormat.Resolution).CompareTo(new(__b.FormatKey, -__b.VideoDownloadFormat.Resolution));
            });
            
            return downloadInfos;
        }
    }

    public class AudioDownloadInfo : IDownloadInfo
    {
        public AudioDownloadInfo(string formatKey, AudioDownloadFormat audioDownloadFormat)
        {
            FormatKey = formatKey;
            AudioDownloadFormat = audioDownloadFormat;
        }

        public AudioDownloadFormat AudioDownloadFormat { get; }

        /// <summary>
        /// A null key becomes an empty title, so the audio sort can still compare it.
        /// </summary>
        public string Title => FormatKey ?? "";
        public long FileSizeBytes => AudioDownloadFormat.FileSizeBytes ?? 0;
        public string FormatKey { get; }
    }
    
    public class StoryblocksAudioItem : IStoryblocksItem
    {
        public StoryblocksAudioItem(AudioItem audioItem)
        {
            AudioItem = audioItem;
        }
        
        public AudioItem AudioItem { get; }
        public long? ID => AudioItem.ID;
        public string Name => AudioItem.Title;
        public IconType IconType => IconType.AudioItem;
        public string? ThumbnailUrl => AudioItem.ThumbnailUrl;
        public string? PreviewUrl => AudioItem.PreviewUrl;

        private List<IDownloadInfo>? _downloadInfos;

        public List<IDownloadInfo> DownloadInfos
        {
            get
            {
                if (_downloadInfos == null)
                {
                    _downloadInfos = ConvertDownloadInfos();
                }

                return _downloadInfos;
            }
        }

        List<IDownloadInfo> ConvertDownloadInfos()
        {
            List<IDownloadInfo> downloadInfos = new List<IDownloadInfo>();
            foreach (var formatKeyValue in AudioItem.DownloadFormats)
            {
                var formatKey = formatKeyValue.Key;
                // Adds one entry per audio format key; they are then sorted by title, which equals
                // the key.
                downloadInfos.Add(new AudioDownloadInfo(formatKey, formatKeyValue.Value));
            }
            
            downloadInfos.Sort((a, b) =>
            {
                return a.Title.CompareTo(b.Title);
            });
            
            return downloadInfos;
        }
    }
}
