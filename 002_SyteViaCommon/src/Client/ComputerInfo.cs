/*
 * Collects a description of the local Windows machine, covering hardware, display, OS, domain
 * membership and anti-virus, mostly through WMI queries, with help from the registry, Environment
 * and DriveInfo. It also exposes machine and user tokens kept in a lazily created LicenseFile.
 * Most properties work out their value on first read and cache it in a private field, using null,
 * an empty nullable or zero to mean "not loaded yet", so later reads skip the query. Failures
 * inside a getter are swallowed and give a placeholder (a Resources text, 0, false or a Screen
 * fallback) instead of an exception. Processor reads Processors, HasCDRom and FreeHDSpace read the
 * cached Drives, and every token check goes through LicenseFile.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Management;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using SyteVia.Common.Properties;

namespace SyteVia.Common.Client
{
    /// <summary>
    /// Per-instance cache of machine facts. Each getter queries at most once per instance unless
    /// its cached value is still the "not loaded" marker after a query, for example zero memory or
    /// zero resolution, in which case the next read queries again.
    /// </summary>
    public sealed class ComputerInfo : ClientBase
    {
        /// <summary>
        /// Lookup from the registry DirectX version text to an index that DirectXVersion turns into
        /// a display string. It is static, so it is built on the first DirectXVersion read of any
        /// instance and then shared by all instances.
        /// </summary>
        private static Dictionary<string, int> directXVersionDictionary;

        /// <summary>
        /// Created on first use by the LicenseFile property; never read this field directly,
        /// because it stays null until that property runs.
        /// </summary>
        private LicenseFile licenseFile;
        private string manufacturer;
        private string model;
        private string computerName;
        private string motherboardManufacturer;
        private string motherboardModel;
        private string[] processors;
        /// <summary>
        /// Zero means "not loaded", so a machine where the query yields nothing or fails before
        /// adding is queried again on every read.
        /// </summary>
        private double memory;
        /// <summary>
        /// Holds boxed doubles. ProcessorSpeed copies it into a double[] on each read, so callers
        /// never get the cached list itself.
        /// </summary>
        private ArrayList processorSpeed;
        private DriveInfo[] drives;
        private string processor;
        private int bitsPerPixel;
        private int horizontalResolution;
        private Version pixelShaderVersion;
        private string soundCard;
        private int verticalResolution;
        private TrialDownload trialDownload;
        private BIOS bios;
        private CPUID cpuId;
        private string oSInstallDate;
        private string domain;
        private string directXVersion;
        private InstalledAV installedAntiVirus;
        private long videoMemory;
        /// <summary>
        /// Empty means "use the default license file". The three-argument constructor replaces it
        /// with the given name, and null behaves like empty because both checks use IsNullOrEmpty.
        /// </summary>
        private string filterLicenseFile = string.Empty;
        /// <summary>
        /// The nullable fields below use "no value" as the not-loaded marker, so a real false or
        /// enum value is still cached after the first read.
        /// </summary>
        private OperatingSystems ? operatingSystem = null;
        private bool? hasCDRom = null;
        private bool? hasDVDRom = null;
        private bool? isDomainPC = null;

        public ComputerInfo(string distributorName, string productName)
            : base(distributorName, productName)
        {
        }

        /// <summary>
        /// Same as the two-argument constructor, but LicenseFile will be opened with
        /// licenseFileName instead of the default.
        /// </summary>
        public ComputerInfo(string distributorName, string productName, string licenseFileName)
            : base(distributorName, productName)
        {
            this.filterLicenseFile = licenseFileName;
        }

        /// <summary>
        /// Builds the LicenseFile once, on first access. The constructor overload is chosen by
        /// filterLicenseFile at that moment. The two conditions exclude each other, and because
        /// both also require a null field, the instance is never replaced afterwards.
        /// </summary>
        private LicenseFile LicenseFile
        {
            get
            {
                if (string.IsNullOrEmpty(filterLicenseFile) && this.licenseFile == null)
                    this.licenseFile = new LicenseFile(DistributorName, ProductName);

                if (!string.IsNullOrEmpty(this.filterLicenseFile) && this.licenseFile == null)
                    this.licenseFile = new LicenseFile(DistributorName, ProductName, this.filterLicenseFile);
                return this.licenseFile;
            }
        }

        public string MachineToken
        {
            get
            {
                return this.LicenseFile.MachineToken;
            }
        }

        /// <summary>
        /// A token counts as present only when it is not null, not empty and not the text form of
        /// Guid.Empty. A blank or zeroed token is therefore treated as absent.
        /// </summary>
        public bool HasMachineToken
        {
            get
            {
                string token = MachineToken;
                return (!String.IsNullOrEmpty(token) && token != Guid.Empty.ToString());
            }
        }

        /// <summary>
        /// The machine token parsed as a Guid through SafeValue.Guid. HasUUID gives the same answer
        /// as HasMachineToken, so check it before trusting this value.
        /// </summary>
        public Guid UUID
        {
            get
            {
                return SafeValue.Guid(MachineToken);
            }
        }

        public bool HasUUID
        {
            get
            {
                return HasMachineToken;
            }
        }

        /// <summary>
        /// The setter ignores null. Otherwise it stores the token and then calls CreateLicenseFile.
        /// The store must come first so the written file holds the new token.
        /// </summary>
        public string UserToken
        {
            get
            {
                return this.LicenseFile.UserToken;
            }
            set
            {
                if (value != null)
                {
                    this.LicenseFile.UserToken = value;
                    this.LicenseFile.CreateLicenseFile();
                }
            }
        }

        public bool HasUserToken
        {
            get
            {
                string token = UserToken;
                return (!String.IsNullOrEmpty(token) && token != Guid.Empty.ToString());
            }
        }

        /// <summary>
        /// The setter passes value.ToString() through the UserToken setter, so setting a key also
        /// rewrites the license file. The getter parses UserToken back through SafeValue.Guid.
        /// </summary>
        public Guid RegistrationKey
        {
            get
            {
                return SafeValue.Guid(UserToken);
            }
            set
            {
                UserToken = value.ToString();
            }
        }

        public bool HasRegistrationKey
        {
            get
            {
                return HasUserToken;
            }
        }

        /// <summary>
        /// Created empty on first read and shared by later reads. Nothing in this class fills it.
        /// </summary>
        public TrialDownload TrialDownloadData
        {
            get
            {
                if (this.trialDownload == null)
                    this.trialDownload = new TrialDownload();
                return this.trialDownload;
            }
        }

        /// <summary>
        /// The field is set to Resources.Unknown before the query. An empty result or an exception,
        /// for example a null Vendor making ToString throw, still leaves a cached non-null value,
        /// and the query never runs again. When the query returns several rows, the last row's
        /// value is kept.
        /// </summary>
        public String Manufacturer
        {
            get
            {
                try
                {
                    if (manufacturer == null)
                    {
                        manufacturer = Resources.Unknown;

                        // Reference URL:http://msdn.microsoft.com/en-us/library/windows/desktop/dd392340(v=vs.85).aspx
                        ManagementObjectSearcher MOS = new ManagementObjectSearcher(@"Select Vendor from Win32_ComputerSystemProduct");
                        foreach (ManagementObject MO in MOS.Get())
                        {
                            manufacturer = MO["Vendor"].ToString().Trim();
                        }
                    }

                    return manufacturer;
                }
                catch (Exception)
                {
                    return manufacturer;
                }
            }
        }

        /// <summary>
        /// Same pattern as Manufacturer, reading the Name column of Win32_ComputerSystemProduct.
        /// Unknown is cached if nothing is read.
        /// </summary>
        public String Model
        {
            get
            {
                try
                {
                    if (model == null)
                    {
                        model = Resources.Unknown;

                        // Reference URL: http://msdn.microsoft.com/en-us/library/windows/desktop/aa394572(v=vs.85).aspx
                        ManagementObjectSearcher MOS = new ManagementObjectSearcher(@"Select Name from Win32_ComputerSystemProduct");
                        foreach (ManagementObject MO in MOS.Get())
                        {
                            model = MO["Name"].ToString().Trim();
                        }
                    }

                    return model;
                }
                catch (Exception)
                {
                    return model;
                }
            }
        }

        /// <summary>
        /// Reads Win32_BaseBoard.Manufacturer with the same Unknown-first caching. On a multi-row
        /// result the last board wins.
        /// </summary>
        public string MotherboardManufacturer
        {
            get
            {
                try
                {
                    if (motherboardManufacturer == null)
                    {
                        motherboardManufacturer = Resources.Unknown;

                        ManagementObjectSearcher MOS = new ManagementObjectSearcher("Select Manufacturer From Win32_BaseBoard");
                        foreach (ManagementObject MO in MOS.Get())
                        {
                            motherboardManufacturer = MO["Manufacturer"].ToString().Trim();
                        }
                    }

                    return motherboardManufacturer;
                }
                catch (Exception)
                {
                    return motherboardManufacturer;
                }
            }
        }

        /// <summary>
        /// Reads Win32_BaseBoard.Product, the board model, with the same caching and last-row-wins
        /// rule as MotherboardManufacturer.
        /// </summary>
        public String MotherboardModel
        {
            get
            {
                try
                {
                    if (motherboardModel == null)
                    {
                        motherboardModel = Resources.Unknown;

                        // Reference URL: http://msdn.microsoft.com/en-us/library/windows/desktop/aa394563(v=vs.85).aspx
                        ManagementObjectSearcher MOS = new ManagementObjectSearcher("Select Product From Win32_BaseBoard");
                        foreach (ManagementObject MO in MOS.Get())
                        {
                            motherboardModel = MO["Product"].ToString().Trim();
                        }
                    }

                    return motherboardModel;
                }
                catch (Exception)
                {
                    return motherboardModel;

                }
            }
        }

        /// <summary>
        /// Created on first read and reused by later reads. Whatever the BIOS constructor gathers
        /// is done once per ComputerInfo.
        /// </summary>
        public BIOS BIOS
        {
            get
            {
                if (bios == null)
                    bios = new BIOS();
                return bios;
            }
        }

        /// <summary>
        /// Loaded once with this instance's distributor and product names and cached.
        /// </summary>
        public CPUID CPUID
        {
            get
            {
                if (cpuId == null)
                    cpuId = CPUID.Load(DistributorName, ProductName);
                return cpuId;
            }
        }

        /// <summary>
        /// Environment.MachineName captured on first read. Unlike MachineName below, later renames
        /// are not seen.
        /// </summary>
        public string ComputerName
        {
            get
            {
                if (computerName == null)
                    computerName = Environment.MachineName;
                return computerName;
            }
        }

        /// <summary>
        /// Asks OSUtility once and caches the enum in the nullable field, so later reads skip the
        /// call.
        /// </summary>
        public OperatingSystems OperatingSystem
        {
            get
            {
                if (!operatingSystem.HasValue)
                    operatingSystem = OSUtility.GetOperatingSystemInfo().OperatingSystemEnum;
                return operatingSystem.Value;
            }
        }

        /// <summary>
        /// Gets the processor.
        /// </summary>
        /// <value>The processor.</value>
        public String Processor
        {
            // Uses the last entry of Processors, so on a two-socket machine it gives the second
            // name. If Processors is empty, Unknown is cached. If Processors returned null after a
            // failed query, reading Length throws and the catch returns the Unknown already
            // stored.
            get
            {
                try
                {
                    if (processor == null)
                    {
                        processor = Resources.Unknown;
                        if (this.Processors.Length > 0)
                            processor = this.Processors[this.Processors.Length - 1];
                    }

                    return processor;
                }
                catch (Exception)
                {
                    return processor;
                }
            }
        }

        /// <summary>
        /// Gets the processors.
        /// </summary>
        /// <value>The processors.</value>
        public String[] Processors
        {
            // One entry per Win32_Processor row, trimmed. Replace swaps each pair of spaces once,
            // not repeatedly: four spaces become two, and three become two. If the query throws,
            // the field stays null, null is returned and the next read tries again.
            get
            {
                try
                {
                    if (processors == null)
                    {
                        List<string> oList = new List<string>();

                        //Reference URL: http://msdn.microsoft.com/en-us/library/windows/desktop/aa394373(v=vs.85).aspx
                        ManagementObjectSearcher MOS = new ManagementObjectSearcher(@"Select Name from Win32_Processor");
                        foreach (ManagementObject MO in MOS.Get())
                        {
                            string sProcessor = MO["Name"].ToString().Trim();
                            if (sProcessor.Contains("  "))
                                sProcessor = sProcessor.Replace("  ", " ");

                            oList.Add(sProcessor);
                        }

                        processors = oList.ToArray();
                    }
                    return processors;
                }
                catch (Exception)
                {
                    return processors;
                }
            }
        }

        /// <summary>
        /// Adds up TotalPhysicalMemory over all rows. Win32_ComputerSystem normally returns one
        /// row, so this is the installed RAM in bytes. If an exception happens partway, the sum
        /// collected so far is returned.
        /// </summary>
        public double Memory
        {
            get
            {
                try
                {
                    if (memory == 0)
                    {
                        //Reference URL: http://msdn.microsoft.com/en-us/library/windows/desktop/aa394102(v=vs.85).aspx
                        ManagementObjectSearcher MOS = new ManagementObjectSearcher(@"Select TotalPhysicalMemory from Win32_ComputerSystem");
                        foreach (ManagementObject MO in MOS.Get())
                        {
                            memory += Convert.ToUInt64(MO["TotalPhysicalMemory"]);
                        }
                    }

                    return memory;
                }
                catch (Exception)
                {
                    return memory;
                }
            }
        }

        /// <summary>
        /// Snapshot of DriveInfo.GetDrives() from the first read. Drives attached later are not
        /// seen by this property, HasCDRom or FreeHDSpace.
        /// </summary>
        public DriveInfo[] Drives
        {
            get
            {
                if (drives == null)
                    drives = DriveInfo.GetDrives();
                return drives;
            }
        }

        /// <summary>
        /// Rebuilt on every read from the cached drive list, and keyed by drive name. Only fixed
        /// drives are included. A drive whose free space cannot be read is listed with 0 instead of
        /// being left out, so the keys still show every fixed drive.
        /// </summary>
        public Dictionary<String, Int64> FreeHDSpace
        {
            get
            {
                Dictionary<String, Int64> hdSpace = new Dictionary<String, Int64>();
                DriveInfo[] computerDrives = Drives;
                for (int i = 0; i < computerDrives.Length; i++)
                {
                    DriveInfo computerDrive = computerDrives[i];
                    if (computerDrive.DriveType == DriveType.Fixed)
                    {
                        try
                        {
                            hdSpace.Add(computerDrive.Name, computerDrive.TotalFreeSpace);
                        }
                        catch (IOException)
                        {
                            hdSpace.Add(computerDrive.Name, 0);
                        }
                        catch (UnauthorizedAccessException)
                        {
                            hdSpace.Add(computerDrive.Name, 0);
                        }
                    }
                }

                return hdSpace;
            }
        }

        /// <summary>
        /// Speeds are in hertz, one entry per Win32_Processor row. The value is parsed from the
        /// processor name when it holds a frequency, and otherwise taken from MaxClockSpeed.
        /// </summary>
        public double[] ProcessorSpeed
        {
            get
            {
                if (processorSpeed == null)
                {
                    try
                    {
                        processorSpeed = new ArrayList();
                        //Reference URL: http://msdn.microsoft.com/en-us/library/windows/desktop/aa394373(v=vs.85).aspx
                        ManagementObjectSearcher MOS = new ManagementObjectSearcher(@"Select Name, MaxClockSpeed from Win32_Processor");
                        foreach (ManagementObject MO in MOS.Get())
                        {
                            string name = MO["Name"].ToString();
                            // Matches a number of at least two digits with optional dots, optional
                            // spaces and a unit such as GHz. For "CPU @ 3.40GHz" the match is
                            // "3.40GHz". With no match, the result is the empty string.
                            string pattern = @"\d+\.*\d+\ *[G,M,K,g,m,k][H,h]z";
                            string replacement = Regex.Match(name, pattern,
                            RegexOptions.CultureInvariant).ToString();

                            // type stays empty when the match ends in none of the Resources unit
                            // texts. IndexOf("") is then 0, so the substring is empty, speed stays
                            // 0 and 0 is added for that processor.
                            string type = string.Empty;
                            double speed = 0;
                            if (replacement.EndsWith(Resources.GHz))
                            {
                                type = Resources.GHz;
                            }
                            else if (replacement.EndsWith(Resources.MHz))
                            {
                                type = Resources.MHz;
                            }
                            else if (replacement.EndsWith(Resources.KHz))
                            {
                                type = Resources.KHz;
                            }
                            else if (replacement.EndsWith(Resources.Hz))
                            {
                                type = Resources.Hz;
                            }

                            if (replacement != string.Empty)
                            {
                                // A fixed "." separator keeps parsing the same under any culture,
                                // so "3.40" is 3.4 even where the current culture uses a comma.
                                NumberFormatInfo nfi = new NumberFormatInfo();
                                nfi.NumberDecimalSeparator = ".";

                                replacement = replacement.Substring(0, replacement.IndexOf(type));
                                if (replacement != string.Empty)
                                    speed = Convert.ToDouble(replacement, nfi);

                                // The switch compares type to literal unit texts, so the scaling
                                // applies only when the matching Resources text equals one of
                                // them. Example: "3.40GHz" gives 3.4 × 1,000,000,000 =
                                // 3,400,000,000. An "Hz" unit is left unscaled.
                                switch (type)
                                {
                                    case "GHz":
                                        speed *= 1000000000;
                                        break;
                                    case "MHz":
                                        speed *= 1000000;
                                        break;
                                    case "KHz":
                                        speed *= 1000;
                                        break;
                                }

                                this.processorSpeed.Add(speed);
                            }
                            else
                            {
                                //If we failed to read the speed from the processor name then use the MaxClockSpeed value
                                double tempSpeed = Convert.ToDouble(MO["MaxClockSpeed"]);
                                // MaxClockSpeed is reported in megahertz, so 3400 becomes
                                // 3,400,000,000 Hz, the same unit as the name-parsed path.
                                tempSpeed *= 1000000;
                                this.processorSpeed.Add(tempSpeed);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // The list was already created before the query, so a failure appends 0 to
                        // whatever speeds were collected and caches the result. Later reads do not
                        // query again.
                        processorSpeed.Add(0.0);
                    }
                }

                return (double[])processorSpeed.ToArray(typeof(double));
            }
        }

        /// <summary>
        /// Set to false before scanning, so a machine with no optical drive still caches an answer.
        /// The scan stops at the first drive DriveInfo reports as CDRom.
        /// </summary>
        public bool HasCDRom
        {
            get
            {
                if (!hasCDRom.HasValue)
                {
                    hasCDRom = false;
                    DriveInfo[] drives = this.Drives;
                    for (int i = 0; i < drives.Length; i++)
                    {
                        DriveInfo drive = drives[i];
                        if (drive.DriveType == DriveType.CDRom)
                        {
                            hasCDRom = true;
                            break;
                        }
                    }
                }

                return (bool)hasCDRom;
            }
        }

        /// <summary>
        /// Delegates to DVDDetection once and caches its answer. Unlike HasCDRom, it does not use
        /// the cached Drives list.
        /// </summary>
        public bool HasDVDRom
        {
            get
            {
                if (!hasDVDRom.HasValue)
                {
                    DVDDetection dvdInfo = new DVDDetection();
                    hasDVDRom = dvdInfo.HasAtLeastOneDvdDrive;
                }

                return hasDVDRom.Value;
            }
        }

        /// <summary>
        /// Zero means not loaded. With several video controllers, the last row's value wins. If the
        /// query or parsing throws, for example on a null property, the primary screen's
        /// working-area width is used instead. That area excludes docked bars such as the taskbar,
        /// so it can be smaller than the true resolution.
        /// </summary>
        public int HorzontalResolution
        {
            get
            {
                if (horizontalResolution == 0)
                {
                    try
                    {
                        //Reference URL: http://msdn.microsoft.com/en-us/library/windows/desktop/aa394122(v=vs.85).aspx
                        ManagementObjectSearcher MOS = new ManagementObjectSearcher(@"Select CurrentHorizontalResolution from Win32_VideoController");
                        foreach (ManagementObject MO in MOS.Get())
                        {
                            horizontalResolution = Convert.ToInt32(MO["CurrentHorizontalResolution"].ToString());
                        }
                    }
                    catch (Exception)
                    {
                        horizontalResolution = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;
                    }
                }

                return horizontalResolution;
            }
        }

        /// <summary>
        /// Same as HorzontalResolution, but for height. The fallback also uses the primary screen's
        /// working area, which can be shorter than the full screen.
        /// </summary>
        public int VerticalResolution
        {
            get
            {
                if (verticalResolution == 0)
                {
                    try
                    {
                        //Reference URL: http://msdn.microsoft.com/en-us/library/windows/desktop/aa394122(v=vs.85).aspx
                        ManagementObjectSearcher MOS = new ManagementObjectSearcher(@"Select CurrentVerticalResolution from Win32_VideoController");
                        foreach (ManagementObject MO in MOS.Get())
                        {
                            verticalResolution = Convert.ToInt32(MO["CurrentVerticalResolution"].ToString());
                        }
                    }
                    catch (Exception)
                    {
                        verticalResolution = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Height;
                    }
                }

                return verticalResolution;
            }
        }

        /// <summary>
        /// Resources.None is cached first, so an empty result or failure leaves it in place. Only
        /// the first row is read, and a DateTime.MinValue result keeps None.
        /// </summary>
        public String OSInstallDate
        {
            get
            {
                try
                {
                    if (this.oSInstallDate == null)
                    {
                        this.oSInstallDate = Resources.None;

                        // http://msdn.microsoft.com/en-us/library/windows/desktop/aa394239(v=vs.85).aspx
                        ManagementObjectSearcher MOS = new ManagementObjectSearcher("Select InstallDate from Win32_OperatingSystem");
                        foreach (ManagementObject MO in MOS.Get())
                        {
                            DateTime installDate = System.Management.ManagementDateTimeConverter.ToDateTime(Convert.ToString(MO["InstallDate"]));
                            if (installDate != DateTime.MinValue)
                                this.oSInstallDate = installDate.ToString(new System.Globalization.CultureInfo("en-US"));
                            break;
                        }
                    }

                    return oSInstallDate;
                }
                catch (Exception)
                {
                    return oSInstallDate;

                }
            }

        }

        /// <summary>
        /// Reads the DirectX Version value from HKLM and maps it in two steps. The dictionary gives
        /// an index, and the switch turns that index into a display string. Any version text not in
        /// the table gives "0.00". A missing key or value makes a lookup or ToString throw, and the
        /// catch then also caches "0.00".
        /// </summary>
        public String DirectXVersion
        {
            get
            {
                try
                {
                    if (this.directXVersion == null)
                    {
                        RegistryKey registryKey = null;
                        string directXVersionString = null;
                        int type;
                        if (registryKey == null)
                            registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\DirectX");

                        if (registryKey != null)
                            directXVersionString = registryKey.GetValue("Version").ToString();
                        if (directXVersionString != null)
                            registryKey.Close();

                        // Builds the shared table on first use. Several registry spellings map to
                        // the same display string, for example indexes 13 and 14 both give "9.0".
                        if (directXVersionDictionary == null)
                        {
                            Dictionary<string, int> cd = new Dictionary<string, int>(21);
                            cd.Add("4.02.0095", 0);         //DirectX 1.0
                            cd.Add("4.03.00.1096", 1);      //DirectX 2.0
                            cd.Add("4.04.0068", 2);         //DirectX 3.0
                            cd.Add("4.04.0069", 3);         //DirectX 3.0
                            cd.Add("4.05.00.0155", 4);      //DirectX 5.0
                            cd.Add("4.05.01.1721", 5);      //DirectX 5.0
                            cd.Add("4.05.01.1998", 6);      //DirectX 5.0
                            cd.Add("4.06.02.0436", 7);      //DirectX 6.0
                            cd.Add("4.07.00.0700", 8);      //DirectX 7.0
                            cd.Add("4.07.00.0716", 9);      //DirectX 7.0a
                            cd.Add("4.08.00.0400", 10);     //DirectX 8.0
                            cd.Add("4.08.01.0881", 11);     //DirectX 8.1
                            cd.Add("4.08.01.0810", 12);     //DirectX 8.1
                            cd.Add("4.09.0000.0900", 13);   //DirectX 9.0
                            cd.Add("4.09.00.0900", 14);     //DirectX 9.0
                            cd.Add("4.09.0000.0901", 15);   //DirectX 9.0a
                            cd.Add("4.09.00.0901", 16);     //DirectX 9.0a
                            cd.Add("4.09.0000.0902", 17);   //DirectX 9.0b
                            cd.Add("4.09.00.0902", 18);     //DirectX 9.0b
                            cd.Add("4.09.00.0904", 19);     //DirectX 9.0c
                            cd.Add("4.09.0000.0904", 20);   //DirectX 9.0c
                            directXVersionDictionary = cd;
                        }

                        if (directXVersionDictionary.TryGetValue(directXVersionString, out type))
                            switch (type)
                            {
                                case 0: directXVersion = "1.0"; break;
                                case 1: directXVersion = "2.0"; break;
                                case 2: directXVersion = "3.0"; break;
                                case 3: directXVersion = "3.0"; break;
                                case 4: directXVersion = "5.0"; break;
                                case 5: directXVersion = "5.0"; break;
                                case 6: directXVersion = "5.0"; break;
                                case 7: directXVersion = "6.0"; break;
                                case 8: directXVersion = "7.0"; break;
                                case 9: directXVersion = "7.0a"; break;
                                case 10: directXVersion = "8.0"; break;
                                case 11: directXVersion = "8.1"; break;
                                case 12: directXVersion = "8.1"; break;
                                case 13: directXVersion = "9.0"; break;
                                case 14: directXVersion = "9.0"; break;
                                case 15: directXVersion = "9.0a"; break;
                                case 16: directXVersion = "9.0a"; break;
                                case 17: directXVersion = "9.0b"; break;
                                case 18: directXVersion = "9.0b"; break;
                                case 19: directXVersion = "9.0c"; break;
                                case 20: directXVersion = "9.0c"; break;
                                default: directXVersion = "0.00"; break;
                            }
                        else
                            directXVersion = "0.00";
                    }
                    return this.directXVersion;
                }
                catch (Exception)
                {
                    directXVersion = "0.00";
                }
                return this.directXVersion;
            }
        }

        /// <summary>
        /// Zero means not loaded. The last controller's AdapterRAM wins. If a row has a null
        /// AdapterRAM, ToString throws and the value falls back to 0, so the next read queries
        /// again.
        /// </summary>
        public long VideoMemory
        {
            get
            {
                try
                {
                    //Reference URL: http://msdn.microsoft.com/en-us/library/windows/desktop/aa394512(v=vs.85).aspx
                    if (this.videoMemory == 0)
                    {
                        ManagementObjectSearcher MOS = new ManagementObjectSearcher(@"Select AdapterRAM from Win32_VideoController");
                        foreach (ManagementObject MO in MOS.Get())
                            this.videoMemory = Convert.ToInt64(MO["AdapterRAM"].ToString());
                    }

                    return videoMemory;
                }
                catch (Exception)
                {
                    videoMemory = 0;
                }
                return videoMemory;
            }
        }

        /// <summary>
        /// Gets the pixel depth using W32_VideoController.CurrentBitsPerPixel
        /// </summary>
        /// <value>The bits per pixel.</value>
        public Int32 BitsPerPixel
        {
            // Same last-controller rule as the resolutions. On failure it caches the primary
            // screen's BitsPerPixel instead.
            get
            {
                try
                {
                    if (bitsPerPixel == 0)
                    {
                        //Reference URL: http://msdn.microsoft.com/en-us/library/windows/desktop/aa394512(v=vs.85).aspx
                        ManagementObjectSearcher MOS = new ManagementObjectSearcher(@"Select CurrentBitsPerPixel from Win32_VideoController");
                        foreach (ManagementObject MO in MOS.Get())
                            bitsPerPixel = Convert.ToInt32(MO["CurrentBitsPerPixel"].ToString());
                    }
                    return bitsPerPixel;
                }
                catch (Exception)
                {
                    bitsPerPixel = System.Windows.Forms.Screen.PrimaryScreen.BitsPerPixel;
                }
                return bitsPerPixel;
            }
        }

        /// <summary>
        /// Gets the pixel shader version.
        /// </summary>
        /// <value>The pixel shader version.</value>
        public Version PixelShaderVersion
        {
            // Returns a cached 0.0 Version. No query is made, so callers should not read this
            // value as a real shader version.
            get
            {
                try
                {
                    if (pixelShaderVersion == null) pixelShaderVersion = new Version(0, 0);
                    return pixelShaderVersion;
                }
                catch (Exception)
                {
                    return pixelShaderVersion;
                }
            }
        }

        /// <summary>
        /// Method for getting the soundcard
        /// </summary>
        public String SoundCard
        {
            // Only the first Win32_SoundDevice row is used, and its Manufacturer is not trimmed.
            // With no sound device, the cached value stays Resources.None.
            get
            {
                try
                {
                    if (soundCard == null)
                    {
                        soundCard = Resources.None;

                        // http://msdn.microsoft.com/en-us/library/windows/desktop/ee634778(v=vs.85).aspx
                        ManagementObjectSearcher MOS = new ManagementObjectSearcher(@"Select Manufacturer from Win32_SoundDevice");
                        foreach (ManagementObject MO in MOS.Get())
                        {
                            soundCard = MO["Manufacturer"].ToString();
                            break;
                        }
                    }

                    return soundCard;
                }
                catch (Exception)
                {
                    return soundCard;
                }
            }
        }

        /// <summary>
        /// Gets the domain.
        /// </summary>
        /// <value>The domain.</value>
        public String Domain
        {
            // First Win32_ComputerSystem row only. When the query yields nothing or fails,
            // Resources.NotAvailable stays cached.
            get
            {
                try
                {
                    if (domain == null)
                    {
                        domain = Resources.NotAvailable;

                        // Reference URL: http://msdn.microsoft.com/en-us/library/windows/desktop/aa394102(v=vs.85).aspx
                        ManagementObjectSearcher MOS = new ManagementObjectSearcher(@"Select Domain from Win32_ComputerSystem");
                        foreach (ManagementObject MO in MOS.Get())
                        {
                            domain = MO["Domain"].ToString();
                            break;
                        }
                    }

                    return domain;
                }
                catch (Exception)
                {
                    return domain;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is domain PC.
        /// </summary>
        /// <value><c>true</c> if this instance is domain PC; otherwise, <c>false</c>.</value>
        public Boolean IsDomainPC
        {
            // Set to false before querying, so a null PartOfDomain, no rows or an exception after
            // that point all cache false and are never retried.
            get
            {
                try
                {
                    if (isDomainPC == null)
                    {
                        isDomainPC = false;

                        //Reference URL: http://msdn.microsoft.com/en-us/library/windows/desktop/aa394102(v=vs.85).aspx
                        ManagementObjectSearcher MOS = new ManagementObjectSearcher(@"Select PartOfDomain from Win32_ComputerSystem");
                        foreach (ManagementObject MO in MOS.Get())
                        {
                            if (MO["PartOfDomain"] != null)
                                isDomainPC = Convert.ToBoolean(MO["PartOfDomain"]);
                            break;
                        }
                    }

                    return (Boolean)isDomainPC;
                }
                catch (Exception)
                {
                    return false;


                }
            }
        }

        /// <summary>
        /// Gets the anti-virus software.
        /// </summary>
        /// <value>The anti-virus software.</value>
        public InstalledAV InstalledAntiVirus
        {
            // Computed once by GetInstalledAV, which returns a non-null object. Assigning null
            // through the setter makes the next read query again.
            get
            {
                if (installedAntiVirus == null)
                {
                    this.installedAntiVirus = GetInstalledAV();
                }
                return this.installedAntiVirus;
            }
            set
            {
                this.installedAntiVirus = value;
            }
        }

        /// <summary>
        /// Reads the first anti-virus product registered in the Windows Security Center.
        /// </summary>
        /// <returns></returns>
        private InstalledAV GetInstalledAV()
        {
            InstalledAV ret;

            var retAV = new InstalledAV();
            try
            {
                // Get machine name
                string machineName = this.MachineName;
                // Query WMI (WMI namespace determined by OS)
                string scope = @"\\" + machineName + @"\root\SecurityCenter";
                // The scopes are built from the current machine name, so the query runs against
                // this computer through a UNC-style WMI path.
                string scope2 = @"\\" + machineName + @"\root\SecurityCenter2";
                try
                {
                    var MOS = new ManagementObjectSearcher(scope2, "SELECT * FROM AntivirusProduct");
                    foreach (ManagementObject oService in MOS.Get())
                    {
                        retAV.PathToExe = WMIValue(oService, "PathToSignedProductExe");
                        retAV.DisplayName = WMIValue(oService, "DisplayName");
                        retAV.InstanceGUID = WMIValue(oService, "InstanceGUID");
                        retAV.ProductState = WMIValue(oService, "ProductState");
                        ret = retAV;
                        return ret;
                    }

                }
                catch (ManagementException)
                {
                    var MOS = new ManagementObjectSearcher(scope, "SELECT * FROM AntivirusProduct");
                    foreach (ManagementObject oService in MOS.Get())
                    {
                        retAV.PathToExe = WMIValue(oService, "PathToSignedProductExe");
                        retAV.DisplayName = WMIValue(oService, "DisplayName");
                        retAV.InstanceGUID = WMIValue(oService, "InstanceGUID");
                        retAV.ProductState = WMIValue(oService, "ProductState");
                        ret = retAV;
                        return ret;
                    }
                }

                ret = retAV;
            }
            catch (Exception)
            {
                ret = retAV;
            }

            return ret;


        }

        /// <summary>
        /// A helper method to safetly read wmi values from an object that has the potential
        /// to be null.
        /// </summary>
        /// <param name="value">the wmi object to read from</param>
        /// <param name="propertyName">name of the wmi property</param>
        /// <returns>string, never null</returns>
        private String WMIValue(ManagementObject value, string propertyName)
        {
            try
            {
                return SafeValue.String(value[propertyName]);

            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Return System name
        /// </summary>
        public String MachineName
        {
            // Read live from Environment on each call, unlike the cached ComputerName.
            get
            {
                return System.Environment.MachineName;
            }
        }
    }
}
