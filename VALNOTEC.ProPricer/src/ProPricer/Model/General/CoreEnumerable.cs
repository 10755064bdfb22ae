using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model.General
{
	/// <summary>
	/// Safe variants check accessibility and detect collection changes on every step; unsafe
	/// variants index directly.
	/// </summary>
	internal static class CoreEnumerable
	{
		#region Public Methods

		/// <summary>
		/// Gets enumerator that provides safe access to elements of collection.
		/// </summary>
		/// <param name="target">Enumerated collection.</param>
		/// <param name="hiddenCount">Number of hidden elements.</param>
		public static CoreEnumerator<T> GetSafeEnumerator<T>(this ICoreEnumerable<T> target, int hiddenCount = 0)
		{
			// Hidden elements are dropped from the end: the enumerator stops at CoreCount minus
			// hiddenCount.
			return new CoreEnumerator<T>(target, true, hiddenCount);
		}

		/// <summary>
		/// Gets enumerator that provides safe access to elements of collection.
		/// </summary>
		/// <param name="target">Enumerated collection.</param>
		/// <param name="hiddenCount">Number of hidden elements.</param>
		public static Iterator<CoreEnumerator<T>, T> GetSafeIterator<T>(this ICoreEnumerable<T> target, int hiddenCount = 0)
		{
			return new Iterator<CoreEnumerator<T>, T>(GetSafeEnumerator(target, hiddenCount));
		}

		/// <summary>
		/// Gets enumerator that provides unsafe access to elements of collection.
		/// </summary>
		/// <param name="target">Enumerated collection.</param>
		public static CoreEnumerator<T> GetUnsafeEnumerator<T>(ICoreEnumerable<T> target)
		{
			// Unsafe: no synchronization, accessibility or change check, and the count is taken
			// once.
			return new CoreEnumerator<T>(target, false, 0);
		}

		/// <summary>
		/// Gets enumerator that provides unsafe access to elements of collection.
		/// </summary>
		/// <param name="target">Enumerated collection.</param>
		public static Iterator<CoreEnumerator<T>, T> GetUnsafeIterator<T>(ICoreEnumerable<T> target)
		{
			return new Iterator<CoreEnumerator<T>, T>(GetUnsafeEnumerator(target));
		}

		#endregion
	}
}
