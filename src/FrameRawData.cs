/*
 * Wraps a native CLC_Frame and exposes its image bytes, byte size, dimensions and block id. Every
 * getter checks Valid first, so a null or invalid frame gives null, zero or IntPtr.Zero without
 * calling into the frame. GrabResult copies the pixels into a managed array for a GrabbedRawData.
 * RawData instead returns the frame's own pointer, which depends on the frame not yet being
 * disposed.
 */
using System;
using Dahua.LConv;

namespace ThridLibray
{
    internal class FrameRawData : IFrameRawData
    {
        private CLC_Frame m_frame;

        internal FrameRawData(CLC_Frame frame)
        {
            m_frame = frame;
        }

        public virtual IGrabbedRawData GrabResult
        {
            get
            {
                if (!Valid)
                {
                    return null;
                }

                // The copy length comes from getImageSize alone, so width and height play no part
                // in sizing the array.
                int imageSize = (int)m_frame.getImageSize();

                byte[] imageBytes = new byte[imageSize];

                // The managed copy lets the returned GrabbedRawData stay usable after this wrapper
                // and its frame are disposed.
                System.Runtime.InteropServices.Marshal.Copy(m_frame.getImage(),
                    imageBytes, 0, imageSize);

                // Convert.ToInt32 and ToInt64 check their range and throw OverflowException on
                // values that don't fit. The plain (int) casts in Width, Height and RawSize do not
                // check.
                return new GrabbedRawData(imageBytes, System.Convert.ToInt32(m_frame.getImageWidth()),
                    System.Convert.ToInt32(m_frame.getImageHeight()), m_frame.getImagePixelFormat(),
                    System.Convert.ToInt64(m_frame.getBlockId()));
            }
        }

        public virtual IntPtr RawData
        {
            get
            {
                if (!Valid)
                {
                    return IntPtr.Zero;
                }
                else
                {
                    return m_frame.getImage();
                }
            }
        }

        public virtual int RawSize
        {
            get
            {
                if (!Valid)
                {
                    return 0;
                }
                return (int)m_frame.getImageSize();
            }
        }

        public virtual int Width
        {
            get
            {
                if (!Valid)
                {
                    return 0;
                }
                return (int)m_frame.getImageWidth();
            }
        }

        public virtual int Height
        {
            get
            {
                if (!Valid)
                {
                    return 0;
                }
                return (int)m_frame.getImageHeight();
            }
        }

        /// <summary>
        /// A null frame counts as invalid, and otherwise validity is whatever the native frame
        /// reports.
        /// </summary>
        public virtual bool Valid
        {
            get
            {
                if (m_frame == null)
                {
                    return false;
                }
                else
                {
                    return m_frame.valid();
                }
            }
        }

        public virtual Int64 BlockID
        {
            get
            {
                if (!Valid)
                {
                    return 0;
                }

                return System.Convert.ToInt64(m_frame.getBlockId());

            }
        }

        /// <summary>
        /// A null frame is skipped, so Dispose on an empty wrapper does nothing.
        /// </summary>
        public virtual void Dispose()
        {
            if (m_frame != null)
            {
                m_frame.Dispose();
            }
        }
    }
}
