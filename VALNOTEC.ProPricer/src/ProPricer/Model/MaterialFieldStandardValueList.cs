namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Stores a collection of <see cref="MaterialFieldStandardValue"/> objects.
	/// </summary>
	public sealed class MaterialFieldStandardValueList : Core.EntityModels.CustomFieldStandardValue<MaterialFieldDefinition, MaterialFieldStandardValueList, MaterialFieldStandardValue>.BMCollection
	{
		#region Constructors

		/// <summary>
		/// Prevents a default instance of the <see cref="MaterialFieldStandardValueList"/> class from being created.
		/// </summary>
		private MaterialFieldStandardValueList()
		{
		}

		#endregion
	}
}
