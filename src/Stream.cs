/*
 * Wraps one SDK stream source for a camera and runs acquisition in one of three loop modes. In the
 * first, the SDK's grabbing callback pushes frames; in the second, frames pass through an
 * intermediate GrabbingThread cache; in the third, the caller pulls frames with WaitForOneFrame or
 * WaitForOneShot. Start picks the mode and sets the flags that onGrabbing and Stop read. In
 * callback modes onGrabbing hands each frame to a registered native delegate if one exists,
 * otherwise to the cache thread or the ImageGrabbed event, and then disposes the frame. Dispose
 * stops grabbing, stops the cache thread and releases the source.
 */
using Dahua.LConv;
using System;
using System.Runtime.InteropServices;

namespace ThridLibray
{
    // Stream class is used to Grab image from the camera and get the grabbing status from the camera
    internal class Stream : IStream, IDisposable
    {
        private Dahua.LConv.CLC_StreamSource m_grabbSource = null;
        private bool m_grabbStart = false;   // Grabbing stream status flag
        private bool m_UsingCacheThread = false; // If the handle of grabbed mesage call from stream grabber thread then set it True.
        /// <summary>
        /// True when a grabbing callback is attached, which tells Stop to detach it; starts true
        /// and is reset by each Start mode and by a successful Stop.
        /// </summary>
        private bool m_UsingLoopThreadHandle = true;

        private GrabbingThread m_grabbThread = null;   // Grabbing stream thread defined in this class
        public event EventHandler<EventArgs> GrabStarted;
        public event EventHandler<EventArgs> GrabStoped;

        // User grabbed delegate
        private GrabbedDelegate m_ImageGrabDelegate = null;
        /// <summary>
        /// Opaque pointer passed back unchanged as the first argument of the native delegate.
        /// </summary>
        private IntPtr m_pUnmanagedParam = IntPtr.Zero;


        public Stream(Dahua.LConv.CLC_Camera camera)
        {
            // Stream channel 0 of the camera is used.
            m_grabbSource = new CLC_StreamSource(camera, 0);
        }


        public virtual bool IsStart
        {
            get { return m_grabbStart; }
        }

        // Callings of the image data grab from the camera is Cached with a thread
        private bool GrabbedByCache(Int64 maxImages, GrabStrategy strategy)
        {
            // The cache thread is created lazily and kept across Stop calls, so later cache-mode
            // starts reuse it.
            if (m_grabbThread == null)
            {
                m_grabbThread = new GrabbingThread();
            }

            if (!m_grabbThread.IsStart)
            {
                m_grabbThread.Start();
                // Subscribed only when the thread is started here, so forwarding from the thread
                // to ImageGrabbed is wired once per thread start.
                m_grabbThread.ImageGrabbed += OnImageGrabbed;
            }

            // Set before startGrabbing so frames arriving immediately are routed to the cache
            // thread.
            m_UsingCacheThread = true;
            m_grabbSource.attachGrabbing(new GrabbingDelegate(onGrabbing));

            // Convert.ToUInt32 throws OverflowException for a negative maxImages or one above
            // uint.MaxValue.
            if (m_grabbSource.startGrabbing(Convert.ToUInt32(maxImages), strategy))
            {
                m_UsingLoopThreadHandle = true;
                m_grabbStart = true;
                if (null != GrabStarted)
                {
                    GrabStarted(this, EventArgs.Empty);
                }
                return true;
            }

            return false;
        }

        // Callings of the image data grabbing from the camera is provided by the stream grabber thread
        private bool GrabbedByLoopThread(Int64 maxImages, GrabStrategy strategy)
        {
            m_grabbSource.attachGrabbing(new GrabbingDelegate(onGrabbing));
            if (m_grabbSource.startGrabbing(Convert.ToUInt32(maxImages), strategy))
            {
                m_UsingLoopThreadHandle = true;
                m_UsingCacheThread = false;
                m_grabbStart = true;
                if (null != GrabStarted)
                {
                    GrabStarted(this, EventArgs.Empty);
                }
                return true;
            }

            return false;
        }

        // Callings of the image data grabbing from the camera is provided by User
        private bool GrabbedByUser(Int64 maxImages, GrabStrategy strategy)
        {
            // No callback is attached in this mode, so frames are obtained only through
            // WaitForOneFrame or WaitForOneShot.
            if (m_grabbSource.startGrabbing(Convert.ToUInt32(maxImages), strategy))
            {
                m_UsingLoopThreadHandle = false;
                m_UsingCacheThread = false;
                m_grabbStart = true;
                if (null != GrabStarted)
                {
                    GrabStarted(this, EventArgs.Empty);
                }
                return true;
            }
            return false;
        }

        public virtual bool Start()
        {
            return Start(0L, GrabStrategyEnum.grabStrartegySequential, GrabLoop.ProvidedByStreamGrabber);
        }

        public virtual bool Start(Int64 maxImages)
        {
            return Start(maxImages, GrabStrategyEnum.grabStrartegySequential, GrabLoop.ProvidedByStreamGrabber);
        }

        public virtual bool Start(GrabStrategyEnum strategy, GrabLoop grabLoopType)
        {
            return Start(0,  strategy, grabLoopType);
        }

        public virtual bool Start(Int64 maxImages, GrabStrategyEnum strategy, GrabLoop grabLoopType)
        {
            // A stream already started is not restarted; Stop must be called first.
            if (m_grabbStart)
            {
                return false;
            }

            switch (grabLoopType)
            {
                case GrabLoop.ProvidedByStreamGrabber:
                    {
                        // GrabStrategyEnum is cast directly to the SDK's GrabStrategy, so the two
                        // enums must share values.
                        return GrabbedByLoopThread(maxImages, (GrabStrategy)strategy);
                    }

                case GrabLoop.ProvidedByUser:
                    {
                        return GrabbedByUser(maxImages, (GrabStrategy)strategy);
                    }

                case GrabLoop.ProvidedByGrabberCache:
                    {
                        return GrabbedByCache(maxImages, (GrabStrategy)strategy);
                    }

                default:
                    {
                        return false;
                    }

            }
        }

        public virtual bool Start(GrabLoop grabLoopType)
        {
            return Start(0,  GrabStrategyEnum.grabStrartegySequential, grabLoopType);
        }

        /// <summary>
        /// On success the frame is handed to FrameRawData without being disposed here; invalid
        /// frames are disposed before returning false. The timeout is cast to uint, so -1 becomes
        /// 4294967295.
        /// </summary>
        public virtual bool WaitForOneFrame(out IFrameRawData data, int timeoutMs)
        {
            data = null;
            if (!m_grabbStart)
            {
                return false;
            }

            CLC_Frame frame = null;
            if (!m_grabbSource.getFrame(out frame, (uint)timeoutMs))
            {
                return false;
            }

            if (null == frame)
            {
                return false;
            }

            if (!frame.valid())
            {
                frame.Dispose();
                return false;
            }

            data = new FrameRawData(frame);
            return true;
        }

        public virtual bool WaitForOneShot(out IGrabbedRawData data, int timeoutMs)
        {
            data = null;
            if (!m_grabbStart)
            {
                return false;
            }

            CLC_Frame frame = null;

            if (!m_grabbSource.getFrame(out frame, (uint)timeoutMs))
            {
                return false;
            }

            if (null == frame)
            {
                return false;
            }

            if (!frame.valid())
            {
                frame.Dispose();
                return false;
            }

            // The pixels are copied into a managed array before the frame is disposed, so the
            // returned data does not depend on the SDK frame.
            int frameSize = (int)frame.getImageSize();
            Byte[] pframeBuf = new byte[frameSize];
            Marshal.Copy(frame.getImage(), pframeBuf, 0, frameSize);

            data = new GrabbedRawData(pframeBuf, Convert.ToInt32(frame.getImageWidth()),
                Convert.ToInt32(frame.getImageHeight()), frame.getImagePixelFormat(), Convert.ToInt64(frame.getBlockId()));

            frame.Dispose();
            return true;
        }

        public virtual bool Stop()
        {
            if (m_grabbStart)
            {
                // Only the modes that attached onGrabbing detach it; user-loop mode never attached
                // it.
                if (m_UsingLoopThreadHandle)
                {
                    m_grabbSource.detachGrabbing(new GrabbingDelegate(onGrabbing));
                }

                // If stopGrabbing fails, all flags keep their values, GrabStoped is not raised and
                // false is returned.
                if (m_grabbSource.stopGrabbing())
                {
                    m_grabbStart = false;
                    m_UsingCacheThread = false;
                    m_UsingLoopThreadHandle = false;
                    if (null != GrabStoped)
                    {
                        GrabStoped(this, EventArgs.Empty);
                    }
                    return true;
                }
            }
            return false;
        }


        /// <summary>
        /// A registered native handler takes priority over the cache thread and the ImageGrabbed
        /// event in onGrabbing. A zero pHandle makes GetDelegateForFunctionPointer throw; the
        /// exception is caught, and the previous delegate and parameter stay in place.
        /// </summary>
        public virtual void AddGrabbedHandler(IntPtr pHandle, IntPtr pParam)
        {
            try
            {

                GrabbedDelegate deleGrabbed = (GrabbedDelegate)Marshal.GetDelegateForFunctionPointer(pHandle, typeof(GrabbedDelegate));
                if (deleGrabbed != null)
                {
                    m_ImageGrabDelegate = deleGrabbed;
                }

                m_pUnmanagedParam = pParam;

            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }
        }

        public virtual IGrabbingThread GrabbingThread
        {
            get { return m_grabbThread; }
        }

        /// <summary>
        /// Dispatch order is the native delegate first, then the cache thread when in cache mode,
        /// then the ImageGrabbed event directly.
        /// </summary>
        private void onGrabbing(ref CLC_Frame frame)
        {
            try
            {
                try
                {
                    if (null != m_ImageGrabDelegate)
                    {
                        m_ImageGrabDelegate(m_pUnmanagedParam, frame.getImage(), (int)frame.getImageSize(), (int)frame.getImageWidth(), (int)frame.getImageHeight());
                    } 
                    else if (m_UsingCacheThread && null != m_grabbThread)
                    {
                        m_grabbThread.Schedule(ref frame);
                    }
                    else if (null != ImageGrabbed)
                    {
                        ImageGrabbed(this, new GrabbedEventArgs(new GrabbedRawData(frame.getImage(),
                            Convert.ToInt32(frame.getImageSize()),
                            Convert.ToInt32(frame.getImageWidth()),
                            Convert.ToInt32(frame.getImageHeight()),
                            frame.getImagePixelFormat(),
                            Convert.ToInt64(frame.getBlockId()))));
                    }                   
                }
                catch (Exception ex)
                {
                    Catcher.Show(ex);
                }
            }
            finally
            {
               // The frame is disposed after every dispatch path, even when a handler throws.
               frame.Dispose();
            }

            
        }

        public event EventHandler<GrabbedEventArgs> ImageGrabbed;

        /// <summary>
        /// Re-raises events from the cache thread with this stream as the sender.
        /// </summary>
        private void OnImageGrabbed(Object sender, GrabbedEventArgs e)
        {
            if (null != ImageGrabbed)
            {
                ImageGrabbed(this, e);
            }
        }

        /// <summary>
        /// Returns false once Dispose has released the source.
        /// </summary>
        public virtual bool SetBufferCount(int nCount)
        {
            if (null == m_grabbSource)
            {
               return false;
            }

            return m_grabbSource.setBufferCount(Convert.ToUInt32(nCount));
        }

        /// <summary>
        /// Grabbing is stopped before the source it runs on is disposed.
        /// </summary>
        public virtual void Dispose()
        {
            if (m_grabbStart)
            {
                Stop();
            }

            if (null != m_grabbThread && m_grabbThread.IsStart)
            {
                m_grabbThread.Stop();
            }

            if (null != m_grabbSource)
            {
                m_grabbSource.Dispose();
                m_grabbSource = null;
            }
        }
    }
}
