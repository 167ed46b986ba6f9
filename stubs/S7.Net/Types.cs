// Stand-in for the S7.Net library's S7.Net.Types: the decoders of the S7 string, counter and timer
// words that Plc.Read uses.
using System.Text;

namespace S7.Net.Types
{
    public static class S7String
    {
        /// <summary>
        /// Byte 0 is the maximum length, byte 1 the current length, then that many ASCII
        /// characters.
        /// </summary>
        public static string FromByteArray(byte[] bytes)
        {
            return Encoding.ASCII.GetString(bytes, 2, bytes[1]);
        }
    }

    public static class Counter
    {
        /// <summary>
        /// Each count is a big-endian 16-bit word.
        /// </summary>
        public static ushort[] ToArray(byte[] bytes)
        {
            ushort[] values = new ushort[bytes.Length / 2];
            for (int i = 0; i < values.Length; ++i)
            {
                values[i] = (ushort)((bytes[i * 2] << 8) | bytes[i * 2 + 1]);
            }
            return values;
        }
    }

    public static class Timer
    {
        private static readonly double[] TimeBases = { 0.01, 0.1, 1.0, 10.0 };

        /// <summary>
        /// Each value is an S5TIME word: bits 12-13 select the time base (10 ms, 100 ms, 1 s,
        /// 10 s), bits 0-11 hold three BCD digits. The result is in seconds, so 0x2123 is 123.0.
        /// </summary>
        public static double[] ToArray(byte[] bytes)
        {
            ushort[] words = Counter.ToArray(bytes);
            double[] values = new double[words.Length];
            for (int i = 0; i < words.Length; ++i)
            {
                int word = words[i];
                int digits = ((word >> 8) & 0xF) * 100 + ((word >> 4) & 0xF) * 10 + (word & 0xF);
                values[i] = digits * TimeBases[(word >> 12) & 0x3];
            }
            return values;
        }
    }
}
