/*
 * Wraps a FileStream so that data read from or written to one file can pass through SHA-1, and the
 * 20-byte digest is stored in a digest file, a caller's buffer, or both, when the file is closed.
 * Calls follow a fixed order: init picks the mode and digest targets, open resets the hash and
 * opens the stream, read and write feed each chunk to the hash, and close finalizes it through
 * SetDigest. The file-operation methods clear the error state first, then report failure by
 * returning -1 and recording an error code plus any exception message, which GetLastError turns
 * into text. Nested MyHash dispatches on the mode to MySHA1, which exposes the protected hashing
 * steps of SHA1Managed.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace DM_Hash
{
    /// <summary>
    /// Used only by SetDigest; the public methods return the same values (0 and -1) as plain ints.
    /// </summary>
    public enum DM_RETURN {
        SUCCESS = 0,
        ERROR = -1
    }
    /// <summary>
    /// Passed to open as an int, so READ is 0 and WRITE is 1.
    /// </summary>
    public enum DM_OFLAG {
        READ,
        WRITE
    }
    /// <summary>
    /// Passed to init as an int; NOHASH (0) turns hashing off and SHA1 (1) turns it on.
    /// </summary>
    public enum DM_MODE {
        NOHASH,
        SHA1
    }
    public class CDM_Hash
    {
        private const string version_no = "1.0";
        private const string describe_info
            = "managed MS SHA1(SHA1Managed)";
        /// <summary>
        /// 0x40000 is 262144 bytes: the largest chunk read or write passes to the stream in one
        /// call, and also the FileStream buffer size.
        /// </summary>
        private const int DM_MAX_IOSIZE = 0x40000;
        /// <summary>
        /// Lifecycle: init sets INIT, open needs INIT and sets OPEN, close needs OPEN and sets
        /// CLOSE, so every open must be preceded by its own init.
        /// </summary>
        enum DM_STAT {
            NOINIT = -1,
            INIT,
            OPEN,
            CLOSE
        }
        /// <summary>
        /// Only the code of the most recent call is kept; each file-operation method resets it to
        /// NO_ERROR on entry.
        /// </summary>
        enum DM_ERROR {
            NO_ERROR      = 0,
            INCOMP_FILE   = 1,
            INVALID_MODE  = 10,
            DIGEST_PARAM  = 11,
            DM_INVALID_DIGESTFILE = 12,
            NOINITIALIZE  = 13,
            NOOPEN        = 14,
            INVALID_ACCMODE=15, 
            INVALID_BUFFER= 16,
            INVALID_COUNT = 17,
            SYSTEM_ARRAY  = 100, 
            SYSTEM_OPENFAILD = 200,
            SYSTEM_CLOSEFAILD= 201,
            SYSTEM_READFAILD = 202,
            SYSTEM_WRITEFAILD= 203,
            SYSTEM_STATFAILD = 204
        }
        private DM_STAT m_status;
        private DM_MODE m_initmode;
        private String  m_digestfile;
        /// <summary>
        /// Holds the caller's array reference from init, cast back to byte[] in SetDigest, so the
        /// digest lands in the caller's own array.
        /// </summary>
        private Object  m_digestbuff;
        /// <summary>
        /// 20 bytes is the SHA-1 digest length.
        /// </summary>
        private byte[] m_digest = new byte[20];
        private DM_ERROR m_DMError;
        private String m_SystemMsg;
        private MyHash   m_HashInst;
        private FileStream m_file;
        private long m_length ;

        public String VersoinInfo {get {return version_no;}}
        public String Describe    {get {return describe_info;}}
        /// <summary>
        /// True whenever the last call that set the error state recorded an error.
        /// </summary>
        public bool IsError {get {return m_DMError == DM_ERROR.NO_ERROR ? false: true;}}

        public CDM_Hash(){
            m_initmode = DM_MODE.NOHASH;
            m_digestfile = "";
            m_digestbuff = null;
            m_DMError    = DM_ERROR.NO_ERROR;
            m_SystemMsg  = "";
            m_status     = DM_STAT.NOINIT;
        }
        /// <summary>
        /// Fails with INCOMP_FILE while a file is open. In SHA1 mode a digest file name or a digest
        /// buffer is required; for example init(1, "", ref buf) with a non-null buf hashes into buf
        /// only.
        /// </summary>
        public int init(int mode, String digestfile, ref byte[] digestbuff)
        {
            m_DMError = DM_ERROR.NO_ERROR;
            m_SystemMsg  = "";
            if (m_status == DM_STAT.OPEN) {
                m_DMError = DM_ERROR.INCOMP_FILE;
                return -1;
            }
            // Any int can be cast here; a value such as 2 reaches the default branch and sets
            // INVALID_MODE.
            switch ((DM_MODE)mode) {
                case DM_MODE.NOHASH:
                case DM_MODE.SHA1:
                    this.m_initmode = (DM_MODE) mode;
                    if (this.m_initmode != DM_MODE.NOHASH) {
                        // check the parameters of the digest
                        if (digestfile.Length == 0 && digestbuff == null) {
                            this.m_DMError = DM_ERROR.DIGEST_PARAM;	
                            return -1;
                        }
                        if (digestfile.Length > 0) {
                            try {
                                if (File.Exists(digestfile)) {
                                    // An existing digest file is removed at once, so a later
                                    // failure does not leave the digest of an earlier run behind.
                                    File.Delete(digestfile);
                                }
                            }
                            catch (Exception e) {
                                this.m_SystemMsg = e.Message;
                                this.m_DMError = DM_ERROR.SYSTEM_OPENFAILD;
                                return -1;
                            }
                        }
                        // create the HashInstance
                        this.m_HashInst = new MyHash(m_initmode);
                    }
                    this.m_digestfile = digestfile;
                    this.m_digestbuff = digestbuff;
                    this.m_status = DM_STAT.INIT;
                    break;
                default:
                    this.m_DMError = DM_ERROR.INVALID_MODE;
                    return -1;
            }
            return 0;
        }
        /// <summary>
        /// Has no state check, so it can be called before or after open; it only affects the next
        /// open for write.
        /// </summary>
        public void SetLength(long len){
            m_length = len;
        }
        /// <summary>
        /// READ opens an existing file; WRITE creates the file or, when it already exists,
        /// truncates it.
        /// </summary>
        public int open(String filename, int oflag)
        {

            this.m_DMError = DM_ERROR.NO_ERROR;
            this.m_SystemMsg  = "";
            if (this.m_status != DM_STAT.INIT) {
                this.m_DMError = DM_ERROR.NOINITIALIZE;
                return -1;
            }
            FileMode mode;
            FileAccess access;
            switch ((DM_OFLAG)oflag) {
                case DM_OFLAG.READ:
                    mode = FileMode.Open;
                    access = FileAccess.Read;
                    break;
                case DM_OFLAG.WRITE:
                    mode = FileMode.CreateNew;
                    access = FileAccess.Write;
                    break;
                default:
                    m_DMError = DM_ERROR.INVALID_ACCMODE;
                    return -1;
            }
            // reset
            if (this.m_initmode != DM_MODE.NOHASH)
                this.m_HashInst.init();
            // check the file
            if (mode == FileMode.CreateNew) {
                try {
                    FileInfo info=new FileInfo(filename);
                    // CreateNew would throw for an existing file, so Truncate is used to overwrite
                    // it instead.
                    if (info.Exists) mode = FileMode.Truncate;
                }
                catch (Exception e) {
                    this.m_SystemMsg = e.Message;
                    this.m_DMError = DM_ERROR.SYSTEM_OPENFAILD;
                    return -1; 
                }
            }
            // open the file
            try{
                // FileShare.None keeps any other open of the file out until close.
                m_file = new FileStream(filename, mode, access,FileShare.None,DM_MAX_IOSIZE);
                // A length set by SetLength is applied to every later open for write, until it is
                // set back to 0 or less.
                if(m_length > 0 && access == FileAccess.Write) m_file.SetLength(m_length);
            }catch(Exception e){
                // If SetLength fails, the stream opened just above is closed before returning.
                if (m_file != null) {
                    m_file.Close();
                }
                m_SystemMsg  = e.Message;
                m_DMError = DM_ERROR.SYSTEM_OPENFAILD;
                return -1;
            }
            m_status = DM_STAT.OPEN;
            return 0;
        }
        /// <summary>
        /// The stream is closed first, then the hash is finalized and stored. If the close throws,
        /// the status stays OPEN and no digest is produced.
        /// </summary>
        public int close(){
            m_DMError = DM_ERROR.NO_ERROR;
            m_SystemMsg  = "";
            if(m_status != DM_STAT.OPEN){
                m_DMError = DM_ERROR.NOOPEN;
                return -1;
            }
            try{
                m_file.Close();
            }catch(Exception e){
                m_SystemMsg  = e.Message;
                m_DMError = DM_ERROR.SYSTEM_CLOSEFAILD;
                return -1;
            }
            if (this.m_initmode != DM_MODE.NOHASH) {
                this.m_HashInst.final();
                if (this.SetDigest() == DM_RETURN.ERROR)
                    return -1;
            }
            this.m_status = DM_STAT.CLOSE;
            // Hashing is off again after each close, so the next init must choose the mode again.
            this.m_initmode = DM_MODE.NOHASH;
            return 0;
        }

        /// <summary>
        /// Fills buffer from offset 0 with up to count bytes, in chunks of at most DM_MAX_IOSIZE,
        /// hashing each chunk as it arrives. Returns the byte count, which is 0 at end of file.
        /// buffer must hold count bytes.
        /// </summary>
        public int read(ref byte[] buffer, uint count){
            m_DMError = DM_ERROR.NO_ERROR;
            m_SystemMsg  = "";
            if(m_status != DM_STAT.OPEN){
                m_DMError = DM_ERROR.NOOPEN;
                return -1;
            }
            if(count == 0){
                m_DMError = DM_ERROR.INVALID_COUNT;
                return -1;
            }
            if(buffer == null){
                m_DMError = DM_ERROR.INVALID_BUFFER;
                return -1;
            } 

            long total;
            int  curcnt;
            // Example: count 600000 gives chunks of 262144, then 262144, then 75712 (set on the
            // line that shrinks the last chunk), for a total of 600000.
            if(count > DM_MAX_IOSIZE){
                curcnt = DM_MAX_IOSIZE;
            }else{
                curcnt = (int)count;
            }
            try {
                total = 0;
                while (total < count) {
                    int readlen = this.m_file.Read(buffer,(int)total,curcnt);
                    // At end of file the loop stops and the bytes read so far are returned.
                    if (readlen == 0) break;
                    if (this.m_initmode != DM_MODE.NOHASH) {
                        if (this.m_initmode == DM_MODE.SHA1) {
                            this.m_HashInst.comp(buffer, (int)total, readlen);
                        }
                    }
                    total += readlen;
                    // A read shorter than asked is taken as the end of the data, so the loop does
                    // not ask again.
                    if (readlen < curcnt) break;
                    if (total+curcnt > count) curcnt = (int) count - (int)total; 
                }
            }
            catch (Exception e) {
                this.m_SystemMsg = e.Message;
                this.m_DMError = DM_ERROR.SYSTEM_READFAILD;
                return -1;
            }
            return (int) total;
        }
        /// <summary>
        /// Writes exactly count bytes from offset 0 in chunks, hashing the same bytes that were
        /// written. Returns 0 rather than the count on success.
        /// </summary>
        public int write(ref byte[] buffer, uint count){
            this.m_DMError = DM_ERROR.NO_ERROR;
            this.m_SystemMsg  = "";
            if(m_status != DM_STAT.OPEN){
                m_DMError = DM_ERROR.NOOPEN;
                return -1;
            }
            if (count == 0) {
                this.m_DMError = DM_ERROR.INVALID_COUNT;
                return -1;
            }
            if (buffer == null) {
                this.m_DMError = DM_ERROR.INVALID_BUFFER;
                return -1;
            }
            long total;
            int curcnt;
            if (count > DM_MAX_IOSIZE) {
                curcnt = DM_MAX_IOSIZE;
            }
            else {
                curcnt = (int) count;
            }
            try {            
                total = 0;
                while (total < count) {
                    m_file.Write(buffer, (int)total, curcnt);
                    if (this.m_initmode != DM_MODE.NOHASH) {
                        if (this.m_initmode == DM_MODE.SHA1) {
                            this.m_HashInst.comp(buffer,  (int) total, curcnt);
                        }
                    }
                    total += curcnt;
                    // Example: count 300000 writes 262144 and then 37856 bytes; after the second
                    // chunk total equals count and the loop ends.
                    if (total+curcnt > count) curcnt = (int) count - (int) total;
                }
            }
            catch (Exception e) {
                this.m_SystemMsg = e.Message;
                this.m_DMError = DM_ERROR.SYSTEM_WRITEFAILD;
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Uses no open file and ignores the lifecycle state. A FileInfo can be built for a path
        /// that does not exist; its Exists is then false.
        /// </summary>
        public int stat(String path, out FileInfo buffer){
            this.m_DMError = DM_ERROR.NO_ERROR;
            this.m_SystemMsg  = "";
            buffer = null;
            try {
                buffer = new FileInfo(path);
            }
            catch (Exception e) {
                this.m_SystemMsg = e.Message;
                this.m_DMError = DM_ERROR.SYSTEM_STATFAILD;
                return -1;
            }
            return 0;
        }
        /// <summary>
        /// Describes the file of the last stream opened; the state is not checked, so it still
        /// works after close.
        /// </summary>
        public int fstat(out FileInfo buffer){
            this.m_DMError = DM_ERROR.NO_ERROR;
            this.m_SystemMsg  = "";
            buffer = null;
            try{
                buffer = new FileInfo(this.m_file.Name);
            }
            catch (Exception e) {
                this.m_SystemMsg = e.Message;
                this.m_DMError = DM_ERROR.SYSTEM_STATFAILD;
                return -1;
            } 
            return 0;
        }
        /// <summary>
        /// Stops hashing for the rest of the current open: read and write skip the hash, and close
        /// skips finalizing and storing the digest.
        /// </summary>
        public void ResetInitMode() {
            this.m_initmode = DM_MODE.NOHASH;
        }
        /// <summary>
        /// Returns an empty string when the last call succeeded; otherwise the code's message,
        /// followed by ":" and the exception text when one was recorded.
        /// </summary>
        public String GetLastError()
        {
            String str = "";
            if (this.m_DMError == DM_ERROR.NO_ERROR)
                return str;
            switch (this.m_DMError) {
            case DM_ERROR.INCOMP_FILE:
                str = "The file operation is an incomplete end.";
                break;
            case DM_ERROR.INVALID_MODE:
                str = "The process mode of unknown DM DLL was specified.";
                break;
            case DM_ERROR.DIGEST_PARAM:
                str = "The digest file and the digest buffer are not specified.";
                break;
            case DM_ERROR.DM_INVALID_DIGESTFILE:
                str = "The digest file is invalid.";
                break;
            case DM_ERROR.NOINITIALIZE:
                str = "DM.init method is not called.";
                break;
            case DM_ERROR.NOOPEN:
                str = "DM.open method is not called.";
                break;
            case DM_ERROR.INVALID_ACCMODE:
                str = "The open flag is invalid.";
                break;
            case DM_ERROR.INVALID_BUFFER:
                str = "The pointer of buffer is invalid.";
                break;
            case DM_ERROR.INVALID_COUNT:
                str = "The count is invalid.";
                break;
            case DM_ERROR.SYSTEM_OPENFAILD:
                str = "It failed in the new FileStream().";
                break;
            case DM_ERROR.SYSTEM_CLOSEFAILD:
                str = "It failed in the FileStream.close method.";
                break;
            case DM_ERROR.SYSTEM_READFAILD:
                str = "It failed in the FileStream.read method.";
                break;
            case DM_ERROR.SYSTEM_WRITEFAILD:
                str = "It failed in the FileStream.write method.";
                break;
            case DM_ERROR.SYSTEM_STATFAILD:
                str = "It failed in the new FileInfo().";
                break;
            case DM_ERROR.SYSTEM_ARRAY:
                str = "It failed in the copy to the digest buffer.";
                break;
            default:
                str = "UNKNOWN";
                break;
            }
            if (!this.m_SystemMsg.Equals("")) {
                str += ":";
                str += this.m_SystemMsg;
            }
            return str;
        }
        /// <summary>
        /// Gives only the exception text of the last failure, without the code's message.
        /// </summary>
        public String GetErrorString()
        {
            if (this.m_SystemMsg == null) {
                this.m_SystemMsg = "";
            }
            return this.m_SystemMsg;
        }
        /// <summary>
        /// Copies the finished hash into m_digest, writes it to the digest file when one was named
        /// (creating or truncating it, shared for reading), then copies it into the digest buffer
        /// when one was given; both targets can be filled.
        /// </summary>
        private DM_RETURN SetDigest()
        {
            if (this.m_initmode == DM_MODE.NOHASH)
                return DM_RETURN.SUCCESS;
            this.m_HashInst.GetDigest(this.m_digest);
            FileStream fs = null;
            if (this.m_digestfile != "") {
                FileMode mode = FileMode.CreateNew;
                try {
                    FileInfo info = new FileInfo(this.m_digestfile);
                    if (info.Exists) mode=FileMode.Truncate;
                }
                catch (Exception e) {
                    this.m_SystemMsg = e.Message;
                    this.m_DMError = DM_ERROR.SYSTEM_OPENFAILD;
                    return DM_RETURN.ERROR;
                }
                try {
                    fs = new FileStream(this.m_digestfile, mode,
                        FileAccess.Write,FileShare.Read);
                }
                catch (Exception e) {
                    this.m_SystemMsg = e.Message;
                    this.m_DMError = DM_ERROR.SYSTEM_OPENFAILD;
                    return DM_RETURN.ERROR;
                }
                try {
                    fs.Write(this.m_digest, 0, this.m_digest.Length);
                }
                catch (Exception e) {
                    this.m_SystemMsg = e.Message;
                    this.m_DMError = DM_ERROR.SYSTEM_WRITEFAILD;
                    return DM_RETURN.ERROR;
                }
                finally {
                    if(fs!=null){
                        try{
                            fs.Close();
                            fs=null;
                        }catch(Exception e){
                            if(m_DMError == DM_ERROR.NO_ERROR){
                                m_SystemMsg  = e.Message;
                                m_DMError = DM_ERROR.SYSTEM_CLOSEFAILD;
                            }
                        }
                    }
                }  
                // Catches a close failure from the finally block, which does not return by itself.
                if(m_DMError!=DM_ERROR.NO_ERROR) return DM_RETURN.ERROR;
            }
            if (this.m_digestbuff != null) {
                try {
                    // CopyTo throws when the buffer is shorter than 20 bytes, which is reported as
                    // SYSTEM_ARRAY.
                    this.m_digest.CopyTo((byte[])this.m_digestbuff, 0);
                }
                catch (Exception e) {
                    this.m_SystemMsg = e.Message;
                    this.m_DMError = DM_ERROR.SYSTEM_ARRAY;
                    return DM_RETURN.ERROR;
                }
            }
            return DM_RETURN.SUCCESS;
        }
        /// <summary>
        /// Exposes the protected HashCore and HashFinal so data can be fed in pieces over many read
        /// or write calls and finished once at close. digest copies the stored result, so it needs
        /// final to have run first.
        /// </summary>
        private class MySHA1 : SHA1Managed
        {
            private byte[] m_digest;
            public MySHA1()
            {
            }
            public void init()
            {
                this.Initialize();
            }
            public void comp(byte[] msg, int offset, int mlength)
            {
                this.HashCore(msg, offset, mlength);
            }
            public void final()
            {
                this.m_digest = this.HashFinal();
            }
            public void digest(byte[] digest)
            {
                this.m_digest.CopyTo(digest, 0);
            }
        }
        /// <summary>
        /// Chooses the algorithm by mode; only SHA1 has an implementation, so for any other mode
        /// each method does nothing.
        /// </summary>
        private class MyHash
        {
            private DM_MODE m_HashType;
            private MySHA1 m_SHA1;

            public MyHash(DM_MODE HashType)
            {
                this.m_HashType= HashType;
                switch (this.m_HashType) {
                case DM_MODE.SHA1:
                    this.m_SHA1 = new MySHA1();
                    break;
                }
            }
            public void init()
            {
                switch (this.m_HashType) {
                case DM_MODE.SHA1:
                    this.m_SHA1.init();
                    break;
                }
            }
            public void comp(byte[] msg, int offset, int mlength)
            {
                switch (this.m_HashType) {
                case DM_MODE.SHA1:
                    this.m_SHA1.comp(msg,offset, mlength);
                    break;
                }
            }
            public void final()
            {
                switch (this.m_HashType) {
                case DM_MODE.SHA1:
                    this.m_SHA1.final();
                    break;
                }
            }
            public void GetDigest(byte[] digest)
            {
                switch (this.m_HashType) {
                case DM_MODE.SHA1:
                    this.m_SHA1.digest(digest);
                    break;
                }
            }
        }
    }
}
