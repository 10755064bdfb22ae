/*
 * Models a workflow role kept under the proposal defaults. It moves its name, description and
 * allowed actions between a DefaultWorkflowRoleData object and an edit buffer, and exposes them
 * through one shared property descriptor per property. UpdateContent loads the buffer and the
 * admin flag, and PushContent writes both back. The admin flag is kept in a field outside the
 * buffer. It makes the name and the allowed actions read-only, blocks deletion and lifts the
 * unique-key rule. Deletion is also refused while an accessible workflow step still holds a step
 * role that refers to this role.
 */
namespace VALNOTEC.ProPricer.Model
{
	using System;
	using VALNOTEC.ProPricer.Data;
	using VALNOTEC.ProPricer.Data.Core.DTO;
	using VALNOTEC.ProPricer.General;
	using VALNOTEC.ProPricer.Model.Core;
	using VALNOTEC.ProPricer.Model.Core.DataBuffers;
	using VALNOTEC.ProPricer.Model.Core.EntityModels;
	using VALNOTEC.ProPricer.Model.Core.Managers;
	using VALNOTEC.ProPricer.Model.General;
	using VALNOTEC.ProPricer.Model.General.Rules;
	using VALNOTEC.ProPricer.Data.Core;

	[BODescriptorType(typeof(Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.List))]
	[BMCollectionIsLockable(false)]
	[BMDefaultDataFlags(CoreDataFlags.Master)]
	public sealed class DefaultWorkflowRole : UniqueNamedEntity<ProposalDefaults, DefaultWorkflowRoleCollection, DefaultWorkflowRole, DefaultWorkflowRoleData, DefaultWorkflowRoleDataBuffer, BOEditContext<DefaultWorkflowRoleDataBuffer>>.BMObject, IStandardObject
	{
		private DefaultWorkflowRole() { }

		/// <summary>
		/// Set only from loaded data in UpdateContent and read through IsAdministrator. Because it
		/// sits outside the buffer, MasterDataEquals never compares it, so it cannot raise the
		/// Master modification flag.
		/// </summary>
		internal bool isAdmin;

		protected sealed override void UpdateContent(DefaultWorkflowRoleData source)
		{
			// The shared standard helper copies the common buffer fields first; the role-specific
			// admin flag and allowed actions are taken from the source afterwards.
			BOStandardDataBuffer.UpdateContent(dataBuffer, source);

			this.isAdmin = source.IsAdmin;

			dataBuffer.AllowedActions = source.AllowedActions;
		}

		protected sealed override void PushContent(DefaultWorkflowRoleData target)
		{
			BOStandardDataBuffer.PushContent(dataBuffer, target);

			target.IsAdmin = this.isAdmin;

			target.AllowedActions = dataBuffer.AllowedActions;
		}

		protected override void UpdateModificationFlags()
		{
			// Master counts as modified whenever the working buffer differs from the original
			// buffer held by the edit context, so undoing an edit by hand clears the flag again.
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
		}

		protected override bool IsDeletableCore()
		{
			// An admin role can never be deleted, whatever the base check returns.
			return base.IsDeletableCore() && !isAdmin;
		}

		internal override void EnsureCanDelete()
		{
			// The base checks run first, so their exceptions take precedence over the
			// step-reference check below.
			base.EnsureCanDelete();

			// Only references owned by a step role are checked here. The first one whose parent
			// step is accessible throws, naming this role and that step; references from steps
			// that are not accessible do not block deletion.
			foreach (IBOReference reference in ReferenceManager.GetActiveReferences(this))
			{
				DefaultWorkflowStepRole stepRole = reference.Owner as DefaultWorkflowStepRole;

				if (stepRole != null)
				{
					DefaultWorkflowStep step = stepRole.Parent;

					if (step.IsAccessible())
						throw new ProPricerException(string.Format(BOExceptionMessage.DefaultWorkflowRole_CannotDelete_StepRef, dataBuffer.Name, step.Name));
				}
			}
		}

		protected override BOValidationRule[] GetValidationRules()
		{
			return DefaultWorkflowRole.rules;
		}

		protected override bool IgnoreUniqueKeyRule()
		{
			// The admin role is exempt from the unique-key check, so another role may carry the
			// same name without failing validation.
			return isAdmin;
		}

		public string Name
		{
			get { return Properties.NameProperty.GetDescriptor().GetValue(this); }
			set { Properties.NameProperty.GetDescriptor().SetValue(this, value); }
		}

		public string Description
		{
			get { return Properties.DescriptionProperty.GetDescriptor().GetValue(this); }
			set { Properties.DescriptionProperty.GetDescriptor().SetValue(this, value); }
		}

		public WorkflowAllowedActions AllowedActions
		{
			get { return Properties.AllowedActionsProperty.GetDescriptor().GetValue(this); }
			set { Properties.AllowedActionsProperty.GetDescriptor().SetValue(this, value); }
		}

		/// <summary>
		/// Read-only from outside: there is no setter, and the value changes only when content is
		/// loaded.
		/// </summary>
		public bool IsAdministrator
		{
			get { return isAdmin; }
		}

		/// <summary>
		/// The standard fields are compared first, then the allowed-actions flags as a whole enum
		/// value, so any single added or removed action counts as a change.
		/// </summary>
		private static bool MasterDataEquals(DefaultWorkflowRoleDataBuffer x, DefaultWorkflowRoleDataBuffer y)
		{
			return BOStandardDataBuffer.Equals(x, y) &&
				x.AllowedActions == y.AllowedActions;
		}

		/// <summary>
		/// Shared by every role instance: a name is required and must be unique, though
		/// IgnoreUniqueKeyRule lifts the unique check for the admin role.
		/// </summary>
		private static readonly BOValidationRule[] rules =
		{
			new BORequiredPropertyRule(Properties.NameProperty.GetDescriptor()),
			new BOUniqueNameRule(Properties.NameProperty.GetDescriptor()),
		};

		internal abstract new class DataFlags : BusinessEntity.DataFlags
		{
			protected DataFlags() { }
		}

		private sealed class Descriptor : BODescriptor
		{
			/// <summary>
			/// Maps the three role-specific property ids to their shared descriptors; any other id
			/// is passed to the base descriptor.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == (BOPropertyId)PropertyIds.Name)
					return Properties.NameProperty.GetDescriptor();

				if (propertyId == (BOPropertyId)PropertyIds.Description)
					return Properties.DescriptionProperty.GetDescriptor();

				if (propertyId == (BOPropertyId)PropertyIds.AllowedActions)
					return Properties.AllowedActionsProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		new public abstract class Properties : BusinessObject.Properties
		{
			protected Properties() { }

			#region Name Property

			public sealed class NameProperty : BONamePropertyDescriptor<DefaultWorkflowRole>
			{
				/// <summary>
				/// One descriptor instance serves every role; the per-object state is reached
				/// through the component argument.
				/// </summary>
				private static readonly NameProperty sharedDescriptor = new NameProperty();

				public static new NameProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private NameProperty() { }

				/// <summary>
				/// Read-only status is reported as dynamic at the context level, so it is decided
				/// per object by the overload below.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(false);
				}

				/// <summary>
				/// Renaming is blocked only for the admin role.
				/// </summary>
				protected override bool CoreIsReadOnly(DefaultWorkflowRole component)
				{
					return component.isAdmin;
				}

				protected override BOPropertyValue<string> CoreGetValue(DefaultWorkflowRole component)
				{
					return component.dataBuffer.Name;
				}

				protected override void CoreSetValue(DefaultWorkflowRole component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Name = value.Value;
				}
			}

			#endregion

			#region Description Property

			public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<DefaultWorkflowRole>
			{
				private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

				public static new DescriptionProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private DescriptionProperty() { }

				protected override BOPropertyValue<string> CoreGetValue(DefaultWorkflowRole component)
				{
					return component.dataBuffer.Description;
				}

				protected override void CoreSetValue(DefaultWorkflowRole component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Description = value.Value;
				}
			}

			#endregion

			#region AllowedActions Property

			public sealed class AllowedActionsProperty : BOEnumPropertyDescriptor<DefaultWorkflowRole, WorkflowAllowedActions>
			{
				private static readonly AllowedActionsProperty sharedDescriptor = new AllowedActionsProperty();

				public static new AllowedActionsProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private AllowedActionsProperty() : base(PropertyIds.AllowedActions) { }

				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(false);
				}

				/// <summary>
				/// The admin role's allowed actions cannot be edited.
				/// </summary>
				protected override bool CoreIsReadOnly(DefaultWorkflowRole component)
				{
					return component.isAdmin;
				}

				protected override BOPropertyValue<WorkflowAllowedActions> CoreGetValue(DefaultWorkflowRole component)
				{
					return component.dataBuffer.AllowedActions;
				}

				protected override void CoreSetValue(DefaultWorkflowRole component, BOPropertyValue<WorkflowAllowedActions> value)
				{
					component.dataBuffer.AllowedActions = value.Value;
				}

				protected override bool IsDefined(WorkflowAllowedActions value)
				{
					// A value is accepted only if it has no bit outside All. For example, All
					// itself or 0 masks back to the same value and passes, but a value with an
					// extra bit loses that bit in the mask, compares unequal and fails.
					return (value & WorkflowAllowedActions.All) == value;
				}
			}

			#endregion
		}
	}
}
