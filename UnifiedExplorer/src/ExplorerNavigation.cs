/*
 * Walks and searches a tree of explorer items linked by Parent and Items. It builds root-first
 * ancestor chains, converts between items and backslash-separated path parts, expands ancestors,
 * and finds items by title, location, file-system node or title path. Tree searches are
 * depth-first and return the first match. Type-ahead search cycles through a flat list, and
 * GetVisibleItems flattens the expanded branches.
 */
using CalsaVel.RaldaVo.FileExplorer;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public class ExplorerNavigation
    {
        /// <summary>
        /// Follows Parent links upward and prepends each item, so C under B under A yields [A, B,
        /// C]; a null item yields an empty list.
        /// </summary>
        public static LinkedList<ExplorerItem> FindAllRootItems(ExplorerItem item)
        {
            LinkedList<ExplorerItem> result = new LinkedList<ExplorerItem>();
            for (ExplorerItem current = item; current != null; current = current.Parent)
            {
                result.AddFirst(current);
            }

            return result;
        }

        /// <summary>
        /// Collects PathPartName from root to item, skipping any level whose Type is "Explorer".
        /// </summary>
        public static List<string> GetPathParts(ExplorerItem selectedItem)
        {
            List <string> pathParts = new List<string>();

            LinkedList < ExplorerItem > items = FindAllRootItems(selectedItem);
            foreach (ExplorerItem item in items)
            {
                if (item.Type != "Explorer")
                {
                    pathParts.Add(item.PathPartName);
                }
            }
            return pathParts;
        }

        /// <summary>
        /// Splits on backslashes and drops empty pieces, then puts a backslash back after each
        /// colon, so "C:\Users\me" gives ["C:\", "Users", "me"].
        /// </summary>
        public static List<string> GetPathParts(string path)
        {
            string[] pathParts = path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
            return PathPartsToItemList(pathParts);
        }

        public static string GetNavigationPath(string systempath)
        {
            List<string> pathParts = GetPathParts(systempath);
            return string.Join("\\", pathParts.ToArray());
        }

        public static List<string> PathPartsToItemList(string[] pathparts)
        {
            List<string> pathitems = new List<string>();
            for (int i = 0; i < pathparts.Length; i++)
            {
                string str = pathparts[i].Replace(":", ":\\");
                pathitems.Add(str);
            }
            return pathitems;
        }

        /// <summary>
        /// Every folder on the chain, including the item itself, is expanded; non-folders are left
        /// unchanged.
        /// </summary>
        public static void ExpandAllRootItems(ExplorerItem item)
        {
            LinkedList<ExplorerItem> rootItems = FindAllRootItems(item);
            foreach (ExplorerItem explorerItem in rootItems)
            {
                if (explorerItem.IsFolder)
                {
                    explorerItem.IsExpanded = true;
                }
            }
        }

        public static void ExpandAndSelectItem(ExplorerItem itemToSelect)
        {
            ExpandAllRootItems(itemToSelect);
            itemToSelect.IsSelected = true;
        }

        /// <summary>
        /// Keys are matched exactly; an unknown key gives a predicate that never matches, so the
        /// search returns null.
        /// </summary>
        private static Func<ExplorerItem, bool> GetPredicateFor(string searchValue, string searchKey)
        {
            switch (searchKey)
            {
                case "title":
                    return (ExplorerItem item) => { return item.Title == searchValue; };
                case "location":
                    return (ExplorerItem item) => { return item.Location == searchValue; };
                default:
                    return (ExplorerItem item) => { return false; };
            }
        }

        private static Func<ExplorerItem, bool> GetPredicateFor(RaldaVo.FileExplorer.FileSystemNode node)
        {
            return (ExplorerItem item) => { return item.Represents(node); };
        }

        /// <summary>
        /// Pre-order depth-first: the item itself is tested before its children. With recursive
        /// false, the search still descends into expanded items but stops at collapsed ones.
        /// </summary>
        public static ExplorerItem FindExplorerItem(ExplorerItem item, Func<ExplorerItem, bool> predicate, bool recursive = true)
        {
            if (item == null || predicate(item))
            {
                return item;
            }

            if (!recursive && !item.IsExpanded)
            {
                return null;
            }

            return FindExplorerItem(item.Items, predicate, recursive);
        }

        /// <summary>
        /// Entries that are not ExplorerItem are skipped, and the first match in enumeration order
        /// wins.
        /// </summary>
        public static ExplorerItem FindExplorerItem(IEnumerable items, Func<ExplorerItem, bool> predicate, bool recursive = true)
        {
            foreach (ExplorerItem currentitem in items.OfType<ExplorerItem>())
            {
                ExplorerItem item = FindExplorerItem(currentitem, predicate, recursive);
                if (item != null)
                {
                    return item;
                }
            }
            return null;
        }

        public static ExplorerItem FindExplorerItem(IEnumerable items, string searchValue, string searchKey)
        {
            return FindExplorerItem(items, GetPredicateFor(searchValue, searchKey));
        }

        /// <summary>
        /// Tries the path walk first, which follows a single branch, and searches the whole tree
        /// with Represents only if that fails.
        /// </summary>
        public static ExplorerItem FindExplorerItem(IEnumerable items, FileSystemNode node)
        {
            ExplorerItem exItem = FindExplorerItemByPath(items, node);
            if (exItem != null)
            {
                return exItem;
            }
            return FindExplorerItem(items, GetPredicateFor(node));
        }

        public static ExplorerItem FindTopLevelItem(IEnumerable items, Func<ExplorerItem, bool> predicate)
        {
            return items.OfType<ExplorerItem>().FirstOrDefault(predicate);
        }

        /// <summary>
        /// Resolves the node's ancestors recursively from the top. The root node is matched against
        /// top-level items by Name, then each lower level against the found parent's children, so
        /// any level that fails to match returns null.
        /// </summary>
        public static ExplorerItem FindExplorerItemByPath(IEnumerable items, RaldaVo.FileExplorer.FileSystemNode node)
        {
            Func<ExplorerItem, bool> predicate = (ExplorerItem element) => { return element.PathPartName == node.Name; };
            if (node.Parent == null)
            {
                return FindTopLevelItem(items, predicate);
            }

            ExplorerItem parent = FindExplorerItemByPath(items, node.Parent);
            if (parent == null)
            {
                return null;
            }

            return parent.Items.FirstOrDefault(predicate);
        }
        /// <summary>
        /// Does the same walk as FindExplorerItemByPath, but along the given item's own Parent
        /// chain and matching Title at each level. This maps that item onto the equally titled path
        /// within items.
        /// </summary>
        public static ExplorerItem FindRelatedExplorerItemByPath(IEnumerable items,ExplorerItem node)
        {
            Func<ExplorerItem, bool> predicate = (ExplorerItem element) => { return element.Title == node.Title; };
            if (node.Parent == null)
            {
                return FindTopLevelItem(items, predicate);
            }

            ExplorerItem parent = FindRelatedExplorerItemByPath(items, node.Parent);
            if (parent == null)
            {
                return null;
            }

            return parent.Items.FirstOrDefault(predicate);
        }

        public static ExplorerItem GetNextSearchItem(List<ExplorerItem> items, string searchChar)
        {
            ExplorerItem selectedItem = items.FirstOrDefault(item => item.IsSelected);

            return GetNextSearchItem(items, selectedItem, searchChar);
        }

        /// <summary>
        /// Scans from the entry after selectedItem and wraps around, testing selectedItem itself
        /// last; with 5 items and the selection at 3, the order is 4, 0, 1, 2, 3. A missing
        /// selection (index -1) starts at 0, and an empty list returns null.
        /// </summary>
        public static ExplorerItem GetNextSearchItem(List<ExplorerItem> items, ExplorerItem selectedItem, string searchChar)
        {
            int index = items.IndexOf(selectedItem);
            for (int pos = 1; pos <= items.Count; pos++)
            {
                int realpos = (index + pos) % items.Count;
                ExplorerItem curr = items[realpos];
                // The prefix match ignores case, so "s" finds "Scene".
                if (!string.IsNullOrEmpty(curr.Title) && curr.Title.StartsWith(searchChar, StringComparison.OrdinalIgnoreCase))
                {
                    return curr;
                }
            }
            return null;
        }

        public static bool IsAlphabetOrDigit(KeyEventArgs e)
        {
            // Accepts letters, top-row digits and numpad digits only.
            return (e.Key >= Key.A && e.Key <= Key.Z) || (e.Key >= Key.D0 && e.Key <= Key.D9) || (e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9);
        }

        /// <summary>
        /// Children of expanded items come before their parent: A expanded with A1 and A2, followed
        /// by B, gives [A1, A2, A, B].
        /// </summary>
        public static List<ExplorerItem> GetVisibleItems(IEnumerable items)
        {
            List<ExplorerItem> visibleItems = new List<ExplorerItem>();

            foreach (ExplorerItem item in items.OfType<ExplorerItem>())
            {
                //give me all the sub-items too
                if(item.Items.Any() && item.IsExpanded)
                {
                    visibleItems.AddRange(GetVisibleItems(item.Items));
                }

                visibleItems.Add(item);
            }

            return visibleItems;
        }
    }
}
