using System;

namespace CalsaVel.Vegas {
    /// <summary>
    /// Custom undo management class, works just like an UndoBlock but can
    /// do some additional stuff (like discarding undo states, if desired).
    /// </summary>
    public class UndoBlockEx : IDisposable {
        /// <summary>
        /// Set through Cancel and passed to FinishUndoBlock, so a cancel request only takes effect
        /// when this object is disposed.
        /// </summary>
        private bool myCancel = false;
        private Project myProject;
        /// <summary>
        /// Holds S_OK (0) only while this object owns an open undo block; any other value makes
        /// Dispose a no-op.
        /// </summary>
        private Int32 myHr = 1; /* S_FALSE */
        private bool myKeep = true;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="project">the project on which to operate</param>
        /// <param name="label">Label of the undo operation.</param>
        public UndoBlockEx(Project project, string label) {
            myProject = project;
            // S_OK here means an undo block is already open, so this object must not start or
            // finish one.
            myHr = myProject.GetCOM().IsInUndoBlock();
            if (myHr == 0) { // S_OK
                // E_FAIL marks the block as not owned, so disposing a nested UndoBlockEx leaves
                // the outer block open.
                myHr = unchecked((Int32)0x80004005L); /* E_FAIL */
                return;
            }
            // Only an S_OK result from StartUndoBlock lets Dispose call FinishUndoBlock later.
            myHr = myProject.GetCOM().StartUndoBlock(label);
        }

        /// <summary>
        /// Finishes the undo block.
        /// </summary>
        /// <remarks>
        /// This method commits the undo block if the method
        /// was not called, so be sure to call it in any case or use the "using" syntax of C#.
        /// </remarks>
        public void Dispose() {
            if (myHr == 0) {
                myProject.GetCOM().FinishUndoBlock(myCancel, myKeep);
                // Resetting to S_FALSE makes a second Dispose do nothing instead of finishing the
                // block twice.
                myHr = 1; /* S_FALSE */
            }
        }

        /// <summary>
        /// Indicates whether canceling of the undo block has been requested.
        /// </summary>
        /// <value>Set to <see langword="true"/> to cancel the undo block.</value>
        /// <remarks>
        /// Default is <see langword="false"/>.
        /// 
        /// <para>Cancels any changes made within the undo block, not just the last undo step.</para>
        /// </remarks>
        public bool Cancel {
            get {
                return myCancel;
            }
            set {
                myCancel = value;
            }
        }

        /// <summary>
        /// Indicates whether the undo state of the block is kept when the block is finished.
        /// </summary>
        /// <value>Set to <see langword="false"/> to discard the undo state.</value>
        /// <remarks>
        /// Default is <see langword="true"/>.
        /// </remarks>
        public bool Keep {
            get { return myKeep; }
            set { myKeep = value; }
        }
    }
}
