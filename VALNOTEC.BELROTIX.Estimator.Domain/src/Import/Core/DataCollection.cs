using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Core
{
    /// <summary>
    /// Base for the lists of imported items; items keep the order they were added in.
    /// </summary>
    public abstract class DataCollection<T>
    {
        private readonly List<T> items = new List<T>();

        public int Count => items.Count;

        public void Add(T item)
        {
            if (item == null)
            {
                throw new ArgumentNullException(nameof(item));
            }

            items.Add(item);
        }

        public IEnumerable<T> GetItems() => items.AsReadOnly();
    }
}
