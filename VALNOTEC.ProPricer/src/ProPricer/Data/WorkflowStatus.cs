/*
 * Immutable workflow position of a task: the current step, any break (locked or awaiting an
 * action) and whether the step was overridden. Supports says which actions the state allows.
 * AllowAs separately finds the roles through which the workspace's current user may take an action
 * on a task. Next returns the status that a supported action leads to.
 */
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model;

namespace VALNOTEC.ProPricer.Data
{
	[SuppressMessage("ReSharper", "InconsistentNaming")]
	public struct WorkflowStatus
	{
		public readonly WorkflowStep Step;
		public readonly WorkflowBreakStatus Break;
		public readonly bool StepOverridden;

		internal WorkflowStatus(WorkflowStep step, WorkflowBreakStatus breakStatus = WorkflowBreakStatus.None, bool stepOverridden = false) {
			Step = step;
			Break = breakStatus;
			StepOverridden = stepOverridden;
		}

		public bool Supports(WorkflowAction action) {
			// A break takes priority over the step type: a locked status accepts only Unlock, and
			// one awaiting an action accepts only ActionDone.
			if (Break == WorkflowBreakStatus.Locked)
				return action == WorkflowAction.Unlock;
			if (Break == WorkflowBreakStatus.ActionRequested)
				return action == WorkflowAction.ActionDone;

			if (Step.Type.IsOpen())
				return ((action == WorkflowAction.Advance) || (action == WorkflowAction.Override));
			if (Step.Type.IsComplete())
				return ((action == WorkflowAction.Reject) || (action == WorkflowAction.Override) || (action == WorkflowAction.Lock));

			// Steps that are neither open nor complete accept every action except Unlock and
			// ActionDone.
			return (action != WorkflowAction.Unlock) && (action != WorkflowAction.ActionDone);
		}

		public IEnumerable<WorkflowRole> AllowAs(WorkflowAction action, Task target) {
			User user = Step.ParentWorkspace.CurrentUser;
			// On a complete step the role list comes from the step before it (Position - 1).
			WorkflowStepRoleCollection role_values = ((Step).Type.IsComplete() ? Step.ParentCollection[Step.Position - 1] : Step).Roles;
			var roles = Step.Parent.WorkflowRoles.Items().Where(x => {
				// Administrator roles skip the action and step checks and need only the user's
				// membership.
				if (x.IsAdministrator)
					return x.Users.Contains(user);

				if (!x.AllowedActions.Allow(action))
					return false;

				if ((action != WorkflowAction.Override) && !role_values.Contains(x))
					return false;

				// When the task has a user assigned to the role, only that user qualifies.
				// Override is the exception: any member of the role also qualifies.
				User role_user = target.GetWorkflowRoleUser(x)?.User;
				if (action == WorkflowAction.Override)
					return ((object) role_user == user) || x.Users.Contains(user);
				return (role_user != null) ? ((object) role_user == user) : x.Users.Contains(user);
			});

			// The filter is deferred until enumeration, so Allow stops at the first matching role.
			foreach (var role in roles)
				yield return role;
		}

		public bool Allow(WorkflowAction action, Task taget) => AllowAs(action, taget).Any();

		public WorkflowStatus? Next(WorkflowAction action) {
			if (!Supports(action))
				return null;

			switch (action) {
				case WorkflowAction.Advance:
					// Moves to the next position. The new status starts locked when the step being
					// left has AutoLock, and StepOverridden resets.
					return new WorkflowStatus(Step.ParentCollection[Step.Position + 1], (Step.AutoLock ? WorkflowBreakStatus.Locked : WorkflowBreakStatus.None));
				case WorkflowAction.Reject:
					// Reject goes back one position with no break and clears StepOverridden.
					return new WorkflowStatus(Step.ParentCollection[Step.Position - 1]);
				case WorkflowAction.Lock:
					return new WorkflowStatus(Step, WorkflowBreakStatus.Locked, StepOverridden);
				case WorkflowAction.Unlock:
					return new WorkflowStatus(Step, WorkflowBreakStatus.None, StepOverridden);
				case WorkflowAction.ActionRequest:
					return new WorkflowStatus(Step, WorkflowBreakStatus.ActionRequested, StepOverridden);
				case WorkflowAction.ActionDone:
					return new WorkflowStatus(Step, WorkflowBreakStatus.None, StepOverridden);
			}
			// Override passes Supports on open and complete steps but has no case here, so it also
			// returns null.
			return null;
		}

		public override string ToString() => Step.Name + ((Break != WorkflowBreakStatus.None) ? " (" + EnumTextProvider.GetText(Break) + ")" : null);
	}
}
