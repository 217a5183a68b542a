using System;
using System.Collections.Generic;
using System.Text;
using System.Runtime.InteropServices;
using System.Security;

namespace CalsaVel.RaldaVo.FileExplorer
{
	public class NetworkComputers
	{
		#region Private DLL Imports
		/// <summary>
		/// The buffer pointer is passed by ref so the buffer that NetServerEnum allocates can be
		/// read and later freed with NetApiBufferFree.
		/// </summary>
		[DllImport("Netapi32", CharSet = CharSet.Auto, SetLastError = true), SuppressUnmanagedCodeSecurity]
		private static extern int NetServerEnum(
			[MarshalAs(UnmanagedType.LPTStr)] string ServerNane,
			int dwLevel,
			ref IntPtr pBuf,
			int dwPrefMaxLen,
			out int dwEntriesRead,
			out int dwTotalEntries,
			uint dwServerType,
			[MarshalAs(UnmanagedType.LPTStr)] string domain,
			out int dwResumeHandle
			);


		/// <summary>
		/// Level 1 returns SHARE_INFO_1 entries, so this struct's layout must stay as declared.
		/// </summary>
		[DllImport("Netapi32.dll", CharSet = CharSet.Unicode)]
		private static extern int NetShareEnum(StringBuilder ServerName, int level, ref IntPtr bufPtr, int prefmaxlen, ref int entriesread, ref int totalentries, ref int resume_handle);


		[DllImport("Netapi32", CharSet = CharSet.Auto, ExactSpelling = true, SetLastError = true)]
		private static extern int NetApiBufferFree(IntPtr Buffer);

		[DllImport("netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern int NetWkstaGetInfo(string servername, int level, out IntPtr bufptr);

		[DllImport("netapi32.dll", SetLastError = true)]
		private static extern uint NetShareCheck([MarshalAs(UnmanagedType.LPWStr)] string servername, [MarshalAs(UnmanagedType.LPWStr)] string device, out SHARE_TYPE type);
		#endregion

		#region Private Data
		/// <summary>
		/// Mirrors the level-100 server info: a platform id followed by a name pointer, in this
		/// order.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private struct COMP_INFO
		{
			internal int id;
			[MarshalAs(UnmanagedType.LPWStr)]
			internal string name;
		}
		// http://msdn2.microsoft.com/en-us/library/aa370901.aspx
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		struct SHARE_INFO_1
		{
			/// <summary>
			/// [string] Pointer to a null-terminated string that specifies
			/// the network name of the share.
			/// </summary>
			public string shi1_netname;
			/// <summary>
			/// [DWORD] Share type. This member can be one of the following values.
			/// </summary>
			public uint shi1_type;
			/// <summary>
			/// [string] Pointer to a null-terminated string that contains a
			/// comment about the share.
			/// </summary>
			public string shi1_remark;
			public SHARE_INFO_1(string sharename, uint sharetype, string remark)
			{
				this.shi1_netname = sharename;
				this.shi1_type = sharetype;
				this.shi1_remark = remark;
			}
			public override string ToString()
			{
				return shi1_netname;
			}
		}

		// http://msdn2.microsoft.com/en-us/library/aa370902.aspx
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		struct SHARE_INFO_0
		{
			/// <summary>
			/// [string] Pointer to a null-terminated string that specifies
			/// the network name of the share.
			/// </summary>
			public string shi0_netname;
		}

		enum SHARE_TYPE : uint
		{
			STYPE_DISKTREE = 0,	// Disk drive
			STYPE_PRINTQ = 1,	// Print queue
			STYPE_DEVICE = 2,	// Communication device
			STYPE_IPC = 3,		// Interprocess communication (IPC)
			STYPE_TEMPORARY = 0x40000000,		// Temporary share
			STYPE_SPECIAL = 0x80000000,		// Special share
		}

		// http://msdn2.microsoft.com/en-us/library/aa370914.aspx
		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		struct WKSTA_INFO_100
		{
			public int platform_id;
			public string computer_name;
			public string lan_group;
			public int ver_major;
			public int ver_minor;
		}

		// http://msdn2.microsoft.com/en-us/library/aa370679.aspx
		const int NERR_Success = 0;
		const int ERROR_NOT_ENOUGH_MEMORY = 8;
		const int NERR_DeviceNotShared = 2311;
		const int MAX_PREFERRED_LENGTH = -1;
		const uint SV_TYPE_WORKSTATION = 0x00000001;  // All workstations
		const uint SV_TYPE_SERVER = 0x00000002;  // All servers
		const uint SV_TYPE_ALL = 0x00000002;  // All Servers
		const uint SV_TYPE_NT = 0x00001000;  // Windows NT server or workstation
		const uint SV_TYPE_WINDOWS = 0x00400000;  // Windows (any version) computer

		#endregion

		/// <summary>
		/// Get the list of network computers using the NetServerEnum DLL
		/// </summary>
		/// <returns>null if there is an error, otherwise the servers</returns>
		public static List<NetworkComputer> getNetworkComputers()
		{
			List<NetworkComputer> network_computers = new List<NetworkComputer>();

			// http://msdn2.microsoft.com/en-us/library/aa370904.aspx

			IntPtr bufPtr = IntPtr.Zero;
			IntPtr tmpBuf = IntPtr.Zero;
			int entriesRead = 0;
			int totalEntries = 0;
			int resHandle = 0;
			// The entry size is the stride used to step through the returned array.
			int sizeofINFO = Marshal.SizeOf(typeof(COMP_INFO));
			try
			{
				int ret = NetServerEnum(
							null,				// LPCAST servername (null is local machine)
							100,				// dwLevel
							ref bufPtr,			// LPCAST *bufptr
							MAX_PREFERRED_LENGTH,// dwPrefMaxLen
							out entriesRead,	// LPDWORD entriesread	
							out totalEntries,	// LPDWORD totalentreis
							SV_TYPE_WORKSTATION | SV_TYPE_SERVER | SV_TYPE_WINDOWS, // lets find everything
							null,				// LPCAST servername (will be applied to primary if null
							out resHandle);		// LPDWORD resume_handle

				if (ret == NERR_Success)
				{ 
					// Loops over entriesRead, the number of entries actually returned in the
					// buffer.
					for (int i = 0; i < entriesRead; i++)
					{
						// Each entry sits at bufPtr plus i times the entry size, for example the
						// third entry at bufPtr + 2 * sizeofINFO.
						tmpBuf = new IntPtr((long)bufPtr + (i * sizeofINFO));
						COMP_INFO compinfo = (COMP_INFO)Marshal.PtrToStructure(tmpBuf, typeof(COMP_INFO));
						try
						{
							NetworkComputer netcomp = new NetworkComputer();
							netcomp.computerID = compinfo.id;
							netcomp.computerName = compinfo.name;

							network_computers.Add(netcomp);
						}
						catch
						{
							// no stacktrace debug here, as this will frequently happen on homegroup shares.
						}
					}

				}

				return network_computers;
			}
			catch (Exception e)
			{
				System.Diagnostics.Debug.WriteLine(">>> getNetworkComputers error: "+e.Message+" <<<====!!!!');");
				// Null signals an error, unlike an empty list, which means no computers were
				// found.
				return null ;
			}
			finally
			{
				// Runs on every path, including when the call fails and bufPtr is still zero.
				NetApiBufferFree(bufPtr);
			}
		}

		public static List<SharedFolder> EnumNetShares(string Server)
		{
			List<SharedFolder> ShareNames = new List<SharedFolder>();
			int entriesread = 0;
			int totalentries = 0;
			int resume_handle = 0;
			int nStructSize = Marshal.SizeOf(typeof(SHARE_INFO_1));
			IntPtr bufPtr = IntPtr.Zero;
			StringBuilder server = new StringBuilder(Server);
			// MAX_PREFERRED_LENGTH requests all shares in one buffer.
			int ret = NetShareEnum(server, 1, ref bufPtr, MAX_PREFERRED_LENGTH, ref entriesread, ref totalentries, ref resume_handle);
			if (ret == NERR_Success)
			{
				try
				{
					// Loop through the entries read.
					IntPtr currentPtr = bufPtr;
					for (int i = 0; i < entriesread; i++)
					{
						SHARE_INFO_1 shi1 = (SHARE_INFO_1)Marshal.PtrToStructure(currentPtr, typeof(SHARE_INFO_1));
						// The share name and the server name are kept, so sharePath can be built
						// as \\server\share.
						ShareNames.Add(new SharedFolder(shi1.shi1_netname,Server));

						currentPtr = new IntPtr(currentPtr.ToInt64() + nStructSize);
					}
				}
				catch (Exception )
				{
				}
				finally
				{
					// The buffer is freed only when the call succeeded.
					NetApiBufferFree(bufPtr);
				}
			}

			return ShareNames;
		}

		public static NetworkComputerInfo GetServerInfo(string servername) {
			IntPtr bufPtr ;
			// Level 100 returns the WKSTA_INFO_100 layout declared above.
			int ret = NetWkstaGetInfo(servername, 100, out bufPtr);
			int sizeofINFO = Marshal.SizeOf(typeof(WKSTA_INFO_100));

			if (ret != NERR_Success) {
				return null;
			}

			// The strings are copied into the managed struct before the buffer is freed on the
			// next line.
			WKSTA_INFO_100 info = (WKSTA_INFO_100)Marshal.PtrToStructure(bufPtr, typeof(WKSTA_INFO_100));
			NetApiBufferFree(bufPtr);
			NetworkComputerInfo ni = new NetworkComputerInfo();
			ni.platformID = info.platform_id;
			ni.computerName = info.computer_name;
			ni.lanGroup = info.lan_group;
			ni.verMajor = info.ver_major;
			ni.verMinor = info.ver_minor;

			return ni;
		}


		public static bool IsDeviceShared(string server, string device) {
			SHARE_TYPE type;
			uint ret = NetShareCheck(server, device, out type);

			// Any nonzero result, including NERR_DeviceNotShared, counts as not shared.
			return ret == NERR_Success;
		}
	}

	public class NetworkComputer
	{
		public int computerID { get; set; }
		public string computerName { get; set; }

		// optional ip
		public string computerIP { get; set; }

		// network shares
		public List<SharedFolder> networkShares { get; set; }
	}


	public class NetworkComputerInfo
	{
		// http://msdn2.microsoft.com/en-us/library/ms724429.aspx
		public int platformID { get; set; }
		public string computerName { get; set; }
		public string lanGroup { get; set; }
		public int verMajor { get; set; }
		public int verMinor { get; set; }
	}

	public class SharedFolder
	{
		public string folderName { get; set; }
		public string sharePath {
			get {
				// Builds a UNC path, for example "\\PC1\Media" from computer "PC1" and folder
				// "Media".
				return string.Format("\\\\{0}\\{1}", computerName, folderName);
			}
		}
		public string computerName { get; set; }

		public SharedFolder()
		{
		}

		public SharedFolder(string foldername, string computer)
		{
			this.folderName = foldername;
			this.computerName = computer;
		}
	}

}
