using System;

namespace SyteVia.Common
{
    /// <summary>
    /// Utility class for interacting with the Operating System.
    /// </summary>
    public static class OSUtility
    {
        /// <summary>
        /// One lock object is shared by every method, so all lookups in the process run one at a
        /// time.
        /// </summary>
        static readonly object _synchRoot;

        /// <summary>
        /// Static constructor.
        /// </summary>
        static OSUtility()
        {
            // The static constructor runs before any static member is used, so the lock object is
            // never null when a method locks on it.
            _synchRoot = new object();
        }
        /// <summary>
        /// Gets a friendly OS name and version for the current computer's operating system.
        /// </summary>
        /// <returns>
        /// A friendly OS name and version.
        /// </returns>
        public static String GetFriendlyOSName()
        {
            // Reads the running machine through Environment.OSVersion; only major and minor are
            // used, and the build number is ignored.
            return GetFriendlyOSName(
                Environment.OSVersion.Platform.ToString(),
                Environment.OSVersion.Version.Major,
                Environment.OSVersion.Version.Minor,
                OSHelper.ProductType,
                OSHelper.Is64BitOperatingSystem);
        }

        /// <summary>
        /// Gets a friendly OS name and version from a given Funky string.
        /// </summary>
        /// <param name="funkyString"></param>
        /// <returns>A friendly OS name and version, or the given string if it cannot be parsed.</returns>
        /// <remarks>
        /// This string must be in the following format:
        /// 
        /// PlatformID-MajorVersion.MinorVersion-IntPtrSize (int)
        /// 
        /// </remarks>
        public static String GetFriendlyOSName(String funkyString)
        {
            String friendlyName = null;
            String[] tmp = null;

            lock (_synchRoot)
            {

                // Split runs outside the try, so a null string throws here and is not turned into
                // a fallback value like the other malformed inputs.
                tmp = funkyString.Split('-');

                // Only exactly three parts are parsed. For example "Win32NT-6.1-8" gives platform
                // "Win32NT", version 6.1 and pointer size 8. A fourth '-' anywhere makes the
                // string fall through unparsed.
                if (tmp.Length == 3)
                {
                    try
                    {
                        String platformID = tmp[0];
                        // Version needs at least "major.minor", so a part like "6" or "abc" throws
                        // here and lands in the catch below.
                        Version version = new Version(tmp[1]);
                        // The third part goes into the pointer-size slot of the four-argument
                        // overload, not the minor-version slot; the minor version comes from the
                        // Version parsed above.
                        Int32 minorVersion = Convert.ToInt32(tmp[2]);

                        friendlyName = GetFriendlyOSName(
                            platformID,
                            version.Major,
                            version.Minor,
                            minorVersion
                        );
                    }
                    catch (Exception)
                    {
                        // This will happen if the funky string doesn't contain valid values.
                        friendlyName = funkyString;
                    }
                }
                else
                {
                    // A string that does not split into three parts is returned as is, so callers
                    // still have something to display.
                    friendlyName = funkyString;
                }

            }

            return friendlyName;
        }

        /// <summary>
        /// Gets a friendly OS name and version from a given platformID, major version, and minor version.
        /// </summary>
        /// <param name="platformID">One of the static strings of the <see cref="System.PlatformID"/> enumeration.</param>
        /// <param name="majorVersion">Major version of the OS.</param>
        /// <param name="minorVersion">Minor version of the OS.</param>
        /// <param name="intPtrSize">The size of the int pointer.</param>
        /// <returns>A friendly OS name and version.</returns>
        public static String GetFriendlyOSName(String platformID, Int32 majorVersion, Int32? minorVersion, Int32? intPtrSize)
        {
            // The null literal fills the productType slot, so this resolves to the Int32?
            // pointer-size overload below rather than the Boolean one.
            return GetFriendlyOSName(platformID, majorVersion, minorVersion, null, intPtrSize);
        }

        /// <summary>
        /// Gets a friendly OS name and version from a given platformID, major version, minor version, product type, and 32/64 bit.
        /// </summary>
        /// <param name="platformID">One of the static strings of the <see cref="System.PlatformID"/> enumeration.</param>
        /// <param name="majorVersion">Major version of the OS.</param>
        /// <param name="minorVersion">Minor version of the OS.</param>
        /// <param name="productType">Product type of the OS.</param>
        /// <param name="intPtrSize">The size of the int pointer.</param>
        /// <returns>A friendly OS name and version.</returns>
        public static String GetFriendlyOSName(String platformID, Int32 majorVersion, Int32? minorVersion, Int32? productType, Int32? intPtrSize)
        {
            // The pointer size is reduced to a 32/64-bit flag here; everything downstream works
            // only with that flag.
            return GetFriendlyOSName(platformID, majorVersion, minorVersion, productType, OSHelper.CheckIs64BitIntPtrSize(intPtrSize));
        }

        /// <summary>
        /// Gets a friendly OS name and version from a given platformID, major version, minor version, and 32/64 bit.
        /// </summary>
        /// <param name="platformID">One of the static strings of the <see cref="System.PlatformID"/> enumeration.</param>
        /// <param name="majorVersion">Major version of the OS.</param>
        /// <param name="minorVersion">Minor version of the OS.</param>
        /// <param name="is64Bit">True if this OS is 64-bit. False otherwise.</param>
        /// <returns>A friendly OS name and version.</returns>
        public static String GetFriendlyOSName(String platformID, Int32 majorVersion, Int32? minorVersion, Boolean is64Bit)
        {
            return GetFriendlyOSName(platformID, majorVersion, minorVersion, null, is64Bit);
        }

        /// <summary>
        /// Gets a friendly OS name and version from a given platformID, major version, minor version, product type, and 32/64 bit.
        /// </summary>
        /// <param name="platformID">One of the static strings of the <see cref="System.PlatformID"/> enumeration.</param>
        /// <param name="majorVersion">Major version of the OS.</param>
        /// <param name="minorVersion">Minor version of the OS.</param>
        /// <param name="productType">Product type of the OS.</param>
        /// <param name="is64Bit">True if this OS is 64-bit. False otherwise.</param>
        /// <returns>A friendly OS name and version.</returns>
        public static String GetFriendlyOSName(String platformID, Int32 majorVersion, Int32? minorVersion, Int32? productType, Boolean is64Bit)
        {
            String friendlyOsName = null;

            // The nested calls take the same lock again on the same thread. Monitor locks are
            // reentrant, so this does not deadlock.
            lock (_synchRoot)
            {

                OperatingSystemInfo osInfo =
                    GetOperatingSystemInfo(
                        platformID,
                        majorVersion,
                        minorVersion,
                        productType,
                        is64Bit
                    );

                // An info object missing here means the Unknown fallback also came back null; the
                // friendly name then becomes an empty string rather than null.
                if (osInfo != null)
                {
                    friendlyOsName = osInfo.FriendlyName;
                }
                else
                {
                    // Empty string, not null, so callers can display the result without a null
                    // check.
                    friendlyOsName = String.Empty;
                }

            }

            return friendlyOsName;
        }

        /// <summary>
        /// Gets the OS Info for the current computer's operating system.
        /// </summary>
        /// <returns>An instance of the <see cref="OperatingSystemInfo" /> with details regarding this operating system.</returns>
        public static OperatingSystemInfo GetOperatingSystemInfo()
        {
            // Same inputs as GetFriendlyOSName(), so both describe the local machine with the same
            // product type and bitness.
            return GetOperatingSystemInfo(
                Environment.OSVersion.Platform.ToString(),
                Environment.OSVersion.Version.Major,
                Environment.OSVersion.Version.Minor,
                OSHelper.ProductType,
                OSHelper.Is64BitOperatingSystem
            );
        }

        /// <summary>
        /// Gets the OS Info from a given Funky string.
        /// </summary>
        /// <param name="funkyString"></param>
        /// <returns>An instance of the <see cref="OperatingSystemInfo" /> with details regarding this operating system, or null if the string cannot be parsed.</returns>
        /// <remarks>
        /// This string must be in the following format:
        /// 
        /// PlatformID-MajorVersion.MinorVersion-IntPtrSize (int)
        /// 
        /// </remarks>
        public static OperatingSystemInfo GetOperatingSystemInfo(String funkyString)
        {
            OperatingSystemInfo osInfo = null;

            lock (_synchRoot)
            {
                // A null string throws here rather than returning Unknown, because the split is
                // outside the try.
                String[] tmp = funkyString.Split('-');

                if (tmp.Length == 3)
                {
                    try
                    {
                        String platformID = tmp[0];
                        // Same parsing as the friendly-name overload, but failure yields null
                        // instead of echoing the input.
                        Version version = new Version(tmp[1]);
                        // Passed as the pointer size; a non-numeric value throws FormatException,
                        // and a value too large for Int32 throws OverflowException. Both are
                        // caught.
                        Int32 minorVersion = Convert.ToInt32(tmp[2]);

                        osInfo = GetOperatingSystemInfo(
                            platformID,
                            version.Major,
                            version.Minor,
                            minorVersion
                        );
                    }
                    catch (Exception)
                    {
                        osInfo = null;
                    }
                }
            }

            return osInfo;
        }

        /// <summary>
        /// Gets the OS Info for the given platform and version.
        /// </summary>
        /// <param name="platformID">One of the static strings of the <see cref="System.PlatformID"/> enumeration.</param>
        /// <param name="majorVersion">Major version of the OS.</param>
        /// <param name="minorVersion">Minor version of the OS.</param>
        /// <param name="intPtrSize">The size of the int pointer.</param>
        /// <returns>An instance of the <see cref="OperatingSystemInfo" /> with details regarding this operating system.</returns>
        public static OperatingSystemInfo GetOperatingSystemInfo(String platformID, Int32 majorVersion, Int32? minorVersion, Int32? intPtrSize)
        {
            return GetOperatingSystemInfo(platformID, majorVersion, minorVersion, null, intPtrSize);
        }

        /// <summary>
        /// Gets the OS Info for the given platform and version.
        /// </summary>
        /// <param name="platformID">One of the static strings of the <see cref="System.PlatformID"/> enumeration.</param>
        /// <param name="majorVersion">Major version of the OS.</param>
        /// <param name="minorVersion">Minor version of the OS.</param>
        /// <param name="productType">Product type of the OS.</param>
        /// <param name="intPtrSize">The size of the int pointer.</param>
        /// <returns>An instance of the <see cref="OperatingSystemInfo" /> with details regarding this operating system.</returns>
        public static OperatingSystemInfo GetOperatingSystemInfo(String platformID, Int32 majorVersion, Int32? minorVersion, Int32? productType, Int32? intPtrSize)
        {
            // Converts the pointer size to the 64-bit flag before the actual lookup.
            return GetOperatingSystemInfo(platformID, majorVersion, minorVersion, productType, OSHelper.CheckIs64BitIntPtrSize(intPtrSize));
        }

        /// <summary>
        /// Gets the OS Info for the given platform and version.
        /// </summary>
        /// <param name="platformID">One of the static strings of the <see cref="System.PlatformID"/> enumeration.</param>
        /// <param name="majorVersion">Major version of the OS.</param>
        /// <param name="minorVersion">Minor version of the OS.</param>
        /// <param name="is64Bit">True if this OS is 64-bit. False otherwise.</param>
        /// <returns>An instance of the <see cref="OperatingSystemInfo" /> with details regarding this operating system.</returns>
        public static OperatingSystemInfo GetOperatingSystemInfo(String platformID, Int32 majorVersion, Int32? minorVersion, Boolean is64Bit)
        {
            return GetOperatingSystemInfo(platformID, majorVersion, minorVersion, null, is64Bit);
        }

        /// <summary>
        /// Gets the OS Info for the given platform and version.
        /// </summary>
        /// <param name="platformID">One of the static strings of the <see cref="System.PlatformID"/> enumeration.</param>
        /// <param name="majorVersion">Major version of the OS.</param>
        /// <param name="minorVersion">Minor version of the OS.</param>
        /// <param name="productType">Product type of the OS.</param>
        /// <param name="is64Bit">True if this OS is 64-bit. False otherwise.</param>
        /// <returns>An instance of the <see cref="OperatingSystemInfo" /> with details regarding this operating system.</returns>
        public static OperatingSystemInfo GetOperatingSystemInfo(String platformID, Int32 majorVersion, Int32? minorVersion, Int32? productType, Boolean is64Bit)
        {
            PlatformID platform;
            WindowsProductTypes? windowsProductType = null;
            OperatingSystemInfo osInfo = null;

            // Held across the whole mapping and lookup so the overloads that call in here see one
            // consistent result.
            lock (_synchRoot)
            {

                // Any platform string other than the exact, case-sensitive "Win32NT" is treated as
                // Win32Windows. That includes null, "Unix" and "win32nt".
                switch (platformID)
                {
                    case "Win32NT":
                        platform = PlatformID.Win32NT;
                        break;
                    default:
                        platform = PlatformID.Win32Windows;
                        break;
                }

                if (productType != null)
                {
                    // Enum.ToObject does not check that the number is a defined member, so an
                    // undefined product type passes through as a raw enum value.
                    windowsProductType = (WindowsProductTypes)Enum.ToObject(typeof(WindowsProductTypes), productType.Value);
                }
                else
                {
                    // A null product type stays null so the lookup can match entries that do not
                    // depend on product type.
                    windowsProductType = null;
                }

                osInfo = OperatingSystemInfo.GetOperatingSystemInfo(
                        platform,
                        majorVersion,
                        minorVersion,
                        windowsProductType,
                        is64Bit
                );

                //If the operating system could not be determined, fall back to unknown
                if (osInfo == null)
                {
                    // When no match is found, the Unknown entry is returned instead of null.
                    // Callers still check for null in case this lookup also yields nothing.
                    osInfo = OperatingSystemInfo.GetOperatingSystemInfo(OperatingSystems.Unknown);
                }

            }

            return osInfo;
        }

        /// <summary>
        /// Gets the OperatingSystems enum representing the current OS.
        /// </summary>
        /// <returns>A value of <see cref="OperatingSystems" /> representing this operating system.</returns>
        public static OperatingSystems GetOperatingSystemEnum()
        {
            // Same inputs as GetOperatingSystemInfo() and GetFriendlyOSName(), so all three
            // describe the local machine with the same product type and bitness.
            return GetOperatingSystemEnum(
                Environment.OSVersion.Platform.ToString(),
                Environment.OSVersion.Version.Major,
                Environment.OSVersion.Version.Minor,
                OSHelper.ProductType,
                OSHelper.Is64BitOperatingSystem
            );
        }

        /// <summary>
        /// Gets the OperatingSystems enum from a given Funky string.
        /// </summary>
        /// <param name="funkyString"></param>
        /// <returns>A value of <see cref="OperatingSystems" /> representing this operating system.</returns>
        /// <remarks>
        /// This string must be in the following format:
        /// 
        /// PlatformID-MajorVersion.MinorVersion-IntPtrSize (int)
        /// 
        /// </remarks>
        public static OperatingSystems GetOperatingSystemEnum(String funkyString)
        {
            // Unknown is the result for input that does not have exactly three parts.
            OperatingSystems os = OperatingSystems.Unknown;

            lock (_synchRoot)
            {
                String[] tmp = funkyString.Split('-');

                if (tmp.Length == 3)
                {
                    try
                    {
                        String platformID = tmp[0];
                        Version version = new Version(tmp[1]);
                        // Third part is passed as the pointer size, as in the other string
                        // overloads.
                        Int32 minorVersion = Convert.ToInt32(tmp[2]);

                        os = GetOperatingSystemEnum(
                            platformID,
                            version.Major,
                            version.Minor,
                            minorVersion
                        );
                    }
                    catch (Exception)
                    {
                        // Any parse failure maps to Unknown, so this overload never throws on bad
                        // content, only on a null string.
                        os = OperatingSystems.Unknown;
                    }
                }
            }

            return os;
        }

        public static OperatingSystems GetOperatingSystemEnum(String platformID, Int32 majorVersion, Int32? minorVersion, Int32? intPtrSize)
        {

            // Product type is left null. Callers that have one must use the five-argument
            // overload.
            return GetOperatingSystemEnum(platformID, majorVersion, minorVersion, null, intPtrSize);
        }

        public static OperatingSystems GetOperatingSystemEnum(String platformID, Int32 majorVersion, Int32? minorVersion, Int32? productType, Int32? intPtrSize)
        {
            // Same pointer-size-to-flag conversion as the info and friendly-name overloads.
            return GetOperatingSystemEnum(platformID, majorVersion, minorVersion, productType, OSHelper.CheckIs64BitIntPtrSize(intPtrSize));
        }

        public static OperatingSystems GetOperatingSystemEnum(String platformID, Int32 majorVersion, Int32? minorVersion, Boolean is64Bit)
        {
            return GetOperatingSystemEnum(platformID, majorVersion, minorVersion, null, is64Bit);
        }

        public static OperatingSystems GetOperatingSystemEnum(String platformID, Int32 majorVersion, Int32? minorVersion, Int32? productType, Boolean is64Bit)
        {
            OperatingSystems os = OperatingSystems.Unknown;

            lock (_synchRoot)
            {
                OperatingSystemInfo osInfo =
                    GetOperatingSystemInfo(
                        platformID,
                        majorVersion,
                        minorVersion,
                        productType,
                        is64Bit
                    );

                if (osInfo != null)
                {
                    os = osInfo.OperatingSystemEnum;
                }
                else
                {
                    // Reached only if even the Unknown fallback is null, so the result stays
                    // Unknown either way.
                    os = OperatingSystems.Unknown;
                }
            }
            return os;
        }
    }
}
