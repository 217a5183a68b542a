/*
 * Runs media-info jobs on one shared worker pool. Initialize creates the pool once. Enqueue and
 * RaisePriority pass jobs to it and do nothing while it is null, that is, before Initialize or
 * after Shutdown, which stops the pool and drops it.
 */
using System;
using System.Linq;
using CalsaVel.RaldaVo.FileExplorer;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public static class MediaInfoLoader
    {

        static SimpleWorkerThreadPool WorkerThreadPool;

        public static void Initialize()
        {
            if(WorkerThreadPool == default)
            {
                // Half the logical processors, but at least one: 8 processors give 4, and 1 gives
                // Max(1, 0) = 1.
                int processorsToUse = Math.Max(1, Environment.ProcessorCount / 2);
                WorkerThreadPool = new SimpleWorkerThreadPool(processorsToUse, "FileExplorer MediaInfo Worker");
            }
        }

        public static void Shutdown()
        {
            WorkerThreadPool?.Quit();
            WorkerThreadPool = null;
        }

        public static void Enqueue(Action job)
        {
            WorkerThreadPool?.AddWorkItem(job);
        }

        public static void RaisePriority(Action job)
        {
            WorkerThreadPool?.RaiseWorkItemPriority(job);
        }
    }

}
