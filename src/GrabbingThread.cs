/*
 * Frames pass from the stream's callback to a single background worker through a queue that also
 * serves as the lock for the start flag. Schedule enqueues and pulses, Run waits, dequeues and
 * raises the event, and Stop clears the flag, wakes the worker and joins it. Frames scheduled
 * before Start wait in the queue.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Dahua.LConv;

namespace ThridLibray
{
    /// <summary>
    /// Cache thread for GrabLoop.ProvidedByGrabberCache: Schedule copies each frame at once, since
    /// the stream disposes it right after, and a worker thread raises ImageGrabbed for each in
    /// order.
    /// </summary>
    internal class GrabbingThread : IGrabbingThread
    {
        private Queue<GrabbedRawData> m_queue = new Queue<GrabbedRawData>();
        private Thread m_thread;
        private bool m_isStart;
        public event EventHandler<GrabbedEventArgs> ImageGrabbed;

        public virtual bool IsStart
        {
            get { return m_isStart; }
        }

        public virtual void Start()
        {
            lock (m_queue)
            {
                // Testing and setting the flag inside the lock lets only one of two racing Start
                // calls create a thread.
                if (m_isStart)
                    return;
                m_isStart = true;
            }
            m_thread = new Thread(Run);
            m_thread.IsBackground = true;
            m_thread.Start();
        }

        public virtual void Stop()
        {
            lock (m_queue)
            {
                if (!m_isStart)
                    return;
                m_isStart = false;
                // Pending frames are dropped, not delivered; the pulse wakes the worker so it sees
                // the cleared flag and returns.
                m_queue.Clear();
                Monitor.PulseAll(m_queue);
            }
            // Stop may run inside an ImageGrabbed handler on the worker itself, where joining its
            // own thread would never return.
            if (m_thread != Thread.CurrentThread)
                m_thread.Join();
            m_thread = null;
        }

        public virtual void Schedule(ref CLC_Frame frame)
        {
            // FrameRawData copies the pixels out; it is not disposed, as the stream disposes the frame.
            GrabbedRawData data = new FrameRawData(frame).GrabResult as GrabbedRawData;
            lock (m_queue)
            {
                m_queue.Enqueue(data);
                Monitor.PulseAll(m_queue);
            }
        }

        private void Run()
        {
            while (true)
            {
                GrabbedRawData data;
                lock (m_queue)
                {
                    while (m_isStart && m_queue.Count == 0)
                        Monitor.Wait(m_queue);
                    if (!m_isStart)
                        return;
                    data = m_queue.Dequeue();
                }
                // The handler runs outside the lock, so Schedule can keep queueing while a slow
                // handler works.
                if (ImageGrabbed != null)
                    ImageGrabbed(this, new GrabbedEventArgs(data));
            }
        }

        public virtual void Dispose()
        {
            Stop();
        }
    }
}
