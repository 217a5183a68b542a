/*
 * Exposes a native transport-stream muxing library to managed callers and also carries the
 * start-up and shutdown bookkeeping of a mixed managed and native module. Imported native entry
 * points cover the C runtime, critical sections and the native Construct/Destroy pairs. Setter
 * methods write coding-info fields into native structs at fixed byte offsets, and the PID checks
 * read one of those fields back. A progress triple is guarded by a critical section embedded in
 * its struct, so InitProgress must run before any other progress call. Module start-up follows a
 * set path: InitializeLanguageSupport raises the counter id, records a stage message in a GCHandle
 * (AllocHandle first, FreeHandle last), and rolls back through CleanupLanguageSupport on failure,
 * while OnDomainUnload and NativeExitCallback undo the shared static flags at teardown.
 */
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using Microsoft.VisualC;
using ts_comp;
using ts_comp.applicationtype;
using ts_comp.codinginfo;
using TS_Wapper;

internal partial class Module1
{
	/// <summary>
	/// Each static below is marked FixedAddressValueType, so every field keeps one address for the
	/// life of the domain and native code may hold a pointer to it. OnDomainUnload sets this flag
	/// to 1 with Interlocked.Exchange, so only the first call that finds it 0 runs teardown;
	/// ResetUninitializedFlag puts it back to 0.
	/// </summary>
	[FixedAddressValueType]
	internal static int uninitializedFlag;
	[FixedAddressValueType]
	internal static b.Progress.State vtableState;
	[FixedAddressValueType]
	internal static bool domainFlag;
	[FixedAddressValueType]
	internal static b.Progress.State nativeState;
	/// <summary>
	/// OnDomainUnload does nothing while this is 0; ResetInitializedFlag clears it.
	/// </summary>
	[FixedAddressValueType]
	internal static int initializedFlag;
	[FixedAddressValueType]
	internal static b.Progress.State processState;
	[FixedAddressValueType]
	internal static b.Progress.State appDomainState;
	/// <summary>
	/// The capacity, in entries, of the app-domain exit list. _initatexit_app_domain sets it to 32
	/// for a 128-byte block, which is 128 / 32 = 4 bytes per entry.
	/// </summary>
	[FixedAddressValueType]
	internal static uint __exit_list_size_app_domain;
	/// <summary>
	/// Holds the _encode_pointer result for the list block, not the raw AllocHGlobal address.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitbegin_app_domain;
	/// <summary>
	/// Starts equal to the beginning pointer, so a freshly initialised list holds no entries.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe delegate*<void>* __onexitend_app_domain;
	/// <summary>
	/// Raw GCHandle value. GetCurrentDomainHandle turns it back into a handle only when it is
	/// non-null, and AddDomainReference nulls it before calling vh.
	/// </summary>
	[FixedAddressValueType]
	internal static unsafe void* domainHandle;
	/// <summary>
	/// Counts AddDomainReference calls not yet matched by ReleaseDomainReference; when a release
	/// brings it to 0, vj() runs.
	/// </summary>
	[FixedAddressValueType]
	internal static int domainRefCount;
	/// <summary>
	/// The pointer this returns is what _initatexit_m and _initatexit_app_domain store as the begin
	/// and end of their exit lists.
	/// </summary>
	[DllImport("mscorwks.dll", EntryPoint = "_encode_pointer", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _encode_pointer(void* p0);
	/// <summary>
	/// Imports that give a decorated EntryPoint are bound by that exact string. Renaming the C#
	/// method is harmless, but changing the EntryPoint text changes which export is bound.
	/// </summary>
	[DllImport("msvcr80.dll", EntryPoint = "??2@YAPAXI@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* @new(uint p0);
	/// <summary>
	/// Arguments follow the CRT order: destination, destination capacity, source, then the maximum
	/// count to copy.
	/// </summary>
	[DllImport("msvcr80.dll", EntryPoint = "strncpy_s", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe int strncpy_s(sbyte* p0, uint p1, sbyte* p2, uint p3);
	/// <summary>
	/// The DllImport path is absolute, so the library is loaded from that location and not found
	/// through the search order.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("C:/WINDOWS/system32/KERNEL32.dll", EntryPoint = "DeleteCriticalSection", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DeleteCriticalSection(_RTL_CRITICAL_SECTION* p0);
	/// <summary>
	/// Declared without DllImport. Each Construct* method takes a pointer of its own type and
	/// returns one of the same type, and the matching Destroy* method takes such a pointer back.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe ts_comp.CNotice* ConstructNotice(ts_comp.CNotice* p0);
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DestroyNotice(ts_comp.CNotice* p0);
	/// <summary>
	/// Bound to RtlEnterCriticalSection in ntdll, while its Leave, Initialize and Delete partners
	/// come from KERNEL32. All four take the same _RTL_CRITICAL_SECTION pointer, which the progress
	/// methods place at byte 20 of CProgress.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("C:/WINDOWS/system32/ntdll.dll", EntryPoint = "RtlEnterCriticalSection", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public static extern unsafe void EnterCriticalSection(_RTL_CRITICAL_SECTION* p0);
	[DllImport("msvcr80.dll", EntryPoint = "??3@YAXPAX@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void delete(void* p0);
	[DllImport("msvcr80.dll", EntryPoint = "??_V@YAXPAX@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DeleteArray(void* p0);
	[DllImport("C:/WINDOWS/system32/KERNEL32.dll", EntryPoint = "LeaveCriticalSection", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void LeaveCriticalSection(_RTL_CRITICAL_SECTION* p0);
	[DllImport("C:/WINDOWS/system32/KERNEL32.dll", EntryPoint = "InitializeCriticalSection", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void InitializeCriticalSection(_RTL_CRITICAL_SECTION* p0);
	/// <summary>
	/// Returns the count of bytes before the terminating zero.
	/// </summary>
	[DllImport("msvcr80.dll", EntryPoint = "strlen", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe uint strlen(sbyte* p0);
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe void* AllocateArray(uint p0);
	/// <summary>
	/// With ThisCall, the first argument travels as the instance pointer.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcr80.dll", EntryPoint = "?vw@?<auto>@@YQ?AVexception@std@@Aavexception@1@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public static extern unsafe std.exception* CopyException(std.exception* p0, std.exception* p1);
	[DllImport("msvcr80.dll", EntryPoint = "?vx@?<auto>@@YIXAAVexception@std@@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe void DestroyException(std.exception* p0);
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe ts_comp.CStcSequence* ConstructStcSequence(ts_comp.CStcSequence* p0);
	/// <summary>
	/// Unlike the other constructors here, this one takes a uint and an int after the object
	/// pointer.
	/// </summary>
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	public static extern unsafe ts_comp.CTsMuxer* ConstructTsMuxer(ts_comp.CTsMuxer* p0, uint p1, int p2);
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe sbyte* GetNativeText();
	/// <summary>
	/// Besides the object pointer, it takes two narrow-string pointers, a CNotice pointer and a
	/// uint.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe ts_comp.CM2TS* ConstructM2TS(ts_comp.CM2TS* p0, sbyte* p1, sbyte* p2, ts_comp.CNotice* p3, uint p4);
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void DestroyM2TS(ts_comp.CM2TS* p0);
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern unsafe void* _getFiberPtrId();
	[DllImport("msvcr80.dll", EntryPoint = "?_amsg_exit@@YAXH@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void _amsg_exit(int p0);
	[MethodImpl(MethodImplOptions.Unmanaged | MethodImplOptions.PreserveSig)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void __security_init_cookie();
	/// <summary>
	/// The argument is a delay in milliseconds.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("C:/WINDOWS/system32/KERNEL32.dll", EntryPoint = "Sleep", SetLastError = true, CallingConvention = CallingConvention.StdCall)]
	public static extern void Sleep(uint p0);
	/// <summary>
	/// The two ThrowModuleLoadException overloads differ only in the exception argument and bind to
	/// separate exports. InitializeLanguageSupport calls this one with the message held in the
	/// handle.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("msvcr80.dll", EntryPoint = "?wd@?<auto>@@YAXPBDABVException@System@@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowModuleLoadException(string p0, Exception p1);
	[DllImport("msvcr80.dll", EntryPoint = "?wd@?<auto>@@YAXPBD@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ThrowModuleLoadException(string p0);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("msvcr80.dll", EntryPoint = "?we@?<auto>@@YAXXZ", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void ReportModuleFailure();
	/// <summary>
	/// CleanupLanguageSupport calls this with the exception that started the rollback and the one
	/// raised during it.
	/// </summary>
	[DllImport("msvcr80.dll", EntryPoint = "?wf@?<auto>@@YAXABVException@System@@0@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern void ThrowNestedException(Exception p0, Exception p1);
	/// <summary>
	/// RegisterForUnload passes OnDomainUnload here.
	/// </summary>
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("msvcr80.dll", EntryPoint = "?wg@?<auto>@@YAXPAVEventHandler@System@@@Z", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void RegisterModuleUninitializer(EventHandler p0);
	[DllImport("msvcr80.dll", EntryPoint = "_cexit", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	public static extern void _cexit();
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[DllImport("msvcr80.dll", EntryPoint = "terminate", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	public static extern void terminate();
	[DllImport("msvcr80.dll", EntryPoint = "__FrameUnwindFilter", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	[SuppressUnmanagedCodeSecurity]
	[MethodImpl(MethodImplOptions.Unmanaged)]
	public static extern unsafe int __FrameUnwindFilter(_EXCEPTION_POINTERS* p0);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcr80.dll", EntryPoint = "_decode_pointer", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	public static extern unsafe void* _decode_pointer(void* p0);
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("mscorwks.dll", EntryPoint = "_encoded_null", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
	public static extern unsafe void* _encoded_null();
	[MethodImpl(MethodImplOptions.Unmanaged)]
	[SuppressUnmanagedCodeSecurity]
	[DllImport("msvcr80.dll", EntryPoint = "?wi@?<auto>@@YAXPAVd@std@@@Z", SetLastError = true, CallingConvention = CallingConvention.ThisCall)]
	public static extern unsafe void DestroyStdObject(std.d* p0);

	/// <summary>
	/// Reads the byte at offset 4, the same byte SetStreamType writes. Every offset in this file
	/// must match the native struct layout, or reads and writes land in the wrong field.
	/// </summary>
	internal unsafe static byte GetStreamType(CAbstractStreamCodingInfo* t)
	{
		byte result = *((byte*)t + 4);
		return result;
	}

	/// <summary>
	/// Returns true when a PID is rejected for this stream kind. Accepted values are 4113 alone or
	/// the block 6912–6943 inclusive; t is never read. Example: 6920 passes both tests, so the
	/// result is false, while 4114 falls outside both and gives true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsInvalidMpeg2VideoPid(CMpeg2VideoStreamCodingInfo* t, ushort pid)
	{
		int num;
		// Both bounds are 4113, so this test admits exactly one value.
		if (pid >= 4113 && pid <= 4113)
		{
			num = 0;
		}
		else if (pid < 6912 || pid > 6943)
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		bool result = (byte)num != 0;
		return result;
	}

	/// <summary>
	/// Same shape as the MPEG-2 check, but the first window is 4113–4115. Example: 4114 gives false
	/// here, although the MPEG-2 and VC-1 checks return true for it.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsInvalidMpeg4VideoPid(CMpeg4VideoStreamCodingInfo* t, ushort pid)
	{
		int num;
		if (pid >= 4113 && pid <= 4115)
		{
			num = 0;
		}
		else if (pid < 6912 || pid > 6943)
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		bool result = (byte)num != 0;
		return result;
	}

	/// <summary>
	/// Accepts exactly the same PIDs as IsInvalidMpeg2VideoPid: 4113, or 6912–6943.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsInvalidVc1VideoPid(CVc1VideoStreamCodingInfo* t, ushort pid)
	{
		int num;
		if (pid >= 4113 && pid <= 4113)
		{
			num = 0;
		}
		else if (pid < 6912 || pid > 6943)
		{
			num = 1;
		}
		else
		{
			num = 0;
		}
		bool result = (byte)num != 0;
		return result;
	}

	/// <summary>
	/// Only the 32 values 4352–4383 are accepted; every other PID returns true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsInvalidLpcmAudioPid(CHdmvLpcmAudioStreamCodingInfo* t, ushort pid)
	{
		int num;
		if (pid >= 4352 && pid <= 4383)
		{
			num = 0;
		}
		else
		{
			num = 1;
		}
		bool result = (byte)num != 0;
		return result;
	}

	/// <summary>
	/// Picks the PID window from the int at byte offset 8, the field SetAc3StreamType stores.
	/// Subtypes 0–2 accept 4352–4383, and subtypes 3–4 accept 6656–6687. Example: with subtype 3,
	/// PID 4360 gives true and 6660 gives false.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsInvalidAc3AudioPid(CAc3AudioStreamCodingInfo* t, ushort pid)
	{
		bool result;
		switch (*((int*)t + 2))
		{
		case 0:
		case 1:
		case 2:
		{
			int num2;
			if (pid >= 4352 && pid <= 4383)
			{
				num2 = 0;
			}
			else
			{
				num2 = 1;
			}
			result = (byte)num2 != 0;
			break;
		}
		case 3:
		case 4:
		{
			int num;
			if (pid >= 6656 && pid <= 6687)
			{
				num = 0;
			}
			else
			{
				num = 1;
			}
			result = (byte)num != 0;
			break;
		}
		// Any other subtype value makes every PID count as accepted, because the result is false.
		default:
			result = false;
			break;
		}
		return result;
	}

	/// <summary>
	/// Reads the int at byte offset 8 through its own struct type, with the same subtype cases and
	/// PID windows as the AC-3 check.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsInvalidDtsAudioPid(CDtsAudioStreamCodingInfo* t, ushort pid)
	{
		bool result;
		switch (*((int*)t + 2))
		{
		case 0:
		case 1:
		case 2:
		{
			int num2;
			if (pid >= 4352 && pid <= 4383)
			{
				num2 = 0;
			}
			else
			{
				num2 = 1;
			}
			result = (byte)num2 != 0;
			break;
		}
		case 3:
		case 4:
		{
			int num;
			if (pid >= 6656 && pid <= 6687)
			{
				num = 0;
			}
			else
			{
				num = 1;
			}
			result = (byte)num != 0;
			break;
		}
		default:
			result = false;
			break;
		}
		return result;
	}

	/// <summary>
	/// Accepts the 160 values 4608–4767 inclusive.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsInvalidPresentationGraphicsPid(CPresentationGraphicsStreamCodingInfo* t, ushort pid)
	{
		int num;
		if (pid >= 4608 && pid <= 4767)
		{
			num = 0;
		}
		else
		{
			num = 1;
		}
		bool result = (byte)num != 0;
		return result;
	}

	/// <summary>
	/// Accepts the 96 values 5120–5215 inclusive.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsInvalidInteractiveGraphicsPid(CInteractiveGraphicsStreamCodingInfo* t, ushort pid)
	{
		int num;
		if (pid >= 5120 && pid <= 5215)
		{
			num = 0;
		}
		else
		{
			num = 1;
		}
		bool result = (byte)num != 0;
		return result;
	}

	/// <summary>
	/// Both bounds are 6144, so only that single PID is accepted.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool IsInvalidTextSubtitlePid(CTextSubtitleStreamCodingInfo* t, ushort pid)
	{
		int num;
		if (pid >= 6144 && pid <= 6144)
		{
			num = 0;
		}
		else
		{
			num = 1;
		}
		bool result = (byte)num != 0;
		return result;
	}

	/// <summary>
	/// Sets up the critical section at byte 20 of CProgress. SetProgress, GetProgress and
	/// ResetProgress all enter that section, so this must run first. It leaves the three counters
	/// untouched and always returns true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool InitProgress(CProgress* t)
	{
		InitializeCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)t + 20));
		const bool result = true;
		return result;
	}

	/// <summary>
	/// Stores dividend, divisor and status at byte offsets 8, 12 and 16 inside one lock hold, so
	/// GetProgress never sees a dividend from one call paired with a divisor from another. The
	/// uint-to-int casts keep the bit pattern: 4000000000u is stored as a negative int and reads
	/// back as 4000000000u.
	/// </summary>
	internal unsafe static void SetProgress(CProgress* t, uint uiDividend, uint uiDivisor, int eMuxStatus)
	{
		EnterCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)t + 20));
		*((int*)t + 2) = (int)uiDividend;
		*((int*)t + 3) = (int)uiDivisor;
		*((int*)t + 4) = eMuxStatus;
		LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)t + 20));
	}

	/// <summary>
	/// Copies the three ints under the same lock, so the returned triple always comes from a single
	/// SetProgress or ResetProgress call.
	/// </summary>
	internal unsafe static void GetProgress(CProgress* t, uint* puiDividend, uint* puiDivisor, int* eMuxStatus)
	{
		EnterCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)t + 20));
		*((int*)puiDividend) = *((int*)t + 2);
		*((int*)puiDivisor) = *((int*)t + 3);
		*((int*)eMuxStatus) = *((int*)t + 4);
		LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)t + 20));
	}

	/// <summary>
	/// Resets to 0, 1 and 0. The divisor becomes 1, not 0, so the pair reads as 0/1 and any
	/// quotient taken from it stays defined.
	/// </summary>
	internal unsafe static void ResetProgress(CProgress* t)
	{
		EnterCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)t + 20));
		*((int*)t + 2) = 0;
		*((int*)t + 3) = 1;
		*((int*)t + 4) = 0;
		LeaveCriticalSection((_RTL_CRITICAL_SECTION*)((byte*)t + 20));
	}

	/// <summary>
	/// Writes byte offset 4, which SetAc3StreamType also sets through this method.
	/// </summary>
	internal unsafe static void SetStreamType(CAbstractStreamCodingInfo* t, byte streamType)
	{
		*((byte*)t + 4) = streamType;
	}

	/// <summary>
	/// The MPEG-2 layout places format, frame rate and aspect ratio in bytes 8–10, and the int
	/// written by SetMpeg2ProfileAndLevel in bytes 12–15.
	/// </summary>
	internal unsafe static void SetMpeg2VideoFormat(CMpeg2VideoStreamCodingInfo* t, byte videoFormat)
	{
		*((byte*)t + 8) = videoFormat;
	}

	internal unsafe static void SetMpeg2FrameRate(CMpeg2VideoStreamCodingInfo* t, byte frameRate)
	{
		*((byte*)t + 9) = frameRate;
	}

	internal unsafe static void SetMpeg2AspectRatio(CMpeg2VideoStreamCodingInfo* t, byte aspectRatio)
	{
		*((byte*)t + 10) = aspectRatio;
	}

	/// <summary>
	/// Int index 3 is byte offset 12, the first aligned int after the single-byte fields at 8–10.
	/// </summary>
	internal unsafe static void SetMpeg2ProfileAndLevel(CMpeg2VideoStreamCodingInfo* t, int profileAndLevelIndication)
	{
		*((int*)t + 3) = profileAndLevelIndication;
	}

	/// <summary>
	/// The MVC enable flag sits at byte 58, right after the MVC fields at bytes 46–57 that the
	/// setters below fill.
	/// </summary>
	internal unsafe static void SetMpeg4MvcEnabled(CMpeg4VideoStreamCodingInfo* t, [MarshalAs(UnmanagedType.U1)] bool flag)
	{
		*((bool*)t + 58) = flag;
	}

	/// <summary>
	/// Short index 23 is byte offset 46. The ushort-to-short cast keeps the bits, so 65535 is
	/// stored as -1.
	/// </summary>
	internal unsafe static void SetMpeg4AverageBitRate(CMpeg4VideoStreamCodingInfo* t, ushort average_bit_rate)
	{
		*((short*)t + 23) = (short)average_bit_rate;
	}

	internal unsafe static void SetMpeg4MaximumBitRate(CMpeg4VideoStreamCodingInfo* t, ushort maximum_bit_rate)
	{
		*((short*)t + 24) = (short)maximum_bit_rate;
	}

	/// <summary>
	/// Short indexes 25 and 26 cover bytes 50–53, between the bit rates at 46–49 and the temporal
	/// ids at 54–55.
	/// </summary>
	internal unsafe static void SetMpeg4ViewOrderIndexMin(CMpeg4VideoStreamCodingInfo* t, ushort view_order_index_min)
	{
		*((short*)t + 25) = (short)view_order_index_min;
	}

	internal unsafe static void SetMpeg4ViewOrderIndexMax(CMpeg4VideoStreamCodingInfo* t, ushort view_order_index_max)
	{
		*((short*)t + 26) = (short)view_order_index_max;
	}

	internal unsafe static void SetMpeg4TemporalIdStart(CMpeg4VideoStreamCodingInfo* t, byte temporal_id_start)
	{
		*((byte*)t + 54) = temporal_id_start;
	}

	internal unsafe static void SetMpeg4TemporalIdEnd(CMpeg4VideoStreamCodingInfo* t, byte temporal_id_end)
	{
		*((byte*)t + 55) = temporal_id_end;
	}

	/// <summary>
	/// Bytes 56 and 57 end the MVC group, just before its enable flag at 58.
	/// </summary>
	internal unsafe static void SetMpeg4NoSeiNalUnitPresent(CMpeg4VideoStreamCodingInfo* t, byte no_sei_nal_unit_present)
	{
		*((byte*)t + 56) = no_sei_nal_unit_present;
	}

	internal unsafe static void SetMpeg4NoPrefixNalUnitPresent(CMpeg4VideoStreamCodingInfo* t, byte no_prefix_nal_unit_present)
	{
		*((byte*)t + 57) = no_prefix_nal_unit_present;
	}

	/// <summary>
	/// Bytes 8–10 carry format, frame rate and aspect ratio at the same offsets as the MPEG-2
	/// struct.
	/// </summary>
	internal unsafe static void SetMpeg4VideoFormat(CMpeg4VideoStreamCodingInfo* t, byte videoFormat)
	{
		*((byte*)t + 8) = videoFormat;
	}

	internal unsafe static void SetMpeg4FrameRate(CMpeg4VideoStreamCodingInfo* t, byte frameRate)
	{
		*((byte*)t + 9) = frameRate;
	}

	internal unsafe static void SetMpeg4AspectRatio(CMpeg4VideoStreamCodingInfo* t, byte aspectRatio)
	{
		*((byte*)t + 10) = aspectRatio;
	}

	/// <summary>
	/// Bytes 11–14 hold profile, level, the frame-MBS flag and long GOP; the separate
	/// AVC-descriptor profile and level sit at 15 and 16.
	/// </summary>
	internal unsafe static void SetMpeg4ProfileIdc(CMpeg4VideoStreamCodingInfo* t, byte profile_idc)
	{
		*((byte*)t + 11) = profile_idc;
	}

	internal unsafe static void SetMpeg4LevelIdc(CMpeg4VideoStreamCodingInfo* t, byte level_idc)
	{
		*((byte*)t + 12) = level_idc;
	}

	internal unsafe static void SetMpeg4FrameMbsOnlyFlag(CMpeg4VideoStreamCodingInfo* t, byte frame_mbs_only_flag)
	{
		*((byte*)t + 13) = frame_mbs_only_flag;
	}

	internal unsafe static void SetMpeg4LongGop(CMpeg4VideoStreamCodingInfo* t, byte long_GOP)
	{
		*((byte*)t + 14) = long_GOP;
	}

	/// <summary>
	/// The AVC descriptor enable flag is at byte 23, right after the AVC fields at bytes 15–22.
	/// </summary>
	internal unsafe static void SetMpeg4AvcDescriptorEnabled(CMpeg4VideoStreamCodingInfo* t, [MarshalAs(UnmanagedType.U1)] bool flag)
	{
		*((bool*)t + 23) = flag;
	}

	internal unsafe static void SetMpeg4AvcProfileIdc(CMpeg4VideoStreamCodingInfo* t, byte profile_idc)
	{
		*((byte*)t + 15) = profile_idc;
	}

	internal unsafe static void SetMpeg4AvcLevelIdc(CMpeg4VideoStreamCodingInfo* t, byte level_idc)
	{
		*((byte*)t + 16) = level_idc;
	}

	internal unsafe static void SetMpeg4ConstraintSet0Flag(CMpeg4VideoStreamCodingInfo* t, byte constraint_set0_flag)
	{
		*((byte*)t + 17) = constraint_set0_flag;
	}

	internal unsafe static void SetMpeg4ConstraintSet1Flag(CMpeg4VideoStreamCodingInfo* t, byte constraint_set1_flag)
	{
		*((byte*)t + 18) = constraint_set1_flag;
	}

	internal unsafe static void SetMpeg4ConstraintSet2Flag(CMpeg4VideoStreamCodingInfo* t, byte constraint_set2_flag)
	{
		*((byte*)t + 19) = constraint_set2_flag;
	}

	internal unsafe static void SetMpeg4AvcCompatibleFlags(CMpeg4VideoStreamCodingInfo* t, byte AVC_compatible_flags)
	{
		*((byte*)t + 20) = AVC_compatible_flags;
	}

	internal unsafe static void SetMpeg4AvcStillPresent(CMpeg4VideoStreamCodingInfo* t, byte AVC_still_present)
	{
		*((byte*)t + 21) = AVC_still_present;
	}

	internal unsafe static void SetMpeg4Avc24HourPictureFlag(CMpeg4VideoStreamCodingInfo* t, byte AVC_24_hour_picture_flag)
	{
		*((byte*)t + 22) = AVC_24_hour_picture_flag;
	}

	/// <summary>
	/// The HRD enable flag is at byte 44, past the HRD fields at bytes 24–42.
	/// </summary>
	internal unsafe static void SetMpeg4HrdDescriptorEnabled(CMpeg4VideoStreamCodingInfo* t, [MarshalAs(UnmanagedType.U1)] bool flag)
	{
		*((bool*)t + 44) = flag;
	}

	internal unsafe static void SetMpeg4HrdManagementValidFlag(CMpeg4VideoStreamCodingInfo* t, byte hrd_management_valid_flag)
	{
		*((byte*)t + 24) = hrd_management_valid_flag;
	}

	internal unsafe static void SetMpeg4PictureAndTimingInfoPreset(CMpeg4VideoStreamCodingInfo* t, byte picture_and_timing_info_preset)
	{
		*((byte*)t + 25) = picture_and_timing_info_preset;
	}

	internal unsafe static void SetMpeg4Use90kHzFlag(CMpeg4VideoStreamCodingInfo* t, byte _90kHz_flag)
	{
		*((byte*)t + 26) = _90kHz_flag;
	}

	/// <summary>
	/// Int index 7 is byte offset 28. N, K and num_units_in_tick fill bytes 28, 32 and 36; as with
	/// the other casts, a uint keeps its bit pattern.
	/// </summary>
	internal unsafe static void SetMpeg4N(CMpeg4VideoStreamCodingInfo* t, uint _N)
	{
		*((int*)t + 7) = (int)_N;
	}

	internal unsafe static void SetMpeg4K(CMpeg4VideoStreamCodingInfo* t, uint _K)
	{
		*((int*)t + 8) = (int)_K;
	}

	internal unsafe static void SetMpeg4NumUnitsInTick(CMpeg4VideoStreamCodingInfo* t, uint num_units_in_tick)
	{
		*((int*)t + 9) = (int)num_units_in_tick;
	}

	/// <summary>
	/// Bytes 40–42 close the HRD group before its enable flag at 44.
	/// </summary>
	internal unsafe static void SetMpeg4FixedFrameRateFlag(CMpeg4VideoStreamCodingInfo* t, byte fixed_frame_rate_flag)
	{
		*((byte*)t + 40) = fixed_frame_rate_flag;
	}

	internal unsafe static void SetMpeg4TemporalPocFlag(CMpeg4VideoStreamCodingInfo* t, byte temporal_poc_flag)
	{
		*((byte*)t + 41) = temporal_poc_flag;
	}

	internal unsafe static void SetMpeg4PictureToDisplayConversionFlag(CMpeg4VideoStreamCodingInfo* t, byte picture_to_display_conversion_flag)
	{
		*((byte*)t + 42) = picture_to_display_conversion_flag;
	}

	/// <summary>
	/// The VC-1 fields profile, level and long EPS occupy bytes 8–10.
	/// </summary>
	internal unsafe static void SetVc1Profile(CVc1VideoStreamCodingInfo* t, byte profile)
	{
		*((byte*)t + 8) = profile;
	}

	internal unsafe static void SetVc1Level(CVc1VideoStreamCodingInfo* t, byte level)
	{
		*((byte*)t + 9) = level;
	}

	internal unsafe static void SetVc1LongEps(CVc1VideoStreamCodingInfo* t, byte long_EPS)
	{
		*((byte*)t + 10) = long_EPS;
	}

	/// <summary>
	/// The LPCM fields channel assignment, sampling frequency and bits per sample occupy bytes
	/// 8–10.
	/// </summary>
	internal unsafe static void SetLpcmChannelAssignment(CHdmvLpcmAudioStreamCodingInfo* t, byte channelAssignment)
	{
		*((byte*)t + 8) = channelAssignment;
	}

	internal unsafe static void SetLpcmSamplingFrequency(CHdmvLpcmAudioStreamCodingInfo* t, byte samplingFrequency)
	{
		*((byte*)t + 9) = samplingFrequency;
	}

	internal unsafe static void SetLpcmBitPerSample(CHdmvLpcmAudioStreamCodingInfo* t, byte bitPerSample)
	{
		*((byte*)t + 10) = bitPerSample;
	}

	/// <summary>
	/// Stores the subtype at byte 8, which the AC-3 PID check reads, and then derives the
	/// stream-type byte: 0 gives 129, 1 gives 132, 2 gives 131, and 3 or 4 give 161. Example: 2
	/// stores 2, then sets 131. A value such as 5 is stored, but the stream type keeps its old
	/// value and the PID check then accepts every PID.
	/// </summary>
	internal unsafe static void SetAc3StreamType(CAc3AudioStreamCodingInfo* t, int ac3StreamType)
	{
		*((int*)t + 2) = ac3StreamType;
		if (ac3StreamType != 0)
		{
			if (ac3StreamType != 1)
			{
				if (ac3StreamType != 2)
				{
					// Subtypes 3 and 4 share one stream type, just as they share the 6656–6687
					// window in IsInvalidAc3AudioPid.
					if (ac3StreamType != 4 && ac3StreamType != 3)
					{
						return;
					}
					SetStreamType((CAbstractStreamCodingInfo*)t, 161);
				}
				else
				{
					SetStreamType((CAbstractStreamCodingInfo*)t, 131);
				}
			}
			else
			{
				SetStreamType((CAbstractStreamCodingInfo*)t, 132);
			}
		}
		else
		{
			SetStreamType((CAbstractStreamCodingInfo*)t, 129);
		}
	}

	/// <summary>
	/// The byte fields from sample rate code to langcod2 occupy consecutive offsets 12–20.
	/// </summary>
	internal unsafe static void SetAc3SampleRateCode(CAc3AudioStreamCodingInfo* t, byte sampleRateCode)
	{
		*((byte*)t + 12) = sampleRateCode;
	}

	internal unsafe static void SetAc3Bsid(CAc3AudioStreamCodingInfo* t, byte bsid)
	{
		*((byte*)t + 13) = bsid;
	}

	internal unsafe static void SetAc3BitRateCode(CAc3AudioStreamCodingInfo* t, byte bitRateCode)
	{
		*((byte*)t + 14) = bitRateCode;
	}

	internal unsafe static void SetAc3Dsurmod(CAc3AudioStreamCodingInfo* t, byte dsurmod)
	{
		*((byte*)t + 15) = dsurmod;
	}

	internal unsafe static void SetAc3Bsmod(CAc3AudioStreamCodingInfo* t, byte bsmod)
	{
		*((byte*)t + 16) = bsmod;
	}

	internal unsafe static void SetAc3Acmod(CAc3AudioStreamCodingInfo* t, byte acmod)
	{
		*((byte*)t + 17) = acmod;
	}

	internal unsafe static void SetAc3FullSvc(CAc3AudioStreamCodingInfo* t, byte fullSvc)
	{
		*((byte*)t + 18) = fullSvc;
	}

	internal unsafe static void SetAc3Langcod(CAc3AudioStreamCodingInfo* t, byte langcod)
	{
		*((byte*)t + 19) = langcod;
	}

	internal unsafe static void SetAc3Langcod2(CAc3AudioStreamCodingInfo* t, byte langcod2)
	{
		*((byte*)t + 20) = langcod2;
	}

	/// <summary>
	/// Int index 6 is byte offset 24, the first aligned int after the byte fields that end at 20.
	/// </summary>
	internal unsafe static void SetAc3MlpSamplingRate(CAc3AudioStreamCodingInfo* t, int mlpSamplingRate)
	{
		*((int*)t + 6) = mlpSamplingRate;
	}

	/// <summary>
	/// Each TimeBasedSlideShowSetting method returns a fixed value and never reads t, so the answer
	/// is the same for any instance. The nonzero ones are 01 and 02 (1), 03, 12 and 15 (32), 05
	/// (160), 07 (96), 17 (6000000) and 19 (2).
	/// </summary>
	internal unsafe static uint TimeBasedSlideShowSetting01(CTimeBasedSlideShow* t)
	{
		uint result = 1u;
		return result;
	}

	internal unsafe static uint TimeBasedSlideShowSetting02(CTimeBasedSlideShow* t)
	{
		uint result = 1u;
		return result;
	}

	internal unsafe static uint TimeBasedSlideShowSetting03(CTimeBasedSlideShow* t)
	{
		uint result = 32u;
		return result;
	}

	internal unsafe static uint TimeBasedSlideShowSetting04(CTimeBasedSlideShow* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TimeBasedSlideShowSetting05(CTimeBasedSlideShow* t)
	{
		uint result = 160u;
		return result;
	}

	internal unsafe static uint TimeBasedSlideShowSetting06(CTimeBasedSlideShow* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TimeBasedSlideShowSetting07(CTimeBasedSlideShow* t)
	{
		uint result = 96u;
		return result;
	}

	internal unsafe static uint TimeBasedSlideShowSetting08(CTimeBasedSlideShow* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TimeBasedSlideShowSetting09(CTimeBasedSlideShow* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TimeBasedSlideShowSetting11(CTimeBasedSlideShow* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TimeBasedSlideShowSetting12(CTimeBasedSlideShow* t)
	{
		uint result = 32u;
		return result;
	}

	internal unsafe static uint TimeBasedSlideShowSetting13(CTimeBasedSlideShow* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TimeBasedSlideShowSetting15(CTimeBasedSlideShow* t)
	{
		uint result = 32u;
		return result;
	}

	internal unsafe static uint TimeBasedSlideShowSetting16(CTimeBasedSlideShow* t)
	{
		const uint result = 0u;
		return result;
	}

	/// <summary>
	/// The largest value in this group; the same 6000000 recurs in several other groups' Setting15.
	/// </summary>
	internal unsafe static uint TimeBasedSlideShowSetting17(CTimeBasedSlideShow* t)
	{
		const uint result = 6000000u;
		return result;
	}

	internal unsafe static uint TimeBasedSlideShowSetting19(CTimeBasedSlideShow* t)
	{
		const uint result = 2u;
		return result;
	}

	internal unsafe static uint TimeBasedSlideShowSetting20(CTimeBasedSlideShow* t)
	{
		const uint result = 0u;
		return result;
	}

	/// <summary>
	/// The browsable main-path settings are constants too, with t unused. The nonzero values are 01
	/// and 02 (1), 05 (160), 07 (96), 15 (1875000) and 17 (2).
	/// </summary>
	internal unsafe static uint BrowsableMainPathSetting01(CBrowsableSlideShowForMainPath* t)
	{
		uint result = 1u;
		return result;
	}

	internal unsafe static uint BrowsableMainPathSetting02(CBrowsableSlideShowForMainPath* t)
	{
		uint result = 1u;
		return result;
	}

	internal unsafe static uint BrowsableMainPathSetting03(CBrowsableSlideShowForMainPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableMainPathSetting04(CBrowsableSlideShowForMainPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableMainPathSetting05(CBrowsableSlideShowForMainPath* t)
	{
		uint result = 160u;
		return result;
	}

	internal unsafe static uint BrowsableMainPathSetting06(CBrowsableSlideShowForMainPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableMainPathSetting07(CBrowsableSlideShowForMainPath* t)
	{
		uint result = 96u;
		return result;
	}

	internal unsafe static uint BrowsableMainPathSetting08(CBrowsableSlideShowForMainPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableMainPathSetting09(CBrowsableSlideShowForMainPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableMainPathSetting10(CBrowsableSlideShowForMainPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableMainPathSetting11(CBrowsableSlideShowForMainPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableMainPathSetting12(CBrowsableSlideShowForMainPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableMainPathSetting13(CBrowsableSlideShowForMainPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableMainPathSetting14(CBrowsableSlideShowForMainPath* t)
	{
		const uint result = 0u;
		return result;
	}

	/// <summary>
	/// 1875000 here, against 6000000 in most other groups and 250000 for the browsable sub path.
	/// </summary>
	internal unsafe static uint BrowsableMainPathSetting15(CBrowsableSlideShowForMainPath* t)
	{
		const uint result = 1875000u;
		return result;
	}

	internal unsafe static uint BrowsableMainPathSetting17(CBrowsableSlideShowForMainPath* t)
	{
		const uint result = 2u;
		return result;
	}

	internal unsafe static uint BrowsableMainPathSetting18(CBrowsableSlideShowForMainPath* t)
	{
		const uint result = 0u;
		return result;
	}

	/// <summary>
	/// In the browsable sub-path group, only 03 and 04 (1), 15 (250000) and 17 (2) are nonzero.
	/// </summary>
	internal unsafe static uint BrowsableSubPathSetting01(CBrowsableSlideShowForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableSubPathSetting02(CBrowsableSlideShowForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableSubPathSetting03(CBrowsableSlideShowForSubPath* t)
	{
		uint result = 1u;
		return result;
	}

	internal unsafe static uint BrowsableSubPathSetting04(CBrowsableSlideShowForSubPath* t)
	{
		uint result = 1u;
		return result;
	}

	internal unsafe static uint BrowsableSubPathSetting05(CBrowsableSlideShowForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableSubPathSetting06(CBrowsableSlideShowForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableSubPathSetting07(CBrowsableSlideShowForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableSubPathSetting08(CBrowsableSlideShowForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableSubPathSetting09(CBrowsableSlideShowForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableSubPathSetting10(CBrowsableSlideShowForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableSubPathSetting11(CBrowsableSlideShowForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableSubPathSetting12(CBrowsableSlideShowForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableSubPathSetting13(CBrowsableSlideShowForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableSubPathSetting14(CBrowsableSlideShowForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint BrowsableSubPathSetting15(CBrowsableSlideShowForSubPath* t)
	{
		const uint result = 250000u;
		return result;
	}

	internal unsafe static uint BrowsableSubPathSetting17(CBrowsableSlideShowForSubPath* t)
	{
		const uint result = 2u;
		return result;
	}

	internal unsafe static uint BrowsableSubPathSetting18(CBrowsableSlideShowForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	/// <summary>
	/// In the menu sub-path group, only 07 and 08 (1) and 15 (6000000) are nonzero; 17 returns 0
	/// here, where several other groups return 2.
	/// </summary>
	internal unsafe static uint MenuSubPathSetting01(CInteractiveGraphicsMenuForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MenuSubPathSetting02(CInteractiveGraphicsMenuForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MenuSubPathSetting03(CInteractiveGraphicsMenuForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MenuSubPathSetting04(CInteractiveGraphicsMenuForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MenuSubPathSetting05(CInteractiveGraphicsMenuForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MenuSubPathSetting06(CInteractiveGraphicsMenuForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MenuSubPathSetting07(CInteractiveGraphicsMenuForSubPath* t)
	{
		uint result = 1u;
		return result;
	}

	internal unsafe static uint MenuSubPathSetting08(CInteractiveGraphicsMenuForSubPath* t)
	{
		uint result = 1u;
		return result;
	}

	internal unsafe static uint MenuSubPathSetting09(CInteractiveGraphicsMenuForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MenuSubPathSetting10(CInteractiveGraphicsMenuForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MenuSubPathSetting11(CInteractiveGraphicsMenuForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MenuSubPathSetting12(CInteractiveGraphicsMenuForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MenuSubPathSetting13(CInteractiveGraphicsMenuForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MenuSubPathSetting14(CInteractiveGraphicsMenuForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MenuSubPathSetting15(CInteractiveGraphicsMenuForSubPath* t)
	{
		const uint result = 6000000u;
		return result;
	}

	internal unsafe static uint MenuSubPathSetting17(CInteractiveGraphicsMenuForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MenuSubPathSetting18(CInteractiveGraphicsMenuForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	/// <summary>
	/// In the text-subtitle sub-path group, only 09 and 10 (1) and 15 (6000000) are nonzero.
	/// </summary>
	internal unsafe static uint TextSubtitleSubPathSetting01(CTextSubtitleForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TextSubtitleSubPathSetting02(CTextSubtitleForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TextSubtitleSubPathSetting03(CTextSubtitleForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TextSubtitleSubPathSetting04(CTextSubtitleForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TextSubtitleSubPathSetting05(CTextSubtitleForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TextSubtitleSubPathSetting06(CTextSubtitleForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TextSubtitleSubPathSetting07(CTextSubtitleForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TextSubtitleSubPathSetting08(CTextSubtitleForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TextSubtitleSubPathSetting09(CTextSubtitleForSubPath* t)
	{
		uint result = 1u;
		return result;
	}

	internal unsafe static uint TextSubtitleSubPathSetting10(CTextSubtitleForSubPath* t)
	{
		uint result = 1u;
		return result;
	}

	internal unsafe static uint TextSubtitleSubPathSetting11(CTextSubtitleForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TextSubtitleSubPathSetting12(CTextSubtitleForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TextSubtitleSubPathSetting13(CTextSubtitleForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TextSubtitleSubPathSetting14(CTextSubtitleForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TextSubtitleSubPathSetting15(CTextSubtitleForSubPath* t)
	{
		const uint result = 6000000u;
		return result;
	}

	internal unsafe static uint TextSubtitleSubPathSetting17(CTextSubtitleForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint TextSubtitleSubPathSetting18(CTextSubtitleForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	/// <summary>
	/// In the elementary-stream sub-path group, the nonzero values are 03, 11 and 13 (32), 05
	/// (160), 07 (96), 15 (6000000) and 17 (2).
	/// </summary>
	internal unsafe static uint EsSubPathSetting01(COneOrMoreEsForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint EsSubPathSetting02(COneOrMoreEsForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint EsSubPathSetting03(COneOrMoreEsForSubPath* t)
	{
		uint result = 32u;
		return result;
	}

	internal unsafe static uint EsSubPathSetting04(COneOrMoreEsForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint EsSubPathSetting05(COneOrMoreEsForSubPath* t)
	{
		uint result = 160u;
		return result;
	}

	internal unsafe static uint EsSubPathSetting06(COneOrMoreEsForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint EsSubPathSetting07(COneOrMoreEsForSubPath* t)
	{
		uint result = 96u;
		return result;
	}

	internal unsafe static uint EsSubPathSetting08(COneOrMoreEsForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint EsSubPathSetting09(COneOrMoreEsForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint EsSubPathSetting10(COneOrMoreEsForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint EsSubPathSetting11(COneOrMoreEsForSubPath* t)
	{
		uint result = 32u;
		return result;
	}

	internal unsafe static uint EsSubPathSetting12(COneOrMoreEsForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint EsSubPathSetting13(COneOrMoreEsForSubPath* t)
	{
		uint result = 32u;
		return result;
	}

	internal unsafe static uint EsSubPathSetting14(COneOrMoreEsForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint EsSubPathSetting15(COneOrMoreEsForSubPath* t)
	{
		const uint result = 6000000u;
		return result;
	}

	internal unsafe static uint EsSubPathSetting17(COneOrMoreEsForSubPath* t)
	{
		const uint result = 2u;
		return result;
	}

	internal unsafe static uint EsSubPathSetting18(COneOrMoreEsForSubPath* t)
	{
		const uint result = 0u;
		return result;
	}

	/// <summary>
	/// The dependent-view group returns 128 from 05 and 64 from 07, where other groups use 160 and
	/// 96. It is the only group whose 18 returns 1, and it adds a bool setting, 19.
	/// </summary>
	internal unsafe static uint MvcDependentViewSetting01(CMpeg4MvcDependentView* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MvcDependentViewSetting02(CMpeg4MvcDependentView* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MvcDependentViewSetting03(CMpeg4MvcDependentView* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MvcDependentViewSetting04(CMpeg4MvcDependentView* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MvcDependentViewSetting05(CMpeg4MvcDependentView* t)
	{
		uint result = 128u;
		return result;
	}

	internal unsafe static uint MvcDependentViewSetting06(CMpeg4MvcDependentView* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MvcDependentViewSetting07(CMpeg4MvcDependentView* t)
	{
		uint result = 64u;
		return result;
	}

	internal unsafe static uint MvcDependentViewSetting08(CMpeg4MvcDependentView* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MvcDependentViewSetting09(CMpeg4MvcDependentView* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MvcDependentViewSetting10(CMpeg4MvcDependentView* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MvcDependentViewSetting11(CMpeg4MvcDependentView* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MvcDependentViewSetting12(CMpeg4MvcDependentView* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MvcDependentViewSetting13(CMpeg4MvcDependentView* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MvcDependentViewSetting14(CMpeg4MvcDependentView* t)
	{
		const uint result = 0u;
		return result;
	}

	internal unsafe static uint MvcDependentViewSetting15(CMpeg4MvcDependentView* t)
	{
		const uint result = 6000000u;
		return result;
	}

	internal unsafe static uint MvcDependentViewSetting17(CMpeg4MvcDependentView* t)
	{
		const uint result = 2u;
		return result;
	}

	internal unsafe static uint MvcDependentViewSetting18(CMpeg4MvcDependentView* t)
	{
		const uint result = 1u;
		return result;
	}

	/// <summary>
	/// Marshalled as a single byte (U1), so native callers read 1 for true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal unsafe static bool MvcDependentViewSetting19(CMpeg4MvcDependentView* t)
	{
		const bool result = true;
		return result;
	}

	/// <summary>
	/// Fills the first eight bytes, one per offset from 0 to 7, with 1, 1, 7, 1, 0, 31, 1, 0. It
	/// returns the same pointer, constructor-style, so it can be used inside an expression.
	/// </summary>
	internal unsafe static CM2TS.HdmvCopyControlParameter* InitCopyControlParameter(CM2TS.HdmvCopyControlParameter* t)
	{
		*(sbyte*)t = 1;
		*((sbyte*)t + 1) = 1;
		*((sbyte*)t + 2) = 7;
		*((sbyte*)t + 3) = 1;
		*((sbyte*)t + 4) = 0;
		*((sbyte*)t + 5) = 31;
		*((sbyte*)t + 6) = 1;
		*((sbyte*)t + 7) = 0;
		return t;
	}

	/// <summary>
	/// Leaves the memory at t as it was and returns the same pointer.
	/// </summary>
	internal unsafe static CM2TS.CaptionParameter* InitCaptionParameter(CM2TS.CaptionParameter* t)
	{
		return t;
	}

	/// <summary>
	/// Returns true unless __native_dllmain_reason holds 0 or 1 while __native_vcclrit_reason still
	/// holds uint.MaxValue. Example: dllmain reason 1 with vcclrit reason uint.MaxValue gives
	/// false, and dllmain reason 2 gives true.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool IsOutsideLoaderLock()
	{
		int num;
		// 4294967295u is uint.MaxValue, the value both reason fields are compared against as
		// unset.
		if (__native_dllmain_reason == 4294967295u)
		{
			num = 0;
		}
		else
		{
			num = 1;
		}
		if ((byte)num == 0)
		{
			return true;
		}
		int num2;
		if (__native_vcclrit_reason == 4294967295u)
		{
			num2 = 0;
		}
		else
		{
			num2 = 1;
		}
		// Once the vcclrit reason is set, the dllmain reason no longer matters.
		if ((byte)num2 != 0)
		{
			return true;
		}
		bool result;
		if (__native_dllmain_reason != 1u && __native_dllmain_reason != 0u)
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Ignores the cookie and returns 0 for any input.
	/// </summary>
	internal unsafe static int KeepAliveCallback(void* cookie)
	{
		GC.KeepAlive(2147483647);
		return 0;
	}

	/// <summary>
	/// True in two cases: ub() holds while ia is clear, or uc() holds while ic is clear and the
	/// startup state is still __uninitialized.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool NeedsNativeInitialization()
	{
		bool result;
		if ((ub() && !ia) || (uc() && !ic && __native_startup_state == __enative_startup_state.__uninitialized))
		{
			result = true;
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// The Reset* methods put one static back to its zero value or to State.Unknown, without
	/// locking.
	/// </summary>
	internal static void ResetInitializedFlag()
	{
		initializedFlag = 0;
	}

	internal static void ResetUninitializedFlag()
	{
		uninitializedFlag = 0;
	}

	internal static void ResetDomainFlag()
	{
		domainFlag = false;
	}

	internal static void ResetProcessState()
	{
		processState = b.Progress.State.Unknown;
	}

	internal static void ResetNativeState()
	{
		nativeState = b.Progress.State.Unknown;
	}

	internal static void ResetAppDomainState()
	{
		appDomainState = b.Progress.State.Unknown;
	}

	internal static void ResetVtableState()
	{
		vtableState = b.Progress.State.Unknown;
	}

	/// <summary>
	/// Stores the message before calling ue(), so a failure inside ue() is reported with this
	/// message by InitializeLanguageSupport's catch blocks.
	/// </summary>
	internal unsafe static void InitializeDefaultDomain(b.LanguageSupport* t)
	{
		SetHandleMessage((aq*)t, "The C++ module failed to load while attempting to initialize the default appdomain.\n");
		ue();
	}

	/// <summary>
	/// Sets the stage message, then hands OnDomainUnload to RegisterModuleUninitializer.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void RegisterForUnload(b.LanguageSupport* t)
	{
		SetHandleMessage((aq*)t, "The C++ module failed to load during registration for the unload events.\n");
		RegisterModuleUninitializer(OnDomainUnload);
	}

	/// <summary>
	/// CleanupLanguageSupport reaches _app_exit_callback through this method, while OnDomainUnload
	/// calls it directly.
	/// </summary>
	internal static void RunAppExitCallback()
	{
		_app_exit_callback();
	}

	/// <summary>
	/// Runs _exit_callback, then clears ia and ic. Only when ih is set does it also run _cexit and
	/// return the startup state to __uninitialized. It returns 0 and never reads the cookie.
	/// </summary>
	internal unsafe static int NativeExitCallback(void* cookie)
	{
		_exit_callback();
		ia = false;
		if (ih)
		{
			// _cexit runs before the state reset, so the state reads uninitialized only after the
			// CRT exit work is done.
			_cexit();
			__native_startup_state = __enative_startup_state.__uninitialized;
			ih = false;
		}
		ic = false;
		return 0;
	}

	/// <summary>
	/// Runs teardown at most once per initialisation: it needs initializedFlag set, and the
	/// Exchange lets only the caller that sees uninitializedFlag at 0 proceed. It decrements id,
	/// runs _app_exit_callback, and calls uv() only if this decrement reached 0.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[PrePrepareMethod]
	internal static void OnDomainUnload(object source, EventArgs arguments)
	{
		if (initializedFlag != 0 && Interlocked.Exchange(ref uninitializedFlag, 1) == 0)
		{
			// The zero test is captured before the callback runs, so a change to id during the
			// callback cannot change whether uv() is called.
			bool num = Interlocked.Decrement(ref id) == 0;
			_app_exit_callback();
			if (num)
			{
				uv();
			}
		}
	}

	/// <summary>
	/// Undoes the increment made by InitializeLanguageSupport. It decrements id, runs the app exit
	/// callback, and calls uv() when the count reaches 0, in the same order as OnDomainUnload.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void CleanupLanguageSupport(b.LanguageSupport* t, Exception innerException)
	{
		try
		{
			bool num = Interlocked.Decrement(ref id) == 0;
			RunAppExitCallback();
			if (num)
			{
				uv();
			}
		}
		catch (Exception ex)
		{
			// A failure during cleanup is passed on together with the exception that started the
			// rollback, so neither is lost.
			ThrowNestedException(innerException, ex);
		}
		catch
		{
			// The bare catch covers thrown objects that are not Exception; null stands in for the
			// secondary exception.
			ThrowNestedException(innerException, null);
		}
	}

	/// <summary>
	/// Registers one user of the module by incrementing id, then calls us(t). On any failure it
	/// rolls back through CleanupLanguageSupport, but only if the increment happened, and it
	/// reports the message most recently stored in the handle. Each stage that calls
	/// SetHandleMessage replaces that message, so the report names the last stage reached.
	/// </summary>
	[ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success)]
	[DebuggerStepThrough]
	internal unsafe static void InitializeLanguageSupport(b.LanguageSupport* t)
	{
		bool flag = false;
		RuntimeHelpers.PrepareConstrainedRegions();
		try
		{
			SetHandleMessage((aq*)t, "The C++ module failed to load.\n");
			// The empty try with the work in its finally block makes the increment and the flag
			// update run without being cut off by a thread abort, so flag is true exactly when id
			// was raised.
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
			}
			finally
			{
				Interlocked.Increment(ref id);
				flag = true;
			}
			us(t);
		}
		catch (Exception ex)
		{
			// Without this check, a failure before the increment would decrement id once too
			// often.
			if (flag)
			{
				CleanupLanguageSupport(t, ex);
			}
			ThrowModuleLoadException(GetHandleMessage((aq*)t), ex);
		}
		catch
		{
			if (flag)
			{
				CleanupLanguageSupport(t, null);
			}
			ThrowModuleLoadException(GetHandleMessage((aq*)t), null);
		}
	}

	/// <summary>
	/// Allocates the GCHandle that holds the stage message, so Set/GetHandleMessage can be used
	/// until DestroyLanguageSupport frees it.
	/// </summary>
	internal unsafe static b.LanguageSupport* ConstructLanguageSupport(b.LanguageSupport* t)
	{
		AllocHandle((aq*)t);
		return t;
	}

	internal unsafe static void DestroyLanguageSupport(b.LanguageSupport* t)
	{
		FreeHandle((aq*)t);
	}

	/// <summary>
	/// Allocates a normal GCHandle with no target and stores its IntPtr, truncated to int, in the
	/// first four bytes of t.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static aq* AllocHandle(aq* t)
	{
		GCHandle gCHandle = GCHandle.Alloc(null);
		*(int*)t = (int)GCHandle.ToIntPtr(gCHandle);
		return t;
	}

	/// <summary>
	/// Frees the handle, then zeroes the stored value. A second call then reads 0, which
	/// GCHandle.FromIntPtr rejects.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void FreeHandle(aq* t)
	{
		IntPtr num = new IntPtr(*(int*)t);
		GCHandle from = GCHandle.FromIntPtr(num);
		from.Free();
		*(int*)t = 0;
	}

	/// <summary>
	/// Replaces the handle's target with the string, so only the latest message is kept. It returns
	/// t for chaining.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static aq* SetHandleMessage(aq* t, string u)
	{
		IntPtr num = new IntPtr(*(int*)t);
		GCHandle fromIntPtr = GCHandle.FromIntPtr(num);
		fromIntPtr.Target = u;
		return t;
	}

	/// <summary>
	/// Casts the current target to string; before any SetHandleMessage call the target is null, so
	/// null is returned.
	/// </summary>
	internal unsafe static string GetHandleMessage(aq* t)
	{
		IntPtr num = new IntPtr(*(int*)t);
		GCHandle fromIntPtr = GCHandle.FromIntPtr(num);
		return (string)fromIntPtr.Target;
	}

	/// <summary>
	/// Returns null when domainHandle is null; otherwise it returns the GCHandle rebuilt from that
	/// pointer, boxed as a ValueType.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static ValueType GetCurrentDomainHandle()
	{
		ValueType result = null;
		if (domainHandle != null)
		{
			IntPtr value = new IntPtr(domainHandle);
			result = (ValueType)GCHandle.FromIntPtr(value);
		}
		return result;
	}

	/// <summary>
	/// True exactly when vi() returns non-null.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool HasDomain()
	{
		int num;
		if (vi() == null)
		{
			num = 0;
		}
		else
		{
			num = 1;
		}
		return (byte)num != 0;
	}

	/// <summary>
	/// When HasDomain is false, it clears domainHandle, calls vh with a fresh object and restarts
	/// the count at 0. It then always increments, so the first reference after that leaves the
	/// count at 1.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static void AddDomainReference()
	{
		if (!HasDomain())
		{
			object value = new object();
			domainHandle = null;
			vh(value);
			domainRefCount = 0;
		}
		domainRefCount++;
	}

	/// <summary>
	/// Takes a reference first and then reports whether a domain exists, so a false result still
	/// leaves domainRefCount raised by one.
	/// </summary>
	[DebuggerStepThrough]
	[return: MarshalAs(UnmanagedType.U1)]
	internal static bool EnsureDomain()
	{
		AddDomainReference();
		return HasDomain();
	}

	/// <summary>
	/// Decrements without a lower bound; only the release that reaches exactly 0 calls vj().
	/// </summary>
	[DebuggerStepThrough]
	internal static void ReleaseDomainReference()
	{
		domainRefCount--;
		if (domainRefCount == 0)
		{
			vj();
		}
	}

	/// <summary>
	/// When EnsureDomain succeeds, it allocates 128 unmanaged bytes, stores the encoded pointer as
	/// both im and io (an empty list), and sets the capacity il to 32. It returns 1 in that case
	/// and 0 otherwise.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_m()
	{
		bool flag = true;
		int num = 0;
		if (EnsureDomain() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			im = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
			io = im;
			il = 32u;
			num = 1;
		}
		return num;
	}

	/// <summary>
	/// Same set-up as _initatexit_m, but for the app-domain list fields. It returns 1 whether or
	/// not EnsureDomain succeeded.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static int _initatexit_app_domain()
	{
		bool flag = true;
		if (EnsureDomain() == flag)
		{
			IntPtr intPtr = Marshal.AllocHGlobal(128);
			__onexitbegin_app_domain = (delegate*<void>*)_encode_pointer(intPtr.ToPointer());
			__onexitend_app_domain = __onexitbegin_app_domain;
			__exit_list_size_app_domain = 32u;
		}
		return 1;
	}

	/// <summary>
	/// Uses the module that declares b.ThisModule, which is this assembly's module.
	/// </summary>
	[DebuggerStepThrough]
	internal static ModuleHandle GetThisModuleHandle()
	{
		return typeof(b.ThisModule).Module.ModuleHandle;
	}

	/// <summary>
	/// Treats the pointer value as a 32-bit metadata token, resolves it to a method in this module,
	/// and returns that method's native entry pointer.
	/// </summary>
	[DebuggerStepThrough]
	internal unsafe static delegate*<void*> ResolveFunctionPointer(delegate*<void*> methodToken)
	{
		return (delegate*<void*>)GetThisModuleHandle().ResolveMethodHandle((int)(void*)methodToken).GetFunctionPointer().ToPointer();
	}
}
