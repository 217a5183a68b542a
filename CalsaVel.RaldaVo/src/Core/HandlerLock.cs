using System;

namespace CalsaVel.RaldaVo
{
	/// <summary>
	/// Counts nested Lock() scopes so handlers can ignore the events their own code raises:
	/// <c>using (HandlerLock l = myLock.Lock()) {...}</c> and <c>if (myLock.Locked) return;</c>.
	/// </summary>
	public class HandlerLock : IDisposable
	{
		private int myCount;

		public bool Locked
		{
			get { return myCount > 0; }
		}

		/// <summary>
		/// Enters a scope; disposing the returned lock leaves it.
		/// </summary>
		public HandlerLock Lock()
		{
			++myCount;
			return this;
		}

		public void Dispose()
		{
			if (myCount > 0)
				--myCount;
		}
	}
}
