using System;
using System.Collections.Generic;
using System.Linq;

using CalsaVel.RaldaVo.TextGen.CoreGraphics.NodeLibrary;
using CalsaVel.RaldaVo.TextGen.CoreGraphics.FilterLibrary;
using CalsaVel.RaldaVo.TextGen.CorePrimitives;

namespace CalsaVel.RaldaVo.TextGen.CoreGraphics.Scripting
{
    public class ScriptableTitler
    {
        private Titler titler = null;
        private List<ScriptableTextBlock> blocks = null;

        public delegate void ModifyNotification();
        public event ModifyNotification Modified;

        public ScriptableTitler(Titler titler)
        {
            this.titler = titler;
            this.blocks = new List<ScriptableTextBlock>();

            // add the blocks to the list
            foreach (MetaTextNode block in titler.MetaTextNodes)
            {
                ScriptableTextBlock scriptableBlock = new ScriptableTextBlock(titler, block);
                scriptableBlock.Modified += new ScriptableTextBlock.ModifyNotification(ScriptableBlockModified);
                blocks.Add(scriptableBlock);
            }
        }

        public int BlockCount { get { return blocks.Count; } }

        public ScriptableTextBlock GetBlock(int index)
        {
            return blocks[index];
        }

        /// <summary>
        /// Keeps the wrapper list and titler.MetaTextNodes in step, so the same index is removed
        /// from both; an out-of-range index throws before anything changes.
        /// </summary>
        public void RemoveBlockAt(int index)
        {
            blocks.RemoveAt(index);
            
            // Remove the block from the list of blocks in the playout stack.
            titler.MetaTextNodes.RemoveAt(index);
            // Ok, now we removed the block, but we need to dump the animation timeline stuff containing the block as well
            titler.AnimationTimeline.RowContainer.RemoveRow(titler, "MetaTextNodes." + DataBinding.IndexPropertyString((Type)null, index), /* Remove keys => */ true, /* Use delete key => */ false);
            // Now, the problem is, that when removing an element in the middle of the list 
            // in the MetaTextNodes property, the rest of the elements in the list moves down
            // one index position. So we have to ripple the property indices in the timeline
            titler.AnimationTimeline.RowContainer.RippleIndices("MetaTextNodes", index, -1);

            if (Modified != null)
                Modified();
        }
    
        /// <summary>
        /// Returns the first block whose whole text matches, or null when none does; a null text
        /// throws when case is ignored.
        /// </summary>
        public ScriptableTextBlock FindBlock(string text, bool caseInSensitive)
        {
            if (caseInSensitive)
                text = text.ToLower();
            foreach (ScriptableTextBlock block in this.blocks)
                if (caseInSensitive)
                {
                    if (block.Text.ToLower() == text)
                        return block;
                }
                else
                {
                    if (block.Text == text)
                        return block;
                }
            return null;
        }

        /// <summary>
        /// Forwards any single block's change as a change of the whole titler.
        /// </summary>
        private void ScriptableBlockModified(ScriptableTextBlock block)
        {
            if ( Modified != null)
                Modified();
        }
    }
}
