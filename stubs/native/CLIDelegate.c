/* Replacement for the camera SDK's native CLIDelegate.dll, built as libCLIDelegate.so: BMP
 * encoding from YUV 4:2:0 or from raw frames, and raw frames decoded to RGB. Raw formats are
 * Mono8, the four 8-bit Bayer layouts, RGB8 and BGR8; others write nothing. HR_BmpRender stands
 * in for a window renderer and only takes the BMP and the window handle. */
#include <string.h>
#include "pixels.h"

enum { IT_BMP_8_GAY = 0, IT_BMP_24 = 1, IT_BMP_32 = 2 };

static int layout_of(uint32_t gvsp)
{
    switch (gvsp) {
    case 0x01080001: return LAYOUT_MONO8;
    case 0x01080008: return LAYOUT_GRBG8;
    case 0x01080009: return LAYOUT_RGGB8;
    case 0x0108000A: return LAYOUT_GBRG8;
    case 0x0108000B: return LAYOUT_BGGR8;
    case 0x02180014: return LAYOUT_RGB8;
    case 0x02180015: return LAYOUT_BGR8;
    }
    return LAYOUT_NONE;
}

static int row_size(int width, int depth)
{
    return (width * depth / 8 + 3) & ~3;
}

int HR_BmpEncodeLength(int width, int height, int depth)
{
    return 54 + (depth == 8 ? 1024 : 0) + row_size(width, depth) * height;
}

static void put32(uint8_t *p, uint32_t v)
{
    for (int i = 0; i < 4; i++)
        p[i] = (uint8_t)(v >> (8 * i));
}

/* Writes the headers (and the gray palette at depth 8); returns where the pixel rows begin. */
static uint8_t *bmp_header(uint8_t *bmp, int width, int height, int depth)
{
    int size = HR_BmpEncodeLength(width, height, depth), offset = 54 + (depth == 8 ? 1024 : 0);
    memset(bmp, 0, offset);
    bmp[0] = 'B';
    bmp[1] = 'M';
    put32(bmp + 2, size);
    put32(bmp + 10, offset);
    put32(bmp + 14, 40);
    put32(bmp + 18, width);
    put32(bmp + 22, height);
    bmp[26] = 1;
    bmp[28] = (uint8_t)depth;
    put32(bmp + 34, size - offset);
    if (depth == 8)
        for (int i = 0; i < 256; i++)
            bmp[54 + i * 4] = bmp[55 + i * 4] = bmp[56 + i * 4] = (uint8_t)i;
    return bmp + offset;
}

/* One pixel (rgb is R, G, B) as BMP and System.Drawing keep it: gray at depth 8, else B, G, R
 * and, at depth 32, an opaque alpha. */
static void put_pixel(uint8_t *p, int depth, const uint8_t *rgb)
{
    if (depth == 8) {
        p[0] = luma(rgb);
        return;
    }
    p[0] = rgb[2];
    p[1] = rgb[1];
    p[2] = rgb[0];
    if (depth == 32)
        p[3] = 255;
}

/* The pixel at x, y of the BMP's bottom-up rows. */
static void bmp_put(uint8_t *rows, int width, int height, int depth, int x, int y, const uint8_t *rgb)
{
    put_pixel(rows + (long)(height - 1 - y) * row_size(width, depth) + x * (depth / 8), depth, rgb);
}

void BmpEncode(uint8_t *bmp, uint32_t *length, const uint8_t *yuv, int32_t width, int32_t height, int type)
{
    int depth = type == IT_BMP_8_GAY ? 8 : type == IT_BMP_24 ? 24 : 32;
    *length = HR_BmpEncodeLength(width, height, depth);
    if (!bmp || !yuv)
        return;
    uint8_t *rows = bmp_header(bmp, width, height, depth);
    const uint8_t *u = yuv + (long)width * height, *v = u + (long)(width / 2) * (height / 2);
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++) {
            int Y = yuv[(long)y * width + x], U = 128, V = 128;
            if (width > 1 && height > 1) {
                long c = (long)clamp(y / 2, 0, height / 2 - 1) * (width / 2) + clamp(x / 2, 0, width / 2 - 1);
                U = u[c];
                V = v[c];
            }
            uint8_t rgb[3] = {
                (uint8_t)clamp((int)(Y + 1.402 * (V - 128) + 0.5), 0, 255),
                (uint8_t)clamp((int)(Y - 0.344136 * (U - 128) - 0.714136 * (V - 128) + 0.5), 0, 255),
                (uint8_t)clamp((int)(Y + 1.772 * (U - 128) + 0.5), 0, 255),
            };
            if (depth == 8)
                rgb[0] = rgb[1] = rgb[2] = (uint8_t)Y;
            bmp_put(rows, width, height, depth, x, y, rgb);
        }
}

void HR_EncodeRawToBmp(const uint8_t *raw, int nRaw, uint32_t format, int width, int height, int depth, uint8_t *bmp, int nBmp)
{
    int layout = layout_of(format);
    if (layout == LAYOUT_NONE || (depth != 8 && depth != 24) || width <= 0 || height <= 0
        || nRaw < width * height * layout_bytes(layout) || nBmp < HR_BmpEncodeLength(width, height, depth))
        return;
    uint8_t *rows = bmp_header(bmp, width, height, depth), rgb[3];
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++) {
            pixel_rgb(raw, layout, width, height, x, y, rgb);
            bmp_put(rows, width, height, depth, x, y, rgb);
        }
}

void HR_BmpRender(const uint8_t *bmp, int nBmp, void *window)
{
    (void)bmp;
    (void)nBmp;
    (void)window;
}

int HR_RGBEncodeLength(int width, int height, int depth)
{
    return width * height * (depth / 8);
}

/* 3 bytes a pixel in the byte order of System.Drawing's Format24bppRgb; 1 gray byte a pixel at
 * depth 8. */
void HR_DecodeRawToRGB(const uint8_t *raw, int nRaw, int width, int height, uint32_t format, int depth, uint8_t *out, int nOut)
{
    int layout = layout_of(format);
    if (layout == LAYOUT_NONE || (depth != 8 && depth != 24) || width <= 0 || height <= 0
        || nRaw < width * height * layout_bytes(layout) || nOut < HR_RGBEncodeLength(width, height, depth))
        return;
    uint8_t rgb[3];
    for (int y = 0; y < height; y++)
        for (int x = 0; x < width; x++) {
            pixel_rgb(raw, layout, width, height, x, y, rgb);
            put_pixel(out + ((long)y * width + x) * (depth / 8), depth, rgb);
        }
}

static int bayer_to_rgb(const uint8_t *raw, uint8_t *out, int width, int height, uint32_t format)
{
    HR_DecodeRawToRGB(raw, width * height, width, height, format, 24, out, HR_RGBEncodeLength(width, height, 24));
    return 0;
}

int HR_BayerRG8ToRGB(const uint8_t *raw, uint8_t *out, int width, int height)
{
    return bayer_to_rgb(raw, out, width, height, 0x01080009);
}

int HR_BayerGB8ToRGB(const uint8_t *raw, uint8_t *out, int width, int height)
{
    return bayer_to_rgb(raw, out, width, height, 0x0108000A);
}

int HR_BayerBG8ToRGB(const uint8_t *raw, uint8_t *out, int width, int height)
{
    return bayer_to_rgb(raw, out, width, height, 0x0108000B);
}
