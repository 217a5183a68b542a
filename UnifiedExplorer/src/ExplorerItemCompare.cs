/*
 * Treats two explorer items as equal when their titles match at every level up both parent chains;
 * two nulls are equal, one null is not.
 */
namespace CalsaVel.Vegas.UnifiedExplorer
{
    public class ExplorerItemCompare
    {
        public static bool AreEqualByPath(ExplorerItem lhs, ExplorerItem rhs)
        {
            if (lhs == null || rhs == null)
            {
                return (lhs == rhs);
            }
            return lhs.Title.Equals(rhs.Title) && AreEqualByPath(lhs.Parent, rhs.Parent);
        }
    }
}
