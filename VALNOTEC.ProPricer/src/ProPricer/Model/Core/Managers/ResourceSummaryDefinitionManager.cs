/*
 * Binds the unique-named-entity manager to the resource summary definitions of a Workspace, and
 * only supplies the getter and setter for the Workspace's resourceSummaryDefinitions field; the
 * rest comes from the inherited BMManager. The private parameterless constructor keeps outside
 * code from creating it with new.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	using Element = ResourceSummaryDefinition;  // Ease sub-managers generic type referral without hurting usage elegancy.

	internal sealed class ResourceSummaryDefinitionManager: UniqueNamedEntity<Workspace, ResourceSummaryDefinitionCollection, ResourceSummaryDefinition, ResourceSummaryDefinitionData, ResourceSummaryDefinitionDataBuffer, BOEditContext<ResourceSummaryDefinitionDataBuffer>>.BMManager
	{
		#region Constructor(s)
		ResourceSummaryDefinitionManager() {}
		#endregion


		#region Abstraction Implementation
		protected override ResourceSummaryDefinitionCollection GetCollectionValue(Workspace parent) { return parent.resourceSummaryDefinitions; }
		protected override void SetCollectionValue(Workspace parent, ResourceSummaryDefinitionCollection value) { parent.resourceSummaryDefinitions = value; }
		#endregion
	}
}
