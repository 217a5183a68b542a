/*
 * Copies one extent of a source file into the output image: ExtentLength bytes read from FilePath,
 * starting at byte offset BP, and padded with zeros up to a whole sector. Write runs through the
 * shared buffer of the CFile, reading and writing in chunks of at most 0x200000 bytes. A missing
 * source file returns false, and any exception is reported through file.m_pError as a source-open
 * failure.
 */
using System;
using System.Runtime.InteropServices;
using MuxCommon;

namespace udf_core
{
	public class CFileExtent : CTable
	{
		string m_FilePath;
		uint m_LBN;
		uint m_ExtentLength;
		ulong m_BP;

		public string FilePath
		{
			get{ return(m_FilePath); }
			set{ m_FilePath = value; }
		}

		public uint LBN
		{
			get{ return(m_LBN); }
			set{ m_LBN = value; }
		}

		public uint ExtentLength
		{
			get{ return(m_ExtentLength); }
			set{ m_ExtentLength = value; }
		}

        public ulong BP
        {
            get { return(m_BP); }
            set { m_BP = value; }
        }

		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(CFile file)
		{
			uint				i;
			System.IO.FileStream     fStream = null;
			uint				tranSize;
            System.IO.BinaryReader   bReader = null;

            // A missing source file fails without recording anything in file.m_pError.
            if(!System.IO.File.Exists(FilePath))
            {
                return false;
            }

			try
			{
				fStream = System.IO.File.OpenRead(FilePath);
				fStream.Seek((long)BP, System.IO.SeekOrigin.Begin);
				bReader = new System.IO.BinaryReader(fStream);
				
				// i counts the bytes left to copy, so an ExtentLength of 0 writes nothing and
				// returns true.
				for(i=ExtentLength; i!=0; )
				{
					tranSize = 0x00200000;

					if(tranSize > i)
					{
						tranSize = i;
					}

					// file.Buf must hold at least 0x200000 bytes for a full chunk.
					bReader.Read(file.Buf, 0, (int)tranSize);

					if(!file.Write((int)tranSize))
					{
						fStream.Close();
                        return false;
                    }
                    
                    // Only the final chunk (remaining under 0x200000) is padded. For ExtentLength
                    // 0x200000 + 100, the second chunk is 100 bytes and is followed by SECTOR -
                    // 100 zeros.
                    if(0x00200000 > i)
                    {
                        if(0x00000000 != (i % CDescriptorTag.SECTOR))
                        {
                            int remainSize = (int)(CDescriptorTag.SECTOR - (i % CDescriptorTag.SECTOR));
                            Array.Clear(file.Buf, 0, remainSize);

                            if(!file.Write(remainSize))
                            {
                                fStream.Close();
                                return false;
                            }
                        }
                    }

					i -= tranSize;
				}

                bReader.Close();
				fStream.Close();
                bReader = null;
                fStream = null;
			}
			catch(Exception e)
			{
                file.m_pError.SetExceptionError(this, e.Message);
                file.m_pError.SetErrorInfo(MuxStatusCode.MUX_CANNOT_OPEN_SOURCE_FILE, file.m_pError.GetErrorList(), -1.0F, FilePath);

                return false;
			}

			return true;
		}
	}
}
