/*
 * Lists every camera found, opens the first one, sets its exposure, grabs three frames from the
 * running stream, then takes one frame by software trigger and saves it as PNG. The device stays
 * inside a using block, so it is disposed on every return path, including the early failure
 * returns. Each parameter wrapper is disposed right after use, and the stream grabber is started
 * and stopped around each capture. The exit code is 1 when a camera, a frame or a triggered frame
 * is missing, and 0 otherwise.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Threading;
using ThridLibray;

namespace Example
{
    /// <summary>
    /// The main path of the library: enumerate, open, set a feature, grab, trigger, save, close.
    /// The first argument names the file the triggered frame is saved to (frame.png by default).
    /// </summary>
    internal class Program
    {
        static int Main(string[] args)
        {
            // A relative path is resolved against the process's working directory.
            string path = args.Length > 0 ? args[0] : "frame.png";

            List<IDeviceInfo> devices = Enumerator.EnumerateDevices();
            Console.WriteLine("Found {0} camera(s)", devices.Count);
            foreach (IDeviceInfo info in devices)
            {
                Console.WriteLine("  [{0}] {1} ({2} {3}, serial {4}) key {5}", info.Index, info.Name, info.Vendor, info.Model, info.SerialNumber, info.Key);
            }

            // A null device is allowed in using, which then skips Dispose; the null check below
            // returns 1 in that case.
            using (IDevice device = Enumerator.GetDeviceByIndex(0))
            {
                if (device == null || !device.Open())
                {
                    Console.WriteLine("Could not open the first camera");
                    return 1;
                }
                Console.WriteLine("Opened {0}", device.DeviceKey);

                // The indexer builds a new wrapper on a new node each time, so the using block is
                // what releases this node.
                using (IFloatParameter exposure = device.ParameterCollection[new FloatName("ExposureTime")])
                {
                    // A failed write gives false rather than an exception, and GetValue then shows
                    // the value the camera actually kept.
                    bool set = exposure.SetValue(5000);
                    Console.WriteLine("ExposureTime set to 5000: {0}, now {1}", set, exposure.GetValue());
                }

                int grabbed = 0;
                using (ManualResetEvent enough = new ManualResetEvent(false))
                {
                    EventHandler<GrabbedEventArgs> onImage = (sender, e) =>
                    {
                        // Interlocked keeps the count exact even if two callbacks overlap; frames
                        // after the third still count but print nothing.
                        int count = Interlocked.Increment(ref grabbed);
                        if (count <= 3)
                        {
                            Console.WriteLine("Grabbed frame {0}: {1}x{2} {3}", e.GrabResult.BlockID, e.GrabResult.Width, e.GrabResult.Height, e.GrabResult.PixelFmt);
                        }
                        // Testing for exactly 3 sets the event once, not again for each later
                        // frame.
                        if (count == 3)
                        {
                            enough.Set();
                        }
                    };
                    device.StreamGrabber.ImageGrabbed += onImage;
                    device.StreamGrabber.Start();
                    // WaitOne gives false when 5000 ms pass without the third frame.
                    bool done = enough.WaitOne(5000);
                    device.StreamGrabber.Stop();
                    // Stopping and unsubscribing before the using block disposes enough keeps
                    // later callbacks from calling Set on a disposed event.
                    device.StreamGrabber.ImageGrabbed -= onImage;
                    if (!done)
                    {
                        Console.WriteLine("No frames arrived");
                        return 1;
                    }
                }

                device.TriggerSet.Open("Software");
                // In this mode the frame is pulled by WaitForFrameTriggerReady below, waiting up
                // to 1000 ms after the trigger.
                device.StreamGrabber.Start(GrabStrategyEnum.grabStrartegySequential, GrabLoop.ProvidedByUser);
                device.ExecuteSoftwareTrigger();
                IGrabbedRawData frame;
                if (!device.WaitForFrameTriggerReady(out frame, 1000))
                {
                    Console.WriteLine("No frame after the software trigger");
                    return 1;
                }
                Console.WriteLine("Triggered frame {0}: {1}x{2}", frame.BlockID, frame.Width, frame.Height);
                // The color flag comes from the frame's pixel format, so a mono format yields a
                // grayscale bitmap.
                using (Bitmap bitmap = frame.ToBitmap(ImageBox.IsColor(frame.PixelFmt)))
                {
                    bitmap.Save(path, ImageFormat.Png);
                }
                Console.WriteLine("Saved it to {0}", path);

                // Shutdown runs in order: stop grabbing, leave trigger mode, then close the device
                // and print Close's result.
                device.StreamGrabber.Stop();
                device.TriggerSet.Close();
                Console.WriteLine("Closed: {0}", device.Close());
            }
            return 0;
        }
    }
}
