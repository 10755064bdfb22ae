using System;

namespace VALNOTEC.BELROTIX.Estimator.Licensing.Core.Helpers
{
    public static class RegistrationUtils
    {
        static Random r = new Random(DateTime.UtcNow.Millisecond * DateTime.UtcNow.Second);

        internal static int CalculateBaseCheckSum(string key, int[] csDigitPositions, bool useReduction = true)
        {
            int[] digits = new int[key.Length];

            //this will allow us to reuse this calculation for both key kinds
            for (int i = 0; i < key.Length; i++)
                digits[i] = key[i] - '0';

            //zeroing checksum digits for correct calculation
            for (int i = 0; i < csDigitPositions.Length; i++)
                digits[csDigitPositions[i]] = 0;

            int tempCS = 0;
            for (int i = 0; i < key.Length; i++)
            {
                int aux = (((i + 1) % 2) + 1);
                digits[i] = digits[i] * aux;
                tempCS += digits[i];
            }

            if (useReduction)
            {
                char[] digits2 = tempCS.ToString().ToCharArray();
                tempCS = 0;

                for (int i = 0; i < digits2.Length; i++)
                    tempCS += int.Parse(digits2[i].ToString());
            }

            return tempCS;
        }

        public static string RandomPosition<T>(T[] array)
        {
            //For C# the first random numbers seems to have a pattern, so warm up a bit
            for (int warmup = 0; warmup < 10; warmup++)
                r.Next(0, array.Length);

            int ramdonIndex = r.Next(0, array.Length);

            return array[ramdonIndex].ToString();
        }
    }
}
