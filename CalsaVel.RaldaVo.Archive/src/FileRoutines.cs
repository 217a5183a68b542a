using System;
using System.IO;

namespace CalsaVel.RaldaVo.Archive
{
	/// <summary>
	/// Copies a file in blocks, reporting progress to the callback after each block; the callback
	/// can cancel (the partial destination is deleted) or stop the copy.
	/// </summary>
	public static class FileRoutines
	{
		private const int BlockSize = 1 << 20;

		public static void CopyFile(FileInfo source, FileInfo destination, CopyFileOptions options, CopyFileCallback callback)
		{
			CopyFile(source, destination, options, callback, null);
		}

		public static void CopyFile(FileInfo source, FileInfo destination, CopyFileOptions options, CopyFileCallback callback, object state)
		{
			// With FailIfDestinationExists, opening fails if the destination exists. Otherwise an
			// existing file is truncated and overwritten.
			FileMode mode = (options & CopyFileOptions.FailIfDestinationExists) != 0 ? FileMode.CreateNew : FileMode.Create;
			bool cancelled = false;
			using (FileStream input = source.OpenRead())
			using (FileStream output = new FileStream(destination.FullName, mode, FileAccess.Write))
			{
				long total = input.Length;
				long done = 0;
				byte[] buffer = new byte[BlockSize];
				int read;
				// An empty source never reaches the callback, yet it is still copied and
				// timestamped.
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					output.Write(buffer, 0, read);
					done += read;
					if (callback == null)
						continue;
					CopyFileCallbackAction action = callback(source, destination, state, total, done);
					if (action == CopyFileCallbackAction.Cancel || action == CopyFileCallbackAction.Stop)
					{
						cancelled = action == CopyFileCallbackAction.Cancel;
						// Stop throws at once and leaves the partial destination in place. Only
						// Cancel deletes it.
						if (!cancelled)
							throw new OperationCanceledException("Copy stopped: " + source.FullName);
						break;
					}
					// Quiet silences further callbacks but lets the copy run to the end.
					if (action == CopyFileCallbackAction.Quiet)
						callback = null;
				}
			}
			if (cancelled)
			{
				// Runs after both streams are closed, so the file can be deleted.
				destination.Delete();
				throw new OperationCanceledException("Copy cancelled: " + source.FullName);
			}
			// Reached only after a complete copy.
			File.SetLastWriteTimeUtc(destination.FullName, source.LastWriteTimeUtc);
		}
	}
}
