/*
 * Base class for steps that report progress. Each step exposes percent, text and cancel state, and
 * raises begin, update and end events through protected On... methods that subclasses call. The
 * owning Steps object is attached through SetSteps before use.
 */
using System;

namespace CalsaVel.RaldaVo.Archive {
    public abstract class Step {
        public event EventHandler StatusBegin;
        public event EventHandler StatusUpdate;
        public event EventHandler StatusEnd;

        private Steps m_steps = null;

        public abstract int PercentComplete { get; }
        public abstract string ProgressText { get; }
        public abstract bool Canceled { get; }

        // Protected members.
        protected Steps Steps {
            get {
                return m_steps;
            }
        }
        internal Steps SetSteps {
            set {
                m_steps = value;
            } 
        }

        /// <summary>
        /// The event is raised only when a handler is attached; with no handler, the call does
        /// nothing.
        /// </summary>
        protected virtual void OnStatusBegin(object s, EventArgs e) {
            if (StatusBegin != null) StatusBegin(s, e);
        }

        protected virtual void OnStatusUpdate(object s, EventArgs e) {
            if (StatusUpdate != null) StatusUpdate(s, e);
        }

        protected virtual void OnStatusEnd(object s, EventArgs e) {
            if (StatusEnd != null) StatusEnd(s, e);
        }  // protected members 
    }  // class Step 
}  // namespace CalsaVel.RaldaVo.Archive 
