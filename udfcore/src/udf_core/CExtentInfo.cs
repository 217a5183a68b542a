/*
 * Holds a file name with a starting LBN and a block count, all set once by the constructor.
 */
namespace udf_core
{
    internal class CExtentInfo
    {
        public string FileName;
        public uint LBN;
        public uint Blocks;

        public CExtentInfo(string fileName, uint lbn, uint blocks)
        {
            FileName = fileName;
            LBN = lbn;
            Blocks = blocks;
        }
    }
}
