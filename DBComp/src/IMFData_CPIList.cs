namespace DBComp
{
    /// <summary>
    /// Class:IMFData_CPIList
    /// One entry of the CPI list.
    /// </summary>
    class IMFData_CPIList
    {
        public ushort uiPID;
        public byte byStream_coding_type;
        public string pCPIFileName;

        public IMFData_CPIList()
        {
        }
    }
}
