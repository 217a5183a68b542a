namespace CalsaVel.RaldaVo.DeviceExp.AVCHD
{
    #region Enumerations

    public enum AspectRatio
    {
        /// <summary>
        /// Values are the raw codes from the stream, not sequential indexes, so they must not be
        /// renumbered.
        /// </summary>
        AR_4_3 = 0x2,/*!< 4x3 */
        AR_16_9 = 0x3,/*!< 16x9 */
    };

    public enum AudioPresentationType
    {
        Mono = 0x1, /*!< Mono */
        Stereo = 0x3, /*!< Stereo */
        MultiChannel = 0x6,/*!< Multichannel - not currently supported */
    };

    public enum FrameRate
    {
        /// <summary>
        /// Code 0x5 has no member, so it cannot be named here.
        /// </summary>
        F23_976 = 0x1, /*!< 24 frame per second divided by 1.001 */
        F24 = 0x2,/*!< 24 frame per second */
        F25 = 0x3,/*!< 25 frame per second */
        F29_97 = 0x4,/*!< 30 frame per second divided by 1.001 */
        F50 = 0x6,/*!< 50 frame per second */
        F59_94 = 0x7,/*!< 60 frame per second divided by 1.001 */
    };

    public enum SamplingFrequency
    {
        SF48kHz = 0x1,/*!< 48 kHz */
        SF96kHz = 0x4,/*!< 96 kHz */
        SF192kHz = 0x5,/*!< 192 kHz */
    };

    public enum StreamCodingType
    {
        /// <summary>
        /// Values are stream_coding_type codes read directly from the stream.
        /// </summary>
        MPEG4_AVC_VideoStream = 0x1B,/*!< AVC visido strean */
        AVCHD_LPCM_AudioStream = 0x80,/*!< AVCHD LPCM audio stream */
        DolbyDigital_AC3_AudioStream = 0x81,/*!< Audio AC3 stream */
        Overlay_BitmapStream = 0x90,/*!< Bitmap subtitle overlay stream */
        Menu_BitmapStream = 0x91,/*!< Bitmap stream (not currently supported) */
    };

    public enum VideoFormat
    {
        /// <summary>
        /// Codes 1 to 6 in order; members marked as not supported are still listed so the codes are
        /// recognized.
        /// </summary>
        ITU_480i = 0x1,/*!< 480i (ITU-R BT.601) - not currently supported */
        ITU_576i = 0x2,/*!< 576i (ITU-R BT.601) - not currently supported */
        SMPTE_480p = 0x3,/*!< 480p (ITU-R BY.709) - not currently supported */
        SMPTE_1080i = 0x4,/*!< 1080i (ITU-R BY.709) */
        SMPTE_720p = 0x5,/*!< 720p (ITU-R BY.709) */
        SMPTE_1080p = 0x6,/*!< 1080p (ITU-R BY.709) - not currently supported */
    }

    #endregion

}
