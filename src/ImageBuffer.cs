/*
 * Holds one block from Marshal.AllocHGlobal. PrepareBuffer frees any earlier block first, so it
 * can be called again with a new size without leaking.
 */
using System;
using System.Runtime.InteropServices;

namespace ThridLibray
{
    /// <summary>
    /// An unmanaged buffer that lives until Dispose; Valid tells whether PrepareBuffer got one.
    /// </summary>
    public class ImageBuffer : IDisposable
    {
        private IntPtr m_buffer = IntPtr.Zero;

        public void PrepareBuffer(int size)
        {
            Dispose();
            // A size of zero or less leaves the old block freed and none allocated, so Valid reads
            // false.
            if (size > 0)
                m_buffer = Marshal.AllocHGlobal(size);
        }

        public bool Valid
        {
            get { return m_buffer != IntPtr.Zero; }
        }

        public IntPtr Buffer
        {
            get { return m_buffer; }
        }

        /// <summary>
        /// The pointer from Buffer is no longer usable after this call.
        /// </summary>
        public void Dispose()
        {
            if (m_buffer != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(m_buffer);
                m_buffer = IntPtr.Zero;
            }
        }
    }
}
