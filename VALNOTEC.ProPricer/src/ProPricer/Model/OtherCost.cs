namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Represents a source of supply that is different from all of <see cref="IMaterialCostSource"/> interface derived objects.
	/// This class cannot be inherited.
	/// </summary>
	public sealed class OtherCost : Core.EntityModels.MaterialCostSource<OtherCostCollection, OtherCost>.BMObject
	{
		#region Constructors

		/// <summary>
		/// Prevents a default instance of the <see cref="OtherCost"/> class from being created.
		/// </summary>
		private OtherCost()
		{
		}

		#endregion
	}
}
