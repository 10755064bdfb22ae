/*
 * Base of all group keys. Both comparison interfaces and ToString route to abstract Core methods,
 * so subclasses only supply those two.
 */
using System;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime {

    public abstract class GroupKey : IComparable<GroupKey>, IComparable {

        /// <summary>
        /// The cast throws InvalidCastException when the argument is not a GroupKey.
        /// </summary>
        int IComparable.CompareTo(object obj) => CompareTo((GroupKey)obj);

        #region IComparable<GroupKey> Members

        public int CompareTo(GroupKey other) => CompareToCore(other);

        protected abstract int CompareToCore(GroupKey other);

        #endregion

        #region To String

        public sealed override string ToString() => ToStringCore();

        protected abstract string ToStringCore();

        #endregion

    }

}
