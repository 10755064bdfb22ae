/*
 * Static factory and extension methods build four collection types, SetBuffer, Set,
 * SortedSetBuffer and SortedSet, by passing their arguments straight to the matching constructor.
 * Hashed variants take an IEqualityComparer and sorted variants take an IComparer. Overloads
 * without a comparer leave equality or ordering to the constructor they call.
 */
#region Using

using System.Collections.Generic;

#endregion

namespace VALNOTEC.Core.Collections
{
	/// <summary>
	/// Non-generic and static so it can host extension methods; its name differs from Set&lt;T&gt;
	/// by arity, so both coexist.
	/// </summary>
	public static class Set
	{
		#region SetBuffer

		public static SetBuffer<T> CreateBuffer<T>(IEqualityComparer<T> comparer)
		{
			return new SetBuffer<T>(comparer);
		}

		public static SetBuffer<T> CreateBuffer<T>(int capacity, IEqualityComparer<T> comparer)
		{
			return new SetBuffer<T>(capacity, comparer);
		}

		/// <summary>
		/// Extension form: source.ToSetBuffer() does the same as new SetBuffer&lt;T&gt;(source).
		/// </summary>
		public static SetBuffer<T> ToSetBuffer<T>(this IEnumerable<T> source)
		{
			return new SetBuffer<T>(source);
		}

		public static SetBuffer<T> ToSetBuffer<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer)
		{
			return new SetBuffer<T>(source, comparer);
		}

		#endregion

		#region Set

		public static Set<T> Create<T>(IEqualityComparer<T> comparer)
		{
			return new Set<T>(comparer);
		}

		public static Set<T> Create<T>(int capacity, IEqualityComparer<T> comparer)
		{
			return new Set<T>(capacity, comparer);
		}

		public static Set<T> ToSet<T>(this IEnumerable<T> source)
		{
			return new Set<T>(source);
		}

		public static Set<T> ToSet<T>(this IEnumerable<T> source, IEqualityComparer<T> comparer)
		{
			return new Set<T>(source, comparer);
		}

		#endregion

		#region SortedSetBuffer

		public static SortedSetBuffer<T> CreateSortedBuffer<T>(IComparer<T> comparer)
		{
			return new SortedSetBuffer<T>(comparer);
		}

		public static SortedSetBuffer<T> CreateSortedBuffer<T>(int capacity, IComparer<T> comparer)
		{
			return new SortedSetBuffer<T>(capacity, comparer);
		}

		public static SortedSetBuffer<T> ToSortedSetBuffer<T>(this IEnumerable<T> source)
		{
			return new SortedSetBuffer<T>(source);
		}

		public static SortedSetBuffer<T> ToSortedSetBuffer<T>(this IEnumerable<T> source, IComparer<T> comparer)
		{
			return new SortedSetBuffer<T>(source, comparer);
		}

		#endregion

		#region SortedSet

		/// <summary>
		/// Inside this namespace, a SortedSet&lt;T&gt; declared here takes precedence over
		/// System.Collections.Generic.SortedSet&lt;T&gt; imported by the using directive.
		/// </summary>
		public static SortedSet<T> CreateSorted<T>(IComparer<T> comparer)
		{
			return new SortedSet<T>(comparer);
		}

		/// <summary>
		/// Capacity is passed through unchecked; any range check belongs to the constructor.
		/// </summary>
		public static SortedSet<T> CreateSorted<T>(int capacity, IComparer<T> comparer)
		{
			return new SortedSet<T>(capacity, comparer);
		}

		public static SortedSet<T> ToSortedSet<T>(this IEnumerable<T> source)
		{
			return new SortedSet<T>(source);
		}

		public static SortedSet<T> ToSortedSet<T>(this IEnumerable<T> source, IComparer<T> comparer)
		{
			return new SortedSet<T>(source, comparer);
		}

		#endregion
	}
}
