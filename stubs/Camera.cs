// Stand-in for the camera SDK: discovery, camera handles, GigE addresses and connection events
// over the simulated cameras of SimCamera.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;

namespace Dahua.LConv
{
    public enum InterfaceType
    {
        typeIfGigE = 1,
    }

    public enum CameraAccessPermission
    {
        Control = 2,
    }

    public enum EVType
    {
        evLostConnect = 0,
    }

    public struct SConnectArg
    {
        public EVType m_event;
    }

    public delegate void ConnectArgDelegate(SConnectArg arg);

    public static class EnvironmentPath
    {
        // The stand-in's native parts lie beside the assembly, so there is no path to set.
        public static void SetEnvironmentPathByPlatform()
        {
        }
    }

    public class CLC_CSystem
    {
        public bool discovery(ref List<CLC_Camera> cameras, InterfaceType type)
        {
            foreach (SimCamera sim in SimCamera.All)
                cameras.Add(new CLC_Camera(sim));
            return true;
        }
    }

    public class CLC_Camera : IDisposable
    {
        internal readonly SimCamera Sim;

        internal CLC_Camera(SimCamera sim)
        {
            Sim = sim;
        }

        public string getKey() { return Sim.Key; }
        public string getName() { return Sim.Model + "-" + Sim.Serial; }
        public string getVendor() { return "Simulated"; }
        public string getModel() { return Sim.Model; }
        public string getVersion() { return "1.0.0"; }
        public string getSerialNumber() { return Sim.Serial; }
        public int getType() { return (int)InterfaceType.typeIfGigE; }

        internal bool IsConnected { get { return Sim.Controller == this; } }

        // One handle at a time holds control of a camera.
        public bool connect(CameraAccessPermission permission)
        {
            lock (Sim)
            {
                if (Sim.Controller != null && Sim.Controller != this)
                    return false;
                Sim.Controller = this;
                return true;
            }
        }

        public bool disconnect()
        {
            List<CLC_StreamSource> streams;
            lock (Sim)
            {
                if (!IsConnected)
                    return true;
                Sim.Controller = null;
                streams = new List<CLC_StreamSource>(Sim.Streams);
            }
            foreach (CLC_StreamSource stream in streams)
                stream.stopGrabbing();
            return true;
        }

        public int readUserPrivateData(IntPtr buffer, int size)
        {
            lock (Sim)
            {
                if (!IsConnected)
                    return -1;
                int count = Math.Min(size, Sim.PrivateData.Length);
                Marshal.Copy(Sim.PrivateData, 0, buffer, count);
                return count;
            }
        }

        // Feature access for the nodes: fails on a camera this handle does not control.
        internal bool Read(string name, FeatureKind kind, out object value)
        {
            lock (Sim)
            {
                value = null;
                return IsConnected && Sim.Read(name, kind, out value);
            }
        }

        internal bool Read(string name, FeatureKind kind, ref ValueType value)
        {
            object v;
            if (!Read(name, kind, out v))
                return false;
            value = (ValueType)v;
            return true;
        }

        // The lower or upper limit of an integer or float feature, boxed as its kind.
        internal bool Limit(string name, FeatureKind kind, bool upper, ref ValueType value)
        {
            double min, max;
            lock (Sim)
            {
                if (!IsConnected || !Sim.Range(name, kind, out min, out max))
                    return false;
            }
            double limit = upper ? max : min;
            value = kind == FeatureKind.Int ? (ValueType)(long)limit : limit;
            return true;
        }

        internal string[] Entries(string name)
        {
            lock (Sim)
            {
                return IsConnected ? Sim.Entries(name) : null;
            }
        }

        internal bool Write(string name, FeatureKind kind, object value)
        {
            lock (Sim)
            {
                return IsConnected && Sim.Write(name, kind, value);
            }
        }

        internal bool Execute(string name)
        {
            lock (Sim)
            {
                return IsConnected && Sim.Execute(name);
            }
        }

        public void Dispose()
        {
            disconnect();
        }
    }

    public class CLC_GigECamera : IDisposable
    {
        private readonly SimCamera m_sim;

        public CLC_GigECamera(CLC_Camera camera)
        {
            m_sim = camera.Sim;
        }

        public string getIpAddress() { return m_sim.Ip; }
        public string getMacAddress() { return m_sim.Mac; }
        public string getSubnetMask() { return m_sim.Mask; }
        public string getGateway() { return m_sim.Gateway; }

        // A connected camera loses its connection when its address changes.
        public bool forceIpAddress(string ip, string mask, string gateway)
        {
            if (!IsIPv4(ip) || !IsIPv4(mask) || !IsIPv4(gateway))
                return false;
            lock (m_sim)
            {
                m_sim.Ip = ip;
                m_sim.Mask = mask;
                m_sim.Gateway = gateway;
            }
            m_sim.LoseConnection();
            return true;
        }

        private static bool IsIPv4(string text)
        {
            IPAddress address;
            return text != null && text.Split('.').Length == 4 && IPAddress.TryParse(text, out address)
                && address.AddressFamily == AddressFamily.InterNetwork;
        }

        public void Dispose()
        {
        }
    }

    // The host's network interface that reaches the camera.
    public class CLC_GigEInterface : IDisposable
    {
        private readonly SimCamera m_sim;

        public CLC_GigEInterface(CLC_Camera camera)
        {
            m_sim = camera.Sim;
        }

        public string getIpAddress() { return "127.0.1.1"; }
        public string getMacAddress() { return "02:00:00:00:01:0" + SimCamera.All.IndexOf(m_sim); }
        public string getSubnetMask() { return "255.255.255.0"; }
        public string getGateway() { return "0.0.0.0"; }

        public void Dispose()
        {
        }
    }

    public class CLC_EventSubscribe : IDisposable
    {
        private readonly SimCamera m_sim;
        private readonly List<ConnectArgDelegate> m_handlers = new List<ConnectArgDelegate>();

        public CLC_EventSubscribe(CLC_Camera camera)
        {
            m_sim = camera.Sim;
        }

        public bool subscribeConnectArgs(ConnectArgDelegate handler)
        {
            lock (m_sim)
            {
                m_handlers.Add(handler);
                m_sim.ConnectHandlers.Add(handler);
                return true;
            }
        }

        public bool unsubscribeConnectArgs(ConnectArgDelegate handler)
        {
            lock (m_sim)
            {
                m_handlers.Remove(handler);
                return m_sim.ConnectHandlers.Remove(handler);
            }
        }

        public void Dispose()
        {
            lock (m_sim)
            {
                foreach (ConnectArgDelegate handler in m_handlers)
                    m_sim.ConnectHandlers.Remove(handler);
                m_handlers.Clear();
            }
        }
    }
}
