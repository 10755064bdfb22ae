namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Stores a collection of <see cref="Quote"/> objects.
	/// </summary>
	public sealed class QuoteCollection : Core.EntityModels.MaterialCostSource<QuoteCollection, Quote>.BMCollection
	{
		#region Constructors

		/// <summary>
		/// Prevents a default instance of the <see cref="QuoteCollection"/> class from being created.
		/// </summary>
		private QuoteCollection()
		{
		}

		#endregion
	}
}
