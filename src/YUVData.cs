/*
 * Holds a managed copy of an image buffer with its width, height and converter pixel format,
 * defaulting to YUV420P. ToBitmap turns it into a Bitmap through BmpEncoder.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ThridLibray
{
    internal class YUVData
    {
        private byte[] pBuffer;
        private int nWidth;
        private int nHeight;
        private IMGCNV_EPixelFormat pixelFmt;
        /// <summary>
        /// The parameterless form leaves the buffer null and both sizes at zero.
        /// </summary>
        internal YUVData()
        {
            pixelFmt = IMGCNV_EPixelFormat.IMGCNV_PIX_FMT_YUV420P;
           
        }
      internal YUVData(IntPtr data, int len, int width, int height, IMGCNV_EPixelFormat fmt = IMGCNV_EPixelFormat.IMGCNV_PIX_FMT_YUV420P)
        {
            nWidth = width;
            nHeight = height;
            pixelFmt = fmt;
            pBuffer = new byte[len];
            // Copying len bytes out of the native pointer means the source memory is not needed
            // afterwards.
            Marshal.Copy(data, pBuffer, 0, len);
        }

        internal YUVData(byte[] data, int width, int height, IMGCNV_EPixelFormat fmt)
		{
            // The cloned array keeps the caller's later writes from reaching this instance.
            pBuffer = data.Clone() as byte[];
            nWidth = width;
            nHeight = height;
            pixelFmt = fmt;
        }
    
        public byte[] Buffer
        {
            // Buffer returns the internal array itself, so writes through it change this object.
            get { return pBuffer; }
        }

        public int Width
        {
            get { return nWidth; }
        }

        public int Height
        {
            get { return nHeight; }
        }

        internal IMGCNV_EPixelFormat PixelFmt
        {
            get { return pixelFmt; }
        }

   

        public Bitmap ToBitmap(bool color)
        {
            Bitmap bitmap = null;
            // Only the buffer, dimensions and color flag reach the encoder, and the stored pixel
            // format is not passed. Encoder failures are rethrown through Catcher.Show.
            BmpEncoder.ToBitmap(pBuffer, nWidth, nHeight, color, out bitmap);
            return bitmap;
        }

        public YUVData Clone()
        {
            // This constructor clones the buffer again, so the copy shares no array with the
            // original.
            return new YUVData(pBuffer, nWidth, nHeight, pixelFmt);
        }

    }
}
