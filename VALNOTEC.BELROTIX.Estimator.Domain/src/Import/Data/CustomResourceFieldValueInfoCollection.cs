/*
 * Stores custom resource field values in insertion order, finds one by Id, and exposes all of
 * them.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Data
{
    public sealed class CustomResourceFieldValueInfoCollection
    {
        private IList<CustomResourceFieldValueInfo> items;

        public CustomResourceFieldValueInfoCollection()
        {
            items = new List<CustomResourceFieldValueInfo>();
        }

        public void Add(Guid id, Guid definition, string value, string description)
        {
            var info = CustomResourceFieldValueInfo.Factory.Create(id, definition, value, description);
            items.Add(info);
        }

        public CustomResourceFieldValueInfo Find(Guid id)
        {
            return items.FirstOrDefault(v => v.Id == id);
        }

        /// <summary>
        /// Returns the internal list itself rather than a copy, so an enumeration that is still
        /// running when Add is called fails.
        /// </summary>
        public IEnumerable<CustomResourceFieldValueInfo> GetValues()
        {
            return items;
        }

        public int Count
        {
            get { return items.Count; }
        }
    }
}
