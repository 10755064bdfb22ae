/*
 * Manages the single DefaultTaskPermissionInfo of a Proposal. The base content manager reads and
 * replaces the proposal's defaultTaskPermissionInfo field through the returned reference, and
 * calls InitializeItem to bind a new item to that proposal.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class DefaultTaskPermissionInfoManager :
		BOParentContentManager<Proposal, DefaultTaskPermissionInfo, TaskPermissionInfoData>
	{
		protected override ref DefaultTaskPermissionInfo GetItemRef(Proposal parent) => ref parent.defaultTaskPermissionInfo;

		protected override void InitializeItem(DefaultTaskPermissionInfo target, Proposal parent)
		{
			target.Initialize(parent);
		}
	}
}
