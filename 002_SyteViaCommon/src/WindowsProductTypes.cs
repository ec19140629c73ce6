namespace SyteVia.Common
{
    /// <summary>
    /// The Win32 product types of an operating system, by their Win32 codes.
    /// </summary>
    public enum WindowsProductTypes
    {
        Unknown = 0,
        Workstation = 1,
        DomainController = 2,
        Server = 3
    }
}
