/*
 * Models one resource's share of a resource set assignment on a task. Its assignment details,
 * factor and learning curve live in a data buffer. Its units and equivalent-heads spreads are
 * derived from the parent's spread, scaled by an effective factor, and cached in two fields. Those
 * caches are cleared whenever the factor, the learning curve or the parent changes. The nested
 * AssignmentInfo, SpreadInfo and LearningCurveAssignment classes are views that read and write the
 * owner's buffer directly. Attach, detach and change events are also mirrored into the parent
 * task's resource assignment collection.
 */
using System;
using System.Diagnostics;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EditContexts;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Replication;
using ResourceSetAssignment = VALNOTEC.ProPricer.Model.ResourceSetAssignment;

namespace VALNOTEC.ProPricer.Model
{
	/// <summary>
	/// Most members of the many interfaces here forward to the parent resource set assignment, such
	/// as task, constraining period, title and source, or to views created over this object's
	/// buffer.
	/// </summary>
	[BODescriptorType(typeof(Descriptor))]
	public sealed class ResourceSetAssignmentResource : ChildEntity<
		ResourceSetAssignment,
		ResourceSetAssignmentResourceCollection,
		ResourceSetAssignmentResource,
		ResourceSetAssignmentResourceData,
		ResourceSetAssignmentResourceDataBuffer,
		BOEditContext<ResourceSetAssignmentResourceDataBuffer>>.BMObject, ISpreadContainer, IResourceAssignmentInfoContainer,
		IResourceAssignmentProvider, ICoreResourceAssignment, IResourceAssignment, ITaskInfoProvider, ILibraryReferenceContainer,
		IAlgorithmChangeHandler, Data.INameProvider, ILearningCurveAssignmentContainer, ILearningCurveDefinitionContainer
	{
		/// <summary>
		/// Cached units spread built by SpreadInfo.CalculateCore; InvalidateSpread sets it back to
		/// null.
		/// </summary>
		private SpreadBuffer unitSpread;
		/// <summary>
		/// Cached equivalent-heads spread, built from the units spread, so it is always cleared
		/// together with unitSpread.
		/// </summary>
		private SpreadBuffer headSpread;

		#region Initialization

		/// <summary>
		/// Private, so the class cannot be constructed directly from outside itself.
		/// </summary>
		private ResourceSetAssignmentResource() { }

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();
			// Seeds buffer defaults, including the learning curve, from the workspace's
			// system-wide learning curve type once base initialization has run.
			dataBuffer.InitializeDefaults(ParentWorkspace.SystemSettings.LearningCurveType);
		}

		#endregion

		#region Shared Methods

		/// <summary>
		/// Loading, saving and comparing data are all delegated to the data buffer.
		/// </summary>
		protected override void UpdateContent(ResourceSetAssignmentResourceData source)
		{
			dataBuffer.UpdateContent(source);
		}

		protected override void PushContent(ref ResourceSetAssignmentResourceData target)
		{
			dataBuffer.PushContent(ref target);
		}

		protected override bool DataEquals(ResourceSetAssignmentResourceDataBuffer x, ResourceSetAssignmentResourceDataBuffer y)
		{
			return x.DataEquals(y);
		}

		internal override void OnAttached()
		{
			// Registers this resource in the parent task's resourceAssignments collection, so the
			// task sees it alongside its other assignments; detach and change mirror this below.
			ParentTask.resourceAssignments.Attach(this, false);
			base.OnAttached();
		}

		internal override void OnDetached()
		{
			ParentTask.resourceAssignments.Detach(this, false);
			base.OnDetached();
		}

		protected override void OnChanged()
		{
			ParentTask.resourceAssignments.OnChanged(this, false);
			base.OnChanged();
		}

		protected override BOValidationRule[] GetValidationRules()
		{
			return Rules.GetRules();
		}

		#endregion

		#region Instance Methods

		internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
		{
			// Linear scan of the sibling items; this is O(n) per validated item.
			foreach (var otherResource in parentCollection.items)
			{
				// Compared by reference, so an item never clashes with itself. Two distinct items
				// with equal identities both fail when each one is validated.
				if (object.ReferenceEquals(otherResource, this))
					continue;  // skip self
				// Identities are compared with currency compared by actual value; the first match
				// reports the error on this object and stops.
				if (otherResource.dataBuffer.AssignmentInfo.Identity.Equals(dataBuffer.AssignmentInfo.Identity, CurrencyComparison.ActualValue))
				{
					sender.SetErrorInfo(this, ref errorInfo);
					return false;
				}
			}
			return true;
		}


		#endregion

		#region Public Interface

		public Task ParentTask { get { return Parent.ParentTask; } }


		public IPeriodProvider ConstrainingPeriodSource { get { return Parent.ConstrainingPeriodSource; } }

		public TimePeriod ConstrainingPeriod { get { return Parent.ConstrainingPeriod; } }
		public TimePeriod TimescaledConstrainingPeriod { get { return Parent.TimescaledConstrainingPeriod; } }

		public double Factor
		{
			// Goes through the shared descriptor rather than the buffer, so setting the value also
			// runs CoreSetValue, which invalidates the cached spreads.
			get { return Properties.FactorProperty.GetDescriptor().GetValue(this); }
			set { Properties.FactorProperty.GetDescriptor().SetValue(this, value); }
		}

		public ResourceAssignmentInfo Info
		{
			// Each call creates a new AssignmentInfo view; it holds only the owner and reads and
			// writes the buffer live.
			get { return new AssignmentInfo(this); }
		}

		public RateType RateType
		{
			get
			{
				// The public getter opens a synchronization scope and checks accessibility;
				// InternalRateType skips both for callers such as SpreadInfo.GetRateType.
				using (this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();
					return InternalRateType;
				}
			}
		}
		/// <summary>
		/// Looked up on the proposal from the assigned resource and rate band.
		/// </summary>
		internal RateType InternalRateType { get { return ParentProposal.GetRateType(dataBuffer.AssignmentInfo.Resource, dataBuffer.AssignmentInfo.RateBand); } }

		/// <summary>
		/// The public spread is the units spread; the heads spread is reachable only through
		/// IResourceAssignment.
		/// </summary>
		public General.SpreadInfo Spread { get { return UnitsSpread; } }

		private ResourceSpreadInfo UnitsSpread { get { return new SpreadInfo(this, ResourceAmountType.Units); } }
		private ResourceSpreadInfo EquivalentHeadsSpread { get { return new SpreadInfo(this, ResourceAmountType.EquivalentHeads); } }

		public double GetEffectiveFactor()
		{
			// Uses the parent's current spread; see SpreadInfo.GetEffectiveFactor for how the
			// factor is derived.
			return SpreadInfo.GetEffectiveFactor(this, Parent.Spread);
		}

		internal void InvalidateSpread()
		{
			unitSpread = null;
			headSpread = null;
		}

		internal void OnParentChanged()
		{
			// Cached spreads depend on the parent's spread, so they are dropped before the change
			// notification is raised and propagated to the parent task.
			InvalidateSpread();
			OnChanged();
		}


		public General.LearningCurveAssignment LearningCurve
		{
			// Returns a new view each call, backed by the buffer's learning curve data.
			get { return new LearningCurveAssignment(this); }
		}
		LearningCurveDefinition ILearningCurveDefinitionContainer.LearningCurve { get { return LearningCurve; } }
		#endregion

		#region IResourceAssignmentProvider interface
		/// <summary>
		/// The provider title is the name of the parent's resource set, not this resource's name.
		/// </summary>
		string IResourceAssignmentProvider.Title { get { return Parent.ResourceSet.Name; } }

		public ResourceAssignmentInfo ResourceAssignmentInfo { get { return Info; } }
		IResourceAssignmentProvider IResourceAssignment.Provider { get { return this; } }
		ResourceSpreadInfo IResourceAssignment.Spread { get { return UnitsSpread; } }
		ResourceSpreadInfo IResourceAssignment.EquivalentHeadsSpread { get { return EquivalentHeadsSpread; } }
		public Task Task { get { return Parent.ParentTask; } }
		IResourceAssignmentSource IResourceAssignment.Source { get { return Parent; } }

		#endregion



		#region ICoreResourceAssignment

		void ICoreResourceAssignment.OnCostInfoChanged(CostInfoChangeContext changeContext)
		{
			// Only when Update reports that this assignment changed is the parent collection
			// queued for refresh.
			if (changeContext.Update(this))
				changeContext.RefreshSet.Put(parentCollection);
		}


		#endregion

		#region ILibraryReferenceContainer

		void ILibraryReferenceContainer.ResolveReferences(ProposalLibraryReferenceResolver resolver)
		{
			// Resolves through a fresh AssignmentInfo view, so any resolved values are written
			// back into this object's buffer.
			ResourceAssignmentInfo.ResolveReferences(resolver);
		}

		#endregion

		#region IAlgorithmChangeHandler

		void IAlgorithmChangeHandler.OnAlgorithmChanged(AlgorithmChangedContext context)
		{
			// Taken by ref so the remapped value is written into the buffer's identity, not into a
			// local copy.
			ref var identity = ref dataBuffer.AssignmentInfo.Identity;
			var id = identity.RateModifier;
			if (id != null)
			{
				// Example: a stored modifier 3 that the new algorithm places at position 5 becomes
				// 5, and this object is reported as changed. An unchanged position or a null
				// modifier leaves the object untouched.
				var pos = context.Info.GetNewElementPosition(id.Value);
				if (pos != id.Value)
				{
					identity.RateModifier = (short)pos;
					context.AddChangedObject(this);
				}
			}
		}


		#endregion

		/// <summary>
		/// Falls back to the helper's default when the resource has no usable name.
		/// </summary>
		string Data.INameProvider.Name { get { return Info.Resource.GetNameOrDefault(); } }

		#region AssignmentInfo class

		/// <summary>
		/// Maps every get and set of the base assignment info onto the owner's buffer; it holds no
		/// values itself.
		/// </summary>
		private sealed class AssignmentInfo : ResourceAssignmentInfo
		{
			public AssignmentInfo(ResourceSetAssignmentResource owner)
				: base(owner) { }

			public new ResourceSetAssignmentResource Owner
			{
				[DebuggerHidden]
				get { return (ResourceSetAssignmentResource) this.owner; }
			}

			[DebuggerHidden]
			internal override IBaseResource GetResourceCore()
			{
				return Owner.dataBuffer.AssignmentInfo.Resource;
			}

			[DebuggerHidden]
			internal override BurdenPool GetBurdenPoolCore()
			{
				return Owner.dataBuffer.AssignmentInfo.BurdenPool;
			}

			[DebuggerHidden]
			internal override double? GetFeeCore()
			{
				return Owner.dataBuffer.AssignmentInfo.Fee;
			}

			[DebuggerHidden]
			internal override RateBand GetRateBandCore()
			{
				return Owner.dataBuffer.AssignmentInfo.RateBand;
			}

			[DebuggerHidden]
			internal override IResourceFieldStandardValue GetResourceFieldCore(int fieldIndex)
			{
				return Owner.dataBuffer.AssignmentInfo.ResourceFields.GetValue(fieldIndex);
			}

			[DebuggerHidden]
			internal override IResourceFieldStandardValue GetFieldCore(int fieldIndex)
			{
				return Owner.dataBuffer.AssignmentInfo.Fields.GetValue(fieldIndex);
			}

			[DebuggerHidden]
			internal override AccountingCalendar GetCalendarCore()
			{
				return Owner.dataBuffer.AssignmentInfo.Calendar;
			}

			[DebuggerHidden]
			internal override Currency GetCurrencyCore()
			{
				return Owner.dataBuffer.AssignmentInfo.Currency;
			}

			[DebuggerHidden]
			internal override void SetResourceCore(IBaseResource value)
			{
				Owner.dataBuffer.AssignmentInfo.Resource = value;
			}

			[DebuggerHidden]
			internal override void SetBurdenPoolCore(BurdenPool value)
			{
				Owner.dataBuffer.AssignmentInfo.BurdenPool = value;
			}

			[DebuggerHidden]
			internal override void SetFeeCore(double? value)
			{
				Owner.dataBuffer.AssignmentInfo.Fee = value;
			}

			[DebuggerHidden]
			internal override void SetRateBandCore(RateBand value)
			{
				Owner.dataBuffer.AssignmentInfo.RateBand = value;
			}

			[DebuggerHidden]
			internal override void SetCalendarCore(AccountingCalendar value)
			{
				Owner.dataBuffer.AssignmentInfo.Calendar = value;
			}

			[DebuggerHidden]
			internal override void SetResourceFieldCore(int fieldIndex, IResourceFieldStandardValue value)
			{
				Owner.dataBuffer.AssignmentInfo.ResourceFields.SetValue(fieldIndex, value);
			}

			[DebuggerHidden]
			internal override void SetFieldCore(int fieldIndex, IResourceFieldStandardValue value)
			{
				Owner.dataBuffer.AssignmentInfo.Fields.SetValue(fieldIndex, value);
			}

			protected override void ApplyResourceFieldDefaults(IResourceFieldDefaultValueProvider provider, Func<IResourceFieldDefinition, bool> filter)
			{
				Owner.dataBuffer.AssignmentInfo.ResourceFields.InitializeDefaults(provider, filter);
			}

			[DebuggerHidden]
			internal override void SetCurrencyCore(Currency value)
			{
				Owner.dataBuffer.AssignmentInfo.Currency = value;
			}

			[DebuggerHidden]
			internal override bool IsWorkScheduleSupported()
			{
				// Support for work schedules comes from a static DataModel flag, not from the
				// owner.
				return DataModel.SupportsWorkSchedule;
			}

			[DebuggerHidden]
			internal override void SetWorkSchedule(WorkSchedule value)
			{
				Owner.dataBuffer.AssignmentInfo.WorkSchedule = value;
			}

			[DebuggerHidden]
			internal override VALNOTEC.ProPricer.Model.WorkSchedule GetWorkSchedule()
			{
				return Owner.dataBuffer.AssignmentInfo.WorkSchedule;
			}

			[DebuggerHidden]
			internal override short? GetRateModifier()
			{
				return Owner.dataBuffer.AssignmentInfo.RateModifier;
			}

			/// <summary>
			/// Writes into Identity, the value that the unique-key rule compares and
			/// OnAlgorithmChanged remaps.
			/// </summary>
			[DebuggerHidden]
			internal override void SetRateModifier(short? value)
			{
				Owner.dataBuffer.AssignmentInfo.Identity.RateModifier = value;
			}
		}
		#endregion

		#region BODescriptor
		public sealed class Descriptor : BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				IBOPropertyDescriptor result;

				// Lookup order is assignment-info properties, then Factor, then spread, then
				// learning curve, then the base descriptor; the first match wins.
				if ((result = ResourceAssignmentInfo.TryGetDescriptor(propertyId)) != null)
					return result;

				if (propertyId == PropertyIds.Factor)
					return Properties.FactorProperty.GetDescriptor();

				if ((result = SpreadInfo.TryGetDescriptor(propertyId)) != null)
					return result;

				if ((result = LearningCurveAssignment.TryGetDescriptor(propertyId)) != null)
					return result;

				return base.GetPropertyDescriptor(propertyId);
			}
		}
		#endregion

		#region Rules
		public abstract class Rules
		{
			internal static BOValidationRule[] GetRules() { return rules; }

			protected Rules() { }

			/// <summary>
			/// Built once and returned as the same array to every instance. The rate modifier rule
			/// is checked against the work schedule property.
			/// </summary>
			private static readonly BOValidationRule[] rules =
			{
				new BORequiredPropertyRule(
					ResourceAssignmentInfo.ResourceProperty.GetDescriptor()),
				new ResourceAssignmentInfo.UniqueKeyRule(),
				new BOPeriodRule(
					SpreadInfo.StartDateProperty.GetDescriptor(),
					SpreadInfo.EndDateProperty.GetDescriptor()),
				new BOProposalResourceRule(
					ResourceAssignmentInfo.ResourceProperty.GetDescriptor(),
					ResourceAssignmentInfo.RateBandProperty.GetDescriptor(),
					true),
				new ResourceAssignmentInfo.ResourceInfoMapRule(),
				new BOProposalRateBandRule(
					ResourceAssignmentInfo.RateBandProperty.GetDescriptor()),
				new BOProposalBurdenPoolRule(
					ResourceAssignmentInfo.BurdenPoolProperty.GetDescriptor()),
				new BOProposalWorkScheduleRule(
					ResourceAssignmentInfo.WorkScheduleProperty.GetDescriptor()),
				new BOProposalRateModifierRule(
					ResourceAssignmentInfo.WorkScheduleProperty.GetDescriptor(),
					ResourceAssignmentInfo.RateModifierProperty.GetDescriptor())
			};
		}
		#endregion

		#region Properties

		public abstract new class Properties : BusinessObject.Properties
		{
			protected Properties() { }
			#region FactorProperty class
			public sealed class FactorProperty : BOResourceSetFactorPropertyDescriptor<ResourceSetAssignmentResource>
			{
				/// <summary>
				/// One shared descriptor instance serves all resources; the private constructor
				/// keeps it that way.
				/// </summary>
				private static readonly FactorProperty sharedDescriptor = new FactorProperty();

				public static FactorProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private FactorProperty()
					: base(null) { }

				protected override BOPropertyValue<double> CoreGetValue(ResourceSetAssignmentResource component)
				{
					return component.dataBuffer.Factor;
				}

				protected override void CoreSetValue(ResourceSetAssignmentResource component, BOPropertyValue<double> value)
				{
					// The effective factor scales the parent spread, so a new factor makes both
					// cached spreads stale.
					component.dataBuffer.Factor = value.Value;
					component.InvalidateSpread();
				}
			}
			#endregion
		}
		#endregion

		#region SpreadInfo class

		/// <summary>
		/// Spread view whose buffers are calculated rather than stored. The amount type chooses
		/// between units and equivalent heads.
		/// </summary>
		internal class SpreadInfo : ResourceSpreadInfo
		{
			internal SpreadInfo(ResourceSetAssignmentResource owner, ResourceAmountType spreadType)
				: base(owner, spreadType) { }

			public new ResourceSetAssignmentResource Owner
			{
				[DebuggerHidden]
				get { return (ResourceSetAssignmentResource) owner; }
			}

			protected override RateType GetRateType()
			{
				return Owner.InternalRateType;
			}

			/// <summary>
			/// Throws for both get and set, so no spread edit context can be opened on this
			/// computed spread.
			/// </summary>
			internal override SpreadEditContext EditContext
			{
				[DebuggerHidden]
				get { throw new NotSupportedException(); }
				[DebuggerHidden]
				set { throw new NotSupportedException(); }
			}

			internal override SpreadBuffer Original
			{
				[DebuggerHidden]
				get { return (amountType == ResourceAmountType.Units) ? Owner.unitSpread : Owner.headSpread; }
			}

			protected override bool IsCalculable() { return true; }

			protected override void CalculateCore()
			{
				ResourceSetAssignmentResource owner = Owner;
				if (amountType == ResourceAmountType.Units)
				{
					// Units are the parent's spread scaled by the effective factor.
					var parentSpread = owner.Parent.Spread;
					owner.unitSpread = CreateUnitsBuffer(parentSpread, new FactorsCache(GetEffectiveFactor(owner, parentSpread)));
				}
				else
				{
					// Heads are derived from this object's units spread and assignment info rather
					// than from the parent.
					owner.headSpread = CreateHeadsBuffer(owner.UnitsSpread, owner.Info, true);
				}
			}

			internal static double GetEffectiveFactor(ResourceSetAssignmentResource owner, General.SpreadInfo parentSpread)
			{
				// Without a defined learning curve, the stored factor is returned unchanged.
				var factor = owner.dataBuffer.Factor;
				if (owner.LearningCurve.IsDefined())
				{
					double bufferTotalAmount = parentSpread.GetBufferTotalAmount();
					// A zero parent total forces the factor to 0 and avoids dividing by zero
					// below.
					if (bufferTotalAmount == 0d)
					{
						factor = 0d;
					}
					else
					{
						var lcdata = owner.dataBuffer.LearningCurve;
						var lcDef = lcdata.Definition;
						// Turns the learning-curve total into a ratio of the parent total.
						// Example: with a parent total of 100 and a curve total of 80 the factor
						// becomes 0.8, and each parent amount is scaled by it.
						factor = General.LearningCurveAssignment.GetTotalAmount(lcDef.CurveType, lcDef.Slope, lcDef.StartRefUnit, lcDef.EndRefUnit, lcdata.StartingUnit, factor, bufferTotalAmount) / bufferTotalAmount;
					}
				}
				return factor;
			}

			protected override void InvalidateCalculation()
			{
				// Any invalidation drops both the units and the heads caches.
				Owner.InvalidateSpread();
			}
		}
		#endregion
		
		#region LearningCurveAssignment class

		/// <summary>
		/// Learning curve view whose getters and setters reach straight into the owner buffer's
		/// curve definition and starting unit.
		/// </summary>
		internal sealed class LearningCurveAssignment : General.LearningCurveAssignment
		{
			private ResourceSetAssignmentResource owner;

			internal LearningCurveAssignment(ResourceSetAssignmentResource owner) { this.owner = owner; }

			protected override CoreObject GetOwner() { return owner; }

			internal override LearningCurveDefinitionData GetData() { return owner.dataBuffer.LearningCurve.Definition; }

			internal override void SetDataCore(LearningCurveDefinitionData value) { owner.dataBuffer.LearningCurve.Definition = value; }

			internal override LearningCurveType GetCurveType() { return owner.dataBuffer.LearningCurve.Definition.CurveType; }

			protected override void SetCurveTypeCore(LearningCurveType value) { owner.dataBuffer.LearningCurve.Definition.CurveType = value; }

			internal override double GetSlope() { return owner.dataBuffer.LearningCurve.Definition.Slope; }

			protected override void SetSlopeCore(double value) { owner.dataBuffer.LearningCurve.Definition.Slope = value; }

			internal override int GetStartRefUnit() { return owner.dataBuffer.LearningCurve.Definition.StartRefUnit; }

			protected override void SetStartRefUnitCore(int value) { owner.dataBuffer.LearningCurve.Definition.StartRefUnit = value; }

			internal override int GetEndRefUnit() { return owner.dataBuffer.LearningCurve.Definition.EndRefUnit; }

			protected override void SetEndRefUnitCore(int value) { owner.dataBuffer.LearningCurve.Definition.EndRefUnit = value; }

			internal override int GetStartingUnit() { return owner.dataBuffer.LearningCurve.StartingUnit; }

			protected override void SetStartingUnitCore(int value) { owner.dataBuffer.LearningCurve.StartingUnit = value; }

			protected override void OnChanged()
			{
				// The learning curve feeds the effective factor, so the spreads are invalidated
				// before the base change notification.
				owner.InvalidateSpread();
				base.OnChanged();
			}
		}
		#endregion
	}
}
