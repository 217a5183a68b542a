namespace CalsaVel.RaldaVo
{
	/// <summary>
	/// HRESULT values of the host's COM interfaces.
	/// </summary>
	public static class WinError
	{
		public const int S_OK = 0;
		public const int S_FALSE = 1;
		public const int E_FAIL = unchecked((int)0x80004005);
		public const int E_NOTIMPL = unchecked((int)0x80004001);
		public const int E_INVALIDARG = unchecked((int)0x80070057);
	}
}
