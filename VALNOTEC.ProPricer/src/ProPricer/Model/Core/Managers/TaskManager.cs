/*
 * Manages a Proposal's tasks through its tasks field and owns the sub-managers for the data that
 * depends on each task. Each sub-manager is obtained through GetSubManager, which receives its
 * backing field by reference. Loading a task collection makes one data call for all of the
 * proposal's entities. It then queues a loader for each record set in one BOLoadContext and
 * executes them together, so tasks and their dependent records are materialized in one pass.
 */
using System.Diagnostics;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;

namespace VALNOTEC.ProPricer.Model.Core.Managers
{
	internal sealed class TaskManager :
		BusinessEntity<Proposal, TaskCollection, Task, TaskData, TaskDataBuffer, TaskEditContext>.BMManager
	{
		private TaskManager() { }

		private TaskNotesManager notesManager;
		private TaskPermissionInfoManager permissionInfoManager;
		private ResourceSetAssignmentManager resourceSetManager;
		private FormulaAssignmentManager formulaManager;
		private ResourceGroupAssignmentManager resourceGroupManager;
		private ActivityManager activityManager;
		private TravelAssignmentManager travelAssignmentManager;
		private ResourceAssignmentManager resourceAssignmentManager;

		internal ProposalEntityManager ParentManager => (ProposalEntityManager)base.ParentManager;

		protected override TaskCollection GetCollectionValue(Proposal parent) => parent.tasks;

		protected override void SetCollectionValue(Proposal parent, TaskCollection value) => parent.tasks = value;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal TaskNotesManager Notes => GetSubManager(ref notesManager);

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal TaskPermissionInfoManager PermissionInfo => GetSubManager(ref permissionInfoManager);

		/// <summary>
		/// Notifies the permission info of every task in the primary key index that the proposal's
		/// default permission info has changed.
		/// </summary>
		internal void OnDefaultPermissionInfoChanged()
		{
			foreach (var task in primaryKeyIndex)
				task.permissionInfo.OnDefaultPermissionInfoChanged();
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ResourceSetAssignmentManager ResourceSet => GetSubManager(ref resourceSetManager);

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal FormulaAssignmentManager FormulaAssignment
		{
			[DebuggerStepThrough]
			get { return GetSubManager(ref formulaManager); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ResourceGroupAssignmentManager ResourceGroup
		{
			[DebuggerStepThrough]
			get { return GetSubManager(ref resourceGroupManager); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ActivityManager Activity
		{
			[DebuggerStepThrough]
			get { return GetSubManager(ref activityManager); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal TravelAssignmentManager TravelAssignment
		{
			[DebuggerStepThrough]
			get { return GetSubManager(ref travelAssignmentManager); }
		}

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal ResourceAssignmentManager ResourceAssignment => GetSubManager(ref resourceAssignmentManager);

		internal override void LoadCollection(TaskCollection target)
		{
			// One call returns every record set of the proposal. Each loader takes its set by
			// reference, except the notes loader, which also receives this manager so it can
			// resolve the owning tasks.
			var content = DataManager.GetProposalEntities(target.Parent.Id);
			using (var context = new BOLoadContext())
			{
				// Loaders are only queued at this point, with tasks ahead of the records that
				// refer to them; nothing is materialized until Execute.
				context.Add(PrepareLoader(ref content.TaskRecords));
				context.Add(ParentManager.TaskLink.PrepareLoader(ref content.TaskLinks));
				context.Add(ResourceAssignment.PrepareLoader(ref content.PrpResourceRecords));
				context.Add(Activity.PrepareLoader(ref content.Activities));
				context.Add(Activity.Resource.PrepareLoader(ref content.ActivityResources));
				context.Add(FormulaAssignment.PrepareLoader(ref content.FormulaAssignments));
				context.Add(FormulaAssignment.Resource.PrepareLoader(ref content.FormulaAssignmentResources));
				context.Add(TravelAssignment.PrepareLoader(ref content.PrpTravelRecords));
				context.Add(ResourceGroup.PrepareLoader(ref content.ResourceGroups));
				context.Add(ResourceSet.PrepareLoader(ref content.ResourceSets));
				context.Add(Notes.PrepareLoader(this, content.TaskNotes));

				// Runs the queued loaders. The context is disposed afterwards, when the using
				// block ends.
				context.Execute();
			}
		}
	}
}
