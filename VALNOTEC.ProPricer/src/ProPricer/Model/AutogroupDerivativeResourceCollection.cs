/*
 * Holds the derivative resources of one Autogroup and limits when new ones can be added.
 */
using VALNOTEC.ProPricer.Model.Core;
namespace VALNOTEC.ProPricer.Model
{
	using Core.EntityModels;
	using Core.DataBuffers;

	using Data.Core.DTO;
    using General;

    public sealed class AutogroupDerivativeResourceCollection : ResourceGroupAssignmentDerivativeResourceDefinition<
		Autogroup, AutogroupDerivativeResourceCollection,
		AutogroupDerivativeResource, ResourceGroupAssignmentDefinitionData.DerivativeResource, ResourceGroupAssignmentDefinitionDataBuffer.DerivativeResource, BOEditContext<ResourceGroupAssignmentDefinitionDataBuffer.DerivativeResource>>.BMCollection
	{
		#region Construction (DS Included)
		private AutogroupDerivativeResourceCollection()
		{
		}
		#endregion

		#region Preconditions (DS Excluded)
		protected override bool IsAddableCore()
		{
			// Adding is allowed whenever validation is not required; otherwise the proposal needs
			// a direct rate table. For example, MustValidate true with DirectRateTable null blocks
			// adding.
			return !Parent.MustValidate() || ParentProposal.DirectRateTable != null;
		}
		#endregion
	}
}
