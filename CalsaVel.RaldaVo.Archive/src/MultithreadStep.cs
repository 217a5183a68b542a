/*
 * Connects a ProgressWorker to the Step contract. The worker's begin, update and end events are
 * passed on through the Step's On... methods. Percent, text and cancel state are read straight
 * from the worker. Steps.Queue attaches to the worker through Worker and hands it to the host to
 * run.
 */
using System;
using CalsaVel.Vegas; 

namespace CalsaVel.RaldaVo.Archive {
    public abstract class MultithreadStep : Step {
        internal ProgressWorker Worker { 
            get {
                return m_worker; 
            }
        }  //  Worker 

        protected readonly ProgressWorker m_worker = new ProgressWorker();

        protected MultithreadStep() {
            // The sender is passed on unchanged, so listeners of the step see the worker as the
            // sender.
            m_worker.StatusBegin += delegate(Object s, EventArgs e) {
                OnStatusBegin(s, e);
            };

            m_worker.StatusUpdate += delegate(Object s, EventArgs e) {
                OnStatusUpdate(s, e);
            };

            m_worker.StatusEnd += delegate(Object s, EventArgs e) {
                OnStatusEnd(s, e);
            };
        }  // constructor 

        public override int PercentComplete  {
            get { 
                return m_worker.PercentComplete; 
            }
        }  // PercentComplete 

        public override string ProgressText {
            get {
                return m_worker.ProgressText;
            }
        }  // ProgressText 

        public override bool Canceled {
            get {
                return m_worker.Canceled;
            }
        }  // Canceled 
    }  // class MultithreadStep 
}  // namespace CalsaVel.RaldaVo.Archive 
