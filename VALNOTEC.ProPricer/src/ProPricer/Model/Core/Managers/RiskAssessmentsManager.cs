/*
 * Manages the single RiskAssessments object of each Proposal. New content is created by the
 * default factory and initialized against the proposal. Unloading lets the existing object unload
 * its own content.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class RiskAssessmentsManager : BOParentContentManager<Proposal, RiskAssessments, RiskAssessmentsData>
	{
		protected override ref RiskAssessments GetItemRef(Proposal parent) => ref parent.riskAssessments;

		protected override void InitializeNewContent(Proposal parent)
		{
			ref var target = ref GetItemRef(parent);
			target = DefaultFactory<RiskAssessments>.CreateInstance();
			// If initialization throws, the proposal's field is set back to null so no
			// half-initialized object stays on it, and the exception is rethrown.
			try { InitializeItem(target, parent); }
			catch { target = null; throw; }
		}

		protected override void InitializeItem(RiskAssessments target, Proposal parent)
		{
			target.Initialize(parent);
		}

		protected override void UnloadContent(Proposal parent)
		{
			// A proposal whose assessments were never created has a null field, so unloading does
			// nothing for it.
			var item = GetItemRef(parent);
			item?.UnloadContent();
		}
	}
}
