/*
 * Rotates the bits of an int as an unsigned value, to the left for a negative count and to the
 * right for a positive one.
 */
using System.Diagnostics;

namespace VALNOTEC.BELROTIX
{
    public static class MathUtils
    {
        [DebuggerStepThrough]
        public static int Rotate(int value, int count)
        {
            var bits = (uint) value;
            if (count < 0)
            {
                var neg = -count % 32;
                return (int) (bits << neg | bits >> (32 - neg));
            }

            var pos = count % 32;
            // A count of 0 or 32 leaves the value unchanged, since C# masks a uint shift by 32
            // down to 0 bits. Example: Rotate(2, -4) gives 32.
            return (int) (bits >> pos | bits << (32 - pos));
        }
    }
}
