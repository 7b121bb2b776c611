/* Replacement for ImageConvertmd.dll, the camera SDK's native format converter, built as
 * libImageConvertmd.so: converts MONO8, RGB8, BGR8 and the four 8-bit Bayer layouts to planar
 * YUV 4:2:0 (full-range BT.601); other conversions answer GCNV_NOT_SUPPORT. Chroma planes are
 * width / 2 by height / 2, rounded down. */
#include <stdlib.h>
#include "pixels.h"

enum { GCNV_SUCCESS = 0, GCNV_ILLEGAL_PARAM = 1, GCNV_NO_MEMORY = 3, GCNV_NOT_SUPPORT = 4 };
enum { FMT_YUV420P = 0, FMT_NUM = 25 };

#pragma pack(push, 1)
typedef struct { int32_t width, height, src, dst; } open_param;
typedef struct { uint8_t *data[4]; int32_t stride[4]; } planes;
#pragma pack(pop)

/* Bits per pixel of each IMGCNV_EPixelFormat; YUV420P is planar and handled on its own. */
static const int bits[FMT_NUM] = { 12, 12, 16, 24, 24, 24, 8, 16, 12, 16, 12, 8, 8, 8, 8, 16, 12, 16, 16, 16, 16, 12, 12, 12, 12 };

static int layout_of(int fmt)
{
    switch (fmt) {
    case 4: return LAYOUT_RGB8;
    case 5: return LAYOUT_BGR8;
    case 6: return LAYOUT_MONO8;
    case 11: return LAYOUT_RGGB8;
    case 12: return LAYOUT_GRBG8;
    case 13: return LAYOUT_BGGR8;
    case 14: return LAYOUT_GBRG8;
    }
    return LAYOUT_NONE;
}

int IMGCNV_open(const open_param *param, void **handle)
{
    if (!param || !handle || param->width <= 0 || param->height <= 0)
        return GCNV_ILLEGAL_PARAM;
    open_param *copy = malloc(sizeof *copy);
    if (!copy)
        return GCNV_NO_MEMORY;
    *copy = *param;
    *handle = copy;
    return GCNV_SUCCESS;
}

int IMGCNV_close(void *handle)
{
    free(handle);
    return GCNV_SUCCESS;
}

int IMGCNV_fillImageStride(int fmt, int width, int32_t *stride)
{
    if (fmt < 0 || fmt >= FMT_NUM || width <= 0)
        return GCNV_ILLEGAL_PARAM;
    stride[0] = fmt == FMT_YUV420P ? width : width * bits[fmt] / 8;
    stride[1] = stride[2] = fmt == FMT_YUV420P ? width / 2 : 0;
    stride[3] = 0;
    return GCNV_SUCCESS;
}

int IMGCNV_fillImagePointers(int fmt, int height, uint8_t *ptr, const int32_t *stride, int32_t *length, uint8_t **data)
{
    if (fmt < 0 || fmt >= FMT_NUM || height <= 0)
        return GCNV_ILLEGAL_PARAM;
    data[0] = ptr;
    data[1] = data[2] = data[3] = 0;
    *length = stride[0] * height;
    if (fmt == FMT_YUV420P) {
        data[1] = ptr + *length;
        data[2] = data[1] + stride[1] * (height / 2);
        *length += (stride[1] + stride[2]) * (height / 2);
    }
    return GCNV_SUCCESS;
}

int IMGCNV_convert(void *handle, const planes *in, const planes *out)
{
    const open_param *p = handle;
    if (!p || !in || !out)
        return GCNV_ILLEGAL_PARAM;
    int layout = layout_of(p->src);
    if (p->dst != FMT_YUV420P || layout == LAYOUT_NONE)
        return GCNV_NOT_SUPPORT;
    int w = p->width, h = p->height;
    uint8_t rgb[3];
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++) {
            pixel_rgb(in->data[0], layout, w, h, x, y, rgb);
            out->data[0][(long)y * out->stride[0] + x] = luma(rgb);
        }
    for (int cy = 0; cy < h / 2; cy++)
        for (int cx = 0; cx < w / 2; cx++) {
            double u = 0, v = 0;
            for (int k = 0; k < 4; k++) {
                pixel_rgb(in->data[0], layout, w, h, cx * 2 + (k & 1), cy * 2 + (k >> 1), rgb);
                u += -0.168736 * rgb[0] - 0.331264 * rgb[1] + 0.5 * rgb[2];
                v += 0.5 * rgb[0] - 0.418688 * rgb[1] - 0.081312 * rgb[2];
            }
            out->data[1][(long)cy * out->stride[1] + cx] = (uint8_t)clamp((int)(u / 4 + 128.5), 0, 255);
            out->data[2][(long)cy * out->stride[2] + cx] = (uint8_t)clamp((int)(v / 4 + 128.5), 0, 255);
        }
    return GCNV_SUCCESS;
}
