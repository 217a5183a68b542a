/*
 * Identifies hub containers; the project and media-share containers each have a subfolder variant.
 */
namespace CalsaVel.Vegas.UnifiedExplorer.ExplorerItemImpls
{
    public enum HubContainerId
    {
        Default,
        VEGASProjects,
        VEGASProjectsSubFolder,
        MediaShare,
        MediaShareSubFolder,
        HubRoot,
        VEGASContent
    }
}
