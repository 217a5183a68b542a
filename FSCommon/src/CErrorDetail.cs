/*
 * Records a component's last error as a status code, an optional detail text, and the class and
 * method that reported it. It returns that error as a code, a description or a six-entry list.
 * Both public setters go through Set, which also reads the caller's method name from the stack.
 * Only an error set through SetTempErrorList is reset by Clear, so a permanent error stays until a
 * later Set overwrites it.
 */
using System;
using System.Diagnostics;
using MuxCommon;

namespace FSCommon
{
	//----------------------------------------------------------------------
	// Error information of the FS component
	//   GetErrorList: [0] "FS Component" [1] class [2] method [3] "" [4] "" [5] detail
	//----------------------------------------------------------------------
	public class CErrorDetail
	{
		private MuxStatusCode	m_eErrorCode;
		private string			m_pDetail;
		private string			m_pClassName;
		private string			m_pMethodName;
		private bool			m_bTemp;		// recoverable error, removed by Clear

		public CErrorDetail()
		{
			m_eErrorCode = MuxStatusCode.SUCCESS;
		}

		public void SetErrorList(MuxStatusCode code, object pObj)
		{
			SetErrorList(code, pObj, null);
		}

		public void SetErrorList(MuxStatusCode code, object pObj, string pDetail)
		{
			Set(code, pObj, pDetail, false);
		}

		// error that a later retry may recover from
		public void SetTempErrorList(MuxStatusCode code, object pObj, string pDetail)
		{
			Set(code, pObj, pDetail, true);
		}

		// clears a recoverable error
		public void Clear(object pObj)
		{
			if (m_bTemp)
			{
				m_eErrorCode = MuxStatusCode.SUCCESS;
				m_pDetail = null;
				m_pClassName = null;
				m_pMethodName = null;
				m_bTemp = false;
			}
		}

		public MuxStatusCode GetLastError()
		{
			return m_eErrorCode;
		}

		public string GetLastErrorDescription()
		{
			// When no detail text was given, a non-success code falls back to the shared status
			// string table; SUCCESS with no detail returns null.
			if (m_pDetail == null && m_eErrorCode != MuxStatusCode.SUCCESS)
			{
				return MuxBase.MuxNotice.GetStatusString(m_eErrorCode);
			}
			return m_pDetail;
		}

		public string[] GetErrorList()
		{
			string[] strlist = new string[6];
			for (int i = 0; i < strlist.Length; i++)
			{
				strlist[i] = "";
			}
			strlist[0] = "FS Component";
			strlist[1] = m_pClassName ?? "";
			strlist[2] = m_pMethodName ?? "";
			strlist[5] = GetLastErrorDescription() ?? "";
			return strlist;
		}

		private void Set(MuxStatusCode code, object pObj, string pDetail, bool bTemp)
		{
			m_eErrorCode = code;
			m_pDetail = pDetail;
			m_bTemp = bTemp;
			// With a null object the class and method names from the previous error are kept
			// alongside the new code.
			if (pObj != null)
			{
				m_pClassName = pObj.GetType().Name;
				// frame 0: Set, 1: SetErrorList/SetTempErrorList, 2: the caller
				StackTrace pStack = new StackTrace();
				// Frame 2 is normally the caller. When the two-argument SetErrorList forwards to
				// the three-argument one, an extra CErrorDetail frame sits at 2, so the caller
				// moves to frame 3.
				int n = (pStack.FrameCount > 3 && pStack.GetFrame(2).GetMethod().DeclaringType == typeof(CErrorDetail)) ? 3 : 2;
				if (pStack.FrameCount > n)
				{
					m_pMethodName = pStack.GetFrame(n).GetMethod().Name;
				}
			}
		}
	}

	//----------------------------------------------------------------------
	// FS status codes
	//----------------------------------------------------------------------
	public static class CFileSysStatusCode
	{
		public const MuxStatusCode MFS_ERROR_MULTIANGLE_INVALID_IFO = MuxStatusCode.MUX_SN_E_FS_ALLOCATOR_ERROR_FAIL_ALLOCATE;
	}

	//----------------------------------------------------------------------
	// Allocation type of a physical group (CPhysicalAllocationInfo.AllocationType)
	//----------------------------------------------------------------------
	public enum enumPhysicalGroup
	{
		Normal = 0,
		MultiAngle = 1,
		MultiStory = 2,
		BitStreamSlideShow = 3,
	}
}
