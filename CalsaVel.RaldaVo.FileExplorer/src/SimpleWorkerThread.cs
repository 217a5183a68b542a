/*
 * Runs queued actions one at a time, in order, on a single background thread that runs in a
 * single-threaded apartment and is started when the first item is added. Callers queue plain
 * actions or actions keyed by a string id, and an id is ignored while an item with that id is
 * still waiting or running. The worker waits on an event that adding work sets, and also wakes
 * every five seconds to check the quit flag. Quit sets that flag under a lock, wakes the thread
 * and waits briefly for it, and Dispose simply calls Quit.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace CalsaVel.RaldaVo.FileExplorer {

    public class SimpleWorkItem {
        public virtual void DoIt() { }
    }

    public class SimpleWorkerThread : IDisposable {

        private ManualResetEvent WorkerEvent = new ManualResetEvent(false);
        private Thread WorkerThread = null;
        private object QuitLock = new object();
        private bool QuitThread = false;

        private List<Action> WorkItems = new List<Action>();
        private Dictionary<string, Action> NamedWorkItems = new Dictionary<string, Action>();

        /// <summary>
        /// Takes the oldest item from the front under the queue lock, or returns null when the
        /// queue is empty, which ends the drain loop in DoWork.
        /// </summary>
        private Action GetNextItem() {
            Action item = null;
            lock (WorkItems) {
                if (WorkItems.Count > 0) {
                    item = WorkItems[0];
                    WorkItems.Remove(item);
                }
            }
            return item;
        }

        private void DoWork() {
            try {
                while (true) {
                    WorkerEvent.WaitOne(5000); // Every 5s goto DoWork and check for Quit
                    lock (QuitLock) {
                        if (QuitThread) {
                            return;
                        }
                    }
                    // The reset comes before draining, so an item added during the drain sets the
                    // event again and the next wait returns at once.
                    WorkerEvent.Reset();

                    for (var workItem = GetNextItem(); workItem != null; workItem = GetNextItem()) {
                        try {
                            workItem();
                        } catch (Exception) {
                            // A failing item does not stop the worker; continue with the next one
                        }

                        // Quit is checked after each item, so the thread stops between items
                        // rather than finishing the whole queue.
                        lock (QuitLock) {
                            if (QuitThread) {
                                break;
                            }
                        }
                    }
                }
            }catch(Exception)  {
                //Thread is terminating
            }
        }

        public void AddWorkItem(Action workitem) {
            lock (WorkItems) {
                WorkItems.Add(workitem);
            }

            lock (QuitLock) {
                // Creating the thread under QuitLock keeps two callers from both starting one, and
                // no thread is started once Quit has run.
                if (!QuitThread && WorkerThread == null)
                {
                    WorkerThread = new Thread(DoWork);
                    WorkerThread.SetApartmentState(ApartmentState.STA);
                    WorkerThread.Name = "File Explorer worker";
                    WorkerThread.Start();
                }
            }

            WorkerEvent.Set();
        }

        public void AddWorkItem(string id, Action workitem) {
            lock (NamedWorkItems) {
                // For example, adding id "a" twice before the first run queues one item, and the
                // second caller's action is dropped.
                if (!NamedWorkItems.ContainsKey(id)) {
                    // The wrapper removes the id only after the work runs, so the same id cannot
                    // be queued again while it is still waiting or running.
                    Action work = () => { 
                        try {
                            workitem();
                        } finally {
                            lock (NamedWorkItems) {
                                NamedWorkItems.Remove(id);
                            }
                        }
                    };
                    NamedWorkItems.Add(id, work);
                    AddWorkItem(work);
                }
            }
        }

        public void RaiseWorkItemPriority(Action workitem) {
            lock (WorkItems) {
                // If the item has already been taken or was never queued, Remove returns false and
                // the order stays unchanged.
                if (WorkItems.Remove(workitem)) {
                    WorkItems.Insert(0, workitem);
                }
            }
        }

        public void RaiseWorkItemPriority(string id) {
            lock (NamedWorkItems) {
                if (NamedWorkItems.ContainsKey(id)) {
                    // The queue holds the wrapper built in AddWorkItem, not the caller's action,
                    // so the wrapper is looked up by id.
                    RaiseWorkItemPriority(NamedWorkItems[id]);
                }
            }
        }

        /// <summary>
        /// Only waiting items are dropped, and an item that is already running keeps going.
        /// </summary>
        public void ClearWorkItems() {
            lock (NamedWorkItems) {
                NamedWorkItems.Clear();
            }
            lock(WorkItems) {
                WorkItems.Clear();
            }
        }

        public void Quit() {
            Thread tmpWorkerThread;
            lock (QuitLock) {
                QuitThread = true;
                tmpWorkerThread = WorkerThread;
                // Clearing the field keeps a second Quit from joining the thread again.
                WorkerThread = null;
            }
            WorkerEvent.Set();
            if (tmpWorkerThread != null)
            {
                // Waits at most 500 ms, so Quit can return while a long item is still running.
                tmpWorkerThread.Join(500);
            }
        }

        public void Dispose() {
            Quit();
        }

    }
}
