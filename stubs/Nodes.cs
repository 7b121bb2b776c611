// Stand-in for the camera SDK: feature nodes, each bound to one feature name of a camera and one
// kind. A node of the wrong kind, on an unknown feature, on a camera that is not connected or
// after Dispose fails.
using System;
using System.Collections.Generic;

namespace Dahua.LConv
{
    public class CLC_BoolNode : IDisposable
    {
        private CLC_Camera m_camera;
        private readonly string m_name;

        public CLC_BoolNode(CLC_Camera camera, string name)
        {
            m_camera = camera;
            m_name = name;
        }

        public bool getValue(ref ValueType value) { return m_camera != null && m_camera.Read(m_name, FeatureKind.Bool, ref value); }
        public bool setValue(bool value) { return m_camera != null && m_camera.Write(m_name, FeatureKind.Bool, value); }
        public void Dispose() { m_camera = null; }
    }

    public class CLC_IntNode : IDisposable
    {
        private CLC_Camera m_camera;
        private readonly string m_name;

        public CLC_IntNode(CLC_Camera camera, string name)
        {
            m_camera = camera;
            m_name = name;
        }

        public bool getValue(ref ValueType value) { return m_camera != null && m_camera.Read(m_name, FeatureKind.Int, ref value); }
        public bool getMinVal(ref ValueType value) { return m_camera != null && m_camera.Limit(m_name, FeatureKind.Int, false, ref value); }
        public bool getMaxVal(ref ValueType value) { return m_camera != null && m_camera.Limit(m_name, FeatureKind.Int, true, ref value); }
        public bool setValue(long value) { return m_camera != null && m_camera.Write(m_name, FeatureKind.Int, value); }
        public void Dispose() { m_camera = null; }
    }

    public class CLC_DoubleNode : IDisposable
    {
        private CLC_Camera m_camera;
        private readonly string m_name;

        public CLC_DoubleNode(CLC_Camera camera, string name)
        {
            m_camera = camera;
            m_name = name;
        }

        public bool getValue(ref ValueType value) { return m_camera != null && m_camera.Read(m_name, FeatureKind.Float, ref value); }
        public bool getMinVal(ref ValueType value) { return m_camera != null && m_camera.Limit(m_name, FeatureKind.Float, false, ref value); }
        public bool getMaxVal(ref ValueType value) { return m_camera != null && m_camera.Limit(m_name, FeatureKind.Float, true, ref value); }
        public bool setValue(double value) { return m_camera != null && m_camera.Write(m_name, FeatureKind.Float, value); }
        public void Dispose() { m_camera = null; }
    }

    public class CLC_StringNode : IDisposable
    {
        private CLC_Camera m_camera;
        private readonly string m_name;

        public CLC_StringNode(CLC_Camera camera, string name)
        {
            m_camera = camera;
            m_name = name;
        }

        public bool getValue(out string value)
        {
            object v = null;
            bool ret = m_camera != null && m_camera.Read(m_name, FeatureKind.String, out v);
            value = ret ? (string)v : string.Empty;
            return ret;
        }

        public bool setValue(string value) { return m_camera != null && m_camera.Write(m_name, FeatureKind.String, value); }
        public void Dispose() { m_camera = null; }
    }

    public class CLC_EnumNode : IDisposable
    {
        private CLC_Camera m_camera;
        private readonly string m_name;

        public CLC_EnumNode(CLC_Camera camera, string name)
        {
            m_camera = camera;
            m_name = name;
        }

        public bool getValue(out string value)
        {
            object v = null;
            bool ret = m_camera != null && m_camera.Read(m_name, FeatureKind.Enum, out v);
            value = ret ? (string)v : string.Empty;
            return ret;
        }

        public bool setValue(string value) { return m_camera != null && m_camera.Write(m_name, FeatureKind.Enum, value); }

        public bool getEntries(out List<string> entries)
        {
            string[] symbols = m_camera == null ? null : m_camera.Entries(m_name);
            entries = symbols == null ? new List<string>() : new List<string>(symbols);
            return symbols != null;
        }

        public void Dispose() { m_camera = null; }
    }

    public class CLC_CmdNode : IDisposable
    {
        private CLC_Camera m_camera;
        private readonly string m_name;

        public CLC_CmdNode(CLC_Camera camera, string name)
        {
            m_camera = camera;
            m_name = name;
        }

        public bool execute() { return m_camera != null && m_camera.Execute(m_name); }

        // Commands of the simulated camera run to their end inside execute.
        public bool isDone(out bool done)
        {
            object v;
            done = true;
            return m_camera != null && m_camera.Read(m_name, FeatureKind.Command, out v);
        }

        public void Dispose() { m_camera = null; }
    }
}
