/*
 * Checks the shape of a typed-in key and strips whitespace from it before parsing. IsFormatValid
 * requires 32 characters in five hyphen-separated groups of 5, 6, 6, 5 and 6 (28 characters plus
 * four hyphens).
 */
using System.Text;

namespace VALNOTEC.ProPricer.Registration
{
    public sealed class ProPricerKeyFormat
    {
        public static readonly int ProPricerKeyLength = 32;

        public static bool IsFormatValid(string key)
        {
            // The length test runs first, so a null key throws NullReferenceException here instead
            // of returning false.
            if (key.Length != ProPricerKeyLength)
            {
                return false;
            }

            var items = key.Split('-');

            return (items.Length == 5)
                && (items[0].Length == 5)
                && (items[1].Length == 6)
                && (items[2].Length == 6)
                && (items[3].Length == 5)
                && (items[4].Length == 6);
        }

        public static string RemoveInvalidChars(string key)
        {
            var keyBuilder = new StringBuilder(key);
            keyBuilder.Replace("\r", null);
            keyBuilder.Replace("\n", null);
            keyBuilder.Replace(" ", null);
            return keyBuilder.ToString();
        }
    }
}
