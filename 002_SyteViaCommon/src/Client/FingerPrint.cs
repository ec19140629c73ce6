using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text;

namespace SyteVia.Common.Client
{
    /// <summary>
    /// An 8-character code of this machine: the first hex digits of a SHA-256 hash of its name,
    /// domain, processor count and OS, and with includeNetworkAddresses also of its network
    /// adapters' hardware addresses.
    /// </summary>
    public class FingerPrint
    {
        public string Value(bool includeNetworkAddresses)
        {
            StringBuilder identity = new StringBuilder();
            identity.Append(Environment.MachineName).Append('|').Append(Environment.UserDomainName);
            identity.Append('|').Append(Environment.ProcessorCount).Append('|').Append(Environment.OSVersion.VersionString);

            if (includeNetworkAddresses)
            {
                foreach (string address in NetworkInterface.GetAllNetworkInterfaces().Select(n => n.GetPhysicalAddress().ToString()).OrderBy(a => a))
                {
                    identity.Append('|').Append(address);
                }
            }

            using (SHA256 sha = SHA256.Create())
            {
                byte[] hash = sha.ComputeHash(Encoding.UTF8.GetBytes(identity.ToString()));
                return BitConverter.ToString(hash, 0, 4).Replace("-", string.Empty);
            }
        }
    }
}
