/*
 * Deduplicates custom task field values by definition and lower-cased text, so repeated values
 * share one object that Add returns.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class CustomTaskFieldValueInfoCollection
    {
        /// <summary>
        /// A struct with default equality, so two keys match when both string fields are equal.
        /// </summary>
        private struct FieldValueKey
        {
            public string Definition { get; set; }
            public string Value { get; set; }
        }

        private IDictionary<FieldValueKey, CustomTaskFieldValueInfo> items;

        public CustomTaskFieldValueInfoCollection()
        {
            items = new Dictionary<FieldValueKey, CustomTaskFieldValueInfo>();
        }

        public CustomTaskFieldValueInfo Add(Guid id, Guid definition, string value, string description)
        {
            // Lowercasing merges "High" and "high" under the same definition into one entry; the
            // first one added keeps its Id, original casing and description.
            var key = new FieldValueKey()
            {
                Definition = definition.ToString(),
                Value = value.ToLower()
            };

            CustomTaskFieldValueInfo info;

            if (items.TryGetValue(key, out info))
            {
                return info;
            }

            info = CustomTaskFieldValueInfo.Factory.Create(id, definition, value, description);
            items.Add(key, info);

            return info;
        }

        public CustomTaskFieldValueInfo Find(Guid id)
        {
            // Scans by Id; when nothing matches, FirstOrDefault yields a default pair whose Value
            // is null.
            return items.FirstOrDefault(v => v.Value.Id == id).Value;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public CustomTaskFieldValueInfo[] GetValues()
        {
            return items.Select(v => v.Value).ToArray();
        }
    }
}
