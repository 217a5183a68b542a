using System;

namespace Belrinor.Hub.Sdk.SdkInterface
{
    public enum AssetType
    {
        PHOTO,
        VIDEO,
        AUDIO,
        OTHER
    }

    /// <summary>
    /// Which assets a listing shows: only local, only online, those in both places, or all of them.
    /// </summary>
    public enum eAvailability
    {
        LocalOnly,
        OnlineOnly,
        LocalAndOnline,
        All
    }

    /// <summary>
    /// Where an asset is deleted, and what happens to the folders it leaves empty.
    /// </summary>
    public class DeleteOptions
    {
        public enum Action
        {
            DeleteLocal,
            DeleteOnline,
            DeleteAll
        }

        [Flags]
        public enum InnerOptions
        {
            None = 0,
            CleanUpFolders = 1,
            RemoveParentFolders = 2
        }

        public Action DeleteAction { get; set; }

        public InnerOptions Options { get; set; }
    }
}
