/*
 * Orders TTarget values by mapping each one through an IMapper to TSource and comparing the
 * results with a TSource comparer. Both are required and checked in the constructor.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.Core.Collections
{
    [Serializable]
    public class ComparerAdapter<TSource, TTarget> : IComparer<TTarget>
    {
        public ComparerAdapter(IComparer<TSource> comparer, IMapper<TTarget, TSource> mapper)
        {
            if (comparer == null) throw new ArgumentNullException("comparer");
            if (mapper == null) throw new ArgumentNullException("mapper");
            this.comparer = comparer;
            this.mapper = mapper;
        }

        private IComparer<TSource> comparer;
        private IMapper<TTarget, TSource> mapper;

        /// <summary>
        /// Both arguments are mapped again on every call; no mapped value is kept.
        /// </summary>
        public int Compare(TTarget x, TTarget y) { return comparer.Compare(mapper.Map(x), mapper.Map(y)); }
    }
}
