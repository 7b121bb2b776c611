/*
 * Renders raw camera pixel buffers into a window by encoding them to a bitmap with native helpers
 * and drawing that bitmap on a window handle. Mono formats are encoded at 8 bits per pixel and all
 * other formats at 24. The rotated path first rotates a Mono8 image into a new buffer and then
 * renders it the same way. The byte-array overloads copy managed pixels into an unmanaged
 * ImageBuffer and forward to the pointer overloads.
 */
using System;
using System.Runtime.InteropServices;


namespace ThridLibray
{
    public class ImageBox
	{
        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall)]
        static extern void HR_BmpRender(IntPtr pBmp, int nBmp, IntPtr pWnd);

        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall)]
        static extern int HR_BmpEncodeLength(int width, int height, int depth);

        [DllImport("CLIDelegate.dll", CallingConvention = CallingConvention.StdCall)]
        static extern void HR_EncodeRawToBmp(IntPtr pRaw, int nRaw, GvspPixelFormatType format, int width, int height, int depth, IntPtr pBmp, int nBmp);

		/// <summary>
		/// Returns false only for the listed mono formats, so every other value, Bayer and YUV
		/// formats included, counts as color and is encoded at 24 bits.
		/// </summary>
		public static bool IsColor(GvspPixelFormatType pt)
		{
			bool ret = (pt == GvspPixelFormatType.gvspPixelMono1p || pt == GvspPixelFormatType.gvspPixelMono2p ||
				pt == GvspPixelFormatType.gvspPixelMono4p || pt == GvspPixelFormatType.gvspPixelMono8 ||
				pt == GvspPixelFormatType.gvspPixelMono8S || pt == GvspPixelFormatType.gvspPixelMono10 ||
				pt == GvspPixelFormatType.gvspPixelMono10Packed || pt == GvspPixelFormatType.gvspPixelMono12 ||
				pt == GvspPixelFormatType.gvspPixelMono12Packed || pt == GvspPixelFormatType.gvspPixelMono14 ||
				pt == GvspPixelFormatType.gvspPixelMono16);
			return !ret;
            
        }

        public static void RenderPixel(IntPtr pWnd, IntPtr pPixel, int nPixel, GvspPixelFormatType pt, int nWidth, int nHeight)
        {
            try
            {
                bool color = IsColor(pt);
                // The native helper sizes the bitmap for the chosen depth; that size serves both
                // as the buffer allocation and as the length passed to the encoder and the
                // renderer.
                int bmpSize = HR_BmpEncodeLength(nWidth, nHeight, color ? 24 : 8);

                using (ImageBuffer  buffer = new ImageBuffer())
                {

                    buffer.PrepareBuffer(bmpSize);
                    // If the buffer could not be prepared, nothing is drawn and no error is
                    // reported.
                    if (buffer.Valid)
                    {

                        HR_EncodeRawToBmp(pPixel, nPixel, pt, nWidth, nHeight, color ? 24 : 8, buffer.Buffer, bmpSize);

                        HR_BmpRender(buffer.Buffer, bmpSize, pWnd);
                    }
                }
               
            }
            catch (System.Exception ex)
            {
                Catcher.Show(ex);
            }

            return;

        }

        public static void RenderRotatePixel(IntPtr pWnd, IntPtr pPixel, int nPixel, GvspPixelFormatType pt, int nWidth, int nHeight, float angle)
        {
            // This check sits outside the try block, so the NotSupportedException reaches the
            // caller instead of going to Catcher.Show.
            if (GvspPixelFormatType.gvspPixelMono8 != pt)
            {
                throw (new System.NotSupportedException("PixelFormat not support"));
            }

            try
            {
                int rawWidth = 0;
                int rawHeight = 0;

                int rawSize = 0;

                RotateFactory.RawToRawLen(nWidth, nHeight, angle, ref rawWidth, ref rawHeight);
                // Mono8 has one byte per pixel, so the rotated buffer holds rawWidth * rawHeight
                // bytes, e.g. 480 x 640 gives 307200.
                rawSize = rawWidth * rawHeight;

                using (ImageBuffer buffer = new ImageBuffer())
                {

                    buffer.PrepareBuffer(rawSize);

                    if (buffer.Valid)
                    {
                        RotateFactory.RawToRaw(pPixel, nWidth, nHeight, angle, buffer.Buffer);

                        // Renders with the rotated dimensions, not the original nWidth and
                        // nHeight.
                        RenderPixel(pWnd, buffer.Buffer, rawSize, pt, rawWidth, rawHeight);
                    }
                    
                }
                
            }
            catch (System.Exception ex)
            {
                Catcher.Show(ex);
            }

            return;
        }

        /// <summary>
        /// The copy is sized by pixels.Length, so pixels must not be null; errors in the copy are
        /// not caught here, only those raised inside the pointer overload.
        /// </summary>
        public  static void RenderPixel(IntPtr pWnd, byte[] pixels, GvspPixelFormatType pt, int nWidth, int nHeight)
        {

            using (ImageBuffer buffer = new ImageBuffer())
            {

                buffer.PrepareBuffer(pixels.Length);

                if (buffer.Valid)
                {
                    Marshal.Copy(pixels, 0, buffer.Buffer, pixels.Length);
                    RenderPixel(pWnd, buffer.Buffer, pixels.Length, pt, nWidth, nHeight);
                }

            }
        }

        public static void RenderRotatePixel(IntPtr pWnd, byte[] pixels, GvspPixelFormatType pt, int nWidth, int nHeight, float angle)
        {
                     
            using (ImageBuffer buffer = new ImageBuffer())
            {

                buffer.PrepareBuffer(pixels.Length);
                if (buffer.Valid)
                {
                    Marshal.Copy(pixels, 0, buffer.Buffer, pixels.Length);
                    RenderRotatePixel(pWnd, buffer.Buffer, pixels.Length, pt, nWidth, nHeight, angle);
                }

            }
               
        }
	}
}
