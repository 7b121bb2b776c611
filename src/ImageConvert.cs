/*
 * Wraps a native image conversion library. Prepare opens one conversion handle for a fixed width,
 * height and source and target pixel format. FillImageStride and FillImagePointers ask the library
 * for row strides and for pointers into a caller's buffer. Convert hands four source and four
 * target pointer and stride pairs to that handle through the packed structs. Prepare must run
 * before Convert, and Dispose must run before Prepare can open a handle for different settings.
 */
using System;
using System.Runtime.InteropServices;

namespace ThridLibray
{
    // operate image format 
    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct IMGCNV_SOpenParam
    {
        /// <summary>
        /// Sequential with Pack = 1, so the field order and sizes here are the layout the native
        /// open call reads; reordering them changes what it receives.
        /// </summary>
        private int nWidth;
        private int nHeight;
        private IMGCNV_EPixelFormat srcFormat;
        private IMGCNV_EPixelFormat dstFormat;

        public IMGCNV_SOpenParam(int width, int height, IMGCNV_EPixelFormat srcFmt, IMGCNV_EPixelFormat dstFmt)
        {
            nWidth = width;
            nHeight = height;
            srcFormat = srcFmt;
            dstFormat = dstFmt;
        }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ImgConvertInputParam
    {
        /// <summary>
        /// ByValArray with SizeConst 4 embeds four pointers and four strides inline in the struct
        /// instead of passing array references.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        private IntPtr[] pData;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        private int[] stride;

        public ImgConvertInputParam([In, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] IntPtr[] data, int[] strides)
        {
            // Copies of the caller's arrays, so changing those arrays after construction does not
            // change what is marshaled.
            pData = data.Clone() as IntPtr[];
            stride = strides.Clone() as int[];
       }
    }

    [Serializable]
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    internal struct ImgConvertOutputParam
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        private IntPtr[] pData;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        private int[] stride;

        public ImgConvertOutputParam([In, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] IntPtr[] data, int[] strides)
        {
            pData = data.Clone() as IntPtr[];
            stride = strides.Clone() as int[];
        }
    }

    // format convert
    internal class ImageConvert
    {
        [DllImport("ImageConvertmd.dll")]
        private static extern IMGCNV_ERR IMGCNV_open(ref IMGCNV_SOpenParam pOpenParam, out IntPtr pHandle);
        [DllImport("ImageConvertmd.dll")]
        private static extern IMGCNV_ERR IMGCNV_convert(IntPtr hHandle, ref ImgConvertInputParam pParamIn, ref ImgConvertOutputParam pParamOut);
        [DllImport("ImageConvertmd.dll")]
        private static extern IMGCNV_ERR IMGCNV_close(IntPtr hHandle);
        [DllImport("ImageConvertmd.dll")]
        private static extern IMGCNV_ERR IMGCNV_fillImageStride(IMGCNV_EPixelFormat pixFmt, int width, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] int[] stride);
        [DllImport("ImageConvertmd.dll")]
        private static extern IMGCNV_ERR IMGCNV_fillImagePointers(IMGCNV_EPixelFormat pixFmt, int height, IntPtr ptr, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] int[] stride, out Int32 pBufferLen, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] IntPtr[] data);

        private bool m_isReady;
        public bool IsReady { get { return m_isReady; } }
        private IntPtr m_handle = IntPtr.Zero;

        /// <summary>
        /// Opens only when no handle is ready. For example, Prepare(640, 480, …) returns true, and
        /// a following Prepare(1280, 720, …) returns false while the handle keeps the 640 by 480
        /// settings until Dispose.
        /// </summary>
        public bool Prepare(int width, int height, IMGCNV_EPixelFormat srcFmt, IMGCNV_EPixelFormat dstFmt)
        {
            bool value = false;
            try
            {
                if (!m_isReady)
                {
                    IMGCNV_SOpenParam param = new IMGCNV_SOpenParam(width, height, srcFmt, dstFmt);
                    // m_isReady mirrors the open result, so Dispose closes the handle only when
                    // the open succeeded.
                    value = IMGCNV_open(ref param, out m_handle) == IMGCNV_ERR.GCNV_SUCCESS;
                    m_isReady = value;
                }
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }
            return value;
        }

        public bool FillImageStride(IMGCNV_EPixelFormat pixFmt, int width, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] int[] stride)
        {
            bool value = false;
            try
            {
                value = IMGCNV_fillImageStride(pixFmt, width, stride) == IMGCNV_ERR.GCNV_SUCCESS;
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }
            return value;
        }

        public bool FillImagePointers(IMGCNV_EPixelFormat pixFmt, int height, IntPtr ptr, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] int[] stride, out int bufLen, [Out, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] IntPtr[] data)
        {
            bool value = false;
            // Assigned up front because the catch path returns without the native call having set
            // it.
            bufLen = 0;
            try
            {
                value = IMGCNV_fillImagePointers(pixFmt, height, ptr, stride, out bufLen, data) == IMGCNV_ERR.GCNV_SUCCESS;
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }
            return value;
        }

        /// <summary>
        /// Uses the handle opened by Prepare, and the arrays given must fit the four-slot structs.
        /// </summary>
        public bool Convert(IntPtr[] pSrc, [In, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] int[] srcStride, IntPtr[] pDst, [In, MarshalAs(UnmanagedType.LPArray, SizeConst = 4)] int[] dstStride)
        {
            bool value = false;
            try
            {
                ImgConvertInputParam inParam = new ImgConvertInputParam(pSrc, srcStride);
                ImgConvertOutputParam outParam = new ImgConvertOutputParam(pDst, dstStride);
                value = IMGCNV_convert(m_handle, ref inParam, ref outParam) == IMGCNV_ERR.GCNV_SUCCESS;
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }
            return value;
        }

        /// <summary>
        /// Clearing m_isReady makes a second call do nothing and lets Prepare open a new handle.
        /// </summary>
        public void Dispose()
        {
            if (m_isReady)
            {
                IMGCNV_close(m_handle);
                m_handle = IntPtr.Zero;
                m_isReady = false;
            }
        }
    }
}
