/*
 * Builds a file set descriptor sector. The properties hold the field values,
 * AddSystemStreamDirectoryICB optionally records a stream directory extent, and Write places every
 * field into one sector buffer at fixed byte offsets before handing it to WriteDescriptor.
 * AddSystemStreamDirectoryICB must run before Write for that extent to be included.
 */
using System;
using System.Runtime.InteropServices;

namespace udf_core
{
    public class CFSD : CDescriptorTag
    {
        private DateTime m_RecordingDateandTime;
        public DateTime RecordingDateandTime
        {
            get { return m_RecordingDateandTime; }
            set { m_RecordingDateandTime = value; }
        }
        private System.UInt16 m_InterchangeLevel;
        public System.UInt16 InterchangeLevel
        {
            get { return m_InterchangeLevel; }
            set { m_InterchangeLevel = value; }
        }
        private System.UInt16 m_MaximumInterchangeLevel;
        public System.UInt16 MaximumInterchangeLevel
        {
            get { return m_MaximumInterchangeLevel; }
            set { m_MaximumInterchangeLevel = value; }
        }
        private System.UInt32 m_CharacterSetList;
        public System.UInt32 CharacterSetList
        {
            get { return m_CharacterSetList; }
            set { m_CharacterSetList = value; }
        }
        private System.UInt32 m_MaximumCharacterSetList;
        public System.UInt32 MaximumCharacterSetList
        {
            get { return m_MaximumCharacterSetList; }
            set { m_MaximumCharacterSetList = value; }
        }
        private System.UInt32 m_FileSetNumber;
        public System.UInt32 FileSetNumber
        {
            get { return m_FileSetNumber; }
            set { m_FileSetNumber = value; }
        }
        private System.UInt32 m_FileSetDescriptorNumber;
        public System.UInt32 FileSetDescriptorNumber
        {
            get { return m_FileSetDescriptorNumber; }
            set { m_FileSetDescriptorNumber = value; }
        }
        private System.String m_LogicalVolumeIdentifier;
        public System.String LogicalVolumeIdentifier
        {
            get { return m_LogicalVolumeIdentifier; }
            set { m_LogicalVolumeIdentifier = value; }
        }
        private System.String m_FileSetIdentifer;
        public System.String FileSetIdentifer
        {
            get { return m_FileSetIdentifer; }
            set { m_FileSetIdentifer = value; }
        }
        private System.UInt32 m_LBNOfRootDirectoryICB;
        public System.UInt32 LBNOfRootDirectoryICB
        {
            get { return m_LBNOfRootDirectoryICB; }
            set { m_LBNOfRootDirectoryICB = value; }
        }
        /// <summary>
        /// Stays null until AddSystemStreamDirectoryICB runs; Write fills bytes 464 to 473 only
        /// when it is set.
        /// </summary>
        private CLongAD m_SystemStreamDirectoryICB;

        /// <summary>
        /// Adding SystemStreamDirectoryICB
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public virtual bool AddSystemStreamDirectoryICB(uint LBN)
        {

            byte[] pUseBuf = null;
            // Each call replaces the earlier extent. The extent always spans one SECTOR in
            // partition reference 1 and carries a six-byte implementation use buffer, and the
            // method always returns true.
            m_SystemStreamDirectoryICB = new CLongAD();
            m_SystemStreamDirectoryICB.ExtentLength = SECTOR;
            m_SystemStreamDirectoryICB.ExtentLBN = LBN;
            m_SystemStreamDirectoryICB.ExtentPRN = 1;
            pUseBuf = new byte[6];
            m_SystemStreamDirectoryICB.SetImplementationUse(pUseBuf, (uint)(pUseBuf.Length));
            return true;
        }

        // File Set Descriptor (tag 256); the root directory ICB is in the metadata partition
        [return: MarshalAs(UnmanagedType.U1)]
        public override bool Write(CFile file)
        {
            byte[] sffix = new byte[8];
            // When InitBuffer fails, nothing is written and false is returned; otherwise file.Buf
            // is the buffer that all the calls below fill.
            if (!file.InitBuffer(SECTOR))
            {
                return false;
            }
            byte[] b = file.Buf;
            DateTime dt = RecordingDateandTime;
            CopyTimestamp(b, 16, ref dt);
            Swap16(b, 28, InterchangeLevel);
            Swap16(b, 30, MaximumInterchangeLevel);
            Swap32(b, 32, CharacterSetList);
            Swap32(b, 36, MaximumCharacterSetList);
            Swap32(b, 40, FileSetNumber);
            Swap32(b, 44, FileSetDescriptorNumber);
            CopyCharspec(b, 48);
            // The two identifiers get fixed widths of 128 and 32 bytes, and CopyCharspec writes a
            // character set spec before each one.
            CopyDstring(b, 112, LogicalVolumeIdentifier, 128);
            CopyCharspec(b, 240);
            CopyDstring(b, 304, FileSetIdentifer, 32);
            // The root directory ICB extent is stored as length one SECTOR at 400,
            // LBNOfRootDirectoryICB at 404 and partition reference 1 at 408. These are the same
            // three values AddSystemStreamDirectoryICB stores.
            Swap32(b, 400, SECTOR);
            Swap32(b, 404, LBNOfRootDirectoryICB);
            Swap16(b, 408, 1);
            // GetDomainIdentifierSuffix fills the 8-byte suffix, which is written with the entity
            // identifier text at 416.
            GetDomainIdentifierSuffix(sffix, sffix.Length);
            CopyEntityID(b, 416, "*OSTA UDF Compliant", sffix, sffix.Length);
            if (m_SystemStreamDirectoryICB != null)
            {
                // The length comes from GetExtentLength, while the LBN and partition reference are
                // read as properties.
                Swap32(b, 464, m_SystemStreamDirectoryICB.GetExtentLength());
                Swap32(b, 468, m_SystemStreamDirectoryICB.ExtentLBN);
                Swap16(b, 472, m_SystemStreamDirectoryICB.ExtentPRN);
            }
            // Whatever WriteDescriptor returns is the result of Write.
            return WriteDescriptor(file, 256, 512);
        }
    }
}
