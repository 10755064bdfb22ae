namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Represents a value that can be associated with a <see cref="MaterialFieldDefinition"/> object.
	/// This class cannot be inherited.
	/// </summary>
	public sealed class MaterialFieldStandardValue : Core.EntityModels.CustomFieldStandardValue<MaterialFieldDefinition, MaterialFieldStandardValueList, MaterialFieldStandardValue>.BMObject
	{
		#region Constructors

		/// <summary>
		/// Prevents a default instance of the <see cref="MaterialFieldStandardValue"/> class from being created.
		/// </summary>
		private MaterialFieldStandardValue()
		{
		}

		#endregion
	}
}
