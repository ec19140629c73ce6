/*
 * Computes a 16-bit checksum over a byte array one byte at a time, folding each byte into a
 * running value through two 16-entry lookup tables indexed by the byte's low and high nibble.
 * ComputeChecksumBytes wraps the resulting integer as a byte array.
 */
namespace SyteVia.Common.Cryptography
{
    using System;

    public class Crc16
    {
        private const ushort polynomial = 0xa001;

        #region array

        static uint[] crcLookupTable1 = new uint[16]
        {
        0x0000, 0xC0C1, 0xC181, 0x0140,
        0xC301, 0x03C0, 0x0280, 0xC241,
        0xC601, 0x06C0, 0x0780, 0xC741,
        0x0500, 0xC5C1, 0xC481, 0x0440
        };

        static uint[] crcLookupTable2 = new uint[16]
        {
        0x0000, 0xCC01, 0xD801, 0x1400,
        0xF001, 0x3C00, 0x2800, 0xE401,
        0xA001, 0x6C00, 0x7800, 0xB401,
        0x5000, 0x9C01, 0x8801, 0x4400
        };
        #endregion

        public int ComputeChecksum(byte[] bytes)
        {
            // The running value starts at zero, so an empty array yields 0, and a null array
            // throws when bytes.Length is read.
            ushort crc = 0;
            for (int i = 0; i < bytes.Length; ++i)
            {
                byte index = (byte)(bytes[i] ^ crc);
                // Both nibbles range from 0 to 15, which matches the 16-entry tables; the old
                // value's high byte shifts down, both table entries are XORed in, and the cast
                // keeps 16 bits.
                crc = (ushort)((crc >> 8) ^ crcLookupTable1[index & 0x0f] ^ crcLookupTable2[index >> 4]);
            }
            return crc;
        }

        public byte[] ComputeChecksumBytes(byte[] bytes)
        {
            int crc = ComputeChecksum(bytes);
            // GetBytes on an int returns four bytes in machine byte order, and the upper two are
            // always zero because the checksum fits in a ushort.
            return BitConverter.GetBytes(crc);
        }
    }
}
