/*
 * Declares the public contracts of the camera library: device enumeration and opening, streams,
 * triggers, user sets, typed parameter access and grabbed frame data. Parameters are reached
 * through IParameterCollection indexers keyed by small name interfaces, one per value kind, so the
 * type of the key chooses which parameter interface comes back. Frame data comes in two forms:
 * IFrameRawData over a native frame and IGrabbedRawData over managed bytes. Internal interfaces
 * cover the grabbing thread, the YUV conversion thread and the video renderer.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Dahua.LConv;

namespace ThridLibray
{
    /// <summary>
    /// Each name interface carries only a string. Their separate types are what let the
    /// IParameterCollection indexers tell the parameter kinds apart.
    /// </summary>
    public interface IBooleanName
    {
        string Name { get; }
    }

    public interface IBooleanParameter : IDisposable
    {
        bool GetValue();
        bool SetValue(bool value);
    }

    public interface ICommandName
    {
        string Name { get; }
    }

    public interface ICommandParameter : IDisposable
    {
        bool Execute();
        bool IsExecuteing();
    }

    public interface IDevice : IDisposable
    {
        string DeviceKey { get; }
        IDeviceInfo DeviceInfo { get; }
        byte[] UserPrivateData { get; }
        bool Open();
        bool Close();
        bool IsOpen { get; }
        /// <summary>
        /// Native handlers are registered as a raw function pointer plus a context pointer,
        /// alongside the managed events below.
        /// </summary>
        void AddOpenHandler(IntPtr pHandle, IntPtr pParam);
        void AddCloseHandler(IntPtr pHandle, IntPtr pParam);
        void AddLostHandler(IntPtr pHandle, IntPtr pParam);
        IStream StreamGrabber { get; }
        IParameterCollection ParameterCollection { get; }
        ITrigger TriggerSet { get; }
        IUserSet UserSet { get; }
        bool IsGrabbing { get; }
        bool IsTriggerOn { get; }
        bool GrabUsingGrabLoopThread();
        bool ShutdownGrab();
        bool ExecuteSoftwareTrigger();
        /// <summary>
        /// The two overloads differ only by their out type. One gives a frame that still refers to
        /// native memory, the other a managed copy.
        /// </summary>
        bool WaitForFrameTriggerReady(out IFrameRawData data, int timeoutMs);
        bool WaitForFrameTriggerReady(out IGrabbedRawData data, int timeoutMs);
        event EventHandler<EventArgs> CameraClosed;
        event EventHandler<EventArgs> CameraOpened;
        event EventHandler<EventArgs> ConnectionLost;
    }

    public interface IDeviceInfo
    {
        string Name { get; set; }
        string Key { get; set; }
        string Vendor { get; set; }
        string Model { get; set; }
        string Version { get; set; }
        string SerialNumber { get; set; }
        int DeviceType { get; set; }
        int Index { get; set; }
    }

    public interface IDisplay
    {
        /// <summary>
        /// Both conversions take a raw pointer, its byte count, the dimensions and the GVSP pixel
        /// format, and return an ImageBuffer that Pain can draw into a window handle.
        /// </summary>
        ImageBuffer ToBmp(IntPtr pRaw, int nRaw, int width, int height, GvspPixelFormatType pt);
        ImageBuffer ToDIB(IntPtr pRaw, int nRaw, int width, int height, GvspPixelFormatType pt);
        void Pain(ImageBuffer buffer, IntPtr pWnd);
    }

    public interface IEnumName
    {
        string Name { get; }
    }

    public interface IEnumParameter : IDisposable
    {
        bool CanSetValue(string value);
        /// <summary>
        /// GetAllValuesEx returns the allowed values as IStringItem objects, while GetAllValues
        /// returns them as plain strings.
        /// </summary>
        IStringItem[] GetAllValuesEx();
        string GetValue();
        bool SetValue(string value);
        List<string> GetAllValues();
    }

    /// <summary>
    /// This interface shares its name with System.Collections.IEnumerator, so code importing both
    /// namespaces must qualify it.
    /// </summary>
    public interface IEnumerator
    {
        IDeviceInfo[] EnumerateDevicesArray();
        IDevice GetDeviceByIndex(int idx);
        IDevice GetDeviceByKey(string key);
        IDevice GetDeviceByGigeIP(string ip);
        /// <summary>
        /// The Gige calls select a device by index and return its network settings through out
        /// strings, with a bool for success.
        /// </summary>
        bool GigeInterfaceInfo(int idx, out string macAddress, out string ipAddress, out string subnetMask, out string defaultGateway);
        bool GigeCameraNetInfo(int idx, out string macAddress, out string ipAddress, out string subnetMask, out string defaultGateway);
        bool GigeForceIP(int idx, string ipAddress, string subnetMask, string defaultGateway);
        List<IDeviceInfo> EnumerateDevicesList();
        IDeviceInfo getDeviceInfoByKey(string strKey);
    }

    public interface IFloatName
    {
        string Name { get; }
    }

    public interface IFloatParameter : IDisposable
    {
        double GetMaximum();
        double GetMinimum();
        double GetValue();
        bool SetValue(double value);
    }

    /// <summary>
    /// FrameRawData implements this interface, and its GrabResult copies the native pixels into an
    /// IGrabbedRawData.
    /// </summary>
    public interface IFrameRawData : IDisposable
    {
        IGrabbedRawData GrabResult { get; }
        IntPtr RawData { get; }
        int RawSize { get; }
        int Width { get; }
        int Height { get; }
        Int64 BlockID { get; }
        bool Valid { get; }
    }

    /// <summary>
    /// IsClone tells a copy made by Clone apart from the original event argument.
    /// </summary>
    public interface IGrabbedEventArg
    {
        IGrabbedRawData GrabResult { get; }
        IGrabbedEventArg Clone();
        bool IsClone { get; }
    }

    public interface IGrabbedRawData
    {
        byte[] Image { get; }
        IntPtr Raw { get; }
        int ImageSize { get; }
        int Width { get; }
        int Height { get; }
        Int64 BlockID { get; }
        GvspPixelFormatType PixelFmt { get; }
        Bitmap ToBitmap(bool color);
        void Show(IntPtr pWnd);
        void Show(IntPtr pWnd, float angle);
        IGrabbedRawData Clone();
    }

    /// <summary>
    /// Schedule takes the frame by reference and hands it to the grabbing thread, which reports
    /// results through ImageGrabbed.
    /// </summary>
    internal interface IGrabbingThread : IDisposable
    {
        void Start();
        void Stop();
        bool IsStart { get; }
        void Schedule(ref CLC_Frame frame);
        event EventHandler<GrabbedEventArgs> ImageGrabbed;
    }

    public interface IIntegerName
    {
        string Name { get; }
    }

    public interface IIntegraParameter : IDisposable
    {
        Int64 GetMaximum();
        Int64 GetMinimum();
        Int64 GetValue();
        bool SetValue(Int64 value);
    }

    public interface IParameterCollection : IDisposable
    {
        /// <summary>
        /// Each indexer returns an IDisposable parameter wrapper, such as IntegraParameter for
        /// integer names.
        /// </summary>
        IBooleanParameter this[IBooleanName name] { get; }
        ICommandParameter this[ICommandName name] { get; }
        IEnumParameter this[IEnumName name] { get; }
        IFloatParameter this[IFloatName name] { get; }
        IIntegraParameter this[IIntegerName name] { get; }
        IStringParameter this[IStringName name] { get; }
    }

    /// <summary>
    /// Open binds the renderer to a control handle, a size and a render mode. Show accepts either a
    /// native pointer or a managed array.
    /// </summary>
    internal interface IRender : IDisposable
    {
        bool Open(IntPtr ctrlHandler, int width, int height, VideoRenderMode mode);
        bool Close();
        bool Show(IntPtr pData, int width, int height);
        bool Show(byte[] pData, int width, int height);
    }

    public interface IStream : IDisposable
    {
        bool IsStart { get; }
        bool Start();
        /// <summary>
        /// In the Start overloads, maxImages limits the frames to grab. The strategy and loop type
        /// choose how frames are queued and who runs the grab loop.
        /// </summary>
        bool Start(Int64 maxImages);
        bool Start(GrabStrategyEnum strategy, GrabLoop grabLoopType);
        bool Start(Int64 maxImages, GrabStrategyEnum strategy, GrabLoop grabLoopType);
        void AddGrabbedHandler(IntPtr pHandle, IntPtr pParam);
        bool Stop();
        bool SetBufferCount(int nCount);
        event EventHandler<EventArgs> GrabStarted;
        event EventHandler<EventArgs> GrabStoped;
        event EventHandler<GrabbedEventArgs> ImageGrabbed;
    }

    public interface IStringItem
    {
        string Item { get; set; }
    }

    public interface IStringName
    {
        string Name { get; }
    }

    public interface IStringParameter : IDisposable
    {
        string GetValue();
        bool SetValue(string value);
    }

    public interface ITimeRecord : IDisposable
    {
        /// <summary>
        /// TagBegin and TagEnd are used as a pair around a timed section, with TagEnd given a
        /// message.
        /// </summary>
        void TagBegin();
        void TagEnd(string message);
    }

    public interface ITrigger : IDisposable
    {
        bool Open(string source);
        /// <summary>
        /// The frameCount overload goes with multi-frame triggering, while the plain overload takes
        /// only the trigger source.
        /// </summary>
        bool Open(string source, int frameCount);
        bool Start();
        bool Close();
        bool ExecuteSoftwareTrigger();
        bool IsOpen { get; }
    }

    public interface IUserSet : IDisposable
    {
        bool Restore();
        UserSetType Current { get; set; }
        bool IsAvailable();
        /// <summary>
        /// Save writes the current settings to the given user set, and Restore loads from Current.
        /// </summary>
        bool Save(UserSetType type);
    }

    internal interface IYUVConveretThread : IDisposable
    {
        void Start();
        void Stop();
        event EventHandler<YUVConvertEvetnArgs> YUVImaged;
        bool IsStart { get; }
        /// <summary>
        /// Schedule hands converted data to the thread, which reports its output through YUVImaged.
        /// </summary>
        void Schedule(GrabbedRawData data);
    }
}
