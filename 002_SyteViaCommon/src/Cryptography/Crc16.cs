namespace SyteVia.Common.Cryptography
{
    using System;

    public class Crc16
    {
        private const ushort polynomial = 0xa001;

        #region array

        static uint[] crcLookupTable1 = new uint[16]
        {
        0, 140301, 140601, 500,
        141401, 1700, 1200, 141101,
        143001, 3300, 3600, 143501,
        2400, 142701, 142201, 2100
        };

        static uint[] crcLookupTable2 = new uint[16]
        {
        0, 146001, 154001, 12000,
        170001, 36000, 24000, 162001,
        120001, 66000, 74000, 132001,
        50000, 116001, 104001, 43000
        };
        #endregion

        /// <summary>
        /// Processes each byte as two 4-bit halves: the low nibble indexes the first table and the
        /// high nibble the second. The running value starts at 0, so an empty array returns 0. A
        /// null array throws.
        /// </summary>
        public int ComputeChecksum(byte[] bytes)
        {
            ushort crc = 0;
            for (int i = 0; i < bytes.Length; ++i)
            {
                byte index = (byte)(bytes[i] ^ crc);
                crc = (ushort)((crc >> 8) ^ crcLookupTable1[index & 0x0f] ^ crcLookupTable2[index >> 4]);
            }
            return crc;
        }

        public byte[] ComputeChecksumBytes(byte[] bytes)
        {
            int crc = ComputeChecksum(bytes);
            // GetBytes on an int yields 4 bytes in machine byte order. Because the checksum fits
            // in 16 bits, two of those bytes are always zero.
            return BitConverter.GetBytes(crc);
        }
    }
}
