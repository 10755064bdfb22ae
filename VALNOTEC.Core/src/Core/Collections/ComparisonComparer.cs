/*
 * Wraps a Comparison delegate as an IComparer value type, rejecting a null delegate in the
 * constructor.
 */
using System;
using System.Collections.Generic;

namespace VALNOTEC.Core.Collections
{
    public struct ComparisonComparer<T> : IComparer<T>
    {
        public ComparisonComparer(Comparison<T> comparison)
        {
            if (comparison == null) throw new ArgumentNullException("comparison");
            this.comparison = comparison;
        }

        private Comparison<T> comparison;

        /// <summary>
        /// Returns the delegate's result unchanged, so the delegate decides the sign convention.
        /// </summary>
        public int Compare(T x, T y) { return comparison(x, y); }
    }
}
