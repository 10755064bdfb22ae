using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Managers;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Stores a collection of <see cref="MaterialCostSourceFieldDefinition"/> objects.
	/// </summary>
	public sealed class MaterialCostSourceFieldDefinitionCollection : Core.EntityModels.CustomFieldDefinition<MaterialCostSourceFieldDefinitionCollection, MaterialCostSourceFieldDefinition>.BMCollection
	{
		#region Constructors

		/// <summary>
		/// Prevents a default instance of the <see cref="MaterialCostSourceFieldDefinitionCollection"/> class from being created.
		/// </summary>
		private MaterialCostSourceFieldDefinitionCollection()
		{
		}

		#endregion

		#region Other members

		/// <summary>
		/// Gets a reference to this collection's manager.
		/// </summary>
		internal MaterialCostSourceFieldDefinitionManager Manager
		{
			// The base manager is cast to the type-specific one; this collection is assumed to be
			// created only by that manager, or the cast throws.
			get { return (MaterialCostSourceFieldDefinitionManager)base.Manager; }
		}

		#endregion
	}
}
