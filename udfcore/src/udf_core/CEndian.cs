/*
 * Reverses the byte order of 64-, 32- and 16-bit unsigned values with masks and shifts. Each byte
 * moves to its mirrored position, so applying a method twice returns the input.
 */
namespace udf_core
{
    public class CEndian
    {
        public static ulong CVT_ENDIAN64(ulong l)
        {
            // Each mask keeps one byte and the shift moves it across; for example
            // 0x0102030405060708 becomes 0x0807060504030201.
            ulong w = (((l) & 0xFF00000000000000UL) >> 56) |
                      (((l) & 0x00FF000000000000UL) >> 40) |
                      (((l) & 0x0000FF0000000000UL) >> 24) |
                      (((l) & 0x000000FF00000000UL) >>  8) |
                      (((l) & 0x00000000FF000000UL) <<  8) |
                      (((l) & 0x0000000000FF0000UL) << 24) |
                      (((l) & 0x000000000000FF00UL) << 40) |
                      (((l) & 0x00000000000000FFUL) << 56);
            return w;
        }

        public static uint CVT_ENDIAN32(uint l)
        {
            uint w = ((l & 0xFF000000) >> 24) |
                    ((l & 0x00FF0000) >> 8) |
                    ((l & 0x0000FF00) << 8) |
                    ((l & 0x000000FF) << 24);
            return w;
        }

        public static ushort CVT_ENDIAN16(ushort s)
        {
            ushort w = (ushort)(((s & 0xFF00) >> 8) |
                      ((s & 0x00FF) << 8));
            return w;
        }
    }
}
