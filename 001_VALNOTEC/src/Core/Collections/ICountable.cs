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
}
