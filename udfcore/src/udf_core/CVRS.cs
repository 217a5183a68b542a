/*
 * Writes the volume recognition sequence of the image as a block of Size (16) slots. The
 * beginning, NSR and terminating descriptors come first, in that order, and null sectors fill the
 * rest. Any failed write stops it and returns false.
 */
using System.Runtime.InteropServices;

namespace udf_core
{
	public class CVRS: CTable
	{
		public CVRS()
		{
			Size = 16;
		}
		
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool Write(CFile file)
		{
			uint		i;
            CBEA        bea           = null;
            CNSR        nsr           = null;
            CTEA        tea           = null;
            CNullSector nullSector    = null;

			i = 0;

            bea = new CBEA();

            if (!bea.Write(file))
            {
	            return(false);
            }
            i++;

            nsr = new CNSR();

            if (!nsr.Write(file))
            {
	            return(false);
            }
            i++;

            tea = new CTEA();

            if (!tea.Write(file))
            {
	            return(false);
            }
            i++;

            nullSector = new CNullSector();

		    // Begins at i = 3 after the three descriptors, so 13 null sectors follow.
		    while (i < Size)
		    {
                if (!nullSector.Write(file))
                {
                    return(false);
                }
                i++;
		    }

            return(true);
		}
	}
}
