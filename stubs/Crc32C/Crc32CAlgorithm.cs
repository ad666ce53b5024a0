// Stand-in for the Crc32C package, which no registry here serves: the two checksums that
// 025 UtilsCommon StringEx calls, computed for real (table-driven, reflected polynomials).
namespace Crc32C
{
    public static class Crc32CAlgorithm
    {
        private static readonly uint[] Table = Crc32.MakeTable(0x82F63B78u);

        /// <summary>CRC-32C (Castagnoli) of the whole buffer.</summary>
        public static uint Compute(byte[] input) => Crc32.Compute(Table, input);
    }

    public static class Crc32
    {
        private static readonly uint[] Table = MakeTable(0xEDB88320u);

        /// <summary>CRC-32 (IEEE 802.3, as PHP's crc32) of the whole buffer.</summary>
        public static uint Compute(byte[] input) => Compute(Table, input);

        internal static uint Compute(uint[] table, byte[] input)
        {
            var crc = 0xFFFFFFFFu;
            foreach (var b in input)
                crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
            return ~crc;
        }

        internal static uint[] MakeTable(uint poly)
        {
            var table = new uint[256];
            for (uint i = 0; i < 256; i++)
            {
                var c = i;
                for (var k = 0; k < 8; k++)
                    c = (c & 1) != 0 ? (c >> 1) ^ poly : c >> 1;
                table[i] = c;
            }
            return table;
        }
    }
}
