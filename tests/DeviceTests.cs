/*
 * Tests camera discovery and device handling through the ThridLibray Enumerator and IDevice:
 * listing cameras, finding one by index, key or GigE IP address, reading and forcing network
 * settings, opening and closing with managed and native event handlers, and reading user private
 * data. OpenDevice and NativePointer are shared helpers that GrabTests also calls. Tests that
 * change a camera's IP restore it before they end, because later lookups and opens use the same
 * cameras by index.
 */
using System;
using System.Runtime.InteropServices;
using ThridLibray;
using Xunit;

// Finding cameras, getting and opening devices, network info, private data.
public class DeviceTests
{
    // A native function pointer as a caller hands it in: under Mono it has to come from a delegate
    // of the library's own (internal) callback type, since Mono hands that delegate back.
    internal static IntPtr NativePointer(string delegateType, Delegate body, out Delegate keepAlive)
    {
        // Looks up the delegate type by name in the assembly that holds Enumerator. A wrong name
        // gives null, and CreateDelegate then throws.
        Type type = typeof(Enumerator).Assembly.GetType("ThridLibray." + delegateType);
        // Binds the same target and method to the library's delegate type. The caller must keep
        // keepAlive reachable, as the tests do with GC.KeepAlive, because a function pointer alone
        // does not stop the delegate from being collected.
        keepAlive = Delegate.CreateDelegate(type, body.Target, body.Method);
        return Marshal.GetFunctionPointerForDelegate(keepAlive);
    }

    internal static IDevice OpenDevice(int idx)
    {
        // Enumerates before looking up by index, as every test here does. A failed Open fails the
        // calling test at once, and the caller owns the returned device and must dispose it.
        Enumerator.EnumerateDevices();
        IDevice device = Enumerator.GetDeviceByIndex(idx);
        Assert.True(device.Open());
        return device;
    }

    [Fact]
    public void EnumeratesCamerasAndFindsInfoByKey()
    {
        var list = Enumerator.EnumerateDevices();
        var array = Enumerator.EnumerateDevicesArray();
        // At least two cameras are needed because the checks below compare entries 0 and 1. The
        // list and array forms must agree in count, and each entry's Index must equal its
        // position.
        Assert.True(list.Count >= 2);
        Assert.Equal(list.Count, array.Length);
        Assert.NotEqual(array[0].Key, array[1].Key);
        Assert.Equal(1, array[1].Index);
        Assert.Equal(array[1].SerialNumber, Enumerator.getDeviceInfoByKey(array[1].Key).SerialNumber);
        // An unknown key gives null rather than throwing.
        Assert.Null(Enumerator.getDeviceInfoByKey("no such key"));
        using (IDevice device = Enumerator.GetDeviceByIndex(1))
        {
            Assert.Equal(array[1].Name, device.DeviceInfo.Name);
        }
    }

    [Fact]
    public void GetsDeviceByIndexKeyAndIp()
    {
        var infos = Enumerator.EnumerateDevicesArray();
        string mac, ip, mask, gateway;
        // Reads camera 1's IP so that the lookup by IP below can be checked against the key of the
        // same camera.
        Assert.True(Enumerator.GigeCameraNetInfo(1, out mac, out ip, out mask, out gateway));
        Assert.Equal(infos[0].Key, Enumerator.GetDeviceByIndex(0).DeviceKey);
        Assert.Equal(infos[1].Key, Enumerator.GetDeviceByKey(infos[1].Key).DeviceKey);
        Assert.Equal(infos[1].Key, Enumerator.GetDeviceByGigeIP(ip).DeviceKey);
        // An index equal to the count and a negative index are both out of range and give null, as
        // do an unknown key and an IP that no camera uses.
        Assert.Null(Enumerator.GetDeviceByIndex(infos.Length));
        Assert.Null(Enumerator.GetDeviceByIndex(-1));
        Assert.Null(Enumerator.GetDeviceByKey("no such key"));
        Assert.Null(Enumerator.GetDeviceByGigeIP("127.0.9.9"));
    }

    [Fact]
    public void ReadsNetworkInfoAndForcesIp()
    {
        Enumerator.EnumerateDevices();
        string mac, ip, mask, gateway, ifMac, ifIp, ifMask, ifGateway;
        Assert.True(Enumerator.GigeInterfaceInfo(0, out ifMac, out ifIp, out ifMask, out ifGateway));
        Assert.True(Enumerator.GigeCameraNetInfo(0, out mac, out ip, out mask, out gateway));
        // The host interface and the camera must report different MAC and IP addresses.
        Assert.NotEqual(ifMac, mac);
        Assert.NotEqual(ifIp, ip);
        Assert.StartsWith("127.", ip);
        // A malformed address is refused.
        Assert.False(Enumerator.GigeForceIP(0, "not an ip", mask, gateway));
        // Reuses the interface outputs only as throwaway targets, because this call is expected to
        // fail for index 99.
        Assert.False(Enumerator.GigeCameraNetInfo(99, out ifMac, out ifIp, out ifMask, out ifGateway));
        Assert.False(Enumerator.GigeForceIP(99, "127.0.1.50", mask, gateway));
        try
        {
            Assert.True(Enumerator.GigeForceIP(0, "127.0.1.50", mask, gateway));
            string newIp;
            // This read also overwrites mask and gateway with the camera's own values, which the
            // restore in the finally block then uses.
            Enumerator.GigeCameraNetInfo(0, out mac, out newIp, out mask, out gateway);
            Assert.Equal("127.0.1.50", newIp);
            Assert.NotNull(Enumerator.GetDeviceByGigeIP("127.0.1.50"));
        }
        finally
        {
            // Restores the first IP even when an assertion fails, so later tests find camera 0 at
            // its usual address.
            Enumerator.GigeForceIP(0, ip, mask, gateway);
        }
    }

    [Fact]
    public void OpensClosesAndReportsEvents()
    {
        int opened = 0, closed = 0, nativeOpened = 0, nativeClosed = 0;
        Delegate onOpen, onClose;
        IntPtr pOpen = NativePointer("CameraStatusDelegate", new Action<IntPtr>(p => nativeOpened += p.ToInt32()), out onOpen);
        IntPtr pClose = NativePointer("CameraStatusDelegate", new Action<IntPtr>(p => nativeClosed++), out onClose);
        Enumerator.EnumerateDevices();
        using (IDevice device = Enumerator.GetDeviceByIndex(0))
        {
            device.CameraOpened += (s, e) => opened++;
            device.CameraClosed += (s, e) => closed++;
            // The native open handler adds its parameter, 7, on each open.
            device.AddOpenHandler(pOpen, new IntPtr(7));
            device.AddCloseHandler(pClose, IntPtr.Zero);
            // Closing a device that is not open fails and must raise no close event.
            Assert.False(device.Close());
            Assert.True(device.Open());
            Assert.True(device.IsOpen);
            Assert.False(device.Open());
            Assert.True(device.Close());
            Assert.False(device.IsOpen);
            // Left open deliberately: disposing at the end of the using block must close the
            // device and raise both close events a second time.
            Assert.True(device.Open());
        }
        // Trace: Open gives opened 1 and nativeOpened 7; Close gives closed 1 and nativeClosed 1;
        // the second Open gives opened 2 and nativeOpened 14; Dispose gives the second close of
        // each kind. The refused Open and Close add nothing.
        Assert.Equal(new[] { 2, 2, 14, 2 }, new[] { opened, closed, nativeOpened, nativeClosed });
        // Keeps both delegates alive until the device that holds their function pointers has been
        // disposed.
        GC.KeepAlive(onOpen);
        GC.KeepAlive(onClose);
    }

    [Fact]
    public void ForcedIpOnOpenCameraLosesConnection()
    {
        int lost = 0, nativeLost = 0;
        Delegate onLost;
        IntPtr pLost = NativePointer("CameraStatusDelegate", new Action<IntPtr>(p => nativeLost++), out onLost);
        string mac, ip, mask, gateway;
        using (IDevice device = OpenDevice(1))
        {
            device.ConnectionLost += (s, e) => lost++;
            device.AddLostHandler(pLost, IntPtr.Zero);
            // Grabbing is started so that the loss happens on a camera that is streaming as well
            // as open.
            Assert.True(device.GrabUsingGrabLoopThread());
            Enumerator.GigeCameraNetInfo(1, out mac, out ip, out mask, out gateway);
            // Forcing a new IP on the open camera must end its connection. Forcing the old IP back
            // is not asserted, and it must not raise a second loss, since both counts are expected
            // to be 1.
            Assert.True(Enumerator.GigeForceIP(1, "127.0.1.51", mask, gateway));
            Enumerator.GigeForceIP(1, ip, mask, gateway);
            // After the loss, private data reads as null, as it does for a device that was never
            // opened.
            Assert.Null(device.UserPrivateData);
            // Close must still succeed on a device whose connection was lost.
            Assert.True(device.Close());
        }
        Assert.Equal(1, lost);
        Assert.Equal(1, nativeLost);
        GC.KeepAlive(onLost);
    }

    [Fact]
    public void ReadsUserPrivateDataOfOpenCamera()
    {
        Enumerator.EnumerateDevices();
        using (IDevice device = Enumerator.GetDeviceByIndex(0))
        {
            // Private data is only available while the device is open.
            Assert.Null(device.UserPrivateData);
            device.Open();
            byte[] data = device.UserPrivateData;
            Assert.NotEmpty(data);
            // Each read must return a new array, so a caller cannot alter the device's data
            // through an array it got earlier.
            Assert.NotSame(data, device.UserPrivateData);
        }
        using (IDevice device = OpenDevice(1))
        {
            // Camera 0 is opened and closed again while camera 1 stays open. Their private data
            // must differ in content, which Assert.NotEqual checks element by element for arrays.
            Assert.NotEqual(OpenDeviceData(0), device.UserPrivateData);
        }
    }

    static byte[] OpenDeviceData(int idx)
    {
        using (IDevice device = OpenDevice(idx))
        {
            // The array read while the device is open is returned after the using block has
            // disposed the device.
            return device.UserPrivateData;
        }
    }
}
