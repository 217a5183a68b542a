namespace CalsaVel.RaldaVo.TextGen.CoreGraphics
{
    /// <summary>
    /// A gradient preset in a collection (named by CollectionItem's XmlInclude).
    /// </summary>
    public class GradientCollectionItem : CollectionItem
    {
    }
}
