namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Stores a collection of <see cref="PurchaseOrder"/> objects.
	/// </summary>
	public sealed class PurchaseOrderCollection : Core.EntityModels.MaterialCostSource<PurchaseOrderCollection, PurchaseOrder>.BMCollection
	{
		#region Constructors

		/// <summary>
		/// Prevents a default instance of the <see cref="PurchaseOrderCollection"/> class from being created.
		/// </summary>
		private PurchaseOrderCollection()
		{
		}

		#endregion
	}
}
