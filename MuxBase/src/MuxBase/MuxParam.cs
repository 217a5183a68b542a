/*
 * Builds the per-clip database used by the muxer from parsed clip information (CLPI) and playlist
 * (MPLS) data. Make_MuxParam first turns each CLPI into a DbInformation_SeenFromClip and appends
 * it to the shared ClipInfo list. It then walks each playlist and fills in those entries in place,
 * finding them by file name through get_ClipInfo: owning playlist names, seamless connection
 * neighbours, multi-angle file lists, playlist marks and base/dependent view pairings. Clip
 * entries must exist before playlists are applied, because a play item whose clip name is not in
 * ClipInfo is skipped. The lists these helpers add to are kept sorted and without duplicates, so a
 * clip used by several playlists collects their data into one entry.
 */
using System;
using System.Collections.Generic;

namespace MuxBase
{
    //************************************************************
    // Class MuxParam XXXXX.CLPI　内のデータすべて
    //
    //************************************************************
    public class MuxParam
    {
        /// <summary>
        /// Returns the entry at position no in ClipInfo, which follows the order of the CLPI arrays
        /// given to Set_ClipData; an index outside the list throws ArgumentOutOfRangeException.
        /// </summary>
        public DbInformation_SeenFromClip get_Clip(int no)
        {
            return this.ClipInfo[no];
        }

        /// <summary>
        /// Make_MuxParam
        /// 
        /// MuxParamの上書き
        /// </summary>
        /// <param name="ci"></param>
        /// <param name="mi"></param>
        /// <returns></returns>
        public bool Make_MuxParam(CLPI[] ci, MPLSInfo[] mi)
        {

            /*Clipinformation　読み出し*/
            if (!Set_ClipData(ci))
            {
                // Playlist data is not applied after a failed clip conversion, because every
                // playlist step finds its clips through the entries Set_ClipData adds.
                return false;
            }
            /*MoviePlaylist　読み出し*/
            if (!Set_MoviePlaylistData(mi))
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Set_ClipData
        ///  -- CLP から　MuxParamのデータに変換
        /// </summary>
        /// <returns></returns>
        private bool Set_ClipData(CLPI[] ci)
        {
            // Appends one entry per CLPI to ClipInfo without clearing the list first, so a second
            // Make_MuxParam call on the same object adds a second set of entries; get_ClipInfo
            // keeps returning the first match for each name.
            for (int i = 0; i < ci.Length; i++)
            {
                // Each clip starts as a base-view clip; set_ClipInfo_PairType later switches it to
                // Dependent when a dependent-view subpath names it.
                DbInformation_SeenFromClip DbInfo = new DbInformation_SeenFromClip();
                #region ClipInformation

                /*構造体内部と名称が違っている為再構築*/

                /*1.ClipInfoFileName */
                DbInfo.ClipFileName = ci[i].fileName;

                /*2.ファイル　タイプ*/
                DbInfo.application_type = ci[i].clipInfo.ApplicationType;

                /*3.MyClipType*/
                DbInfo.MyClipType = MVC_Type.Base;

                /*4.STC_sequence  STC 情報*/
                if (ci[i].stcSequenceInfo != null)
                {

                    // DbInfo is newly created, so this list is built here and holds one
                    // CL_STC_sequence per STC sequence, with only the start and end presentation
                    // times copied.
                    if (DbInfo.STC_sequence == null)
                    {
                        DbInfo.STC_sequence = new List<CL_STC_sequence>();
                    }

                    for (int j = 0; j < ci[i].stcSequenceInfo.Length; j++)
                    {
                        CL_STC_sequence stc_info = new CL_STC_sequence();
                        stc_info.presentation_start_time = ci[i].stcSequenceInfo[j].PresentationStartTime;
                        stc_info.presentation_end_time = ci[i].stcSequenceInfo[j].PresentationEndTime;
                        DbInfo.STC_sequence.Add(stc_info);
                    }
                }

                /* 5.extra_header*/
                if (ci[i].tpExtraHeader != null)
                {

                    if (DbInfo.TP_extra_header == null)
                    {
                        DbInfo.TP_extra_header = new CL_TP_extra_header();
                    }
                    // Only the copy permission indicator is carried over from the TP extra header;
                    // a CLPI without one leaves TP_extra_header null.
                    DbInfo.TP_extra_header.copy_permission_indicator = ci[i].tpExtraHeader.copy_permission_indicator;
                }

                /*6.M2TS*/
                if (ci[i].m2tsDirList != null)
                {
                    // A clip without an M2TS directory list keeps Intermediatefile_dir at its
                    // default value.
                    DbInfo.Intermediatefile_dir = ci[i].m2tsDirList.TS_Intermediatefile_dir;
                }

                // The entry is added even when the optional parts above are missing, so each CLPI
                // yields exactly one ClipInfo entry.
                this.ClipInfo.Add(DbInfo);
                /*Clip Information XXX変換　終了*/
                #endregion
            }

            return true;
        }


        /// <summary>
        /// Set_MoviePlaylistData
        ///  
        /// MPLS　から　MuxParamのデータに変換
        /// </summary>
        /// <returns></returns>
        private bool Set_MoviePlaylistData(MPLSInfo[] mi)
        {
            // Playlists are applied one after another on top of the clip entries, so an entry
            // shared by several playlists collects data from all of them.
            for (int i = 0; i < mi.Length; i++)
            {
                // Reset for each playlist so the first play item of a playlist is never linked to
                // the last item of the previous playlist.
                string prevClipFilename = "";
                //PlayItems
                for (int j = 0; j < mi[i].PlayList.PlayItems.Length; j++)
                {
                    // A play item whose clip name has no entry in ClipInfo gets no playlist name,
                    // connection or angle data.
                    DbInformation_SeenFromClip ClipInfo
                        = get_ClipInfo(mi[i].PlayList.PlayItems[j].ClipInfoFileName);
                    if (ClipInfo != null)
                    {
                        set_ClipInfo_PlaylistName(ClipInfo, mi[i]);
                        //connection_condition data
                        if (mi[i].PlayList.PlayItems[j].SeamlessConnection == MuxConnectionMode.SEAMLESS_CONNECTION_5 || mi[i].PlayList.PlayItems[j].SeamlessConnection == MuxConnectionMode.SEAMLESS_CONNECTION_6)
                        {

                            // Only a seamless connection (mode 5 or 6) that has a preceding play
                            // item creates a link, and the link is stored both ways: the current
                            // clip lists the previous clip under PrevClip, and the previous clip
                            // lists the current one under NextClip. Example: items A then B, with
                            // B marked SEAMLESS_CONNECTION_5, give B.CCInfo.CC5.PrevClip = [A] and
                            // A.CCInfo.CC5.NextClip = [B].
                            if (prevClipFilename != "")
                            {
                                //Cconnection Condition
                                #region 現在のClipInfo(CC+特殊Ver対応後)
                                if (ClipInfo.CCInfo == null)
                                {
                                    ClipInfo.CCInfo = new ConectionCondition();
                                }

                                Set_CC_Clipname(
                                                prevClipFilename
                                                , ClipInfo.CCInfo
                                                , mi[i].PlayList.PlayItems[j].SeamlessConnection
                                                , false);
                                #endregion
                                #region 次のClipInfo
                                // The previous clip is known here only by its file name, so it is
                                // looked up again; if it has no entry, the reverse link is
                                // skipped.
                                DbInformation_SeenFromClip ClipInfo_Next
                                    = get_ClipInfo(prevClipFilename);
                                if (ClipInfo_Next != null)
                                {
                                    if (ClipInfo_Next.CCInfo == null)
                                    {
                                        ClipInfo_Next.CCInfo = new ConectionCondition();
                                    }
                                    Set_CC_Clipname(
                                                   mi[i].PlayList.PlayItems[j].ClipInfoFileName
                                                   , ClipInfo_Next.CCInfo
                                                   , mi[i].PlayList.PlayItems[j].SeamlessConnection
                                                   , true);
                                }
                                #endregion
                            }
                        }
                        //isSeamlessMuxiAngle
                        if (mi[i].PlayList.PlayItems[j].IsMultiAngle)
                        {
                            // Angle file names from the multi-angle entry are merged into this
                            // clip's MultiAngle list, which the dependent-view check further down
                            // compares against.
                            set_ClipInfo_MultiAngle(ClipInfo, mi[i].PlayList.PlayItems[j].multiAngleEntry);
                        }
                    }
                    // Updated even when the current clip had no entry, so the next item still
                    // links back to this name, and Set_CC_Clipname then looks it up with
                    // get_ClipInfo.
                    prevClipFilename = mi[i].PlayList.PlayItems[j].ClipInfoFileName;
                }
                //PlaylistMark
                if (mi[i].PlayListMark != null)
                {
                    // Each mark is attached to the clip of the play item it refers to.
                    set_ClipInfo_PL_Mark(mi[i]);
                }
                //PlaylistExtensions
                if (mi[i].Extension != null && mi[i].Extension.data_block != null)
                {


                    // Scans every extension data block for subpath extensions of type 8; each sub
                    // play item there names a dependent-view clip that is synchronised to one play
                    // item of the main path.
                    for (int ext1 = 0; ext1 < mi[i].Extension.data_block.Count; ext1++)
                    {
                        if (mi[i].Extension.data_block[ext1].SubPathEntriesExtension != null && mi[i].Extension.data_block[ext1].SubPathEntriesExtension.SubPath_extension != null)
                        {
                            for (int ext = 0; ext < mi[i].Extension.data_block[ext1].SubPathEntriesExtension.SubPath_extension.Count; ext++)
                            {
                                if (mi[i].Extension.data_block[ext1].SubPathEntriesExtension.SubPath_extension[ext].SubPath_type == 8)//8=DEPENDENT_VIEW_SUBPATH
                                {
                                    // Restarts the previous-clip chain for each dependent-view
                                    // subpath, so connection links between dependent clips never
                                    // cross subpaths or reach back to main-path clips.
                                    prevClipFilename = "";
                                    for (int j = 0; j < mi[i].Extension.data_block[ext1].SubPathEntriesExtension.SubPath_extension[ext].SubPath.SubPlayItem.Count; j++)
                                    {
                                        // sync_PlayItem_id must index an existing play item: with
                                        // 3 play items, id 2 passes (3 < 3 is false) while id 3
                                        // throws (3 < 4).
                                        if (mi[i].PlayList.PlayItems.Length < mi[i].Extension.data_block[ext1].SubPathEntriesExtension.SubPath_extension[ext].SubPath.SubPlayItem[j].sync_PlayItem_id + 1)
                                        {
                                            throw new Exception("SubPath_extensions is not corresponding to the number of PlayItems. ");
                                        }

                                        // The base clip is the clip of the synchronised play item;
                                        // nothing is paired when that clip has no entry.
                                        DbInformation_SeenFromClip ClipBase = get_ClipInfo(
                                             mi[i].PlayList.PlayItems[mi[i].Extension.data_block[ext1].SubPathEntriesExtension.SubPath_extension[ext].SubPath.SubPlayItem[j].sync_PlayItem_id].ClipInfoFileName
                                             );//同期情報にあるPlayItemのBase画像のクリップ情報

                                        if (ClipBase != null)
                                        {
                                            string depFileName = mi[i].Extension.data_block[ext1].SubPathEntriesExtension.SubPath_extension[ext].SubPath.SubPlayItem[j].Clip_Information_file_name;
                                            DbInformation_SeenFromClip ClipInfo_Dep = get_ClipInfo(
                                                depFileName                   //同期情報あるDependentView画像
                                                );

                                            if (ClipInfo_Dep != null)
                                            {
                                                // The pairing is stored on both sides: the base clip
                                                // is marked Base and lists the dependent clip, and
                                                // the dependent clip is marked Dependent and lists
                                                // the base clip. The dependent clip also gets this
                                                // playlist's name, which base clips already got in
                                                // the play item loop.
                                                set_ClipInfo_PairType(ClipBase, ClipInfo_Dep, false);
                                                set_ClipInfo_PlaylistName(ClipInfo_Dep, mi[i]);

                                                set_ClipInfo_PairType(ClipInfo_Dep, ClipBase, true);

                                                //connection_condition data
                                                if (mi[i].Extension.data_block[ext1].SubPathEntriesExtension.SubPath_extension[ext].SubPath.SubPlayItem[j].sp_connection_condition == MuxConnectionMode.SP_SEAMLESS_CONNECTION_5 || mi[i].Extension.data_block[ext1].SubPathEntriesExtension.SubPath_extension[ext].SubPath.SubPlayItem[j].sp_connection_condition == MuxConnectionMode.SP_SEAMLESS_CONNECTION_6)
                                                {

                                                    // The same two-way link as for play items, using the
                                                    // sub play item's connection condition (SP mode 5 or
                                                    // 6) and the previous dependent clip in this
                                                    // subpath.
                                                    if (prevClipFilename != "")
                                                    {
                                                        //Cconnection Condition
                                                        #region 現在のClipInfo(CC+特殊Ver対応後)
                                                        if (ClipInfo_Dep.CCInfo == null)
                                                        {
                                                            ClipInfo_Dep.CCInfo = new ConectionCondition();
                                                        }

                                                        Set_CC_Clipname(
                                                                        prevClipFilename
                                                                        , ClipInfo_Dep.CCInfo
                                                                        , mi[i].Extension.data_block[ext1].SubPathEntriesExtension.SubPath_extension[ext].SubPath.SubPlayItem[j].sp_connection_condition
                                                                        , false);
                                                        #endregion
                                                        #region 次のClipInfo
                                                        DbInformation_SeenFromClip ClipInfo_Next
                                                            = get_ClipInfo(prevClipFilename);
                                                        if (ClipInfo_Next != null)
                                                        {
                                                            if (ClipInfo_Next.CCInfo == null)
                                                            {
                                                                ClipInfo_Next.CCInfo = new ConectionCondition();
                                                            }
                                                            Set_CC_Clipname(
                                                                           ClipInfo_Dep.ClipFileName
                                                                           , ClipInfo_Next.CCInfo
                                                                           , mi[i].Extension.data_block[ext1].SubPathEntriesExtension.SubPath_extension[ext].SubPath.SubPlayItem[j].sp_connection_condition
                                                                           , true);
                                                        }
                                                        #endregion
                                                    }
                                                }
                                                //isDisVideo
                                                if (mi[i].Extension.data_block[ext1].SubPathEntriesExtension.SubPath_extension[ext].SubPath.SubPlayItem[j].multi_clip_entries != null)
                                                {
                                                    // Fills the dependent clip's MultiAngle list with
                                                    // the sub clip entries and resets its angle flags to
                                                    // false.
                                                    set_ClipInfo_MultiClip(ClipInfo_Dep, mi[i].Extension.data_block[ext1].SubPathEntriesExtension.SubPath_extension[ext].SubPath.SubPlayItem[j].multi_clip_entries);

                                                    #region Chack Severalpicture
                                                    // The dependent clip must list as many angle files
                                                    // as the base clip; otherwise the whole conversion
                                                    // stops with an exception.
                                                    if (ClipBase.MultiAngle.FileName.Count != ClipInfo_Dep.MultiAngle.FileName.Count)
                                                    {
                                                        throw new Exception("number_of_Clip_entries of SubPath_extensions is not not equal to the number of Angle.");
                                                    }
                                                    // Angle clips are paired by position in the two name
                                                    // lists, which their insertion helpers keep in
                                                    // ascending order, so the i-th base angle pairs with
                                                    // the i-th dependent angle; a pair is skipped when
                                                    // either name has no entry.
                                                    for (int ii = 0; ii < ClipBase.MultiAngle.FileName.Count; ii++)
                                                    {
                                                        //set
                                                        DbInformation_SeenFromClip AngleBase = get_ClipInfo(ClipBase.MultiAngle.FileName[ii]);
                                                        DbInformation_SeenFromClip AngleDep = get_ClipInfo(ClipInfo_Dep.MultiAngle.FileName[ii]);
                                                        if (AngleBase != null && AngleDep != null)
                                                        {
                                                            set_ClipInfo_PairType(AngleBase, AngleDep, false);
                                                            set_ClipInfo_PairType(AngleDep, AngleBase, true);
                                                        }
                                                    }
                                                    #endregion
                                                }
                                                // Only clips that had an entry become the previous
                                                // clip here, while the play item loop records every
                                                // name.
                                                prevClipFilename = ClipInfo_Dep.ClipFileName;
                                            }

                                        }
                                    }

                                }


                            }
                        }


                    }//end of mi
                }
            } /*読み出し終了*/
            return true;
        }

        /// <summary>
        ///  DbInformation_SeenFromClip from FileName
        /// </summary>
        /// <param name="Clip_Filename"></param>
        /// <returns></returns>
        public DbInformation_SeenFromClip get_ClipInfo(String Clip_Filename)
        {
            // Linear search using exact, case-sensitive string equality; returns the first
            // matching entry, or null when none matches, and callers treat null as a clip to skip.
            for (int i = 0; i < ClipInfo.Count; i++)
            {
                if (ClipInfo[i].ClipFileName == Clip_Filename)
                {
                    return ClipInfo[i];
                }

            }
            return null;
        }



        /// <summary>
        /// set_ClipInfo_PlaylistName
        /// </summary>
        /// <param name="SetClipInfo"></param>
        /// <param name="mi"></param>
        /// <returns></returns>
        private bool set_ClipInfo_PlaylistName(DbInformation_SeenFromClip SetClipInfo, MPLSInfo mi)
        {
            // PlayListName is kept in ascending numeric order without duplicates; both the stored
            // names and mi.FileName must parse as uint, or uint.Parse throws.
            if (SetClipInfo.PlayListName == null)
            {
                SetClipInfo.PlayListName = new List<string>();
            }


            #region ｿｰﾄ
            // Example: list ["00001", "00010"] and playlist "00005". At i = 0, 1 < 5 and another
            // element follows; at i = 1, 10 > 5, so the name is inserted at 1, giving ["00001",
            // "00005", "00010"]. Because the comparison is numeric, "5" and "00005" count as the
            // same playlist.
            for (int i = 0; i < SetClipInfo.PlayListName.Count; i++)
            {
                if (uint.Parse(SetClipInfo.PlayListName[i]) == uint.Parse(mi.FileName))
                {
                    return true;
                }
                else if (uint.Parse(SetClipInfo.PlayListName[i]) > uint.Parse(mi.FileName))
                {
                    SetClipInfo.PlayListName.Insert(i, mi.FileName);
                    return true;
                }
                else if (i + 1 >= SetClipInfo.PlayListName.Count)
                {
                    // The last element has been reached and every stored value is smaller, so the
                    // name goes at the end; the loop stops here because Count has just grown.
                    SetClipInfo.PlayListName.Add(mi.FileName);
                    break;
                }
            }
            #endregion
            // An empty list never enters the loop, so the first name is added here.
            if (SetClipInfo.PlayListName.Count == 0)
            {
                SetClipInfo.PlayListName.Add(mi.FileName);
            }

            return true;
        }


        /// <summary>
        /// Set_CC_Clipname
        /// </summary>
        /// <param name="Clip_Filename"></param>
        /// <param name="cc"></param>
        /// <param name="ccMod"></param>
        /// <param name="next_flag"></param>
        /// <returns></returns>
        private bool Set_CC_Clipname(String Clip_Filename, ConectionCondition cc, MuxConnectionMode ccMod, bool next_flag)
        {
            // Picks the CC5 or CC6 record by connection mode and treats the main-path and subpath
            // variants of the same number alike; any other mode returns false and records nothing.
            CC_Info cci = null;
            if (ccMod == MuxConnectionMode.SEAMLESS_CONNECTION_5 || ccMod == MuxConnectionMode.SP_SEAMLESS_CONNECTION_5)
            {
                if (cc.CC5 == null)
                {
                    cc.CC5 = new CC_Info();
                }
                cci = cc.CC5;
            }
            else if (ccMod == MuxConnectionMode.SEAMLESS_CONNECTION_6 || ccMod == MuxConnectionMode.SP_SEAMLESS_CONNECTION_6)
            {
                if (cc.CC6 == null)
                {
                    cc.CC6 = new CC_Info();
                }
                cci = cc.CC6;
            }
            else//当たってはいけない
            {
                return false;
            }

            // next_flag chooses the list: true adds Clip_Filename to NextClip, false adds it to
            // PrevClip. Both lists are ordered by String.CompareTo on ClipFileName and ignore a
            // name that is already present.
            if (next_flag)
            {
                if (cci.NextClip == null)
                {
                    cci.NextClip = new List<DbInformation_SeenFromClip>();
                }

                for (int j = 0; j < cci.NextClip.Count; j++)
                {
                    // order < 0 means the new name sorts before the j-th entry, so it is inserted
                    // there; reaching the last entry with every stored name smaller appends it
                    // instead.
                    int order = Clip_Filename.CompareTo(cci.NextClip[j].ClipFileName);
                    if (order == 0)
                    {
                        return true;
                    }
                    else if (order < 0)
                    {
                        // The stored element is whatever get_ClipInfo finds for the name, so the
                        // list holds references to entries rather than names.
                        DbInformation_SeenFromClip clipInfo = get_ClipInfo(Clip_Filename);
                        cci.NextClip.Insert(j, clipInfo);
                        break;
                    }
                    else if (j + 1 >= cci.NextClip.Count)
                    {
                        DbInformation_SeenFromClip clipInfo = get_ClipInfo(Clip_Filename);
                        cci.NextClip.Add(clipInfo);
                        break;
                    }
                }
                // An empty list never enters the loop, so the first clip is added here.
                if (cci.NextClip.Count == 0)
                {
                    DbInformation_SeenFromClip clipInfo = get_ClipInfo(Clip_Filename);
                    cci.NextClip.Add(clipInfo);
                }
            }
            else
            {
                // Mirror of the NextClip branch, for the preceding clip.
                DbInformation_SeenFromClip clipInfo = null;
                if (cci.PrevClip == null)
                {
                    cci.PrevClip = new List<DbInformation_SeenFromClip>();
                }
                for (int j = 0; j < cci.PrevClip.Count; j++)
                {
                    int order = Clip_Filename.CompareTo(cci.PrevClip[j].ClipFileName);
                    if (order == 0)
                    {
                        return true;
                    }
                    else if (order < 0)
                    {
                        clipInfo = get_ClipInfo(Clip_Filename);
                        cci.PrevClip.Insert(j, clipInfo);
                        break;
                    }
                    else if (j + 1 >= cci.PrevClip.Count)
                    {
                        clipInfo = get_ClipInfo(Clip_Filename);
                        cci.PrevClip.Add(clipInfo);
                        break;
                    }
                }
                if (cci.PrevClip.Count == 0)
                {

                    clipInfo = get_ClipInfo(Clip_Filename);
                    cci.PrevClip.Add(clipInfo);
                }
            }
            return true;
        }



        /// <summary>
        /// set_ClipInfo_MultiAngle
        ///  
        /// MultiAngle情報の格納
        /// </summary>
        /// <param name="ClipInfo"></param>
        /// <param name="ma"></param>
        /// <returns></returns>
        private bool set_ClipInfo_MultiAngle(DbInformation_SeenFromClip ClipInfo, MultiAngleEntry ma)
        {
            // Any existing MultiAngle object is reused, so a clip used by several multi-angle play
            // items collects all their angle names, while the three flags take the values from the
            // last call.
            if (ClipInfo.MultiAngle == null)
            {
                ClipInfo.MultiAngle = new MultiAngle();
            }

            ClipInfo.MultiAngle.is_seamless_angle_change = ma.IsSeamlessMultiAngle;
            ClipInfo.MultiAngle.is_different_audios = ma.IsDifferentAudio;/*a*/
            ClipInfo.MultiAngle.is_different_secondary_video = ma.IsDifferentSecondaryVideo;/*v*/

            if (ClipInfo.MultiAngle.FileName == null)
            {
                ClipInfo.MultiAngle.FileName = new List<string>();
            }

            // Merges each angle name into FileName in ascending String.CompareTo order and skips
            // names already present. Example: list [B, D] and new name C. At i = 0, B sorts before
            // C, so order < 0 and B is not last; at i = 1, D sorts after C, so order > 0 and C is
            // inserted at 1, giving [B, C, D].
            for (int j = 0; j < ma.AngleClipInfoFileNames.Length; j++)
            {

                for (int i = 0; i < ClipInfo.MultiAngle.FileName.Count; i++)
                {
                    int order = ClipInfo.MultiAngle.FileName[i].CompareTo(ma.AngleClipInfoFileNames[j]);

                    if (order == 0)
                    {
                        break;/*該当あり*/
                    }
                    else if (order > 0)
                    {
                        ClipInfo.MultiAngle.FileName.Insert(
                             i
                             , ma.AngleClipInfoFileNames[j]);
                        break;
                    }
                    else if (i + 1 == ClipInfo.MultiAngle.FileName.Count)//最後まで来た
                    {
                        ClipInfo.MultiAngle.FileName.Add(
                             ma.AngleClipInfoFileNames[j]);
                        break;

                    }
                }

                // True only when the list was empty before this name, since the inner loop adds
                // nothing in that case.
                if (ClipInfo.MultiAngle.FileName.Count == 0) //なければ挿入
                {
                    ClipInfo.MultiAngle.FileName.Add(
                         ma.AngleClipInfoFileNames[j]);
                }
            }
            return true;
        }


        /// <summary>
        /// set_ClipInfo_MultiClip
        ///  
        /// MultiClip情報の格納
        /// </summary>
        /// <param name="ClipInfo"></param>
        /// <param name="mc"></param>
        /// <returns></returns>
        private bool set_ClipInfo_MultiClip(DbInformation_SeenFromClip ClipInfo, multi_clip_entries mc)
        {
            if (ClipInfo.MultiAngle == null)
            {
                ClipInfo.MultiAngle = new MultiAngle();
            }
            // The flags are set to false because sub clip entries carry no angle flags; any flags
            // set earlier on this entry are overwritten.
            ClipInfo.MultiAngle.is_seamless_angle_change = false;
            ClipInfo.MultiAngle.is_different_audios = false;/*a*/
            ClipInfo.MultiAngle.is_different_secondary_video = false;/*v*/

            if (ClipInfo.MultiAngle.FileName == null)
            {
                ClipInfo.MultiAngle.FileName = new List<string>();
            }
            // A missing sub clip list leaves FileName as it was and still returns true, so the
            // caller's angle count check compares against the current list.
            if (mc.subClip_entry == null)
            {
                //isdis-video==falseはあり得る。（チャンネルが2色の場合）
                return true;
            }

            // The same sorted, duplicate-free merge as in set_ClipInfo_MultiAngle, using each sub
            // clip's information file name.
            for (int j = 0; j < mc.subClip_entry.Count; j++)
            {
                for (int i = 0; i < ClipInfo.MultiAngle.FileName.Count; i++)
                {
                    int order = ClipInfo.MultiAngle.FileName[i].CompareTo(mc.subClip_entry[j].Clip_Information_file_name);

                    if (order == 0)
                    {
                        break;/*該当あり*/
                    }
                    else if (order > 0)
                    {
                        ClipInfo.MultiAngle.FileName.Insert(
                             i
                             , mc.subClip_entry[j].Clip_Information_file_name);
                        break;
                    }
                    else if (i + 1 == ClipInfo.MultiAngle.FileName.Count)//最後まで来た
                    {
                        ClipInfo.MultiAngle.FileName.Add(
                             mc.subClip_entry[j].Clip_Information_file_name);
                        break;

                    }
                }

                if (ClipInfo.MultiAngle.FileName.Count == 0) //なければ挿入
                {
                    ClipInfo.MultiAngle.FileName.Add(
                         mc.subClip_entry[j].Clip_Information_file_name);
                }
            }
            return true;
        }

        /// <summary>
        /// set_ClipInfo_PL_Mark
        /// </summary>
        /// <param name="mi"></param>
        /// <returns></returns>
        private bool set_ClipInfo_PL_Mark(MPLSInfo mi)
        {
            #region Mark
            // ref_to_PlayItem_id indexes the play item array directly, so it must be below
            // PlayItems.Length or the lookup throws IndexOutOfRangeException.
            for (int i = 0; i < mi.PlayListMark.Length; i++)
            {

                DbInformation_SeenFromClip ClipInfo =
                    get_ClipInfo(mi.PlayList.PlayItems[mi.PlayListMark[i].ref_to_PlayItem_id].ClipInfoFileName);
                if (ClipInfo != null)
                {
                    if (ClipInfo.Mark == null)
                    {
                        ClipInfo.Mark = new List<uint>();
                    }
                    // Each clip's mark time stamps stay in ascending order without duplicates and
                    // are merged across all playlists that use the clip. Example: with marks [100,
                    // 300], adding 200 inserts it at 1; adding 400 appends it at the end, after
                    // which the next pass finds the equal value and stops.
                    for (int j = 0; j < ClipInfo.Mark.Count; j++)
                    {
                        if (ClipInfo.Mark[j] == mi.PlayListMark[i].mark_time_stamp)
                        {
                            break;/*該当あり*/
                        }
                        else if (ClipInfo.Mark[j] > mi.PlayListMark[i].mark_time_stamp)
                        {
                            ClipInfo.Mark.Insert(j, mi.PlayListMark[i].mark_time_stamp);
                            break;
                        }
                        else if (j + 1 >= ClipInfo.Mark.Count)//最後まで来た
                        {
                            ClipInfo.Mark.Add(mi.PlayListMark[i].mark_time_stamp);
                        }
                    }
                    // First mark for this clip, since an empty list never enters the loop.
                    if (ClipInfo.Mark.Count == 0)
                    {
                        ClipInfo.Mark.Add(mi.PlayListMark[i].mark_time_stamp);
                    }
                }
            }
            #endregion
            return true;
        }


        /// <summary>
        /// set_ClipInfo_PairType
        /// </summary>
        /// <param name="ClipInfo1"></param>
        /// <param name="ClipInfo2"></param>
        /// <param name="dep_flag"></param>
        /// <returns></returns>
        private bool set_ClipInfo_PairType(DbInformation_SeenFromClip ClipInfo1, DbInformation_SeenFromClip ClipInfo2, bool dep_flag)
        {
            // dep_flag sets the role of ClipInfo1 only; callers make a second call with the
            // arguments swapped to record the other side.
            if (dep_flag)
            {
                ClipInfo1.MyClipType = MVC_Type.Dependent;
            }
            else
            {
                ClipInfo1.MyClipType = MVC_Type.Base;
            }


            if (ClipInfo1.PairClip == null)
            {
                ClipInfo1.PairClip = new List<DbInformation_SeenFromClip>();
            }

            // ClipInfo2 is merged into PairClip in ascending ClipFileName order and ignored if an
            // entry with the same name is already there, so pairing the same clips again from
            // several playlists or angles adds nothing. After an append at the end the loop runs
            // once more, meets the equal name and breaks.
            for (int i = 0; i < ClipInfo1.PairClip.Count; i++)
            {
                int order = ClipInfo1.PairClip[i].ClipFileName.CompareTo(ClipInfo2.ClipFileName);
                if (order == 0)
                {
                    break;
                }
                else if (order > 0)
                {
                    ClipInfo1.PairClip.Insert(i, ClipInfo2);
                    break;
                }
                else if (i + 1 >= ClipInfo1.PairClip.Count)
                {
                    ClipInfo1.PairClip.Add(ClipInfo2);
                }
            }

            // An empty PairClip never enters the loop, so the first pair is added here.
            if (ClipInfo1.PairClip.Count == 0)
            {

                ClipInfo1.PairClip.Add(ClipInfo2);
            }


            return true;
        }

        /*外部参照用*/
        public List<DbInformation_SeenFromClip> ClipInfo = new List<DbInformation_SeenFromClip>();
    }
}
