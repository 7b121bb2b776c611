/*
 * Converts raw camera frames to RGB in a caller-supplied unmanaged buffer through native helpers.
 * The enum-typed pointer overload does the work: three 8-bit Bayer patterns go to dedicated
 * conversion calls and every other format goes to a generic decoder. The string overloads parse
 * the pixel format name first, and the byte-array overloads copy the data to unmanaged memory
 * before delegating.
 */
using System;

using System.Runtime.InteropServices;

namespace ThridLibray
{
    public class RGBFactory
    {
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall)]
        static extern void HR_DecodeRawToRGB(IntPtr pRawBuffer, int nRawSize, int nWidth, int nHeight, GvspPixelFormatType pt, int depth, IntPtr pRGB, int nRGBSize);

        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall)]
        static extern void HR_Bayer8EncodeLen(int nSrc);

        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int HR_BayerGB8ToRGB(IntPtr pRaw, IntPtr pRGB, int width, int height);

        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int HR_BayerRG8ToRGB(IntPtr pRaw, IntPtr pRGB, int width, int height);

        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int HR_BayerBG8ToRGB(IntPtr pRaw, IntPtr pRGB, int width, int height);

        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int HR_RGBEncodeLength(int nWidth, int nHeight, int depth);

        /// <summary>
        /// Byte size the caller should allocate for pRGB; depth is 24 for color and 8 otherwise,
        /// matching what the generic decoder is given.
        /// </summary>
        public static int EncodeLen(int width, int height, bool color)
        {
            return HR_RGBEncodeLength(width, height, color ? 24 : 8);
        }

        public static void ToRGB(IntPtr pRaw, int nLen, int nWidth, int nHeight, bool color,
            GvspPixelFormatType tPixel, IntPtr pRGB, int nRGBSize)
        {
            // A null source or destination pointer makes the call a silent no-op.
            if (IntPtr.Zero == pRaw || IntPtr.Zero == pRGB) return;

            switch (tPixel)
            {
                // The Bayer converters receive no buffer lengths, so pRGB must already be large
                // enough for the converted image; their int results are ignored.
                case GvspPixelFormatType.gvspPixelBayBG8:
					HR_BayerBG8ToRGB(pRaw, pRGB, nWidth, nHeight);
					break;
				case GvspPixelFormatType.gvspPixelBayGB8:
					HR_BayerGB8ToRGB(pRaw, pRGB, nWidth, nHeight);
					break;
				case GvspPixelFormatType.gvspPixelBayRG8:
					HR_BayerRG8ToRGB(pRaw, pRGB, nWidth, nHeight);
					break;
				default:
					HR_DecodeRawToRGB(pRaw, nLen, nWidth, nHeight, tPixel, color ? 24 : 8, pRGB, nRGBSize);
					break;
            }
        }

        public static void ToRGB(IntPtr pRaw, int nLen, int nWidth, int nHeight, bool color,
            string pixel, IntPtr pRGB, int nRGBSize)
        {
            try
            {
                GvspPixelFormatType tPixel = CameraPixelFormat.FromString(pixel);

				// Unparsed or undefined format names return without writing to pRGB.
				if (tPixel == GvspPixelFormatType.pixelTypeException || tPixel ==GvspPixelFormatType.pixelTypeUndefined) return;

				ToRGB(pRaw, nLen, nWidth, nHeight, color, tPixel, pRGB, nRGBSize);
			}
            catch(Exception ex)
            {
                // Rethrows with the same message and the original as inner exception, so callers
                // see a plain Exception.
                throw new Exception(ex.Message, ex);
            }
        }

        public static void ToRGB(byte[] raw, int nWidth, int nHeight, bool color,
            GvspPixelFormatType tPixel, IntPtr pRGB, int nRGBSize)
        {
            if (null == raw || raw.Length <= 0) return;
            int len = raw.Length;
            // Temporary unmanaged copy of the managed array, released after the conversion
            // returns.
            IntPtr ptr = Marshal.AllocHGlobal(len);
            Marshal.Copy(raw, 0, ptr, len);
            ToRGB(ptr, len, nWidth, nHeight, color, tPixel, pRGB, nRGBSize);
            Marshal.FreeHGlobal(ptr);       
        }

        public static void ToRGB(byte[] raw, int nWidth, int nHeight, bool color,
            string pixel, IntPtr pRGB, int nRGBSize)
        {
            try
            {
                GvspPixelFormatType tPixel = CameraPixelFormat.FromString(pixel);
                if (tPixel == GvspPixelFormatType.pixelTypeException || tPixel == GvspPixelFormatType.pixelTypeUndefined) return;
                ToRGB(raw, nWidth, nHeight, color, tPixel, pRGB, nRGBSize);
            }
            catch(Exception ex)
            {
                throw new Exception(ex.Message, ex);
            }
        }
    }
}
