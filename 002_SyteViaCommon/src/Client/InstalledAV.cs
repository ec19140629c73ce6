namespace SyteVia.Common.Client
{
    /// <summary>
    /// The anti-virus product that the Windows security center reports.
    /// </summary>
    public class InstalledAV
    {
        public string PathToExe { get; set; }

        public string DisplayName { get; set; }

        public string InstanceGUID { get; set; }

        public string ProductState { get; set; }
    }
}
