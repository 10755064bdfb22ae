/*
 * Links a workflow step to one of the proposal's workflow roles. The role is required, cannot
 * appear twice in the same collection and cannot be an administrator role. It is stored as a role
 * reference in the buffer, read in by resolving a role id and written out as that id.
 */
#region Using directives

using System.Data;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;

#endregion

namespace VALNOTEC.ProPricer.Model {

	[BODescriptorType(typeof(Descriptor))]
	public sealed class WorkflowStepRole
		: ChildEntity<WorkflowStep, WorkflowStepRoleCollection, WorkflowStepRole, WorkflowStepData.Role,
				 WorkflowStepDataBuffer.StepRole, BOSpreadEditContext<WorkflowStepDataBuffer.StepRole>>.BMObject {

		#region Descriptor

		private sealed class Descriptor : BODescriptor {

			#region Overrides

			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId) {
				if (propertyId == PropertyIds.Role)
					return RoleProperty.GetDescriptor();
				else
					return base.GetPropertyDescriptor(propertyId);
			}

			#endregion
		}

		#endregion

		#region Properties descriptors

		/// <summary>
		/// The unique-key rule on WorkflowRole keeps the same role from being added twice to one
		/// step.
		/// </summary>
		private static readonly BOValidationRule[] rules = new BOValidationRule[] {
			new BORequiredPropertyRule(RoleProperty.GetDescriptor()),
			new BOUniqueKeyRule<WorkflowRole>(RoleProperty.GetDescriptor()),
		};

		/// <summary>
		/// Descriptor for the <see cref="Role"/> property.
		/// </summary>
		public sealed class RoleProperty : BOReferencePropertyDescriptor<WorkflowStepRole, WorkflowRole> {
			private static readonly RoleProperty sharedDescriptor = new RoleProperty();

			public static new RoleProperty GetDescriptor() {
				return sharedDescriptor;
			}

			#region Constructors

			private RoleProperty()
					: base(PropertyIds.Role) {
			}

			#endregion

			#region Overrides

			/// <summary>
			/// The role is required in every context.
			/// </summary>
			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context) {
				return true;
			}

			protected override BOPropertyValue<WorkflowRole> CoreGetValue(WorkflowStepRole component) {
				return component.dataBuffer.Role;
			}

			protected override void EnsureValidValue(WorkflowStepRole component, BOPropertyValue<WorkflowRole> value) {
				// Base validation runs first; after it, any administrator role is rejected with an
				// invalid-value exception.
				base.EnsureValidValue(component, value);

				if (value.Value.IsAdministrator)
					throw BOPropertyExceptions.InvalidValue(component, this, value,
						(string)BOExceptionMessage.WorkflowStepRole_CannotBeAdministrator, false);
			}

			protected override void CoreSetValue(WorkflowStepRole component, BOPropertyValue<WorkflowRole> value) {
				component.dataBuffer.Role = value.Value;
			}

			#endregion
		}

		#endregion

		#region Constructors

		private WorkflowStepRole() {
		}

		#endregion

		#region BusinessObject implementation

		protected override void UpdateContent(WorkflowStepData.Role source) {
			// The role id from the transfer object is cast to EntityId and resolved through the
			// proposal entity manager into a role reference.
			dataBuffer.Role = ProposalEntityManager.WorkflowRole.Resolve((EntityId)source.RoleId.Value);
		}

		protected override void PushContent(ref WorkflowStepData.Role target) {
			// Only the role's id is written back to the transfer object.
			target.RoleId = this.dataBuffer.Role.Id;
		}

		#endregion

		#region BMObject implementation

		protected override bool DataEquals(WorkflowStepDataBuffer.StepRole x, WorkflowStepDataBuffer.StepRole y) {
			// Two buffers are equal when they hold the same role.
			return x.Role == y.Role;
		}

		protected override BOValidationRule[] GetValidationRules() {
			return rules;
		}

		#endregion

		#region Exposed properties

		/// <summary>
		/// Gets or sets the role.
		/// </summary>
		/// <value>
		/// The role.
		/// </value>
		public WorkflowRole Role {
			get { return RoleProperty.GetDescriptor().GetValue(this); }
			set { RoleProperty.GetDescriptor().SetValue(this, value); }
		}

		#endregion
	}
}
