/*
 * Pairs an ID string with a deserialized item and exposes that item's Description read-only.
 */
using CalsaVel.RaldaVo.TextGen.CoreGraphics.NodeLibrary;
using CalsaVel.RaldaVo.TextGen.CoreGraphics;

namespace CalsaVel.RaldaVo.TextGen.OFXInterop
{
    public class LocalMetaTextCollectionItem
    {
        public string ID;
        public MetaTextCollectionItem Item;

        public string Description { get { return Item.Description; } }
    }
}
