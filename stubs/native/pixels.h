/* Stand-in for the camera SDK's native image code: decoding shared by the two replacement
 * libraries (libCLIDelegate.so, libImageConvertmd.so). Pixels of an 8-bit layout become RGB;
 * Bayer mosaics take the colours of the 2x2 cell that holds the pixel. */
#ifndef PIXELS_H
#define PIXELS_H

#include <stdint.h>

enum layout { LAYOUT_NONE, LAYOUT_MONO8, LAYOUT_RGB8, LAYOUT_BGR8, LAYOUT_RGGB8, LAYOUT_GRBG8, LAYOUT_GBRG8, LAYOUT_BGGR8 };

static int layout_bytes(int layout)
{
    return layout == LAYOUT_RGB8 || layout == LAYOUT_BGR8 ? 3 : 1;
}

static int clamp(int v, int lo, int hi)
{
    return v < lo ? lo : v > hi ? hi : v;
}

/* The colour (0 R, 1 G, 2 B) a Bayer layout puts at an even or odd column and row. */
static int bayer_colour(int layout, int odd_x, int odd_y)
{
    static const int cells[4][4] = {
        { 0, 1, 1, 2 }, /* RGGB */
        { 1, 0, 2, 1 }, /* GRBG */
        { 1, 2, 0, 1 }, /* GBRG */
        { 2, 1, 1, 0 }, /* BGGR */
    };
    return cells[layout - LAYOUT_RGGB8][odd_y * 2 + odd_x];
}

/* rgb[0..2] = R, G, B of the pixel at x, y. */
static void pixel_rgb(const uint8_t *raw, int layout, int w, int h, int x, int y, uint8_t *rgb)
{
    const uint8_t *p = raw + ((long)y * w + x) * layout_bytes(layout);
    switch (layout) {
    case LAYOUT_MONO8:
        rgb[0] = rgb[1] = rgb[2] = p[0];
        return;
    case LAYOUT_RGB8:
        rgb[0] = p[0]; rgb[1] = p[1]; rgb[2] = p[2];
        return;
    case LAYOUT_BGR8:
        rgb[0] = p[2]; rgb[1] = p[1]; rgb[2] = p[0];
        return;
    }
    int x0 = clamp(x & ~1, 0, w - 2 < 0 ? 0 : w - 2), y0 = clamp(y & ~1, 0, h - 2 < 0 ? 0 : h - 2);
    int sum[3] = { 0, 0, 0 }, count[3] = { 0, 0, 0 };
    for (int dy = 0; dy < 2 && y0 + dy < h; dy++)
        for (int dx = 0; dx < 2 && x0 + dx < w; dx++) {
            int c = bayer_colour(layout, dx, dy);
            sum[c] += raw[(long)(y0 + dy) * w + x0 + dx];
            count[c]++;
        }
    for (int c = 0; c < 3; c++)
        rgb[c] = count[c] ? (uint8_t)(sum[c] / count[c]) : 0;
}

/* Full-range BT.601 luma, the same weights that the YUV conversion uses. */
static uint8_t luma(const uint8_t *rgb)
{
    return (uint8_t)clamp((int)(0.299 * rgb[0] + 0.587 * rgb[1] + 0.114 * rgb[2] + 0.5), 0, 255);
}

#endif
