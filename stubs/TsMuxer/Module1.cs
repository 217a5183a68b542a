// Stands in for the two C runtime (msvcr80.dll) imports of the C++/CLI <Module> class that
// TS_Wapper's CTSWrapper.Str2Char calls (Module1.cs is left out of the build).
public static unsafe class Module1
{
    public static uint strlen(sbyte* p)
    {
        uint n = 0;
        while (p[n] != 0) n++;
        return n;
    }

    // Copies up to the terminator or count bytes into dst (size dstSize, always terminated);
    // returns 0, or 80 (STRUNCATE) when the source did not fit.
    public static int strncpy_s(sbyte* dst, uint dstSize, sbyte* src, uint count)
    {
        if (dst == null || dstSize == 0) return 22;
        uint i = 0;
        while (i < count && src[i] != 0 && i < dstSize - 1) { dst[i] = src[i]; i++; }
        dst[i] = 0;
        return (i < count && src[i] != 0) ? 80 : 0;
    }
}
