// Stand-in for the camera SDK: one simulated GigE camera held in memory, with its features,
// user sets, connection and streams. Every member of the stand-in locks on the camera it touches.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

namespace Dahua.LConv
{
    internal enum FeatureKind { Bool, Int, Float, Enum, String, Command }

    internal class SimFeature
    {
        public FeatureKind Kind;
        public object Value;
        public double Min;
        public double Max;
        public string[] Entries;
    }

    internal class SimCamera
    {
        public static readonly List<SimCamera> All = new List<SimCamera>
        {
            new SimCamera("MonoCam", "SN0001", false, "127.0.1.10", "00:1c:27:00:00:01", new byte[] { 0x4d, 0x31, 0x00, 0x7f }),
            new SimCamera("ColorCam", "SN0002", true, "127.0.1.11", "00:1c:27:00:00:02", new byte[] { 0x43, 0x32, 0xff }),
        };

        public readonly string Model, Serial;
        public readonly bool Color;
        public string Ip, Mask = "255.255.255.0", Gateway = "127.0.1.1";
        public readonly string Mac;
        public readonly byte[] PrivateData;
        public CLC_Camera Controller;
        public readonly List<ConnectArgDelegate> ConnectHandlers = new List<ConnectArgDelegate>();
        public readonly List<CLC_StreamSource> Streams = new List<CLC_StreamSource>();
        private readonly Dictionary<string, SimFeature> m_features = new Dictionary<string, SimFeature>();
        private readonly Dictionary<string, Dictionary<string, object>> m_userSets = new Dictionary<string, Dictionary<string, object>>();

        private SimCamera(string model, string serial, bool color, string ip, string mac, byte[] privateData)
        {
            Model = model;
            Serial = serial;
            Color = color;
            Ip = ip;
            Mac = mac;
            PrivateData = privateData;
            Add("Width", FeatureKind.Int, 320L, 8, 1280);
            Add("Height", FeatureKind.Int, 240L, 8, 960);
            Add("PixelFormat", FeatureKind.Enum, color ? "BayerRG8" : "Mono8", 0, 0, color ? new[] { "BayerRG8", "RGB8" } : new[] { "Mono8" });
            Add("ExposureTime", FeatureKind.Float, 10000.0, 20, 1000000);
            Add("ReverseX", FeatureKind.Bool, false);
            Add("DeviceUserID", FeatureKind.String, "");
            Add("TriggerSelector", FeatureKind.Enum, "FrameStart", 0, 0, "FrameStart", "AcquisitionStart");
            Add("TriggerMode.FrameStart", FeatureKind.Enum, "Off", 0, 0, "Off", "On");
            Add("TriggerMode.AcquisitionStart", FeatureKind.Enum, "Off", 0, 0, "Off", "On");
            Add("TriggerSource", FeatureKind.Enum, "Software", 0, 0, "Software", "Line1");
            Add("TriggerSoftware", FeatureKind.Command, null);
            Add("AcquisitionMode", FeatureKind.Enum, "Continuous", 0, 0, "Continuous", "SingleFrame", "MultiFrame");
            Add("AcquisitionFrameCount", FeatureKind.Int, 1L, 1, 255);
            Add("AcquisitionStart", FeatureKind.Command, null);
            Add("UserSetSelector", FeatureKind.Enum, "Default", 0, 0, "Default", "UserSet1", "UserSet2");
            Add("UserSetLoad", FeatureKind.Command, null);
            Add("UserSetSave", FeatureKind.Command, null);
            foreach (string set in m_features["UserSetSelector"].Entries)
                m_userSets[set] = Snapshot();
        }

        public string Key { get { return Model + ":" + Serial; } }

        private void Add(string name, FeatureKind kind, object value, double min = 0, double max = 0, params string[] entries)
        {
            m_features[name] = new SimFeature { Kind = kind, Value = value, Min = min, Max = max, Entries = entries };
        }

        // TriggerMode holds one value for each TriggerSelector entry.
        private SimFeature Find(string name, FeatureKind kind)
        {
            if (name == "TriggerMode")
                name += "." + m_features["TriggerSelector"].Value;
            SimFeature feature;
            if (name == null || !m_features.TryGetValue(name, out feature) || feature.Kind != kind)
                return null;
            return feature;
        }

        public bool Read(string name, FeatureKind kind, out object value)
        {
            SimFeature feature = Find(name, kind);
            value = feature == null ? null : feature.Value;
            return feature != null;
        }

        public bool Range(string name, FeatureKind kind, out double min, out double max)
        {
            SimFeature feature = Find(name, kind);
            min = feature == null ? 0 : feature.Min;
            max = feature == null ? 0 : feature.Max;
            return feature != null && (kind == FeatureKind.Int || kind == FeatureKind.Float);
        }

        public string[] Entries(string name)
        {
            SimFeature feature = Find(name, FeatureKind.Enum);
            return feature == null ? null : (string[])feature.Entries.Clone();
        }

        public bool Write(string name, FeatureKind kind, object value)
        {
            SimFeature feature = Find(name, kind);
            if (feature == null || kind == FeatureKind.Command || value == null)
                return false;
            if (kind == FeatureKind.Int || kind == FeatureKind.Float)
            {
                double v = Convert.ToDouble(value);
                if (v < feature.Min || v > feature.Max)
                    return false;
            }
            if (kind == FeatureKind.Enum && Array.IndexOf(feature.Entries, value) < 0)
                return false;
            feature.Value = value;
            return true;
        }

        public bool Execute(string name)
        {
            if (Find(name, FeatureKind.Command) == null)
                return false;
            string set = (string)m_features["UserSetSelector"].Value;
            switch (name)
            {
                case "TriggerSoftware":
                    int frames = 0;
                    if ((string)m_features["TriggerSource"].Value == "Software")
                    {
                        if ((string)m_features["TriggerMode.FrameStart"].Value == "On")
                            frames = 1;
                        else if ((string)m_features["TriggerMode.AcquisitionStart"].Value == "On")
                            frames = (int)(long)m_features["AcquisitionFrameCount"].Value;
                    }
                    foreach (CLC_StreamSource stream in Streams)
                        stream.AddTriggeredFrames(frames);
                    Monitor.PulseAll(this);
                    return true;
                case "UserSetSave":
                    if (set == "Default")
                        return false;
                    m_userSets[set] = Snapshot();
                    return true;
                case "UserSetLoad":
                    foreach (KeyValuePair<string, object> pair in m_userSets[set])
                        m_features[pair.Key].Value = pair.Value;
                    return true;
            }
            return true;
        }

        private Dictionary<string, object> Snapshot()
        {
            Dictionary<string, object> values = new Dictionary<string, object>();
            foreach (KeyValuePair<string, SimFeature> pair in m_features)
                if (pair.Value.Kind != FeatureKind.Command && !pair.Key.StartsWith("UserSet"))
                    values[pair.Key] = pair.Value.Value;
            return values;
        }

        // True when a TriggerMode is On: frames then come only from software triggers, and none
        // while TriggerSource is a hardware line.
        public bool Triggered
        {
            get
            {
                return (string)m_features["TriggerMode.FrameStart"].Value == "On"
                    || (string)m_features["TriggerMode.AcquisitionStart"].Value == "On";
            }
        }

        // A frame of the current Width, Height and PixelFormat; pixel values follow from the
        // position and the block id.
        public CLC_Frame MakeFrame(ulong blockId)
        {
            int width = (int)(long)m_features["Width"].Value;
            int height = (int)(long)m_features["Height"].Value;
            string format = (string)m_features["PixelFormat"].Value;
            int channels = format == "RGB8" ? 3 : 1;
            byte[] pixels = new byte[width * height * channels];
            for (int y = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++)
                {
                    int i = (y * width + x) * channels;
                    byte r = (byte)(x * 255 / width), g = (byte)(y * 255 / height), b = (byte)(blockId * 16);
                    if (format == "Mono8")
                        pixels[i] = (byte)(x + 2 * y + (long)blockId);
                    else if (format == "RGB8")
                    {
                        pixels[i] = r;
                        pixels[i + 1] = g;
                        pixels[i + 2] = b;
                    }
                    else // BayerRG8: R G on even rows, G B on odd rows
                        pixels[i] = (y % 2 == 0) ? (x % 2 == 0 ? r : g) : (x % 2 == 0 ? g : b);
                }
            }
            uint type = format == "Mono8" ? 0x01080001u : format == "RGB8" ? 0x02180014u : 0x01080009u;
            IntPtr data = Marshal.AllocHGlobal(pixels.Length);
            Marshal.Copy(pixels, 0, data, pixels.Length);
            return new CLC_Frame(data, (uint)pixels.Length, (uint)width, (uint)height, type, blockId);
        }

        // Drops the controlling connection: its streams stop, and subscribers hear of the loss.
        public void LoseConnection()
        {
            List<ConnectArgDelegate> handlers;
            List<CLC_StreamSource> streams;
            lock (this)
            {
                if (Controller == null)
                    return;
                Controller = null;
                handlers = new List<ConnectArgDelegate>(ConnectHandlers);
                streams = new List<CLC_StreamSource>(Streams);
            }
            foreach (CLC_StreamSource stream in streams)
                stream.stopGrabbing();
            SConnectArg arg = new SConnectArg();
            arg.m_event = EVType.evLostConnect;
            foreach (ConnectArgDelegate handler in handlers)
                handler(arg);
        }
    }
}
