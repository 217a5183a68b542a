using CalsaVel.RaldaVo.TextGen.CorePrimitives;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics
{
    /// <summary>
    /// A block held by a BlockCollectionItem. Only what BlockCollectionItem calls.
    /// </summary>
    public class Block : IPostDeserialize
    {
        public virtual void PostDeserialize()
        {
        }
    }
}
