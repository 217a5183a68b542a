using MuxCommon;

namespace MuxBase.FS
{
    /// <summary>
    /// End reason code
    /// </summary>
    public enum EndCode
    {
        /// <summary>
        /// 0 means success, so a zero-initialized code reads as no error.
        /// </summary>
        EC_NO_ERROR = 0,                    // Success
        EC_ABORTED = 1,             // Cancelled
        EC_ERROR = 2                // Error
    }


    /// <summary>
    /// 処理No
    /// </summary>
    public enum ProgNo
    {
        PROG_NONE = 0,              // initial status
        PROG_ALLOCATION = 1,        // FILE output
        PROG_CPTBL = 2,             // UCF output
        PROG_UCD = 3,               // UCD output
        PROG_IMAGE = 4,             // image create
        /// <summary>
        /// Numbered 11 rather than 5, which leaves 5 to 10 unused. Compare it by name, not by
        /// range.
        /// </summary>
        PROG_ALLOCATION_SSIF = 11,  // SSIF/FILE output
        JOB_VOLUME_ALOC_SSIF = PROG_ALLOCATION_SSIF,
    }
}
