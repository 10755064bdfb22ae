/*
 * Defines the activity entity under a task, with its resource-assignment collection and
 * resource-assignment type. The activity keeps a name, a memo text and a period in its data
 * buffer. The nested property descriptors read and write that buffer, and the validation rules and
 * the descriptor lookup are built on them. When an existing activity is saved with changed dates,
 * its resource assignments are flex-shifted by the start and end offsets. The copy processors move
 * content, dates and assignments between activities, matching target assignments by resource and
 * field values. Period growth passes upward from an assignment to its activity and then to the
 * parent task through CombinePeriod.
 */
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Core.Managers;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Handlers;
using VALNOTEC.ProPricer.Model.Operations;
using System;
using System.Collections.Generic;
using _BO = VALNOTEC.ProPricer.Model.Activity;
using _BC = VALNOTEC.ProPricer.Model.ActivityCollection;
using _OE = VALNOTEC.ProPricer.Model.Activity.Properties;
using _SE = VALNOTEC.ProPricer.Data.Core.DTO.ActivityData;
using _RE = VALNOTEC.ProPricer.Data.Core.DTO.ActivityResourceData;
using _PE = VALNOTEC.ProPricer.Model.Core.DataBuffers.ActivityDataBuffer;
using _RA = VALNOTEC.ProPricer.Model.ActivityResource;
using _OD = VALNOTEC.ProPricer.Model.General.BOPropertyDescription;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Represents a {activity} for a proposal.
	/// </summary>
	[BODescriptorType(typeof(_BO.Descriptor))]
	public sealed class Activity : UniqueNamedEntity<Task, _BC, _BO, _SE, _PE, BOEditContext<_PE>>.BMObject, INameProvider, ITimescaledPeriodProvider, IPeriodProvider, ITimescaledConstrainingPeriodProvider, IConstrainingPeriodProvider, IResourceAssignmentSource, IFlexShiftTarget, ITaskInfoProvider, ICopyProcessor<Activity, CopyOptions>
	{
		internal ActivityResourceCollection resources;

		#region GENERAL
		/// <summary>
		/// Initializes a new instance of the <see cref="_BO"/> class.
		/// </summary>
		private Activity()
		{
		}

		/// <summary>
		/// Casts the parent collection's manager to ActivityManager, so the cast throws if the
		/// collection is managed by any other manager type; Resources resolves its collection
		/// through this manager.
		/// </summary>
		internal ActivityManager SubEntityManager
		{
			get { return (ActivityManager)parentCollection.Manager; }
		}

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();

			// A new activity starts with empty text fields and takes the parent task's period
			// (ConstrainingPeriod is Parent.Period), so by default it spans the whole task.
			dataBuffer.Name = string.Empty;
			dataBuffer.Activities = string.Empty;
			dataBuffer.Period = ConstrainingPeriod;
		}

		/// <summary>
		/// Updates the entity content from a DTO.
		/// </summary>
		/// <param name="source">The source.</param>
		protected override void UpdateContent(_SE source)
		{
			dataBuffer.Name = source.Name;
			dataBuffer.Activities = source.Activities;
			// The stored period is converted to the unit of the parent task's period, so the
			// buffer and the constraining period use the same unit.
			dataBuffer.Period = source.Period.GetContent(ConstrainingPeriod.Unit);
		}

		/// <summary>
		/// Pushes the entity content to a DTO.
		/// </summary>
		/// <param name="target">The target.</param>
		protected override void PushContent(_SE target)
		{
			target.Name = dataBuffer.Name;
			target.Activities = dataBuffer.Activities;
			target.Period.SetContent(dataBuffer.Period);
		}

		private static bool MasterDataEquals(_PE x, _PE y)
		{
			// Only these three fields count as master data; any other buffer content does not
			// affect the Master modification flag.
			return x.Name == y.Name
				&& x.Activities == y.Activities
				&& x.Period == y.Period;
		}

		protected override void UpdateModificationFlags()
		{
			// Compares the current buffer with the snapshot taken when editing began; for example,
			// moving only the end date sets the Master flag, and restoring it clears the flag
			// again.
			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
		}

		protected override void OnSave(Transaction transaction)
		{
			// The base save runs first, and only afterwards are the assignments flex-shifted from
			// the original dates to the new ones.
			base.OnSave(transaction);

			FlexShiftDetails();
		}
		#endregion

		#region VALIDATION
		protected override BOValidationRule[] GetValidationRules()
		{
			// Returns one static array, so every activity shares the same rule instances.
			return Rules.GetRules();
		}
		#endregion

		#region INameProvider Members

		public string Name
		{
			// Access goes through the shared descriptor, which reads and writes dataBuffer.Name;
			// the same pattern is used for Activities and the two dates.
			get { return _OE.NameProperty.GetDescriptor().GetValue(this); }
			set { _OE.NameProperty.GetDescriptor().SetValue(this, value); }
		}
		#endregion

		#region SYNTHESIS
		public string Activities
		{
			get { return _OE.ActivitiesProperty.GetDescriptor().GetValue(this); }
			set { _OE.ActivitiesProperty.GetDescriptor().SetValue(this, value); }
		}

		public TimeFrame StartDate
		{
			get { return _OE.StartDateProperty.GetDescriptor().GetValue(this); }
			set { _OE.StartDateProperty.GetDescriptor().SetValue(this, value); }
		}

		public TimeFrame EndDate
		{
			get { return _OE.EndDateProperty.GetDescriptor().GetValue(this); }
			set { _OE.EndDateProperty.GetDescriptor().SetValue(this, value); }
		}
		#endregion

		#region IPeriodProvider Members

		/// <summary>
		/// Gets the period of this entity.
		/// </summary>
		/// <value>The period.</value>
		public TimePeriod Period
		{
			get
			{
				// The public getter wraps the read in an accessible scope; internal code uses
				// PeriodInternal to read without opening one.
				using (OpenAccessibleScope())
				{
					return PeriodInternal;
				}
			}
		}

		internal ref TimePeriod PeriodInternal
		{
			// Returns a reference to the buffer field, so callers can change the period in place
			// without going through the StartDate and EndDate descriptors.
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
			// Converts the raw period through the parent proposal's timescale each time it is
			// read; no converted value is kept.
			get { return ParentProposal.ToTimescaledPeriod(PeriodInternal); }
		}
		#endregion

		#region ICONSTRAININGPERIODPROVIDER

		/// <summary>
		/// Gets the provider for the the period constraining this instance.
		/// </summary>
		public IPeriodProvider ConstrainingPeriodSource
		{
			// The parent task supplies the constraining period, and the date descriptors use it as
			// the allowed range for an activity's dates.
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

		#region IResourceAssignmentSource Members

		ResourceAssignmentSourceType IResourceAssignmentSource.Type
		{
			// Marks assignments of this entity as activity-sourced and titles them with the
			// activity name.
			get { return ResourceAssignmentSourceType.Activity; }
		}

		string IResourceAssignmentSource.Title
		{
			get { return Name; }
		}

		/// <summary>
		/// Gets the task.
		/// </summary>
		/// <value>The task.</value>
		public Task ParentTask
		{
			get { return Parent; }
		}

		Task ITaskInfoProvider.Task
		{
			get { return Parent; }
		}
		#endregion

		#region COPY TO
		/// <summary>
		/// Copies this instance to a given activity.
		/// </summary>
		/// <param name="target">The target.</param>
		public void CopyTo(Activity target)
		{
			this.DoCopyTo(target, CopyOptions.Default);
		}

		/// <summary>
		/// Copies this instance to a given activity.
		/// </summary>
		/// <param name="target">The target.</param>
		/// <param name="options">The options.</param>
		public void CopyTo(Activity target, CopyOptions options)
		{
			this.DoCopyTo(target, options);
		}

		void ICopyProcessor<Activity, CopyOptions>.CopyTo(Activity target, CopyOptions options)
		{
			// Copying does nothing unless content copying is requested.
			if (!options.Content)
				return;

			// The copy operation comes from the target's edit context and may be absent; failures
			// below are rethrown only when it is missing.
			TaskCopyOperation operation = target.editContext.GetService<TaskCopyOperation>();

			CopyUtils.EnsureCorrectContext(operation, this, target);

			// The target's own period is saved before the import overwrites it, so that it can be
			// combined back in when the operation asks to combine periods.
			var targetPeriod = target.dataBuffer.Period;

			target.ImportContent(ExportContent());

			if (CopyUtils.CombinePeriods(operation))
				target.CombinePeriod(targetPeriod);

			// Unless elements are appended, every existing target assignment is deleted first, so
			// the source assignments replace them.
			if (!CopyUtils.AppendElements(operation))
				target.Resources.DeleteAll();

			foreach (var item in Resources.ItemsToCopy())
			{
				// A matching target assignment is edited in place; otherwise a new one is added,
				// so copying twice into the same target updates rather than duplicates.
				var match = FindResourceAssignment(target.Resources, item);

				if (match == null)
					match = target.Resources.AddNew();
				else
					match.BeginEdit();

				try
				{
					item.CopyTo(match);

					match.EndEdit();
				}
				catch (Exception exception)
				{
					// A failed assignment copy is rolled back; with an operation present, the
					// error is reported to it and the loop continues with the next assignment.
					match.CancelEdit();

					if (operation == null)
						throw;

					operation.OnException(exception, item);
				}
			}
		}

		/// <summary>
		/// Searches for a resource assignment in the target collection representing the same information as the given source assignment.
		/// </summary>
		/// <param name="targetCollection">The target collection to search in.</param>
		/// <param name="source">The source assignment.</param>
		/// <returns>The resource assignment representing the same information as the given source assignment, or <see langword="null"/> if no such element exists.</returns>
		private static ActivityResource FindResourceAssignment(ActivityResourceCollection targetCollection, ActivityResource source)
		{
			// Finds the target assignment for the same resource with the same field values;
			// returns null, so that the caller adds a new one, when no target assignment matches
			// or a proposal field cannot be carried over.
			var targetDoc = targetCollection.ParentProposal;
			var sourceDoc = source.ParentProposal;
			var prpResourceFields = new MapBuffer<string, IResourceFieldStandardValue>(0);

			foreach (KeyValuePair<IResourceFieldDefinition, IResourceFieldStandardValue> pair in source.Info.PrpResourceFields)
			{
				IResourceFieldStandardValue value = pair.Value;

				// Within the same proposal, proposal field values are used as they are; null
				// values are never translated.
				if (value != null && targetDoc != sourceDoc)
				{
					// Across proposals, each value is mapped to the target proposal's definition
					// with the same name and data type, and then to the entry with the same value
					// in its value list; a missing definition, a different data type or a missing
					// entry ends the search with null.
					PrpResourceFieldDefinition definition = targetDoc.ResourceFieldDefinitions.Find(pair.Key.Name);

					if (definition == null
						|| definition.DataType != pair.Key.DataType)
					{
						return null; // incompatible PRP definition
					}

					value = definition.ValueList.Find(value.Value);

					if (value == null)
						return null;
				}

				prpResourceFields.Add(pair.Key.Name, value);
			}

			var resourceFields = new MapBuffer<IResourceFieldDefinition, IResourceFieldStandardValue>(0);

			// Resource fields are keyed by their definition objects and copied without
			// translation.
			foreach (KeyValuePair<IResourceFieldDefinition, IResourceFieldStandardValue> pair in source.Info.ResourceFields)
			{
				resourceFields.Add(pair.Key, pair.Value);
			}

			// When a map is empty, a null selector is passed instead of a lookup; proposal fields
			// are looked up by definition name, so target definitions match by name only.
			return targetCollection.Find(source.Info.Resource,
				resourceFields.Count > 0 ? definition => resourceFields[definition] : (Func<IResourceFieldDefinition, IResourceFieldStandardValue>)null,
				prpResourceFields.Count > 0 ? definition => prpResourceFields.Find(definition.Name).GetValueOrDefault() : (Func<IResourceFieldDefinition, IResourceFieldStandardValue>)null,
				source.Info.GetBurdenPool(),
				source.Info.GetRateBand(),
				source.Info.GetActualCurrency(),
				source.Info.GetWorkSchedule(),
				source.Info.GetRateModifier(),
				source.Info.GetCalendar());
		}
		#endregion

		/// <summary>
		/// Performs a flex shift.
		/// </summary>
		/// <param name="operation">The flex shift operation.</param>
		void IFlexShiftTarget.FlexShift(FlexShiftOperation operation)
		{
			Func<IResourceAssignment, bool> resourceFilter = operation.Parameters.ResourceFilter;
			// The period before the shift is recorded first, because the new period and the
			// per-assignment processing both work from the original dates.
			operation.AddOriginalPeriod(this, dataBuffer.Period);

			// Without a filter the whole activity moves: its period is shifted by the operation
			// and then passed through Proposal.AdjustEnd, and every assignment is processed. With
			// a filter the activity period stays unchanged and only the assignments the filter
			// accepts are processed.
			if (resourceFilter == null)
			{
				dataBuffer.Period = Proposal.AdjustEnd(operation.ApplyTo(dataBuffer.Period));

				foreach (ActivityResource item in Resources.items)
				{
					operation.Process(item);
				}
			}
			else
			{
				foreach (ActivityResource item in Resources.items)
				{
					if (resourceFilter(item))
					{
						operation.Process(item);
					}
				}
			}
		}

		#region PROPERTY DESCRIPTORS
		/// <summary>
		/// Represents the {_OE}s of the {_BO} maintained by this class.
		/// </summary>
		public sealed class Properties : BusinessObject.Properties
		{
			private Properties()
			{
			}

			#region NAMING
			/// <summary>
			/// Represents the {activity} identifier.
			/// </summary>
			public sealed class NameProperty : BONamePropertyDescriptor<_BO>
			{
				/// <summary>
				/// Each descriptor is a single shared instance with a private constructor, and
				/// GetDescriptor always returns that instance.
				/// </summary>
				private static readonly NameProperty sharedDescriptor = new NameProperty();

				/// <summary>
				/// Gets the descriptor of this property.
				/// </summary>
				/// <returns></returns>
				public static NameProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private NameProperty()
				{
				}

				protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
				{
					var proposal = context?.Proposal;

					// The label comes from the proposal's ActivityIdLabel when the context has a
					// proposal, and from the default ActivityId description when the context or
					// its proposal is null.
					return proposal != null ? proposal.ActivityIdLabel : BOPropertyDescription.ActivityId.Value;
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
			#endregion

			#region SYNTHESIS
			public sealed class ActivitiesProperty : BOMemoTextPropertyDescriptor<_BO>
			{
				private static readonly ActivitiesProperty sharedDescriptor = new ActivitiesProperty();

				/// <summary>
				/// Gets the descriptor of this property.
				/// </summary>
				/// <returns></returns>
				[System.Diagnostics.DebuggerStepThrough]
				public static ActivitiesProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private ActivitiesProperty()
					: base(PropertyIds.Activities)
				{
				}

				protected override int CoreGetMaxLength(IComponentContext context)
				{
					// Returns a fixed limit of 4000 for the activities text, whatever the context.
					return 4000;
				}

				protected override BOPropertyValue<string> CoreGetValue(_BO component)
				{
					return component.dataBuffer.Activities;
				}

				protected override void CoreSetValue(_BO component, BOPropertyValue<string> value)
				{
					component.dataBuffer.Activities = value.Value;
				}
			}
			#endregion

			#region DATES
			/// <summary>
			/// Both date descriptors are required. Without a component they are checked against the
			/// proposal period, and for a given activity against its parent task's period.
			/// </summary>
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

				protected sealed override TimePeriod CoreGetPeriod(IComponentContext context)
				{
					return context.Proposal.Period;
				}

				protected sealed override TimePeriod CoreGetPeriod(_BO component)
				{
					return component.ConstrainingPeriod;
				}
			}

			/// <summary>
			/// Represents the {activity} start date.
			/// </summary>
			public sealed class StartDateProperty : DateProperty
			{
				private static readonly StartDateProperty sharedDescriptor = new StartDateProperty();

				/// <summary>
				/// Gets the descriptor of this property.
				/// </summary>
				/// <returns></returns>
				[System.Diagnostics.DebuggerStepThrough]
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
					// Writes straight into the buffer's period; the ordering of start and end is
					// checked by the period rule, not here.
					component.dataBuffer.Period.Start = value.Value;
				}
			}

			/// <summary>
			/// Represents the {activity} end date.
			/// </summary>
			public sealed class EndDateProperty : DateProperty
			{
				private static readonly EndDateProperty sharedDescriptor = new EndDateProperty();

				/// <summary>
				/// Gets the descriptor of this property.
				/// </summary>
				/// <returns></returns>
				[System.Diagnostics.DebuggerStepThrough]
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
			#endregion
		}
		#endregion

		#region RESOURCES
		public ActivityResourceCollection Resources
		{
			// Resolved through the manager on every access rather than read from a stored field.
			get { return SubEntityManager.Resource.ResolveCollection(this); }
		}

		///<summary>Returns true if the item has resource assignments.</summary>
		private bool HasDetails()
		{
			// True when the activity has at least one resource assignment.
			return Resources.Count != 0;
		}
		#endregion

		internal void CombinePeriod(TimePeriod childPeriod)
		{
			// Nothing changes when combining leaves the period as it was. Otherwise the new period
			// is stored and passed on to the parent task, and both date properties are invalidated
			// so their rules run again.
			var newPeriod = dataBuffer.Period.Combine(childPeriod);

			if (dataBuffer.Period != newPeriod)
			{
				dataBuffer.Period = newPeriod;
				Parent.CombinePeriod(newPeriod);
				ValidationManager.Invalidate(PropertyIds.StartDate);
				ValidationManager.Invalidate(PropertyIds.EndDate);
			}
		}

		private void FlexShiftDetails()
		{
			// Skips when the edit client already runs a flex shift, so an activity saved during an
			// ongoing shift is not shifted a second time.
			if (EditContext.EditClient?.GetService<FlexShiftOperation>() != null)
				return;

			if (IsNew() || !HasDetails())
				return;

			// Activities being saved as copies are not shifted; their assignments come from the
			// copy itself.
			if (editContext.CopySource != null)
				return;

			// Offsets are taken between the new and the original date values; for example, an
			// original period of 10 to 20 changed to 12 to 25 gives a start offset of 2 and an end
			// offset of 5, while 0 and 0 ends the method.
			int startOffset = dataBuffer.Period.Start.Value - editContext.OriginalDataBuffer.Period.Start.Value;
			int endOffset = dataBuffer.Period.End.Value - editContext.OriginalDataBuffer.Period.End.Value;

			if (startOffset == 0 && endOffset == 0)
				return;

			IActivityFlexShiftHandler handler = editContext.GetService<IActivityFlexShiftHandler>();

			// Keeping the original distribution requires a registered handler that asks for it;
			// without a handler it is false.
			FlexShiftParameters parameters = new FlexShiftParameters(startOffset, endOffset)
			{
				KeepOriginalDistribution = handler != null && handler.KeepDetailDistribution()
			};

			using (FlexShiftOperation operation = new FlexShiftOperation(editContext, parameters))
			{
				// The original period comes from the snapshot because the buffer already holds the
				// new dates; the using block disposes the operation after every assignment is
				// processed.
				operation.AddOriginalPeriod(this, editContext.OriginalDataBuffer.Period);

				foreach (ActivityResource item in Resources.items)
				{
					operation.Process(item);
				}
			}
		}

		#region Nested types

		private sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				// Maps the four property ids handled here to their shared descriptors; any other
				// id falls back to the base descriptor.
				if (propertyId == PropertyIds.Name)
				{
					return _OE.NameProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.Activities)
				{
					return _OE.ActivitiesProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.StartDate)
				{
					return _OE.StartDateProperty.GetDescriptor();
				}

				if (propertyId == PropertyIds.EndDate)
				{
					return _OE.EndDateProperty.GetDescriptor();
				}

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		/// <summary>
		/// Represents the validation rules for the <see cref="_BO"/> class.
		/// </summary>
		public abstract class Rules
		{
			/// <summary>
			/// The name must be set and unique, both dates must be set, and the start and end dates
			/// are also checked together as one period.
			/// </summary>
			private static readonly BOValidationRule[] rules = new BOValidationRule[]
			{
				// Name
				new BORequiredPropertyRule(_OE.NameProperty.GetDescriptor()),
				new BOUniqueNameRule(_OE.NameProperty.GetDescriptor()),

				// Synthesis
				new BORequiredPropertyRule(_OE.StartDateProperty.GetDescriptor()),
				new BORequiredPropertyRule(_OE.EndDateProperty.GetDescriptor()),
				new BOPeriodRule(_OE.StartDateProperty.GetDescriptor(), _OE.EndDateProperty.GetDescriptor()),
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

	/// <summary>
	/// Represents a resource assignment collection of an <see cref="Activity"/>.
	/// </summary>
	public sealed class ActivityResourceCollection : ResourceAssignment<Activity, ActivityResourceCollection, ActivityResource, _RE, ActivityResourceDataBuffer>.BMCollection
	{
		private ActivityResourceCollection()
		{
		}
	}

	/// <summary>
	/// Represents a resource assignment of an <see cref="Activity"/>.
	/// </summary>
	[BODescriptorType(typeof(ResourceAssignment<Activity, ActivityResourceCollection, _RA, _RE, ActivityResourceDataBuffer>.BMObject.Descriptor))]
	public sealed class ActivityResource : ResourceAssignment<Activity, ActivityResourceCollection, _RA, _RE, ActivityResourceDataBuffer>.BMObject, ICopyProcessor<_RA, CopyOptions>
	{
		private ActivityResource()
		{
		}

		public override Task ParentTask
		{
			// An assignment's task is two levels up: its parent activity, then that activity's
			// parent.
			get { return Parent.Parent; }
		}

		private protected override IResourceAssignmentSource GetSource()
		{
			return Parent;
		}

		private protected override void AdjustParentPeriod(TimePeriod period)
		{
			// Period changes from an assignment go through Activity.CombinePeriod, which passes
			// any change on to the task.
			Parent.CombinePeriod(period);
		}

		private protected override AssignmentInfo CreateInfo()
		{
			// Supplies the assignment info subclass that adds the labor-only check below.
			return new ActivityResourceAssignmentInfo(this);
		}

		#region COPY TO
		/// <summary>
		/// Copies this instance to a given activity resource.
		/// </summary>
		/// <param name="target">The target.</param>
		public void CopyTo(_RA target)
		{
			this.DoCopyTo(target, CopyOptions.Default);
		}

		/// <summary>
		/// Copies this instance to a given activity resource.
		/// </summary>
		/// <param name="target">The target.</param>
		/// <param name="options">The options.</param>
		public void CopyTo(_RA target, CopyOptions options)
		{
			this.DoCopyTo(target, options);
		}

		void ICopyProcessor<_RA, CopyOptions>.CopyTo(_RA target, CopyOptions options)
		{
			// Copying does nothing unless content copying is requested; partialInfo decides which
			// assignment details are carried over.
			if (!options.Content)
				return;

			TaskCopyOperation operation = target.editContext.GetService<TaskCopyOperation>();
			bool partialInfo = CopyUtils.EnsureCorrectContext(operation, this, target);

			// When appending to an existing target, the source spread is added to the target's
			// spread instead of replacing content: units or equivalent heads are chosen to match
			// the target's amount type, then scaled by the operation's spread factor.
			if (CopyUtils.AppendElements(operation) && !target.IsNew())
			{
				operation.EnsureCompatibleAmounts(Info, target.Info);
				_RA.SpreadInfo spread = target.Spread;

				spread.Add(
					spread.AmountType == ResourceAmountType.Units ? UnitsSpread : EquivalentHeadsSpread,
					operation.SpreadFactor);
			}
			else
			{
				_RE content = ExportContent();

				// With full info, the info properties are set through the operation, and the
				// identity fields, scheduled rate id and discount are cleared from the exported
				// content; after the import, proposal fields and scheduled rate settings are set
				// from the source.
				if (!partialInfo)
				{
					operation.TrySetInfoProperties(Info, target.Info, true);
					content.Info.Identity.Fields.Data.Items.Clear();
					content.ScheduledRateId = null;
					content.Discount = null;
				}

				// For a subtractive merge the exported spread is negated before the import.
				if (CopyUtils.SubtractiveMerge(operation))
					TaskCopyOperation.Negate(ref content.Spread);

				target.ImportContent(content);

				if (!partialInfo)
				{
					operation.SetProposalFields(Info, target.Info);
					operation.SetScheduledRateProperties(this, target);
				}
			}
		}
		#endregion

		private sealed class ActivityResourceAssignmentInfo : AssignmentInfo
		{
			internal ActivityResourceAssignmentInfo(ActivityResource owner)
				: base(owner)
			{
			}

			internal override void EnsureValidResourceValue(IBOPropertyDescriptor property, IBaseResource value)
			{
				// The base check runs first; then, when the proposal limits activities to labor,
				// any resource that is not labor is rejected with an invalid-value exception.
				base.EnsureValidResourceValue(property, value);

				if (Proposal.ActivitiesLimitToLabor && value.Type != ResourceType.Labor)
				{
					throw BOPropertyExceptions.InvalidValue(Owner, property, value, BOPropertyExceptionMessage.Resource_OnlyLaborAllowed, false);
				}
			}
		}
	}
}
