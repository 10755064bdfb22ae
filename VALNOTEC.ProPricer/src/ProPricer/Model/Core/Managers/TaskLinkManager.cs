/*
 * Manages the task links of a Proposal through its taskLinks field. Links are loaded together with
 * tasks, because TaskManager.LoadCollection adds the proposal manager's TaskLink loader to the
 * same load context.
 */
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class TaskLinkManager :
		BusinessEntity<Proposal, TaskLinkCollection, TaskLink, TaskLinkData, TaskLinkDataBuffer,
			BOEditContext<TaskLinkDataBuffer>>.BMManager
	{
		private TaskLinkManager() { }

		protected override TaskLinkCollection GetCollectionValue(Proposal parent) => parent.taskLinks;

		protected override void SetCollectionValue(Proposal parent, TaskLinkCollection value) => parent.taskLinks = value;
	}
}
