using System;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.General;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// The material assignment's own properties: task, names, material and its part data, and the
	/// period it is constrained by.
	/// </summary>
	public sealed partial class MaterialAssignment
	{
		/// <summary>Elements of an assembly; null until the sub-collection is first resolved.</summary>
		internal MaterialAssignmentCollection children;
		internal MaterialAssignmentAssociatedCostCollection associatedCosts;
		/// <summary>The product assignment this material belongs to, if it is a product material.</summary>
		internal ProductAssignment parentProduct;
		internal DataState dataState;
		internal BOKeyIndex<string, MaterialAssignment>.Handle nameIndexHandle;
		internal BOKeyIndex<IMaterial, MaterialAssignment>.Handle materialIndexHandle;
		/// <summary>Spread computed in the other input mode; dropped whenever the data changes.</summary>
		internal SpreadBuffer calcSpreadBuffer;
		internal SpreadBuffer unitSpreadBuffer;
		internal SpreadBuffer headSpreadBuffer;

		public MaterialAssignmentAssociatedCostCollection AssociatedCosts => this.parentCollection.Manager.AssociatedCostAssignment.ResolveCollection(this);

		/// <summary>
		/// The data as last saved: the original buffer while editing, otherwise the current one.
		/// </summary>
		internal MaterialAssignmentDataBuffer PersistentDataBuffer => IsEditing() && editContext != null ? editContext.OriginalDataBuffer : dataBuffer;

		public Task Task
		{
			get => TaskProperty.GetDescriptor().GetValue(this);
			set => TaskProperty.GetDescriptor().SetValue(this, value);
		}

		public string Name
		{
			get => NameProperty.GetDescriptor().GetValue(this);
			set => NameProperty.GetDescriptor().SetValue(this, value);
		}

		public string Description
		{
			get => DescriptionProperty.GetDescriptor().GetValue(this);
			set => DescriptionProperty.GetDescriptor().SetValue(this, value);
		}

		public IMaterial Material
		{
			get => MaterialProperty.GetDescriptor().GetValue(this);
			set => MaterialProperty.GetDescriptor().SetValue(this, value);
		}

		public string MaterialName
		{
			get => MaterialNameProperty.GetDescriptor().GetValue(this);
			set => MaterialNameProperty.GetDescriptor().SetValue(this, value);
		}

		public string MaterialDescription
		{
			get => MaterialDescriptionProperty.GetDescriptor().GetValue(this);
			set => MaterialDescriptionProperty.GetDescriptor().SetValue(this, value);
		}

		public string PartNumber
		{
			get => PartNumberProperty.GetDescriptor().GetValue(this);
			set => PartNumberProperty.GetDescriptor().SetValue(this, value);
		}

		public string UnitOfMeasure
		{
			get => UnitOfMeasureProperty.GetDescriptor().GetValue(this);
			set => UnitOfMeasureProperty.GetDescriptor().SetValue(this, value);
		}

		public bool Override
		{
			get => OverrideProperty.GetDescriptor().GetValue(this);
			set => OverrideProperty.GetDescriptor().SetValue(this, value);
		}

		/// <summary>
		/// The type of the assigned material; without a material, a named assignment is a part.
		/// </summary>
		public MaterialType Type
		{
			get
			{
				using (this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();
					return dataBuffer.Type;
				}
			}
		}

		/// <summary>
		/// A material entered by name only is bought, as a new library part is.
		/// </summary>
		public MakeBuy MakeBuy
		{
			get
			{
				using (this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();
					return dataBuffer.Material == null ? MakeBuy.Buy : dataBuffer.Material.MakeBuy;
				}
			}
		}

		public CustomFieldCollection CustomFields
		{
			get
			{
				using (this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();
					EnsureDataIsAvailable(CoreDataFlags.CustomFields);
					return new CustomFieldCollection(this, CustomFieldPropertyDescriptor<CustomFieldProperty, MaterialAssignment>.GetSelector());
				}
			}
		}

		TimeUnit ITimescaleProvider.Timescale => ParentProposal.Timescale;

		/// <summary>
		/// The spread is bounded by the task; an assignment without a task by the proposal.
		/// </summary>
		public IPeriodProvider ConstrainingPeriodSource => dataBuffer.Task ?? (IPeriodProvider)ParentProposal;

		public TimePeriod ConstrainingPeriod => ConstrainingPeriodSource.Period;

		public TimePeriod TimescaledConstrainingPeriod => dataBuffer.Task != null ? dataBuffer.Task.TimescaledPeriod : ParentProposal.TimescaledPeriod;

		protected override BOValidationRule[] GetValidationRules() => rules;

		/// <summary>
		/// The resource is required only for an active cost provider with a task, which the task,
		/// the material and the override flag decide.
		/// </summary>
		private static Func<BOPropertyId, bool> ResourceDependency
		{
			get { return propertyId => propertyId.IsAnyOf(PropertyIds.Task, PropertyIds.Material, PropertyIds.Override); }
		}

		internal bool IsTaskResourceAssignment => StateIs(StateFlags.TaskResourceAssignment);

		internal override void OnAttached()
		{
			UpdateDataState();
			base.OnAttached();
		}

		internal override void OnDetached()
		{
			DetachFromTask(dataState.Task);
			base.OnDetached();
		}

		/// <summary>
		/// Brings the cached task and cost-provider state in step with the data and moves the
		/// assignment between the task's lists: its material assignments hold it while it is the
		/// task root, its resource assignments while it is an active cost provider.
		/// </summary>
		private void UpdateDataState()
		{
			Task task = dataBuffer.Task;
			if (!ReferenceEquals(dataState.Task, task))
			{
				DetachFromTask(dataState.Task);
				dataState.Task = task;
			}
			dataState.IsCostProvider = dataBuffer.IsCostProvider();
			if (task == null)
				return;

			if (IsTaskRootCore())
				task.materialAssignments.Attach(this);
			else
				task.materialAssignments.Detach(this);

			if (dataState.IsPriceProvider)
				task.resourceAssignments.Attach(this);
			else
				task.resourceAssignments.Detach(this);
		}

		private void DetachFromTask(Task task)
		{
			if (task == null)
				return;
			task.materialAssignments.Detach(this);
			task.resourceAssignments.Detach(this);
		}
	}
}
