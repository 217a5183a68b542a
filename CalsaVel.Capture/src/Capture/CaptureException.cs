using System;
using System.Text;
using CalsaVel.RaldaVo;
using CalsaVel.RaldaVo.ExternalVideoDevice;

namespace CalsaVel.Capture
{
	/// <summary>
	/// A capture failure as the panel reports it: a message, optional context (AdditionalInfo)
	/// and detail lines that go to the host's error details.
	/// </summary>
	public class CaptureException : Exception
	{
		private readonly StringBuilder myDetails = new StringBuilder();

		public string AdditionalInfo;
		public bool IncludeErrorDetails = true;
		public IntPtr HwndOwner = IntPtr.Zero;
		public int Style = 0;
		public bool IsWarning = false;

		public CaptureException()
			: base(RC.LRZ("ExUnknown"))
		{
		}

		public CaptureException(string message)
			: base(message)
		{
		}

		public CaptureException(Exception inner)
			: base(RC.LRZ("ExUnknown"), inner)
		{
			AddErrorDetails(inner.Message);
		}

		/// <summary>
		/// The device's failure message carries its text under "Error" and its code under "HRESULT".
		/// </summary>
		public CaptureException(CaptureErrorEventArgs args)
			: base(ErrorText(args))
		{
			int hr;
			if (args.Message != null && WinError.S_OK == args.Message.FindInt32("HRESULT", 0, out hr))
				HResult = hr;
		}

		private static string ErrorText(CaptureErrorEventArgs args)
		{
			string text = null;
			if (args != null && args.Message != null)
				args.Message.FindString("Error", 0, out text);
			return String.IsNullOrEmpty(text) ? RC.LRZ("ExUnknown") : text;
		}

		public void AddErrorDetails(string format, params object[] args)
		{
			myDetails.AppendLine(args.Length == 0 ? format : String.Format(format, args));
		}

		public string ErrorDetails
		{
			get { return myDetails.ToString(); }
		}
	}
}
