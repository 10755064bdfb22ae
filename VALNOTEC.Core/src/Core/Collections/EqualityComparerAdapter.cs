/*
 * Tests TTarget values for equality by mapping each one to TSource and passing both Equals and
 * GetHashCode to a TSource comparer. Hashing therefore stays consistent with equality. Both
 * dependencies are required.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.Core.Collections
{
    [Serializable]
    public class EqualityComparerAdapter<TSource, TTarget> : IEqualityComparer<TTarget>
    {
        public EqualityComparerAdapter(IEqualityComparer<TSource> comparer, IMapper<TTarget, TSource> mapper)
        {
            if (comparer == null) throw new ArgumentNullException("comparer");
            if (mapper == null) throw new ArgumentNullException("mapper");
            this.comparer = comparer;
            this.mapper = mapper;
        }

        private IEqualityComparer<TSource> comparer;
        private IMapper<TTarget, TSource> mapper;

        public bool Equals(TTarget x, TTarget y) { return comparer.Equals(mapper.Map(x), mapper.Map(y)); }
        /// <summary>
        /// Hashes the mapped value, so targets that map to equal sources share a hash code.
        /// </summary>
        public int GetHashCode(TTarget obj) { return comparer.GetHashCode(mapper.Map(obj)); }
    }
}
