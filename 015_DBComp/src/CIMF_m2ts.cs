namespace DBComp
{
    /// <summary>
    /// Class:CIMF_m2ts
    /// File in which reserved character described by rule of IMF is manage.
    /// </summary>
    class CIMF_m2ts : CIMFBase
    {
        #region [ Member variables ]
        IMFData_MSTSInfo m_data;

        // Is it already a read or not? 
        bool m_bIsRead;
        #endregion

        #region [ Constructor ]
        /// <summary>
        /// Constructor:CIMF_m2ts
        /// Initialization of member variables
        /// </summary>
        /// <param name="pPath">Path of m2ts.ifo</param>
        public CIMF_m2ts(string pPath) : base(FileType.FileType_m2tsifo, pPath, 0, 0)
        {
        }
        #endregion

        #region [ Method ]
        /// <summary>
        /// Method:Open
        /// File Open
        /// </summary>
        public override void Open()
        {
            openDB(m_pPath + "/m2ts.ifo");
        }

        /// <summary>
        /// Method:Close
        /// File Close
        /// </summary>
        public override void Close()
        {
            this.closeDB();
        }

        #endregion
    }
}
