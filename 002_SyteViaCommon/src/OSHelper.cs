using System;
using System.Management;

namespace SyteVia.Common
{
    /// <summary>
    /// Facts of the running operating system for OSUtility.
    /// </summary>
    public static class OSHelper
    {
        /// <summary>
        /// The Win32 product type (1 workstation, 2 domain controller, 3 server) from WMI; null
        /// where WMI gives none.
        /// </summary>
        public static int? ProductType
        {
            get
            {
                try
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT ProductType FROM Win32_OperatingSystem"))
                    {
                        foreach (ManagementObject os in searcher.Get())
                        {
                            return Convert.ToInt32(os["ProductType"]);
                        }
                    }
                }
                catch (Exception)
                {
                }
                return null;
            }
        }

        public static bool Is64BitOperatingSystem
        {
            get { return Environment.Is64BitOperatingSystem; }
        }

        /// <summary>
        /// True for a pointer size of 8 bytes; without a size, this process's pointer size counts.
        /// </summary>
        public static bool CheckIs64BitIntPtrSize(int? intPtrSize)
        {
            return (intPtrSize ?? IntPtr.Size) == 8;
        }
    }
}
