/*
 * Plain data classes that describe one clip for the DB and FS stages: its STC sequences, copy
 * permission, connection conditions, multi-angle settings, playlists and marks. Clips refer to
 * other clip objects through PairClip and the next and previous lists of CC5 and CC6, so one clip
 * can be reached from several others.
 */
using System;
using System.Collections.Generic;

namespace MuxBase
{
    /// <summary>
    /// Clip information as the DB/FS stages see it, built by MuxParam from CLPI and MPLS data.
    /// </summary>
    public class DbInformation_SeenFromClip
    {
        public string ClipFileName;
        public MuxAppType application_type;
        public MVC_Type MyClipType;
        public List<CL_STC_sequence> STC_sequence;
        public CL_TP_extra_header TP_extra_header;
        public string Intermediatefile_dir;
        public ConectionCondition CCInfo;
        public MultiAngle MultiAngle;
        public List<string> PlayListName;
        public List<uint> Mark;
        public List<DbInformation_SeenFromClip> PairClip;
        /// <summary>ATC delta per following clip, same order as FollowingClipName.</summary>
        public List<uint> ATC_delta_Value;
        public List<uint> FollowingClipName;
    }

    public class CL_STC_sequence
    {
        public ulong presentation_start_time;
        public ulong presentation_end_time;
    }

    public class CL_TP_extra_header
    {
        public byte copy_permission_indicator;
    }

    public class ConectionCondition
    {
        /// <summary>
        /// CC5 and CC6 each hold the neighbouring clips in both directions for that connection
        /// condition.
        /// </summary>
        public CC_Info CC5;
        public CC_Info CC6;
    }

    public class CC_Info
    {
        public List<DbInformation_SeenFromClip> NextClip;
        public List<DbInformation_SeenFromClip> PrevClip;
    }

    public class MultiAngle
    {
        public bool is_seamless_angle_change;
        public bool is_different_audios;
        public bool is_different_secondary_video;
        public List<string> FileName;
    }
}
