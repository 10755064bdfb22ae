namespace VALNOTEC.BELROTIX.Estimator.SharedKernel
{
	/// <summary>
	/// Marks the root of an aggregate.
	/// </summary>
	public interface IAggregateRoot
	{
	}
}
