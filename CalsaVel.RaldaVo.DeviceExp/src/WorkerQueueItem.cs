/*
 * Pairs a worker with its status text, a Normal or Idle priority and a NeedsPlexiglass flag for
 * queuing.
 */
using CalsaVel.RaldaVo.Kernel.Threading;

namespace CalsaVel.RaldaVo.DeviceExp
{
    public class WorkerQueueItem
    {
        public WorkerBase Worker;
        public bool NeedsPlexiglass;
        public string StatusText;
        public WorkerPriority Priority;

        public enum WorkerPriority
        {
            Normal,
            Idle
        }
    }
}
