/*
 * Tests how grabbed frames reach the caller: ImageGrabbed events on a stream loop thread or a
 * grabber cache thread, frames the test pulls itself with WaitForFrameTriggerReady, and a native
 * callback. It also tests software and multi-frame triggers. Every test opens a camera through
 * DeviceTests.OpenDevice and disposes it. Frames arrive on other threads, so they are counted with
 * a lock, Interlocked or a wait handle and awaited with Eventually or timed waits. Block IDs are
 * expected to start at 1 and rise by one per frame.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using ThridLibray;
using Xunit;

// The four ways of grabbing, and triggers.
public class GrabTests
{
    // Waits up to five seconds for a condition that frames arriving on another thread make true.
    internal static bool Eventually(Func<bool> condition)
    {
        // Polls every 10 ms for up to 500 tries, about five seconds, then tests the condition once
        // more so the result reflects the latest state. The condition may run over 500 times, so
        // it must be cheap and free of side effects.
        for (int i = 0; i < 500 && !condition(); i++)
            Thread.Sleep(10);
        return condition();
    }

    [Fact]
    public void GrabsOnTheStreamLoopThread()
    {
        using (IDevice device = DeviceTests.OpenDevice(0))
        {
            IStream stream = device.StreamGrabber;
            int started = 0, stopped = 0;
            List<long> ids = new List<long>();
            stream.GrabStarted += (s, e) => started++;
            stream.GrabStoped += (s, e) => stopped++;
            // The handler runs on the grab thread, so the list is locked whenever it is touched
            // from either side.
            stream.ImageGrabbed += (s, e) => { lock (ids) ids.Add(e.GrabResult.BlockID); };
            Assert.True(device.GrabUsingGrabLoopThread());
            // While a grab runs, starting it again in either form must fail.
            Assert.False(device.GrabUsingGrabLoopThread());
            Assert.False(stream.Start());
            Assert.True(Eventually(() => { lock (ids) return ids.Count >= 3; }));
            Assert.True(device.IsGrabbing);
            Assert.True(device.ShutdownGrab());
            Assert.False(stream.IsStart);
            // The first three block IDs must be 1, 2 and 3, with exactly one start event and one
            // stop event.
            Assert.Equal(new long[] { 1, 2, 3 }, ids.GetRange(0, 3));
            Assert.Equal(1, started);
            Assert.Equal(1, stopped);
            // A second shutdown finds nothing running and fails.
            Assert.False(device.ShutdownGrab());
        }
    }

    [Fact]
    public void StartWithMaxImagesStopsAfterThem()
    {
        using (IDevice device = DeviceTests.OpenDevice(0))
        {
            int frames = 0;
            device.StreamGrabber.ImageGrabbed += (s, e) => Interlocked.Increment(ref frames);
            // Start(4) is expected to stop by itself after four frames.
            Assert.True(device.StreamGrabber.Start(4));
            Assert.True(Eventually(() => frames == 4));
            // Waits a further 100 ms to show that no fifth frame follows.
            Thread.Sleep(100);
            Assert.Equal(4, frames);
        }
    }

    [Fact]
    public void CloseStopsARunningGrab()
    {
        using (IDevice device = DeviceTests.OpenDevice(1))
        {
            Assert.True(device.StreamGrabber.Start());
            // Closing the device without stopping the grab first must also end the grab.
            Assert.True(device.Close());
            Assert.False(device.IsGrabbing);
        }
    }

    [Fact]
    public void GrabsThroughTheCacheThreadInOrder()
    {
        using (IDevice device = DeviceTests.OpenDevice(1))
        {
            IStream stream = device.StreamGrabber;
            List<long> ids = new List<long>();
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                stream.ImageGrabbed += (s, e) =>
                {
                    // The fifth frame sets done. Later frames may still add IDs until Stop, so
                    // only the first five are compared.
                    ids.Add(e.GrabResult.BlockID);
                    // 320 * 240 bytes means one byte per pixel at 320 by 240, the simulated
                    // camera's default Width and Height.
                    Assert.Equal(320 * 240, e.GrabResult.Image.Length);
                    if (ids.Count == 5)
                        done.Set();
                };
                // The sequential strategy on the cache loop must deliver frames in block ID order,
                // 1 to 5.
                Assert.True(stream.Start(GrabStrategyEnum.grabStrartegySequential, GrabLoop.ProvidedByGrabberCache));
                Assert.True(done.WaitOne(5000));
                stream.Stop();
            }
            Assert.Equal(new long[] { 1, 2, 3, 4, 5 }, ids.GetRange(0, 5));
        }
    }

    [Fact]
    public void WaitsForFramesOnTheUsersLoop()
    {
        using (IDevice device = DeviceTests.OpenDevice(0))
        {
            IFrameRawData frame;
            IGrabbedRawData shot;
            // Before any grab has started, waiting yields no frame and returns false after 50 ms.
            Assert.False(device.WaitForFrameTriggerReady(out frame, 50));
            Assert.True(device.StreamGrabber.SetBufferCount(2));
            // A buffer count of zero is refused.
            Assert.False(device.StreamGrabber.SetBufferCount(0));
            // With GrabLoop.ProvidedByUser, the test takes each frame itself through
            // WaitForFrameTriggerReady.
            Assert.True(device.StreamGrabber.Start(GrabStrategyEnum.grabStrartegySequential, GrabLoop.ProvidedByUser));
            Assert.True(device.WaitForFrameTriggerReady(out frame, 1000));
            // The raw-data form is disposable, so it is released once checked. A RawSize of 320 *
            // 240 means one byte per pixel.
            using (frame)
            {
                Assert.True(frame.Valid);
                Assert.Equal(320 * 240, frame.RawSize);
                Assert.Equal(frame.BlockID, frame.GrabResult.BlockID);
            }
            // The other overload gives a shot with its size and pixel format; camera 0 is expected
            // to deliver Mono8.
            Assert.True(device.WaitForFrameTriggerReady(out shot, 1000));
            Assert.Equal(320, shot.Width);
            Assert.Equal(240, shot.Height);
            Assert.Equal(GvspPixelFormatType.gvspPixelMono8, shot.PixelFmt);
        }
    }

    [Fact]
    public void CallsTheNativeGrabbedHandler()
    {
        int frames = 0, lastLength = 0;
        Delegate keep;
        IntPtr handler = DeviceTests.NativePointer("GrabbedDelegate",
            new Action<IntPtr, IntPtr, int, int, int>((param, data, len, w, h) =>
            {
                // Folds every argument into one number. With param 5, a non-null data pointer and
                // len equal to w * h, the result is len + 5 + 0 - w * h = 5, which the assert
                // below checks.
                lastLength = len + param.ToInt32() + (data == IntPtr.Zero ? 1000 : 0) - w * h;
                Interlocked.Increment(ref frames);
            }), out keep);
        using (IDevice device = DeviceTests.OpenDevice(0))
        {
            int events = 0;
            device.StreamGrabber.ImageGrabbed += (s, e) => events++;
            // The native handler receives new IntPtr(5) as its first argument.
            device.StreamGrabber.AddGrabbedHandler(handler, new IntPtr(5));
            Assert.True(device.StreamGrabber.Start(3));
            Assert.True(Eventually(() => frames == 3));
            Thread.Sleep(100);
            Assert.Equal(3, frames);
            Assert.Equal(5, lastLength);
            // With a native handler attached, ImageGrabbed must not be raised at all.
            Assert.Equal(0, events);
        }
        // Keeps the delegate behind the function pointer alive until the device has been disposed.
        GC.KeepAlive(keep);
    }

    [Fact]
    public void SoftwareTriggerGivesOneFrameEach()
    {
        using (IDevice device = DeviceTests.OpenDevice(0))
        {
            IGrabbedRawData shot;
            Assert.False(device.IsTriggerOn);
            // A software trigger can be executed while trigger mode is off. It must not leave a
            // frame for the grab started later, as the failing wait below shows.
            Assert.True(device.ExecuteSoftwareTrigger());
            Assert.True(device.TriggerSet.Open("Software"));
            Assert.True(device.IsTriggerOn);
            Assert.True(device.StreamGrabber.Start(GrabStrategyEnum.grabStrartegySequential, GrabLoop.ProvidedByUser));
            // In trigger mode, no frame arrives without a trigger.
            Assert.False(device.WaitForFrameTriggerReady(out shot, 100));
            Assert.True(device.ExecuteSoftwareTrigger());
            // One trigger gives exactly one frame, so the next wait times out.
            Assert.True(device.WaitForFrameTriggerReady(out shot, 1000));
            Assert.False(device.WaitForFrameTriggerReady(out shot, 100));
            Assert.True(device.TriggerSet.Close());
            Assert.False(device.IsTriggerOn);
            // Closing the trigger returns the camera to free-running, so a frame arrives without
            // any trigger.
            Assert.True(device.WaitForFrameTriggerReady(out shot, 1000));
        }
    }

    [Fact]
    public void MultiFrameTriggerGivesFrameCountFrames()
    {
        using (IDevice device = DeviceTests.OpenDevice(1))
        {
            IGrabbedRawData shot;
            ITrigger trigger = device.TriggerSet;
            // A frame count of zero and an unknown source are both refused.
            Assert.False(trigger.Open("Software", 0));
            Assert.False(trigger.Open("NoSuchLine"));
            Assert.True(trigger.Open("Software", 3));
            Assert.True(trigger.Start());
            Assert.True(device.StreamGrabber.Start(GrabStrategyEnum.grabStrartegySequential, GrabLoop.ProvidedByUser));
            // One trigger with a frame count of 3 must give three frames and no fourth.
            Assert.True(trigger.ExecuteSoftwareTrigger());
            for (int i = 0; i < 3; i++)
                Assert.True(device.WaitForFrameTriggerReady(out shot, 1000));
            Assert.False(device.WaitForFrameTriggerReady(out shot, 100));
            // With the source switched to the hardware line, executing a software trigger still
            // succeeds but yields no frame.
            Assert.True(trigger.Open("Line1"));
            Assert.True(trigger.ExecuteSoftwareTrigger());
            Assert.False(device.WaitForFrameTriggerReady(out shot, 100));
            // Close turns the trigger off, which the second block checks after the device has been
            // closed and reopened.
            Assert.True(trigger.Close());
        }
        using (IDevice device = DeviceTests.OpenDevice(1))
        {
            Assert.False(device.IsTriggerOn);
        }
    }
}
