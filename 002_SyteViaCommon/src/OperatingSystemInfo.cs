/*
 * Describes operating systems as attribute data attached to members of the OperatingSystems flags
 * enum, and converts between those enum values, their bit masks and their comma-separated names.
 * On first use, the enum's values are read and cached, each member's OperatingSystemInfo is read
 * by reflection into a shared dictionary, and the union of supported members is cached too; the
 * other static lookups build on those caches. Flag values are split into the members whose bits
 * they contain, names are matched case-insensitively against six name forms, and results are
 * joined back with the same comma separator. One Sync object guards the lazy caches and is also
 * taken by the lookups; since lock is re-entrant on one thread, those lookups can call each other.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Text;
using System.Windows.Forms;

namespace SyteVia.Common
{
    /// <summary>
    /// The lookups below read this attribute only from members of the OperatingSystems enum. Each
    /// instance holds one member's names, platform and version data, and links to the member that
    /// supersedes it and the member it replaces.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    public class OperatingSystemInfo : Attribute
    {
        #region Constants

        /// <summary>
        /// Used to join the output of the name methods and to split the input of
        /// GetOperatingSystems(string), so joined names parse back as long as no name itself
        /// contains a comma.
        /// </summary>
        private const string Separator = ",";

        #endregion Constants

        #region Private variables

        /// <summary>
        /// One lock guards every static cache; the locked methods take it again when they call one
        /// another, which a re-entrant lock allows.
        /// </summary>
        private static readonly object Sync = new object();

        /// <summary>
        /// Cached union of supported members; it stays null until AllSupportedOperatingSystems
        /// first computes it and is not recomputed afterwards.
        /// </summary>
        private static OperatingSystems? supportedOperatingSystems = null;

        /// <summary>
        /// Every enum member that carries this attribute, keyed by that member.
        /// GetOperatingSystems(bool) builds it once and hands it out as is to callers that ask for
        /// all entries.
        /// </summary>
        private static Dictionary<OperatingSystems, OperatingSystemInfo> operatingSystemInfoDictionary;
        /// <summary>
        /// Every value Enum.GetValues reports for OperatingSystems, Unknown and AllOperatingSystems
        /// included, cached on the first call to GetOperatingSystemEnums().
        /// </summary>
        private static OperatingSystems[] operatingSystemEnums;

        /// <summary>
        /// OperatingSystemEnum casts this raw value, but the dictionary is keyed by the member the
        /// attribute sits on, so the two agree only when each attribute is given its own member's
        /// value.
        /// </summary>
        private long bitFlag;
        private string abbreviation;
        private string friendlyName;
        private string displayName;
        private string shortName;
        /// <summary>
        /// Framework OperatingSystem built in the constructor; Platform, Version, VersionString and
        /// MajorVersion are all read from it.
        /// </summary>
        private OperatingSystem oSystem;
        /// <summary>
        /// Kept apart from oSystem because Version needs a number and gets 0 when this is null,
        /// while the version lookup treats a null minor version as matching any.
        /// </summary>
        private int? minorVersion;
        /// <summary>
        /// Null when the entry applies to any product type; the version lookup then skips the
        /// product type test.
        /// </summary>
        private WindowsProductTypes? productType;
        private bool is64Bit;
        /// <summary>
        /// Zero (Unknown) means nothing supersedes this entry, which is what IsSupersededOs tests;
        /// supersededByOsinfo and replacesOsInfo below are lazily resolved from these two values.
        /// </summary>
        private OperatingSystems supersededByOs;
        private OperatingSystemInfo supersededByOsinfo;
        private OperatingSystems replacesOs;
        private OperatingSystemInfo replacesOsInfo;
        /// <summary>
        /// Unsupported entries stay in the full dictionary but are dropped from the supported copy,
        /// from AllSupportedOperatingSystems, from the bit-flag lookups and from the joined name
        /// strings.
        /// </summary>
        private bool isSupported;

        #endregion Private variables

        #region Static methods

        /// <summary>
        /// Computed once under double-checked locking: the unlocked HasValue test keeps later reads
        /// lock-free, and the second test inside the lock stops two first callers from both
        /// computing it. If no entry is supported, the result is Unknown (zero).
        /// </summary>
        public static OperatingSystems AllSupportedOperatingSystems
        {
            get
            {
                // Initialize if it is not initialized
                if (!supportedOperatingSystems.HasValue)
                {
                    lock (Sync)
                    {
                        if (!supportedOperatingSystems.HasValue)
                        {
                            OperatingSystems result = OperatingSystems.Unknown;
                            // Asks for supported entries only, so unsupported members never add
                            // bits to the union.
                            Dictionary<OperatingSystems, OperatingSystemInfo> operatingSystems = GetOperatingSystems(true);
                            if (operatingSystems != null && operatingSystems.Count > 0)
                            {
                                foreach (KeyValuePair<OperatingSystems, OperatingSystemInfo> pair in operatingSystems)
                                {
                                    if (pair.Value != null && pair.Value.IsSupported &&
                                        pair.Key != OperatingSystems.Unknown &&
                                        pair.Key != OperatingSystems.AllOperatingSystems)
                                    {
                                        result |= pair.Key;
                                    }
                                }
                            }
                            supportedOperatingSystems = result;
                        }
                    }
                }
                return supportedOperatingSystems.Value;
            }
        }

        /// <summary>
        /// Null and Unknown both count as empty; every OperatingSystems? overload below runs this
        /// test first and returns null, false, an empty string or Unknown without reading the
        /// value.
        /// </summary>
        public static bool IsNullOrEmpty(OperatingSystems? os)
        {
            bool result;
            lock (Sync)
            {
                // os not specified or OS == Unknown(0), treat it as an empty OS
                result = (os == null || IsNullOrEmpty(os.Value));
            }
            return result;
        }

        /// <summary>
        /// Any non-zero value is not empty, even if none of its bits belongs to a member.
        /// </summary>
        public static bool IsNullOrEmpty(OperatingSystems os)
        {
            // If os is OperatingSystems.Unknown(0), treat it as an empty OS
            return os == OperatingSystems.Unknown;
        }

        /// <summary>
        /// Tests the info's own flag, so an attribute built with a zero bit flag counts as empty
        /// even though it is not null.
        /// </summary>
        public static bool IsNullOrEmpty(OperatingSystemInfo osInfo)
        {
            // Empty OS, osInfo == null, treat it as an empty OS
            return SafeValue.IsNull(osInfo) || IsNullOrEmpty(osInfo.OperatingSystemEnum);
        }


        public static bool IsAllOperatingSystems(OperatingSystems? os)
        {
            bool result = false;

            lock (Sync)
            {
                if (!IsNullOrEmpty(os))
                    result = IsAllOperatingSystems(os.Value);
            }
            return result;
        }

        /// <summary>
        /// True when os holds every bit of AllSupportedOperatingSystems; extra bits do not matter.
        /// </summary>
        public static bool IsAllOperatingSystems(OperatingSystems os)
        {
            bool result;
            lock (Sync)
            {
                // Empty OS, treat it as an empty OS - Empty OS is not a subset of AllSupportedOperatingSystems
                if (IsNullOrEmpty(os))
                    return false;

                // With supported members 1 and 2 (union 3), os = 7 gives 7 & 3 = 3, so true, and
                // os = 1 gives 1 & 3 = 1, so false. If no entry is supported the union is 0, so
                // every non-zero os counts as all.
                result = (os & AllSupportedOperatingSystems) == AllSupportedOperatingSystems;
            }
            return result;
        }

        public static bool IsAllOperatingSystems(OperatingSystemInfo osInfo)
        {
            // Empty OS, osInfo == null, treat it as an empty OS - Empty OS is not a subset of AllSupportedOperatingSystems
            return !SafeValue.IsNull(osInfo) && IsAllOperatingSystems(osInfo.OperatingSystemEnum);
        }


        /// <summary>
        /// Returns the shared cached dictionary itself, not a copy, so any change a caller makes to
        /// it shows up in every later lookup.
        /// </summary>
        public static Dictionary<OperatingSystems, OperatingSystemInfo> GetOperatingSystems()
        {
            return GetOperatingSystems(false);
        }

        /// <summary>
        /// Builds the shared dictionary once with double-checked locking, then returns either that
        /// dictionary or a fresh filtered copy of it.
        /// </summary>
        public static Dictionary<OperatingSystems, OperatingSystemInfo> GetOperatingSystems(bool supportedOnly)
        {
            // Initialize if it's not initialized yet
            if (operatingSystemInfoDictionary == null)
            {
                lock (Sync)
                {
                    if (operatingSystemInfoDictionary == null)
                    {
                        // Filled in a local copy and published once complete, so a caller past the
                        // unlocked check above never sees a half-filled dictionary.
                        Dictionary<OperatingSystems, OperatingSystemInfo> filling = new Dictionary<OperatingSystems, OperatingSystemInfo>();
                        OperatingSystems[] enums = GetOperatingSystemEnums();
                        // Enum.GetValues lists a value once for each name that holds it, so the
                        // add-or-overwrite below stops such repeats from throwing.
                        for (int i = 0; i < enums.Length; i++)
                        {
                            OperatingSystems os = enums[i];
                            OperatingSystemInfo osInfo = null;

                            // Any reflection failure leaves osInfo null, so that value is skipped
                            // rather than stopping the whole build.
                            try
                            {
                                Type type = typeof(OperatingSystems);
                                MemberInfo[] members = type.GetMember(os.ToString());
                                if (members != null && members.Length > 0)
                                {
                                    // GetCustomAttributes creates new attribute instances, so each
                                    // cached entry and its lazily resolved fields come from this
                                    // single read.
                                    object[] attributes = members[0].GetCustomAttributes(typeof(OperatingSystemInfo), true);
                                    if (attributes != null && attributes.Length > 0)
                                        osInfo = (OperatingSystemInfo)attributes[0];
                                }
                            }
                            catch (Exception)
                            {
                            }

                            // Members without the attribute never appear in the dictionary, so
                            // every lookup below finds nothing for them.
                            if (osInfo == null)
                                continue;

                            // The main dictionary holds every entry; supportedOnly filters a copy
                            // below.
                            if (!filling.ContainsKey(os))
                                filling.Add(os, osInfo);
                            else
                                filling[os] = osInfo;
                        }
                        operatingSystemInfoDictionary = filling;
                    }
                }
            }

            if (!supportedOnly)
                return operatingSystemInfoDictionary;

            // Unsupported entries and the Unknown and AllOperatingSystems values are left out.
            Dictionary<OperatingSystems, OperatingSystemInfo> supported = new Dictionary<OperatingSystems, OperatingSystemInfo>();
            foreach (KeyValuePair<OperatingSystems, OperatingSystemInfo> pair in operatingSystemInfoDictionary)
            {
                // pair.Value is never null here, because null infos were skipped while building. A
                // new dictionary is made on each call, so callers may change it freely.
                if (pair.Value.IsSupported && pair.Key != OperatingSystems.Unknown && pair.Key != OperatingSystems.AllOperatingSystems)
                    supported.Add(pair.Key, pair.Value);
            }
            return supported;
        }

        /// <summary>
        /// Returns null, not an empty dictionary, for null or Unknown, unlike the string and long?
        /// overloads.
        /// </summary>
        public static Dictionary<OperatingSystems, OperatingSystemInfo> GetOperatingSystems(OperatingSystems? os)
        {
            Dictionary<OperatingSystems, OperatingSystemInfo> result;
            lock (Sync)
            {
                result = IsNullOrEmpty(os) ? null : GetOperatingSystems(os.Value);
            }
            return result;
        }

        /// <summary>
        /// Splits os into the members whose bits it fully contains and pairs each with its info.
        /// Unsupported members are kept here, unlike in the name strings, and a composite member is
        /// included whenever all of its bits are in os.
        /// </summary>
        public static Dictionary<OperatingSystems, OperatingSystemInfo> GetOperatingSystems(OperatingSystems os)
        {
            lock (Sync)
            {
                Dictionary<OperatingSystems, OperatingSystemInfo> result = new Dictionary<OperatingSystems, OperatingSystemInfo>();
                OperatingSystems[] enums = GetOperatingSystemEnums(os);
                for (int i = 0; i < enums.Length; i++)
                {
                    OperatingSystems current = enums[i];
                    // Unknown is zero and so is contained in every value; it and
                    // AllOperatingSystems are skipped so neither appears in the result.
                    if (current == OperatingSystems.Unknown || current == OperatingSystems.AllOperatingSystems)
                        continue;

                    OperatingSystemInfo osInfo = GetOperatingSystemInfo(current);
                    if (osInfo == null)
                        continue;

                    if (!result.ContainsKey(current))
                        result.Add(current, osInfo);
                    else
                        result[current] = osInfo;
                }
                return result;
            }
        }

        /// <summary>
        /// Parses a comma-separated list. Each trimmed name is compared, ignoring case under the
        /// current culture, with six name forms of every entry, unsupported ones included, and adds
        /// the first entry not yet taken. Unmatched names are ignored, and null or empty input
        /// gives an empty dictionary.
        /// </summary>
        public static Dictionary<OperatingSystems, OperatingSystemInfo> GetOperatingSystems(string os)
        {
            lock (Sync)
            {
                Dictionary<OperatingSystems, OperatingSystemInfo> result = new Dictionary<OperatingSystems, OperatingSystemInfo>();
                if (!string.IsNullOrEmpty(os))
                {
                    string[] names = os.Split(new string[] { Separator }, StringSplitOptions.RemoveEmptyEntries);
                    foreach (string name in names)
                    {
                        string trimmed = name.Trim();
                        foreach (KeyValuePair<OperatingSystems, OperatingSystemInfo> pair in GetOperatingSystems())
                        {
                            // Skipping entries already taken means a repeated name adds nothing
                            // instead of throwing, and a name shared by two entries picks up the
                            // second once the first is in.
                            if (result.ContainsKey(pair.Key))
                                continue;

                            if (string.Compare(pair.Value.Abbreviation, trimmed, true) == 0 ||
                                string.Compare(pair.Value.FriendlyName, trimmed, true) == 0 ||
                                string.Compare(pair.Value.DisplayName, trimmed, true) == 0 ||
                                string.Compare(pair.Value.ShortName, trimmed, true) == 0 ||
                                string.Compare(pair.Value.VersionString, trimmed, true) == 0 ||
                                string.Compare(pair.Value.OperatingSystemEnum.ToString(), trimmed, true) == 0)
                            {
                                result.Add(pair.Key, pair.Value);
                                // Stops at the first match, so one name adds at most one entry.
                                break;
                            }
                        }
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Unlike the enum overload, an entry matches when it shares any bit with osBitFlag, not
        /// only when all its bits are contained: with osBitFlag 2, entries 2 and 6 both match but 4
        /// does not. Only supported entries count, and null gives an empty dictionary.
        /// </summary>
        public static Dictionary<OperatingSystems, OperatingSystemInfo> GetOperatingSystems(long? osBitFlag)
        {
            lock (Sync)
            {
                Dictionary<OperatingSystems, OperatingSystemInfo> result = new Dictionary<OperatingSystems, OperatingSystemInfo>();
                if (osBitFlag.HasValue)
                {
                    foreach (KeyValuePair<OperatingSystems, OperatingSystemInfo> pair in GetOperatingSystems(true))
                    {
                        if (pair.Value == null || !pair.Value.IsSupported ||
                            pair.Key == OperatingSystems.Unknown ||
                            pair.Key == OperatingSystems.AllOperatingSystems)
                            continue;

                        long flag = (long)pair.Key;
                        if ((flag & osBitFlag.Value) != 0)
                            result.Add(pair.Key, pair.Value);
                    }
                }
                return result;
            }
        }

        public static string GetOperatingSystemFriendlyNames(OperatingSystems? os)
        {
            string result;
            lock (Sync)
            {
                result = IsNullOrEmpty(os) ? string.Empty : GetOperatingSystemFriendlyNames(os.Value);
            }
            return result;
        }

        /// <summary>
        /// Joins the friendly names of the supported members contained in os, in the order
        /// GetOperatingSystemEnums lists them; unsupported members and the two placeholders are
        /// dropped, and no match gives an empty string. Two members named A and B give "A,B" with
        /// no space.
        /// </summary>
        public static string GetOperatingSystemFriendlyNames(OperatingSystems os)
        {
            lock (Sync)
            {
                StringBuilder names = new StringBuilder();
                OperatingSystems[] enums = GetOperatingSystemEnums(os);
                for (int i = 0; i < enums.Length; i++)
                {
                    OperatingSystems current = enums[i];
                    if (current == OperatingSystems.Unknown || current == OperatingSystems.AllOperatingSystems)
                        continue;

                    OperatingSystemInfo osInfo = GetOperatingSystemInfo(current);
                    if (osInfo == null || !osInfo.IsSupported)
                        continue;

                    // The separator goes before every name but the first, so there is never a
                    // leading or trailing comma.
                    if (names.Length > 0)
                        names.Append(Separator);
                    names.Append(osInfo.FriendlyName);
                }
                return names.ToString();
            }
        }

        public static string GetOperatingSystemDisplayNames(OperatingSystems? os)
        {
            string result;
            lock (Sync)
            {
                result = IsNullOrEmpty(os) ? string.Empty : GetOperatingSystemDisplayNames(os.Value);
            }
            return result;
        }

        /// <summary>
        /// Same walk and filtering as GetOperatingSystemFriendlyNames, but joins DisplayName.
        /// </summary>
        public static string GetOperatingSystemDisplayNames(OperatingSystems os)
        {
            lock (Sync)
            {
                StringBuilder names = new StringBuilder();
                OperatingSystems[] enums = GetOperatingSystemEnums(os);
                for (int i = 0; i < enums.Length; i++)
                {
                    OperatingSystems current = enums[i];
                    if (current == OperatingSystems.Unknown || current == OperatingSystems.AllOperatingSystems)
                        continue;

                    OperatingSystemInfo osInfo = GetOperatingSystemInfo(current);
                    if (osInfo == null || !osInfo.IsSupported)
                        continue;

                    if (names.Length > 0)
                        names.Append(Separator);
                    names.Append(osInfo.DisplayName);
                }
                return names.ToString();
            }
        }

        public static string GetOperatingSystemShortNames(OperatingSystems? os)
        {
            string result;
            lock (Sync)
            {
                result = IsNullOrEmpty(os) ? string.Empty : GetOperatingSystemShortNames(os.Value);
            }
            return result;
        }

        /// <summary>
        /// Same walk and filtering as GetOperatingSystemFriendlyNames, but joins ShortName.
        /// </summary>
        public static string GetOperatingSystemShortNames(OperatingSystems os)
        {
            lock (Sync)
            {
                StringBuilder names = new StringBuilder();
                OperatingSystems[] enums = GetOperatingSystemEnums(os);
                for (int i = 0; i < enums.Length; i++)
                {
                    OperatingSystems current = enums[i];
                    if (current == OperatingSystems.Unknown || current == OperatingSystems.AllOperatingSystems)
                        continue;

                    OperatingSystemInfo osInfo = GetOperatingSystemInfo(current);
                    if (osInfo == null || !osInfo.IsSupported)
                        continue;

                    if (names.Length > 0)
                        names.Append(Separator);
                    names.Append(osInfo.ShortName);
                }
                return names.ToString();
            }
        }

        public static string GetOperatingSystemAbbreviations(OperatingSystems? os)
        {
            string result;
            lock (Sync)
            {
                result = IsNullOrEmpty(os) ? string.Empty : GetOperatingSystemAbbreviations(os.Value);
            }
            return result;
        }

        /// <summary>
        /// Same walk and filtering as GetOperatingSystemFriendlyNames, but joins Abbreviation.
        /// </summary>
        public static string GetOperatingSystemAbbreviations(OperatingSystems os)
        {
            lock (Sync)
            {
                StringBuilder names = new StringBuilder();
                OperatingSystems[] enums = GetOperatingSystemEnums(os);
                for (int i = 0; i < enums.Length; i++)
                {
                    OperatingSystems current = enums[i];
                    if (current == OperatingSystems.Unknown || current == OperatingSystems.AllOperatingSystems)
                        continue;

                    OperatingSystemInfo osInfo = GetOperatingSystemInfo(current);
                    if (osInfo == null || !osInfo.IsSupported)
                        continue;

                    if (names.Length > 0)
                        names.Append(Separator);
                    names.Append(osInfo.Abbreviation);
                }
                return names.ToString();
            }
        }

        public static OperatingSystemInfo GetOperatingSystemInfo(OperatingSystems? os)
        {
            OperatingSystemInfo result;
            lock (Sync)
            {
                result = IsNullOrEmpty(os) ? null : GetOperatingSystemInfo(os.Value);
            }
            return result;
        }

        /// <summary>
        /// Exact key lookup: a value combining several members is not a key and gives null, and
        /// unsupported entries come back like supported ones.
        /// </summary>
        public static OperatingSystemInfo GetOperatingSystemInfo(OperatingSystems os)
        {
            OperatingSystemInfo result;
            lock (Sync)
            {
                Dictionary<OperatingSystems, OperatingSystemInfo> operatingSystems = GetOperatingSystems();
                result = operatingSystems.ContainsKey(os) ? operatingSystems[os] : null;
            }
            return result;
        }

        /// <summary>
        /// Matches the whole string as one name, with no splitting on commas and no trimming,
        /// against the same six name forms as GetOperatingSystems(string), and returns the first
        /// entry found.
        /// </summary>
        public static OperatingSystemInfo GetOperatingSystemInfo(string os)
        {
            lock (Sync)
            {
                if (string.IsNullOrEmpty(os))
                    return null;

                foreach (KeyValuePair<OperatingSystems, OperatingSystemInfo> pair in GetOperatingSystems())
                {
                    if (string.Compare(pair.Value.Abbreviation, os, true) == 0 ||
                        string.Compare(pair.Value.FriendlyName, os, true) == 0 ||
                        string.Compare(pair.Value.DisplayName, os, true) == 0 ||
                        string.Compare(pair.Value.ShortName, os, true) == 0 ||
                        string.Compare(pair.Value.VersionString, os, true) == 0 ||
                        string.Compare(pair.Value.OperatingSystemEnum.ToString(), os, true) == 0)
                    {
                        return pair.Value;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the first entry whose platform and major version equal the arguments and whose
        /// other fields don't contradict them. A null argument, or for minor version and product
        /// type a null on the entry's side, skips that test, so a less specific entry can win if it
        /// comes first.
        /// </summary>
        public static OperatingSystemInfo GetOperatingSystemInfo(PlatformID platform, int majorVersion, int? minorVersion, WindowsProductTypes? productType, bool? is64Bit)
        {
            lock (Sync)
            {
                // Map product types onto those used in the operating system list
                if (productType.HasValue)
                {
                    // Unknown is compared as Workstation and DomainController as Server; other
                    // product types are compared as given.
                    switch (productType.Value)
                    {
                        case WindowsProductTypes.Unknown:
                            productType = WindowsProductTypes.Workstation;
                            break;
                        case WindowsProductTypes.DomainController:
                            productType = WindowsProductTypes.Server;
                            break;
                    }
                }

                foreach (KeyValuePair<OperatingSystems, OperatingSystemInfo> pair in GetOperatingSystems())
                {
                    OperatingSystemInfo osInfo = pair.Value;

                    if (osInfo.Platform != platform || osInfo.MajorVersion != majorVersion)
                        continue;

                    if (is64Bit.HasValue && osInfo.Is64Bit != is64Bit.Value)
                        continue;

                    // With minorVersion 1, an entry with minor 1 or with no minor passes, and an
                    // entry with minor 2 does not.
                    if (minorVersion.HasValue && osInfo.MinorVersion.HasValue && osInfo.MinorVersion != minorVersion)
                        continue;

                    if (productType.HasValue && osInfo.ProductType.HasValue && osInfo.ProductType != productType)
                        continue;

                    return osInfo;
                }
                return null;
            }
        }

        /// <summary>
        /// Returns the shared cached array, so callers must not change it; it is built with the
        /// same double-checked locking as the dictionary.
        /// </summary>
        public static OperatingSystems[] GetOperatingSystemEnums()
        {
            // Initialize if it's not initialized yet
            if (operatingSystemEnums == null)
            {
                lock (Sync)
                {
                    if (operatingSystemEnums == null)
                    {
                        List<OperatingSystems> enums = new List<OperatingSystems>();
                        foreach (OperatingSystems os in Enum.GetValues(typeof(OperatingSystems)))
                        {
                            enums.Add(os);
                        }
                        operatingSystemEnums = enums.ToArray();
                    }
                }
            }
            return operatingSystemEnums;
        }

        public static OperatingSystems[] GetOperatingSystemEnums(OperatingSystems? os)
        {
            OperatingSystems[] result;
            lock (Sync)
            {
                result = IsNullOrEmpty(os) ? null : GetOperatingSystemEnums(os.Value);
            }
            return result;
        }

        /// <summary>
        /// A member is kept when all of its bits are in os. If the members were 0, 1, 2, 4, 5 and
        /// 6, os = 5 keeps 0, 1, 4 and 5 but not 2 or 6; Unknown (0) is always kept because 5 &amp;
        /// 0 is 0.
        /// </summary>
        public static OperatingSystems[] GetOperatingSystemEnums(OperatingSystems os)
        {
            lock (Sync)
            {
                List<OperatingSystems> result = new List<OperatingSystems>();
                OperatingSystems[] enums = GetOperatingSystemEnums();
                for (int i = 0; i < enums.Length; i++)
                {
                    OperatingSystems current = enums[i];
                    if ((os & current) == current)
                        result.Add(current);
                }
                return result.ToArray();
            }
        }

        /// <summary>
        /// Returns the matched keys as an array; the matching rules are those of
        /// GetOperatingSystems(string).
        /// </summary>
        public static OperatingSystems[] GetOperatingSystemEnums(string os)
        {
            lock (Sync)
            {
                Dictionary<OperatingSystems, OperatingSystemInfo> operatingSystems = GetOperatingSystems(os);
                List<OperatingSystems> result = new List<OperatingSystems>();
                foreach (KeyValuePair<OperatingSystems, OperatingSystemInfo> pair in operatingSystems)
                {
                    if (!result.Contains(pair.Key))
                        result.Add(pair.Key);
                }
                return result.ToArray();
            }
        }

        /// <summary>
        /// ORs the matched members together, and no match gives Unknown; input "a,b" naming members
        /// 1 and 4 gives 5.
        /// </summary>
        public static OperatingSystems GetOperatingSystemValues(string os)
        {
            lock (Sync)
            {
                Dictionary<OperatingSystems, OperatingSystemInfo> operatingSystems = GetOperatingSystems(os);
                OperatingSystems result = OperatingSystems.Unknown;
                foreach (KeyValuePair<OperatingSystems, OperatingSystemInfo> pair in operatingSystems)
                {
                    result = CombineOperatingSystems(result, pair.Key);
                }
                return result;
            }
        }

        /// <summary>
        /// Null gives null; otherwise returns the OR of every supported entry that shares a bit
        /// with osBitFlag. The result can hold bits outside osBitFlag: with osBitFlag 2 and a
        /// supported entry 6, bit 4 comes back too.
        /// </summary>
        public static OperatingSystems? GetOperatingSystemValues(long? osBitFlag)
        {
            if (!osBitFlag.HasValue)
                return null;

            lock (Sync)
            {
                Dictionary<OperatingSystems, OperatingSystemInfo> operatingSystems = GetOperatingSystems(osBitFlag);
                OperatingSystems result = OperatingSystems.Unknown;
                foreach (KeyValuePair<OperatingSystems, OperatingSystemInfo> pair in operatingSystems)
                {
                    result = CombineOperatingSystems(result, pair.Key);
                }
                return result;
            }
        }

        /// <summary>
        /// Returns the intersection of the two values; if either is null or Unknown, the result is
        /// Unknown.
        /// </summary>
        public static OperatingSystems CompareOperatingSystems(OperatingSystems? os1, OperatingSystems? os2)
        {
            OperatingSystems result;
            lock (Sync)
            {
                if (IsNullOrEmpty(os1) || IsNullOrEmpty(os2))
                    result = OperatingSystems.Unknown;
                else
                    result = CompareOperatingSystems(os1.Value, os2.Value);
            }
            return result;
        }

        /// <summary>
        /// Keeps the bits present in both, so 5 and 6 give 4.
        /// </summary>
        public static OperatingSystems CompareOperatingSystems(OperatingSystems os1, OperatingSystems os2)
        {
            return os1 & os2;
        }

        /// <summary>
        /// A union that ignores an empty side: null with 4 gives 4, and two empty sides give
        /// Unknown.
        /// </summary>
        public static OperatingSystems CombineOperatingSystems(OperatingSystems? os1, OperatingSystems? os2)
        {
            OperatingSystems result;
            lock (Sync)
            {
                if (IsNullOrEmpty(os1))
                    result = IsNullOrEmpty(os2) ? OperatingSystems.Unknown : os2.Value;
                else if (IsNullOrEmpty(os2))
                    result = os1.Value;
                else
                    result = CombineOperatingSystems(os1.Value, os2.Value);
            }
            return result;
        }

        public static OperatingSystems CombineOperatingSystems(OperatingSystems os1, OperatingSystems os2)
        {
            return os1 | os2;
        }

        #endregion Static methods

        #region Constructor

        /// <summary>
        /// Main constructor: it derives DisplayName and builds the framework OperatingSystem.
        /// friendlyName must not be null, since Replace is called on it, and majorVersion and any
        /// given minorVersion must not be negative, or the Version constructor throws.
        /// </summary>
        public OperatingSystemInfo(long bitFlag, string abbreviation, string friendlyName, string shortName, PlatformID platform, int majorVersion, int? minorVersion, WindowsProductTypes? productType, bool is64Bit, OperatingSystems supersededByOs, OperatingSystems replacesOs, bool isSupported)
        {
            this.bitFlag = bitFlag;
            this.abbreviation = abbreviation;
            this.friendlyName = friendlyName;
            // Removes every dot and turns every hyphen into a space, so "A.B-C" becomes "AB C".
            this.displayName = friendlyName.Replace(".", "").Replace("-", " ");
            this.shortName = shortName;
            this.minorVersion = minorVersion;
            // A null minor version becomes 0 here, while the minorVersion field keeps the null for
            // matching.
            this.oSystem = new OperatingSystem(platform, new Version(majorVersion, minorVersion ?? 0));
            this.productType = productType;
            this.is64Bit = is64Bit;
            this.supersededByOs = supersededByOs;
            this.replacesOs = replacesOs;
            this.isSupported = isSupported;
        }

        /// <summary>
        /// The form that an attribute can be given: a minor version always, no product type.
        /// </summary>
        public OperatingSystemInfo(long bitFlag, string abbreviation, string friendlyName, string shortName, PlatformID platform, int majorVersion, int minorVersion, bool is64Bit, OperatingSystems supersededByOs, OperatingSystems replacesOs, bool isSupported)
            : this(bitFlag, abbreviation, friendlyName, shortName, platform, majorVersion, (int?)minorVersion, null, is64Bit, supersededByOs, replacesOs, isSupported)
        {
        }

        #endregion Constructor

        #region Properties

        public long BitFlag
        {
            get { return bitFlag; }
        }

        public OperatingSystems OperatingSystemEnum
        {
            get { return (OperatingSystems)BitFlag; }
        }

        public string Abbreviation
        {
            get { return abbreviation; }
        }

        public string FriendlyName
        {
            get { return friendlyName; }
        }

        public string DisplayName
        {
            get { return displayName; }
        }

        public string ShortName
        {
            get { return shortName; }
        }

        public PlatformID Platform
        {
            get { return oSystem.Platform; }
        }

        public Version Version
        {
            get { return oSystem.Version; }
        }

        /// <summary>
        /// Text of the framework OperatingSystem, and one of the name forms the string lookups
        /// match against.
        /// </summary>
        public string VersionString
        {
            get { return oSystem.VersionString; }
        }

        public int MajorVersion
        {
            // Read from the Version built in the constructor, so this is the majorVersion
            // argument.
            get { return oSystem.Version.Major; }
        }

        /// <summary>
        /// Null when the entry was given no minor version, even though Version shows 0 for it.
        /// </summary>
        public int? MinorVersion
        {
            get { return minorVersion; }
        }

        public WindowsProductTypes? ProductType
        {
            get { return productType; }
        }

        public bool Is64Bit
        {
            get { return is64Bit; }
        }

        public OperatingSystems SupersededByOs
        {
            get { return supersededByOs; }
        }

        public bool IsSupersededOs
        {
            // True whenever SupersededByOs is non-zero, whether or not that value resolves to an
            // entry.
            get { return !IsNullOrEmpty(SupersededByOs); }
        }

        public OperatingSystemInfo SupersededByOsInfo
        {
            get
            {
                // Resolved through the exact-key lookup on first read and then cached. A value
                // that resolves to nothing leaves the field null, so the lookup runs again on
                // every read.
                if (!IsNullOrEmpty(SupersededByOs) && supersededByOsinfo == null)
                    supersededByOsinfo = GetOperatingSystemInfo(SupersededByOs);
                return supersededByOsinfo;
            }
        }

        public OperatingSystems ReplacesOs
        {
            get { return replacesOs; }
        }

        public bool IsReplacementOs
        {
            get { return !IsNullOrEmpty(ReplacesOs); }
        }

        public OperatingSystemInfo ReplacesOsInfo
        {
            get
            {
                // Same lazy resolution as SupersededByOsInfo, but for ReplacesOs.
                if (!IsNullOrEmpty(ReplacesOs) && replacesOsInfo == null)
                    replacesOsInfo = GetOperatingSystemInfo(ReplacesOs);
                return replacesOsInfo;
            }
        }

        public bool IsSupported
        {
            get { return isSupported; }
        }

        public string FunkyString
        {
            // Joins the platform name, the two-part version and 8 or 4 by Is64Bit with hyphens: a
            // 64-bit Win32NT entry with version 6.1 gives "Win32NT-6.1-8".
            get { return string.Format("{0}-{1}-{2}", Platform, Version.ToString(), Is64Bit ? 8 : 4); }
        }

        #endregion Properties

        public override string ToString()
        {
            // Returns FriendlyName, so an entry prints as its friendly name in lists and string
            // formatting.
            return FriendlyName;
        }
    }
}
