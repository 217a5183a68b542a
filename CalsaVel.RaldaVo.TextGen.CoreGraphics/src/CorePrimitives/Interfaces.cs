namespace CalsaVel.RaldaVo.TextGen.CorePrimitives
{
    /// <summary>
    /// Called by SerializerCache after an object was read from XML.
    /// </summary>
    public interface IPostDeserialize
    {
        void PostDeserialize();
    }

    /// <summary>
    /// An item of a preset collection; FileSource is the file it was loaded from.
    /// </summary>
    public interface ICollectionItem
    {
        string FileSource { get; set; }
    }

    /// <summary>
    /// A row of keyed values on a timeline.
    /// </summary>
    public interface IRow
    {
        bool LockFirstPointAtOrigin { get; }
        object Interpolate(object from, object to, double t);
        bool IsEquivalent(object value, object other);
    }
}
