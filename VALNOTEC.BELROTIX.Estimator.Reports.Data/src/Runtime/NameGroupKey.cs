/*
 * Group key that orders and prints by its name alone, using string.CompareTo when both names are
 * non-null.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Data.Runtime
{
    using VALNOTEC.BELROTIX.Reports.Data.Runtime;

    public class NameGroupKey : GroupKey
    {
        public NameGroupKey(string name)
        {
            Name = name;
        }

        public string Name { get; }

        /// <summary>
        /// Any key not derived from NameGroupKey sorts after this one. A null name sorts after
        /// every non-null name, and two null names are equal.
        /// </summary>
        protected override int CompareToCore(GroupKey other)
        {
            if (!(other is NameGroupKey otherKey))
                return -1;

            if (Name == otherKey.Name)
                return 0;

            if (otherKey.Name == null)
                return -1;
            return Name?.CompareTo(otherKey.Name) ?? 1;
        }

        protected override string ToStringCore()
        {
            return this.Name;
        }
    }
}
