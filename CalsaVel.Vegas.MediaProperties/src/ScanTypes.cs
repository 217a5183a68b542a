namespace CalsaVel.Vegas.MediaProperties
{
    /// <summary>
    /// Scan types as the host's IMediaProperties reports them (GetVideoScanType/GetVideoScanTypes).
    /// </summary>
    public enum ScanTypes
    {
        Undefined = -1,
        Progressive = 0,
        TopFieldFirst = 1,
        BottomFieldFirst = 2,
    }
}
