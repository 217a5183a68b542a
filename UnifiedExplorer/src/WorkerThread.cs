/*
 * Runs queued asynchronous jobs one at a time, in FIFO order, on a single dedicated background
 * thread. Enqueue adds a job under a lock and signals hasPendingJobs. The loop runs the next job
 * to completion, then waits until either a job is queued or Stop completes finished. Stop ends the
 * loop after any job in progress and joins the thread; jobs still queued at that point are never
 * run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;

namespace CalsaVel.Vegas.UnifiedExplorer
{
    public class WorkerThread
    {
        private Thread thread;
        /// <summary>
        /// Completed by Stop; the loop checks it before each pass.
        /// </summary>
        private TaskCompletionSource<bool> finished;
        private TaskCompletionSource<bool> hasPendingJobs;
        private Queue<Func<Task>> queue = new Queue<Func<Task>>();

        public WorkerThread()
        {
            thread = new Thread(Loop);
            thread.Priority = ThreadPriority.Normal;
            // The loop lives until Stop, so it must not keep the process from exiting.
            thread.IsBackground = true;
            finished = new TaskCompletionSource<bool>();
            hasPendingJobs = new TaskCompletionSource<bool>();
            thread.Start();
        }
        public void Stop()
        {
            finished.TrySetResult(true);
            thread.Join();
        }
        public void Enqueue(Func<Task> func)
        {
            lock (queue)
            {
                queue.Enqueue(func);
                hasPendingJobs.TrySetResult(true);
            }
        }
        private Func<Task> Dequeue()
        {
            lock (queue)
            {
                return queue.Dequeue();
            }
        }
        private bool HasPendingJobs()
        {
            lock (queue)
            {
                return queue.Count > 0;
            }
        }
        /// <summary>
        /// Returns at once if jobs are queued. Otherwise it installs a fresh signal under the same
        /// lock that Enqueue uses, so an Enqueue arriving after the check completes the new signal
        /// and wakes the loop; the old signal is already completed and would let WaitAny return
        /// immediately on every pass.
        /// </summary>
        private async Task WaitForJobs()
        {
            lock (queue)
            {
                if (queue.Count > 0)
                {
                    return;
                }
                else
                {
                    hasPendingJobs = new TaskCompletionSource<bool>();
                }
            }
            await hasPendingJobs.Task;
        }
        private void Loop()
        {
            while (!finished.Task.IsCompleted)
            {
                if (HasPendingJobs())
                {
                    // Waiting here keeps jobs strictly sequential and keeps this thread alive
                    // until the job completes.
                    try
                    {
                        // Wait wraps a job's exception in an AggregateException, which the catch
                        // below absorbs.
                        Dequeue()().Wait();
                    }
                    catch (Exception)
                    {
                        // A failing job does not stop the loop.
                    }
                }
                Task.WaitAny(finished.Task, WaitForJobs());
            }
        }
    }
}
