/*
 * Stand-in for CoreGraphics.Native.dll, the text generator's native per-pixel renderer (not present).
 * Holds only the exports the built filters call: Desaturate, ChannelMap, Lut, MaskMultiply,
 * MultiplyChannel, MaskedFade. Built with gcc into a shared library
 * that Mono loads for [DllImport("CoreGraphics.Native.dll")].
 * Pixels are premultiplied B, G, R, A: cbPixel 4 = one byte a channel, 16 = one float a channel.
 */
#include <stdint.h>

#define LUMA(b, g, r) (0.114 * (b) + 0.587 * (g) + 0.299 * (r))

/* Greys each pixel to its luma (alpha kept), or with convertToMask writes the luma into all four channels. */
int Desaturate(uint8_t *ptrDst, int cbScanDst, int cbPixel, int width, int height, int convertToMask)
{
    for (int y = 0; y < height; y++)
    {
        uint8_t *row = ptrDst + (intptr_t)y * cbScanDst;
        for (int x = 0; x < width; x++)
        {
            if (cbPixel == 16)
            {
                float *p = (float *)(row + x * 16);
                float l = (float)LUMA(p[0], p[1], p[2]);
                p[0] = p[1] = p[2] = l;
                if (convertToMask) p[3] = l;
            }
            else
            {
                uint8_t *p = row + x * cbPixel;
                uint8_t l = (uint8_t)(LUMA(p[0], p[1], p[2]) + 0.5);
                p[0] = p[1] = p[2] = l;
                if (convertToMask) p[3] = l;
            }
        }
    }
    return 1;
}

typedef struct { uint8_t b, g, r, a; } ARGBPACKED;

static double clamp01(double v) { return v < 0 ? 0 : (v > 1 ? 1 : v); }

/* 32bpp: each pixel becomes the table entry chosen by its channel `channel`. */
int ChannelMap(uint8_t *ptr, int cbScan, int channel, int width, int height, const ARGBPACKED *lut)
{
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++)
        {
            uint8_t *p = ptr + (intptr_t)y * cbScan + x * 4;
            ARGBPACKED e = lut[p[channel]];
            p[0] = e.b; p[1] = e.g; p[2] = e.r; p[3] = e.a;
        }
    return 1;
}

/* 32bpp: each channel is looked up in the same channel of the table. */
int Lut(uint8_t *ptr, int cbScan, int width, int height, const ARGBPACKED *lut)
{
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++)
        {
            uint8_t *p = ptr + (intptr_t)y * cbScan + x * 4;
            p[0] = lut[p[0]].b; p[1] = lut[p[1]].g; p[2] = lut[p[2]].r; p[3] = lut[p[3]].a;
        }
    return 1;
}

/* Factor 0..1 from a 32bpp mask byte: value (in the image's units, 255 or 1.0 full) * scale + offset. */
static double MaskFactor(uint8_t m, int cbPixel, double scale, double offset)
{
    double full = cbPixel == 16 ? 1.0 : 255.0;
    double v = (cbPixel == 16 ? m / 255.0 : m) * scale + offset;
    return clamp01(v / full);
}

static void ScaleChannel(uint8_t *p, int cbPixel, int c, double f)
{
    if (cbPixel == 16)
        ((float *)p)[c] = (float)(((float *)p)[c] * f);
    else
        p[c] = (uint8_t)(p[c] * f + 0.5);
}

/* Every channel of the image is scaled by mask channel ixChannel. */
int MaskMultiply(uint8_t *ptr, int cbScan, int cbPixel, const uint8_t *ptrMask, int cbScanMask, int width, int height,
                 int ixChannel, double maskScale, double maskOffset)
{
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++)
        {
            uint8_t *p = ptr + (intptr_t)y * cbScan + x * cbPixel;
            double f = MaskFactor(ptrMask[(intptr_t)y * cbScanMask + x * 4 + ixChannel], cbPixel, maskScale, maskOffset);
            for (int c = 0; c < 4; c++)
                ScaleChannel(p, cbPixel, c, f);
        }
    return 1;
}

/* Only image channel ixChannel is scaled by mask channel ixChannelMask. */
int MultiplyChannel(uint8_t *ptr, int cbScan, int cbPixel, int ixChannel, const uint8_t *ptrMask, int cbScanMask,
                    int ixChannelMask, int width, int height, double maskScale, double maskOffset)
{
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++)
        {
            uint8_t *p = ptr + (intptr_t)y * cbScan + x * cbPixel;
            double f = MaskFactor(ptrMask[(intptr_t)y * cbScanMask + x * 4 + ixChannelMask], cbPixel, maskScale, maskOffset);
            ScaleChannel(p, cbPixel, ixChannel, f);
        }
    return 1;
}

/* image0 = image0 * (1 - m) + image1 * m, m = alpha of the 32bpp mask. */
int MaskedFade(uint8_t *ptr0, int cbScan0, const uint8_t *ptr1, int cbScan1, int cbPixelImages,
               const uint8_t *maskPtr, int cbScanMask, int width, int height)
{
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++)
        {
            uint8_t *p0 = ptr0 + (intptr_t)y * cbScan0 + x * cbPixelImages;
            const uint8_t *p1 = ptr1 + (intptr_t)y * cbScan1 + x * cbPixelImages;
            double m = maskPtr[(intptr_t)y * cbScanMask + x * 4 + 3] / 255.0;
            for (int c = 0; c < 4; c++)
            {
                if (cbPixelImages == 16)
                    ((float *)p0)[c] = (float)(((float *)p0)[c] * (1 - m) + ((const float *)p1)[c] * m);
                else
                    p0[c] = (uint8_t)(p0[c] * (1 - m) + p1[c] * m + 0.5);
            }
        }
    return 1;
}
