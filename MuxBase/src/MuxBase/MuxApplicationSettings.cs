namespace MuxBase
{
    /// <summary>
    /// error notification delegate
    /// </summary>
    /// <param name="ErrorInfo">error information</param>
    public delegate void ErrorDelegate(MuxCommon.StatusInfo ErrorInfo);

    /// <summary>
    /// Warning notification delegate
    /// </summary>
    /// <param name="WarningInfo">warning information</param>
    /// <returns>return value from warning handler</returns>
    public delegate int WarningDelegate(MuxCommon.StatusInfo WarningInfo);
}
