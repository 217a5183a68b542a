/*
 * Estimates list item sizes from the title text, measured with a GDI+ Graphics for the screen in
 * the given font, plus fixed padding. Items that are not ExplorerItem get 40 by 24.
 */
using System;
using System.Drawing;
using System.Linq;
using DGU = WpfToolkit.Controls;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    class ListViewItemSizeProvider : DGU.IItemSizeProvider
    {
        Graphics gr = Graphics.FromHwnd(IntPtr.Zero);

        Font font;

        public ListViewItemSizeProvider(Font font)
        {
            this.font = font;
        }

        public System.Windows.Size GetSizeForItem(object item)
        {
            SizeF result = new SizeF(40, 24);
            ExplorerItem cview = item as ExplorerItem;
            if (cview != null)
            {
                result = gr.MeasureString(cview.Title, font);
                // Adds 40 pixels of padding, plus 96 for files or 24 otherwise, so a 100-wide file
                // title gives 236. Width is capped at 240, and height always ends at 24.
                result.Width += 40;
                if (cview.IsFile)
                {
                    result.Width += 96;
                }
                else
                {
                    result.Width += 24;
                }
                result.Height = Math.Max(result.Height, 24);
            }

            return new System.Windows.Size(Math.Min(240, Math.Ceiling(result.Width)), Math.Min(24, Math.Ceiling(result.Height)));
        }
    }
}
