/*
 * Keeps one string token in the Windows Credential Manager as a generic credential under a single
 * target name, calling the advapi32 credential functions through P/Invoke. Save encodes the token
 * as UTF-16 and writes it, or deletes the entry when the token is empty. Load reads and decodes
 * it, returning null when nothing usable is stored, and Delete treats a missing entry as success.
 * The target name is fixed at construction, so instances built with the same name share one stored
 * token.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace CalsaVel.Vegas.Ai
{
    /// <summary>
    /// Persists the user's ElevenLabs API token in the Windows Credential Manager.
    /// </summary>
    public sealed class WindowsCredentialStore : IElevenLabsCredentialStore
    {
        private const string DefaultTargetName = "VEGAS_ElevenLabs_ApiToken";
        /// <summary>
        /// Byte limit on the encoded token; UTF-16 uses two bytes per ordinary character, so 1280
        /// such characters fit, while 1281 give 2562 bytes and are rejected.
        /// </summary>
        private const int MaxBlobBytes = 2560;
        private readonly string _targetName;

        /// <summary>
        /// Managed copy of the native credential record; the fields must keep this order and width
        /// for marshalling to and from the native functions.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct CREDENTIAL
        {
            public uint Flags;
            public uint Type;
            [MarshalAs(UnmanagedType.LPWStr)] public string TargetName;
            [MarshalAs(UnmanagedType.LPWStr)] public string Comment;
            public System.Runtime.InteropServices.ComTypes.FILETIME LastWritten;
            public uint CredentialBlobSize;
            public IntPtr CredentialBlob;
            public uint Persist;
            public uint AttributeCount;
            public IntPtr Attributes;
            [MarshalAs(UnmanagedType.LPWStr)] public string TargetAlias;
            [MarshalAs(UnmanagedType.LPWStr)] public string UserName;
        }

        private const uint CRED_TYPE_GENERIC = 1;
        private const uint CRED_PERSIST_LOCAL_MACHINE = 2;

        /// <summary>
        /// CredReadW allocates the returned record, which must be released with CredFree.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CredReadW(string target, uint type, uint reservedFlag, out IntPtr credentialPtr);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CredWriteW(ref CREDENTIAL credential, uint flags);

        [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool CredDeleteW(string target, uint type, uint flags);

        [DllImport("advapi32.dll")]
        private static extern void CredFree(IntPtr buffer);

        public WindowsCredentialStore() : this(DefaultTargetName)
        {
        }

        /// <summary>
        /// Rejects null, empty or whitespace names, so every call uses a real target.
        /// </summary>
        internal WindowsCredentialStore(string targetName)
        {
            if (string.IsNullOrWhiteSpace(targetName))
            {
                throw new ArgumentException("targetName must not be null or empty.", nameof(targetName));
            }

            _targetName = targetName;
        }

        public string Load()
        {
            IntPtr credPtr;
            // Any read failure, not only a missing entry, yields null.
            if (!CredReadW(_targetName, CRED_TYPE_GENERIC, 0, out credPtr))
            {
                return null;
            }

            try
            {
                CREDENTIAL cred = Marshal.PtrToStructure<CREDENTIAL>(credPtr);
                // An entry with an empty blob is treated as absent and removed; the delete result
                // is ignored.
                if (cred.CredentialBlobSize == 0 || cred.CredentialBlob == IntPtr.Zero)
                {
                    CredDeleteW(_targetName, CRED_TYPE_GENERIC, 0);
                    return null;
                }

                byte[] bytes = new byte[cred.CredentialBlobSize];
                Marshal.Copy(cred.CredentialBlob, bytes, 0, bytes.Length);
                // Decoded with the same UTF-16 encoding Save uses, so the round trip returns the
                // exact token.
                return Encoding.Unicode.GetString(bytes);
            }
            finally
            {
                // Freed in finally so the native buffer is released on every path, including the
                // early null return.
                CredFree(credPtr);
            }
        }

        public void Save(string token)
        {
            // A null or empty token means delete, so Save never stores an empty blob.
            if (string.IsNullOrEmpty(token))
            {
                Delete();
                return;
            }

            byte[] bytes = Encoding.Unicode.GetBytes(token);
            if (bytes.Length > MaxBlobBytes)
            {
                throw new ArgumentException(
                    $"Token exceeds the Windows Credential Manager blob limit ({MaxBlobBytes} bytes).",
                    nameof(token));
            }

            // Pinned so the address placed in CredentialBlob stays valid while CredWriteW reads
            // it.
            GCHandle handle = GCHandle.Alloc(bytes, GCHandleType.Pinned);
            try
            {
                // CRED_PERSIST_LOCAL_MACHINE keeps the entry across logon sessions on this
                // computer; writing the same target and type replaces an existing entry.
                CREDENTIAL cred = new CREDENTIAL
                {
                    Type = CRED_TYPE_GENERIC,
                    TargetName = _targetName,
                    Comment = "VEGAS ElevenLabs API Token",
                    CredentialBlobSize = (uint)bytes.Length,
                    CredentialBlob = handle.AddrOfPinnedObject(),
                    Persist = CRED_PERSIST_LOCAL_MACHINE,
                    UserName = Environment.UserName
                };

                if (!CredWriteW(ref cred, 0))
                {
                    // GetLastWin32Error returns the call's error because the import sets
                    // SetLastError.
                    throw new InvalidOperationException($"CredWrite failed with error {Marshal.GetLastWin32Error()}");
                }
            }
            finally
            {
                // The plain-text bytes are zeroed before unpinning, whether or not the write
                // succeeded.
                Array.Clear(bytes, 0, bytes.Length);
                handle.Free();
            }
        }

        public void Delete()
        {
            // The error is read right after the failing call, before anything else can overwrite
            // it.
            if (!CredDeleteW(_targetName, CRED_TYPE_GENERIC, 0))
            {
                int err = Marshal.GetLastWin32Error();
                // ERROR_NOT_FOUND (1168) is fine on delete
                if (err != 1168)
                {
                    throw new InvalidOperationException($"CredDelete failed with error {err}");
                }
            }
        }
    }
}
