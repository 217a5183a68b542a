/*
 * Names a tag and finds the local asset files that carry a keyword with that name. The query runs
 * on a worker thread against the shared database context. It eager-loads collections, hub ids,
 * metadata and keywords, then wraps each record in an asset file object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Belrinor.Hub.Sdk.Common.Model;
using Belrinor.Hub.Sdk.Model;
using Microsoft.EntityFrameworkCore;

namespace Belrinor.Hub.Sdk.SdkInterface
{
    public class MxAssetTag
    {
        public string Name { get; set; }

        public DateTime CreationDate { get; internal set; }

        public async Task<List<MxAssetFile>> GetAssets()
        {
            // Task.Run moves the synchronous ToList off the caller's thread.
            var localFileInfos = await Task.Run(() =>
            {
                // Only files with at least one keyword whose name equals this tag's Name are kept;
                // if none match, the result is an empty list.
                return ProductionDBContextSingleton.Instance.MxAssetFileInfos
                    .Include(c => c.Collections)
                    .Include(m => m.HubIds)
                    .Include(md => md.Metadata)
                    .Include(k => k.Keywords).ThenInclude(kk => kk.Keyword)
                    .Where(k => k.Keywords.Any(kw => kw.Keyword.Name == this.Name))
                    .ToList();
            });

            List<MxAssetFile> assets = new List<MxAssetFile>();

            foreach (var localFileInfo in localFileInfos)
            {
                assets.Add(new MxAssetFile(localFileInfo));
            }

            return assets;
        }
    }
}
