/*
 * A derivative resource owned by an Autogroup, whose strictness follows the parent's MustValidate.
 * Both rule controllers report critical, and broken resource info map rules are raised as errors,
 * only while the parent's collection requires validation.
 */
using VALNOTEC.ProPricer.Model.Core;
namespace VALNOTEC.ProPricer.Model
{
	using Core.EntityModels;
	using Core.DataBuffers;

	using General;
	using Data.Core.DTO;
	using General.Rules;

	public sealed class AutogroupDerivativeResource : ResourceGroupAssignmentDerivativeResourceDefinition<
		Autogroup, AutogroupDerivativeResourceCollection,
		AutogroupDerivativeResource, ResourceGroupAssignmentDefinitionData.DerivativeResource, ResourceGroupAssignmentDefinitionDataBuffer.DerivativeResource, BOEditContext<ResourceGroupAssignmentDefinitionDataBuffer.DerivativeResource>>.BMObject,
		IBORuleController<BOProposalFactorRule>, IBORuleController<BOProposalResourceRule>
	{
		#region Construction (DS Included)
		private AutogroupDerivativeResource()
		{
		}
		#endregion

		#region Rule Controller (DS Excluded)
		bool IBORuleController<BOProposalFactorRule>.IsCriticalRule()
		{
			return Parent.MustValidate();
		}

		bool IBORuleController<BOProposalResourceRule>.IsCriticalRule()
		{
			return Parent.MustValidate();
		}
		#endregion

		#region Protected Methods (DS Excluded)
		protected override BOBrokenRuleType GetResourceInfoMapBrokenRuleType()
		{
			// For example, MustValidate true gives Error, and false gives Info for the same broken
			// mapping.
			return (Parent.MustValidate() ? BOBrokenRuleType.Error : BOBrokenRuleType.Info);
		}
		#endregion
	}
}
