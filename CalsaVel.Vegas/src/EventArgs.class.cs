/*
 * Wraps COM event-argument objects in .NET EventArgs types, each constructor casting the passed
 * object to its expected interface, which throws InvalidCastException if it doesn't match. Most
 * copy their values once at construction. CreateJumpListEventArgs and MissingMediaEventArgs
 * instead keep the COM object and read or write through it on each property access.
 */
using System;

namespace CalsaVel.Vegas {
    public class ProjectOpeningEventArgs : EventArgs {
        public readonly string ProjectFile;

        internal ProjectOpeningEventArgs(object com) {
            IMessageEventArgs args = (IMessageEventArgs)com;
            // The message is read once here, so later changes on the COM side do not show up in
            // ProjectFile.
            ProjectFile = args.Message;
        }
    }

    public class CreateJumpListEventArgs : EventArgs {

        /// <summary>
        /// Kept rather than copied, so each property below queries the COM object at the moment it
        /// is read.
        /// </summary>
        private IJumpListEventArgs args;
        internal CreateJumpListEventArgs(object com) { args = (IJumpListEventArgs)com; }

        public string CommandLineKeyString { get { return args.CommandLineKeyString; } }
        public string MainString { get { return args.MainString; } }
        public string DescString { get { return args.DescString; } }
        public string CategoryString { get { return args.CategoryString; } }
    }

    public class EnumEventArgs : EventArgs {

        public readonly int value;

        internal EnumEventArgs(object com) {
            IEnumEventArgs args = (IEnumEventArgs)com;
            value = args.value;
        }
    }

    public class MissingMediaEventArgs : System.EventArgs {

        private IMissingMediaEventArgs args;
        internal MissingMediaEventArgs(object com) { args = (IMissingMediaEventArgs)com; }

        public string MissingMedia { get { return args.MissingMedia; } }
        /// <summary>
        /// Write-only, and the only setter in these types that passes a value back into the COM
        /// object.
        /// </summary>
        public bool IgnoreMissingMedia { set { args.IgnoreMissingMedia = value; } }
    }

    public class StatusLogEventArgs : EventArgs {
        public readonly string Message;

        internal StatusLogEventArgs(object com) {
            IMessageEventArgs args = (IMessageEventArgs)com;
            Message = args.Message;
        }
    }

    /// <summary>
    /// Holds only a copied bool and no COM reference.
    /// </summary>
    [Serializable]
    public class RenderModeEventArgs : EventArgs {

        public readonly bool fCloseOnComplete;

        internal RenderModeEventArgs(object comArgs) {
            IRenderModeEventArgs rmArgs = (IRenderModeEventArgs)comArgs;
            this.fCloseOnComplete = rmArgs.fCloseOnComplete;
        }

    }

    [Serializable]
    public class SaveProjectEventArgs : EventArgs {

        public readonly int ProjectChangeType;

        public SaveProjectEventArgs(object comArgs) {
            ISaveProjectEventArgs args = (ISaveProjectEventArgs)comArgs;
            ProjectChangeType = args.ProjectChangeType;
        }

        /// <summary>
        /// Lets callers build these args from a plain change-type number without any COM object;
        /// ChangeType() returns the same value as the field.
        /// </summary>
        public SaveProjectEventArgs(int projectChangeType) {
            this.ProjectChangeType = projectChangeType;
        }

        public int ChangeType() {
            return ProjectChangeType;
        }

    }
}
