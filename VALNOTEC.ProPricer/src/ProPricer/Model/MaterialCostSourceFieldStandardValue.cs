namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Represents a value that can be associated with a <see cref="MaterialCostSourceFieldDefinition"/> object.
	/// This class cannot be inherited.
	/// </summary>
	public sealed class MaterialCostSourceFieldStandardValue : Core.EntityModels.CustomFieldStandardValue<MaterialCostSourceFieldDefinition, MaterialCostSourceFieldStandardValueList, MaterialCostSourceFieldStandardValue>.BMObject
	{
		#region Constructors

		/// <summary>
		/// Prevents a default instance of the <see cref="MaterialCostSourceFieldStandardValue"/> class from being created.
		/// </summary>
		private MaterialCostSourceFieldStandardValue()
		{
		}

		#endregion
	}
}
