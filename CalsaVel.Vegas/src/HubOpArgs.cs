using System;

namespace CalsaVel.Vegas {
	/// <summary>
	/// Status values start at -1 so that Unknown sorts before Complete, which takes the value 0;
	/// Canceled, Failed and Quit follow as 1, 2 and 3.
	/// </summary>
	public enum HubOpStatus {
		/// <summary>
		/// The status of the operation is unknown.
		/// </summary>
		Unknown = -1,

		/// <summary>
		/// The operation complete.
		/// </summary>
		Complete,

		/// <summary>
		/// The user canceled the operation.
		/// </summary>
		/// <remarks>
		/// Not all operations can be canceled.  Check the documentation for
		/// Hub.Cancel() to determine which operations are cancelable.
		/// </remarks>
		Canceled,

		/// <summary>
		/// The operation failed.
		/// </summary>
		Failed,

		/// <summary>
		/// The operation is aborted because user exits Vegas.
		/// </summary>
		/// <remarks>
		/// Vegas 9.0 or later is able to abort background operations when user exits Vegas.
		/// In that case, the event arg will have this status.
		/// </remarks>
		Quit,
	}

	/// <summary>
	/// OperationHub operation arguments.
	/// </summary>
	[Serializable]
	public class HubOpArgs:IHubOpArgs {
		/// <summary>
		/// Constructor.
		/// </summary>
		public HubOpArgs() { 
		}

		/// <summary>
		/// The full path of the media file involved in the operation.
		/// </summary>
		/// <remarks>
		/// This value will be an empty string to describe operations that aren't
		/// specific to a particular media file.  For example, when a project is
		/// closed, Filename will be an empty string.
		/// </remarks>
		public string Filename {
			// Returns null until a value is set, because myFilename has no initializer; callers
			// checking for "no specific file" should handle both null and empty.
			get { return myFilename; }
			set { myFilename = value;}
		}
		/// <summary>
		/// The unique Id for the specific operation.
		/// </summary>
		public string UniqueId {
			// Unlike the other string fields, myUniqueId starts as an empty string, so this getter
			// does not return null on a new instance.
			get { return myUniqueId; }
			set { myUniqueId = value;}
		}
		/// <summary>
		/// Human-readable text explaining the background operation's current status.
		/// </summary>
		public string StatusText {
			// Returns null until a status message has been assigned.
			get { return myStatusText; }
			set { myStatusText = value;}
		}

		/// <summary>
		/// A value to represent the percent complete for the background
		/// operation.
		/// </summary>
		/// <remarks>
		/// The operation is considered complete when the HubOpArgs.Status is HubOpStatus.Complete
		/// </remarks>
		public uint PercentComplete {
			// Stored as given with no upper bound of 100, so a value above 100 is kept unchanged;
			// being uint, it cannot go negative.
			get { return myPercentComplete; }
			set { myPercentComplete = value;}
		}
		/// <summary>
		/// Cancel a cancelable hub operation.
		/// </summary>
		/// <remarks>
		/// Programs wishing to abort a cancelable operation should set
		/// this value to true.
		/// </remarks>
		public bool CancelOp {
			// The setter only records the request and false is the default; whether anything is
			// stopped depends on the operation being cancelable.
			get { return myCancelOp; }
			set { myCancelOp = value;}
		}

		/// <summary>
		/// The full path of the media file involved in the operation.
		/// </summary>
		protected string myFilename;
		/// <summary>
		/// Human-readable status text.
		/// </summary>
		protected string myStatusText;
		/// <summary>
		/// Percentage complete.
		/// </summary>
		protected uint myPercentComplete;
		/// <summary>
		/// Should the operation be canceled?
		/// </summary>
		/// <remarks>
		/// Set this to true to abort the operation.
		/// </remarks>
		protected bool myCancelOp;
		/// <summary>
		/// The unique Id for the specific operation.
		/// </summary>
		protected string myUniqueId = "";
	}
}
