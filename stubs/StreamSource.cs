// Stand-in for the camera SDK: the stream of a simulated camera. While grabbing, a thread makes
// frames, free-running or one batch per software trigger, and hands each to the attached
// GrabbingDelegate, else keeps it in a buffer that getFrame waits on.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Dahua.LConv
{
    public enum GrabStrategy
    {
        grabStrartegySequential = 0,
        grabStrartegyLatestImage = 1,
        grabStrartegyUndefined = 2,
    }

    public delegate void GrabbingDelegate(ref CLC_Frame frame);

    public class CLC_Frame : IDisposable
    {
        private IntPtr m_data;
        private readonly uint m_size, m_width, m_height, m_format;
        private readonly ulong m_blockId;

        internal CLC_Frame(IntPtr data, uint size, uint width, uint height, uint format, ulong blockId)
        {
            m_data = data;
            m_size = size;
            m_width = width;
            m_height = height;
            m_format = format;
            m_blockId = blockId;
        }

        public bool valid() { return m_data != IntPtr.Zero; }
        public IntPtr getImage() { return m_data; }
        public uint getImageSize() { return m_size; }
        public uint getImageWidth() { return m_width; }
        public uint getImageHeight() { return m_height; }
        public uint getImagePixelFormat() { return m_format; }
        public ulong getBlockId() { return m_blockId; }

        public void Dispose()
        {
            if (m_data != IntPtr.Zero)
            {
                Marshal.FreeHGlobal(m_data);
                m_data = IntPtr.Zero;
            }
        }
    }

    public class CLC_StreamSource : IDisposable
    {
        private const int FrameIntervalMs = 10;
        private readonly CLC_Camera m_camera;
        private readonly SimCamera m_sim;
        private readonly List<GrabbingDelegate> m_handlers = new List<GrabbingDelegate>();
        private readonly Queue<CLC_Frame> m_buffer = new Queue<CLC_Frame>();
        private uint m_bufferCount = 8;
        private Thread m_thread;
        private bool m_running;
        private int m_triggeredFrames;

        public CLC_StreamSource(CLC_Camera camera, ushort channel)
        {
            m_camera = camera;
            m_sim = camera.Sim;
        }

        public bool attachGrabbing(GrabbingDelegate handler)
        {
            lock (m_sim)
            {
                m_handlers.Add(handler);
                return true;
            }
        }

        // Compares by delegate equality, so a new delegate for the same method detaches the old one.
        public bool detachGrabbing(GrabbingDelegate handler)
        {
            lock (m_sim)
            {
                return m_handlers.Remove(handler);
            }
        }

        public bool setBufferCount(uint count)
        {
            lock (m_sim)
            {
                if (count == 0)
                    return false;
                m_bufferCount = count;
                return true;
            }
        }

        // maxImages 0 grabs without limit.
        public bool startGrabbing(uint maxImages, GrabStrategy strategy)
        {
            lock (m_sim)
            {
                if (m_running || !m_camera.IsConnected)
                    return false;
                m_running = true;
                m_triggeredFrames = 0;
                m_sim.Streams.Add(this);
                m_thread = new Thread(() => Run(maxImages));
                m_thread.IsBackground = true;
                m_thread.Start();
                return true;
            }
        }

        public bool stopGrabbing()
        {
            Thread thread;
            lock (m_sim)
            {
                m_running = false;
                m_sim.Streams.Remove(this);
                while (m_buffer.Count > 0)
                    m_buffer.Dequeue().Dispose();
                Monitor.PulseAll(m_sim);
                thread = m_thread;
                m_thread = null;
            }
            if (thread != null && thread != Thread.CurrentThread)
                thread.Join();
            return true;
        }

        public bool getFrame(out CLC_Frame frame, uint timeoutMs)
        {
            frame = null;
            DateTime end = DateTime.UtcNow.AddMilliseconds(timeoutMs);
            lock (m_sim)
            {
                while (m_buffer.Count == 0)
                {
                    TimeSpan left = end - DateTime.UtcNow;
                    if (!m_running || left <= TimeSpan.Zero)
                        return false;
                    Monitor.Wait(m_sim, left);
                }
                frame = m_buffer.Dequeue();
                return true;
            }
        }

        internal void AddTriggeredFrames(int count)
        {
            m_triggeredFrames += count;
        }

        private void Run(uint maxImages)
        {
            ulong blockId = 0;
            while (true)
            {
                CLC_Frame frame;
                List<GrabbingDelegate> handlers;
                lock (m_sim)
                {
                    while (m_running && m_sim.Triggered && m_triggeredFrames == 0)
                        Monitor.Wait(m_sim, FrameIntervalMs);
                    if (!m_running)
                        return;
                    if (m_sim.Triggered)
                        m_triggeredFrames--;
                    else
                        Monitor.Wait(m_sim, FrameIntervalMs);
                    if (!m_running)
                        return;
                    frame = m_sim.MakeFrame(++blockId);
                    handlers = new List<GrabbingDelegate>(m_handlers);
                    if (handlers.Count == 0)
                    {
                        if (m_buffer.Count < m_bufferCount)
                            m_buffer.Enqueue(frame);
                        else
                            frame.Dispose();
                        Monitor.PulseAll(m_sim);
                    }
                }
                for (int i = 0; i < handlers.Count; i++)
                {
                    CLC_Frame own = frame;
                    if (i > 0)
                        lock (m_sim)
                            own = m_sim.MakeFrame(blockId);
                    handlers[i](ref own);
                }
                if (maxImages > 0 && blockId >= maxImages)
                {
                    lock (m_sim)
                    {
                        m_running = false;
                        m_sim.Streams.Remove(this);
                        Monitor.PulseAll(m_sim);
                    }
                    return;
                }
            }
        }

        public void Dispose()
        {
            stopGrabbing();
        }
    }
}
