/*
 * Holds the descriptive fields of one enumerated camera device behind IDeviceInfo. Every field is
 * exposed as a read-write property that stores and returns the value unchanged, with no validation
 * or conversion.
 */
using System;
using System.Runtime.InteropServices;

namespace ThridLibray
{
    /// <summary>
    /// Because setters store values as given, null or empty strings reach readers unchanged.
    /// </summary>
    class DeviceInfo : IDeviceInfo
    {
        /// <summary>  
        /// 设备别名  
        /// </summary>  
        [MarshalAs(UnmanagedType.LPWStr)]
        private string m_Name;
        /// <summary>  
        /// 设备唯一标识  
        /// </summary>  
        [MarshalAs(UnmanagedType.LPWStr)]
        private string m_Key;
        /// <summary>  
        /// 设备索引号  
        /// </summary>  
        private int m_Index; 
        /// <summary>  
        /// 设备厂商  
        /// </summary>  
        [MarshalAs(UnmanagedType.LPWStr)]
        private string m_strVendor;
        /// <summary>  
        /// 设备型号  
        /// </summary>  
        [MarshalAs(UnmanagedType.LPWStr)]
        private string m_strModel;
        /// <summary>  
        /// 设备固件版本  
        /// </summary>  
        [MarshalAs(UnmanagedType.LPWStr)]
        private string m_strVersion;
        /// <summary>  
        /// 设备序列号  
        /// </summary>  
        [MarshalAs(UnmanagedType.LPWStr)]
        private string m_strSerialNumber;
        /// <summary>  
        /// 设备类型（Usb、Gige）  
        /// </summary>  
        private int m_nDeviceType;
        
    
        #region IDeviceInfo 成员
        /// <summary>
        /// Name is independent of Key, so changing one never updates the other.
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// Nothing here enforces the uniqueness that the field comment describes, so two instances
        /// may hold the same Key.
        /// </summary>
        public string Key
        {
            get { return m_Key; }
            set { m_Key = value; }
        }

        public string Vendor
        {
            get { return m_strVendor; }
            set { m_strVendor = value; }
        }

       
        public string Model
        {
            get { return m_strModel; }
            set { m_strModel = value; }
        }

       
        public string Version
        {
            get { return m_strVersion; }
            set { m_strVersion = value; }
        }

        public string SerialNumber
        {
            get { return m_strSerialNumber; }
            set { m_strSerialNumber = value; }
        }

      
        /// <summary>
        /// DeviceType stays a raw integer, and this class does no mapping from it to a Usb or Gige
        /// name.
        /// </summary>
        public int DeviceType
        {
            get { return m_nDeviceType; }
            set { m_nDeviceType = value; }
        }

    
        /// <summary>
        /// Index is stored as given and is not checked against any range or device count.
        /// </summary>
        public int Index
        {
            get { return m_Index; }
            set { m_Index = value; }
        }

        #endregion
    }
}
