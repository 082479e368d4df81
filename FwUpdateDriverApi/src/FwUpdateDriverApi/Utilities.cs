namespace FwUpdateDriverApi
{
    static class Utilities
    {
        /// <summary>
        /// Returns the width-bit field of value that starts at bit startBit.
        /// </summary>
        public static uint GetField(uint value, int startBit, int width)
        {
            var mask = width >= 32 ? uint.MaxValue : (1u << width) - 1;
            return (value >> startBit) & mask;
        }
    }
}
