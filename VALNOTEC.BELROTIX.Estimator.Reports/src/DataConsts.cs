using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Reports
{
    public static class DataConsts
    {
        /// <summary>
        /// Every field name that counts as report data, including AverageEquivalentHeads.
        /// </summary>
        public static readonly string[] DataFields = new[]
        {
              "Cost", "Hours", "Units", "Amount"
            , "DirectCost", "TotalPrice"
            , "DisclosureCost", "AverageEquivalentHeads"
        };

        /// <summary>
        /// DataFields without AverageEquivalentHeads; keep both lists in step when adding a field.
        /// </summary>
        public static readonly string[] SignificantDataFields = new[]
        {
              "Cost", "Hours", "Units", "Amount"
            , "DirectCost", "TotalPrice"
            , "DisclosureCost"
        };

        public static readonly Dictionary<string, string> TagToFieldMap = GetTagToFieldMap();

        private static Dictionary<string, string> GetTagToFieldMap()
        {
            // Maps a tag to its source field; only Amount differs, reading from Input.
            // AverageEquivalentHeads has no entry, so lookups for it must allow a missing key.
            var dictionary = new Dictionary<string, string>
            {
                {"Hours", "Hours"},
                {"Units", "Units"},
                {"Cost", "Cost"},
                {"Amount", "Input"},
                {"DirectCost", "DirectCost"},
                {"TotalPrice", "TotalPrice"},
                {"DisclosureCost", "DisclosureCost"}
            };

            return dictionary;
        }
    }
}
