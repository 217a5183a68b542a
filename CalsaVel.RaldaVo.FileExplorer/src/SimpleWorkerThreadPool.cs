/*
 * Runs Action items on a fixed set of STA worker threads that take them in order from one shared
 * list, and formats long values for WPF bindings. StateLock guards the queue, the id map and the
 * quit flag; callers add items and wake the workers with PulseAll. Named items are skipped while
 * an item with the same id is queued or running. Quit stops the workers after their current item
 * and leaves queued items unrun.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace CalsaVel.RaldaVo.FileExplorer
{
    public class SimpleWorkerThreadPool : IDisposable
    {
        private Thread[] WorkerThreads;
        private bool QuitSignal;
        private object StateLock = new object();
        private List<Action> WorkItems = new List<Action>();
        /// <summary>
        /// Maps an id to the wrapper queued for it, from AddWorkItem until that wrapper finishes.
        /// </summary>
        private Dictionary<string, Action> NamedWorkItems = new Dictionary<string, Action>();
        private string Name = string.Empty;

        public SimpleWorkerThreadPool(int numThreads, string name)
        {
            Name = name;

            numThreads = Math.Max(numThreads, 1);

            WorkerThreads = new Thread[numThreads];
            for (int i = 0; i < WorkerThreads.Length; i++)
            {
                WorkerThreads[i] = new Thread(DoWork);

                // Threads are named from the name argument plus an index, e.g. "pool[0]" and
                // "pool[1]".
                WorkerThreads[i].SetApartmentState(ApartmentState.STA);
                WorkerThreads[i].Name = string.Format("{0}[{1}]", name, i);
                WorkerThreads[i].Start();
            }
        }

        private void DoWork()
        {
            while (true)
            {
                Action item = null;
                lock (StateLock)
                {
                    // The condition is re-checked after every wake-up because PulseAll wakes every
                    // worker and only one gets each item.
                    while (!QuitSignal && WorkItems.Count == 0)
                        Monitor.Wait(StateLock);

                    // A worker never starts another item once the flag is set, even if the queue
                    // is not empty.
                    if (QuitSignal)
                        break;

                    if (WorkItems.Count > 0)
                    {
                        item = WorkItems[0];
                        WorkItems.RemoveAt(0);
                    }
                }

                if (item != null)
                {
                    try
                    {
                        // The item runs outside the lock, and its exceptions are swallowed so the
                        // thread keeps serving.
                        item();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        public void AddWorkItem(Action workitem)
        {
            lock (StateLock)
            {
                WorkItems.Add(workitem);
                Monitor.PulseAll(StateLock);
            }
        }

        public void AddWorkItem(string id, Action workitem)
        {
            lock (StateLock)
            {
                if (!NamedWorkItems.ContainsKey(id))
                {
                    // The wrapper, not workitem, is stored and queued, so raising priority by id
                    // finds it.
                    Action item = () =>
                    {
                        try
                        {
                            workitem();
                        }
                        finally
                        {
                            // The id is released once the work finishes, whether it returns
                            // normally or throws.
                            lock (StateLock)
                            {
                                NamedWorkItems.Remove(id);
                            }
                        }
                    };
                    NamedWorkItems.Add(id, item);
                    AddWorkItem(item);
                }
            }
        }

        public void RaiseWorkItemPriority(Action workitem)
        {
            lock (StateLock)
            {
                // Items are matched by delegate equality; one already taken by a worker is no
                // longer listed, so nothing moves.
                if (WorkItems.Remove(workitem))
                    WorkItems.Insert(0, workitem);
            }
        }

        public void RaiseWorkItemPriority(string id)
        {
            lock (StateLock)
            {
                if (NamedWorkItems.ContainsKey(id))
                    RaiseWorkItemPriority(NamedWorkItems[id]);
            }
        }

        public void ClearWorkItems()
        {
            lock (StateLock)
            {
                // Ids of items already running are forgotten too, so the same id can be added
                // again before they finish.
                NamedWorkItems.Clear();
                WorkItems.Clear();
            }
        }

        public void Quit()
        {
            if (WorkerThreads == null)
                return;

            lock (StateLock)
            {
                // Join waits for each worker to finish its current item, so Quit must not be
                // called from one of this pool's items.
                QuitSignal = true;
                Monitor.PulseAll(StateLock);
            }
            for (int i = 0; i < WorkerThreads.Length; i++)
                WorkerThreads[i].Join();
            WorkerThreads = null;
        }

        public void Dispose()
        {
            Quit();
        }
    }

    /// <summary>
    /// Takes a boxed long and uses 1024-based units: negative gives "", KB rounds up and MB or GB
    /// show two decimals, in the current culture. Example: 1025 gives (1025+1023)/1024 = 2, so
    /// "2KB".
    /// </summary>
    [System.Windows.Data.ValueConversion(typeof(long), typeof(string))]
    public class FileSizeStringConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            long lval = (long)value;
            if (lval < 0)
                return string.Empty;
            if (lval < 1024)
                return string.Format("{0}B", lval);
            if (lval < 1048576)
                return string.Format("{0}KB", (int)((lval + 1023) / 1024));
            if (lval < 1073741824)
                return string.Format("{0:0.00}MB", lval / 1048576.0);
            return string.Format("{0:0.00}GB", lval / 1073741824.0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    /// <summary>
    /// Takes a boxed long in which 10,000,000 units are one second and drops fractions;
    /// 36,610,000,000 gives 3661 seconds, or "01:01:01". Hours do not wrap at 24.
    /// </summary>
    [System.Windows.Data.ValueConversion(typeof(long), typeof(string))]
    public class NanoTimeStringConverter : System.Windows.Data.IValueConverter
    {
        private const double NanosPerSecond = 10000000.0;
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            long lval = (long)value;
            if (lval < 0)
                return string.Empty;
            double seconds = lval / NanosPerSecond;

            int iSeconds = (int)(seconds);
            int iMinutes = iSeconds / 60;
            int iHours = iMinutes / 60;
            return string.Format("{0:00}:{1:00}:{2:00}", iHours , iMinutes - iHours * 60, iSeconds % 60);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
