using System;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using _BO = VALNOTEC.ProPricer.Model.Task;
using _SE = VALNOTEC.ProPricer.Data.Core.DTO.TaskData;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Represents a task of a proposal's work breakdown: its period, quantity, burden pool and
	/// fee, and the resources, resource groups and sets, formulas, travels and activities
	/// estimated for it.
	/// </summary>
	[BODescriptorType(typeof(_BO.Descriptor))]
	public sealed partial class Task : UniqueNamedEntity<Proposal, TaskCollection, Task, TaskData, TaskDataBuffer, TaskEditContext>.BMObject,
		INameProvider, IDescriptionProvider, ITimescaledPeriodProvider, IPeriodProvider, ITimescaledConstrainingPeriodProvider, IConstrainingPeriodProvider, ITaskInfoProvider,
		IFlexShiftTarget, ISummaryFieldValue
	{
		internal ResourceAssignmentCollection resources;
		internal TravelAssignmentCollection travels;
		internal ResourceSetAssignmentCollection resourceSets;
		internal FormulaAssignmentCollection formulas;
		internal ActivityCollection activities;
		internal ResourceGroupAssignmentCollection resourceGroups;
		internal TaskPermissionInfo permissionInfo;
		internal TaskNotes notes;

		/// <summary>
		/// The last number given to a resource of this task when resource ids are numbered.
		/// </summary>
		internal AutoNumber ResourceAutoNumber;

		internal readonly TaskResourceAssignmentCollection resourceAssignments;
		internal readonly TaskResourceGroupAssignmentCollection resourceGroupAssignments;
		internal readonly TaskAutogroupAssignmentCollection autoGroupAssignments;
		internal readonly TaskMaterialAssignmentCollection materialAssignments;

		private PredecessorCollection predecessors;
		private SuccessorCollection successors;

		/// <summary>
		/// The SOW and BOE text elements the task is linked to; the text element collections keep
		/// these slots current.
		/// </summary>
		private SummaryFieldTextElement sowTextElement;
		private SummaryFieldTextElement boeTextElement;

		#region GENERAL
		private Task()
		{
			resourceAssignments = new TaskResourceAssignmentCollection(this);
			resourceGroupAssignments = new TaskResourceGroupAssignmentCollection(this);
			autoGroupAssignments = new TaskAutogroupAssignmentCollection(this);
			materialAssignments = new TaskMaterialAssignmentCollection(this);
		}

		internal TaskManager SubEntityManager
		{
			get { return (TaskManager)parentCollection.Manager; }
		}

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			BOStandardDataBuffer.InitializeNew(dataBuffer);
			dataBuffer.Type = TaskType.Regular;
			// A new task spans the whole proposal, so it is valid against the proposal period
			// from the outset.
			dataBuffer.Period = ConstrainingPeriod;
			dataBuffer.Quantity = 1;
		}

		/// <summary>
		/// Only the sections flagged in the source are read: Master the task data, Master1 the
		/// workflow state, Master2 the workflow role users, CustomFields the summary field values
		/// and Master3 the resource number.
		/// </summary>
		protected override void UpdateContent(_SE source)
		{
			BOStandardDataBuffer.UpdateContent(dataBuffer, source);

			if (source.dataFlags[CoreDataFlags.Master])
			{
				dataBuffer.Type = source.Type;
				// A summary task carries no period of its own; it covers its sub-tasks.
				dataBuffer.Period = source.Type == TaskType.Summary ? ConstrainingPeriod : source.Period.GetContent(ConstrainingPeriod.Unit);
				dataBuffer.BurdenPool = source.BurdenPoolId.HasValue ? ParentProposal.Library.BurdenPools.Resolve(source.BurdenPoolId.Value) : null;
				dataBuffer.BurdenMask = source.BurdenMask;
				dataBuffer.Quantity = source.Quantity;
				dataBuffer.Fee = source.Fee;
				dataBuffer.TPEWorstCaseFactor = source.TPEWorstCaseFactor;
				dataBuffer.TPEBestCaseFactor = source.TPEBestCaseFactor;
				dataBuffer.LaborResDisplay = source.LaborResDisplay;
			}

			if (source.dataFlags[CoreDataFlags.Master1])
			{
				dataBuffer.WorkflowDueDate = source.WorkflowDueDate.HasValue ? (TimeFrame?)(TimeFrame)source.WorkflowDueDate.Value : null;
				dataBuffer.WorkflowStep = source.WorkflowStepId.HasValue ? ParentProposal.WorkflowSteps.Resolve(source.WorkflowStepId.Value) : null;
				dataBuffer.WorkflowStepOverridden = source.WorkflowStepOverridden;
				dataBuffer.WorkflowState = source.WorkflowState;
			}

			dataBuffer.WorkflowRoleUsers.UpdateContent(source);
			dataBuffer.SummaryFields.UpdateContent(source);

			if (source.dataFlags[CoreDataFlags.Master3])
				ResourceAutoNumber.Value = source.ResourceAutoNumber;
		}

		/// <summary>
		/// Mirrors UpdateContent: only the sections flagged on the target are written.
		/// </summary>
		protected override void PushContent(_SE target)
		{
			BOStandardDataBuffer.PushContent(dataBuffer, target);

			if (target.dataFlags[CoreDataFlags.Master])
			{
				target.Type = dataBuffer.Type;
				target.Period.SetContent(dataBuffer.Period);
				target.BurdenPoolId = dataBuffer.BurdenPool != null ? dataBuffer.BurdenPool.Id : (EntityId?)null;
				target.BurdenMask = dataBuffer.BurdenMask;
				target.Quantity = dataBuffer.Quantity;
				target.Fee = dataBuffer.Fee;
				target.TPEWorstCaseFactor = dataBuffer.TPEWorstCaseFactor;
				target.TPEBestCaseFactor = dataBuffer.TPEBestCaseFactor;
				target.LaborResDisplay = dataBuffer.LaborResDisplay;
			}

			if (target.dataFlags[CoreDataFlags.Master1])
			{
				target.WorkflowDueDate = dataBuffer.WorkflowDueDate.HasValue ? (DateTime?)dataBuffer.WorkflowDueDate.Value.Date : null;
				target.WorkflowStepId = dataBuffer.WorkflowStep != null ? dataBuffer.WorkflowStep.Id : (EntityId?)null;
				target.WorkflowStepOverridden = dataBuffer.WorkflowStepOverridden;
				target.WorkflowState = dataBuffer.WorkflowState;
			}

			dataBuffer.WorkflowRoleUsers.PushContent(target);
			dataBuffer.SummaryFields.PushContent(target);

			if (target.dataFlags[CoreDataFlags.Master3])
				target.ResourceAutoNumber = ResourceAutoNumber.Value;
		}

		private static bool MasterDataEquals(TaskDataBuffer x, TaskDataBuffer y)
		{
			return BOStandardDataBuffer.Equals(x, y)
				&& x.Type == y.Type
				&& x.Period == y.Period
				&& x.BurdenPool == y.BurdenPool
				&& x.BurdenMask == y.BurdenMask
				&& x.Quantity == y.Quantity
				&& x.Fee == y.Fee
				&& x.TPEWorstCaseFactor == y.TPEWorstCaseFactor
				&& x.TPEBestCaseFactor == y.TPEBestCaseFactor
				&& x.LaborResDisplay == y.LaborResDisplay;
		}

		private static bool WorkflowDataEquals(TaskDataBuffer x, TaskDataBuffer y)
		{
			return x.WorkflowDueDate == y.WorkflowDueDate
				&& x.WorkflowStep == y.WorkflowStep
				&& x.WorkflowStepOverridden == y.WorkflowStepOverridden
				&& x.WorkflowState == y.WorkflowState;
		}

		protected override void UpdateModificationFlags()
		{
			var original = editContext.OriginalDataBuffer;
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, original));
			editContext.SetModificationFlags(CoreDataFlags.Master1, !WorkflowDataEquals(dataBuffer, original));
			editContext.SetModificationFlags(CoreDataFlags.Master2, !dataBuffer.WorkflowRoleUsers.DataEquals(original.WorkflowRoleUsers));
			editContext.SetModificationFlags(CoreDataFlags.CustomFields, !dataBuffer.SummaryFields.DataEquals(original.SummaryFields));
		}
		#endregion

		#region VALIDATION
		protected override BOValidationRule[] GetValidationRules()
		{
			return Rules.GetRules();
		}
		#endregion

		#region PROPERTIES
		public string Name
		{
			get { return NameProperty.GetDescriptor().GetValue(this); }
			set { NameProperty.GetDescriptor().SetValue(this, value); }
		}

		public string Description
		{
			get { return DescriptionProperty.GetDescriptor().GetValue(this); }
			set { DescriptionProperty.GetDescriptor().SetValue(this, value); }
		}

		public TaskType Type
		{
			get
			{
				using (OpenAccessibleScope())
				{
					return dataBuffer.Type;
				}
			}
		}

		public TimeFrame StartDate
		{
			get { return StartDateProperty.GetDescriptor().GetValue(this); }
			set { StartDateProperty.GetDescriptor().SetValue(this, value); }
		}

		public TimeFrame EndDate
		{
			get { return EndDateProperty.GetDescriptor().GetValue(this); }
			set { EndDateProperty.GetDescriptor().SetValue(this, value); }
		}

		public int Quantity
		{
			get { return QuantityProperty.GetDescriptor().GetValue(this); }
			set { QuantityProperty.GetDescriptor().SetValue(this, value); }
		}

		public BurdenPool BurdenPool
		{
			get { return BurdenPoolProperty.GetDescriptor().GetValue(this); }
			set { BurdenPoolProperty.GetDescriptor().SetValue(this, value); }
		}

		public double? Fee
		{
			get { return FeeProperty.GetDescriptor().GetValueOrDefault(this); }
			set { FeeProperty.GetDescriptor().SetPropertyValue(this, value.ToPropertyValue()); }
		}

		/// <summary>
		/// The fee of the task, or the proposal's fee when the task sets none.
		/// </summary>
		internal static double? GetActualFee(Task task)
		{
			return task.dataBuffer.Fee ?? task.ParentProposal.GlobalProfitFactor;
		}

		public WorkflowStatus WorkflowStatus
		{
			get
			{
				using (OpenAccessibleScope())
				{
					return dataBuffer.WorkflowStatus;
				}
			}
		}

		public WorkflowRoleUser GetWorkflowRoleUser(WorkflowRole role)
		{
			using (OpenAccessibleScope())
			{
				return dataBuffer.WorkflowRoleUsers.GetValue(role);
			}
		}

		public SummaryFieldValue? GetSummaryFieldValue(SummaryFieldDefinition definition)
		{
			return SummaryFieldProperty.GetDescriptor(definition.Position).GetValue(this);
		}

		/// <summary>
		/// The summary field values of the task, one for each summary field definition of the
		/// proposal.
		/// </summary>
		public SummaryFieldCollection SummaryFields
		{
			get { return new SummaryFieldCollection(this); }
		}

		/// <summary>
		/// Without a summary field, a task is itself the value a SOW or BOE text is written for;
		/// its value text is its name.
		/// </summary>
		string VALNOTEC.Core.IValueProvider<string>.Value => Name;

		ISummaryFieldValueList<ISummaryFieldValue> ISummaryFieldValue.ParentCollection => parentCollection;

		internal ref SummaryFieldTextElement GetAssociatedTextElementRef(TaskTextCategory category)
		{
			if (category == TaskTextCategory.SOW)
				return ref sowTextElement;
			if (category == TaskTextCategory.BOE)
				return ref boeTextElement;
			throw new ArgumentOutOfRangeException(nameof(category));
		}

		public SummaryFieldTextElement GetAssociatedTextElement(TaskTextCategory category)
		{
			using (OpenAccessibleScope())
			{
				return GetAssociatedTextElementRef(category);
			}
		}

		/// <summary>The statement-of-work text element of the task; null when it has none.</summary>
		public SummaryFieldTextElement SOW => GetAssociatedTextElement(TaskTextCategory.SOW);

		/// <summary>The basis-of-estimate text element of the task; null when it has none.</summary>
		public SummaryFieldTextElement BOE => GetAssociatedTextElement(TaskTextCategory.BOE);

		public bool HasName()
		{
			return !string.IsNullOrEmpty(dataBuffer.Name);
		}

		/// <summary>
		/// Changed task permissions change whether the task is visible.
		/// </summary>
		internal void OnPermissionInfoChanged()
		{
			parentCollection.OnPermissionInfoChanged(this);
		}

		/// <summary>
		/// A task moves its own period by the operation's offsets (a summary task keeps the period
		/// of the tasks it sums, which are shifted before it) and then has its assignments shifted
		/// against the period recorded before the move.
		/// </summary>
		void IFlexShiftTarget.FlexShift(FlexShiftOperation operation)
		{
			operation.AddOriginalPeriod(this, PeriodInternal);
			if (dataBuffer.Type != TaskType.Summary)
				dataBuffer.Period = Proposal.AdjustEnd(operation.ApplyTo(dataBuffer.Period));

			if (resources != null)
				foreach (var item in resources.items)
					operation.Process(item);
			if (travels != null)
				foreach (var item in travels.items)
					operation.Process(item);
			if (resourceSets != null)
				foreach (var item in resourceSets.items)
					operation.Process(item);
			if (formulas != null)
				foreach (var item in formulas.items)
					operation.Process(item);
			if (activities != null)
				foreach (var item in activities.items)
					operation.Process(item);
			if (resourceGroups != null)
				foreach (var item in resourceGroups.items)
					operation.Process(item);
			foreach (var item in materialAssignments.items)
				operation.Process(item);
		}

		/// <summary>
		/// The task's summary field values by definition; a value is read and written through the
		/// summary field property of its definition's position, and a definition is named without
		/// regard to case.
		/// </summary>
		public sealed class SummaryFieldCollection : System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<SummaryFieldDefinition, SummaryFieldValue?>>
		{
			internal SummaryFieldCollection(Task parent)
			{
				Parent = parent;
			}

			public Task Parent { get; }

			public int Count
			{
				get { return Parent.ParentProposal.SummaryFieldDefinitions.Count; }
			}

			public SummaryFieldValue? this[SummaryFieldDefinition definition]
			{
				get { return Parent.GetSummaryFieldValue(definition); }
				set
				{
					var descriptor = SummaryFieldProperty.GetDescriptor(definition.Position);
					if (value.HasValue)
						descriptor.SetValue(Parent, value.Value);
					else
						descriptor.ClearValue(Parent);
				}
			}

			public SummaryFieldValue? this[string definitionName]
			{
				get { return this[Find(definitionName)]; }
				set
				{
					// A null value under an unknown name has no field to clear and passes.
					var definition = Find(definitionName, !value.HasValue);
					if (definition != null)
						this[definition] = value;
				}
			}

			private SummaryFieldDefinition Find(string definitionName, bool nullIfUnknown = false)
			{
				foreach (var definition in Parent.ParentProposal.SummaryFieldDefinitions.Items())
				{
					if (string.Equals(definition.Name, definitionName, StringComparison.OrdinalIgnoreCase))
						return definition;
				}
				if (nullIfUnknown)
					return null;
				throw new System.Collections.Generic.KeyNotFoundException(definitionName);
			}

			public System.Collections.Generic.IEnumerator<System.Collections.Generic.KeyValuePair<SummaryFieldDefinition, SummaryFieldValue?>> GetEnumerator()
			{
				foreach (var definition in Parent.ParentProposal.SummaryFieldDefinitions.Items())
					yield return new System.Collections.Generic.KeyValuePair<SummaryFieldDefinition, SummaryFieldValue?>(definition, Parent.GetSummaryFieldValue(definition));
			}

			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}
		}
		#endregion

		#region IPeriodProvider Members

		public TimePeriod Period
		{
			get
			{
				using (OpenAccessibleScope())
				{
					return PeriodInternal;
				}
			}
		}

		/// <summary>
		/// A ref return lets callers change the period fields in the buffer directly instead of a
		/// copy of the struct.
		/// </summary>
		internal ref TimePeriod PeriodInternal
		{
			get { return ref dataBuffer.Period; }
		}

		public TimePeriod TimescaledPeriod
		{
			get
			{
				using (OpenAccessibleScope())
				{
					return TimescaledPeriodInternal;
				}
			}
		}

		internal TimePeriod TimescaledPeriodInternal
		{
			get { return ParentProposal.ToTimescaledPeriod(PeriodInternal); }
		}

		/// <summary>
		/// Widens the task to cover a period of one of its activities or assignments; the date
		/// properties are revalidated because their range may have changed.
		/// </summary>
		internal void CombinePeriod(TimePeriod childPeriod)
		{
			var newPeriod = dataBuffer.Period.Combine(childPeriod);

			if (dataBuffer.Period != newPeriod)
			{
				dataBuffer.Period = newPeriod;
				ValidationManager.Invalidate(PropertyIds.StartDate);
				ValidationManager.Invalidate(PropertyIds.EndDate);
			}
		}
		#endregion

		#region ICONSTRAININGPERIODPROVIDER

		public IPeriodProvider ConstrainingPeriodSource
		{
			get { return Parent; }
		}

		public TimePeriod ConstrainingPeriod
		{
			get { return Parent.Period; }
		}

		public TimePeriod TimescaledConstrainingPeriod
		{
			get { return Parent.TimescaledPeriod; }
		}
		#endregion

		#region ITaskInfoProvider Members

		Task ITaskInfoProvider.Task
		{
			get { return this; }
		}
		#endregion

		#region CONTENT
		public ResourceAssignmentCollection Resources
		{
			get { return SubEntityManager.ResourceAssignment.ResolveCollection(this); }
		}

		public ResourceGroupAssignmentCollection ResourceGroups
		{
			get { return SubEntityManager.ResourceGroup.ResolveCollection(this); }
		}

		public ResourceSetAssignmentCollection ResourceSets
		{
			get { return SubEntityManager.ResourceSet.ResolveCollection(this); }
		}

		public FormulaAssignmentCollection Formulas
		{
			get { return SubEntityManager.FormulaAssignment.ResolveCollection(this); }
		}

		public TravelAssignmentCollection Travels
		{
			get { return SubEntityManager.TravelAssignment.ResolveCollection(this); }
		}

		public ActivityCollection Activities
		{
			get { return SubEntityManager.Activity.ResolveCollection(this); }
		}

		public TaskNotes Notes
		{
			get { return SubEntityManager.Notes.ResolveItem(this); }
		}

		public TaskPermissionInfo PermissionInfo
		{
			get { return SubEntityManager.PermissionInfo.ResolveItem(this); }
		}

		/// <summary>
		/// All resource assignments of the task, whatever their source: direct, from resource
		/// groups and sets, from formulas and from activities.
		/// </summary>
		public TaskResourceAssignmentCollection ResourceAssignments
		{
			get { return resourceAssignments; }
		}

		public TaskResourceGroupAssignmentCollection ResourceGroupAssignments
		{
			get { return resourceGroupAssignments; }
		}

		/// <summary>
		/// The material assignments placed on the task.
		/// </summary>
		public TaskMaterialAssignmentCollection MaterialAssignments
		{
			get { return materialAssignments; }
		}

		public PredecessorCollection Predecessors
		{
			get { return predecessors ?? (predecessors = new PredecessorCollection(this)); }
		}

		public SuccessorCollection Successors
		{
			get { return successors ?? (successors = new SuccessorCollection(this)); }
		}
		#endregion

		#region PROPERTY DESCRIPTORS
		public sealed class NameProperty : BONamePropertyDescriptor<_BO>
		{
			private static readonly NameProperty sharedDescriptor = new NameProperty();

			public static NameProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private NameProperty()
			{
			}

			/// <summary>
			/// The proposal names the task id itself.
			/// </summary>
			protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
			{
				var proposal = context?.Proposal;

				return proposal != null ? proposal.TaskIdLabel : BOPropertyDescription.TaskIdLabel.Value;
			}

			protected override BOPropertyValue<string> CoreGetValue(_BO component)
			{
				return component.dataBuffer.Name;
			}

			protected override void CoreSetValue(_BO component, BOPropertyValue<string> value)
			{
				component.dataBuffer.Name = value.Value;
			}
		}

		public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<_BO>
		{
			private static readonly DescriptionProperty sharedDescriptor = new DescriptionProperty();

			public static DescriptionProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private DescriptionProperty()
			{
			}

			protected override BOPropertyValue<string> CoreGetValue(_BO component)
			{
				return component.dataBuffer.Description;
			}

			protected override void CoreSetValue(_BO component, BOPropertyValue<string> value)
			{
				component.dataBuffer.Description = value.Value;
			}
		}

		public abstract class DateProperty : BODatePropertyDescriptor<_BO>
		{
			internal DateProperty(BOPropertyId id)
				: base(id)
			{
			}

			protected sealed override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			/// <summary>
			/// A summary task has no dates of its own.
			/// </summary>
			protected sealed override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(false);
			}

			protected sealed override bool CoreIsUndefined(_BO component)
			{
				return component.dataBuffer.Type == TaskType.Summary;
			}

			/// <summary>
			/// Task dates are bounded by the proposal period.
			/// </summary>
			protected sealed override TimePeriod CoreGetPeriod(IComponentContext context)
			{
				return context.Proposal.Period;
			}

			protected sealed override TimePeriod CoreGetPeriod(_BO component)
			{
				return component.ConstrainingPeriod;
			}
		}

		public sealed class StartDateProperty : DateProperty
		{
			private static readonly StartDateProperty sharedDescriptor = new StartDateProperty();

			public static StartDateProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private StartDateProperty()
				: base(PropertyIds.StartDate)
			{
			}

			protected override BOPropertyValue<TimeFrame> CoreGetValue(_BO component)
			{
				return component.dataBuffer.Period.Start.ToPropertyValue();
			}

			protected override void CoreSetValue(_BO component, BOPropertyValue<TimeFrame> value)
			{
				component.dataBuffer.Period.Start = value.Value;
			}
		}

		public sealed class EndDateProperty : DateProperty
		{
			private static readonly EndDateProperty sharedDescriptor = new EndDateProperty();

			public static EndDateProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private EndDateProperty()
				: base(PropertyIds.EndDate)
			{
			}

			protected override BOPropertyValue<TimeFrame> CoreGetValue(_BO component)
			{
				return component.dataBuffer.Period.End.ToPropertyValue();
			}

			protected override void CoreSetValue(_BO component, BOPropertyValue<TimeFrame> value)
			{
				component.dataBuffer.Period.End = value.Value;
			}
		}

		public sealed class QuantityProperty : BOIntegerPropertyDescriptor<_BO, int>
		{
			private static readonly QuantityProperty sharedDescriptor = new QuantityProperty();

			public static QuantityProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private QuantityProperty()
				: base(PropertyIds.Quantity)
			{
			}

			/// <summary>
			/// A task is estimated at least once.
			/// </summary>
			protected override ValueRange<int> CoreGetRange(IComponentContext context)
			{
				return BORangeBoundValueTypePropertyDescriptor<_BO, int>.Range(1, int.MaxValue, RangeBounds.Inclusive);
			}

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			protected override BOPropertyValue<int> CoreGetValue(_BO component)
			{
				return component.dataBuffer.Quantity;
			}

			protected override void CoreSetValue(_BO component, BOPropertyValue<int> value)
			{
				component.dataBuffer.Quantity = value.Value;
			}
		}

		public sealed class BurdenPoolProperty : BOProposalBurdenPoolPropertyDescriptor<_BO>
		{
			private static readonly BurdenPoolProperty sharedDescriptor = new BurdenPoolProperty();

			public static BurdenPoolProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private BurdenPoolProperty()
				: base(PropertyIds.BurdenPool)
			{
			}

			protected override BOPropertyValue<BurdenPool> CoreGetValue(_BO component)
			{
				return component.dataBuffer.BurdenPool;
			}

			protected override void CoreSetValue(_BO component, BOPropertyValue<BurdenPool> value)
			{
				component.dataBuffer.BurdenPool = value.Value;
			}
		}

		public sealed class FeeProperty : BOFeePropertyDescriptor<_BO>
		{
			private static readonly FeeProperty sharedDescriptor = new FeeProperty();

			public static FeeProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private FeeProperty()
			{
			}

			protected override BOPropertyValue<double> CoreGetValue(_BO component)
			{
				return BOPropertyValue.ToPropertyValue(component.dataBuffer.Fee);
			}

			protected override void CoreSetValue(_BO component, BOPropertyValue<double> value)
			{
				component.dataBuffer.Fee = BOPropertyValue.ToNullable(value);
			}
		}

		/// <summary>
		/// The value of a summary field, by the position of its definition. Each position has its
		/// own descriptor instance, so instances must not be compared by reference.
		/// </summary>
		public sealed class SummaryFieldProperty : BOPropertyDescriptor<_BO, SummaryFieldValue>
		{
			private static readonly BOCorePropertyId BaseId = PropertyIds.SummaryField;

			public static SummaryFieldProperty GetDescriptor(int position)
			{
				return new SummaryFieldProperty(BaseId.Indexed(position));
			}

			private SummaryFieldProperty(BOPropertyId id)
				: base(id)
			{
			}

			private int Position
			{
				get { return Id.GetIndexOfType<int>(); }
			}

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
			{
				return context.Proposal == null || !System.Linq.Enumerable.Any(context.Proposal.SummaryFieldDefinitions.Items(true), item => item.Position == Position);
			}

			protected override BOPropertyValue<SummaryFieldValue> CoreGetValue(_BO component)
			{
				return BOPropertyValue.ToPropertyValue(component.dataBuffer.SummaryFields.GetValue(Position));
			}

			protected override void CoreSetValue(_BO component, BOPropertyValue<SummaryFieldValue> value)
			{
				component.dataBuffer.SummaryFields.SetValue(Position, BOPropertyValue.ToNullable(value));
			}
		}
		#endregion

		#region Nested types

		private sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)
					return NameProperty.GetDescriptor();

				if (propertyId == PropertyIds.Description)
					return DescriptionProperty.GetDescriptor();

				if (propertyId == PropertyIds.StartDate)
					return StartDateProperty.GetDescriptor();

				if (propertyId == PropertyIds.EndDate)
					return EndDateProperty.GetDescriptor();

				if (propertyId == PropertyIds.Quantity)
					return QuantityProperty.GetDescriptor();

				if (propertyId == PropertyIds.BurdenPool)
					return BurdenPoolProperty.GetDescriptor();

				if (propertyId == PropertyIds.Fee)
					return FeeProperty.GetDescriptor();

				if (propertyId.Base == PropertyIds.SummaryField && propertyId.HasIndexOfType<int>())
					return SummaryFieldProperty.GetDescriptor(propertyId.GetIndexOfType<int>());

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		public abstract class Rules
		{
			private static readonly BOValidationRule[] rules = new BOValidationRule[]
			{
				new BORequiredPropertyRule(NameProperty.GetDescriptor()),
				new BOUniqueNameRule(NameProperty.GetDescriptor()),

				new BORequiredPropertyRule(StartDateProperty.GetDescriptor()),
				new BORequiredPropertyRule(EndDateProperty.GetDescriptor()),
				new BOPeriodRule(StartDateProperty.GetDescriptor(), EndDateProperty.GetDescriptor()),
				new BORequiredPropertyRule(QuantityProperty.GetDescriptor()),
			};

			internal Rules()
			{
			}

			internal static BOValidationRule[] GetRules()
			{
				return rules;
			}
		}
		#endregion
	}
}
