/*
 * Holds localized UI strings in static classes, one per area, each resolving its text once through
 * Vegas.LRZ when the class is first used. Each class has a private Localize helper that adds a
 * fixed key prefix. When Localize is called with no argument, CallerMemberName supplies the name
 * of the member being initialized, so that name becomes the last key segment. ExplorerContent
 * mostly passes explicit dotted segments instead, and a few members use another key or none.
 */
#nullable enable
using System.Runtime.CompilerServices;

namespace CalsaVel.Vegas.UnifiedExplorer.Localization;

public static class ExplorerToolbar
{
    /// <summary>
    /// Example: ListViewMenuItem resolves the key
    /// "UnifiedExplorer.ExplorerToolbar.ListViewMenuItem", so renaming a member changes its key.
    /// </summary>
    static string Localize([CallerMemberName] string name = "")
        => Vegas.LRZ($"UnifiedExplorer.ExplorerToolbar.{name}");

    /// <summary>
    /// Get-only auto-properties are set once by the static initializer, so their values are fixed
    /// after the class is first used.
    /// </summary>
    public static string ListViewMenuItem { get; }
        = Localize();

    public static string DetailsViewMenuItem { get; }
        = Localize();

    public static string ThumbViewMenuItem { get; }
        = Localize();

    public static string Ascending { get; }
        = Localize();

    public static string Descending { get; }
        = Localize();

    public static string ShowAll { get; }
        = Localize();

    /// <summary>
    /// SortBy follows the same rule, giving a key that ends in ".SortBy".
    /// </summary>
    public static string SortBy { get; }
    = Localize();
}

/// <summary>
/// Members here are public static fields rather than properties, and most pass an explicit segment.
/// Example: HeaderName resolves "UnifiedExplorer.ExplorerContent.Header.Name".
/// </summary>
public static class ExplorerContent
{
    /// <summary>
    /// CallerMemberName fills the parameter only when the argument is omitted; an explicit string
    /// such as "Header.Name" replaces it.
    /// </summary>
    static string Localize([CallerMemberName] string name = "")
        => Vegas.LRZ($"UnifiedExplorer.ExplorerContent.{name}");

    public static string HeaderName
        = Localize("Header.Name");

    public static string HeaderFileType
        = Localize("Header.FileType");

    public static string HeaderActions
        = Localize("Header.Actions");

    public static string HeaderUsed
        = Localize("Header.Used");

    public static string HeaderDate
        = Localize("Header.Date");

    /// <summary>
    /// No argument is passed, so the field's own name is used, giving a key that ends in
    /// ".HeaderPixelCount" rather than a dotted Header segment.
    /// </summary>
    public static string HeaderPixelCount
        = Localize();

    public static string HeaderFileSize
        = Localize("Header.FileSize");

    public static string HeaderDuration
        = Localize("Header.Duration");

    public static string HeaderFileFormat
        = Localize("Header.FileFormat");

    public static string HeaderFrame
        = Localize("Header.Frame");

    public static string HeaderSize
        = Localize("Header.Size");

    public static string HeaderLength
        = Localize("Header.Length");

    public static string HeaderVideoProperties
        = Localize("Header.VideoProperties");

    public static string HeaderAudioProperties
        = Localize("Header.AudioProperties");

    public static string HeaderVideoFormat
        = Localize("Header.VideoFormat");

    public static string HeaderFrameRate
        = Localize("Header.FrameRate");

    public static string HeaderFieldOrder
        = Localize("Header.FieldOrder");

    public static string HeaderDisplayAspectRatio
        = Localize("Header.DisplayAspectRatio");

    public static string HeaderBitRate
        = Localize("Header.BitRate");

    public static string HeaderBitDepth
        = Localize("Header.BitDepth");

    public static string HeaderColorSpace
        = Localize("Header.ColorSpace");

    public static string HeaderChromaSubsampling
        = Localize("Header.ChromaSubsampling");

    public static string HeaderAudioFormat
        = Localize("Header.AudioFormat");

    public static string HeaderAudioChannels
        = Localize("Header.AudioChannels");

    public static string HeaderAudioSampleRate
        = Localize("Header.AudioSampleRate");

    public static string HeaderAudioBitRate
        = Localize("Header.AudioBitRate");
}

public static class Storyblocks
{
    static string Localize([CallerMemberName] string name = "")
        => Vegas.LRZ($"UnifiedExplorer.Storyblocks.{name}");

    /// <summary>
    /// Not looked up: nameof yields the class's own name, which is the same in every language.
    /// </summary>
    public static string Title { get; }
        = nameof(Storyblocks);

    public static string VideoNodeTitle { get; }
        = Localize();

    public static string AudioNodeTitle { get; }
        = Localize();

    public static string DownloadsNodeTitle { get; }
        = Localize();

    public static string VideoSearchPlaceholder { get; }
        = Localize();

    public static string AudioSearchPlaceholder { get; }
        = Localize();

    public static string Downloads { get; }
        = Localize();

    public static string Download { get; }
        = Localize();

    /// <summary>
    /// Uses the shared menu key "UnifiedExplorer.Menu.Play" instead of a key under this class's
    /// prefix.
    /// </summary>
    public static string StartPreview { get; }
        = Vegas.LRZ($"UnifiedExplorer.Menu.Play");

    public static string ChangeDirectory { get; }
        = Localize();

    public static string DownloadStatistics { get; }
        = Localize();

    public static string MoveContentDialogTitle { get; }
        = Localize();

    public static string MoveContentDialogDescription { get; }
        = Localize();

    public static string MoveContentDialogCreationError { get; }
        = Localize();

    public static string MoveContentDialogMaxPathLengthError { get; }
        = Localize();
}

/// <summary>
/// Keys here gain an extra Filters segment, so Resolution4K resolves a key that ends in
/// ".Filters.Resolution4K".
/// </summary>
public static class StoryblocksFilters
{
    static string Localize([CallerMemberName] string name = "")
        => Vegas.LRZ($"UnifiedExplorer.Storyblocks.Filters.{name}");

    public static string ModelRelease { get; }
        = Localize();

    public static string PropertyRelease { get; }
        = Localize();

    public static string UsageRightsAll { get; }
        = Localize();

    public static string UsageRightsCommercial { get; }
        = Localize();

    public static string UsageRightsEditorial { get; }
        = Localize();

    public static string AudioMediaTypeAll { get; }
        = Localize();

    public static string AudioMediaTypeMusic { get; }
        = Localize();

    public static string AudioMediaTypeSoundEffects { get; }
        = Localize();

    public static string VideoMediaTypeFootage { get; }
        = Localize();

    public static string VideoMediaTypeMotionBackgrounds { get; }
        = Localize();

    /// <summary>
    /// Resolution and the four Resolution options each resolve their own key; nothing here links
    /// the heading to its options.
    /// </summary>
    public static string Resolution { get; }
        = Localize();

    public static string ResolutionAll { get; }
        = Localize();

    public static string ResolutionHD { get; }
        = Localize();

    public static string Resolution4K { get; }
        = Localize();

    public static string Resolution8K { get; }
        = Localize();
}
