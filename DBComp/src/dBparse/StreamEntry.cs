/*
 * Writes a stream entry into a CGenerateBase: its length and type bytes, then a body chosen by the
 * type value. Types 1 and 3 pack their fields into one 64-bit value, type 2 writes its fields one
 * by one, and any other type writes no body.
 */
using System;

namespace DBComp.dBparse
{
    class StreamEntry
    {
        public byte length;
        public byte type;
        public SelectEntry select_entry;

        #region "Writers"

        /// <summary>
        /// select_entry must be the class matching type; otherwise the as cast yields null and
        /// reading its fields throws.
        /// </summary>
        public static bool writeStreamEntry(CGenerateBase pGBase, StreamEntry pStreamEntry)
        {
            pGBase.set_byte(pStreamEntry.length);
            pGBase.set_byte(pStreamEntry.type);

            switch (pStreamEntry.type)
            {
                case 1:
                    {
                        SelectEntryType1 pStreamEntryType1 = pStreamEntry.select_entry as SelectEntryType1;
                        ulong uTemp1 = (ulong)pStreamEntryType1.ref_to_stream_PID_of_mainClip;
                        // The PID takes the top 16 bits and the low 48 hold
                        // reserved_for_future_use: PID 0x1011 gives 0x1011000000000000 before the
                        // OR.
                        uTemp1 <<= 48;
                        uTemp1 |= (pStreamEntryType1.reserved_for_future_use & 0xffffffffffff);
                        pGBase.set_integer(uTemp1);
                        break;
                    }
                case 2:
                    {
                        SelectEntryType2 pStreamEntryType2 = pStreamEntry.select_entry as SelectEntryType2;
                        pGBase.set_byte(pStreamEntryType2.ref_to_SubPath_id);
                        pGBase.set_byte(pStreamEntryType2.ref_to_SubClip_entry_id);
                        pGBase.set_integer(pStreamEntryType2.ref_to_stream_PID_of_subClip);
                        pGBase.set_reservedForFutureUse(pStreamEntryType2.reserved_for_future_use);
                        break;
                    }
                case 3:
                    {
                        SelectEntryType3 pStreamEntryType3 = pStreamEntry.select_entry as SelectEntryType3;
                        ulong uTemp1 = pStreamEntryType3.ref_to_SubPath_id;
                        uTemp1 <<= 16;
                        uTemp1 |= pStreamEntryType3.ref_to_stream_PID_of_mainClip;
                        // The PID takes bits 40 to 55 with ref_to_SubPath_id above it: SubPath_id
                        // 1 and PID 0x1200 give 0x11200, then 0x0112000000000000.
                        uTemp1 <<= 40;
                        uTemp1 |= (pStreamEntryType3.reserved_for_future_use & 0xffffffffff);
                        pGBase.set_integer(uTemp1);
                        break;
                    }

            }

            // Returns true even when no case matched.
            return true;
        }

        public Boolean writeStreamEntry(CGenerateBase pGBase)
        {
            return StreamEntry.writeStreamEntry(pGBase, this);
        }
        #endregion //"Writers"

        private StreamEntry()
        {
        }
    }
}
