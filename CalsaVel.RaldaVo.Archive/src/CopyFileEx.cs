using System;
using System.IO;

namespace CalsaVel.RaldaVo.Archive
{
	/// <summary>
	/// Called back while a file is being copied.
	/// </summary>
	public delegate CopyFileCallbackAction CopyFileCallback(FileInfo source, FileInfo destination, object state, long totalFileSize, long totalBytesTransferred);

	/// <summary>
	/// How a file copy should proceed after a progress notification.
	/// </summary>
	public enum CopyFileCallbackAction
	{
		/// <summary>
		/// The numbers must stay as they are; they equal the Win32 CopyFileEx progress return
		/// codes.
		/// </summary>
		Continue = 0,
		Cancel = 1,
		Stop = 2,
		Quiet = 3,
	}

	/// <summary>
	/// Options for copying a file.
	/// </summary>
	[Flags]
	public enum CopyFileOptions
	{
		/// <summary>
		/// The values equal the Win32 CopyFileEx flags. All is 1 | 2 | 8 = 11 and must be updated
		/// if a flag is added.
		/// </summary>
		None = 0,
		FailIfDestinationExists = 1,
		Restartable = 2,
		AllowDecryptedDestination = 8,
		All = 11,
	}
}
