namespace DBComp
{
    /// <summary>
    /// Status codes of the IMF readers; cast to MuxStatusCode when they are reported.
    /// </summary>
    enum IMF_MCStatusCodes
    {
        /// <summary>No CPI entry point was found in a clip's intermediate files.</summary>
        MUX_CPILIST_EMPTY = MuxCommon.MuxStatusCode.MUX_SN_E_DB_NO_PTS_START,
    }
}
