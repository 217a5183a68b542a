using Belrinor.Hub.Sdk.SdkInterface;

namespace Belrinor.Hub.Sdk.Model
{
    /// <summary>
    /// Links a collection to a collection set.
    /// </summary>
    public class JoinCollectionAndCollectionSet
    {
        public int CollectionId { get; set; }
        public virtual MxAssetCollection Collection { get; set; }

        public int CollectionSetId { get; set; }
        public virtual MxAssetCollectionSet CollectionSet { get; set; }
    }

    /// <summary>
    /// Links a child collection set to its parent set.
    /// </summary>
    public class JoinCollectionSetAndCollectionSet
    {
        public int ChildCollectionSetId { get; set; }
        public virtual MxAssetCollectionSet ChildCollectionSet { get; set; }

        public int ParentCollectionSetId { get; set; }
        public virtual MxAssetCollectionSet ParentCollectionSet { get; set; }
    }

    /// <summary>
    /// Membership of a hub content item in a hub collection.
    /// </summary>
    public class JoinContentAndCollection
    {
        public int ContentId { get; set; }
        public int CollectionId { get; set; }
    }
}
