using System.Xml.Serialization;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;

using NodeLib = CalsaVel.RaldaVo.TextGen.CoreGraphics.NodeLibrary;
using FilterLib = CalsaVel.RaldaVo.TextGen.CoreGraphics.FilterLibrary;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics
{
	/// <summary>
	/// A collection item encapsulating a block.
	/// </summary>
    public class BlockCollectionItem : CollectionItem, IPostDeserialize
    {
        /// <summary>
        /// Serialized through the Block property below, which allows a null block in the XML.
        /// </summary>
        private Block block;

        /// <summary>
        /// BlockCollectionItem class.
        /// </summary>
        public BlockCollectionItem()
        {
        }

        /// <summary>
        /// Create a new encapsulation of a block with the provided description.
        /// </summary>
        /// <param name="block"></param>
        /// <param name="description"></param>
        public BlockCollectionItem(Block block, string description)
        {
            this.block = block;
            this.Description = description;
        }

        /// <summary>
        /// The inner collection item - a block.
        /// </summary>
        public override object InnerItem
        {
            // Returns the same instance as the Block property.
            get
            {
                return this.block;
            }
        }

        /// <summary>
        /// The block itself.
        /// </summary>
        [XmlElement("block", IsNullable=true)]
        public Block Block
        {
            get
            {
                return this.block;
            }
            set 
            { 
                this.block = value;
            }
        }

        public override object Clone()
        {
            // The copy shares the same Block instance as this item, so changes to the block show
            // in both items; only the item wrapper is new.
            return new BlockCollectionItem(this.block, Description);
        }

        #region IPostDeserialize Members

        /// <summary>
        /// Called after XML loading so the block can finish its own setup; a missing block element
        /// leaves the field null, which is skipped here.
        /// </summary>
        public void PostDeserialize()
        {
            if (this.block != null)
                this.block.PostDeserialize();
        }

        #endregion
    }
}
