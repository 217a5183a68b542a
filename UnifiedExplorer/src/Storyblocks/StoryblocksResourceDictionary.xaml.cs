using System.Windows;

namespace CalsaVel.Vegas.UnifiedExplorer.Storyblocks
{
    /// <summary>
    /// Templates of the stock-media nodes (StoryblocksItemButtons for MediaNode.Buttons).
    /// </summary>
    public partial class StoryblocksResourceDictionary : ResourceDictionary
    {
        public StoryblocksResourceDictionary()
        {
            InitializeComponent();
        }
    }
}
