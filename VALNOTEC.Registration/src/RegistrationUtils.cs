/*
 * Helpers for key code: a shared random generator for picking array elements, and a weighted digit
 * checksum.
 */
using System;

namespace VALNOTEC.Registration
{
    public static class RegistrationUtils
    {
        /// <summary>
        /// Seeded from the current millisecond times the current second, so the seed lies between 0
        /// and 999 × 59.
        /// </summary>
        static Random r = new Random(DateTime.UtcNow.Millisecond * DateTime.UtcNow.Second);

        public static string RandomPosition<T>(this T[] array)
        {
            for (int i = 0; i < 10; i++)
            {
                r.Next(0, array.Length);
            }

            // Ten draws are thrown away first. For an empty array Next returns 0, and indexing
            // then throws IndexOutOfRangeException.
            int index = r.Next(0, array.Length);
            return array[index].ToString();
        }

        /// <summary>
        /// Zeroes the checksum positions, weights the digits 2 and 1 in turn starting from the
        /// first, sums them, and with reduction adds the digits of that sum once. Example: "1234"
        /// with position 3 gives 2+2+6+0 = 10, which reduces to 1.
        /// </summary>
        internal static int CalculateBaseCheckSum(string key, int[] csDigitPositions, bool useReduction = true)
        {
            int[] converted = new int[key.Length];
            for (int i = 0; i < key.Length; i++)
            {
                converted[i] = key[i] - '0';
            }

            for (int p = 0; p < csDigitPositions.Length; p++)
            {
                converted[csDigitPositions[p]] = 0;
            }

            int sum = 0;
            for (int i = 0; i < key.Length; i++)
            {
                int current = 1 + (((i + 1) % 2));
                converted[i] = (converted[i] * current);

                sum += converted[i];
            }

            if (useReduction)
            {
                string stringValue = sum.ToString();
                char[] numberArr = stringValue.ToCharArray();

                sum = 0;
                for (int i = 0; i < numberArr.Length; i++)
                {
                    sum += int.Parse(numberArr[i].ToString());
                }
            }

            return sum;
        }
    }
}
