namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Represents a purchase order to be used as a source of supply when purchasing a material.
	/// This class cannot be inherited.
	/// </summary>
	public sealed class PurchaseOrder : Core.EntityModels.MaterialCostSource<PurchaseOrderCollection, PurchaseOrder>.BMObject
	{
		#region Constructors

		/// <summary>
		/// Prevents a default instance of the <see cref="PurchaseOrder"/> class from being created.
		/// </summary>
		private PurchaseOrder()
		{
		}

		#endregion
	}
}
