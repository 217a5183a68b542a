using System;

namespace CalsaVel.RaldaVo.Archive {
    /// <summary>
    /// Runs synchronously on NextStep's call through the handlers added to DoWork. It never reports
    /// itself as cancelled.
    /// </summary>
    public abstract class SinglethreadStep : Step {
        protected delegate void Worker();

        protected event Worker DoWork;
        protected string m_text;

        public override int PercentComplete {
            get {
                return m_percent; 
            }
        }  // PercentComplete 

        public override string ProgressText {
            get {
                return m_text;
            }
        }  // ProgressText 

        public override bool Canceled { 
            get {
                return false;
            }
        }  // Canceled

        /// <summary>
        /// Outside Run this only stores the value, without raising StatusUpdate.
        /// </summary>
        protected void UpdatePercent(int value) {
            m_percent = value;

            // Only fire updates when we're actually running; the expectation 
            // is that if we're not "between" StatusBegin and StatusEnd, we 
            // shouldn't be getting updates. 
            if (m_running) OnStatusUpdate(this, EventArgs.Empty);
        }  // UpdatePercent() 

        internal void Run() {
            // Don't run the thread if the overall system has wound down. 
            if (this.Steps.IsCancelled()) return;        

            // Must happen before StatusBegin in case we 
            // fire an update synchronously. 
            m_percent = 0;
            m_running = true;

            OnStatusBegin(this, EventArgs.Empty);

            if (DoWork != null) DoWork();

            // Don't update percent complete if we turned out to be cancelled. 
            if (!this.Steps.IsCancelled()) {
                m_percent = 100;
                OnStatusEnd(this, EventArgs.Empty);
            }

            // Must happen after StatusEnd in case we fire 
            // an update synchronously. 
            m_running = false;
        }  // Run() 

        private int m_percent = 0; 
        private bool m_running = false;
    }  // class SinglethreadStep 
}  // namespace CalsaVel.RaldaVo.Archive 
