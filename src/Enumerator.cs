using System.Collections.Generic;

namespace ThridLibray
{
    /// <summary>
    /// 设备枚举类
    /// </summary>
    public class Enumerator
    {
        /// <summary>
        /// All static methods share this one enumerator instance for the lifetime of the process.
        /// </summary>
        private static IEnumerator s_Enumerator = new EnumeratorEx();

        /// <summary>
        /// Returns the list produced by the shared enumerator; the idx arguments below index into
        /// the device or interface order that enumeration yields.
        /// </summary>
        public static List<IDeviceInfo> EnumerateDevices()
        {
            return s_Enumerator.EnumerateDevicesList();
        }
        public static IDeviceInfo[] EnumerateDevicesArray()
        {
            return s_Enumerator.EnumerateDevicesArray();
        }

        /// <summary>
        /// 通过序号获取设备接口
        /// </summary>
        /// <param name="idx">序号</param>
        /// <returns>设备接口，失败返回空</returns>
        public static IDevice GetDeviceByIndex(int idx)
        {
            return s_Enumerator.GetDeviceByIndex(idx);
        }

        /// <summary>
        /// 通过字符串key值，获取设备接口
        /// </summary>
        /// <param name="key">建值</param>
        /// <returns>设备接口，失败返回空</returns>
        public static IDevice GetDeviceByKey(string key)
        {
            return s_Enumerator.GetDeviceByKey(key);
        }

        /// <summary>
        /// 通过GigE IP获取设备接口
        /// </summary>
        /// <param name="ip">IP 字符串</param>
        /// <returns>返回设备接口，失败返回空</returns>
        public static IDevice GetDeviceByGigeIP(string ip)
        {
            // Looks a camera up by its GigE IP string; a miss gives null rather than an exception.
            return s_Enumerator.GetDeviceByGigeIP(ip);
        }

        /// <summary>
        /// 获取GigE 网卡信息
        /// </summary>
        /// <param name="idx">GigE 网卡序号</param>
        /// <param name="macAddress">mac 地址</param>
        /// <param name="ipAddress">ip地址</param>
        /// <param name="subnetMask">子网掩码</param>
        /// <param name="defaultGateway">默认网关</param>
        /// <returns>成功返回true，失败返回false</returns>
        public static bool GigeInterfaceInfo(int idx, out string macAddress, out string ipAddress, out string subnetMask, out string defaultGateway)
        {
            return s_Enumerator.GigeInterfaceInfo(idx, out macAddress, out ipAddress, out subnetMask, out defaultGateway);
        }

        /// <summary>
        /// 获取GigE 设备信息
        /// </summary>
        /// <param name="idx">GigE 设备网卡序号</param>
        /// <param name="macAddress">mac 地址</param>
        /// <param name="ipAddress">ip地址</param>
        /// <param name="subnetMask">子网掩码</param>
        /// <param name="defaultGateway">默认网关</param>
        /// <returns>成功返回true，失败返回false</returns>
        public static bool GigeCameraNetInfo(int idx, out string macAddress, out string ipAddress, out string subnetMask, out string defaultGateway)
        {
            return s_Enumerator.GigeCameraNetInfo(idx, out macAddress, out ipAddress, out subnetMask, out defaultGateway);
        }

        /// <summary>
        /// 强制修改GigE ip
        /// </summary>
        /// <param name="idx">网卡序号</param>
        /// <param name="ipAddress">ip</param>
        /// <param name="subnetMask">子网掩码</param>
        /// <param name="defaultGateway">默认网关</param>
        /// <returns>设置结果，失败返回false</returns>
        public static bool GigeForceIP(int idx, string ipAddress, string subnetMask, string defaultGateway)
        {
            return s_Enumerator.GigeForceIP(idx, ipAddress, subnetMask, defaultGateway);
        }

        /// <summary>
        /// 通过key值，获取设备信息
        /// </summary>
        /// <param name="strKey">设备key值</param>
        /// <returns>成功返回IDeviceInfo，失败返回null</returns>
        public static IDeviceInfo getDeviceInfoByKey(string strKey)
        {
            return s_Enumerator.getDeviceInfoByKey(strKey);
        }
    }
}
