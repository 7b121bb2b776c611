using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace ThridLibray
{
    /// <summary>
    /// One grabbed frame, held either as a managed copy or over the SDK's frame memory; in the
    /// second form Image copies the pixels out when first read.
    /// </summary>
    internal class GrabbedRawData : IGrabbedRawData
    {
        private byte[] m_image;
        private IntPtr m_raw = IntPtr.Zero;
        private GCHandle m_pin;
        private int m_size;
        private int m_width;
        private int m_height;
        private GvspPixelFormatType m_pixelFmt;
        private Int64 m_blockId;

        internal GrabbedRawData(byte[] data, int width, int height, uint pixelFmt, Int64 blockId)
        {
            m_image = data;
            m_size = data.Length;
            m_width = width;
            m_height = height;
            m_pixelFmt = (GvspPixelFormatType)pixelFmt;
            m_blockId = blockId;
        }

        /// <summary>
        /// raw points into the SDK frame and is only valid while that frame lives.
        /// </summary>
        internal GrabbedRawData(IntPtr raw, int size, int width, int height, uint pixelFmt, Int64 blockId)
        {
            m_raw = raw;
            m_size = size;
            m_width = width;
            m_height = height;
            m_pixelFmt = (GvspPixelFormatType)pixelFmt;
            m_blockId = blockId;
        }

        ~GrabbedRawData()
        {
            if (m_pin.IsAllocated)
                m_pin.Free();
        }

        public virtual byte[] Image
        {
            get
            {
                if (m_image == null && m_raw != IntPtr.Zero)
                {
                    m_image = new byte[m_size];
                    Marshal.Copy(m_raw, m_image, 0, m_size);
                }
                return m_image;
            }
        }

        /// <summary>
        /// The SDK's memory for a frame over it, else the managed copy pinned for this object's
        /// lifetime.
        /// </summary>
        public virtual IntPtr Raw
        {
            get
            {
                if (m_raw != IntPtr.Zero)
                    return m_raw;
                if (!m_pin.IsAllocated)
                    m_pin = GCHandle.Alloc(m_image, GCHandleType.Pinned);
                return m_pin.AddrOfPinnedObject();
            }
        }

        public virtual int ImageSize { get { return m_size; } }

        public virtual int Width { get { return m_width; } }

        public virtual int Height { get { return m_height; } }

        public virtual Int64 BlockID { get { return m_blockId; } }

        public virtual GvspPixelFormatType PixelFmt { get { return m_pixelFmt; } }

        /// <summary>
        /// Converts to YUV 4:2:0 with a converter of its own, since a StreamConvert is opened for
        /// one size and format only; returns null when the format cannot be converted.
        /// </summary>
        public virtual Bitmap ToBitmap(bool color)
        {
            StreamConvert convert = new StreamConvert();
            try
            {
                byte[] yuv;
                if (!convert.ConvertToYUV420(Image, m_width, m_height, m_pixelFmt, out yuv))
                    return null;
                return new YUVData(yuv, m_width, m_height, IMGCNV_EPixelFormat.IMGCNV_PIX_FMT_YUV420P).ToBitmap(color);
            }
            finally
            {
                convert.Dispose();
            }
        }

        public virtual void Show(IntPtr pWnd)
        {
            ImageBox.RenderPixel(pWnd, Raw, m_size, m_pixelFmt, m_width, m_height);
        }

        public virtual void Show(IntPtr pWnd, float angle)
        {
            ImageBox.RenderRotatePixel(pWnd, Raw, m_size, m_pixelFmt, m_width, m_height, angle);
        }

        public virtual IGrabbedRawData Clone()
        {
            return new GrabbedRawData(Image.Clone() as byte[], m_width, m_height, (uint)m_pixelFmt, m_blockId);
        }
    }
}
