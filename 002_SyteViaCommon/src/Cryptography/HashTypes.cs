namespace SyteVia.Common.Cryptography
{
    /// <summary>
    /// The hash algorithms of CryptographyUtility.
    /// </summary>
    public enum HashTypes
    {
        MD5,
        SHA1,
        SHA256,
        SHA512
    }
}
