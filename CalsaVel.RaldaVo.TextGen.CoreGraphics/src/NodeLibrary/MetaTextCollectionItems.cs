namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.NodeLibrary
{
    /// <summary>
    /// A text effect preset in a collection (named by CollectionItem's XmlInclude).
    /// </summary>
    public class MetaTextEffect : CollectionItem
    {
    }

    /// <summary>
    /// A title preset: the items of the OFX interop's LocalMetaTextCollection.
    /// </summary>
    public class MetaTextCollectionItem : CollectionItem
    {
    }
}
