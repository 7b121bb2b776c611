/*
 * Wraps one CLC_Camera as an IDevice. Open connects with control permission, then builds the event
 * subscription, stream, parameter collection, trigger and user set, so the stream and trigger
 * members return null or false until the first successful Open. Connection events arrive through
 * the subscribed onConnect callback. Status changes are announced twice: first through the managed
 * events, then through native callbacks that the Add*Handler methods store in a three-slot array.
 * BooleanParameter wraps a single boolean node and reports any failure as false.
 */
using System;
using Dahua.LConv;
using System.Runtime.InteropServices;

namespace ThridLibray
{
    /// <summary>
    /// Holds one native status callback and the parameter passed back to it; both are set through
    /// write-only properties, and Notify does nothing until Handle has been assigned.
    /// </summary>
    internal class UnmanagedStatusHandle
    {
        private CameraStatusDelegate m_UnmanagedHandle;
        public CameraStatusDelegate Handle
        {
            set
            {
                m_UnmanagedHandle = value;
            }
        }

        IntPtr m_UnmanagedParam;
        public IntPtr Param
        {
            set
            {
                m_UnmanagedParam = value;
            }
        }

        public void Notify()
        {
            if (m_UnmanagedHandle != null)
            {
                m_UnmanagedHandle(m_UnmanagedParam);
            }
        }
    }

    internal class Device : IDevice
    {
        /// <summary>
        /// 32 KiB is the most readUserPrivateData is asked to write into the unmanaged buffer that
        /// UserPrivateData allocates on each read.
        /// </summary>
        private const int PrivateDataBufferSize = 32 * 1024;
        private CLC_Camera m_camera;
        private bool m_isOpen;
        public event EventHandler<EventArgs> CameraClosed;
        public event EventHandler<EventArgs> CameraOpened;
        public event EventHandler<EventArgs> ConnectionLost;
        private CLC_EventSubscribe m_event;
        /// <summary>
        /// Kept in a field so the same delegate instance is passed to subscribeConnectArgs in Open
        /// and to unsubscribeConnectArgs in onConnect and Close.
        /// </summary>
        private ConnectArgDelegate m_connect_handler;

        private Stream m_stream;
        private Trigger m_trigger;
        private ParameterCollection m_param_collection;
        private IUserSet m_userSet;

        /// <summary>
        /// A slot stays null until its Add*Handler call succeeds, and it holds a single callback,
        /// so registering again replaces the earlier one.
        /// </summary>
        private UnmanagedStatusHandle[] m_StatusProc = new UnmanagedStatusHandle[3]; // 0-open, 1-close, 2-connection lost
        public Device(CLC_Camera camera)
        {
            m_camera = camera;
        }

        public virtual string DeviceKey
        {
            get
            {
                return m_camera.getKey();
            }
        }

        public virtual IDeviceInfo DeviceInfo
        {
            get
            {
                // Looked up again on every read, through Enumerator by this camera's key, and not
                // stored here.
                return Enumerator.getDeviceInfoByKey(m_camera.getKey());
            }
        }

        public virtual byte[] UserPrivateData
        {
            get
            {
                byte[] data = null;
                IntPtr pPriData = Marshal.AllocHGlobal(PrivateDataBufferSize);
                if (pPriData != IntPtr.Zero)
                {
                    try
                    {
                        int nReadSize = m_camera.readUserPrivateData(pPriData, PrivateDataBufferSize);
                        // A count of zero or less leaves data null, so callers get null rather
                        // than an empty array.
                        if (nReadSize > 0)
                        {
                            data = new byte[nReadSize];
                            Marshal.Copy(pPriData, data, 0, nReadSize);
                        }
                    }
                    finally
                    {
                        // Freed on every path that allocated it, also when readUserPrivateData throws.
                        Marshal.FreeHGlobal(pPriData);
                    }
                }
                return data;
            }
        }

        internal CLC_Camera Camera { get { return m_camera; } }

        /// <summary>
        /// Returns false when already open, when there is no camera, or when connect fails; the
        /// helper objects are created only after the connection succeeds.
        /// </summary>
        public virtual bool Open()
        {
            if (m_isOpen)
                return false;
            if (m_camera == null)
                return false;
            try
            {
                if (!m_camera.connect(CameraAccessPermission.Control))
                    return false;
                m_isOpen = true;
                m_event = new CLC_EventSubscribe(m_camera);
                m_connect_handler = onConnect;
                m_event.subscribeConnectArgs(m_connect_handler);
                m_stream = new Stream(m_camera);
                m_param_collection = new ParameterCollection(m_camera);
                // Trigger reads the camera's trigger settings in its constructor through the
                // collection built just above, so this must stay after connect and after that
                // collection exists.
                m_trigger = new Trigger(m_param_collection);
                m_userSet = new UserSet(m_camera);
                if (CameraOpened != null)
                    CameraOpened(this, EventArgs.Empty);
                if (m_StatusProc[0] != null)
                    m_StatusProc[0].Notify();
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }
            return true;
        }

        /// <summary>
        /// Only a lost-connection event is acted on: the handler unsubscribes itself, then raises
        /// ConnectionLost and notifies the slot 2 callback. m_isOpen is left unchanged, so IsOpen
        /// still reports true until Close runs.
        /// </summary>
        void onConnect(SConnectArg arg)
        {
            if (arg.m_event == EVType.evLostConnect)
            {
                if (m_event != null)
                    m_event.unsubscribeConnectArgs(m_connect_handler);
                if (ConnectionLost != null)
                    ConnectionLost(this, EventArgs.Empty);
                if (m_StatusProc[2] != null)
                    m_StatusProc[2].Notify();
            }
        }

        /// <summary>
        /// Stops an active stream before disconnecting. If disconnect fails, the method returns
        /// false with m_isOpen still true and the subscription in place, and no events are raised.
        /// </summary>
        public virtual bool Close()
        {
            if (!m_isOpen)
                return false;
            if (m_stream.IsStart)
                m_stream.Stop();
            if (!m_camera.disconnect())
                return false;
            m_isOpen = false;
            m_event.unsubscribeConnectArgs(m_connect_handler);
            m_event.Dispose();
            m_event = null;
            if (CameraClosed != null)
                CameraClosed(this, EventArgs.Empty);
            if (m_StatusProc[1] != null)
                m_StatusProc[1].Notify();
            return true;
        }

        public virtual bool IsOpen
        {
            get
            {
                return m_isOpen;
            }
        }

        /// <summary>
        /// Turns a native function pointer into a CameraStatusDelegate and stores it with pParam in
        /// slot 0, which Open notifies after a successful connect. A zero pointer makes
        /// GetDelegateForFunctionPointer throw; the exception goes to Catcher.Show and the slot
        /// keeps its earlier contents.
        /// </summary>
        public virtual void AddOpenHandler(IntPtr pHandle, IntPtr pParam)
        {
            try
            {
                CameraStatusDelegate handle = (CameraStatusDelegate)Marshal.GetDelegateForFunctionPointer(pHandle, typeof(CameraStatusDelegate));
                if (handle != null)
                {
                    if (m_StatusProc[0] == null)
                    {
                        m_StatusProc[0] = new UnmanagedStatusHandle();
                    }
                    m_StatusProc[0].Handle = handle;
                    m_StatusProc[0].Param = pParam;
                }
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }
        }

        /// <summary>
        /// Same steps as AddOpenHandler for slot 1, which Close notifies only after disconnect
        /// succeeds.
        /// </summary>
        public virtual void AddCloseHandler(IntPtr pHandle, IntPtr pParam)
        {
            try
            {
                CameraStatusDelegate handle = (CameraStatusDelegate)Marshal.GetDelegateForFunctionPointer(pHandle, typeof(CameraStatusDelegate));
                if (handle != null)
                {
                    if (m_StatusProc[1] == null)
                    {
                        m_StatusProc[1] = new UnmanagedStatusHandle();
                    }
                    m_StatusProc[1].Handle = handle;
                    m_StatusProc[1].Param = pParam;
                }
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }
        }

        /// <summary>
        /// Same steps as AddOpenHandler for slot 2, which onConnect notifies when the connection is
        /// lost.
        /// </summary>
        public virtual void AddLostHandler(IntPtr pHandle, IntPtr pParam)
        {
            try
            {
                CameraStatusDelegate handle = (CameraStatusDelegate)Marshal.GetDelegateForFunctionPointer(pHandle, typeof(CameraStatusDelegate));
                if (handle != null)
                {
                    if (m_StatusProc[2] == null)
                    {
                        m_StatusProc[2] = new UnmanagedStatusHandle();
                    }
                    m_StatusProc[2].Handle = handle;
                    m_StatusProc[2].Param = pParam;
                }
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }
        }

        public virtual IStream StreamGrabber { get { return m_stream; } }

        public virtual ITrigger TriggerSet { get { return m_trigger; } }

        public virtual IUserSet UserSet { get { return m_userSet; } }

        public virtual IParameterCollection ParameterCollection { get { return m_param_collection; } }

        public virtual bool IsGrabbing
        {
            get
            {
                if (m_stream == null)
                    return false;
                return m_stream.IsStart;
            }
        }

        public virtual bool IsTriggerOn
        {
            get
            {
                if (m_trigger == null)
                    return false;
                return m_trigger.IsOpen;
            }
        }

        /// <summary>
        /// Opens the device on demand. Returns false if that open fails or frames are already being
        /// grabbed; otherwise it starts the stream with the stream grabber's own loop.
        /// </summary>
        public virtual bool GrabUsingGrabLoopThread()
        {
            if (!IsOpen && !Open())
            {
                return false;
            }
            if (IsGrabbing)
                return false;
            return m_stream.Start(GrabLoop.ProvidedByStreamGrabber);
        }

        public virtual bool ShutdownGrab()
        {
            if (m_stream == null)
                return false;
            return m_stream.Stop();
        }

        public virtual bool ExecuteSoftwareTrigger()
        {
            if (m_trigger == null)
                return false;
            return m_trigger.ExecuteSoftwareTrigger();
        }

        public virtual bool WaitForFrameTriggerReady(out IFrameRawData data, int timeoutMs)
        {
            // Assigned first so the out parameter is set on the early return when no stream exists
            // yet.
            data = null;
            if (m_stream == null)
                return false;
            return m_stream.WaitForOneFrame(out data, timeoutMs);
        }

        public virtual bool WaitForFrameTriggerReady(out IGrabbedRawData data, int timeoutMs)
        {
            data = null;
            if (m_stream == null)
                return false;
            return m_stream.WaitForOneShot(out data, timeoutMs);
        }

        /// <summary>
        /// Closes first, so the stream is stopped and the camera disconnected before the objects
        /// are released. Afterwards m_camera is null, so a later Open returns false.
        /// </summary>
        public void Dispose()
        {
            if (IsOpen)
                Close();
            if (m_stream != null)
            {
                m_stream.Dispose();
                m_stream = null;
            }
            if (m_camera != null)
            {
                m_camera.Dispose();
                m_camera = null;
            }
            if (m_userSet != null)
            {
                m_userSet.Dispose();
                m_userSet = null;
            }
        }
    }

    internal class BooleanParameter : IBooleanParameter
    {
        private CLC_BoolNode m_node;

        public BooleanParameter(CLC_BoolNode node)
        {
            m_node = node;
        }

        /// <summary>
        /// A false result covers three cases: the value is false, getValue reports failure, or the
        /// node is missing or throws. Callers cannot tell these cases apart.
        /// </summary>
        public virtual bool GetValue()
        {
            bool bValue = false;
            try
            {
                if (m_node != null)
                {
                    // The node fills a boxed ValueType passed by reference, and Convert.ToBoolean
                    // then reads the boxed result.
                    ValueType value = false;
                    bool ret = m_node.getValue(ref value);
                    bValue = ret ? Convert.ToBoolean(value) : false;
                }
            }
            catch (System.Exception ex)
            {
                Catcher.Show(ex);
            }
            return bValue;
        }

        public virtual bool SetValue(bool value)
        {
            try
            {
                if (m_node != null)
                {
                    return m_node.setValue(value);
                }
            }
            catch (System.Exception ex)
            {
                Catcher.Show(ex);
            }
            return false;
        }

        /// <summary>
        /// After this runs, m_node is null, so GetValue and SetValue both return false and a second
        /// Dispose does nothing.
        /// </summary>
        public virtual void Dispose()
        {
            if(m_node != null)
            {
                m_node.Dispose();
                m_node = null;
            }
        }
    }
}
