#region Imports

using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

#endregion

namespace Belrinor.Hub.Sdk.Common.Helpers {
    static class FileCache {
        /// <summary>
        ///     Iterates over all files in thumbnail cache directory and reads their md5 hashes
        /// </summary>
        /// <param name="cancellationToken">Cancellation Token, if needed in multithreaded application</param>
        public static async Task<ConcurrentDictionary<string, string>> GetThumbnails(CancellationToken cancellationToken = default) {
            var retVal = new ConcurrentDictionary<string, string>();
            var options = new ParallelOptions { CancellationToken = cancellationToken };
            // Cancelling the token makes Parallel.ForEach throw OperationCanceledException rather
            // than return a partial map.
            Parallel.ForEach(Directory.GetFiles(Globals.ThumbnailCachePath, "*", SearchOption.AllDirectories), options, (filePath) => {
                // Files with identical content share one hash; TryAdd keeps whichever parallel
                // thread adds first, so the stored path for duplicates can vary between runs.
                retVal.TryAdd(FileHelper.GetMd5HashFromFile(filePath), filePath);
            });
            return retVal;
        }
    }
}
