using VALNOTEC.ProPricer.Model.Core;
namespace VALNOTEC.ProPricer.Model
{
	using Core.DataBuffers;
	using Core.EntityModels;
	using Data;
	using Data.Core.DTO;
	using General;

	/// <summary>
	/// Defines a collection of base filter items.
	/// </summary>
	public sealed class ResourceGroupAssignmentBaseFilterItemCollection : ChildEntity<IResourceGroupAssignmentDefinition, ResourceGroupAssignmentBaseFilterItemCollection, ResourceGroupAssignmentBaseFilterItem,
		ResourceGroupAssignmentDefinitionData.BaseFilterItem, ResourceGroupAssignmentDefinitionDataBuffer.BaseFilterItem, BOEditContext<ResourceGroupAssignmentDefinitionDataBuffer.BaseFilterItem>>.BMCollection
	{
		// reference constructor
		ResourceGroupAssignmentBaseFilterItemCollection() { }

		protected override void OnChanged(CoreCollectionChangedEventArgs e)
		{
			// reset constructed filter as easy cache invalidation
			Filter = null;

			base.OnChanged(e);
		}

		/// <summary>
		/// Gets the filter component to apply the conditions onto resource groups.<br />
		/// This might return null if the data is invalid.
		/// </summary>
		internal ResourceGroupAssignmentDefinition.BaseFilter Filter { get; private set; }

		/// <summary>
		/// Updates the internals like the constructed conditions.
		/// </summary>
		internal void Update()
		{
			// When the collection is undefined the filter is cleared, so callers get null instead
			// of a filter built from earlier data.
			if (CoreIsUndefined())
			{
				Filter = null;
				return;
			}
			// The filter is built only once and reused until a change or an undefined state clears
			// it.
			if (Filter != null)
				return;

			Filter = ResourceGroupAssignmentDefinition.BaseFilter.Create(this);
		}
	}
}
