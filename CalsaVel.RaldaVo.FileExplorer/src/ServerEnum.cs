/*
 * Lists network servers or shares through the Win32 WNet API in Mpr.dll, either in this process
 * (ServerEnum) or by running a helper executable and collecting the lines it prints
 * (ServerEnumOutOfProc). ServerEnum does all its work in its constructors, which call
 * EnumerateServers to open an enumeration, read entries one at a time, keep the matching remote
 * names and recurse into containers. ServerEnumOutOfProc instances share a static process list and
 * cancel flag under one lock, so CancelAll can kill every helper still running.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace CalsaVel.RaldaVo.FileExplorer 
{
    public class ServerEnum : IEnumerable
    {
        ArrayList aData = new ArrayList();
        /// <summary>
        /// Nesting level of the current EnumerateServers call; it starts at -1 so the outermost
        /// call runs at 0, and each call restores it on exit.
        /// </summary>
        int RecurseDepth = -1;
        bool DebugLog = false;

        public int Count
        {
            get { return aData.Count; }
        }

        [DllImport("Mpr.dll", EntryPoint = "WNetOpenEnumA")]
        private static extern ErrorCodes
        WNetOpenEnum(ResourceScope dwScope, ResourceType dwType,
            ResourceUsage dwUsage, NETRESOURCE p, out IntPtr lphEnum);
        
        [DllImport("Mpr.dll", EntryPoint = "WNetCloseEnum")]
        private static extern ErrorCodes WNetCloseEnum(IntPtr hEnum);

        [DllImport("Mpr.dll", EntryPoint = "WNetEnumResourceA")]
        private static extern ErrorCodes
        WNetEnumResource(IntPtr hEnum, ref UInt32 lpcCount,
            IntPtr lpBuffer, ref UInt32 lpBufferSize);

        [DllImport("Mpr.dll", EntryPoint = "WNetGetLastErrorA",
            CharSet = CharSet.Ansi)]
        private static extern ErrorCodes WNetGetLastError(out int lpError,
            [Out] StringBuilder lpErrorBuf, int nErrorBufSize,
            [Out] StringBuilder lpNameBuf, int nNameBufSize);

        /// <summary>
        /// Managed mirror of the native NETRESOURCE layout, whose field order must match because
        /// PtrToStructure fills it field by field; as a class it reaches WNetOpenEnum by reference
        /// without ref.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        class NETRESOURCE
        {
            public ResourceScope dwScope = 0;
            public ResourceType dwType = 0;
            public ResourceDisplayType dwDisplayType = 0;
            public ResourceUsage dwUsage = 0;
            public String lpLocalName = null;
            public String lpRemoteName = null;
            public String lpComment = null;
            public String lpProvider = null;
        };

        enum ErrorCodes
        {
            NO_ERROR = 0,
            ERROR_NO_MORE_ITEMS = 259,
            ERROR_EXTENDED_ERROR = 1208,
        }

        string Indent
        {
            get { return new string('\t',Math.Max(0, RecurseDepth)); }
        }

        void DebugWriteLine(string message)
        {
        }

        /// <summary>
        /// RESOURCEDISPLAYTYPE_ALL keeps every entry and any other value keeps only entries whose
        /// dwDisplayType equals it; containers are walked whether or not they were kept. The same
        /// pRsrc object is overwritten with each entry read and is then handed to the recursive
        /// call as its parent.
        /// </summary>
        private void EnumerateServers(NETRESOURCE pRsrc, ResourceScope scope, ResourceType type, ResourceUsage usage, ResourceDisplayType displayType)
        {
            RecurseDepth++;
            // create a container for the first call and 
            // retrieve the first network resource
            UInt32 bufferSize = 0x4000;
            // Each recursion level allocates its own 0x4000-byte buffer, so a child call never
            // overwrites the entry its parent is reading.
            IntPtr buffer = Marshal.AllocHGlobal((int)bufferSize);
            IntPtr enumHandle = IntPtr.Zero;

            ErrorCodes result;
            try
            {
                // open an enumeration handle
                DebugWriteLine("WNetOpenEnum: '" + pRsrc.lpRemoteName + "'...");
                result = WNetOpenEnum(scope, type, usage, pRsrc, out enumHandle);
                DebugWriteLine($"WNetOpenEnum: '{pRsrc.lpRemoteName}'... done: {result}");

                // continue only if WNetOpenEnum was successful
                if (ErrorCodes.NO_ERROR == result)
                {
                    do
                    {
                        DebugWriteLine("WNetEnumResource...");
                        // One entry is requested per call, so PtrToStructure reads exactly the
                        // entry at the start of the buffer; count is reset each pass because the
                        // API writes back how many it returned.
                        UInt32 count = 1;
                        result = WNetEnumResource(enumHandle, ref count, buffer, ref bufferSize);
                        DebugWriteLine($"WNetEnumResource... done: {result}");

                        if (ErrorCodes.NO_ERROR == result)
                        {
                            Marshal.PtrToStructure(buffer, pRsrc);
                            DebugWriteLine($"enum: " + pRsrc.lpRemoteName);
                            
                            if (ResourceDisplayType.RESOURCEDISPLAYTYPE_ALL == displayType)
                                aData.Add(pRsrc.lpRemoteName);
                            else if (pRsrc.dwDisplayType == displayType)
                                aData.Add(pRsrc.lpRemoteName);

                            if ((pRsrc.dwUsage & ResourceUsage.RESOURCEUSAGE_CONTAINER) == ResourceUsage.RESOURCEUSAGE_CONTAINER)
                                EnumerateServers(pRsrc, scope, type, usage, displayType);
                        }
                        else if (result != ErrorCodes.ERROR_NO_MORE_ITEMS)
                        {
                            // Any error other than the end-of-list code stops this level early,
                            // and names already added stay in aData.
                            break;
                        }
                    }
                    while (result != ErrorCodes.ERROR_NO_MORE_ITEMS);

                    WNetCloseEnum(enumHandle);
                }
                else if (result == ErrorCodes.ERROR_EXTENDED_ERROR)
                {
                    // For an extended error, WNetGetLastError fetches the provider's code, message
                    // and name, which only go to DebugWriteLine.
                    int lastError = 0;
                    StringBuilder errorStr = new StringBuilder(512);
                    StringBuilder providerStr = new StringBuilder(512);

                    WNetGetLastError(out lastError, errorStr, errorStr.Capacity, providerStr, providerStr.Capacity);

                    DebugWriteLine($"Extended error occurred: [{providerStr}]: {lastError}: {errorStr}");
                }
            }
            catch (Exception)
            {
                
            }
            // This runs after the try/catch, so the buffer is released even when an exception was
            // swallowed.
            Marshal.FreeHGlobal(buffer);
            RecurseDepth--;
        }

        /// <summary>
        /// Walks the whole network for disk resources but keeps only entries whose display type is
        /// SERVER.
        /// </summary>
        public ServerEnum(bool debugLog = false)
        {
            DebugLog = debugLog;

            NETRESOURCE pRsrc = new NETRESOURCE();

            EnumerateServers(pRsrc, ResourceScope.RESOURCE_GLOBALNET, ResourceType.RESOURCETYPE_DISK, ResourceUsage.RESOURCEUSAGE_ALL, ResourceDisplayType.RESOURCEDISPLAYTYPE_SERVER);
        }


        /// <summary>
        /// Keeps the shares under remoteName, including those of any nested container the walk
        /// reaches.
        /// </summary>
        public ServerEnum(string remoteName, bool debugLog = false)
        {
            DebugLog = debugLog;

            NETRESOURCE pRsrc = new NETRESOURCE();

            pRsrc.lpRemoteName = remoteName;

            EnumerateServers(pRsrc, ResourceScope.RESOURCE_GLOBALNET, ResourceType.RESOURCETYPE_DISK, ResourceUsage.RESOURCEUSAGE_ALL, ResourceDisplayType.RESOURCEDISPLAYTYPE_SHARE);
        }

        public IEnumerator GetEnumerator()
        {
            return aData.GetEnumerator();
        }
    }

    public class ServerEnumOutOfProc
    {
        /// <summary>
        /// Setting true kills every running helper and makes later constructors return at once with
        /// no results; setting false only clears the flag.
        /// </summary>
        public static bool CancelAll
        { 
            set 
            {
                // This is the lock the constructor holds while starting a helper, so a helper is
                // either started first and killed here, or sees the flag and never starts.
                lock (_lock)
                {
                    _canceled = value;

                    if (_canceled)
                    {
                        foreach (System.Diagnostics.Process p in _processes)
                        {
                            try 
                            {                     
                                p.Kill();
                            }
                            catch(Exception)
                            {
                            }
                        }
                        _processes.Clear();
                    }
                }
            } 
        }

        private static List<System.Diagnostics.Process> _processes = new List<System.Diagnostics.Process>();

        private static object _lock = new object();

        private static volatile bool _canceled = false;

        private List<string> _results = new List<string>();

        public ServerEnumOutOfProc(string remoteName = "")
        {
            System.Diagnostics.Process p = null;

            // Any exception, such as a missing helper executable, is swallowed and leaves the
            // lines read so far; the finally always drops p from the shared list.
            try
            {
                lock (_lock)
                {
                    if (_canceled)
                        return;

                    p = new System.Diagnostics.Process();
                    p.StartInfo.FileName = System.IO.Path.Combine(System.AppContext.BaseDirectory, "NetEnumHelper.exe");
                    p.StartInfo.Arguments = remoteName;
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.RedirectStandardError = true;
                    p.StartInfo.CreateNoWindow = true;

                    p.Start();

                    _processes.Add(p);
                }

                string line;
                // End of stream comes when the helper exits or is killed by CancelAll; lines read
                // before a kill are kept.
                while ((line = p.StandardOutput.ReadLine()) != null)
                {
                    _results.Add(line);
                }

                p.WaitForExit();

                p.Close();
            }
            catch (Exception)    
            {
            }
            finally
            {
                lock (_lock)
                {
                    _processes.Remove(p);
                }
            }
        }

        public IEnumerator GetEnumerator()
        {
            return _results.GetEnumerator();
        }
    }
}
