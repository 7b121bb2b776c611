/*
 * Discovers GigE cameras through the SDK system object and keeps two parallel caches: the raw
 * camera handles and the DeviceInfo records built from them. Each Enumerate call clears and
 * refills both caches. Every other method reads that cached state, so an enumeration must run
 * before devices can be looked up by index, key or IP, or queried and re-addressed over GigE.
 * Lookups return new Device wrappers around the cached camera handles. Exceptions are passed to
 * Catcher.Show, and the methods then return null, false or an empty result.
 */
using Dahua.LConv;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace ThridLibray
{
    [ClassInterface(ClassInterfaceType.None)]
    internal class EnumeratorEx : IEnumerator
    {
        /// <summary>
        /// Camera handles from the last discovery, in discovery order; positions here are the
        /// indexes that GetDeviceByIndex and the Gige* methods take.
        /// </summary>
        private List<CLC_Camera> m_DeviceList = new List<CLC_Camera>();
        /// <summary>
        /// DeviceInfo records from the last enumeration, searched by getDeviceInfoByKey; both
        /// Enumerate methods fill it alongside m_DeviceList.
        /// </summary>
        private List<IDeviceInfo> m_DeviceInfoList = new List<IDeviceInfo>();

        /// <summary>
        /// Sets the environment path first, so the SDK libraries load before any discovery.
        /// </summary>
        public EnumeratorEx()
        {
            EnvironmentPath.SetEnvironmentPathByPlatform();
        }


        /// <summary>
        /// Returns a new list on each call; if discovery fails, finds nothing or throws, the list
        /// comes back empty while the caches stay cleared.
        /// </summary>
        public virtual List<IDeviceInfo> EnumerateDevicesList()
        {
            List<IDeviceInfo> devices = new List<IDeviceInfo>();
            try
            {
                // Both caches are cleared first so handles from a previous scan cannot be reached
                // by index after a rescan.
                m_DeviceList.Clear();
                m_DeviceInfoList.Clear();

                CLC_CSystem clSystem = new CLC_CSystem();
                // Only the GigE interface type is searched.
                if (clSystem.discovery(ref m_DeviceList, InterfaceType.typeIfGigE) &&
                    m_DeviceList.Count > 0)
                {
                    DeviceInfo devInfo;

                    foreach (CLC_Camera camera in m_DeviceList)
                    {
                        devInfo = new DeviceInfo();

                        devInfo.Name = camera.getName();
                        devInfo.Key = camera.getKey();
                        devInfo.Vendor = camera.getVendor();
                        devInfo.Model = camera.getModel();
                        devInfo.Version = camera.getVersion();
                        devInfo.SerialNumber = camera.getSerialNumber();
                        devInfo.DeviceType = camera.getType();
                        // Index is the camera's position in m_DeviceList, e.g. the third camera
                        // found gets 2, which is the idx the Gige* methods expect.
                        devInfo.Index = m_DeviceList.IndexOf(camera);

                        devices.Add(devInfo);
                        // The same DeviceInfo object goes into both the returned list and the
                        // cache.
                        m_DeviceInfoList.Add(devInfo);
                    }
                }
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }

            return devices;
        }


        /// <summary>
        /// Array form of EnumerateDevicesList; unlike that method it returns null rather than an
        /// empty result when nothing is found or an exception occurs.
        /// </summary>
        public virtual IDeviceInfo[] EnumerateDevicesArray()
        {
            IDeviceInfo[] devInfo = null;
            try
            {
                m_DeviceList.Clear();
                m_DeviceInfoList.Clear();

                CLC_CSystem clSystem = new CLC_CSystem();

                if (clSystem.discovery(ref m_DeviceList, InterfaceType.typeIfGigE) && m_DeviceList.Count > 0)
                {
                    devInfo = new DeviceInfo[m_DeviceList.Count];

                    int idx;
                    foreach (CLC_Camera camera in m_DeviceList)
                    {
                        idx = m_DeviceList.IndexOf(camera);
                        devInfo[idx] = new DeviceInfo();

                        devInfo[idx].Name = camera.getName();
                        devInfo[idx].Key = camera.getKey();
                        devInfo[idx].Vendor = camera.getVendor();
                        devInfo[idx].Model = camera.getModel();
                        devInfo[idx].Version = camera.getVersion();
                        devInfo[idx].SerialNumber = camera.getSerialNumber();
                        devInfo[idx].DeviceType = camera.getType();
                        devInfo[idx].Index = idx;

                        m_DeviceInfoList.Add(devInfo[idx]);
                    }
                }
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }

            return devInfo;
        }

        /// <summary>
        /// Linear scan with ordinal string equality; the loop does not stop on a match, so if
        /// several entries share a key the last one is returned, and null means no match or no
        /// prior enumeration.
        /// </summary>
        public virtual IDeviceInfo getDeviceInfoByKey(string strKey)
        {
            IDeviceInfo info = null;

            for (int i = 0; i < m_DeviceInfoList.Count; i++)
            {
                if (strKey == m_DeviceInfoList.ElementAt(i).Key)
                {
                    info = m_DeviceInfoList.ElementAt(i);
                }
            }

            return info;
        }


        /// <summary>
        /// An idx outside 0..Count-1 yields null rather than throwing; a new Device wraps the
        /// cached handle on every call.
        /// </summary>
        public IDevice GetDeviceByIndex(int idx)
        {
            Device device = null;

            if (idx >= 0 && idx < m_DeviceList.Count)
            {
                device = new Device(m_DeviceList.ElementAt(idx));
            }

            return device;
        }

        public IDevice GetDeviceByKey(string key)
        {
            Device device = null;
            foreach (CLC_Camera camera in m_DeviceList)
            {
                // string.CompareTo is a culture-sensitive comparison, unlike the == used in
                // getDeviceInfoByKey; a null key never matches.
                if (camera.getKey().CompareTo(key) == 0)
                {
                    device = new Device(camera);
                    break;
                }
            }

            return device;
        }


        public IDevice GetDeviceByGigeIP(string ip)
        {
            Device device = null;

            try
            {
                foreach (CLC_Camera camera in m_DeviceList)
                {
                    // Each camera is wrapped in a temporary GigE view that is disposed when the
                    // using block ends, including on the break out of it.
                    using (CLC_GigECamera gigecamera = new CLC_GigECamera(camera))
                    {
                        if (gigecamera.getIpAddress().CompareTo(ip) == 0)
                        {
                            device = new Device(camera);
                            break;
                        }
                    }

                    if (null != device)
                    {
                        break;
                    }
                }
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }

            return device;
        }

        public bool GigeInterfaceInfo(int idx, out string macAddress, out string ipAddress, out string subnetMask, out string defaultGateway)
        {
            // Outputs are set to empty strings up front so callers get defined values when false
            // is returned.
            macAddress = string.Empty;
            ipAddress = string.Empty;
            subnetMask = string.Empty;
            defaultGateway = string.Empty;

            bool ret = false;

            try
            {
                if (idx < m_DeviceList.Count)
                {
                    // Reads the addresses through a CLC_GigEInterface built from the cached
                    // camera, whereas GigeCameraNetInfo reads them through a CLC_GigECamera.
                    using (CLC_GigEInterface ifs = new CLC_GigEInterface(m_DeviceList.ElementAt(idx)))
                    {
                        macAddress = ifs.getMacAddress();
                        ipAddress = ifs.getIpAddress();

                        subnetMask = ifs.getSubnetMask();
                        defaultGateway = ifs.getGateway();
                    }

                    // True only after all four reads have completed without throwing.
                    ret = true;
                }
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }

            return ret;

        }

        public bool GigeCameraNetInfo(int idx, out string macAddress, out string ipAddress, out string subnetMask, out string defaultGateway)
        {
            macAddress = string.Empty;
            ipAddress = string.Empty;
            subnetMask = string.Empty;
            defaultGateway = string.Empty;

            bool ret = false;

            try
            {
                if (idx < m_DeviceList.Count)
                {
                    using (CLC_GigECamera cam = new CLC_GigECamera(m_DeviceList.ElementAt(idx)))
                    {
                        macAddress = cam.getMacAddress();
                        ipAddress = cam.getIpAddress();

                        subnetMask = cam.getSubnetMask();
                        defaultGateway = cam.getGateway();
                    }

                    ret = true;
                }
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }

            return ret;
        }


        /// <summary>
        /// Returns the SDK's forceIpAddress result; also false when idx is not below the cached
        /// count or the call throws. The caches are not refreshed here.
        /// </summary>
        public bool GigeForceIP(int idx, string ipAddress, string subnetMask, string defaultGateway)
        {
            bool ret = false;

            try
            {
                if (idx < m_DeviceList.Count)
                {
                    using (CLC_GigECamera cam = new CLC_GigECamera(m_DeviceList.ElementAt(idx)))
                    {
                        ret = cam.forceIpAddress(ipAddress, subnetMask, defaultGateway);
                    }
                }
            }
            catch (Exception ex)
            {
                Catcher.Show(ex);
            }


            return ret;
        }
    }

}
