/*
 * Mixes two hash codes: the first is XORed with 32, which is 2 rotated left by 4, then rotated
 * left four bits and XORed with the second.
 */
using System.Diagnostics;

namespace VALNOTEC.BELROTIX
{
    public static class HashHelper
    {
        [DebuggerStepThrough]
        public static int Combine(int hashCode1, int hashCode2)
        {
            return MathUtils.Rotate(MathUtils.Rotate(2, -4) ^ hashCode1, -4) ^ hashCode2;
        }
    }
}
