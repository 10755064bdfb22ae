/*
 * Autogroup keeps a task selection, flags, a position and a task type in its data buffer, and
 * decides which tasks it applies to. Data comes in from an AutogroupData object through the Update
 * methods and goes back out through the Push methods. Property reads and writes go through shared
 * static descriptors that touch the buffer. A cached task filter, built from the task selection,
 * is refreshed after initialization and on changes made while not editing. IsApplicableFor
 * combines that filter with checks on task type and position. Rule criticality and the checks
 * before activation both follow the parent collection's MustValidate.
 */
using System;

namespace VALNOTEC.ProPricer.Model
{
	using Core.Managers;
	using Core.EditContexts;
	using Core.EntityModels;
	using Core.DataBuffers;

	using General;
	using Data;
	using Data.Core.DTO;
	using static General.ResourceGroupAssignmentDefinition.Rules;
	using Core.Security;
	using General.Rules;
	using Core;
	using BMObject = VALNOTEC.ProPricer.Model.Core.EntityModels.ResourceGroupAssignmentDefinition<VALNOTEC.ProPricer.Model.Proposal, VALNOTEC.ProPricer.Model.AutogroupCollection, VALNOTEC.ProPricer.Model.Autogroup, VALNOTEC.ProPricer.Data.Core.DTO.AutogroupData, VALNOTEC.ProPricer.Model.Core.DataBuffers.AutogroupDataBuffer, VALNOTEC.ProPricer.Model.Core.EditContexts.ResourceGroupAssignmentDefinitionEditContext<VALNOTEC.ProPricer.Model.Core.DataBuffers.AutogroupDataBuffer>, VALNOTEC.ProPricer.Model.AutogroupDerivativeResourceCollection, VALNOTEC.ProPricer.Model.AutogroupDerivativeResource>.BMObject;

	[BODescriptorType(typeof(Descriptor))]
	public sealed class Autogroup : ResourceGroupAssignmentDefinition<
		Proposal, AutogroupCollection,
		Autogroup, AutogroupData, AutogroupDataBuffer, ResourceGroupAssignmentDefinitionEditContext<AutogroupDataBuffer>,
		AutogroupDerivativeResourceCollection, AutogroupDerivativeResource>.BMObject,
		IBORuleController<BOProposalFactorRule>, IBORuleController<AppropriateBaseLevelRule>
	{
		/// <summary>
		/// This is a mutable struct held in a field, so calling Update on the field changes it in
		/// place; calling Update on a local copy would refresh only the copy.
		/// </summary>
		private TargetFilterInfo targetFilterInfo;

		#region Construction (DS Included)
		private Autogroup()
		{
		}

		protected override PermissionSet GetPermissionsCore()
		{
			// Combines the base permissions with the ones granted for the proposal's CER info
			// security target.
			return SecurityDescriptor.DerivePermissions(base.GetPermissionsCore(), ComponentContext.GetPermissions(SecurityTarget.Proposal_CerInfo));
		}

		protected override void OnPreInitialize()
		{
			base.OnPreInitialize();

			// Initialize properties
			AutogroupDerivativeResourceCollection.Initialize(ref derivativeResources, this);
		}

		/// <summary>
		/// New instances default to AfterExistingGroups, so for non-unbillable tasks the position
		/// check in IsApplicableFor does not reject them.
		/// </summary>
		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			// Initialize properties
			dataBuffer.Position = AutogroupPosition.AfterExistingGroups;
		}
		#endregion

		#region Data Containment (DS Included)
		#region Master
		protected override void UpdateMasterContent(AutogroupData source)
		{
			base.UpdateMasterContent(source);

			// A missing TaskSelectionId gives null; otherwise the id is resolved through the
			// proposal entity manager and cast to TaskSelection.
			dataBuffer.TaskSelection = (source.TaskSelectionId.HasValue ? (TaskSelection)ProposalEntityManager.TaskSelection.Resolve(source.TaskSelectionId.Value) : null);
			dataBuffer.Flags = source.Flags;
		}

		protected override void PushMasterContent(AutogroupData target)
		{
			base.PushMasterContent(target);

			// When no selection is set, the target's TaskSelectionId is left as it was, not
			// cleared.
			if (dataBuffer.TaskSelection != null) target.TaskSelectionId = dataBuffer.TaskSelection.Id;
			target.Flags = dataBuffer.Flags;
		}
		#endregion

		#region Derivative Resource
		protected override void UpdateDerivativeResourceContent(AutogroupData source)
		{
			derivativeResources.UpdateContent(source.DerivativeResources);
		}

		protected override void PushDerivativeResourceContent(AutogroupData target)
		{
			target.DerivativeResources = derivativeResources.GetContent();
		}
		#endregion

		protected override bool MasterDataEquals(AutogroupDataBuffer x, AutogroupDataBuffer y)
		{
			// The object cast makes TaskSelection a reference comparison that ignores any
			// overloaded ==; Flags are compared by value, and both must match on top of the base
			// comparison.
			return base.MasterDataEquals(x, y)
				&& ((object)x.TaskSelection == y.TaskSelection
				&& x.Flags == y.Flags);
		}
		#endregion

		#region Automation (DS Included)
		#region Properties (DS Excluded)
		/// <summary>
		/// These accessors go through the shared descriptors rather than the buffer, so reads and
		/// writes pass through the descriptor's GetValue and SetValue.
		/// </summary>
		public TaskSelection TaskSelection
		{
			get { return Properties.TaskSelectionProperty.GetDescriptor().GetValue(this); }
			set { Properties.TaskSelectionProperty.GetDescriptor().SetValue(this, value); }
		}

		public AutogroupPosition Position
		{
			get { return Properties.PositionProperty.GetDescriptor().GetValue(this); }
			set { Properties.PositionProperty.GetDescriptor().SetValue(this, value); }
		}

		public AutogroupTaskType TaskType
		{
			get { return Properties.TaskTypeProperty.GetDescriptor().GetValue(this); }
			set { Properties.TaskTypeProperty.GetDescriptor().SetValue(this, value); }
		}
		#endregion

		#region Protected Methods (DS Included)
		protected override TimePeriod GetBaseFilterPeriod()
		{
			return TimePeriod.Undefined;
		}
		#endregion

		#region Internal Methods (DS Included)
		/// <summary>
		/// An unbillable task is rejected only when TaskType is Summary. Any other task is rejected
		/// when TaskType is Unbillable or Position is BeforeExistingGroups. For example, TaskType
		/// Summary with Position AfterExistingGroups rejects unbillable tasks, while other tasks go
		/// on to the filter step.
		/// </summary>
		internal bool IsApplicableFor(Task target)
		{
			if (target.DataBuffer.Type == global::VALNOTEC.ProPricer.Data.TaskType.Unbillable)
			{
				if (dataBuffer.TaskType == AutogroupTaskType.Summary) return false;
			}
			else
			{
				if (dataBuffer.TaskType == AutogroupTaskType.Unbillable || dataBuffer.Position == AutogroupPosition.BeforeExistingGroups)
					return false;
			}

			var filter = targetFilterInfo.Filter;
			// A null filter, as when there is no task selection, lets through every task that
			// passed the checks above.
			if (filter != null && !filter(target)) return false;

			return true;
		}
		#endregion
		#endregion

		#region Event Handlers (DS Excluded)
		protected override void OnInitialized()
		{
			base.OnInitialized();

			// The filter is first built here, from the selection loaded into the buffer.
			targetFilterInfo.Update(dataBuffer.TaskSelection);
		}

		protected override void OnChanged()
		{
			// During an edit the old filter stays in use; it is rebuilt on the first change raised
			// while not editing.
			if (!IsEditing())
				targetFilterInfo.Update(dataBuffer.TaskSelection);

			base.OnChanged();
		}
		#endregion

		#region Rule Controller (DS Excluded)
		bool IBORuleController<BOProposalFactorRule>.IsCriticalRule()
		{
			// This rule is critical only while the parent collection requires validation.
			return MustValidate();
		}

		bool IBORuleController<AppropriateBaseLevelRule>.IsCriticalRule()
		{
			return MustValidate();
		}
		#endregion

		#region Miscellaneous Methods (DS Included)
		internal bool MustValidate()
		{
			return ParentCollection.MustValidate();
		}

		internal void EnsureCanActivate()
		{
			// Activation is refused while an edit is in progress, and nothing is validated in that
			// case.
			EnsureStateCondition(!IsEditing());

			Validate(this);
			// The autogroup is validated first, then each derivative resource, and each gets its
			// own validation manager.
			foreach (var derivativeResource in derivativeResources.items) Validate(derivativeResource);
		}

		private static void Validate(BusinessObject target)
		{
			using (var manager = target.CreateValidationManager())
			{
				// Invalidate runs before Validate on the same manager, and the using block
				// disposes the manager afterwards.
				manager.Invalidate();
				manager.Validate();
			}
		}
		#endregion

		#region Descriptor
		private sealed class Descriptor : BMObject.Descriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				// The three ids declared here map to their singleton descriptors; any other id
				// falls through to the base descriptor.
				if (propertyId == PropertyIds.TaskSelection) return Properties.TaskSelectionProperty.GetDescriptor();
				else if (propertyId == PropertyIds.Position) return Properties.PositionProperty.GetDescriptor();
				else if (propertyId == PropertyIds.TaskType) return Properties.TaskTypeProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		public abstract class Properties : BMObject.Properties
		{
			protected Properties()
				:
				base()
			{
			}

			/// <summary>
			/// Each property descriptor is a singleton with a private constructor, reached through
			/// GetDescriptor, and reads or writes the component's data buffer field directly.
			/// </summary>
			public sealed class TaskSelectionProperty : BOReferencePropertyDescriptor<Autogroup, TaskSelection>
			{
				private TaskSelectionProperty()
					:
					base(PropertyIds.TaskSelection)
				{
				}

				protected override BOPropertyValue<TaskSelection> CoreGetValue(Autogroup component)
				{
					return component.dataBuffer.TaskSelection;
				}

				protected override void CoreSetValue(Autogroup component, BOPropertyValue<TaskSelection> value)
				{
					component.dataBuffer.TaskSelection = value.Value;
				}

				private static readonly TaskSelectionProperty sharedDescriptor = new TaskSelectionProperty();

				public static TaskSelectionProperty GetDescriptor()
				{
					return sharedDescriptor;
				}
			}

			public sealed class PositionProperty : BOEnumPropertyDescriptor<Autogroup, AutogroupPosition>
			{
				private PositionProperty()
					:
					base(PropertyIds.Position)
				{
				}

				protected override BOPropertyValue<AutogroupPosition> CoreGetValue(Autogroup component)
				{
					return component.dataBuffer.Position;
				}

				protected override void CoreSetValue(Autogroup component, BOPropertyValue<AutogroupPosition> value)
				{
					component.dataBuffer.Position = value.Value;
				}

				private static readonly PositionProperty sharedDescriptor = new PositionProperty();

				public static PositionProperty GetDescriptor()
				{
					return sharedDescriptor;
				}
			}

			public sealed class TaskTypeProperty : BOEnumPropertyDescriptor<Autogroup, AutogroupTaskType>
			{
				private TaskTypeProperty()
					:
					base(PropertyIds.TaskType)
				{
				}

				protected override BOPropertyValue<AutogroupTaskType> CoreGetValue(Autogroup component)
				{
					return component.dataBuffer.TaskType;
				}

				protected override void CoreSetValue(Autogroup component, BOPropertyValue<AutogroupTaskType> value)
				{
					component.dataBuffer.TaskType = value.Value;
				}

				private static readonly TaskTypeProperty sharedDescriptor = new TaskTypeProperty();

				public static TaskTypeProperty GetDescriptor()
				{
					return sharedDescriptor;
				}
			}
		}
		#endregion

		#region Nested Types
		/// <summary>
		/// Caches the filter built from a task selection together with the selection object and its
		/// ContentVersion at build time.
		/// </summary>
		private struct TargetFilterInfo
		{
			public TaskSelection Source;
			public int SourceVersion;
			public Func<Task, bool> Filter;

			/// <summary>
			/// Returns false and keeps the cache when the same object is passed and it is null,
			/// being edited, or at the cached version; otherwise it rebuilds and returns true. For
			/// example, the same selection with version 3 cached and now at 4 is rebuilt and stores
			/// 4, and a different object always rebuilds.
			/// </summary>
			public bool Update(TaskSelection source)
			{
				if (ReferenceEquals(Source, source))
				{
					if (source == null || source.IsEditing() || source.ContentVersion == SourceVersion) return false;
				}

				if (source == null)
				{
					Filter = null;
					Source = null;
					SourceVersion = 0;
				}
				else
				{
					// Stores the Invoke method of the delegate returned by GetFilter as a
					// Func<Task, bool>.
					Filter = source.GetFilter().Invoke;
					Source = source;
					SourceVersion = source.ContentVersion;
				}

				return true;
			}
		}
        #endregion
    }
}
