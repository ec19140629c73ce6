/*
 * A flag set stored as long: each member carries an OperatingSystemInfo attribute with its names
 * and platform, and AllOperatingSystems is the union of the two Windows 7 bits, so a flag test
 * against it matches either one.
 */
using System;

namespace SyteVia.Common
{
    /// <summary>
    /// The operating systems that OperatingSystemInfo describes, one bit each.
    /// </summary>
    [Flags]
    public enum OperatingSystems : long
    {
        /// <summary>
        /// Unknown is zero, so HasFlag(Unknown) is true for every value; test for it with equality
        /// instead.
        /// </summary>
        [OperatingSystemInfo(0L, "Unknown", "Unknown", "Unknown", PlatformID.Win32Windows, 0, 0, false, Unknown, Unknown, false)]
        Unknown = 0,

        [OperatingSystemInfo(1L, "Win7", "Windows 7", "Win7", PlatformID.Win32NT, 6, 1, false, Unknown, Unknown, true)]
        Windows7 = 1,

        [OperatingSystemInfo(2L, "Win7x64", "Windows 7 x64", "Win7 x64", PlatformID.Win32NT, 6, 1, true, Unknown, Unknown, true)]
        Windows7x64 = 2,

        [OperatingSystemInfo(3L, "All", "All Operating Systems", "All", PlatformID.Win32Windows, 0, 0, false, Unknown, Unknown, false)]
        AllOperatingSystems = Windows7 | Windows7x64
    }
}
