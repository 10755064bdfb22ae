using System;

namespace VALNOTEC.Core
{
    /// <summary>
    /// Predicates that accept every item (Any) or no item (None).
    /// </summary>
    public static class Filters<T>
    {
        public static readonly Func<T, bool> Any = item => true;
        public static readonly Func<T, bool> None = item => false;
    }
}
