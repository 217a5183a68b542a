using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace ColorGradingWindow
{
    /// <summary>
    /// Extends ObservableCollection with a switch that silences its change events.
    /// </summary>
    public class ObservableCollectionEx<T> : ObservableCollection<T>
    {

        private bool suppressNotification = false;

        public bool SuppressNotification
        {
            get { return this.suppressNotification; }
            set
            {
                suppressNotification = value;
            }
        }

        /// <summary>
        /// Only CollectionChanged is dropped, so Count and indexer PropertyChanged still fire.
        /// Dropped changes are not queued, so turning suppression off reports nothing for them.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (SuppressNotification) return;
            base.OnCollectionChanged(e);
        }

    }
}
