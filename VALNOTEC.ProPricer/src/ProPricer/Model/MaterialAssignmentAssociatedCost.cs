/*
 * Models one associated cost under a material assignment: a named amount with a resource
 * assignment, a time-phased spread, fiscal-year factors and an optional learning curve, all held
 * in dataBuffer. Two flags steer it. With LinkQty set, the total is the amount times the parent's
 * cached total manufacturing start quantity. With LinkSpread set, no spread is stored; it is
 * cloned from the parent into parentSpreadBuffer and rebuilt when next read. Property setters go
 * through shared descriptor singletons that write the buffer and then call RecalcSpread or a link
 * handler, so the spread follows the new total; parent changes come in through OnParentChanged and
 * OnParentTaskChanging, and changes go out to the parent collection and the parent task's resource
 * assignment list.
 */
using System;
using System.Diagnostics;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Model.Replication;
using PropertyIds = VALNOTEC.ProPricer.Model.General.PropertyIds;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Property lookups for this type go through the nested Descriptor, which tries the name,
	/// resource assignment, amount, spread and learning curve descriptors in that order before the
	/// base.
	/// </summary>
	[BODescriptorType(typeof(MaterialAssignmentAssociatedCost.Descriptor))]
	public sealed class MaterialAssignmentAssociatedCost : UniqueNamedEntity<MaterialAssignment, MaterialAssignmentAssociatedCostCollection, MaterialAssignmentAssociatedCost, MaterialAssignmentAssociatedCostData, MaterialAssignmentAssociatedCostDataBuffer, BOSpreadEditContext<MaterialAssignmentAssociatedCostDataBuffer>>.BMObject,
		INameProvider,
		ISpreadContainer,
		ICoreObject,
		ICoreComponent,
		ITrackableComponent,
		ISecureComponent,
		ITimescaledConstrainingPeriodProvider,
		IConstrainingPeriodProvider,
		IResourceAssignmentInfoContainer,
		IResourceAssignmentProvider,
		ICoreResourceAssignment,
		IResourceAssignment,
		ITaskInfoProvider,
		IFlexShiftTarget,
		IBusinessObject,
		ICoreEditableObject,
		IBOComponent,
		ICopyProcessor<MaterialAssignmentAssociatedCost, CopyOptions>,
		ICopyable<MaterialAssignmentAssociatedCost>,
		IProposalCurrencyChangeTarget,
		ILibraryReferenceContainer,
		ILearningCurveAssignmentContainer,
		ILearningCurveDefinitionContainer
	{
		#region CoreResourceAssignmentInfo class

		/// <summary>
		/// Adapter with no state beyond its owner; every getter and setter reads or writes the
		/// owner's dataBuffer.ResourceAssignmentInfo, so a fresh instance per access always sees
		/// the current buffer.
		/// </summary>
		private sealed class CoreResourceAssignmentInfo : ResourceAssignmentInfo
		{
			public CoreResourceAssignmentInfo(MaterialAssignmentAssociatedCost owner)
				: base(owner)
			{
			}

			public new MaterialAssignmentAssociatedCost Owner
			{
				get { return (MaterialAssignmentAssociatedCost)base.owner; }
			}

			internal override IBaseResource GetResourceCore()
			{
				return Owner.dataBuffer.ResourceAssignmentInfo.Resource;
			}

			internal override BurdenPool GetBurdenPoolCore()
			{
				return Owner.dataBuffer.ResourceAssignmentInfo.BurdenPool;
			}

			internal override double? GetFeeCore()
			{
				return Owner.dataBuffer.ResourceAssignmentInfo.Fee;
			}

			internal override RateBand GetRateBandCore()
			{
				return Owner.dataBuffer.ResourceAssignmentInfo.RateBand;
			}

			internal override IResourceFieldStandardValue GetResourceFieldCore(int fieldIndex)
			{
				return Owner.dataBuffer.ResourceAssignmentInfo.ResourceFields.GetValue(fieldIndex);
			}

			internal override IResourceFieldStandardValue GetFieldCore(int fieldIndex)
			{
				return Owner.dataBuffer.ResourceAssignmentInfo.Fields.GetValue(fieldIndex);
			}

			internal override AccountingCalendar GetCalendarCore()
			{
				return Owner.dataBuffer.ResourceAssignmentInfo.Calendar;
			}

			internal override Currency GetCurrencyCore()
			{
				return Owner.dataBuffer.ResourceAssignmentInfo.Currency;
			}

			internal override void SetResourceCore(IBaseResource value)
			{
				Owner.dataBuffer.ResourceAssignmentInfo.Resource = value;
			}

			internal override void SetBurdenPoolCore(BurdenPool value)
			{
				Owner.dataBuffer.ResourceAssignmentInfo.BurdenPool = value;
			}

			internal override void SetFeeCore(double? value)
			{
				Owner.dataBuffer.ResourceAssignmentInfo.Fee = value;
			}

			internal override void SetRateBandCore(RateBand value)
			{
				Owner.dataBuffer.ResourceAssignmentInfo.RateBand = value;
			}

			internal override void SetCalendarCore(AccountingCalendar value)
			{
				Owner.dataBuffer.ResourceAssignmentInfo.Calendar = value;
			}

			internal override void SetResourceFieldCore(int fieldIndex, IResourceFieldStandardValue value)
			{
				Owner.dataBuffer.ResourceAssignmentInfo.ResourceFields.SetValue(fieldIndex, value);
			}

			internal override void SetFieldCore(int fieldIndex, IResourceFieldStandardValue value)
			{
				Owner.dataBuffer.ResourceAssignmentInfo.Fields.SetValue(fieldIndex, value);
			}

			protected override void ApplyResourceFieldDefaults(IResourceFieldDefaultValueProvider provider, Func<IResourceFieldDefinition, bool> filter)
			{
				Owner.dataBuffer.ResourceAssignmentInfo.ResourceFields.InitializeDefaults(provider, filter);
			}

			internal override void SetCurrencyCore(Currency value)
			{
				Owner.dataBuffer.ResourceAssignmentInfo.Currency = value;
			}

			protected override bool IsResourceRequired()
			{
				// A resource is required only while the parent material assignment has a task in
				// its data buffer; ResourceDependency makes the required-resource rule rerun when
				// Task changes.
				return Owner.Parent.DataBuffer.Task != null;
			}
		}

		#endregion

		#region DataFlags class

		/// <summary>
		/// All combines Master with the five extra sections that UpdateModificationFlags tracks one
		/// by one.
		/// </summary>
		internal new sealed class DataFlags : BusinessEntity.DataFlags
		{
			#region Data flags

			public new const CoreDataFlags
				ResourceFields = CoreDataFlags.ResourceFields,
				ResourceAssignmentFields = CoreDataFlags.PrpResourceFields,
				SpreadInfo = CoreDataFlags.SpreadInfo,
				Distribution = CoreDataFlags.Distribution,
				FYFactors = CoreDataFlags.FYFactors;

			internal new const CoreDataFlags All = Master | ResourceFields | ResourceAssignmentFields | SpreadInfo | Distribution | FYFactors;

			#endregion
		}

		#endregion

		#region Descriptor class

		private sealed class Descriptor : BODescriptor
		{
			/// <summary>
			/// First match wins, so the checks below must stay in this order; an id claimed by an
			/// earlier lookup never reaches a later one.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Name)
					return NameProperty.GetDescriptor();

				IBOPropertyDescriptor result;

				if ((result = ResourceAssignmentInfo.TryGetDescriptor(propertyId)) != null)
					return result;

				if (propertyId == PropertyIds.Amount)
					return AmountProperty.GetDescriptor();

				if ((result = SpreadInfo.TryGetDescriptor(propertyId)) != null)
					return result;

				if ((result = LearningCurveAssignment.TryGetDescriptor(propertyId)) != null)
					return result;

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		#endregion

		#region DiscreteSpreadTotalAmountRule class

		/// <summary>
		/// Checks that a discrete spread's period values add up to GetTotalAmount; a failure marks
		/// Amount as the invalid property.
		/// </summary>
		private sealed class DiscreteSpreadTotalAmountRule : BODiscreteSpreadTotalAmountRule
		{
			#region Private properties

			private MaterialAssignmentAssociatedCost Component
			{
				get { return (MaterialAssignmentAssociatedCost)base.component; }
			}

			#endregion

			#region Overridden methods

			protected override bool IsActive()
			{
				// The rule is inactive when the parent has no task (the spread is then undefined)
				// and while the parent itself is being edited.
				var parent = Component.Parent;
				return parent.HasTask() && !parent.IsEditing();
			}

			protected override double GetTotalAmount()
			{
				return Component.GetTotalAmount();
			}

			#endregion

			#region Internal methods

			internal override void SetErrorInfo(ref BOValidationRuleError errorInfo)
			{
				errorInfo.InvalidProperties.Add(PropertyIds.Amount, (string)BOPropertyDescription.Amount);
				errorInfo.Message = (string)BOPropertyExceptionMessage.SumOfMonthsMustEqualTotalQuantity;
			}

			#endregion
		}

		#endregion

		#region Property descriptors

		#region NameProperty class

		public sealed class NameProperty : BONamePropertyDescriptor<MaterialAssignmentAssociatedCost>
		{
			private NameProperty()
			{
			}

			protected override BOPropertyValue<string> CoreGetValue(MaterialAssignmentAssociatedCost component)
			{
				return component.dataBuffer.Name;
			}

			protected override void CoreSetValue(MaterialAssignmentAssociatedCost component, BOPropertyValue<string> value)
			{
				component.dataBuffer.Name = value.Value;
			}

			/// <summary>
			/// One shared instance per descriptor type; the private constructor leaves
			/// GetDescriptor as the only way to reach it.
			/// </summary>
			private static readonly NameProperty sharedDescriptor = new NameProperty();

			[DebuggerStepThrough]
			public static NameProperty GetDescriptor() { return sharedDescriptor; }
		}

		#endregion

		#region AmountProperty class

		public sealed class AmountProperty : BODecimalPropertyDescriptor<MaterialAssignmentAssociatedCost>
		{
			private AmountProperty(BOPropertyId id)
				: base(id)
			{
			}

			protected override int? CoreGetPrecision(IComponentContext context)
			{
				// Same system setting GetPrecision uses for the spread buffers, so the amount and
				// its spread round alike.
				return context.Workspace.SystemSettings.AssociatedCostPrecision;
			}

			protected override BOPropertyValue<double> CoreGetValue(MaterialAssignmentAssociatedCost component)
			{
				return component.dataBuffer.Amount;
			}

			protected override void CoreSetValue(MaterialAssignmentAssociatedCost component, BOPropertyValue<double> value)
			{
				// Goes through SetAmount, which recomputes the spread; Name, by contrast, only
				// writes the buffer.
				component.SetAmount(value.Value);
			}

			private static readonly AmountProperty sharedDescriptor = new AmountProperty(PropertyIds.Amount);

			[DebuggerStepThrough]
			public static AmountProperty GetDescriptor() { return sharedDescriptor; }
		}

		#endregion

		#region LinkQtyProperty class

		public sealed class LinkQtyProperty : BOBooleanPropertyDescriptor<MaterialAssignmentAssociatedCost>
		{
			private LinkQtyProperty()
				: base(PropertyIds.LinkQty)
			{
			}

			protected override BOPropertyValue<bool> CoreGetValue(MaterialAssignmentAssociatedCost component)
			{
				return component.dataBuffer.LinkQty;
			}

			protected override void CoreSetValue(MaterialAssignmentAssociatedCost component, BOPropertyValue<bool> value)
			{
				// The flag is written before the handler runs, because OnLinkQtyPropertyChanged
				// reads it back from the buffer.
				component.dataBuffer.LinkQty = value.Value;
				component.OnLinkQtyPropertyChanged();
			}

			private static readonly LinkQtyProperty sharedDescriptor = new LinkQtyProperty();

			public static LinkQtyProperty GetDescriptor()
			{
				return sharedDescriptor;
			}
		}

		#endregion

		#region LinkSpreadProperty class

		public sealed class LinkSpreadProperty : BOBooleanPropertyDescriptor<MaterialAssignmentAssociatedCost>
		{
			private LinkSpreadProperty()
				: base(PropertyIds.LinkSpread)
			{
			}

			protected override BOPropertyValue<bool> CoreGetValue(MaterialAssignmentAssociatedCost component)
			{
				return component.dataBuffer.LinkSpread;
			}

			protected override void CoreSetValue(MaterialAssignmentAssociatedCost component, BOPropertyValue<bool> value)
			{
				// Written first so OnLinkSpreadPropertyChanged sees the new value through
				// LinkSpreadCore.
				component.dataBuffer.LinkSpread = value.Value;
				component.OnLinkSpreadPropertyChanged();
			}

			private static readonly LinkSpreadProperty sharedDescriptor = new LinkSpreadProperty();

			public static LinkSpreadProperty GetDescriptor()
			{
				return sharedDescriptor;
			}
		}

		#endregion

		#region ProtectedProperty class

		public sealed class ProtectedProperty : BOBooleanPropertyDescriptor<MaterialAssignmentAssociatedCost>
		{
			private ProtectedProperty()
				: base(PropertyIds.LinkSpread)
			{
			}

			protected override BOPropertyValue<bool> CoreGetValue(MaterialAssignmentAssociatedCost component)
			{
				return component.dataBuffer.Protected;
			}

			protected override void CoreSetValue(MaterialAssignmentAssociatedCost component, BOPropertyValue<bool> value)
			{
				component.dataBuffer.Protected = value.Value;
			}

			private static readonly ProtectedProperty sharedDescriptor = new ProtectedProperty();

			public static ProtectedProperty GetDescriptor()
			{
				return sharedDescriptor;
			}
		}

		#endregion

		#endregion

		#region SpreadInfo class

		/// <summary>
		/// One class serves three views: the main spread (single-argument constructor,
		/// isResourceSpread false) and the units and equivalent-heads resource views. Only the flag
		/// tells them apart, since the main spread is also built with the Units amount type.
		/// </summary>
		public sealed class SpreadInfo : ResourceSpreadInfo
		{
			private readonly bool isResourceSpread;

			internal SpreadInfo(MaterialAssignmentAssociatedCost owner)
				: base(owner, ResourceAmountType.Units)
			{
			}

			internal SpreadInfo(MaterialAssignmentAssociatedCost owner, ResourceAmountType amountType)
				: base(owner, amountType)
			{
				isResourceSpread = true;
			}

			public new MaterialAssignmentAssociatedCost Owner
			{
				get { return (MaterialAssignmentAssociatedCost)base.owner; }
			}

			internal override SpreadEditContext EditContext
			{
				// Only the main spread has an edit context; the resource views throw
				// InvalidOperationException here.
				get
				{
					EnsureIsMainSpread();
					return Owner.EditContext.SpreadEditContext;
				}
				set
				{
					EnsureIsMainSpread();
					Owner.EditContext.SpreadEditContext = value;
				}
			}

			private void EnsureIsMainSpread()
			{
				if (isResourceSpread)
					throw new InvalidOperationException();
			}

			internal override SpreadBuffer Original
			{
				get
				{
					// Main spread: the stored buffer, which is null while linked until calculated.
					// Units view: unitSpreadBuffer. Heads view: headSpreadBuffer.
					if (!isResourceSpread)
						return Owner.dataBuffer.Spread;

					if (amountType != ResourceAmountType.Units)
						return Owner.headSpreadBuffer;

					return Owner.unitSpreadBuffer;
				}
			}

			protected override int GetDefaultPrecision()
			{
				// Example: with AssociatedCostPrecision 2, the heads view uses 5 decimals while
				// the main spread and units view use 2.
				return Owner.GetPrecision() + (isResourceSpread && AmountType == ResourceAmountType.EquivalentHeads ? 3 : 0);
			}

			internal override bool ShouldClearValuesOutsidePeriod()
			{
				return true;
			}

			protected override RateType GetRateType()
			{
				return Owner.InternalRateType;
			}

			internal override bool IsUndefinedCore()
			{
				// Undefined whenever the parent material assignment has no task, whatever the
				// buffer holds.
				return !Owner.Parent.HasTask() || base.IsUndefinedCore();
			}

			public override bool IsReadOnly()
			{
				return isResourceSpread;
			}

			protected override bool IsReadOnlyCore(BOPropertyDescriptor<General.SpreadInfo> descriptor)
			{
				// Decimals and SpreadAmount are never editable; fiscal-year factors are read-only
				// while linked, because they are then cloned from the parent.
				return descriptor.Id == PropertyIds.Decimals ||
					descriptor.Id == PropertyIds.SpreadAmount ||
					(descriptor.Id.Base == PropertyIds.FiscalYearFactor && Owner.LinkSpreadCore());
			}

			protected override bool IsCalculable()
			{
				// The main spread is derived only while linked; both resource views are always
				// derived from it.
				return isResourceSpread || Owner.LinkSpreadCore();
			}

			protected override bool IsCalculable(BOPropertyDescriptor<General.SpreadInfo> descriptor)
			{
				return !isResourceSpread && descriptor.Id == PropertyIds.SpreadAmount;
			}

			protected override void CalculateCore()
			{
				var component = Owner;

				// Units view: clone the main spread's original buffer, set its precision, spread
				// the total, and for non-discrete methods mark periods as not built so they are
				// regenerated. Heads view: built from the units view. Linked main spread: clone
				// the parent copy and spread this cost's own total over it.
				if (isResourceSpread)
				{
					if (amountType == ResourceAmountType.Units)
					{
						var buffer = component.unitSpreadBuffer = component.Spread.GetOriginalBuffer().Clone();
						buffer.Precision = GetDefaultPrecision();
						ApplyOwnersAmount();

						if (!buffer.Method.IsDiscrete())
							buffer.PeriodsBuilt = false;
					}
					else
					{
						component.headSpreadBuffer = CreateHeadsBuffer(component.UnitsSpread, component.ResourceAssignmentInfo, false);
					}
				}
				else
				{
					component.dataBuffer.Spread = component.parentSpreadBuffer.Clone();
					component.dataBuffer.Spread.Precision = GetDefaultPrecision();
					ApplyOwnersAmount();
				}
			}

			protected override void InvalidateCalculation()
			{
				// Drops only this view's buffer, leaving the other cached buffers as they are.
				if (!isResourceSpread)
					Owner.dataBuffer.Spread = null;
				else if (amountType == ResourceAmountType.Units)
					Owner.unitSpreadBuffer = null;
				else
					Owner.headSpreadBuffer = null;
			}

			protected override void OnMasterChanged()
			{
				// Continuous methods are rescaled to the new total; discrete period values are
				// left alone, and DiscreteSpreadTotalAmountRule reports a mismatch instead.
				if (!Buffer.Method.IsDiscrete())
					AdjustToTotal(Owner.GetTotalAmount(), false);
			}

			internal void ApplyOwnersAmount()
			{
				ApplyTotalAmount(Owner.GetTotalAmount());
			}

			protected override void UndoCore()
			{
				var component = Owner;

				// For a derived view, undo is delegated to the main spread instead of copying
				// from the original buffer; a linked main spread is rebuilt from the parent.
				if (IsCalculable())
				{
					if (isResourceSpread)
						component.Spread.UndoCore();
					return;
				}

				Copy(component.editContext.OriginalDataBuffer.Spread, component.dataBuffer.Spread);
			}

			protected override bool SupportsFiscalYearsCore()
			{
				return true;
			}

			internal override void ClearFiscalYearFactorsCore()
			{
				Owner.dataBuffer.FYFactors.Clear();

				// Outside an edit there are no rules to refresh; while editing, the fiscal-year
				// period and sum rules must rerun.
				if (IsEditing())
					InvalidateRules(PropertyIds.FiscalYearFactor);
			}

			protected override double GetFiscalYearFactorCore(int fiscalYear)
			{
				// Factors live on the owner's buffer keyed by fiscal year, so all three views
				// share them.
				return Owner.dataBuffer.FYFactors[fiscalYear];
			}

			protected override void SetFiscalYearFactorCore(int fiscalYear, double factor)
			{
				Owner.dataBuffer.FYFactors[fiscalYear] = factor;
			}

			internal override FYFactorsHolder GetFiscalYearFactors()
			{
				return Owner.dataBuffer.FYFactors;
			}
		}

		#endregion

		#region LearningCurveAssignment class

		/// <summary>
		/// Adapter over dataBuffer.LearningCurve: curve type, slope and reference units live in
		/// Definition, the starting unit beside it.
		/// </summary>
		internal sealed class LearningCurveAssignment : General.LearningCurveAssignment
		{
			private MaterialAssignmentAssociatedCost owner;

			internal LearningCurveAssignment(MaterialAssignmentAssociatedCost owner)
			{
				this.owner = owner;
			}

			protected override CoreObject GetOwner()
			{
				return owner;
			}

			internal override LearningCurveDefinitionData GetData()
			{
				return owner.dataBuffer.LearningCurve.Definition;
			}

			internal override void SetDataCore(LearningCurveDefinitionData value)
			{
				owner.dataBuffer.LearningCurve.Definition = value;
			}

			internal override LearningCurveType GetCurveType()
			{
				return owner.dataBuffer.LearningCurve.Definition.CurveType;
			}

			protected override void SetCurveTypeCore(LearningCurveType value)
			{
				owner.dataBuffer.LearningCurve.Definition.CurveType = value;
			}

			internal override double GetSlope()
			{
				return owner.dataBuffer.LearningCurve.Definition.Slope;
			}

			protected override void SetSlopeCore(double value)
			{
				owner.dataBuffer.LearningCurve.Definition.Slope = value;
			}

			internal override int GetStartRefUnit()
			{
				return owner.dataBuffer.LearningCurve.Definition.StartRefUnit;
			}

			protected override void SetStartRefUnitCore(int value)
			{
				owner.dataBuffer.LearningCurve.Definition.StartRefUnit = value;
			}

			internal override int GetEndRefUnit()
			{
				return owner.dataBuffer.LearningCurve.Definition.EndRefUnit;
			}

			protected override void SetEndRefUnitCore(int value)
			{
				owner.dataBuffer.LearningCurve.Definition.EndRefUnit = value;
			}

			internal override int GetStartingUnit()
			{
				return owner.dataBuffer.LearningCurve.StartingUnit;
			}

			protected override void SetStartingUnitCore(int value)
			{
				owner.dataBuffer.LearningCurve.StartingUnit = value;
			}

			protected override bool IsDefinedCore()
			{
				return owner.IsLearningCurveDefined();
			}

			protected override void OnChanged()
			{
				// The spread is recomputed only when a curve counts as defined (LinkQty set), the
				// amount is positive and the parent has a task; otherwise only the base
				// notification runs.
				if (IsDefinedCore() && owner.dataBuffer.Amount > 0 && owner.Parent.HasTask())
					owner.RecalcSpread();

				base.OnChanged();
			}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Clone of the parent's direct spread, refreshed by SyncWithParentSpread; source for the
		/// linked spread and the starting point when unlinking.
		/// </summary>
		private SpreadBuffer parentSpreadBuffer;
		/// <summary>
		/// Cached by SyncWithParentQty only while LinkQty is set; GetTotalAmount ignores it
		/// otherwise.
		/// </summary>
		private double parentTotMfgStartQty;
		/// <summary>
		/// Derived buffers for the units and heads views, built on demand and cleared by
		/// InvalidateResourceSpreads on every change.
		/// </summary>
		private SpreadBuffer unitSpreadBuffer;
		private SpreadBuffer headSpreadBuffer;

		#endregion

		#region Constructor

		private MaterialAssignmentAssociatedCost()
		{
		}

		#endregion

		#region Private properties

		private Task ParentTask
		{
			// Reads the parent's task directly without a synchronization scope; the public Task
			// property wraps this in one.
			get { return Parent.dataState.Task; }
		}

		#endregion

		#region Internal methods and properties

		#region MaterialAssignment

		internal bool IsTaskResourceAssignment
		{
			get { return StateIs(StateFlags.TaskResourceAssignment); }
		}

		/// <summary>
		/// Registers this cost in the parent task's resource assignments; does nothing while the
		/// parent has no task. Runs before base.OnAttached.
		/// </summary>
		internal void AttachTaskResourceAssignment()
		{
			if (ParentTask != null)
				ParentTask.resourceAssignments.Attach(this);
		}

		internal void DetachTaskResourceAssignment()
		{
			if (ParentTask != null)
				ParentTask.resourceAssignments.Detach(this);
		}

		#endregion

		#endregion

		#region Overridden methods

		protected override void OnInitializeNew()
		{
			// Order matters: the spread is initialized and LinkQty defaults to true before
			// SyncWithParent, so the parent quantity is cached and the new total spread at once.
			base.OnInitializeNew();
			Spread.InitializeNew();
			dataBuffer.LinkQty = true;
			dataBuffer.LearningCurve.InitializeNew(ParentWorkspace.SystemSettings.LearningCurveType);
			SyncWithParent();
		}

		protected override void OnInitialized()
		{
			base.OnInitialized();

			// An unlinked spread gets the current total applied once loading completes.
			if (!LinkSpreadCore())
				ApplyTotalToSpread();
		}

		internal override void OnAttached()
		{
			AttachTaskResourceAssignment();
			base.OnAttached();
		}

		internal override void OnDetached()
		{
			DetachTaskResourceAssignment();
			base.OnDetached();
		}

		protected override void OnEditCommiting()
		{
			var spread = Spread;
			// Before commit, a defined unlinked spread is finalized: discrete methods drop
			// fiscal-year factors, continuous ones respread the total, then the spread is applied.
			if (!spread.IsUndefined() && !LinkSpreadCore())
			{
				if (spread.Method.IsDiscrete())
					spread.ClearFiscalYearFactorsCore();
				else
					spread.ApplyOwnersAmount();
				spread.ApplySpreadCore(false);
			}
			base.OnEditCommiting();
		}

		protected override void OnChanged()
		{
			OnChangedCore();
		}

		/// <summary>
		/// Drops the cached views. Outside an edit, a linked spread is discarded to be rebuilt from
		/// the parent, and an unlinked one is respread. With notifyParent false, only ItemChanged
		/// is raised on the collection instead of the base notification. The parent task's list is
		/// told last.
		/// </summary>
		private void OnChangedCore(bool notifyParent = true)
		{
			InvalidateResourceSpreads();

			if (!IsEditing())
			{
				if (LinkSpreadCore())
					dataBuffer.Spread = null;
				else
					ApplyTotalToSpread();
			}

			if (notifyParent)
				base.OnChanged();
			else
				parentCollection.RaiseOnChanged(CoreCollectionChangedEventArgs.ItemChanged(this));

			if (ParentTask != null)
				ParentTask.resourceAssignments.OnChanged(this);
		}

		#region Content Management

		protected override void UpdateContent(MaterialAssignmentAssociatedCostData source)
		{
			var buffer = dataBuffer;
			// Resource info is updated per the source's flags; the name, flags, amount and
			// learning curve only when the Master section is present.
			buffer.ResourceAssignmentInfo.UpdateContent(source.ResourceAssignmentInfo, source.DataFlags);

			// The link state is read before and after the master update, since the incoming flags
			// may switch it.
			var wasLinkSpread = LinkSpreadCore();

			if (source.GetDataFlags(CoreDataFlags.Master))
			{
				buffer.Name = source.Name;
				buffer.Flags = source.Flags;
				buffer.Amount = source.Amount;
				buffer.LearningCurve = source.LearningCurve;
			}
			var isLinkSpread = LinkSpreadCore();

			if (wasLinkSpread != isLinkSpread)
			{
				// Linked to unlinked: make sure a spread buffer exists for the import below.
				// Unlinked to linked: release the stored spread's curve reference.
				if (wasLinkSpread)
				{
					if (buffer.Spread == null)
						buffer.Spread = new SpreadBuffer(this);
				}
				else
				{
					buffer.SetReferenceField(ref buffer.Spread.Curve, null);
				}
			}

			// A linked cost takes no spread from the source; SyncWithParent then refreshes it from
			// the parent.
			if (!isLinkSpread)
				Spread.UpdateContent(source.Spread, source.DataFlags);

			SyncWithParent();
		}

		protected override void PushContent(MaterialAssignmentAssociatedCostData target)
		{
			if (target.dataFlags[CoreDataFlags.Master])
			{
				target.Name = dataBuffer.Name;
				target.Flags = dataBuffer.Flags;
				target.Amount = dataBuffer.Amount;
				target.LearningCurve = dataBuffer.LearningCurve;
			}
			dataBuffer.ResourceAssignmentInfo.PushContent(ref target.ResourceAssignmentInfo, target.DataFlags);

			// A linked cost exports no spread section, mirroring UpdateContent.
			if (!LinkSpreadCore())
				Spread.PushContent(ref target.Spread, target.DataFlags);
		}

		private static bool MasterDataEquals(MaterialAssignmentAssociatedCostDataBuffer x, MaterialAssignmentAssociatedCostDataBuffer y)
		{
			// Amount uses exact double equality, so any numeric change, however small, counts as a
			// master modification.
			return x.Name == y.Name &&
				x.Flags == y.Flags &&
				x.Amount == y.Amount &&
				x.ResourceAssignmentInfo.DataEquals(y.ResourceAssignmentInfo) &&
				LearningCurveAssignmentData.DataEquals(ref x.LearningCurve, ref y.LearningCurve);
		}

		protected override void UpdateModificationFlags()
		{
			var originalData = editContext.OriginalDataBuffer;

			editContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, originalData));
			editContext.SetModificationFlags(CoreDataFlags.ResourceFields, !dataBuffer.ResourceAssignmentInfo.ResourceFields.Equals(originalData.ResourceAssignmentInfo.ResourceFields));
			editContext.SetModificationFlags(CoreDataFlags.PrpResourceFields, !dataBuffer.ResourceAssignmentInfo.Fields.Equals(originalData.ResourceAssignmentInfo.Fields));

			// A change to LinkSpread marks all three spread sections modified. Otherwise they
			// count only while unlinked and different; a linked spread is never reported as
			// edited.
			var linkChanged = dataBuffer.LinkSpread != originalData.LinkSpread;
			editContext.SetModificationFlags(CoreDataFlags.SpreadInfo, linkChanged || (!dataBuffer.LinkSpread && !dataBuffer.Spread.MasterDataEquals(editContext.OriginalDataBuffer.Spread)));
			editContext.SetModificationFlags(CoreDataFlags.Distribution, linkChanged || (!dataBuffer.LinkSpread && !dataBuffer.Spread.DistributionDataEquals(originalData.Spread)));
			editContext.SetModificationFlags(CoreDataFlags.FYFactors, linkChanged || (!dataBuffer.LinkSpread && !dataBuffer.FYFactors.DataEquals(originalData.FYFactors)));
		}

		#endregion

		#region Rules

		private static Func<BOPropertyId, bool> ResourceDependency
		{
			// Makes the dependent rules rerun when the Task property changes, matching
			// IsResourceRequired.
			get { return propertyId => propertyId.IsAnyOf(PropertyIds.Task); }
		}

		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		/// <summary>
		/// Static and shared by every instance; rules carry no per-object state here.
		/// </summary>
		private static readonly BOValidationRule[] rules = new BOValidationRule[] 
		{
			new BORequiredPropertyRule(NameProperty.GetDescriptor()),
			new BOUniqueNameRule(NameProperty.GetDescriptor()),
			new BORequiredPropertyRule(ResourceAssignmentInfo.ResourceProperty.GetDescriptor()) { AdditionalDependency = ResourceDependency },
			new BOPeriodRule(SpreadInfo.StartDateProperty.GetDescriptor(), SpreadInfo.EndDateProperty.GetDescriptor()),
			new BOProposalResourceRule(ResourceAssignmentInfo.ResourceProperty.GetDescriptor(), ResourceAssignmentInfo.RateBandProperty.GetDescriptor(), true),
			new ResourceAssignmentInfo.ResourceInfoMapRule()
			{
				AdditionalDependency = ResourceDependency
			},
			new BOProposalRateBandRule(ResourceAssignmentInfo.RateBandProperty.GetDescriptor()),
			new BOProposalBurdenPoolRule(ResourceAssignmentInfo.BurdenPoolProperty.GetDescriptor()),
			new BOFiscalYearFactorPeriodRule(),
			new BOFiscalYearFactorSumRule(),
			new DiscreteSpreadTotalAmountRule(),
			new MaterialAssociatedCost.RefValueRule(AmountProperty.GetDescriptor())
		};

		#endregion

		#region Public properties

		#region MaterialAssignment

		public Task Task
		{
			get
			{
				// Public entry point opens a synchronization scope around the same read that
				// internal code makes through ParentTask.
				using (var scope = (Workspace.SynchronizationScope)OpenAccessibleScope()) return ParentTask;
			}
		}

		#endregion

		#region IAssociatedCost

		public string Name
		{
			get { return NameProperty.GetDescriptor().GetValue(this); }
			set { NameProperty.GetDescriptor().SetValue(this, value); }
		}

		public ResourceAssignmentInfo ResourceAssignmentInfo
		{
			// A new adapter on each access; it holds no data, so discarding it loses nothing.
			get { return new CoreResourceAssignmentInfo(this); }
		}

		public double Amount
		{
			get { return AmountProperty.GetDescriptor().GetValue(this); }
			set { AmountProperty.GetDescriptor().SetValue(this, value); }
		}

		public bool LinkQty
		{
			get { return LinkQtyProperty.GetDescriptor().GetValue(this); }
			set { LinkQtyProperty.GetDescriptor().SetValue(this, value); }
		}

		public bool LinkSpread
		{
			get { return LinkSpreadProperty.GetDescriptor().GetValue(this); }
			set { LinkSpreadProperty.GetDescriptor().SetValue(this, value); }
		}

		public bool Protected
		{
			get { return ProtectedProperty.GetDescriptor().GetValue(this); }
			set { ProtectedProperty.GetDescriptor().SetValue(this, value); }
		}

		public double TotalAmount
		{
			get { using (var scope = (Workspace.SynchronizationScope)OpenAccessibleScope()) return GetTotalAmount(); }
		}

		public RateType RateType
		{
			get { using (var scope = (Workspace.SynchronizationScope)OpenAccessibleScope()) return InternalRateType; }
		}

		internal RateType InternalRateType
		{
			// Chosen by the parent proposal from the current resource and rate band in the buffer.
			get { return ParentProposal.GetRateType(dataBuffer.ResourceAssignmentInfo.Resource, dataBuffer.ResourceAssignmentInfo.RateBand); }
		}

		#endregion

		#region ITimescaledConstrainingPeriodProvider

		public IPeriodProvider ConstrainingPeriodSource
		{
			get { return Parent.ConstrainingPeriodSource; }
		}

		public TimePeriod ConstrainingPeriod
		{
			get { return Parent.ConstrainingPeriod; }
		}

		public TimePeriod TimescaledConstrainingPeriod
		{
			get { return Parent.TimescaledConstrainingPeriod; }
		}

		#endregion

		#region ISpreadContainer

		public SpreadInfo Spread
		{
			// A new main-spread view on each access; its state lives in dataBuffer and the owner's
			// fields.
			get { return new SpreadInfo(this); }
		}

		General.SpreadInfo ISpreadContainer.Spread
		{
			get { return Spread; }
		}

		#endregion

		#endregion

		#region Public methods

		#region ICopyable

		public void InitializeFrom(MaterialAssociatedCost source)
		{
			using (var scope = this.OpenSynchronizationScope())
			{
				// Checks edit mode before the null check, so a call outside an edit fails first.
				EnsureIsEditing();

				if (source == null)
					throw new ArgumentNullException(nameof(source));

				CoreInitializeFrom(source);
			}
		}

		#endregion

		#endregion

		#region Private methods

		#region MaterialAssignment

		internal void OnParentChanged()
		{
			// Resync first so OnChangedCore respreads against the parent's new spread and
			// quantity.
			SyncWithParent();
			OnChangedCore(false);
		}

		private void SyncWithParent()
		{
			var linkSpread = LinkSpreadCore();
			var linkQty = LinkQtyCore();
			// Nothing to sync when neither link is set. The spread sync runs first because it
			// clears the stored spread, which the quantity sync must then leave alone.
			if (!linkSpread && !linkQty)
				return;
			SyncWithParentSpread(linkSpread);
			SyncWithParentQty(linkSpread, linkQty);
		}

		private void SyncWithParentQty(bool linkSpread, bool linkQty)
		{
			if (linkQty)
			{
				// Example: parent quantity 10 and amount 3 give GetTotalAmount 30.
				parentTotMfgStartQty = Parent.TotalMfgStartQty;
				// A linked spread is rebuilt from parentSpreadBuffer with the new total when next
				// read, so only an unlinked spread is respread here.
				if (!linkSpread)
					Spread.ApplyOwnersAmount();
			}
		}

		private void SyncWithParentSpread(bool linkSpread)
		{
			if (linkSpread)
			{
				// Takes copies of the parent's spread and fiscal-year factors; the null spread is
				// calculated from the copy on the next read.
				parentSpreadBuffer = Parent.DirectSpread.GetBuffer().Clone();
				dataBuffer.FYFactors = Parent.DataBuffer.FYFactors.Clone();
				dataBuffer.Spread = null;
			}
		}

		#endregion

		#region IFlexShiftTarget

		void IFlexShiftTarget.FlexShift(FlexShiftOperation operation)
		{
			// A linked spread just takes a fresh copy of the parent's spread.
			if (LinkSpreadCore())
			{
				SyncWithParentSpread(true);
				return;
			}
			var spread = Spread;
			spread.FlexShift(operation);

			// With LinkQty, the quantity-driven total is respread over the shifted periods;
			// otherwise the amount is taken from the shifted spread's total so both agree.
			if (LinkQtyCore())
				spread.ApplyOwnersAmount();
			else
				dataBuffer.Amount = spread.TotalAmount;
		}

		#endregion

		#region Amount

		private bool LinkSpreadCore()
		{
			return dataBuffer.LinkSpread;
		}

		private bool LinkQtyCore()
		{
			return dataBuffer.LinkQty;
		}

		private int GetPrecision()
		{
			return ParentWorkspace.SystemSettings.AssociatedCostPrecision;
		}

		private double GetTotalAmount()
		{
			// Example: LinkQty set, parent quantity 10, amount 3 gives 30; without LinkQty, 3.
			var result = LinkQtyCore() ? parentTotMfgStartQty * dataBuffer.Amount : dataBuffer.Amount;

			// A learning curve applies only when its type isn't None and LinkQty is set, so an
			// unlinked quantity never goes through the curve.
			if (dataBuffer.LearningCurve.Definition.CurveType == LearningCurveType.None || !IsLearningCurveDefined())
				return result;

			return LearningCurveAssignment.GetTotalAmount(
				dataBuffer.LearningCurve.Definition.CurveType,
				dataBuffer.LearningCurve.Definition.Slope,
				dataBuffer.LearningCurve.Definition.StartRefUnit,
				dataBuffer.LearningCurve.Definition.EndRefUnit,
				dataBuffer.LearningCurve.StartingUnit,
				dataBuffer.Amount,
				parentTotMfgStartQty);
		}

		#endregion

		#region MaterialAssignment

		internal void OnParentTaskChanging()
		{
			// Does nothing while the parent has no task in its buffer.
			if (Parent.DataBuffer.Task == null)
				return;

			var parentEditContext = Parent.EditContext;

			// Edits in the parent's edit context so this change commits or rolls back with the
			// parent; any failure cancels the edit and rethrows.
			BeginEdit(parentEditContext);

			try
			{
				this.InvalidateRules(PropertyIds.Task);

				if (!dataBuffer.LinkSpread)
				{
					// An unlinked cost takes the parent's current spread and fiscal-year factors,
					// then respreads its own total over them.
					var spread = Spread;
					spread.Copy(Parent.DirectSpread.GetBuffer(), dataBuffer.Spread);

					dataBuffer.FYFactors = Parent.DataBuffer.FYFactors.Clone();

					spread.ApplyOwnersAmount();
				}

				EndEdit(parentEditContext);
			}
			catch
			{
				CancelEdit(parentEditContext);
				throw;
			}
		}
		#endregion

		#region Amount

		private void SetAmount(double amount)
		{
			// The amount is written first because RecalcSpread reads the total from the buffer.
			dataBuffer.Amount = amount;
			RecalcSpread();
		}

		private void RecalcSpread()
		{
			if (LinkSpreadCore())
				dataBuffer.Spread = null;
			else
				ApplyTotalToSpread();
		}

		private void ApplyTotalToSpread()
		{
			// Needs a stored spread buffer; each caller reaches this only while LinkSpread is
			// false.
			dataBuffer.Spread.Precision = GetPrecision();
			Spread.ApplyOwnersAmount();
		}

		#endregion

		#region LinkQty

		private void OnLinkQtyPropertyChanged()
		{
			// Recaches the parent quantity when LinkQty is now set, then recomputes; when cleared,
			// the stale cache stays but GetTotalAmount stops using it.
			SyncWithParentQty(LinkSpreadCore(), LinkQtyCore());
			RecalcSpread();
		}

		#endregion

		#region LinkSpread

		private void OnLinkSpreadPropertyChanged()
		{
			// Linking: reset and discard the stored spread, copy the parent's spread and
			// fiscal-year factors, and revalidate all rules.
			if (LinkSpreadCore())
			{
				var oldCurve = dataBuffer.Spread.Curve;
				dataBuffer.SetReferenceField(ref oldCurve, null);
				Spread.Reset(dataBuffer.Spread);
				dataBuffer.Spread = null;
				SyncWithParentSpread(true);
				ValidationManager.Invalidate();
			}
			else
			{
				// Unlinking: start from a clone of the last parent spread copy, pass its curve to
				// SetReferenceField, then spread the current total over it.
				Curve newCurve = null;
				dataBuffer.SetReferenceField(ref newCurve, (dataBuffer.Spread = parentSpreadBuffer.Clone()).Curve);
				RecalcSpread();
			}
		}

		#endregion

		#region CopyMaster

		internal void CoreInitializeFrom(MaterialAssociatedCost source)
		{
			// Copies name, resource with its fields, amount, flags and learning curve definition
			// from a material associated cost, reruns all rules, then syncs with the parent using
			// the copied link flags.
			var sourceDataBuffer = source.DataBuffer;
			dataBuffer.Name = sourceDataBuffer.Name;
			ResourceAssignmentInfo.SetResource(sourceDataBuffer.Resource.Source);
			sourceDataBuffer.Resource.Fields.CopyTo(dataBuffer.ResourceAssignmentInfo.ResourceFields);

			dataBuffer.Amount = sourceDataBuffer.Amount;
			dataBuffer.Flags = sourceDataBuffer.Flags;
			dataBuffer.LearningCurve.Definition = sourceDataBuffer.LearningCurve;
			this.InvalidateRules();

			SyncWithParent();
		}

		#endregion

		#endregion

		#region IResourceAssignment

		string IResourceAssignmentProvider.Title
		{
			get { return Name; }
		}

		void ICoreResourceAssignment.OnCostInfoChanged(CostInfoChangeContext changeContext)
		{
			// When the update reports a change, the parent collection is queued for refresh; with
			// LinkQty set, the parent's extended list price is notified too.
			if (changeContext.Update(this))
			{
				changeContext.RefreshSet.Put(parentCollection);

				if (dataBuffer.LinkQty)
					Parent.OnExtendedListPriceChanged(changeContext);
			}
		}

		IResourceAssignmentSource IResourceAssignment.Source
		{
			get { return Parent; }
		}

		IResourceAssignmentProvider IResourceAssignment.Provider
		{
			get { return this; }
		}

		ResourceAssignmentInfo IResourceAssignment.Info
		{
			get { return ResourceAssignmentInfo; }
		}

		ResourceSpreadInfo IResourceAssignment.Spread
		{
			get { return UnitsSpread; }
		}

		ResourceSpreadInfo IResourceAssignment.EquivalentHeadsSpread
		{
			// Derived from the units view, each cached in its own owner field.
			get { return new SpreadInfo(this, ResourceAmountType.EquivalentHeads); }
		}

		private ResourceSpreadInfo UnitsSpread
		{
			get { return new SpreadInfo(this, ResourceAmountType.Units); }
		}

		internal void InvalidateResourceSpreads()
		{
			unitSpreadBuffer = null;
			headSpreadBuffer = null;
		}

		#endregion

		#region ILearningCurveContainer

		public General.LearningCurveAssignment LearningCurve
		{
			get { return new LearningCurveAssignment(this); }
		}

		General.LearningCurveAssignment ILearningCurveAssignmentContainer.LearningCurve { get { return LearningCurve; } }

		LearningCurveDefinition ILearningCurveDefinitionContainer.LearningCurve { get { return LearningCurve; } }

		private bool IsLearningCurveDefined()
		{
			// A learning curve counts as defined exactly when LinkQty is set.
			return LinkQtyCore();
		}

		#endregion

		#region Copy Methods

		public void CopyTo(MaterialAssignmentAssociatedCost target)
		{
			this.DoCopyTo(target, CopyOptions.Default);
		}

		public void CopyTo(MaterialAssignmentAssociatedCost target, CopyOptions options)
		{
			this.DoCopyTo(target, options);
		}

		#region ICopyProcessor

		void ICopyProcessor<MaterialAssignmentAssociatedCost, CopyOptions>.CopyTo(MaterialAssignmentAssociatedCost target, CopyOptions options)
		{
			// Skipped entirely unless content copying is requested.
			if (!options.Content)
				return;

			var op = target.editContext.GetService<TaskCopyOperation>();
			var isSameContext = CopyUtils.EnsureCorrectContext(op, this, target);

			// When both sides have tasks and the source spread is stored, the source spread's
			// period must fit the target task's period.
			if (ParentTask != null && target.ParentTask != null && !LinkSpreadCore())
				TaskCopyOperation.EnsureCompatiblePeriods(target.ParentTask.Period, Spread.GetEffectivePeriodInternal(), target);

			var content = ExportContent();

			// Across contexts, info properties are mapped and identity fields cleared before
			// import; proposal fields are set on the target after import.
			if (!isSameContext)
			{
				op.TrySetInfoProperties(ResourceAssignmentInfo, target.ResourceAssignmentInfo, true);
				content.ResourceAssignmentInfo.Identity.Fields.Data.Items.Clear();
			}

			if (CopyUtils.SubtractiveMerge(op))
			{
				// Example: an unlinked amount of 5 is imported as -5. A LinkQty amount keeps its
				// sign, while the spread is negated either way.
				if (!content.Flags.LinkQty())
					content.Amount = -content.Amount;
				TaskCopyOperation.Negate(ref content.Spread);
			}
			target.ImportContent(content);

			if (!isSameContext)
				op.SetProposalFields(ResourceAssignmentInfo, target.ResourceAssignmentInfo);
		}

		#endregion

		#endregion

		#endregion

		#region IProposalCurrencyChangeTarget

		bool IProposalCurrencyChangeTarget.NeedsChange()
		{
			// Needs a change only with no own currency, a cost rate type and a non-zero amount.
			return dataBuffer.ResourceAssignmentInfo.Currency == null && InternalRateType == RateType.Cost && dataBuffer.Amount != 0;
		}

		void IProposalCurrencyChangeTarget.Change(ProposalCurrencyChangeOperation operation)
		{
			// Example: amount 12.345, exchange rate 2, precision 2 gives 24.69; SetAmount then
			// respreads it.
			SetAmount(PPMath.Round(dataBuffer.Amount * operation.GetExchangeRate(), this.GetWorkspace().SystemSettings.AssociatedCostPrecision));
		}

		#endregion

		#region ILibraryReferenceContainer Members

		void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
		{
			// Resolves library references held by both the resource assignment info and the
			// spread.
			this.ResourceAssignmentInfo.ResolveReferences(resolver);
			this.Spread.ResolveReferences(resolver);
		}

		#endregion
	}
}
