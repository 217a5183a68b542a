/*
 * Holds per-category storage figures for space and item counts. Totals are nullable and used
 * values are not, so a category may have usage with no total recorded; the dictionaries start
 * empty.
 */
using Belrinor.Hub.Sdk.Common.Model;
using System.Collections.Generic;

namespace Belrinor.Hub.Sdk.SdkInterface
{
    public class MxStorageInfo
    {
        public Dictionary<CategoryType, long?> totalSpace { get; } = new Dictionary<CategoryType, long?>();
        public Dictionary<CategoryType, long> usedSpace { get; } = new Dictionary<CategoryType, long>();
        public Dictionary<CategoryType, long?> totalCount { get; } = new Dictionary<CategoryType, long?>();
        public Dictionary<CategoryType, long> usedCount { get; } = new Dictionary<CategoryType, long>();
    }
}
