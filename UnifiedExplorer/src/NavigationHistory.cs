/*
 * Keeps a back/forward history of explorer items, using a generic history that treats items with
 * the same title chain as equal. Add records the current item. Stepping back or forward maps the
 * stored item onto the tree under the root items by title path, skips entries that no longer
 * resolve while steps remain, and passes the match to ItemChangedCallback, which by default
 * expands and selects it. Both delegates can be replaced.
 */
using CalsaVel.RaldaVo.FileExplorer;
using System;
using System.Collections;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public class NavigationHistory
    {
        private IEnumerable m_RootItems;
        private CalsaVel.RaldaVo.FileExplorer.NavigationHistory<ExplorerItem> m_NavigationHistory = new NavigationHistory<ExplorerItem>(ExplorerItemCompare.AreEqualByPath);

        public Action<ExplorerItem> ItemChangedCallback { get; set; } = (item) => { ExplorerNavigation.ExpandAndSelectItem(item); };

        public Func<ExplorerItem, ExplorerItem> FindRelatedExplorerItemFct { get; set; }

        public NavigationHistory(IEnumerable rootItems)
        {
            m_RootItems = rootItems;
            FindRelatedExplorerItemFct = (ExplorerItem item) => { return ExplorerNavigation.FindRelatedExplorerItemByPath(m_RootItems, item); };
        }

        public void BrowseBackExecuted()
        {
            ExplorerItem item;

            // At least one step is always taken. If no remaining entry resolves, the history stops
            // at the last entry reached and no callback runs.
            do
            {
                m_NavigationHistory.Backward();
                item = FindRelatedExplorerItemFct(m_NavigationHistory.Current);
            } while (item == null && m_NavigationHistory.IsBackwardable);

            if(item != null)
                ItemChangedCallback(item);
        }

        public bool BrowseBackCanExecute()
        {
            return m_NavigationHistory.IsBackwardable;
        }

        public void BrowseForwardExecuted()
        {
            ExplorerItem item;

            do
            {
                m_NavigationHistory.Forward();
                item = FindRelatedExplorerItemFct(m_NavigationHistory.Current);
            } while (item == null && m_NavigationHistory.IsForwardable);

            if (item != null)
                ItemChangedCallback(item);
        }
        public bool BrowseForwardCanExecute()
        {
            return m_NavigationHistory.IsForwardable;
        }

        public void Add(ExplorerItem item)
        {
          m_NavigationHistory.SetCurrent(item);
        }

    }
}
