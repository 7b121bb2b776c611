using System;
using System.IO;
using System.Drawing;
using System.Runtime.InteropServices;
namespace ThridLibray
{
    internal class BmpEncoder
    {
        [DllImport("CLIDelegate.dll")]
        static extern void BmpEncode(IntPtr pBmpBuf, out UInt32 nBmp, IntPtr pYUVBuf, Int32 nWidth, Int32 nHeight, ImageType imageType);

        /// <summary>
        /// Maps the color flag to the encoder's output type: 32-bit color, or 8-bit gray.
        /// </summary>
        static private ImageType getFormat(bool color)
        {
            if (color)
            {
                return ImageType.IT_BMP_32;
            }
            else
            {
                return ImageType.IT_BMP_8_GAY;
            }
        }

        /// <summary>  
        /// 从yuv生成bitmap  
        /// </summary>  
        static public bool ToBitmap(IntPtr pSrc, int width, int height, bool color, out Bitmap  bitmap)
        {
           
            bitmap = null;
            try
            {
                uint nLength = 0;
                // First call passes a null output buffer so the encoder only reports the required
                // byte count in nLength.
                BmpEncode(IntPtr.Zero, out nLength, pSrc, width, height, getFormat(color));
                IntPtr ptr = Marshal.AllocHGlobal((int)nLength);
                // Second call fills the buffer sized by the first call; width, height and format
                // must match between the two calls.
                BmpEncode(ptr, out nLength, pSrc, width, height, getFormat(color));
                byte[] bytes = new byte[nLength];
                Marshal.Copy(ptr, bytes, 0, (int)nLength);
                Marshal.FreeHGlobal(ptr);
                using (MemoryStream ms = new MemoryStream(bytes))
                using (System.Drawing.Image image = System.Drawing.Image.FromStream(ms))
                {
                    // The bitmap is copied from the stream image so it stays usable after the
                    // MemoryStream and the stream image are disposed.
                    bitmap = new Bitmap(image); 
                }
            }

            catch (Exception e)
            {
                // Catcher.Show rethrows, so a failure surfaces as an exception rather than a false
                // result.
                Catcher.Show(e);  
            }
            return true;
        }

        /// <summary>
        /// Pins nothing: copies the managed array into unmanaged memory so the pointer overload can
        /// read it.
        /// </summary>
        static public bool ToBitmap(byte[] pSrc, int width, int height, bool color, out Bitmap bitmap)
        {
            bitmap = null;
            bool bSuccess =false;
            try
            {
                int nLen = pSrc.Length;
                IntPtr ptr = Marshal.AllocHGlobal(nLen);
                try
                {
                    Marshal.Copy(pSrc, 0, ptr, nLen);
                    bSuccess = BmpEncoder.ToBitmap(ptr, width, height, color, out bitmap);
                }
                finally
                {
                    Marshal.FreeHGlobal(ptr);
                }
            }
            catch (Exception e)
            {
                Catcher.Show(e);  
            }
            return bSuccess;
        }


    }
}
