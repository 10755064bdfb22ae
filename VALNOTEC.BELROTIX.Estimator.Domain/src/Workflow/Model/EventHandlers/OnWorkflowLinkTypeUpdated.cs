/*
 * Keeps workflow step assignments in line with a workflow's new link type. On a change it removes
 * the assignments and step overrides stored under the previous type where needed. For PBS or Task,
 * it then creates one assignment per estimable PBS entry or per task of the proposal, all on the
 * step at position 1. If that step has AutoLock and the user's role grants the matching lock
 * access, the new targets are locked. Events from the created assignments and from successful
 * locks are collected in an EventRecorder and returned in the response.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Workflow;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Authorization.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Workflow.Model.EventHandlers
{
	public sealed class OnWorkflowLinkTypeUpdated : IDomainEventHandler<WorkflowLinkTypeUpdated>
	{
		private readonly IServiceProvider provider;

		public OnWorkflowLinkTypeUpdated(IServiceProvider provider)
		{
			this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
		}

		public async Task<DomainEventResponse> HandleAsync(WorkflowLinkTypeUpdated @event, IDomainContext context)
		{
			// One assignment repository is shared by the delete helper and the create loops of
			// every branch.
			IWorkflowStepAssignmentRepository workflowStepAssignmentRepository = provider.GetService<IWorkflowStepAssignmentRepository>();

			// Switching to Disabled removes the assignments and overrides kept under the previous link
			// type and creates nothing new.
			if (@event.Workflow.LinkType == WorkflowLinkType.Disabled)
			{
				await DeleteAssignments(@event.Workflow.Proposal, @event.Previous, workflowStepAssignmentRepository);
				// After clearing, the Disabled branch falls through to the final empty response,
				// so no events are returned for the deletions.
				await DeleteOverrides(@event.Workflow.Proposal, @event.Previous);
			}
			else if (@event.Workflow.LinkType == WorkflowLinkType.PBS)
			{
				// The old per-task data is cleared only when coming from Task. If the previous
				// type was Disabled, no per-task data is left to remove.
				if (@event.Previous == WorkflowLinkType.Task)
				{
					await DeleteAssignments(@event.Workflow.Proposal, @event.Previous, workflowStepAssignmentRepository);
					await DeleteOverrides(@event.Workflow.Proposal, @event.Previous);
				}

				IWorkflowStepRepository workflowStepRepository = provider.GetService<IWorkflowStepRepository>();
				// The step at position 1 receives every new assignment, and its AutoLock flag
				// decides whether to lock.
				WorkflowStep firstStep = await workflowStepRepository.FindByPositionAsync(@event.Workflow.Id, 1);
				IProposalBreakdownStructureRepository pbsRepository = provider.GetService<IProposalBreakdownStructureRepository>();
				var pol = await pbsRepository.FindAllAsync(@event.Workflow.Proposal);
				// Only entries with SupportsEstimates are assigned and locked; ToList fixes the
				// set so the later Count and First calls in LockPBS see the same entries.
				var pbsList = pol.Where(p => p.SupportsEstimates).ToList();
				// The Select is deferred and runs once in the loop below, so each entity gets
				// exactly one new id; enumerating it twice would build a second set of assignments
				// with different ids.
				var assignments = pbsList.Select(p => p.Id)
					.Select(p => WorkflowStepAssignment.Factory.CreatePBS(Estimator.SharedKernel.ValueObjects.EntityId.NextId(), p, firstStep.Id));

				var recorder = new EventRecorder();
				foreach (var assignment in assignments)
				{
					workflowStepAssignmentRepository.Create(assignment);
					// Each assignment's own events are gathered so the caller receives them with
					// the response.
					recorder.RecordRange(assignment.GetEvents());
				}

				bool autoLock = firstStep.AutoLock;

				if (autoLock)
				{
					autoLock = await UserHasLockPermission(context.UserId);
				}

				if (autoLock)
				{
					await LockPBS(pbsList, recorder);
				}

				return new DomainEventResponse(recorder);
			}
			else if (@event.Workflow.LinkType == WorkflowLinkType.Task)
			{
				// This mirrors the PBS branch: per-PBS data is cleared only when coming from
				// PBS.
				if (@event.Previous == WorkflowLinkType.PBS)
				{
					await DeleteAssignments(@event.Workflow.Proposal, @event.Previous, workflowStepAssignmentRepository);
					await DeleteOverrides(@event.Workflow.Proposal, @event.Previous);
				}

				IWorkflowStepRepository workflowStepRepository = provider.GetService<IWorkflowStepRepository>();
				WorkflowStep firstStep = await workflowStepRepository.FindByPositionAsync(@event.Workflow.Id, 1);
				ITaskRepository taskRepository = provider.GetService<ITaskRepository>();
				var taskList = await taskRepository.FindAllAsync(@event.Workflow.Proposal);
				var assignments = taskList.Select(t => t.Id)
					.Select(t => WorkflowStepAssignment.Factory.CreateTask(Estimator.SharedKernel.ValueObjects.EntityId.NextId(), t, firstStep.Id));

				var recorder = new EventRecorder();
				foreach (var assignment in assignments)
				{
					workflowStepAssignmentRepository.Create(assignment);
					recorder.RecordRange(assignment.GetEvents());
				}

				bool autoLock = firstStep.AutoLock;

				if (autoLock)
				{
					// Passing isPBS false switches the check from the PBS lock feature to the task
					// lock feature.
					autoLock = await UserHasLockPermission(context.UserId, isPBS: false);
				}

				if (autoLock)
				{
					// Unlike the PBS branch, every task of the proposal is assigned and locked,
					// with no filter.
					await LockTasks(taskList, recorder);
				}
				return new DomainEventResponse(recorder);
			}

			// A link type other than Disabled, PBS or Task changes nothing.
			return DomainEventResponse.Empty;
		}

		/// <summary>
		/// The lookup is by proposal and the previous link type, so only data kept under that type
		/// is removed.
		/// </summary>
		private async System.Threading.Tasks.Task DeleteAssignments(Estimator.SharedKernel.ValueObjects.EntityId proposal, WorkflowLinkType type, IWorkflowStepAssignmentRepository repository)
		{
			var existing = await repository.FindByProposalAsync(proposal, type);
			repository.Delete(existing);
		}

		/// <summary>
		/// Overrides use their own repository, resolved here, and are deleted asynchronously,
		/// unlike assignments.
		/// </summary>
		private async System.Threading.Tasks.Task DeleteOverrides(Estimator.SharedKernel.ValueObjects.EntityId proposal, WorkflowLinkType type)
		{
			IWorkflowStepOverrideRepository repository = provider.GetService<IWorkflowStepOverrideRepository>();
			var existing = await repository.FindAllByProposalAsync(proposal, type);
			await repository.DeleteAsync(existing);
		}

		/// <summary>
		/// Allows auto-lock only when the user's role has an Access permission set on the chosen
		/// feature; the default isPBS=true checks the PBS lock feature.
		/// </summary>
		private async Task<bool> UserHasLockPermission(Estimator.SharedKernel.ValueObjects.EntityId userId, bool isPBS=true)
		{
			IUserRepository userRepository = provider.GetService<IUserRepository>();
			User user = await userRepository.FindByIdAsync(userId);
			ISecurityRoleRepository securityRoleRepository = provider.GetService<ISecurityRoleRepository>();
			SecurityRole role = await securityRoleRepository.FindByAsync(user.SecurityRoleId);
			if(isPBS)
			return role.PermissionsInfo.Any(p => p.Feature == FeatureId.ProposalBreakdownStructureLock && p.PermissionSet == PermissionSet.Access);
			else
			return role.PermissionsInfo.Any(p => p.Feature == FeatureId.TaskLock && p.PermissionSet == PermissionSet.Access);
		}

		private async System.Threading.Tasks.Task LockPBS(System.Collections.Generic.IEnumerable<ProposalManagement.Model.ProposalBreakdownStructure> pbsList, EventRecorder eventRecorder)
		{
			// A single entry uses the single-PBS service, whose exceptions are swallowed so the
			// link change still completes. Two or more entries go to the collection service by id.
			if (pbsList.Count() == 1)
			{

				var pbsService = provider.GetService<ILockPBSService>();
				try
				{
					var data = await pbsService.LockAsync(pbsList.First());

					foreach (var evt in data.GetEvents())
					{
						eventRecorder.Record(evt);
					}
				}
				catch (Exception)
				{

				}
			}
			else if (pbsList.Count() > 1)
			{

				var pbsService = provider.GetService<ILockPBSCollectionService>();
				var r = await pbsService.LockAsync(pbsList.Select(p => p.Id).ToArray());
				// Only aggregates reported in Success contribute events, and errors from the
				// collection call itself are not caught here.
				foreach (var evt in r.Success.SelectMany(s => s.Aggregate.GetEvents()))
				{
					eventRecorder.Record(evt);
				}
			}
		}

		private async System.Threading.Tasks.Task LockTasks(System.Collections.Generic.IEnumerable<ProposalManagement.Model.Task> taskList, EventRecorder eventRecorder)
		{
			// Same split as LockPBS: one task is locked alone with failures ignored, several are
			// locked together, and an empty list does nothing.
			if (taskList.Count() == 1)
			{
				var taskService = provider.GetService<ILockTaskService>();
				try
				{
					var data = await taskService.LockAsync(taskList.First());
					eventRecorder.RecordRange(data.GetEvents());
				}
				catch (Exception)
				{

				}
			}
			else if (taskList.Count() > 1)
			{
				var taskService = provider.GetService<ILockTaskCollectionService>();
				var result = await taskService.LockAsync(taskList.Select(p => p.Id).ToArray());
				// Events from every successfully locked task aggregate are added in one
				// RecordRange call.
				eventRecorder.RecordRange(result.Success.SelectMany(s => s.Aggregate.GetEvents()));
			}
		}

	}
}
