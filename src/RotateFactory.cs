/*
 * Rotates an 8-bit single-channel image. RawToRawLen computes the size of the rotated image.
 * RawToRaw copies the source into a managed array, maps each destination pixel back to the nearest
 * source pixel by the inverse rotation about both centres, and copies the result to pDst. pDst
 * must hold the rawWidth times rawHeight bytes that RawToRawLen gives for the same width, height
 * and angle.
 */
using System;
using System.Runtime.InteropServices;

namespace ThridLibray
{
    /// <summary>
    /// Rotates an 8-bit image clockwise by an angle in degrees into its bounding size; pixels
    /// outside the source are 0.
    /// </summary>
    internal static class RotateFactory
    {
        public static void RawToRawLen(int width, int height, float angle, ref int rawWidth, ref int rawHeight)
        {
            double rad = angle * Math.PI / 180;
            // Absolute values keep both sizes positive for negative angles and for angles past 90
            // degrees.
            double cos = Math.Abs(Math.Cos(rad)), sin = Math.Abs(Math.Sin(rad));
            // For example, 640x480 at 90 degrees gives 480x640; at 45 degrees both sides are
            // round(1120 x 0.7071) = 792.
            rawWidth = (int)Math.Round(width * cos + height * sin);
            rawHeight = (int)Math.Round(width * sin + height * cos);
        }

        public static void RawToRaw(IntPtr pSrc, int width, int height, float angle, IntPtr pDst)
        {
            int rawWidth = 0, rawHeight = 0;
            RawToRawLen(width, height, angle, ref rawWidth, ref rawHeight);
            byte[] src = new byte[width * height];
            // The new array starts zeroed, which is what leaves corners outside the source at 0.
            byte[] dst = new byte[rawWidth * rawHeight];
            Marshal.Copy(pSrc, src, 0, src.Length);
            double rad = angle * Math.PI / 180;
            double cos = Math.Cos(rad), sin = Math.Sin(rad);
            // Pixel centres sit at (n - 1) / 2, so width 640 gives 319.5; at angle 0 with equal
            // sizes each x maps back to itself.
            double srcCx = (width - 1) / 2.0, srcCy = (height - 1) / 2.0;
            double dstCx = (rawWidth - 1) / 2.0, dstCy = (rawHeight - 1) / 2.0;
            for (int y = 0; y < rawHeight; y++)
            {
                for (int x = 0; x < rawWidth; x++)
                {
                    double dx = x - dstCx, dy = y - dstCy;
                    // Mapping from destination to source gives every destination pixel exactly one
                    // sample, so the rotated image has no holes.
                    int sx = (int)Math.Round(dx * cos + dy * sin + srcCx);
                    int sy = (int)Math.Round(-dx * sin + dy * cos + srcCy);
                    if (sx >= 0 && sx < width && sy >= 0 && sy < height)
                        dst[y * rawWidth + x] = src[sy * width + sx];
                }
            }
            Marshal.Copy(dst, 0, pDst, dst.Length);
        }
    }
}
