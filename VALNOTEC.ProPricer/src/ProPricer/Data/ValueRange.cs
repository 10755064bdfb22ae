using System;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Data
{
    /// <summary>
    /// Represents a range of values.
    /// </summary>
    public struct ValueRange<T> where T : struct, IComparable<T>
    {
        private T? minValue;
        private T? maxValue;
        private RangeBounds bounds;

        /// <summary>
        /// Initializes a new range instance using the given min and max values and default bounds.
        /// </summary>
        /// <param name="minValue">The minimum value in the range or <see langword="null"/> for no lower limit.</param>
        /// <param name="maxValue">The maximum value in the range or <see langword="null"/> for no upper limit.</param>
        public ValueRange(T? minValue, T? maxValue)
            : this(minValue, maxValue, RangeBounds.Inclusive) { }

        /// <summary>
        /// Initializes a new range instance using the given min and max values and bounds.
        /// </summary>
        /// <param name="minValue">The minimum value in the range or <see langword="null"/> for no lower limit.</param>
        /// <param name="maxValue">The maximum value in the range or <see langword="null"/> for no upper limit.</param>
        public ValueRange(T? minValue, T? maxValue, RangeBounds bounds)
        {
            this.minValue = minValue;
            this.maxValue = maxValue;
            this.bounds = bounds;
        }

        /// <summary>
        /// Gets the minimum value in the range or <see langword="null"/> if there is no lower limit.
        /// </summary>
        public T? MinValue { get { return minValue; } }

        /// <summary>
        /// Gets the maximum value in the range or <see langword="null"/> if there is no upper limit.
        /// </summary>
        public T? MaxValue { get { return maxValue; } }

        /// <summary>
        /// Gets the bounds for this range instance.
        /// </summary>
        public RangeBounds Bounds { get { return bounds; } }

        /// <summary>
        /// Returns a value indicating whether the range contains the specified value.
        /// </summary>
        public bool Contains(T value)
        {
            int x;
            // A null limit places no bound on that side. A value equal to a limit counts only when
            // the matching Include flag is set, so with an exclusive min of 5, Contains(5) is
            // false and Contains(6) is true.
            if (minValue != null)
            {
                x = value.CompareTo(minValue.GetValueOrDefault());
                if (x < 0 || (x == 0 && (bounds & RangeBounds.IncludeMin) == 0))
                    return false;
            }
            if (maxValue != null)
            {
                x = value.CompareTo(maxValue.GetValueOrDefault());
                if (x > 0 || (x == 0 && (bounds & RangeBounds.IncludeMax) == 0))
                    return false;
            }
            return true;
        }

        public override string ToString()
        {
            // A null limit prints as empty text, as in "[1 and ]" for a range with no upper limit.
            return ((bounds & RangeBounds.IncludeMin) == 0 ? "(" : "[")
                + minValue
                + " and " + maxValue +
                ((bounds & RangeBounds.IncludeMax) == 0 ? ")" : "]");
        }
    }

    public static class ValueRange
    {
        /// <summary>
        /// This matches the bounds the two-argument constructor uses.
        /// </summary>
        public const RangeBounds DefaultBounds = RangeBounds.Inclusive;

        /// <summary>
        /// Creates a new range instance using the given min and max values and default bounds.
        /// </summary>
        /// <param name="minValue">The minimum value in the range or <see langword="null"/> for no lower limit.</param>
        /// <param name="maxValue">The maximum value in the range or <see langword="null"/> for no upper limit.</param>
        public static ValueRange<T> Create<T>(T? minValue, T? maxValue) where T : struct, IComparable<T>
        {
            return new ValueRange<T>(minValue, maxValue);
        }

        /// <summary>
        /// Creates a new range instance using the given min and max values and given bounds
        /// </summary>
        /// <param name="minValue">The minimum value in the range or <see langword="null"/> for no lower limit.</param>
        /// <param name="maxValue">The maximum value in the range or <see langword="null"/> for no upper limit.</param>
        public static ValueRange<T> Create<T>(T? minValue, T? maxValue, RangeBounds bounds) where T : struct, IComparable<T>
        {
            return new ValueRange<T>(minValue, maxValue, bounds);
        }
    }
}
