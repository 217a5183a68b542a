/*
 * Publishes the current project to an online video community. It checks the project, asks for a
 * title, description, tags and render options, renders an MP4 to a temporary file, uploads that
 * file and then deletes it. RunActions runs these steps in order, and any step that returns false
 * ends the chain. CheckVideoInfo must run first because it fills the format flags that template
 * lookup and size estimates read. PromptForMetaInfo stores the user's choices in fields that
 * RenderMedia and UploadMedia use later, and RenderMedia sets the temporary file name that the
 * upload, save prompt and cleanup share. The upload is asynchronous: host events update a modal
 * progress dialog and record the final state, and that state decides whether the user is offered
 * to keep the rendered file.
 */
using System;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using CalsaVel.Vegas;

namespace CalsaVel.Vegas.PublishOFA
{
    /// <summary>
    /// A host command that is kept off toolbars, menus and keybindings. Its fields carry state from
    /// one publishing step to the next during a single run.
    /// </summary>
    internal class PublishToCommunity : CustomCommand
    {
        #region Constants and DataMembers
        private const int MediaTitleMaxLength = 64;
        private const int MediaDescriptionMaxLength = 4096;
        protected readonly Vegas m_Vegas;
        protected readonly CommunityInfo m_communityInfo;
        private string m_vidTitle;
        private string m_vidDescr;
        private string m_vidTags;
        private bool m_vidBroadcastPublic;
        private string m_vidFilename;
        private bool m_renderLoopOnly;
        private bool m_renderQualBest;
        /// <summary>
        /// Determine style of video to upload
        /// </summary>
        private bool m_formatWide;
        /// <summary>
        /// Set by CheckVideoInfo from the project height, or from the width for portrait projects;
        /// true at 1080 pixels or more.
        /// </summary>
        private bool m_format1080;
        /// <summary>
        /// True at 720 pixels or more, using the same height or width rule as the 1080 flag.
        /// </summary>
        private bool m_formatHD;
        /// <summary>
        /// True when the project is taller than it is wide. It makes format checks use the width
        /// and keeps the UHD flag false.
        /// </summary>
        private bool m_portraitStyle;
        private bool m_formatUHD;
        /// <summary>
        /// Holds the HDR choice the user made in the dialog. RenderMedia passes it to
        /// LocateRenderTemplate as fHDR, which selects the HEVC preset branch.
        /// </summary>
        private bool m_renderQualHDR;
        /// <summary>
        /// Not a rate value but a flag. It is true for frame rates above 50 or strictly between 25
        /// and 30, and selects the 5994p or 1080p presets over the 50p or 1080_25p presets.
        /// </summary>
        private bool m_frameRate;
        /// <summary>
        /// Taken from the dialog's HDRType. When HDR is on, true picks the HDR10 preset and false
        /// picks the HLG preset.
        /// </summary>
        private bool m_isHDR10;


        /// <summary>
        /// Set as a side effect of every LocateRenderTemplate call, so it holds the renderer of the
        /// most recent lookup.
        /// </summary>
        private Renderer m_Renderer;

        /// <summary>
        /// Reset when UploadMedia starts the upload.
        /// </summary>
        private DateTime m_uploadStartTime = DateTime.Now;

        /// <summary>
        /// Last upload percentage pushed to the dialog. It is reset to 0 before each upload so the
        /// progress throttle starts fresh.
        /// </summary>
        private long m_lastUpdate;
        /// <summary>
        /// Written only by UploadFinishedEventHandler. It stays Invalid when no finish event with a
        /// handled status arrives before the progress dialog closes.
        /// </summary>
        private UploadState m_completionStatus = UploadState.Invalid;
        private string m_completionMsgText = "";

        /// <summary>
        /// Outcome of an upload as read by UploadMedia after the progress dialog closes.
        /// </summary>
        private enum UploadState
        {
            Invalid = 0,
            Completed = 1,
            Canceled = 2,
            Error = 3,
        }

        private static Guid CLSID_SfMP4RenderClass_Preset_Internet_QFHD_2160p_Video = 
            new Guid(0xd1f39a4b, 0x2820, 0x47e0, 0xB6, 0x8E, 0x29, 0x2F, 0x9F, 0xE2, 0x3E, 0xB7);
        private static Guid CLSID_SfMP4RenderClass_Preset_Internet_1080p_Video =
            new Guid(0x6cc2a1b5, 0x2487, 0x456d, 0xB4, 0x0D, 0x2a, 0xA0, 0x01, 0x33, 0xE9, 0x78);
        private static Guid CLSID_SfMP4RenderClass_Preset_Internet_720p_Video =
            new Guid(0xF0663AFA, 0x7E74, 0x49D1, 0x9D, 0xC6, 0x12, 0x2C, 0x62, 0xB0, 0x1C, 0xB3);
        private static Guid CLSID_SfMP4RenderClass_Preset_Internet_480p_Video =
            new Guid(0xf076a673, 0xAACF, 0x4743, 0xA5, 0x2C, 0x54, 0x9E, 0xEA, 0x90, 0xE1, 0xFB);
        private static Guid CLSID_SfMP4RenderClass_Preset_Internet_360p_Video =
            new Guid(0xdc1a0cba, 0x549E, 0x4A91, 0x92, 0x5F, 0xBA, 0x33, 0x19, 0xE9, 0xA1, 0x30);
        private static Guid CLSID_SfMP4RenderClass_Preset_Internet_480p_4_3_Video =
            new Guid(0x0d251c6e, 0x6271, 0x47ec, 0xa8, 0xd3, 0xcf, 0xb5, 0xb8, 0xee, 0x0f, 0x4e);
        private static Guid CLSID_SfMP4RenderClass_Preset_Internet_360p_4_3_Video =
            new Guid(0xea337a6d, 0xed81, 0x462f, 0x9d, 0x52, 0x0a, 0x87, 0xab, 0x6f, 0x30, 0x55);
        private static Guid CLSID_SfMP4RenderClass_Preset_Internet_720p_Portrait =
            new Guid(0xd5609a60, 0x2603, 0x4dc0, 0xaa, 0x56, 0xf0, 0x74, 0xea, 0x36, 0x16, 0x77);
        private static Guid CLSID_SfMP4RenderClass_Preset_Internet_480p_Portrait =
            new Guid(0xce0a0891, 0x1433, 0x43be, 0xb4, 0xf0, 0xac, 0x87, 0xbe, 0xd2, 0x5f, 0x60);
        private static Guid CLSID_SfMP4RenderClass_Preset_Internet_360p_Portrait =
            new Guid(0xa481e9dd, 0xd0a9, 0x40d9, 0x9a, 0x04, 0x91, 0x33, 0x07, 0x99, 0x83, 0x40);
        private static Guid CLSID_SfMP4RenderClass_Preset_Internet_480p_3_4_Portrait =
            new Guid(0xabeef1f8, 0x1683, 0x4f63, 0x87, 0x8e, 0xa6, 0x09, 0xc3, 0xe9, 0x7f, 0xe3);
        private static Guid CLSID_SfMP4RenderClass_Preset_Internet_360p_3_4_Portrait =
            new Guid(0x81afaec6, 0xe289, 0x425e, 0xb0, 0xab, 0x18, 0x54, 0xb7, 0x62, 0xc3, 0xef);

        private static Guid CLSID_SfMP4RenderClass_Preset_HEVC_HDR_1080_25p_Video = 
            new Guid(0x9b43b62f, 0x40cc, 0x428b, 0xa3, 0x32, 0x42, 0xdd, 0xf7, 0xa0, 0x78, 0x3f);
        private static Guid CLSID_SfMP4RenderClass_Preset_HEVC_HDR_1080p_Video =
            new Guid(0x81ff051f, 0x8f34, 0x4360, 0xb7, 0x6e, 0xac, 0x0f, 0x21, 0x49, 0x12, 0xf6);
        private static Guid CLSID_SfMP4RenderClass_Preset_HEVC_HDR_QFHD_2160_50p_Video =
            new Guid(0x2fc3d43f, 0xadf0, 0x44a0, 0x9c, 0x6d, 0xd8, 0x9d, 0x2c, 0x04, 0xc5, 0xc0);
        private static Guid CLSID_SfMP4RenderClass_Preset_HEVC_HDR_QFHD_2160_5994p_Video =
            new Guid(0x93409597, 0x26AF, 0x4B95, 0x84, 0x2B, 0x9B, 0xB3, 0x64, 0x2B, 0xA1, 0x3A);
        private static Guid CLSID_SfMP4RenderClass_Preset_HEVC_HLG_1080_25p_Video =
            new Guid(0xe2500f74, 0x2ccc, 0x40af, 0xa3, 0x3d, 0x69, 0x79, 0x74, 0x5f, 0xd7, 0x75);
        private static Guid CLSID_SfMP4RenderClass_Preset_HEVC_HLG_1080p_Video =
            new Guid(0xeaeeb1e6, 0xf585, 0x4342, 0x83, 0xc5, 0xA5, 0x83, 0xb9, 0xe7, 0x4a, 0x0a);
        private static Guid CLSID_SfMP4RenderClass_Preset_HEVC_HLG_QFHD_2160_50p_Video =
            new Guid(0x7e8aee6a, 0x370a, 0x4f32, 0x82, 0x07, 0x7c, 0x5c, 0xaf, 0xf0, 0x80, 0x64);
        private static Guid CLSID_SfMP4RenderClass_Preset_HEVC_HLG_QFHD_2160_5994p_Video =
            new Guid(0xBBA60B72, 0x9BF5, 0x4DB3, 0x89, 0xC8, 0xB3, 0x66, 0x37, 0x75, 0x3F, 0x9c);


        /// <summary>
        /// Delegate types whose signatures match UpdateVidSecRemain and UpdateVidProgress, so those
        /// methods can queue themselves onto the dialog's UI thread through BeginInvoke.
        /// </summary>
        private delegate void fnVDBL(double val);
        private delegate void fnVPU(long v);

        /// <summary>
        /// Created anew for each upload and disposed and cleared to null once UploadMedia ends. The
        /// event handlers and button handler use it only while it exists.
        /// </summary>
        private UploadProgressDialog m_dlgUploadProgress;
        #endregion


        #region Initialization

        /// <summary>
        /// The base command is registered in the File category under the community's script command
        /// name. The display name comes from the localized resources.
        /// </summary>
        public PublishToCommunity(Vegas vegas, CommunityInfo communityInfo) : base(CommandCategory.File, communityInfo.ScriptCommand)
        {
            m_Vegas = vegas;
            m_communityInfo = communityInfo;

            DisplayName = LRZ("IDS_DISPLAY_NAME");

            CanAddToToolbar = false;
            CanAddToMenu = false;
            CanAddToKeybindings = false;
        }
        
        #endregion

        #region Event Handlers

        /// <summary>
        /// Uses the static m_isInitialInvoke flag to act on every second invocation. The first call
        /// clears the flag, hands the command back to the host through InvokeCommand and returns.
        /// The next call finds the flag false, sets it back to true and runs the publishing steps.
        /// </summary>
        protected override void OnInvoked(EventArgs args)
        {
            if (m_isInitialInvoke)
            {
                m_isInitialInvoke = false;
                m_Vegas.InvokeCommand(this);

                return;
            }
            else
                m_isInitialInvoke = true;

            RunActions(args);
        }

        #endregion

        /// <summary>
        /// Each step returns false to stop the chain, whether because the project is unusable, the
        /// user canceled or rendering failed. Exceptions thrown by any step, including a missing
        /// renderer, are reported as an unexpected error. The base OnInvoked runs in every case
        /// because it is in the finally block.
        /// </summary>
        private void RunActions(EventArgs args)
        {
            try
            {
                // assure that current project supports publishing
                if (!CheckVideoInfo())
                {
                    return;
                }

                // promt for video meta info
                if (!PromptForMetaInfo())
                {
                    // user decided to cancel the operation
                    return;
                }

                // media render
                if (!RenderMedia())
                {
                    // user canceled the operation
                    return;
                }

                // media upload
                if (!UploadMedia())
                {
                    return;
                }
            }
            catch (Exception ex)
            {
                m_Vegas.ShowError(LRZ("strErrUnexpected"), ex.ToString());
            }
            finally
            {
                base.OnInvoked(args);
            }
        }

        /// <summary>
        /// Returns a limit in seconds. YouTube gets 12 × 60 × 60 = 43200. Vimeo returns -1 and
        /// every other community returns 0. CheckVideoInfo tests only positive values, so both -1
        /// and 0 skip the duration check.
        /// </summary>
        private int MediaMaxDuration()
        {
            if (m_communityInfo.IsYouTube)
            {
                return 12 * 60 * 60; // 12 hours maximum duration
            }
            else if (m_communityInfo.IsVimeo)
            {
                return -1; // no length limitation
            }

            return 0;
        }

        /// <summary>
        /// Decides between the 16:9 and 4:3 template families. The sides are first swapped so that
        /// w is the longer one. A shorter side of 720 or more is always wide. Otherwise the
        /// pixel-aspect-corrected ratio is compared with both targets, and a tie counts as wide.
        /// Example: 720×480 with pixel aspect 0.9091 gives 1.364, which is nearer 4/3 and returns
        /// false. With pixel aspect 1.2121 it gives 1.818, which is nearer 16/9 and returns true.
        /// </summary>
        private bool UseWideFormat()
        {
            int w = m_Vegas.Project.Video.Width;
            int h = m_Vegas.Project.Video.Height;
            if (m_Vegas.Project.Video.Height > m_Vegas.Project.Video.Width)
            {
                w = m_Vegas.Project.Video.Height;
                h = m_Vegas.Project.Video.Width;
            }
            if (720 <= h)
                return true;

            double aspectratio = w * m_Vegas.Project.Video.PixelAspectRatio / h;
            return Math.Abs(16.0 / 9.0 - aspectratio) <= Math.Abs(4.0 / 3.0 - aspectratio);
        }

        private bool IsPortraitMode()
        {
            return m_Vegas.Project.Video.Height > m_Vegas.Project.Video.Width;
        }

        /// <summary>
        /// Called while setting up the dialog, when adding the 3D tag after OK, and when deciding
        /// on the render override. All three calls read the current project mode, so they agree
        /// unless the mode changes in between.
        /// </summary>
        private bool DoProjectAndCommunitySupportS3D()
        {
            // Only YouTube reports stereo 3D support. Among YouTube projects, a project that is not
            // 3D (Off) and the three listed half-resolution and anaglyph modes return false, and
            // every other 3D mode returns true.
            if (m_communityInfo.IsYouTube)
            {
                switch (m_Vegas.Project.Video.Stereo3DMode)
                {
                    case Stereo3DOutputMode.Off:
                    case Stereo3DOutputMode.Anaglyph:
                    case Stereo3DOutputMode.SideBySideHalf:
                    case Stereo3DOutputMode.TopAndBottomHalf:
                        return false;
                    default:
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Normalizes free-form tags into one comma-separated list. Each piece is trimmed, and
        /// empty pieces are dropped so that repeated delimiters add no empty tags. Example: "  a,
        /// b\n\nc&lt;d&gt;" becomes "a,b,c,d". Null or empty input returns an empty builder. The
        /// builder is returned rather than a string so that AddS3DTag can append to it.
        /// </summary>
        private StringBuilder CleanKeywords(string keywords)
        {
            StringBuilder sbCleanKeywords = new StringBuilder();
            if ((String.IsNullOrEmpty(keywords) == false))
            {
                // split at commas, line-breaks, tabs and angle brackets
                char[] delimiters = new char[] { ',', '\r', '\n', '\t', '<', '>' };
                string[] arrKeywords = keywords.Split(delimiters);
                if (0 < arrKeywords.Length)
                {
                    bool fAppendComma = false;
                    string clean;
                    foreach (string word in arrKeywords)
                    {
                        clean = word.Trim();
                        if (!String.IsNullOrEmpty(clean))
                        {
                            if (fAppendComma) sbCleanKeywords.Append(',');
                            sbCleanKeywords.Append(clean);
                            fAppendComma = true;
                        }
                    }
                }
            }
            return sbCleanKeywords;
        }

        /// <summary>
        /// Appends key=val and adds a separating comma only when tags already holds text. Example:
        /// "travel" becomes "travel,yt3d:enable=LR", and an empty builder becomes "yt3d:enable=LR".
        /// </summary>
        private void AddS3DTag(StringBuilder tags, string key, object val)
        {
            if (0 < tags.Length)
                tags.Append(",");
            tags.Append(key);
            tags.Append("=");
            tags.Append(val);
        }

        /// <summary>
        /// A missing project or video returns false without a message. A project longer than a
        /// positive community limit shows the limit as a Timecode and returns false. Example:
        /// YouTube's 43200 seconds becomes Timecode(43,200,000) and is compared in milliseconds. On
        /// success it fills the orientation, wide, frame-rate and resolution flags used by every
        /// later template lookup. Example: a 1920×1080 project at 29.97 gives UHD false, 1080 and
        /// HD true, and the frame-rate flag true. At 25 or 30 exactly, the frame-rate flag is
        /// false.
        /// </summary>
        private bool CheckVideoInfo()
        {
            if (null == m_Vegas.Project ||
                null == m_Vegas.Project.Video)
            {
                return false;
            }

            int max_duration = MediaMaxDuration();
            if (0 < max_duration)
            {
                Timecode max_len = new Timecode(max_duration * 1000);
                if (m_Vegas.Project.Length.ToMilliseconds() >
                    max_len.ToMilliseconds())
                {
                    string msg = LRZ("strErrLimitDuration");
                    m_Vegas.ShowError(string.Format(msg, max_len.ToString()));

                    return false;
                }
            }

            // format processing
            m_portraitStyle = IsPortraitMode();
            m_formatWide = UseWideFormat();
            m_frameRate = (50.0 < m_Vegas.Project.Video.FrameRate)
                ||
                ((25.0 < m_Vegas.Project.Video.FrameRate) &&
                    (m_Vegas.Project.Video.FrameRate < 30.0));
            if (!m_portraitStyle)
            {
                m_formatUHD = (2160 <= m_Vegas.Project.Video.Height);
                m_format1080 = (1080 <= m_Vegas.Project.Video.Height);
                m_formatHD = (720 <= m_Vegas.Project.Video.Height);
            }
            else
            {
                m_formatUHD = false;
                m_format1080 = (1080 <= m_Vegas.Project.Video.Width);
                m_formatHD = (720 <= m_Vegas.Project.Video.Width);
            }

            return true;
        }

        /// <summary>
        /// Estimates the output size from the template's video data rate alone. It adds 1500 to the
        /// rate, divides by 1,000,000, and multiplies by 0.0000001 and the length's Nanos value.
        /// Example: a rate of 8,000,000 with Nanos 1,000,000,000 gives 8.0015 × 100 = 800.15. A
        /// template with no positive rate yields 0.0.
        /// </summary>
        private double GetEstRenderSize(Timecode renderLength,
            RenderTemplate renderTMPL)
        {

            double video_datarate_bps = renderTMPL.VideoDataRate;
            if (0 >= video_datarate_bps)
            {
                // undetermined size
                return 0.0;
            }

            // mux-ed bps
            video_datarate_bps += 1500;
            double video_datarate_mbps = video_datarate_bps / (1000 * 1000);

            return (video_datarate_mbps * 0.0000001 * renderLength.Nanos);

        }

        /// <summary>
        /// Finds the renderer and the template for the chosen options and stores the renderer in
        /// m_Renderer. Without HDR, the MP4 renderer picks the template itself from all the flags
        /// and the project frame rate. With HDR, only formatUHD, frameRate and fHDR10 matter; the
        /// remaining flags are ignored, and one of the eight HEVC presets is looked up by GUID. A
        /// missing renderer throws an ApplicationException.
        /// </summary>
        private RenderTemplate LocateRenderTemplate(bool qualityHigh,
            bool formatWide, bool formatHD, bool format1080, bool portraitStyle,
            bool formatUHD, bool frameRate, bool fHDR, bool fHDR10)
        {
            Guid guid_template = Guid.Empty;

            if (false == fHDR)
            {
                m_Renderer = m_Vegas.Renderers.FindByClassID(
                    new Guid("4C184F1E-4D99-4353-9DE0-E49DA388CB63")); // mp4 renderer

                if (null == m_Renderer)
                {
                    throw new ApplicationException(LRZ("strErrNoRenderer"));
                }

                return m_Renderer.GetOptimizedTemplate(qualityHigh, formatWide, formatHD,
                    format1080, portraitStyle, formatUHD, frameRate, fHDR, fHDR10, m_Vegas.Project.Video.FrameRate);
            }
            else
            {
                m_Renderer = m_Vegas.Renderers.FindByClassID(
                        new Guid("95a8fdac-31fc-4cf6-bd7d-6fae2b99de83")); // new mp4 renderer

                if (null == m_Renderer)
                {
                    throw new ApplicationException(LRZ("strErrNoRenderer"));
                }

                // The HDR presets come in 2160 and 1080 sizes only, so every non-UHD project,
                // including portrait, gets a 1080 preset. Within each size, frameRate selects the
                // 5994p or 1080p variant, and fHDR10 selects HDR over HLG.
                if (formatUHD)
                {
                    if (frameRate)
                    {
                        if (fHDR10)
                        {
                            guid_template = CLSID_SfMP4RenderClass_Preset_HEVC_HDR_QFHD_2160_5994p_Video;
                        }
                        else
                        {
                            guid_template = CLSID_SfMP4RenderClass_Preset_HEVC_HLG_QFHD_2160_5994p_Video;
                        }
                    }
                    else
                    {
                        if (fHDR10)
                        {
                            guid_template = CLSID_SfMP4RenderClass_Preset_HEVC_HDR_QFHD_2160_50p_Video;
                        }
                        else
                        {
                            guid_template = CLSID_SfMP4RenderClass_Preset_HEVC_HLG_QFHD_2160_50p_Video;
                        }
                    }
                }
                else
                {
                    if (frameRate)
                    {
                        if (fHDR10)
                        {
                            guid_template = CLSID_SfMP4RenderClass_Preset_HEVC_HDR_1080p_Video;
                        }
                        else
                        {
                            guid_template = CLSID_SfMP4RenderClass_Preset_HEVC_HLG_1080p_Video;
                        }
                    }
                    else
                    {
                        if (fHDR10)
                        {
                            guid_template = CLSID_SfMP4RenderClass_Preset_HEVC_HDR_1080_25p_Video;
                        }
                        else
                        {
                            guid_template = CLSID_SfMP4RenderClass_Preset_HEVC_HLG_1080_25p_Video;
                        }
                    }
                }

                return m_Renderer.Templates.FindByGuid(guid_template);
            }
        }

        /// <summary>
        /// Looks up a localized string by resource ID through the module.
        /// </summary>
        private string LRZ(string rezID)
        {
            return PublishOFAModule.LRZ(rezID);
        }

        #region Video meta information dialogue

        /// <summary>
        /// Fills and shows the metadata dialog and stores the user's choices only when the dialog
        /// returns OK; cancel leaves the fields unset and returns false. The four template lookups
        /// happen before the dialog opens, so a missing renderer throws out of this method into
        /// RunActions.
        /// </summary>
        private bool PromptForMetaInfo()
        {
            bool fresult = false;

            using (MetaInfoDialog dlg = new MetaInfoDialog(m_Vegas))
            {
                // A loop region of zero length disables the loop-only option and leaves the loop
                // size estimates at zero.
                bool loopOnlyEnable = (0 < m_Vegas.Transport.LoopRegionLength.Nanos);

                RenderTemplate tmplVBest = LocateRenderTemplate(true, m_formatWide, m_formatHD, m_format1080,
                    m_portraitStyle, m_formatUHD, m_frameRate, false, false);
                RenderTemplate tmplVGood = LocateRenderTemplate(false, m_formatWide, m_formatHD, m_format1080,
                    m_portraitStyle, m_formatUHD, m_frameRate, false, false);
                RenderTemplate tmplHVBest = LocateRenderTemplate(true, m_formatWide, m_formatHD, m_format1080,
                    m_portraitStyle, m_formatUHD, m_frameRate, true, true);
                RenderTemplate tmplHLGBest = LocateRenderTemplate(true, m_formatWide, m_formatHD, m_format1080,
                    m_portraitStyle, m_formatUHD, m_frameRate, true, false);

                // The size estimates are laid out as follows: 0 and 1 are the full project at best
                // and good SDR quality; 2 and 3 are the same for the loop region; 4 and 5 are
                // HDR10 for full and loop; 6 and 7 are HLG for full and loop.
                dlg.SizeEstimates = new double[8];
                if (loopOnlyEnable)
                {
                    dlg.SizeEstimates[0] = GetEstRenderSize(m_Vegas.Project.Length, tmplVBest);
                    dlg.SizeEstimates[1] = GetEstRenderSize(m_Vegas.Project.Length, tmplVGood);
                    dlg.SizeEstimates[2] = GetEstRenderSize(m_Vegas.Transport.LoopRegionLength, tmplVBest);
                    dlg.SizeEstimates[3] = GetEstRenderSize(m_Vegas.Transport.LoopRegionLength, tmplVGood);

                    dlg.SizeEstimates[4] = GetEstRenderSize(m_Vegas.Project.Length, tmplHVBest);
                    dlg.SizeEstimates[5] = GetEstRenderSize(m_Vegas.Transport.LoopRegionLength, tmplHVBest);
                    dlg.SizeEstimates[6] = GetEstRenderSize(m_Vegas.Project.Length, tmplHLGBest);
                    dlg.SizeEstimates[7] = GetEstRenderSize(m_Vegas.Transport.LoopRegionLength, tmplHLGBest);
                }
                else
                {
                    dlg.SizeEstimates[0] = GetEstRenderSize(m_Vegas.Project.Length, tmplVBest);
                    dlg.SizeEstimates[1] = GetEstRenderSize(m_Vegas.Project.Length, tmplVGood);
                    dlg.SizeEstimates[2] = 0.0;
                    dlg.SizeEstimates[3] = 0.0;

                    dlg.SizeEstimates[4] = GetEstRenderSize(m_Vegas.Project.Length, tmplHVBest);
                    dlg.SizeEstimates[5] = 0.0;
                    dlg.SizeEstimates[6] = GetEstRenderSize(m_Vegas.Project.Length, tmplHLGBest);
                    dlg.SizeEstimates[7] = 0.0;
                }

                dlg.RenderLoopOnlyEnable = loopOnlyEnable;
                // Loop-only rendering starts checked only when a loop region exists and the
                // transport is in loop mode.
                dlg.RenderLoopRegionOnly = loopOnlyEnable &&
                    m_Vegas.Transport.LoopMode; // user set loop mode
                dlg.VideoLength = m_Vegas.Project.Length.ToPositionString();
                dlg.VideoLoopLength = m_Vegas.Transport.LoopRegionLength.ToPositionString();

                // If the project summary has no title, the project file name without its folder or
                // extension is used. The empty catch leaves the dialog's own default when reading
                // the summary or path fails.
                string strTitle;
                try
                {
                    strTitle = "";
                    strTitle = m_Vegas.Project.Summary.Title;
                    if (String.IsNullOrEmpty(strTitle))
                    {
                        strTitle = Path.GetFileNameWithoutExtension(m_Vegas.Project.FilePath); //(Filename without path or extension)
                    }
                    dlg.VideoTitle = strTitle;
                }
                catch { }

                // The project summary comments become the default description only when they are
                // non-empty, and any read failure is ignored.
                string strDescroption;
                try
                {
                    strDescroption = "";
                    strDescroption = m_Vegas.Project.Summary.Comments;
                    if (!String.IsNullOrEmpty(strDescroption))
                    {
                        dlg.VideoDescription = strDescroption;
                    }
                }
                catch { }

                dlg.CommunityInfo = m_communityInfo;
                dlg.SupportS3D = DoProjectAndCommunitySupportS3D();

                // prompt user
                DialogResult dr = dlg.ShowDialog(m_Vegas.MainWindow);
                if (DialogResult.OK == dr)
                {
                    m_vidTitle = dlg.VideoTitle;
                    // A trailing space is always appended to the description.
                    m_vidDescr = dlg.VideoDescription + " ";
                    
                    // The 3D tag is added after cleaning so that CleanKeywords does not split it.
                    // "RL" is used when the host reports left and right swapped for 3D rendering,
                    // and "LR" otherwise.
                    StringBuilder cleanTags = CleanKeywords(dlg.VideoTags);

                    // enable 3D playback on YouTube
                    if (DoProjectAndCommunitySupportS3D())
                    {
                        // render 3D - project is displayed in native 3D output
                        if (m_Vegas.Project.Video.GetStereo3DSwap(Stereo3DOutputMode.Render3D))
                        {
                            AddS3DTag(cleanTags, "yt3d:enable", "RL");
                        }
                        else
                        {
                            AddS3DTag(cleanTags, "yt3d:enable", "LR");
                        }
                    }
  
                    m_vidTags = cleanTags.ToString();

                    // other preferences
                    m_vidBroadcastPublic = dlg.VideoBroadcastPublic;
                    m_renderLoopOnly = dlg.RenderLoopRegionOnly;
                    m_renderQualBest = dlg.RenderQualityBest;
                    m_renderQualHDR = dlg.RenderQualityHDR;
                    // True means HDR10 and false means HLG, matching LocateRenderTemplate's fHDR10
                    // parameter.
                    m_isHDR10 = dlg.HDRType;
                   
                    fresult = true;
                }
            }

            return fresult;

        }

        #endregion

        #region Video Rendering

        /// <summary>
        /// Returns true only when the render completes. Cancel or quit returns false silently. Any
        /// other status, a null template, or an exception from the lookup is reported as a render
        /// error and also returns false, so RunActions stops before uploading.
        /// </summary>
        private bool RenderMedia()
        {
            try
            {
                RenderTemplate tmpl = LocateRenderTemplate(m_renderQualBest,
                    m_formatWide, m_formatHD, m_format1080, m_portraitStyle,
                    m_formatUHD, m_frameRate, m_renderQualHDR, m_isHDR10);

                if (tmpl == null)
                {
                    throw new ApplicationException(LRZ("strErrNoRendererException"));
                }

                // Get Video Output Path
                string vidOutputPath = null;
                // A failure to read the project's default render path, or a path that does not
                // exist, falls back to the user's Personal (My Documents) folder.
                try
                {
                    vidOutputPath = m_Vegas.Project.DefaultRenderPath;
                }
                catch
                {
                    vidOutputPath = null;
                }

                if (null == vidOutputPath ||
                    false == Directory.Exists(vidOutputPath))
                {
                    // use "my documents" directory
                    vidOutputPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                }

                // Video Output Filename
                m_vidFilename = Path.GetRandomFileName();
                m_vidFilename = Path.ChangeExtension(m_vidFilename, ".mp4");
                m_vidFilename = Path.Combine(vidOutputPath, m_vidFilename);

                // Render Arguments
                RenderArgs args = new RenderArgs(Project.ActiveProject);
                args.RenderTemplate = tmpl;
                // When true, only the selection (the loop region) is rendered, so the upload
                // covers just that part.
                args.UseSelection = m_renderLoopOnly; // loop render only
                args.OutputFile = m_vidFilename;

                // Forces native 3D output when 3D publishing applies but the project mode is set
                // to something else. This matches the yt3d tag added in PromptForMetaInfo.
                if (DoProjectAndCommunitySupportS3D() &&
                    Stereo3DOutputMode.Render3D != m_Vegas.Project.Video.Stereo3DMode)
                {
                    args.Stereo3DModeOverride = Stereo3DOutputMode.Render3D;
                }

                // Execute Render (synchronous)
                var renderStatus = m_Vegas.Render(args);

                switch (renderStatus)
                {
                    case RenderStatus.Complete:
                        return true;
                    case RenderStatus.Canceled:
                    case RenderStatus.Quit:
                        break; // task canceled by user
                    default:
                        throw new ApplicationException(LRZ("strErrRenderException") + renderStatus.ToString());
                }
            }
            catch (Exception ex)
            {
                m_Vegas.ShowError(LRZ("strErrRenderMsgTitle"), ex.ToString()); ;
            }

            return false;
        }

        /// <summary>
        /// Called only after a canceled or failed upload, and does nothing if the temporary file is
        /// gone. If the user accepts, an existing file at the chosen path is deleted first, because
        /// File.Move will not overwrite, and the render is then moved there. After the move,
        /// Cleanup finds no file to delete.
        /// </summary>
        private void Query_SaveTmpFile()
        {
            if (!File.Exists(m_vidFilename))
                return;

            DialogResult dr = MessageBox.Show(LRZ("strSaveMsgContent"),
                LRZ("strSaveMsgTitle"), MessageBoxButtons.YesNo);

            if (DialogResult.Yes == dr)
            {
                using (SaveFileDialog sfd = new SaveFileDialog())
                {
                    sfd.Title = LRZ("strSaveDlgTitle");
                    sfd.DefaultExt = ".mp4";
                    sfd.AddExtension = true;
                    sfd.Filter = LRZ("strSaveDlgFilter");
                    sfd.FilterIndex = 0;

                    if (DialogResult.OK == sfd.ShowDialog(m_Vegas.MainWindow))
                    {
                        if (File.Exists(sfd.FileName))
                            File.Delete(sfd.FileName);

                        File.Move(m_vidFilename, sfd.FileName);
                    }
                }
            }
        }

        /// <summary>
        /// Runs after every finished upload dialog. A file already moved by Query_SaveTmpFile is
        /// skipped by the existence check.
        /// </summary>
        private void Cleanup()
        {
            // clean up: remove temporary render artifacts
            if (File.Exists(m_vidFilename))
            {
                File.Delete(m_vidFilename);
            }
        }
        #endregion


        #region Video Upload

        /// <summary>
        /// The same button cancels while progress is below 100 and acts as a close button
        /// afterwards. Closing the dialog ends the ShowDialog wait in UploadMedia either way.
        /// </summary>
        private void UserActionButton_Click(object sender, EventArgs e)
        {
            if (m_dlgUploadProgress.ProgressValue < 100)
            {
                m_Vegas.CancelUpload();
            }

            // close progress dialogue
            m_dlgUploadProgress.Close();
        }

        /// <summary>
        /// Static, so the every-second-invocation toggle in OnInvoked is shared by all instances of
        /// this command.
        /// </summary>
        private static bool m_isInitialInvoke = true;

        /// <summary>
        /// Wraps the asynchronous upload in a modal wait. The host is covered by the plexiglass,
        /// the handlers are attached before the upload starts, and the dialog blocks until the user
        /// closes or cancels it. Afterwards the recorded state decides whether a save prompt comes
        /// before cleanup. Handler detaching, dialog disposal and plexiglass removal run even after
        /// an exception, which is shown to the user. The method always returns true.
        /// </summary>
        private bool UploadMedia()
        {
            m_Vegas.CreatePlexiglass(true);

            m_lastUpdate = 0;

            m_completionStatus = UploadState.Invalid;

            m_dlgUploadProgress = new UploadProgressDialog();
            m_dlgUploadProgress.UserActionButton.Click += UserActionButton_Click;
            m_dlgUploadProgress.CommunityInfo = m_communityInfo;

            // Start listening for upload events
            m_Vegas.UploadStarted += UploadStartedEventHandler;
            m_Vegas.UploadProgress += UploadProgressEventHandler;
            m_Vegas.UploadStatus += UploadStatusEventHandler;
            m_Vegas.UploadFinished += UploadFinishedEventHandler;

            // Upload the file
            try
            {
                // progress dialogue
                m_uploadStartTime = DateTime.Now;

                // The last argument is the inverse of the public-broadcast choice. The community
                // ID is cast to uint as the host call requires.
                m_Vegas.UploadToOFACommunity((uint)m_communityInfo.ID,
                    m_vidFilename, m_vidTitle, m_vidDescr, m_vidTags,
                    !m_vidBroadcastPublic);

                // UploadToOFACommunity is an asynchronous method which returns immediately.
                // The progress dialogue stays until the user closes it after the upload finished
                // or cancels it.
                m_dlgUploadProgress.ShowDialog(m_Vegas.MainWindow);

                // m_completionStatus is set by UploadFinishedEventHandler.
                switch (m_completionStatus)
                {
                    case UploadState.Canceled:
                        Query_SaveTmpFile();
                        Cleanup();
                        break;
                    case UploadState.Error:
                        Query_SaveTmpFile();
                        Cleanup();
                        break;
                    // Completed and Invalid take this branch, so the temporary file is deleted
                    // without a save prompt.
                    default:
                        Cleanup();
                        break;
                }
            }
            catch (Exception ex)
            {
                m_Vegas.ShowError(ex);
            }

            m_Vegas.UploadStarted -= UploadStartedEventHandler;
            m_Vegas.UploadProgress -= UploadProgressEventHandler;
            m_Vegas.UploadStatus -= UploadStatusEventHandler;
            m_Vegas.UploadFinished -= UploadFinishedEventHandler;

            if (null != m_dlgUploadProgress)
            {
                m_dlgUploadProgress.UserActionButton.Click -= UserActionButton_Click;
                m_dlgUploadProgress.Dispose();
                m_dlgUploadProgress = null;
            }

            m_Vegas.DestroyPlexiglass();

            return true;
        }

        /// <summary>
        /// Host events may arrive on a worker thread. In that case the call re-queues itself on the
        /// dialog's thread with BeginInvoke and returns, and the queued call then sets the value. A
        /// disposed dialog is skipped. The seconds value is truncated to an int.
        /// </summary>
        private void UpdateVidSecRemain(double val)
        {
            if(m_dlgUploadProgress.IsDisposed)
                return;

            // requires Invoke as gui progress rely on non-UIThread events
            if (m_dlgUploadProgress.InvokeRequired)
            {
                m_dlgUploadProgress.BeginInvoke(new fnVDBL(UpdateVidSecRemain),
                    new object[] { val });
                return;
            }

            m_dlgUploadProgress.TimeRemaining = (int)val;
        }

        /// <summary>
        /// Uses the same thread-marshalling pattern as UpdateVidSecRemain. The dialog's
        /// ProgressValue here is also what UserActionButton_Click reads to decide whether to
        /// cancel.
        /// </summary>
        private void UpdateVidProgress(long valueComplete)
        {
            if (m_dlgUploadProgress.IsDisposed)
                return;

            // requires Invoke as gui progress rely on non-UIThread events
            if (m_dlgUploadProgress.InvokeRequired)
            {
                m_dlgUploadProgress.BeginInvoke(new fnVPU(UpdateVidProgress),
                    new object[] { valueComplete });
                return;
            }

            m_dlgUploadProgress.ProgressValue = (int)valueComplete;
        }

        private void UploadStartedEventHandler(object sender, EventArgs args)
        {
        }

        /// <summary>
        /// Throttles dialog updates to jumps of more than 2 points, plus the final 100. Example:
        /// starting from 0, a value of 2 is skipped, 3 is shown, 5 is skipped and 6 is shown.
        /// </summary>
        private void UploadProgressEventHandler(object sender,
            RenderStatusEventArgs args)
        {
            long progressPercentComplete = args.PercentComplete;

            if ((progressPercentComplete == 100) ||
                (progressPercentComplete - m_lastUpdate > 2))
            {
                m_lastUpdate = progressPercentComplete;
                UpdateVidProgress(progressPercentComplete);

            }

        }

        /// <summary>
        /// Passes each host status message to the dialog as it arrives.
        /// </summary>
        private void UploadStatusEventHandler(object sender, StatusLogEventArgs args)
        {
            m_dlgUploadProgress.StatusMessage = args.Message;
        }

        /// <summary>
        /// Translates the host's finish status into the state UploadMedia reads after the dialog
        /// closes. Completion also pushes the final percentage to the dialog. A failure keeps the
        /// error text, and any other status leaves the state at Invalid.
        /// </summary>
        private void UploadFinishedEventHandler(object sender,
            RenderStatusEventArgs args)
        {
            switch (args.Status)
            {
                case RenderStatus.Complete:

                    UpdateVidProgress(args.PercentComplete);
                    m_completionStatus = UploadState.Completed;
                    break;
                case RenderStatus.Canceled:
                    m_completionStatus = UploadState.Canceled;
                    break;
                case RenderStatus.Failed:
                    m_completionStatus = UploadState.Error;
                    m_completionMsgText = args.ErrorMessage;
                    break;
            }

        }

        #endregion
    }
}
