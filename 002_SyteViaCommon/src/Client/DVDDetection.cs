using System;
using System.Management;

namespace SyteVia.Common.Client
{
    /// <summary>
    /// Finds optical drives that can read DVDs, from the media types that WMI reports for them.
    /// </summary>
    public class DVDDetection
    {
        /// <summary>
        /// False where WMI can't be asked.
        /// </summary>
        public bool HasAtLeastOneDvdDrive
        {
            get
            {
                try
                {
                    using (ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT MediaType FROM Win32_CDROMDrive"))
                    {
                        foreach (ManagementObject drive in searcher.Get())
                        {
                            if (SafeValue.String(drive["MediaType"]).IndexOf("DVD", StringComparison.OrdinalIgnoreCase) >= 0)
                                return true;
                        }
                    }
                }
                catch (Exception)
                {
                }
                return false;
            }
        }
    }
}
