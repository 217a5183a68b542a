/*
 * Writes stream-attribute records into a CGenerateBase field by field. StreamAttributes writes its
 * length and coding-type bytes, then picks a body layout from the exact runtime type of
 * Select_stream_coding_type. StreamAttributesSS writes the same two header bytes, then the
 * video-style packed integer from its MVC field. Each static writer returns true unconditionally,
 * and each instance writer forwards to it.
 */
using System;
using System.Collections.Generic;

namespace DBComp.dBparse
{
    /// <summary>
    /// Shared type for the body variants; the writer tells variants apart only by their exact
    /// runtime type.
    /// </summary>
    class SelectStreamCodingType { }

    class StreamAttributes
    {
        public byte length;
        public byte stream_coding_type;
        public SelectStreamCodingType Select_stream_coding_type;

        #region "Writer"

        /// <summary>
        /// Select_stream_coding_type must not be null, since calling GetType on it throws.
        /// </summary>
        public static bool writeStreamAttributes(CGenerateBase pGBase, StreamAttributes pStreamAttributes)
        {

            pGBase.set_byte(pStreamAttributes.length);
            pGBase.set_byte(pStreamAttributes.stream_coding_type);

            // A subclass of any variant matches no branch, so only the two header bytes are
            // written for it.
            if (Object.ReferenceEquals(pStreamAttributes.Select_stream_coding_type.GetType(), typeof(StreamAttributeVideo)))
            {
                StreamAttributeVideo pStreamAttributeVideo = pStreamAttributes.Select_stream_coding_type as StreamAttributeVideo;
                uint temp1 = pStreamAttributeVideo.video_format;
                temp1 <<= 4;
                temp1 |= pStreamAttributeVideo.frame_rate;
                // With video_format 1 and frame_rate 3, the value is 0x13 before this shift and
                // 0x13000000 after it; a frame_rate above 15 would spill into video_format's bits.
                temp1 <<= 24;
                // Only the low 12 bits of reserved_for_future_use are kept.
                temp1 |= (pStreamAttributeVideo.reserved_for_future_use & 0xfff);

                pGBase.set_integer(temp1);

            }
            else if (Object.ReferenceEquals(pStreamAttributes.Select_stream_coding_type.GetType(), typeof(StreamAttributeAudio)))
            {
                StreamAttributeAudio pStreamAttributeAudio = pStreamAttributes.Select_stream_coding_type as StreamAttributeAudio;
                // audio_presentation_type goes in the high nibble and sampling_frequency in the
                // low one: type 3 and frequency 1 give 0x31. Bits past 8 are dropped by the cast.
                pGBase.set_byte((byte)((pStreamAttributeAudio.sampling_frequency & 0x0F) | (pStreamAttributeAudio.audio_presentation_type << 4)));
                pGBase.set_string(pStreamAttributeAudio.audio_language_code, 3);
            }
            else if (Object.ReferenceEquals(pStreamAttributes.Select_stream_coding_type.GetType(), typeof(StreamAttributePG)))
            {
                StreamAttributePG pStreamAttributePG = pStreamAttributes.Select_stream_coding_type as StreamAttributePG;
                pGBase.set_string(pStreamAttributePG.PG_language_code, 3);
                pGBase.set_reservedForFutureUse(pStreamAttributePG.reserved_for_future_use);
            }
            else if (Object.ReferenceEquals(pStreamAttributes.Select_stream_coding_type.GetType(), typeof(StreamAttributeTextST)))
            {
                StreamAttributeTextST pStreamAttributeTextST = pStreamAttributes.Select_stream_coding_type as StreamAttributeTextST;
                pGBase.set_byte(pStreamAttributeTextST.character_code);
                pGBase.set_string(pStreamAttributeTextST.textST_language_code, 3);
            }
            else if (Object.ReferenceEquals(pStreamAttributes.Select_stream_coding_type.GetType(), typeof(StreamAttributeIG)))
            {
                StreamAttributeIG pStreamAttributeIG = pStreamAttributes.Select_stream_coding_type as StreamAttributeIG;
                pGBase.set_string(pStreamAttributeIG.IG_language_code, 3);
                pGBase.set_reservedForFutureUse(pStreamAttributeIG.reserved_for_future_use);
            }

            return true;
        }

        public Boolean writeStreamAttributes(CGenerateBase pGBase)
        {
            return StreamAttributes.writeStreamAttributes(pGBase, this);
        }

        #endregion

        /// <summary>
        /// Private, so only code inside this class can create instances.
        /// </summary>
        private StreamAttributes()
        {
        }
    }

    class MVCDependentViewVideoStreamAttributes
    {
        public byte video_format;
        public byte frame_rate;
        public UInt32 reserved_for_future_use;
    }

    class StreamAttributesSS
    {
        public byte length;
        public byte stream_coding_type;
        public MVCDependentViewVideoStreamAttributes MVC_Dependent_view_video_stream_attributes;

        #region "Writer"


        /// <summary>
        /// There is no variant dispatch, so MVC_Dependent_view_video_stream_attributes must not be
        /// null.
        /// </summary>
        public static Boolean writeStreamAttributesSS(CGenerateBase pGBase, StreamAttributesSS pStreamAttributesSS)
        {

            pGBase.set_byte(pStreamAttributesSS.length);
            pGBase.set_byte(pStreamAttributesSS.stream_coding_type);

            {
                // Same layout as the video branch above: video_format 2 and frame_rate 4 give
                // 0x24000000, with the low 12 bits holding reserved_for_future_use.
                MVCDependentViewVideoStreamAttributes pStreamAttributeVideo = pStreamAttributesSS.MVC_Dependent_view_video_stream_attributes as MVCDependentViewVideoStreamAttributes;
                uint temp1 = pStreamAttributeVideo.video_format;
                temp1 <<= 4;
                temp1 |= pStreamAttributeVideo.frame_rate;
                temp1 <<= 24;
                temp1 |= (pStreamAttributeVideo.reserved_for_future_use & 0xfff);

                pGBase.set_integer(temp1);

            }


            return true;
        }

        public Boolean writeStreamAttributesSS(CGenerateBase pGBase)
        {
            return StreamAttributesSS.writeStreamAttributesSS(pGBase, this);
        }
        #endregion

        private StreamAttributesSS()
        {
        }
    }

    /// <summary>
    /// Holds a PlayItem count beside three lists of per-entry counts; none of these writers reads
    /// it.
    /// </summary>
    class InformationOnNumberOfPlayItem
    {
        public UInt16 number_of_PlayItems;
        public List<byte> number_of_primary_video_stream_entries;
        public List<byte> number_of_PG_textST_stream_entries;
        public List<byte> number_of_IG_stream_entries;
    }
}
