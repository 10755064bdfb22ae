using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.Managers;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Stores a collection of <see cref="MaterialFieldDefinition"/> objects.
	/// </summary>
	public sealed class MaterialFieldDefinitionCollection : Core.EntityModels.CustomFieldDefinition<MaterialFieldDefinitionCollection, MaterialFieldDefinition>.BMCollection
	{
		#region Constructors

		/// <summary>
		/// Prevents a default instance of the <see cref="MaterialFieldDefinitionCollection"/> class from being created.
		/// </summary>
		private MaterialFieldDefinitionCollection()
		{
		}

		#endregion

		#region Other members

		/// <summary>
		/// Gets a reference to this collection's manager.
		/// </summary>
		internal MaterialFieldDefinitionManager Manager
		{
			// The base manager is cast to the type-specific one; this collection is assumed to be
			// created only by that manager, or the cast throws.
			get { return (MaterialFieldDefinitionManager)base.Manager; }
		}

		#endregion
	}
}
