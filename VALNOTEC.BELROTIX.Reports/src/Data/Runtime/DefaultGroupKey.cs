/*
 * Group key wrapping one arbitrary object. Ordering uses the default object comparer, and the text
 * is the object's ToString, or empty for null.
 */
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime {

    public class DefaultGroupKey : GroupKey {

        public DefaultGroupKey(object key) {
            Key = key;
        }

        public object Key { get; }

        #region Compare

        protected override int CompareToCore(GroupKey other) {
            // A null other or a key of any other GroupKey type compares as -1.
            if (!(other is DefaultGroupKey otherKey)) {
                return -1;
            }
            if (Key == otherKey.Key) {
                return 0;
            }
            // Relies on the wrapped objects being IComparable, and null sorts first; for example
            // keys 3 and 5 give a negative result.
            return Comparer<object>.Default.Compare(Key, otherKey.Key);
        }

        #endregion


        #region To String

        protected override string ToStringCore() => Key?.ToString() ?? string.Empty;

        #endregion

    }

}
