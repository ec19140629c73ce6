/*
 * Keeps a machine-wide record of processor and chipset details (processor name, package,
 * instructions, code name, host and LPC bridges) in a CPUID.dat configuration file. Load reads
 * that file and, when the file is missing or cannot be read, runs the external program at
 * Resources.CPUIDProcess and reads the file again once it has exited. The shared Instance is
 * replaced only when a load succeeds. ReadXmlItem and WriteXmlElements serialize the same eleven
 * elements, and CopyFrom copies them between objects, each adding to what the base class already
 * handles.
 */
using System;
using System.Diagnostics;
using System.Xml.Serialization;
using SyteVia.Common.Properties;
using SyteVia.Common.Serialization;
using SyteVia.Common.Types;

namespace SyteVia.Common.Client
{
    [XmlRoot("cpuID")]
    public sealed class CPUID : ClientConfigBase
    {
        /// <summary>
        /// Passed to the base constructors as the file name that this configuration is stored
        /// under.
        /// </summary>
        private const string CONFIG_FILENAME = "CPUID.dat";
        private string processorName = null;
        private string specification = null;
        private string package = null;
        private string packageRevision = null;
        private string instructions = null;
        private string codeName = null;
        private string codeNameProcess = null;
        private string hostBridge = null;
        private string hostBridgeRevision = null;
        private string lpcBridge = null;
        private string lpcBridgeRevision = null;

        /// <summary>
        /// Changed only by Load, and only when it returns a non-null result, so a failed load
        /// leaves any earlier instance in place.
        /// </summary>
        private static CPUID instance = null;
        public static CPUID Instance => instance;

        /// <summary>
        /// Returns null if no readable file exists after at most one run of the helper program per
        /// call.
        /// </summary>
        public static CPUID Load(string distributorName, string productName)
        {
            CPUID cpuID = null;

            var configPath = GetConfigFilePath<CPUID>(distributorName, productName);
            // Records whether the helper already ran in this call, so the retry block below cannot
            // start it a second time.
            var cpuIDExecuted = false;

            // First case: there is no usable file yet but the helper program exists, so it runs
            // before any read is tried.
            if (!IOUtility.FileExistsAndNotEmpty(configPath) &&
                IOUtility.FileExistsAndNotEmpty(Resources.CPUIDProcess))
            {
                var p = new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = Resources.CPUIDProcess
                };
                // Blocks until the helper exits so the file check below sees whatever it wrote.
                using (var x = Process.Start(p))
                    x.WaitForExit();

                cpuIDExecuted = true;
            }

            cpuID = null;

            // A file that exists but fails to parse has its exception handled here and leaves
            // cpuID null, which lets the retry below run.
            if (IOUtility.FileExistsAndNotEmpty(configPath))
            {
                try
                {
                    cpuID = Load<CPUID>(configPath);
                }
                catch (Exception exception)
                {
                    ExceptionUtility.HandleException(exception, "Other");
                }
            }

            // Second case: the file existed but could not be loaded. For example, a corrupt
            // CPUID.dat skips the first block, throws at the load above, and then the helper runs
            // here once and the file is read again. If the helper already ran in the first block,
            // this block is skipped and the call returns null.
            if (cpuID == null && !cpuIDExecuted &&
                IOUtility.FileExistsAndNotEmpty(Resources.CPUIDProcess))
            {
                var p = new ProcessStartInfo
                {
                    WindowStyle = ProcessWindowStyle.Hidden,
                    FileName = Resources.CPUIDProcess
                };
                using (var x = Process.Start(p))
                    x.WaitForExit();

                if (IOUtility.FileExistsAndNotEmpty(configPath))
                {
                    try
                    {
                        cpuID = Load<CPUID>(configPath);
                    }
                    catch (Exception)
                    {
                        //file is corrupt
                    }
                }
            }

            if (cpuID != null)
                instance = cpuID;

            return cpuID;
        }

        /// <summary>
        /// Element orders start at 2 and follow the same sequence that WriteXmlElements writes them
        /// in.
        /// </summary>
        [XmlElement("processorName", Order = 2)]
        public string ProcessorName { get { return processorName; } set { processorName = value; } }

        [XmlElement("specification", Order = 3)]
        public string Specification { get { return specification; } set { specification = value; } }

        [XmlElement("package", Order = 4)]
        public string Package { get { return package; } set { package = value; } }

        [XmlElement("packageRevision", Order = 5)]
        public string PackageRevision { get { return packageRevision; } set { packageRevision = value; } }

        [XmlElement("instructions", Order = 6)]
        public string Instructions { get { return instructions; } set { instructions = value; } }

        [XmlElement("codeName", Order = 7)]
        public string CodeName { get { return codeName; } set { codeName = value; } }

        [XmlElement("codeNameProcess", Order = 8)]
        public string CodeNameProcess { get { return codeNameProcess; } set { codeNameProcess = value; } }

        [XmlElement("hostBridge", Order = 9)]
        public string HostBridge { get { return hostBridge; } set { hostBridge = value; } }

        [XmlElement("hostBridgeRevision", Order = 10)]
        public string HostBridgeRevision { get { return hostBridgeRevision; } set { hostBridgeRevision = value; } }

        [XmlElement("lpcBridge", Order = 11)]
        public string LPCBridge { get { return lpcBridge; } set { lpcBridge = value; } }

        [XmlElement("lpcBridgeRevision", Order = 12)]
        public string LPCBridgeRevision { get { return lpcBridgeRevision; } set { lpcBridgeRevision = value; } }

        protected override string GetConfigFileDirectory()
        {
            return CommonAppDataPath;
        }

        /// <summary>
        /// The base part is always copied first. The processor fields are copied only when the
        /// source is a CPUID; any other ICloneable gets just the base copy.
        /// </summary>
        public override void CopyFrom(ICloneable o, CloneParameters parameters)
        {
            base.CopyFrom(o, parameters);

            if (o is CPUID)
            {
                var source = (CPUID)o;
                processorName = source.processorName;
                specification = source.specification;
                package = source.package;
                packageRevision = source.packageRevision;
                instructions = source.instructions;
                codeName = source.codeName;
                codeNameProcess = source.codeNameProcess;
                hostBridge = source.hostBridge;
                hostBridgeRevision = source.hostBridgeRevision;
                lpcBridge = source.lpcBridge;
                lpcBridgeRevision = source.lpcBridgeRevision;
            }
        }

        public override void Save()
        {
            Save<CPUID>(this);
        }

        /// <summary>
        /// Chooses the field by the current element's local name and hands any name it does not
        /// know to the base class, so elements belonging to the base are still read.
        /// </summary>
        protected override void ReadXmlItem(XmlReaderHelper helper)
        {
            var localName = helper.LocalName;

            switch (localName)
            {
                case "processorName":
                    processorName = helper.ReadElementAsString();
                    break;
                case "specification":
                    specification = helper.ReadElementAsString();
                    break;
                case "package":
                    package = helper.ReadElementAsString();
                    break;
                case "packageRevision":
                    packageRevision = helper.ReadElementAsString();
                    break;
                case "instructions":
                    instructions = helper.ReadElementAsString();
                    break;
                case "codeName":
                    codeName = helper.ReadElementAsString();
                    break;
                case "codeNameProcess":
                    codeNameProcess = helper.ReadElementAsString();
                    break;
                case "hostBridge":
                    hostBridge = helper.ReadElementAsString();
                    break;
                case "hostBridgeRevision":
                    hostBridgeRevision = helper.ReadElementAsString();
                    break;
                case "lpcBridge":
                    lpcBridge = helper.ReadElementAsString();
                    break;
                case "lpcBridgeRevision":
                    lpcBridgeRevision = helper.ReadElementAsString();
                    break;
                default:
                    base.ReadXmlItem(helper);
                    break;
            }
        }

        /// <summary>
        /// Writes the base elements before the processor fields, keeping the same order as the
        /// XmlElement Order values.
        /// </summary>
        protected override void WriteXmlElements(XmlWriterHelper helper)
        {
            base.WriteXmlElements(helper);
            helper.WriteElement("processorName", ProcessorName);
            helper.WriteElement("specification", Specification);
            helper.WriteElement("package", Package);
            helper.WriteElement("packageRevision", PackageRevision);
            helper.WriteElement("instructions", Instructions);
            helper.WriteElement("codeName", CodeName);
            helper.WriteElement("codeNameProcess", CodeNameProcess);
            helper.WriteElement("hostBridge", HostBridge);
            helper.WriteElement("hostBridgeRevision", HostBridgeRevision);
            helper.WriteElement("lpcBridge", LPCBridge);
            helper.WriteElement("lpcBridgeRevision", LPCBridgeRevision);
        }

        public CPUID(string distributorName, string productName)
            : base(distributorName, productName, CONFIG_FILENAME)
        { }

        public CPUID(CPUID clone)
            : base(clone)
        { }

        /// <summary>
        /// Passes only the file name and sets no distributor or product. Only code inside this
        /// class can call it directly.
        /// </summary>
        private CPUID()
            : base(CONFIG_FILENAME)
        { }
    }
}
