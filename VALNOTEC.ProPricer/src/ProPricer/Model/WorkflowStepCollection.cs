/*
 * Keeps the ordered list of a proposal's workflow steps. The front item is the open step, and the
 * back item counts as the complete step only when there are at least two items and its type is
 * complete; new steps without an index are placed ahead of it. Adding, deleting and reordering are
 * all refused once the proposal has workflow log entries. RestoreDefaults and InitializeDefaults
 * rebuild the list from the workspace's proposal defaults through ApplyDefaults, which matches
 * each default step to an existing step by type or name, updates it or adds it, drops user-defined
 * steps missing from the defaults and reapplies the default order.
 */
#region Using directives

using System;
using System.Linq;


using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.Core.Security;
using VALNOTEC.ProPricer.Model.General;

#endregion

namespace VALNOTEC.ProPricer.Model {
	public sealed class WorkflowStepCollection
		: UniqueNamedEntity<Proposal, WorkflowStepCollection, WorkflowStep, WorkflowStepData,
				  WorkflowStepDataBuffer, BOEditContext<WorkflowStepDataBuffer>>.BMCollection {

		private WorkflowStepCollection() {
		}

		#region Internal delegates and members

		internal WorkflowStepManager Manager {
			get { return (WorkflowStepManager)base.Manager; }
		}

		#endregion

		#region ViewPart implementation

		protected override PermissionSet GetPermissionsCore() {
			return SecurityDescriptor.DerivePermissions(base.GetPermissionsCore(),
				ComponentContext.GetPermissions(SecurityTarget.Proposal_WorkflowStepInfo));
		}

		#endregion

		#region EntryGroup/Base implementation

		protected override bool KeepItemOrder() {
			// Item order is kept, so each item's index is meaningful and is exposed as
			// WorkflowStep.Position.
			return true;
		}

		#endregion

		#region Collection-Specific instance members

		internal override void EnsureCanAdd(object state) {
			base.EnsureCanAdd(state);
			EnsureCanChange();
		}

		protected override void CoreAddItem(WorkflowStep item) {
			// If the list is [Open, Complete], a new step with index -1 gets index 1, the complete
			// step's slot, placing it ahead of Complete; with only one item it keeps its index.
			if (item.index < 0 && items.Count > 1 && items.GetAtBack().type.IsComplete())
				item.index = items.Count - 1;
			base.CoreAddItem(item);
		}

		#endregion

		#region Ordering

		/// <summary>
		/// Updates order of all elements.
		/// </summary>
		/// <param name="provider">The delegate used to provide index for items.</param>
		public void UpdateOrder(Func<WorkflowStep, int> provider) {
			EnsureCanChange();
			UpdateItemOrder(provider);
		}

		protected override bool IsFixedOrder(WorkflowStep item) {
			// Predefined steps keep their position when UpdateItemOrder reassigns indexes.
			return item.Type.IsPredefined();
		}

		#endregion

		#region Auxiliary session code

		internal void EnsureCanChange() {
			// Any workflow log entry on the proposal freezes the step list.
			if (Parent.AnyWorkflowLogEntries())
				throw new ProPricerException((string)BOExceptionMessage.WorkflowSteps_CannotModify);
		}

		internal WorkflowStep FindUserDefined(string name) {
			// Names may be shared with predefined steps, so every match is checked and the first
			// user-defined one is returned; null when there is none.
			foreach (var step in nameIndex.FindAll(name))
				if (step.type.IsUserDefined())
					return step;
			return null;
		}

		internal WorkflowStep OpenStep {
			// Null when the collection is empty.
			get { return items.Count > 0 ? items.GetAtFront() : null; }
		}

		internal WorkflowStep CompleteStep {
			get {
				WorkflowStep step;
				// Requires at least two items so that a lone open step is never also reported as
				// the complete step.
				return items.Count > 1 && (step = items.GetAtBack()).type.IsComplete() ? step : null;
			}
		}

		#endregion

		#region RestoreDefaults

		public void RestoreDefaults() {
			using (Workspace.SynchronizationScope syncScope = this.OpenSynchronizationScope()) {
				// Refuses to run while the collection is being edited; the defaults are applied
				// inside one transaction under a synchronization scope.
				EnsureCanModify();
				EnsureStateCondition(!IsEditing());

				SetStateFlags(StateFlags.LoadingDefaults);	// omits state change notifications
				try {
					using (Transaction transaction = BeginTransaction()) {
						ApplyDefaults();
						transaction.Commit();
					}
				} finally {
					// Cleared in finally, so a failed apply does not leave the collection stuck in
					// LoadingDefaults.
					SetStateFlags(StateFlags.LoadingDefaults, false);
				}

				// Because notifications were suppressed during loading, a single Reset is raised
				// once the transaction has committed.
				ContentChanged(CoreCollectionChangedEventArgs.Reset);
			}
		}

		internal void InitializeDefaults() {
			// Same loading flag as RestoreDefaults, but with no transaction, no synchronization
			// scope and no Reset notification.
			SetStateFlags(StateFlags.LoadingDefaults);
			try {
				ApplyDefaults();
			} finally {
				SetStateFlags(StateFlags.LoadingDefaults, false);
			}
		}

		private void ApplyDefaults() {
			// Property security is suppressed for the whole apply, so defaults are written
			// whatever the current user's property permissions are.
			using (SecurityContext.CurrentScope permissionScope = SecurityContext.CurrentScope.SuppressPropertySecurity()) {
				DefaultWorkflowStepCollection defaultSteps = ParentWorkspace.ProposalDefaults.WorkflowSteps;

				// With an empty collection every default step is added new and no existing step is
				// looked up.
				bool clear = items.Count == 0;
				bool modified = false;
				WorkflowRoleCollection allRoles = Parent.WorkflowRoles;

				foreach (var source in defaultSteps.items) {
					// An open or complete default maps to the current OpenStep or CompleteStep,
					// and any other default to the user-defined step with the same name; when
					// nothing matches, a new step is added.
					WorkflowStep target = clear ? null : source.Type.IsOpen() ? OpenStep : source.Type.IsComplete() ? CompleteStep : FindUserDefined(source.Name);

					if (target == null)
						target = AddNew(null);
					else
						target.BeginEdit(null);

					try {
						// New steps take type and name from the default; existing steps keep them,
						// and their roles are cleared so they can be refilled from the default
						// below.
						if (target.IsNew()) {
							target.type = source.Type;
							target.DataBuffer.Name = source.Name;
						}
						else if (target.type.SupportsRoles())
							target.Roles.Clear();

						target.DataBuffer.Description = source.Description;
						target.DataBuffer.AutoLock = source.AutoLock;
						target.DataBuffer.RequireSignature = source.RequireSignature;
						// Records whether any step's index differs from its default's, which
						// decides whether the order is reapplied at the end.
						modified |= target.index != source.index;

						if (target.type.SupportsRoles()) {
							foreach (var sourceRole in source.Roles.items) {
								// Roles are matched by name against the proposal's roles; a
								// default role with no match is skipped.
								WorkflowRole role = allRoles.Find(sourceRole.Role.Name);
								if (role != null) {
									WorkflowStepRole targetRole = target.Roles.AddNew(null);
									targetRole.Role = role;
									targetRole.EndEdit(null);
								}
							}
						}

						target.EndEdit(null);
					} catch {
						// The open edit is cancelled before the exception is rethrown.
						target.CancelEdit(null);
						throw;
					}
				}

				// remove no-longer-existing user-defined steps
				if (items.Count > defaultSteps.Count)
					for (int i = items.Count - 2; i >= 1; i--)
						if (defaultSteps.FindUserDefined(items[i].DataBuffer.Name) == null)
							items[i].Delete(null);

				// apply index
				if (modified)
					UpdateOrder(s => defaultSteps.FindUserDefined(s.DataBuffer.Name).index);
			}
		}

		#endregion
	}
}
