namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Stores a collection of <see cref="MaterialCostSourceFieldStandardValue"/> objects.
	/// </summary>
	public sealed class MaterialCostSourceFieldStandardValueList : Core.EntityModels.CustomFieldStandardValue<MaterialCostSourceFieldDefinition, MaterialCostSourceFieldStandardValueList, MaterialCostSourceFieldStandardValue>.BMCollection
	{
		#region Constructors

		/// <summary>
		/// Prevents a default instance of the <see cref="MaterialCostSourceFieldStandardValueList"/> class from being created.
		/// </summary>
		private MaterialCostSourceFieldStandardValueList()
		{
		}

		#endregion
	}
}
