/*
 * Converts raw camera frames to planar YUV420 using an ImageConvert instance held for the object's
 * lifetime. The pointer overload maps the camera pixel format to the converter's format by its
 * position in gFormatTransferTbl and prepares the converter. It then computes strides and plane
 * pointers for source and destination and converts into a newly allocated unmanaged buffer, which
 * the caller owns and must free with Marshal.FreeHGlobal. The byte-array overloads copy input to
 * unmanaged memory; the last one also copies the result into a managed array and frees the
 * unmanaged output itself.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

using Dahua.LConv;

namespace ThridLibray
{
    internal class StreamConvert
    {
        private const int fmt_size = (int)IMGCNV_EPixelFormat.IMGCNV_PIX_FMT_NUM;

        public bool ConvertToYUV420(IntPtr pSrc, int width, int height, GvspPixelFormatType pixFmt, out IntPtr pDst, out int nDst)
        {
            pDst = IntPtr.Zero;
            nDst = 0;

            bool convret = false;

            try
            {
                // A format's position in gFormatTransferTbl is its IMGCNV_EPixelFormat value;
                // formats absent from the table return false.
                int fromFmt = Array.IndexOf<UInt32>(gFormatTransferTbl, (uint)pixFmt);
                if (fromFmt < 0)
                {
                    return convret;
                }

                IMGCNV_EPixelFormat imgfromPixFmt = (IMGCNV_EPixelFormat)fromFmt;
                IMGCNV_EPixelFormat imgtoPixFmt = IMGCNV_EPixelFormat.IMGCNV_PIX_FMT_YUV420P;

                if (!m_convert.Prepare(width, height, imgfromPixFmt, imgtoPixFmt))
                {
                    return convret;
                }

                // Stride and pointer arrays hold one entry for each of up to four planes.
                int[] fromStride = new int[4];
                if (!m_convert.FillImageStride(imgfromPixFmt, width, fromStride))
                {
                    return convret;
                }

                int fromBufLen = 0;
                IntPtr[] fromPointers = new IntPtr[4];
                if (!m_convert.FillImagePointers(imgfromPixFmt, height, pSrc, fromStride, out fromBufLen, fromPointers))
                {
                    return false;
                }

                int[] toStride = new int[4];
                if (!m_convert.FillImageStride(imgtoPixFmt, width, toStride))
                {
                    return false;
                }

                // Full-size luma plane plus two quarter-size chroma planes, e.g. 640 x 480 gives
                // 307200 * 3 / 2 = 460800 bytes.
                int dstlen = width * height * 3 / 2;

                IntPtr ptoBuf = Marshal.AllocHGlobal(dstlen);

                int toBufLen = 0;
                IntPtr[] toPointers = new IntPtr[4];
                if (!m_convert.FillImagePointers(imgtoPixFmt, height, ptoBuf, toStride, out toBufLen, toPointers))
                {
                    // The output buffer is freed on each failure after allocation, so pDst is set
                    // only on success.
                    Marshal.FreeHGlobal(ptoBuf);
                    return false;
                }

                if (!m_convert.Convert(fromPointers, fromStride, toPointers, toStride))
                {
                    Marshal.FreeHGlobal(ptoBuf);
                    return false;
                }

                // Ownership of ptoBuf passes to the caller.
                pDst = ptoBuf;
                nDst = dstlen;
                convret = true;
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }

            return convret;
        }

        public bool ConvertToYUV420(byte[] pSrc, int width, int height, GvspPixelFormatType pixFmt, out IntPtr pDst, out int nDst)
        {
            pDst = IntPtr.Zero;
            nDst = 0;

            bool convret = false;
            try
            {
                IntPtr pBufToConvert        = Marshal.AllocHGlobal(pSrc.Length);
                Marshal.Copy(pSrc, 0, pBufToConvert, pSrc.Length);

                convret = ConvertToYUV420(pBufToConvert, width, height, pixFmt, out pDst, out nDst);

                Marshal.FreeHGlobal(pBufToConvert);
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }

            return convret;
        }

        /// <summary>
        /// Frees the unmanaged result after copying, so the caller handles only managed memory;
        /// pDst stays null on failure.
        /// </summary>
        public bool ConvertToYUV420(byte[] pSrc, int width, int height, GvspPixelFormatType pixFmt, out byte[] pDst)
        {
            pDst = null;
            IntPtr dstPtr = IntPtr.Zero;
            int dstLen = 0;
            bool convret = ConvertToYUV420(pSrc, width, height, pixFmt, out dstPtr, out dstLen);
            if (convret)
            {
                pDst = new byte[dstLen];
                Marshal.Copy(dstPtr, pDst, 0, dstLen);
                Marshal.FreeHGlobal(dstPtr);
            }

            return convret;
        }

        /// <summary>
        /// After Dispose m_convert is null, so later conversions throw inside the try and return
        /// false through Catcher.Show.
        /// </summary>
        public void Dispose()
        {
            if (m_convert != null)
            {
                m_convert.Dispose();
                m_convert = null;
            }
        }

        private ImageConvert m_convert = new ImageConvert();

        /// <summary>
        /// Position-indexed map from converter format to camera pixel format; the order must follow
        /// IMGCNV_EPixelFormat.
        /// </summary>
        private static UInt32[] gFormatTransferTbl = new UInt32[]{
                0x00,
                (UInt32)GvspPixelFormatType.gvspPixelYUV411_8_UYYVYY,
                (UInt32)GvspPixelFormatType.gvspPixelYUV422_8_UYVY,
                0x00,
                (UInt32)GvspPixelFormatType.gvspPixelRGB8,
                (UInt32)GvspPixelFormatType.gvspPixelBGR8,

                (UInt32)GvspPixelFormatType.gvspPixelMono8,
                (UInt32)GvspPixelFormatType.gvspPixelMono10,
                (UInt32)GvspPixelFormatType.gvspPixelMono10Packed,
                (UInt32)GvspPixelFormatType.gvspPixelMono12,
                (UInt32)GvspPixelFormatType.gvspPixelMono12Packed,
                (UInt32)GvspPixelFormatType.gvspPixelBayRG8,
                (UInt32)GvspPixelFormatType.gvspPixelBayGR8,
                (UInt32)GvspPixelFormatType.gvspPixelBayBG8,
                (UInt32)GvspPixelFormatType.gvspPixelBayGB8,
                (UInt32)GvspPixelFormatType.gvspPixelRGB10,
                (UInt32)GvspPixelFormatType.gvspPixelRGB10V1Packed,
                (UInt32)GvspPixelFormatType.gvspPixelBayRG12,
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0x00,
                0x00
            };
    }
}
