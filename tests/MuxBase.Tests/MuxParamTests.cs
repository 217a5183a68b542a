/*
 * Builds mux parameters from clip and playlist records and checks the per-clip view derived from
 * them: intermediate directory, STC sequence, copy permission, playlist names, seamless connection
 * links, sorted marks, base and dependent pairing from a sub path, and sorted angle file names
 * without duplicates. Two helpers make a clip with fixed fields and a play item that names a clip
 * and its connection mode. Each test hands these to Make_MuxParam and then reads the results back
 * by clip name or index.
 */
using System.Collections.Generic;
using MuxBase;
using Xunit;

namespace MuxBase.Tests
{
    public class MuxParamTests
    {
        /// <summary>
        /// Every clip gets the same STC range 100 to 900 and copy permission 3, and its
        /// intermediate directory is "imf/" plus its name, which lets the test tell clips apart by
        /// directory.
        /// </summary>
        static CLPI Clip(string name)
        {
            return new CLPI
            {
                fileName = name,
                clipInfo = new ClipInfo { ApplicationType = MuxAppType.MUX_APPTYPE_MOVIE_APPLICATIONS },
                stcSequenceInfo = new[] { new STCSequenceInfo { PresentationStartTime = 100, PresentationEndTime = 900 } },
                tpExtraHeader = new TpExtra_header { copy_permission_indicator = 3 },
                m2tsDirList = new M2TSDirectoryList { TS_Intermediatefile_dir = "imf/" + name },
            };
        }

        static PlayItemInfo Item(string clip, MuxConnectionMode cc)
        {
            return new PlayItemInfo { ClipInfoFileName = clip, SeamlessConnection = cc };
        }

        [Fact]
        public void MakeMuxParam_BuildsClipInfoFromClipsAndPlaylists()
        {
            var mpls = new MPLSInfo
            {
                FileName = "00001",
                PlayList = new PlayListInfo
                {
                    PlayItems = new[]
                    {
                        Item("00010", MuxConnectionMode.NON_SEAMLESS_CONNECTION),
                        Item("00011", MuxConnectionMode.SEAMLESS_CONNECTION_5),
                    }
                },
                PlayListMark = new[]
                {
                    new PL_MarkInfo { ref_to_PlayItem_id = 0, mark_time_stamp = 500 },
                    new PL_MarkInfo { ref_to_PlayItem_id = 0, mark_time_stamp = 200 },
                    new PL_MarkInfo { ref_to_PlayItem_id = 0, mark_time_stamp = 300 },
                },
            };
            var p = new MuxParam();
            // Clip index follows the order of this array, so get_Clip(1) is "00011".
            Assert.True(p.Make_MuxParam(new[] { Clip("00010"), Clip("00011") }, new[] { mpls }));

            DbInformation_SeenFromClip c0 = p.get_ClipInfo("00010");
            DbInformation_SeenFromClip c1 = p.get_Clip(1);
            Assert.Equal("imf/00010", c0.Intermediatefile_dir);
            Assert.Equal(900UL, c0.STC_sequence[0].presentation_end_time);
            Assert.Equal(3, c0.TP_extra_header.copy_permission_indicator);
            Assert.Equal(new List<string> { "00001" }, c1.PlayListName);
            // The second play item's SEAMLESS_CONNECTION_5 joins it to the item before it: "00010"
            // holds "00011" as its next clip and "00011" holds "00010" as its previous one, by
            // reference.
            Assert.Same(c1, c0.CCInfo.CC5.NextClip[0]);
            Assert.Same(c0, c1.CCInfo.CC5.PrevClip[0]);
            // All three marks point at play item 0, so they land on "00010" sorted ascending
            // rather than in the 500, 200, 300 input order.
            Assert.Equal(new List<uint> { 200, 300, 500 }, c0.Mark);
        }

        [Fact]
        public void DependentSubPath_PairsClipsAndFirstSpConnectionLinksNothing()
        {
            var sub = new SubPlayItem
            {
                Clip_Information_file_name = "00020",
                sync_PlayItem_id = 0,
                sp_connection_condition = MuxConnectionMode.SP_SEAMLESS_CONNECTION_5,
            };
            var mpls = new MPLSInfo
            {
                FileName = "00002",
                PlayList = new PlayListInfo { PlayItems = new[] { Item("00010", MuxConnectionMode.NON_SEAMLESS_CONNECTION) } },
                Extension = new PL_ExtensionData
                {
                    data_block = new List<PL_data_block>
                    {
                        new PL_data_block
                        {
                            SubPathEntriesExtension = new SubPathEntriesExtension
                            {
                                SubPath_extension = new List<SubPath_extension>
                                {
                                    new SubPath_extension { SubPath_type = 8, SubPath = new SubPath { SubPlayItem = new List<SubPlayItem> { sub } } }
                                }
                            }
                        }
                    }
                },
            };
            var p = new MuxParam();
            Assert.True(p.Make_MuxParam(new[] { Clip("00010"), Clip("00020") }, new[] { mpls }));

            DbInformation_SeenFromClip b = p.get_ClipInfo("00010"), d = p.get_ClipInfo("00020");
            Assert.Equal(MVC_Type.Base, b.MyClipType);
            Assert.Equal(MVC_Type.Dependent, d.MyClipType);
            Assert.Same(d, b.PairClip[0]);
            Assert.Same(b, d.PairClip[0]);
            // The sub play item is the first in its sub path, so its SP_SEAMLESS_CONNECTION_5 has
            // no earlier item to link to and the dependent clip gets no connection info.
            Assert.Null(d.CCInfo);
        }

        [Fact]
        public void MultiAngleNames_AreKeptSortedWithoutDuplicates()
        {
            PlayItemInfo pi = Item("00010", MuxConnectionMode.NON_SEAMLESS_CONNECTION);
            pi.IsMultiAngle = true;
            // "00010" appears twice and out of order; the stored list keeps one copy of each name,
            // sorted.
            pi.multiAngleEntry = new MultiAngleEntry { AngleClipInfoFileNames = new[] { "00012", "00010", "00011", "00010" } };
            var mpls = new MPLSInfo { FileName = "00001", PlayList = new PlayListInfo { PlayItems = new[] { pi } } };
            var p = new MuxParam();
            // The return value is not checked here; the test looks only at the angle list.
            p.Make_MuxParam(new[] { Clip("00010") }, new[] { mpls });

            Assert.Equal(new List<string> { "00010", "00011", "00012" }, p.get_ClipInfo("00010").MultiAngle.FileName);
        }
    }
}
