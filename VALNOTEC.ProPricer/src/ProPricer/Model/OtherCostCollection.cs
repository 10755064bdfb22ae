namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Stores a collection of <see cref="OtherCost"/> objects.
	/// </summary>
	public sealed class OtherCostCollection : Core.EntityModels.MaterialCostSource<OtherCostCollection, OtherCost>.BMCollection
	{
		#region Constructors

		/// <summary>
		/// Prevents a default instance of the <see cref="OtherCostCollection"/> class from being created.
		/// </summary>
		private OtherCostCollection()
		{
		}

		#endregion
	}
}
