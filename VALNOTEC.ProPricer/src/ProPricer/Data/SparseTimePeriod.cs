using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Data
{
	/// <summary>
	/// Represents a periodic range of time where certain periods within the range may or may not be included.
	/// </summary>
	[DebuggerDisplay("{ToString(),nq}")]
    public partial struct SparseTimePeriod : IEnumerable<TimeFrame>
	{
		/// <summary>
		/// Represents the absence of a time period.
		/// </summary>
		public static readonly SparseTimePeriod Undefined;

		private TimeUnit unit;
		/// <summary>
		/// Start, End and Length read the front and back ranges, so the ranges are kept in
		/// ascending order.
		/// </summary>
		private DequeBuffer<Range> ranges;

		/// <summary>
		/// Initializes a new <see cref="SparseTimePeriod"/> instance with the given date/time unit.
		/// </summary>
		public SparseTimePeriod(TimeUnit unit)
		{
            if (unit == TimeUnit.None)
                throw new ArgumentException();
			this.unit = unit;
		    ranges = new DequeBuffer<Range>(0);
		}

	    /// <summary>
	    /// Gets the time unit the start and end dates are represented in.
	    /// </summary>
	    public TimeUnit Unit
	    {
	        get { return unit; }
	    }

		/// <summary>
		/// Gets a value indicating whether <see langword="this"/> is not equal to <see cref="Undefined"/>.
		/// </summary>
		public bool IsDefined
		{
			get { return unit != TimeUnit.None; }
		}

		/// <summary>
		/// Gets a value indicating whether this period contains no values.
		/// </summary>
		public bool IsEmpty
		{
			get { return ranges.Count == 0; }
		}

		/// <summary>
		/// Gets the total length of this period.
		/// </summary>
		public int Length
		{
			// Counts the whole span, gaps included: ranges 1–3 and 7–8 give 8, while ItemCount
			// gives 5.
			get { return IsEmpty ? 0 : ranges.GetAtBack().End - ranges.GetAtFront().Start + 1; }
		}

		/// <summary>
		/// Gets the number of values this period contains.
		/// </summary>
		public int ItemCount
		{
            get { return GetItemCount(); }
		}

		/// <summary>
		/// Gets the start date for the period.
		/// </summary>
		public TimeFrame Start
		{
			get
			{
				if (IsEmpty)
					throw new InvalidOperationException();
				return ranges.GetAtFront().Start;
			}
		}

		/// <summary>
		/// Gets the end date for the period.
		/// </summary>
		public TimeFrame End
		{
			get
			{
				if (IsEmpty)
					throw new InvalidOperationException();
				return ranges.GetAtBack().End;
			}
		}

		/// <summary>
		/// Gets a new <see cref="TimePeriod"/> object that defines the same period as <see langword="this"/> object.
		/// </summary>
		public TimePeriod Period
		{
			get
			{
				if (IsEmpty)
					return TimePeriod.Undefined;
				return new TimePeriod(unit, ranges.GetAtFront().Start, ranges.GetAtBack().End);
			}
		}

		public TimeFrame? this [int index]
		{
            get
            {
                if (unit == TimeUnit.None)
                    throw new InvalidOperationException();
                // The index runs over the whole span from Start, gaps included; a position in a
                // gap yields null.
                if (index < 0 || index >= Length)
                    throw new IndexOutOfRangeException();
                TimeFrame value = ranges.GetAtFront().Start + index;
                return FindRange(value) >= 0 ? value : (TimeFrame?)null;
            }
		}

	    public IEnumerator<TimeFrame> GetEnumerator()
	    {
	        // Only the included periods are returned, in ascending order.
	        for (int i = 0; i < ranges.Count; ++ i)
	        {
	            var r = ranges[i];
	            for (int j = 0; j < r.Length; ++ j)
	                yield return r.Start + j;
	        }
	    }

	    IEnumerator IEnumerable.GetEnumerator()
	    {
	        return GetEnumerator();
	    }

	    public bool Contains(TimeFrame item)
		{
            if (unit == TimeUnit.None)
                return false;
            // A frame in another unit is rejected rather than converted.
            if (item.Unit != unit)
                throw new ArgumentException();
			return FindRange(item) >= 0;
		}
        
        public void Clear()
        {
            ranges.Clear();
        }

        /// <summary>
        /// Intersects <see langword="this"/> period with the given <paramref name="period"/> and
        /// returns the overlapping region as a new <see cref="SparseTimePeriod"/>.
        /// </summary>
        public SparseTimePeriod Intersect(TimePeriod period)
        {
            if (!IsDefined || !period.IsDefined)
                return Undefined;
            if (unit != period.Unit)
                throw new NotSupportedException();

            // An unbounded period cannot cut anything away, and an empty one has nothing to cut.
            if (!period.HasLimits || IsEmpty)
                return this;
            if (!period.IsValid)
                return new SparseTimePeriod(unit);

            var ranges = new DequeBuffer<Range>(0);
            // Leading ranges that the period leaves unchanged are only counted. They are copied
            // into the new buffer once the first range changes, and if none change, this instance
            // is returned.
            int modCount = 0, matchingRanges = 0;
            for (int i = 0; i < this.ranges.Count; ++ i)
            {
                var r = this.ranges[i];
                var pr = period.Intersect(new TimePeriod(r.Start, r.Length));
                // A range with no overlap becomes default(Range) here and is dropped below.
                var newRange = pr.IsDefined ? new Range() { Start = pr.Start.Value, End = pr.End.Value } : default(Range);
                if (modCount == 0)
                {
                    if (newRange.Start.Equals(r.Start) && newRange.End.Equals(r.End))
                    {
                        ++ matchingRanges;
                        continue;
                    }
                    for (int j = 0; j < matchingRanges; ++ j)
                        ranges.Add(this.ranges[j]);
                }
                ++ modCount;
                if (pr.IsDefined)
                    ranges.Add(newRange);
            }
            return modCount == 0 ? this : new SparseTimePeriod { unit = unit, ranges = ranges };
        }

        /// <summary>
        /// Returns the index of the range that holds <paramref name="value"/>, or -1 when it falls
        /// in a gap or outside the period. The ranges are in ascending order, so they are searched
        /// by halves.
        /// </summary>
        private int FindRange(TimeFrame value)
        {
            int low = 0, high = ranges.Count - 1;
            while (low <= high)
            {
                int middle = (low + high) / 2;
                var r = ranges[middle];
                if (value < r.Start)
                    high = middle - 1;
                else if (value > r.End)
                    low = middle + 1;
                else
                    return middle;
            }
            return -1;
        }

        private int GetItemCount()
        {
            int result = 0;
            foreach (var r in ranges)
                result += r.Length;
            return result;
        }

        public override string ToString()
        {
            return unit == TimeUnit.None ? "(Undefined)" :
                (IsEmpty ? "(Empty)" : string.Format("Start: {0} End: {1} Length: {2} Count: {3}", Start, End, Length, ItemCount));
        }

        private struct Range
		{
            public TimeFrame Start, End;

            public int Length
            {
                // Both ends are inclusive, so Start 5 and End 7 give 3.
                get { return End - Start + 1; }
            }
        }
    }
}
