using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Managers;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Represents the definition of a property that does not exist by default to a material cost source.
	/// This class cannot be inherited.
	/// </summary>
	public sealed class MaterialCostSourceFieldDefinition : Core.EntityModels.CustomFieldDefinition<MaterialCostSourceFieldDefinitionCollection, MaterialCostSourceFieldDefinition>.BMObject
	{
		/// <summary>
		/// Contains this definition's list of available values.
		/// </summary>
		internal MaterialCostSourceFieldStandardValueList valueList;

		#region Constructors

		/// <summary>
		/// Prevents a default instance of the <see cref="MaterialCostSourceFieldDefinition"/> class from being created.
		/// </summary>
		private MaterialCostSourceFieldDefinition()
		{
		}

		#endregion

		#region Other members

		/// <summary>
		/// Gets a reference to the parent collection's manager.
		/// </summary>
		internal MaterialCostSourceFieldDefinitionManager SubEntityManager
		{
			// Delegates to the owning collection, so this definition must belong to a collection
			// before it is used.
			get { return parentCollection.Manager; }
		}

		[System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
		public MaterialCostSourceFieldStandardValueList ValueList
		{
			// The list is resolved through the manager on each access instead of read from the
			// valueList field; it is hidden from the debugger so inspecting it does not trigger
			// loading.
			get { return SubEntityManager.StandardValue.ResolveCollection(this); }
		}

		/// <summary>
		/// Exposes the typed value list through the common custom field interface used by the
		/// shared base logic.
		/// </summary>
		internal override ICoreCustomFieldStandardValueList<ICoreCustomFieldStandardValue> GetValueList()
		{
			return ValueList;
		}

		#endregion
	}
}
