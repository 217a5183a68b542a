/*
 * Enumerations shared by the clip and playlist data classes and the component interfaces:
 * application type, connection mode, drive type, stream coding type, tri-state flags, MVC type and
 * progress result. Several enums give one value more than one name, so aliases compare equal, and
 * Enum.GetName or ToString on such a value may return any of its names.
 */
using System;

namespace MuxBase
{
    /// <summary>
    /// MuxAppType
    /// </summary>
    public enum MuxAppType
    {
        MUX_APPTYPE_MOVIE_APPLICATIONS = 0x01,
        MUX_APPTYPE_TIME_BASED_SLIDE_SHOW = 0x02,
        MUX_APPTYPE_MAIN_PATH_OF_THE_BROWSABLE_SLIDE_SHOW = 0x03,
        MUX_APPTYPE_SUB_PATH_OF_THE_BROWSABLE_SLIDE_SHOW = 0x04,
        MUX_APPTYPE_SUB_PATH_OF_THE_INTERACTIVE_GRAPHICS_STREAM = 0x05,
        MUX_APPTYPE_SUB_PATH_OF_THE_TEXT_SUBTITLE_STREAM = 0x06,
        MUX_APPTYPE_SUB_PATH_OF_ONE_OR_MORE_ELEMENTARY_STREAM = 0x07,
        MUX_APPTYPE_MPEG4_MVC_DEPENDENT_VIEW_STREAM = 0x08,
        MUX_APPTYPE_STEREOSCOPIC_INTERACTIVE_GRAPHICS_STREAM = 0x09,
    }

    /// <summary>
    /// SeamlessConnection
    /// </summary>
    public enum MuxConnectionMode
    {
        /// <summary>
        /// Each SP_ value is its plain seamless counterpart plus 0x10, for example 0x05 and 0x15.
        /// </summary>
        SP_SEAMLESS_CONNECTION_5 = 0x15,
        SP_SEAMLESS_CONNECTION_6 = 0x16,
        SEAMLESS_CONNECTION_5 = 0x05,
        SEAMLESS_CONNECTION_6 = 0x06,
        /// <summary>
        /// No member is 0, so an unassigned field of this type holds a value outside the named set.
        /// </summary>
        NON_SEAMLESS_CONNECTION = 0x01,
    }

    /// <summary>
    /// MuxDriveType
    /// </summary>
    public enum MuxDriveType
    {
        MUX_BD9 = 0x01,
        MUX_BD25_50 = 0x02,
        HD_DVD = 0x03,
        // names the other components use for the types above
        eDvd = MUX_BD9,
        /// <summary>
        /// Aliases share values with the members above, so a switch cannot list an alias and its
        /// base member as separate case labels.
        /// </summary>
        DRIVE_TYPE_BD_ROM = MUX_BD9,
        DT_6X = MUX_BD9,
        ODMuxTypeRecorder = MUX_BD9,
        eBd = MUX_BD25_50,
        HD = MUX_BD25_50,
        DT_1X = MUX_BD25_50,
        ODMuxTypeBD25 = MUX_BD25_50,
        DRIVE_BD = MUX_BD25_50,
        BDR_SEQ_SRM = MUX_BD25_50
    }

    /// <summary>
    /// StreamCodingType
    /// </summary>
    public enum StreamCodingType
    {
        SCT_MPEG2_VIDEO = 0x02,
        SCT_MPEG4_VIDEO = 0x1B,
        SCT_MPEG4_DEPENDENT_VIDEO = 0x20,
        SCT_VC1_VIDEO = 0xEA,
        SCT_HDMV_LPCM_AUDIO = 0x80,
        SCT_AC3_AUDIO = 0x81,
        SCT_DTS_AUDIO = 0x82,
        SCT_DLL_AUDIO = 0x83,
        SCT_DDP_AUDIO = 0x84,
        SCT_DTS_HD_AUDIO = 0x85,
        SCT_DTS_HD_XLL_AUDIO = 0x86,
        SCT_DDP_2ND_AUDIO = 0xA1,
        SCT_DTSHD_2ND_AUDIO = 0xA2,
        SCT_PGS = 0x90,
        SCT_IGS = 0x91,
        SCT_TEXT_SUBTITLE = 0x92
    }

    /// <summary>
    /// FLAG_PARAM
    /// </summary>
    [Serializable]
    public enum FLAG_PARAM
    {
        /// <summary>
        /// 0 is also the value of any unassigned FLAG_PARAM field, so "not set" reads as DEFAULT.
        /// </summary>
        DEFAULT = 0,                   // default
        VALID = 1,                  // valid
        INVALID = 2,                // invalid
        FLAG_SET = VALID,
        FLAG_RESET = INVALID
    }


    /// <summary>
    /// MVC_Type
    /// </summary>
    public enum MVC_Type
    {
        Base = 0,
        Dependent = 1,
        FULL_EXTENT = 2,
    }

    /// <summary>
    /// ProgressRetCode
    /// </summary>
    [Serializable]
    public enum ProgressRetCode
    {
        /// <summary>
        /// Returned by IMuxComp.GetProgress to report whether work is running, done or failed.
        /// </summary>
        PRC_EXECUTE = 0,
        PRC_DONE = 1,
        PRC_ERROR = 2
    }
}
