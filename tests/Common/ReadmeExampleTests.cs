/*
 * Saves proxy settings under a pair of names and loads them back by the same names, then formats a
 * byte count and hashes a string. 1536 / 1024 = 1.5 gives "1.5 KB"; a SHA-256 digest is 32 bytes,
 * matching 64 characters at two hex digits each.
 */
using SyteVia.Common;
using SyteVia.Common.Client;
using SyteVia.Common.Cryptography;
using Xunit;

namespace SyteVia.Tests.Common
{
    /// <summary>
    /// The README's example of SyteVia.Common, line for line.
    /// </summary>
    public class ReadmeExampleTests
    {
        [Fact]
        public void ReadmeExample()
        {
            var proxy = new ProxySettings("Acme", "Client", "proxy.local", "3128", "", "", true);
            proxy.Save();
            string address = ProxySettings.Load("Acme", "Client").Address;

            string size = StringUtility.GetFriendlyByteString(1536);
            string hash = CryptographyUtility.GetHash("secret", HashTypes.SHA256);

            Assert.Equal("proxy.local", address);
            Assert.Equal("1.5 KB", size);
            Assert.Equal(64, hash.Length);
        }
    }
}
