/*
 * Checks frame grabbing, bitmap conversion, window display, RGB decoding, the unmanaged memory
 * helpers and the zoom region against cameras opened by index through DeviceTests.OpenDevice. Grab
 * is the shared entry point: it opens a device, optionally switches its pixel format, takes one
 * frame and puts the format back to BayerRG8. The tests then inspect that frame through its
 * managed Image array, its Raw pointer, ToBitmap, Show and RGBFactory. Read copies unmanaged bytes
 * into a managed array so buffers can be compared with Assert.Equal.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using ThridLibray;
using Xunit;

// Frames to bitmaps, window output, RGB decoding and the memory helpers.
public class ImageTests
{
    /// <summary>
    /// Starts a sequential grab with a user-driven loop and waits up to 1000 ms for one frame. The
    /// returned frame is used after the using block has disposed the device.
    /// </summary>
    static IGrabbedRawData Grab(int idx, string pixelFormat = null)
    {
        using (IDevice device = DeviceTests.OpenDevice(idx))
        {
            IGrabbedRawData shot;
            if (pixelFormat != null)
                Assert.True(device.ParameterCollection[new EnumName("PixelFormat")].SetValue(pixelFormat));
            device.StreamGrabber.Start(GrabStrategyEnum.grabStrartegySequential, GrabLoop.ProvidedByUser);
            Assert.True(device.WaitForFrameTriggerReady(out shot, 1000));
            // Put the format back to BayerRG8 so later Grab(1) calls without a format, and
            // ParameterTests, see a Bayer frame again.
            if (pixelFormat != null)
                device.ParameterCollection[new EnumName("PixelFormat")].SetValue("BayerRG8");
            return shot;
        }
    }

    /// <summary>
    /// Copies len bytes from p into a new array; p must point to at least len readable bytes.
    /// </summary>
    static byte[] Read(IntPtr p, int len)
    {
        byte[] bytes = new byte[len];
        Marshal.Copy(p, bytes, 0, len);
        return bytes;
    }

    [Fact]
    public void MonoFrameBitmapHasTheFramesGrayValues()
    {
        IGrabbedRawData shot = Grab(0);
        foreach (bool color in new[] { false, true })
        {
            Bitmap bitmap = shot.ToBitmap(color);
            Assert.Equal(shot.Width, bitmap.Width);
            Assert.Equal(shot.Height, bitmap.Height);
            // Checks three pixels, including both corners, against the row-major gray byte; on a
            // 320-wide frame, (10,20) reads Image[20*320+10] = Image[6410].
            foreach (Point p in new[] { new Point(0, 0), new Point(10, 20), new Point(shot.Width - 1, shot.Height - 1) })
            {
                byte gray = shot.Image[p.Y * shot.Width + p.X];
                // Both sides go through FromArgb so that only the ARGB values are compared.
                Assert.Equal(Color.FromArgb(gray, gray, gray), Color.FromArgb(bitmap.GetPixel(p.X, p.Y).ToArgb()));
            }
        }
        // Raw must point to the same bytes as Image over ImageSize.
        Assert.Equal(shot.Image, Read(shot.Raw, shot.ImageSize));
    }

    [Fact]
    public void ColorFrameBitmapIsInColor()
    {
        Bitmap bayer = Grab(1).ToBitmap(true);
        Assert.Equal(new Size(320, 240), bayer.Size);
        Color corner = bayer.GetPixel(300, 10);
        // At (300,10) the colour bitmap must be clearly red: R must exceed both G and B by more
        // than 100, whereas the gray bitmap below must have three equal channels.
        Assert.True(corner.R > corner.G + 100 && corner.R > corner.B + 100);
        Color gray = Grab(1).ToBitmap(false).GetPixel(300, 10);
        Assert.True(gray.R == gray.G && gray.G == gray.B);

        IGrabbedRawData rgb = Grab(1, "RGB8");
        Assert.Equal(GvspPixelFormatType.gvspPixelRGB8, rgb.PixelFmt);
        Bitmap bitmap = rgb.ToBitmap(true);
        foreach (Point p in new[] { new Point(40, 200), new Point(300, 10), new Point(160, 120) })
        {
            // Each RGB8 pixel is three bytes; (160,120) on a 320-wide frame starts at
            // (120*320+160)*3 = 115680.
            int i = (p.Y * rgb.Width + p.X) * 3;
            Color c = bitmap.GetPixel(p.X, p.Y);
            Assert.InRange(c.R - rgb.Image[i], -6, 6);
            Assert.InRange(c.G - rgb.Image[i + 1], -6, 6);
            Assert.InRange(c.B - rgb.Image[i + 2], -6, 6);
        }
    }

    [Fact]
    public void ClonesAreDeepCopiesMarkedAsClones()
    {
        IGrabbedRawData shot = Grab(0);
        IGrabbedRawData copy = shot.Clone();
        Assert.Equal(shot.Image, copy.Image);
        // Byte increment wraps 255 to 0, so the copy differs from the original either way, which
        // proves the arrays are not shared.
        copy.Image[0]++;
        Assert.NotEqual(shot.Image[0], copy.Image[0]);
        Assert.Equal(shot.BlockID, copy.BlockID);

        IGrabbedEventArg original = null, clone = null;
        using (IDevice device = DeviceTests.OpenDevice(0))
        using (var got = new System.Threading.ManualResetEvent(false))
        {
            device.StreamGrabber.ImageGrabbed += (s, e) =>
            {
                // Only the first frame is kept; later events return at once so original and clone
                // stay a matched pair.
                if (clone != null)
                    return;
                original = e;
                clone = e.Clone();
                got.Set();
            };
            device.GrabUsingGrabLoopThread();
            // Fails if no frame arrives within 2 seconds.
            Assert.True(got.WaitOne(2000));
        }
        Assert.False(original.IsClone);
        Assert.True(clone.IsClone);
        Assert.Equal(320 * 240, clone.GrabResult.Image.Length);
    }

    [Fact]
    public void ShowsFramesAndRotatesOnlyMono8()
    {
        IGrabbedRawData mono = Grab(0);
        IGrabbedRawData bayer = Grab(1);
        IntPtr window = new IntPtr(0x1234);
        mono.Show(window);
        // Mono8 frames accept any rotation angle, whole or fractional; the Bayer frame only throws
        // once an angle is given.
        mono.Show(window, 90);
        mono.Show(window, 33.5f);
        bayer.Show(window);
        ImageBox.RenderPixel(window, bayer.Image, bayer.PixelFmt, bayer.Width, bayer.Height);
        Assert.False(ImageBox.IsColor(mono.PixelFmt));
        Assert.True(ImageBox.IsColor(bayer.PixelFmt));
        Assert.Throws<NotSupportedException>(() => bayer.Show(window, 90));
    }

    [Fact]
    public void DecodesRawFramesToRgb()
    {
        IGrabbedRawData rgb = Grab(1, "RGB8");
        // The flag picks three bytes per pixel when true and one when false.
        int len = RGBFactory.EncodeLen(rgb.Width, rgb.Height, true);
        Assert.Equal(rgb.Width * rgb.Height * 3, len);
        Assert.Equal(rgb.Width * rgb.Height, RGBFactory.EncodeLen(rgb.Width, rgb.Height, false));
        IntPtr byEnum = Marshal.AllocHGlobal(len), byName = Marshal.AllocHGlobal(len);
        try
        {
            RGBFactory.ToRGB(rgb.Image, rgb.Width, rgb.Height, true, GvspPixelFormatType.gvspPixelRGB8, byEnum, len);
            // The pixel-format-name overload reads from the Raw pointer and ImageSize rather than
            // from the managed array, but it must write the same bytes as the enum overload.
            RGBFactory.ToRGB(rgb.Raw, rgb.ImageSize, rgb.Width, rgb.Height, true, "RGB8", byName, len);
            byte[] bytes = Read(byEnum, len);
            Assert.Equal(bytes, Read(byName, len));
            // Pixel 1 comes out with its channels in reverse order: input bytes 3,4,5 appear as
            // output bytes 5,4,3.
            Assert.Equal(new[] { rgb.Image[5], rgb.Image[4], rgb.Image[3] }, new[] { bytes[3], bytes[4], bytes[5] });

            IGrabbedRawData bayer = Grab(1);
            RGBFactory.ToRGB(bayer.Image, bayer.Width, bayer.Height, true, GvspPixelFormatType.gvspPixelBayRG8, byEnum, len);
            RGBFactory.ToRGB(bayer.Image, bayer.Width, bayer.Height, true, "BayerRG8", byName, len);
            Assert.Equal(Read(byEnum, len), Read(byName, len));

            // Fills the buffer with 0xAB so the next three calls can be shown to write nothing: an
            // unknown name, Mono16 and an empty input array.
            Memory.Memset(byName, 0xAB, len);
            RGBFactory.ToRGB(bayer.Image, bayer.Width, bayer.Height, true, "NoSuchFormat", byName, len);
            RGBFactory.ToRGB(bayer.Image, bayer.Width, bayer.Height, true, GvspPixelFormatType.gvspPixelMono16, byName, len);
            RGBFactory.ToRGB(new byte[0], bayer.Width, bayer.Height, true, "BayerRG8", byName, len);
            Assert.All(Read(byName, len), b => Assert.Equal(0xAB, b));

            IGrabbedRawData mono = Grab(0);
            // With the flag false a Mono8 frame is copied unchanged, one byte per pixel.
            RGBFactory.ToRGB(mono.Image, mono.Width, mono.Height, false, "Mono8", byName, len);
            Assert.Equal(mono.Image, Read(byName, mono.ImageSize));
        }
        finally
        {
            Marshal.FreeHGlobal(byEnum);
            Marshal.FreeHGlobal(byName);
        }
    }

    [Fact]
    public void MemoryHelpersChangeOnlyTheirBytes()
    {
        IntPtr a = Marshal.AllocHGlobal(8), b = Marshal.AllocHGlobal(8);
        try
        {
            Marshal.Copy(new byte[] { 1, 2, 3, 4, 5, 6, 7, 8 }, 0, a, 8);
            Memory.Memset(b, 9, 8);
            // Memcpy takes the destination first; only the first four bytes of b change.
            Memory.Memcpy(b, a, 4);
            Assert.Equal(new byte[] { 1, 2, 3, 4, 9, 9, 9, 9 }, Read(b, 8));
            Memory.Memset(b + 1, 0x7F, 2);
            Assert.Equal(new byte[] { 1, 0x7F, 0x7F, 4, 9, 9, 9, 9 }, Read(b, 8));
            Memory.ZeroMemory(b + 2, 4);
            Assert.Equal(new byte[] { 1, 0x7F, 0, 0, 0, 0, 9, 9 }, Read(b, 8));
        }
        finally
        {
            Marshal.FreeHGlobal(a);
            Marshal.FreeHGlobal(b);
        }
    }

    [Fact]
    public void ZoomedRegionStaysInsideTheImageAndResetStartsTheLimitsOver()
    {
        Type type = typeof(Catcher).Assembly.GetType("ThridLibray.GrabImageDisplay.ImageZoom");
        // Only public methods of the internal ImageZoom type are found, and CreateInstance is told
        // to allow a non-public constructor.
        Func<object, string, object[], object> call = (zoom, name, args) => type.GetMethod(name).Invoke(zoom, args);
        Func<int, int, object> init = (w, h) =>
        {
            object zoom = Activator.CreateInstance(type, true);
            call(zoom, "InitImageGrabRect", new object[] { w, h, 400, 200 });
            return zoom;
        };
        object[] center = { new Point(200, 100) };

        object z = init(1000, 500);
        using (Bitmap image = new Bitmap(1000, 500))
        {
            for (int i = 0; i < 8; i++)
                call(z, "ZoomIn", center);
            call(z, "Reset", new object[0]);
            call(z, "ZoomIn", center);
            // After eight ZoomIn steps, Reset followed by one ZoomIn gives 800x400, which is
            // 1000x500 scaled by 0.8.
            Assert.Equal(new Size(800, 400), ((Bitmap)call(z, "ReduceImage", new object[] { image })).Size);

            z = init(1000, 500);
            for (int i = 0; i < 3; i++)
                call(z, "ZoomIn", center);
            call(z, "Offset", new object[] { -1000, -1000 });
            call(z, "ZoomOut", new object[] { new Point(0, 0) });
            // Three zoom-ins, an offset far past the top-left and one zoom-out at (0,0) must still
            // give a region inside the 1000x500 image.
            Assert.Equal(new Size(640, 321), ((Bitmap)call(z, "ReduceImage", new object[] { image })).Size);
        }
        using (Bitmap tall = new Bitmap(1000, 900))
        {
            z = init(1000, 900);
            call(z, "ZoomIn", center);
            // One ZoomIn on a 1000x900 image shrinks the height to 720 (900*0.8), while the width
            // stays at the full 1000.
            Assert.Equal(new Size(1000, 720), ((Bitmap)call(z, "ReduceImage", new object[] { tall })).Size);
        }
    }
}
