/*
 * Appends formatted entries to FileExplorer.log in the folder given by Favorites.Instance's
 * AppDataSubDir, and LogFatal adds an exception's message and stack trace.
 */
using System;
using System.IO;

namespace CalsaVel.RaldaVo.FileExplorer
{
	public class Logger
	{
		public static void LogFatal(string msg, Exception ex)
		{
			LogTo (Favorites.Instance?.AppDataSubDir, "FileExplorer Fatal Exception!\n{0}\n{1}\n{2}",
				msg, ex.Message, ex.StackTrace);
		}


		public static void Log (string format, params object[] args) {
			LogTo(Favorites.Instance?.AppDataSubDir, format, args);
		}


		public static void LogTo (string AppDataDir, string format, params object[] args) {
			lock (AppDataDir) {
				// Each entry is one "======== time: message" line ending in CRLF.
				File.AppendAllText(
					Path.Combine(AppDataDir, "FileExplorer.log"),
					string.Format("======== {0}: {1}\r\n", DateTime.Now, string.Format(format, args))
					);
			}
		}

	}
}
