/*
 * Describes the local machine's BIOS as an XML-serializable object whose nine properties are each
 * filled lazily by a WMI query against Win32_BIOS the first time they are read. Every getter
 * follows the same pattern: if its backing field is still unset it stores a fallback (the Unknown
 * resource string, or false for the SMBIOS flag), runs a one-column query and overwrites the
 * fallback with each returned row, then returns the cached field. Setters write the same fields,
 * so a value assigned directly or by XmlSerializer during deserialization suppresses the query.
 * The release date passes through ToDateTime, which parses the WMI datetime text before it is
 * reduced to a short date string.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Management;

namespace SyteVia.Common.Client
{
    /// <summary>
    /// Serializes as an element named bios. Because XmlSerializer reads every public property
    /// through its getter, serializing a fresh instance runs all nine WMI queries.
    /// </summary>
    [XmlRoot("bios")]
    public class BIOS
    {
        #region Private Members

        /// <summary>
        /// Backing caches for the properties; null means not yet read, which is what makes a getter
        /// query WMI, so assigning null through a setter makes the next read query again.
        /// </summary>
        private string _biosVersion;
        private string _smBIOSBIOSVersion;
        private string _smBIOSMinorVersion;
        private string _smBIOSMajorVersion;
        private string _biosDescription;
        private string _biosReleaseDate;
        private string _biosManufacturer;
        private string _biosSerialNumber;
        /// <summary>
        /// Nullable so that not yet read can be told apart from a genuine false.
        /// </summary>
        private bool? _smBIOSPresent;

        #endregion

        #region Public Properties

        /// <summary>
        /// The Order values 0 through 8 fix the sequence of child elements in the XML, which
        /// differs from the field declaration order above.
        /// </summary>
        [XmlElement("biosVersion", Order = 0)]
        public string BIOSVersion
        {
            get
            {
                #region Read BIOS Version

                //Use a try/catch just in case there is an error        
                try
                {
                    //read the value from WMI only once
                    if (_biosVersion == null)
                    {
                        // The fallback is stored before querying, so a query that returns no rows,
                        // or one that throws, leaves this value rather than null.
                        _biosVersion = Properties.Resources.Unknown;
                        ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select Version from Win32_BIOS");
                        // If WMI returns several instances, each overwrites the field and the last
                        // one wins.
                        foreach (ManagementObject bios in searcher.Get())
                        {
                            // A null Version makes ToString throw; the catch below then returns
                            // the Unknown fallback stored above.
                            _biosVersion = bios["Version"].ToString().Trim();
                        }
                    }
                    return _biosVersion;
                }
                catch(Exception)
                {
                    //return whatever has been stored so far
                    return _biosVersion;
                }

                #endregion
            }
            // Used by XmlSerializer when reading XML; once a non-null value is set here, the
            // getter returns it without touching WMI.
            set { _biosVersion = value; }
        }

        [XmlElement("biosDescription", Order = 1)]
        public string BIOSDescription
        {
            get
            {
                #region Read BIOS Description

                //Use a try/catch just in case there is an error        
                try
                {
                    //read the value from WMI only once
                    if (_biosDescription == null)
                    {
                        _biosDescription = Properties.Resources.Unknown;
                        ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select Description from Win32_BIOS");
                        foreach (ManagementObject bios in searcher.Get())
                        {
                            _biosDescription = bios["Description"].ToString().Trim();
                        }
                    }
                    return _biosDescription;
                }
                catch(Exception)
                {
                    //return whatever has been stored so far
                    return _biosDescription;
                }

                #endregion
            }
            set { _biosDescription = value; }
        }

        [XmlElement("biosReleaseDate", Order = 2)]
        public string BIOSReleaseDate
        {
            get
            {
                #region Read BIOS Release Date

                //Use a try/catch just in case there is an error        
                try
                {
                    //read the value from WMI only once
                    if (_biosReleaseDate == null)
                    {
                        _biosReleaseDate = Properties.Resources.Unknown;
                        ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select ReleaseDate from Win32_BIOS");
                        foreach (ManagementObject bios in searcher.Get())
                        {
                            // ToDateTime returns DateTime.MinValue for input that is not 25
                            // characters long, so a malformed date becomes the short-date form of
                            // MinValue instead of staying Unknown.
                            DateTime releaseDate = ToDateTime(bios["ReleaseDate"].ToString());
                            // Formatted with the current culture's short date pattern, so the same
                            // BIOS date can serialize as different text on differently configured
                            // machines.
                            _biosReleaseDate = releaseDate.ToShortDateString();
                        }
                    }
                    return _biosReleaseDate;
                }
                catch(Exception)
                {
                    //return whatever has been stored so far
                    return _biosReleaseDate;
                }

                #endregion
            }
            set { _biosReleaseDate = value; }
        }

        [XmlElement("biosManufacturer", Order = 3)]
        public string BIOSManufacturer
        {
            get
            {
                #region Read BIOS Manufacturer

                //Use a try/catch just in case there is an error        
                try
                {
                    //read the value from WMI only once
                    if (_biosManufacturer == null)
                    {
                        _biosManufacturer = Properties.Resources.Unknown;
                        ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select Manufacturer from Win32_BIOS");
                        foreach (ManagementObject bios in searcher.Get())
                        {
                            _biosManufacturer = bios["Manufacturer"].ToString().Trim();
                        }
                    }
                    return _biosManufacturer;
                }
                catch(Exception)
                {
                    //return whatever has been stored so far
                    return _biosManufacturer;
                }

                #endregion
            }
            set { _biosManufacturer = value; }
        }

        [XmlElement("biosSerialNumber", Order = 4)]
        public string BIOSSerialNumber
        {
            get
            {
                #region Read BIOS Serial Number

                //Use a try/catch just in case there is an error        
                try
                {
                    //read the value from WMI only once
                    if (_biosSerialNumber == null)
                    {
                        _biosSerialNumber = Properties.Resources.Unknown;
                        // The serial number is the firmware's text trimmed of surrounding
                        // whitespace; an all-blank value ends up as an empty string, not Unknown.
                        ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select SerialNumber from Win32_BIOS");
                        foreach (ManagementObject bios in searcher.Get())
                        {
                            _biosSerialNumber = bios["SerialNumber"].ToString().Trim();
                        }
                    }
                    return _biosSerialNumber;
                }
                catch(Exception)
                {
                    //return whatever has been stored so far
                    return _biosSerialNumber;
                }

                #endregion
            }
            set { _biosSerialNumber = value; }
        }

        [XmlElement("smBIOSBIOSVersion", Order = 5)]
        public string SMBIOSBIOSVersion
        {
            get
            {
                #region Read SMBIOS BIOS Version

                //Use a try/catch just in case there is an error        
                try
                {
                    //read the value from WMI only once
                    if (_smBIOSBIOSVersion == null)
                    {
                        _smBIOSBIOSVersion = Properties.Resources.Unknown;
                        ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select SMBIOSBIOSVersion from Win32_BIOS");
                        foreach (ManagementObject bios in searcher.Get())
                        {
                            _smBIOSBIOSVersion = bios["SMBIOSBIOSVersion"].ToString().Trim();
                        }
                    }
                    return _smBIOSBIOSVersion;
                }
                catch(Exception)
                {
                    //return whatever has been stored so far
                    return _smBIOSBIOSVersion;
                }

                #endregion
            }
            set { _smBIOSBIOSVersion = value; }
        }

        [XmlElement("smBIOSMajorVersion", Order = 6)]
        public string SMBIOSMajorVersion
        {
            get
            {
                #region Read SMBIOS Major Version

                //Use a try/catch just in case there is an error        
                try
                {
                    //read the value from WMI only once
                    if (_smBIOSMajorVersion == null)
                    {
                        _smBIOSMajorVersion = Properties.Resources.Unknown;
                        ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select SMBIOSMajorVersion from Win32_BIOS");
                        foreach (ManagementObject bios in searcher.Get())
                        {
                            // The major and minor SMBIOS numbers are kept as trimmed text of the
                            // WMI value, not as integers.
                            _smBIOSMajorVersion = bios["SMBIOSMajorVersion"].ToString().Trim();
                        }
                    }
                    return _smBIOSMajorVersion;
                }
                catch(Exception)
                {
                    //return whatever has been stored so far
                    return _smBIOSMajorVersion;
                }

                #endregion
            }
            set { _smBIOSMajorVersion = value; }
        }

        [XmlElement("smBIOSMinorVersion", Order = 7)]
        public string SMBIOSMinorVersion
        {
            get
            {
                #region Read SMBIOS Minor Version

                //Use a try/catch just in case there is an error        
                try
                {
                    //read the value from WMI only once
                    if (_smBIOSMinorVersion == null)
                    {
                        _smBIOSMinorVersion = Properties.Resources.Unknown;
                        ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select SMBIOSMinorVersion from Win32_BIOS");
                        foreach (ManagementObject bios in searcher.Get())
                        {
                            _smBIOSMinorVersion = bios["SMBIOSMinorVersion"].ToString().Trim();
                        }
                    }
                    return _smBIOSMinorVersion;
                }
                catch(Exception)
                {
                    //return whatever has been stored so far
                    return _smBIOSMinorVersion;
                }

                #endregion
            }
            set { _smBIOSMinorVersion = value; }
        }

        [XmlElement("smBIOSPresent", Order = 8)]
        public bool SMBIOSPresent
        {
            get
            {
                #region Read SMBIOS Present

                //Use a try/catch just in case there is an error        
                try
                {
                    //read the value from WMI only once
                    if (!_smBIOSPresent.HasValue)
                    {
                        // Setting false before the query gives the nullable a value, so the Value
                        // reads below, including the one in the catch block, have something to
                        // return.
                        _smBIOSPresent = false;
                        ManagementObjectSearcher searcher = new ManagementObjectSearcher("Select SMBIOSPresent from Win32_BIOS");
                        foreach (ManagementObject bios in searcher.Get())
                        {
                            // Convert.ToBoolean parses the text form of the WMI boolean, such as
                            // True or False; text it cannot parse throws, and the catch returns
                            // the false stored above.
                            _smBIOSPresent = Convert.ToBoolean(bios["SMBIOSPresent"].ToString().Trim());
                        }
                    }
                    return _smBIOSPresent.Value;
                }
                catch(Exception)
                {
                    //return whatever has been stored so far
                    return _smBIOSPresent.Value;
                }

                #endregion
            }
            set { _smBIOSPresent = value; }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Parses a 25-character WMI datetime string by fixed character positions. For example,
        /// 20090615123045.123456+060 yields year 2009, month 6, day 15, 12:30:45 and 123
        /// milliseconds.
        /// </summary>
        private DateTime ToDateTime(string wmiDate)
        {
            // Any field written as asterisks keeps these defaults; the year falls back to the
            // current year, not to a fixed one.
            int year = DateTime.Now.Year;
            int month = 1;
            int day = 1;
            int hour = 0;
            int minute = 0;
            int second = 0;
            int ms = 0;

            string wmiValue = wmiDate;
            string strValue = string.Empty;

            // Empty, null or wrong-length input yields DateTime.MinValue rather than an exception.
            if (wmiValue == string.Empty)
            {
                return DateTime.MinValue;
            }
            if (wmiValue == null)
            {
                return DateTime.MinValue;
            }
            if (wmiValue.Length != 25)
            {
                return DateTime.MinValue;
            }

            strValue = wmiValue.Substring(0, 4);
            if ("****" != strValue)
            {
                // int.Parse throws on non-digit text. The exception propagates to the
                // BIOSReleaseDate getter, whose catch returns Unknown.
                year = int.Parse(strValue);
            }

            strValue = wmiValue.Substring(4, 2);

            if ("**" != strValue)
            {
                month = int.Parse(strValue);
            }

            strValue = wmiValue.Substring(6, 2);
            if ("**" != strValue)
            {
                day = int.Parse(strValue);
            }

            strValue = wmiValue.Substring(8, 2);
            if ("**" != strValue)
            {
                hour = int.Parse(strValue);
            }
            strValue = wmiValue.Substring(10, 2);
            if ("**" != strValue)
            {
                minute = int.Parse(strValue);
            }

            strValue = wmiValue.Substring(12, 2);
            if ("**" != strValue)
            {
                second = int.Parse(strValue);
            }

            // Position 14 holds the dot, so only the first three of the six fraction digits are
            // read, as milliseconds. The trailing UTC offset is never read, so the result carries
            // no time zone adjustment.
            strValue = wmiValue.Substring(15, 3);
            if ("***" != strValue)
            {
                ms = int.Parse(strValue);
            }

            // The DateTime constructor throws on out-of-range parts such as month 13 or day 31 in
            // a 30-day month, and the getter's catch likewise turns that into Unknown.
            return new DateTime(year, month, day, hour, minute, second, ms);
        }

        #endregion
    }
}
