using System.Collections.Generic;

namespace VALNOTEC.Core.Collections
{
	public interface ICountProvider
	{
		int Count { get; }
	}

	/// <summary>
	/// Count gives callers the bound for valid indices.
	/// </summary>
	public interface IIndexable<T> : ICountProvider
	{
		T this[int index] { get; set; }
	}

	/// <summary>
	/// A sequence that knows its item count without being enumerated.
	/// </summary>
	public interface ICountedEnumerable<T> : IReadOnlyCollection<T>
	{
	}
}
