/*
 * Holds the resource-assignment part of a business object: the resource, its overrides (burden
 * pool, fee, rate band, calendar, currency, work schedule, rate modifier) and two sets of field
 * values. Storage is left to derived classes: they implement the abstract Core getters and
 * override the virtual setters, which throw NotSupportedException by default. The public
 * properties hide values the data model does not support. Their actual values fall back from an
 * explicit override to values derived from the proposal's rate tables or the owning task. Edits go
 * through shared nested descriptors, which validate and then call back into the Set methods.
 * SetResource and ApplyRateType keep the dependent values consistent when the resource or the rate
 * type changes.
 */
using System;

using VALNOTEC.Core;
using VALNOTEC.Registration;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General.Rules;

namespace VALNOTEC.ProPricer.Model.General
{
	public abstract partial class ResourceAssignmentInfo : IBOComponent, IRateTypeProvider, IAccountingHoursProvider, ICurrencyProvider, ICoreResourceInfoValueContainer, IResourceInfoValueContainer, IEditableRateBandProvider, IRateBandProvider
	{
		#region Constructors

		/// <summary>
		/// The component that embeds this info. The proposal, both scopes and the task lookup are
		/// all reached through its Component.
		/// </summary>
		protected IBOComponent owner;

		internal ResourceAssignmentInfo(IBOComponent owner)
		{
			this.owner = owner;
		}

		#endregion

		#region Public Abstract/Virtual

		/// <summary>
		/// Storage hooks for derived classes. The virtual Get methods below call them by default,
		/// so a derived class can override a Get method and bypass them.
		/// </summary>
		internal abstract IBaseResource GetResourceCore();
		internal abstract BurdenPool GetBurdenPoolCore();
		internal abstract double? GetFeeCore();
		internal abstract RateBand GetRateBandCore();
		internal abstract AccountingCalendar GetCalendarCore();
		internal abstract IResourceFieldStandardValue GetResourceFieldCore(int fieldIndex);
		internal abstract IResourceFieldStandardValue GetFieldCore(int fieldIndex);
		internal abstract Currency GetCurrencyCore();

		#endregion

		#region Public

		#region Component

		public IBOComponent Owner
		{
			get { return owner; }
		}

		CoreObject IBOComponent.Component
		{
			get { return Owner.Component; }
		}

		#endregion

		#region BOProposal

		/// <summary>
		/// Resolved on each access from the owner's component; no proposal reference is cached
		/// here.
		/// </summary>
		protected Proposal Proposal
		{
			get { return owner.Component.ParentProposal; }
		}

		protected Workspace.SynchronizationScope OpenSynchronizationScope()
		{
			return owner.Component.OpenSynchronizationScope();
		}

		/// <summary>
		/// Returns a scope from the owner's component for use in a using block. Most reads in this
		/// class run inside one.
		/// </summary>
		protected Workspace.SynchronizationScope OpenAccessibleScope()
		{
			return owner.Component.OpenAccessibleScope();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Maps a property id to its shared descriptor, or returns null when the id is not one of
		/// this class's properties. Resource-field and proposal-field ids are checked by their own
		/// descriptor types. Those types also accept indexed ids and then build a new descriptor on
		/// each call.
		/// </summary>
		internal static IBOPropertyDescriptor TryGetDescriptor(BOPropertyId propertyId)
		{
			if (propertyId == PropertyIds.Resource)
				return ResourceProperty.GetDescriptor();
			if (propertyId == PropertyIds.BurdenPool)
				return BurdenPoolProperty.GetDescriptor();
			if (propertyId == PropertyIds.Fee)
				return FeeProperty.GetDescriptor();
			if (propertyId == PropertyIds.RateBand)
				return RateBandProperty.GetDescriptor();

			IBOPropertyDescriptor descriptor;
			if (ResourceFieldProperty.TryGetDescriptor(propertyId, out descriptor))
				return descriptor;
			if (PrpResourceFieldProperty.TryGetDescriptor(propertyId, out descriptor))
				return descriptor;

			if (propertyId == PropertyIds.Currency)
				return CurrencyProperty.GetDescriptor();
			if (propertyId == PropertyIds.WorkSchedule)
				return WorkScheduleProperty.GetDescriptor();
			if (propertyId == PropertyIds.RateModifier)
				return RateModifierProperty.GetDescriptor();
			if (propertyId == PropertyIds.Calendar)
				return CalendarProperty.GetDescriptor();

			return null;
		}

		/// <summary>
		/// The setter goes through the descriptor, so validation and SetResource's follow-up
		/// changes run. The getter returns the raw value.
		/// </summary>
		public IBaseResource Resource
		{
			get { return GetResource(); }
			set { ResourceProperty.GetDescriptor().SetValue(this, value); }
		}

		public string Description
		{
			// Derived from the resource and the proposal; it has no storage of its own and cannot
			// be set.
			get { return BaseResourceDescriptor.GetDescription(Resource, Proposal); }
		}

		public BurdenPool BurdenPool
		{
			// Under a rate-card data model the explicit pool is hidden; ActualBurdenPool takes the
			// pool from the rate card instead.
			get { return DataModel.SupportsRateCard ? null : GetBurdenPool(); }
			set { BurdenPoolProperty.GetDescriptor().SetValue(this, value); }
		}

		public AccountingCalendar Calendar
		{
			// Both calendar getters return null when the data model has no accounting calendars,
			// whatever is stored.
			get { return !DataModel.SupportsAccountingCalendar ? null : GetCalendar(); }
			set { CalendarProperty.GetDescriptor().SetValue(this, value); }
		}

		public AccountingCalendar ActualCalendar
		{
			get { return !DataModel.SupportsAccountingCalendar ? null : GetActualCalendar(); }
		}

		public double? Fee
		{
			get { return DataModel.SupportsRateCard ? null : GetFee(); }
			// SetNullableValue lets null clear the fee override.
			set { FeeProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		public double? ActualFee
		{
			get
			{
				if (DataModel.SupportsRateCard)
					return null;
				// The actual value is the fee override, or the owning task's actual fee when no
				// override is set (see GetActualFee).
				return FeeProperty.GetDescriptor().GetActualPropertyValue(this).ToNullable();
			}
		}

		public RateBand RateBand
		{
			get { return DataModel.SupportsRateBand ? GetRateBand() : null; }
			set { RateBandProperty.GetDescriptor().SetValue(this, value); }
		}

		ResourceFieldCollection resourceFields;
		/// <summary>
		/// Created lazily on first access, inside an accessible scope, and then kept for the
		/// object's lifetime; PrpResourceFields works the same way.
		/// </summary>
		public ResourceFieldCollection ResourceFields
		{
			get
			{
				using (OpenAccessibleScope())
				{
					if (resourceFields == null)
						resourceFields = new ResourceFieldCollection(this);
					return resourceFields;
				}
			}
		}

		PrpResourceFieldCollection fields;
		public PrpResourceFieldCollection PrpResourceFields
		{
			get
			{
				using (OpenAccessibleScope())
				{
					if (fields == null)
						fields = new PrpResourceFieldCollection(this);
					return fields;
				}
			}
		}

		public RateType RateType
		{
			get
			{
				// Derived on every read from the current resource and rate band through the
				// proposal; it is never stored.
				using (OpenAccessibleScope())
					return GetRateType();
			}
		}

		public ResourceClass ResourceClass
		{
			get
			{
				using (OpenAccessibleScope())
				{
					// A labor category carries its own class. Any other value takes the class from
					// its direct-rate element, and the result is null when there is no element.
					if (GetResource() is LaborCategory labor)
						return labor.ResourceClass;

					return GetResourceRateProvider()?.ResourceClass;
				}
			}
		}

		public int BTLPosition
		{
			get
			{
				using (OpenAccessibleScope())
					return GetBTLPosition();
			}
		}

		/// <summary>
		/// Without a rate card the order is: explicit pool, then the pool derived from the
		/// direct-rate element, then the task's default. A derived pool becomes null when a
		/// non-default burden rate table is active and lacks it. In that case the task default is
		/// not tried.
		/// </summary>
		public BurdenPool ActualBurdenPool
		{
			get
			{
				using (OpenAccessibleScope())
				{
					if (DataModel.SupportsRateCard)
					{
						var resource = Resource;
						// With a rate card, the card element's pool wins and the derived pool is
						// the fallback. With no resource the result is null.
						return resource == null ? null : (Proposal.RateCardElements.Find(resource)?.BurdenPool ?? GetDerivedBurdenPool());
					}

					var pool = GetBurdenPool();
					if (pool == null)
					{
						pool = GetDerivedBurdenPool();
						if (pool == null)
							pool = GetDefaultBurdenPool();
						else
						{
							var rateTable = Proposal.BurdenRateTable;
							// Example: the derived pool is P, and the active table T is not the
							// proposal default and has no entry for P. The result is then null
							// rather than P.
							if (rateTable != null && rateTable != Proposal.DefaultBurdenRateTable && rateTable.Elements.Find(pool) == null)
								pool = null;
						}
					}
					return pool;
				}
			}
		}

		public RateBand ActualRateBand
		{
			// An explicit band wins; otherwise the band comes from the resource's direct-rate
			// element.
			get { if (!DataModel.SupportsRateBand) return null; using (OpenAccessibleScope()) return GetRateBand() ?? GetDerivedRateBand(); }
		}

		public Currency Currency
		{
			// Returns the descriptor's actual value, not the raw stored currency that GetCurrency
			// gives.
			get { return CurrencyProperty.GetDescriptor().GetActualValue(this); }
			set { CurrencyProperty.GetDescriptor().SetValue(this, value); }
		}

		public Currency RateCurrency
		{
			get
			{
				// Depends on both the resource and the band, so changing either can change the
				// rate currency.
				using (OpenAccessibleScope())
					return Proposal.GetRateCurrency(GetResource(), GetRateBand());
			}
		}

		public WorkSchedule WorkSchedule
		{
			// WorkSchedule and RateModifier return null when the data model lacks that feature,
			// even if a value is stored.
			get { return DataModel.SupportsWorkSchedule ? GetWorkSchedule() : null; }
			set { WorkScheduleProperty.GetDescriptor().SetValue(this, value); }
		}

		public BurdenCostElement RateModifier
		{
			get { return DataModel.SupportsRateModifier ? GetRateModifierElement() : null; }
			set { RateModifierProperty.GetDescriptor().SetValue(this, value); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Defaults for derived classes: editable, resource required, and labor categories not
		/// accepted.
		/// </summary>
		protected virtual bool IsReadOnly()
		{
			return false;
		}

		protected virtual bool IsResourceRequired()
		{
			return true;
		}

		protected virtual bool IsLaborCategorySupported()
		{
			return false;
		}

		/// <summary>
		/// Each virtual Get/Set pair lets a derived class redirect storage. Every base setter
		/// throws, so a derived class that allows editing must override the matching one.
		/// </summary>
		internal virtual IBaseResource GetResource()
		{
			return GetResourceCore();
		}

		internal virtual void SetResourceCore(IBaseResource value)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// A value that is not a Resource passes unchecked, unless it is non-null while labor
		/// categories are unsupported. A Resource goes to the proposal resource rule. Its last
		/// argument is true only when this assignment has no band and the proposal has no actual
		/// band rate table.
		/// </summary>
		internal virtual void EnsureValidResourceValue(IBOPropertyDescriptor property, IBaseResource value)
		{
			if (!(value is Resource resource))
			{
				if (value != null && !IsLaborCategorySupported())
					throw new NotSupportedException();
				return;
			}

			BOProposalResourceRule.EnsureValidValue(property, this, resource, GetRateBand() == null && Extensions.GetProposal(this).ActualBandRateTable == null);
		}

		/// <summary>
		/// Returns false and changes nothing when the same instance is set again. The old rate type
		/// is read before the write so ApplyRateType can compare. Overrides are cleared before
		/// SetResourceCore so none outlives a removed resource. Schedule and field defaults are
		/// applied afterwards because they look up the new resource.
		/// </summary>
		internal bool SetResource(IBaseResource value, bool applyResourceFieldDefaults = true)
		{
			IBaseResource oldValue = GetResource();
			if ((object)oldValue == (object)value)
				return false;

			OnResourceChanging(oldValue, value);

			// Read through the RateType property, which opens an accessible scope, before anything
			// changes.
			RateType oldRateType = RateType;

			// Only a change from a resource to none clears the overrides and field values;
			// swapping one resource for another keeps them.
			if ((value == null) && (oldValue != null))
			{
				SetBurdenPoolCore(null);
				SetFeeCore(null);
				SetRateBandCore(null);
				ResourceFields.Clear();
				PrpResourceFields.Clear();
				if (IsWorkScheduleSupported())
				{
					SetWorkSchedule(null);
					SetRateModifier(null);
				}
			}

			SetResourceCore(value);

			// May clear the calendar or set or clear the currency. For example, moving from an
			// hourly to a cost resource drops the calendar and seeds the default currency.
			ApplyRateType(oldRateType);

			if ((value != null) && IsWorkScheduleSupported())
			{
				// The schedule comes from the proposal's table element for the new resource; no
				// element means no schedule.
				var workScheduleElement = Proposal.GetWorkScheduleTableElement(value);
				var workSchedule = workScheduleElement?.WorkSchedule;
				if ((object)workSchedule != (object)GetWorkSchedule())
				{
					SetWorkSchedule(workSchedule);
					short? rateModifier = GetRateModifier();
					if (rateModifier != null)
					{
						// A modifier is kept only if it is among the new element's rate modifiers;
						// with no schedule it is cleared. When the schedule does not change, the
						// modifier is left alone.
						if ((workSchedule == null) || (workScheduleElement.RateModifiers.FindCore(rateModifier, null) == null))
							SetRateModifier(null);
					}
				}
			}

			if (applyResourceFieldDefaults && (value != null))
				ApplyResourceFieldDefaults(Proposal.GetResourceFieldDefaultValueProvider(value), Proposal.ResourceInfoMap.GetResourceBoundFieldFilter());

			OnResourceChanged();
			return true;
		}

		/// <summary>
		/// Hooks around a resource change. OnResourceChanging runs before anything is cleared or
		/// written, and OnResourceChanged runs only when the value actually changed.
		/// </summary>
		protected virtual void OnResourceChanging(IBaseResource oldValue, IBaseResource value)
		{
		}

		/// <summary>
		/// SetResource calls this for every non-null resource unless told not to. A derived class
		/// that allows setting a resource must therefore override it, or pass false.
		/// </summary>
		protected virtual void ApplyResourceFieldDefaults(IResourceFieldDefaultValueProvider provider, Func<IResourceFieldDefinition, bool> filter)
		{
			throw new NotSupportedException();
		}

		protected virtual void OnResourceChanged()
		{
		}

		internal virtual BurdenPool GetBurdenPool()
		{
			return GetBurdenPoolCore();
		}

		internal virtual void SetBurdenPoolCore(BurdenPool value)
		{
			throw new NotSupportedException();
		}

		internal virtual double? GetFee()
		{
			return GetFeeCore();
		}

		internal virtual void SetFeeCore(double? value)
		{
			throw new NotSupportedException();
		}

		private double? GetActualFee()
		{
			// Falls back to the owning task's actual fee. The task is found by walking up the
			// owner's parents.
			return GetFee() ?? Task.GetActualFee(GetTask());
		}

		internal virtual RateBand GetRateBand()
		{
			return GetRateBandCore();
		}

		internal virtual void SetRateBandCore(RateBand value)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// A band change can change the rate type, so the same calendar and currency adjustments as
		/// for a resource change follow.
		/// </summary>
		private void SetRateBand(RateBand value)
		{
			RateType oldRateType = RateType;
			SetRateBandCore(value);
			ApplyRateType(oldRateType);
		}

		internal virtual AccountingCalendar GetCalendar()
		{
			return GetCalendarCore();
		}

		internal virtual void SetCalendarCore(AccountingCalendar value)
		{
			throw new NotSupportedException();
		}

		internal virtual IResourceFieldStandardValue GetResourceField(int fieldIndex)
		{
			return GetResourceFieldCore(fieldIndex);
		}

		internal virtual void SetResourceFieldCore(int fieldIndex, IResourceFieldStandardValue value)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Static read-only attribute shared by both field descriptors. The result depends only on
		/// whether the map binds the field to the resource: unbound fields get Fixed(false), bound
		/// fields get Dynamic(true).
		/// </summary>
		static BOPropertyAttribute<bool> IsPropertyReadOnly(ResourceFieldPropertyDescriptorBase<ResourceAssignmentInfo> property, IComponentContext context)
		{
			if (!context.Proposal.ResourceInfoMap.IsResourceBoundInternal(property.InternalGetFieldDefinition(context)))
				return BOPropertyAttribute.Fixed(false);
			return BOPropertyAttribute.Dynamic(true);
		}

		internal virtual IResourceFieldStandardValue GetField(int fieldIndex)
		{
			return GetFieldCore(fieldIndex);
		}

		internal virtual void SetFieldCore(int fieldIndex, IResourceFieldStandardValue value)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Defaults to the general read-only flag. When it is true, ApplyRateType leaves the
		/// currency untouched.
		/// </summary>
		protected virtual bool IsCurrencyReadOnly()
		{
			return IsReadOnly();
		}

		internal virtual void SetCurrencyCore(Currency value)
		{
			throw new NotSupportedException();
		}

		internal virtual Currency GetCurrency()
		{
			return GetCurrencyCore();
		}

		/// <summary>
		/// Only cost-rate assignments have a currency: an explicit one, or else the proposal's.
		/// Every other rate type gives null.
		/// </summary>
		internal Currency GetActualCurrency()
		{
			if (RateType != RateType.Cost)
				return null;
			return GetCurrency() ?? Proposal.Currency;
		}

		/// <summary>
		/// By default schedules are unsupported: the getters give null and IsWorkScheduleSupported
		/// is false. SetResource then never reaches the throwing setters unless a derived class
		/// turns support on.
		/// </summary>
		internal virtual WorkSchedule GetWorkSchedule()
		{
			return null;
		}

		internal virtual void SetWorkSchedule(WorkSchedule value)
		{
			throw new NotSupportedException();
		}

		internal virtual bool IsWorkScheduleSupported()
		{
			return false;
		}

		internal virtual short? GetRateModifier()
		{
			return null;
		}

		internal virtual void SetRateModifier(short? value)
		{
			throw new NotSupportedException();
		}

		internal BurdenCostElement GetRateModifierElement()
		{
			short? position = GetRateModifier();
			// The modifier is stored as a position into the algorithm's burden cost elements.
			// RateModifierProperty converts an element back through its Position.
			return position == null ? null : Proposal.Algorithm.burdenCostElements[position.Value];
		}

		#endregion

		#endregion

		#region Nested Types

		#region ResourceInfoMapRule

		public sealed class ResourceInfoMapRule : BOResourceInfoMapRule
		{
			internal ResourceInfoMapRule()
			{
			}
			/// <summary>
			/// Lets the base map rule reach the info through the component's container interface.
			/// </summary>
			private protected override ICoreResourceInfoValueContainer GetTarget(BusinessObject component)
			{
				return ((IResourceAssignmentInfoContainer)component).ResourceAssignmentInfo;
			}
		}

		#endregion

		#region UniqueKeyRule

		public sealed class UniqueKeyRule : BOUniqueKeyRule
		{
			/// <summary>
			/// The assignment that holds the info compares its identity (resource, fields, burden
			/// pool, band, currency, schedule, modifier and calendar) with the other assignments of
			/// its collection through its own identity index; every holder of this rule does so.
			/// </summary>
			internal override bool DefaultValidate(BusinessObject component, ref BOValidationRuleError errorInfo)
			{
				return component.ValidateUniqueKeyRule(this, ref errorInfo);
			}

			internal UniqueKeyRule()
			{
			}
			/// <summary>
			/// Uniqueness is rechecked when any identity part changes; description and fee are not
			/// among them.
			/// </summary>
			protected override bool CoreIsDependentOf(BOPropertyId propertyId)
			{
				return propertyId.IsAnyOf(PropertyIds.Resource, PropertyIds.ResourceField, PropertyIds.PrpResourceField, PropertyIds.BurdenPool, PropertyIds.RateBand, PropertyIds.Currency, PropertyIds.WorkSchedule, PropertyIds.RateModifier, PropertyIds.Calendar);
			}
			/// <summary>
			/// Resource, both field sets and burden pool are always reported. Schedule and modifier
			/// are reported only for hourly assignments where defined, and the band only when the
			/// proposal has a band rate table. Currency is reported only under multi-currency with
			/// a currency present, and the calendar only for hourly assignments where defined.
			/// </summary>
			internal override void SetErrorInfo(BusinessObject component, ref BOValidationRuleError errorInfo, string errorMessage)
			{
				var info = ((IResourceAssignmentInfoContainer)component).ResourceAssignmentInfo;
				errorInfo.Message = errorMessage;
				errorInfo.InvalidProperties.Add(PropertyIds.Resource, BOPropertyDescription.Resource    , info.Resource);
				errorInfo.InvalidProperties.Add(PropertyIds.ResourceField, BOPropertyDescription.ResourceField   , info.ResourceFields);
				errorInfo.InvalidProperties.Add(PropertyIds.PrpResourceField, BOPropertyDescription.PrpResourceField, info.PrpResourceFields);
				errorInfo.InvalidProperties.Add(PropertyIds.BurdenPool, BOPropertyDescription.BurdenPool   , info.BurdenPool);
				if (!WorkScheduleProperty.GetDescriptor().IsUndefined(info) && (info.GetRateType() == RateType.Hours))
				{
					errorInfo.InvalidProperties.Add(PropertyIds.WorkSchedule, BOPropertyDescription.WorkSchedule, info.WorkSchedule);
					if (!RateModifierProperty.GetDescriptor().IsUndefined(info))
						errorInfo.InvalidProperties.Add(PropertyIds.RateModifier, BOPropertyDescription.RateModifier, info.RateModifier);
				}
				if (info.Proposal.ActualBandRateTable != null)
					errorInfo.InvalidProperties.Add(PropertyIds.RateBand, BOPropertyDescription.RateBand, info.RateBand);
				if (info.Proposal.UseMultiCurrency && info.Currency != null)
					errorInfo.InvalidProperties.Add(PropertyIds.Currency, BOPropertyDescription.Currency, info.Currency);
				if (!CalendarProperty.GetDescriptor().IsUndefined(info) && (info.GetRateType() == RateType.Hours))
					errorInfo.InvalidProperties.Add(PropertyIds.Calendar, BOPropertyDescription.Calendar, info.Calendar);
			}
		}

		#endregion

		#region ResourceProperty

		public sealed class ResourceProperty : BOReferencePropertyDescriptor<ResourceAssignmentInfo, IBaseResource>
		{
			/// <summary>
			/// Each descriptor is a stateless singleton shared by every info instance, and
			/// CoreGetActualComponent maps any container to its info. The field descriptors differ:
			/// indexed lookups build new instances.
			/// </summary>
			public static ResourceProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private ResourceProperty()
				: base(PropertyIds.Resource)
			{
			}

			protected override ResourceAssignmentInfo CoreGetActualComponent(IBOComponent source)
			{
				return ((IResourceAssignmentInfoContainer)source).ResourceAssignmentInfo;
			}

			/// <summary>
			/// The context-level answers are Dynamic, so read-only and required are decided per
			/// instance by IsReadOnly and IsResourceRequired.
			/// </summary>
			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(false);
			}

			protected override bool CoreIsReadOnly(ResourceAssignmentInfo component)
			{
				return component.IsReadOnly();
			}

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(true);
			}

			protected override bool CoreIsRequired(ResourceAssignmentInfo component)
			{
				return component.IsResourceRequired();
			}

			protected override BOPropertyValue<IBaseResource> CoreGetValue(ResourceAssignmentInfo component)
			{
				return component.GetResource().ToPropertyValue();
			}

			protected override void CoreSetValue(ResourceAssignmentInfo component, BOPropertyValue<IBaseResource> value)
			{
				// Routes through SetResource, so an equal value is a no-op and a real change
				// clears or seeds the dependent values.
				component.SetResource(value.Value);
			}

			protected override void EnsureValidValue(ResourceAssignmentInfo component, BOPropertyValue<IBaseResource> value)
			{
				// Base checks run first, then the info's own resource validation.
				base.EnsureValidValue(component, value);

				component.EnsureValidResourceValue(this, value.Value);
			}

			static readonly ResourceProperty sharedDescriptor = new();
		}

		#endregion

		#region DescriptionProperty

		public sealed class DescriptionProperty : BODescriptionPropertyDescriptor<ResourceAssignmentInfo>
		{
			public static DescriptionProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private DescriptionProperty()
				: base(PropertyIds.Description)
			{
			}

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				// Description is derived, never required and always read-only.
				return false;
			}

			protected override BOPropertyValue<string> CoreGetValue(ResourceAssignmentInfo component)
			{
				return component.Description.ToPropertyValue();
			}

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
			{
				return true;
			}

			protected override ResourceAssignmentInfo CoreGetActualComponent(IBOComponent source)
			{
				return ((IResourceAssignmentInfoContainer)source).ResourceAssignmentInfo;
			}

			static readonly DescriptionProperty sharedDescriptor = new();
		}

		#endregion

		#region BurdenPoolProperty

		public sealed class BurdenPoolProperty : BOProposalBurdenPoolOverridePropertyDescriptor<ResourceAssignmentInfo>
		{
			public static BurdenPoolProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private BurdenPoolProperty()
			{
			}

			protected override ResourceAssignmentInfo CoreGetActualComponent(IBOComponent source)
			{
				return ((IResourceAssignmentInfoContainer)source).ResourceAssignmentInfo;
			}

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
			{
				return BOPropertyAttribute.Create<bool>(true, !DataModel.SupportsBurdenRateOverride);
			}

			protected override bool CoreIsReadOnly(ResourceAssignmentInfo component)
			{
				// Overrides stay locked until a resource is set; the fee, band, field and modifier
				// descriptors use the same rule.
				return component.IsReadOnly() || (component.GetResource() == null);
			}

			protected override BOPropertyValue<BurdenPool> CoreGetValue(ResourceAssignmentInfo component)
			{
				return component.GetBurdenPool();
			}

			protected override void CoreSetValue(ResourceAssignmentInfo component, BOPropertyValue<BurdenPool> value)
			{
				component.SetBurdenPoolCore(value.Value);
			}

			static readonly BurdenPoolProperty sharedDescriptor = new();
		}

		#endregion

		#region FeeProperty

		public sealed class FeeProperty : BOProposalFeeOverridePropertyDescriptor<ResourceAssignmentInfo>
		{
			public static FeeProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private FeeProperty()
			{
			}

			protected override ResourceAssignmentInfo CoreGetActualComponent(IBOComponent source)
			{
				return ((IResourceAssignmentInfoContainer)source).ResourceAssignmentInfo;
			}

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(true);
			}

			protected override bool CoreIsReadOnly(ResourceAssignmentInfo component)
			{
				return component.IsReadOnly() || (component.GetResource() == null);
			}

			protected override BOPropertyValue<double> CoreGetValue(ResourceAssignmentInfo component)
			{
				return component.GetFee().ToPropertyValue();
			}

			protected override bool CoreSupportsActualValue()
			{
				return true;
			}

			protected override BOPropertyValue<double> CoreGetActualValue(ResourceAssignmentInfo component)
			{
				// Exposes GetActualFee, so a missing override shows the task's fee.
				return component.GetActualFee().ToPropertyValue();
			}

			protected override void CoreSetValue(ResourceAssignmentInfo component, BOPropertyValue<double> value)
			{
				component.SetFeeCore(value.ToNullable());
			}

			static readonly FeeProperty sharedDescriptor = new();
		}

		#endregion

		#region RateBandProperty

		public sealed class RateBandProperty : BOProposalRateBandOverridePropertyDescriptor<ResourceAssignmentInfo>
		{
			public static RateBandProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private RateBandProperty()
			{
			}

			protected override ResourceAssignmentInfo CoreGetActualComponent(IBOComponent source)
			{
				return ((IResourceAssignmentInfoContainer)source).ResourceAssignmentInfo;
			}

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(true);
			}

			protected override bool CoreIsReadOnly(ResourceAssignmentInfo component)
			{
				return component.IsReadOnly() || (component.GetResource() == null);
			}

			protected override BOPropertyValue<RateBand> CoreGetValue(ResourceAssignmentInfo component)
			{
				return component.GetRateBand();
			}

			protected override void CoreSetValue(ResourceAssignmentInfo component, BOPropertyValue<RateBand> value)
			{
				// Goes through SetRateBand rather than the raw setter so the rate-type follow-ups
				// run.
				component.SetRateBand(value.Value);
			}

			static readonly RateBandProperty sharedDescriptor = new();
		}

		#endregion

		#region CalendarProperty

		public sealed class CalendarProperty : BOCalendarOverridePropertyDescriptor<ResourceAssignmentInfo>
		{
			public static CalendarProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private CalendarProperty()
			{
			}

			protected override ResourceAssignmentInfo CoreGetActualComponent(IBOComponent source)
			{
				return ((IResourceAssignmentInfoContainer)source).ResourceAssignmentInfo;
			}

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(true);
			}

			protected override bool CoreIsReadOnly(ResourceAssignmentInfo component)
			{
				// A calendar can be edited only for hourly assignments that have a resource.
				return component.IsReadOnly() || (component.GetResource() == null) || (component.GetRateType() != RateType.Hours);
			}

			protected override BOPropertyValue<AccountingCalendar> CoreGetValue(ResourceAssignmentInfo component)
			{
				return component.GetCalendar();
			}

			protected override void CoreSetValue(ResourceAssignmentInfo component, BOPropertyValue<AccountingCalendar> value)
			{
				component.SetCalendarCore(value.Value);
			}

			protected override bool CoreSupportsActualValue()
			{
				return true;
			}

			protected override BOPropertyValue<AccountingCalendar> CoreGetActualValue(ResourceAssignmentInfo component)
			{
				// The actual calendar falls back, for hourly assignments only, to the direct-rate
				// element's calendar and then to the resource's own.
				return component.GetActualCalendar();
			}

			static readonly CalendarProperty sharedDescriptor = new();
		}

		#endregion

		#region ResourceFieldProperty

		public sealed class ResourceFieldProperty : ResourceFieldPropertyDescriptor<ResourceAssignmentInfo>
		{
			/// <summary>
			/// Ids with this base and no index map to the shared descriptor. Ids with an int index
			/// get a new descriptor for that field.
			/// </summary>
			public static new readonly BOCorePropertyId BaseId = ResourceFieldPropertyDescriptor<ResourceAssignmentInfo>.DefaultBaseId;

			public static ResourceFieldProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			public static ResourceFieldProperty GetDescriptor(int index)
			{
				// Builds a new instance on every call; the index in the id picks the field
				// position.
				return new ResourceFieldProperty(BaseId.Indexed(index));
			}

			internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
			{
				if (propertyId.Base == BaseId)
				{
					if (!propertyId.HasIndex)
					{
						value = sharedDescriptor;
						return true;
					}
					else if (propertyId.HasIndexOfType<int>())
					{
						value = new ResourceFieldProperty(propertyId);
						return true;
					}
				}
				value = null;
				return false;
			}

			private ResourceFieldProperty(BOPropertyId id)
				: base(id)
			{
			}

			protected override ResourceAssignmentInfo CoreGetActualComponent(IBOComponent source)
			{
				return ((IResourceAssignmentInfoContainer)source).ResourceAssignmentInfo;
			}

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
			{
				return IsPropertyReadOnly(this, context);
			}

			protected override bool CoreIsReadOnly(ResourceAssignmentInfo component)
			{
				return component.IsReadOnly() || (component.GetResource() == null);
			}

			protected override BOPropertyValue<IResourceFieldStandardValue> CoreGetValue(ResourceAssignmentInfo component)
			{
				// Reads through GetResourceField, so a derived override of that method is
				// honoured.
				return component.GetResourceField(FieldIndex.Value).ToPropertyValue();
			}

			protected override void CoreSetValue(ResourceAssignmentInfo component, BOPropertyValue<IResourceFieldStandardValue> value)
			{
				component.SetResourceFieldCore(FieldIndex.Value, value.Value);
			}

			/// <summary>
			/// Built with the unindexed base id; TryGetDescriptor and ResourceFieldCollection hand
			/// it out.
			/// </summary>
			static readonly ResourceFieldProperty sharedDescriptor = new(BaseId);
		}

		#endregion

		#region PrpResourceFieldProperty

		public sealed class PrpResourceFieldProperty : PrpResourceFieldPropertyDescriptor<ResourceAssignmentInfo>
		{
			public static new readonly BOCorePropertyId BaseId = PrpResourceFieldPropertyDescriptor<ResourceAssignmentInfo>.DefaultBaseId;

			/// <summary>
			/// The new modifier hides an inherited member of the same name.
			/// </summary>
			public static new PrpResourceFieldProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			public static PrpResourceFieldProperty GetDescriptor(int index)
			{
				return new PrpResourceFieldProperty(BaseId.Indexed(index));
			}

			internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
			{
				if (propertyId.Base == BaseId)
				{
					if (!propertyId.HasIndex)
					{
						value = sharedDescriptor;
						return true;
					}
					else if (propertyId.HasIndexOfType<int>())
					{
						value = new PrpResourceFieldProperty(propertyId);
						return true;
					}
				}
				value = null;
				return false;
			}

			private PrpResourceFieldProperty(BOPropertyId id)
				: base(id)
			{
			}

			protected override ResourceAssignmentInfo CoreGetActualComponent(IBOComponent source)
			{
				return ((IResourceAssignmentInfoContainer)source).ResourceAssignmentInfo;
			}

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
			{
				return IsPropertyReadOnly(this, context);
			}

			protected override bool CoreIsReadOnly(ResourceAssignmentInfo component)
			{
				return component.IsReadOnly() || (component.GetResource() == null);
			}

			protected override BOPropertyValue<IResourceFieldStandardValue> CoreGetValue(ResourceAssignmentInfo component)
			{
				// Proposal fields use GetField and SetFieldCore, a slot set separate from resource
				// fields.
				return component.GetField(FieldIndex.Value).ToPropertyValue();
			}

			protected override void CoreSetValue(ResourceAssignmentInfo component, BOPropertyValue<IResourceFieldStandardValue> value)
			{
				component.SetFieldCore(FieldIndex.Value, value.Value);
			}

			static readonly PrpResourceFieldProperty sharedDescriptor = new(BaseId);
		}

		#endregion

		#region CurrencyProperty

		public sealed class CurrencyProperty : BOProposalCurrencyPropertyDescriptor<ResourceAssignmentInfo>
		{
			public static CurrencyProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private CurrencyProperty()
			{
			}

			protected override ResourceAssignmentInfo CoreGetActualComponent(IBOComponent source)
			{
				return ((IResourceAssignmentInfoContainer)source).ResourceAssignmentInfo;
			}

			protected override bool CoreIsUndefined(ResourceAssignmentInfo component)
			{
				// Currency is undefined for every rate type other than cost, matching
				// GetActualCurrency.
				return component.RateType != RateType.Cost;
			}

			protected override bool CoreIsReadOnly(ResourceAssignmentInfo component)
			{
				return component.IsCurrencyReadOnly();
			}

			protected override Currency GetValueCore(ResourceAssignmentInfo component)
			{
				return component.GetCurrency();
			}

			protected override Currency GetActualValueCore(ResourceAssignmentInfo component)
			{
				return component.GetActualCurrency();
			}

			protected override void CoreSetValue(ResourceAssignmentInfo component, BOPropertyValue<Currency> value)
			{
				component.SetCurrencyCore(value.Value);
			}

			static readonly CurrencyProperty sharedDescriptor = new();
		}

		#endregion

		#region WorkScheduleProperty

		public sealed class WorkScheduleProperty : BOProposalWorkSchedulePropertyDescriptor<ResourceAssignmentInfo>
		{
			public static WorkScheduleProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private WorkScheduleProperty()
				: base(PropertyIds.WorkSchedule)
			{
			}

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
			{
				return CoreUndefined(context);
			}

			protected override bool CoreIsUndefined(ResourceAssignmentInfo component)
			{
				return !component.IsWorkScheduleSupported();
			}

			protected override ResourceAssignmentInfo CoreGetActualComponent(IBOComponent source)
			{
				return ((IResourceAssignmentInfoContainer)source).ResourceAssignmentInfo;
			}

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(true);
			}

			protected override bool CoreIsReadOnly(ResourceAssignmentInfo component)
			{
				return component.IsReadOnly() || (component.GetResource() == null) || (component.GetRateType() != RateType.Hours);
			}

			protected override BOPropertyValue<WorkSchedule> CoreGetValue(ResourceAssignmentInfo component)
			{
				return component.GetWorkSchedule();
			}

			protected override void CoreSetValue(ResourceAssignmentInfo component, BOPropertyValue<WorkSchedule> value)
			{
				// Setting a schedule drops any rate modifier the new schedule does not offer, and
				// drops any modifier at all when the schedule is cleared.
				component.SetWorkSchedule(value.Value);

				short? rateModifier = component.GetRateModifier();
				if ((rateModifier != null) && (!value.HasValue || !BOProposalRateModifierRule.RateModifierExists(component, value.Value, rateModifier.Value)))
					component.SetRateModifier(null);
			}

			/// <summary>
			/// Takes the base context result but turns a fixed "defined" into a dynamic one, so
			/// each instance's IsWorkScheduleSupported can still mark it undefined.
			/// RateModifierProperty reuses this.
			/// </summary>
			internal BOPropertyAttribute<bool> CoreUndefined(IComponentContext context)
			{
				BOPropertyAttribute<bool> undefined = base.CoreIsUndefined(context);
				if (undefined.IsFixed && !undefined.Value)
					undefined = undefined.ToDynamic();
				return undefined;
			}

			static readonly WorkScheduleProperty sharedDescriptor = new();
		}

		#endregion

		#region RateModifierProperty

		public sealed class RateModifierProperty : BOPropertyDescriptor<ResourceAssignmentInfo, BurdenCostElement>
		{
			public static RateModifierProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private RateModifierProperty()
				: base(PropertyIds.RateModifier)
			{
			}

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
			{
				return WorkScheduleProperty.GetDescriptor().CoreUndefined(context);
			}

			protected override bool CoreIsUndefined(ResourceAssignmentInfo component)
			{
				// Without schedule support this reports defined (false). With support, the
				// modifier is undefined until a schedule is set.
				if (!component.IsWorkScheduleSupported())
					return false;

				return component.WorkSchedule == null;
			}

			protected override ResourceAssignmentInfo CoreGetActualComponent(IBOComponent source)
			{
				return ((IResourceAssignmentInfoContainer)source).ResourceAssignmentInfo;
			}

			protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic(true);
			}

			protected override bool CoreIsReadOnly(ResourceAssignmentInfo component)
			{
				return component.IsReadOnly() || (component.GetResource() == null);
			}

			protected override void EnsureValidValue(ResourceAssignmentInfo component, BOPropertyValue<BurdenCostElement> value)
			{
				// Replaces the base check entirely and validates against the current schedule.
				BOProposalRateModifierRule.EnsureValidValue(this, component, component.GetWorkSchedule(), value.Value);
			}

			protected override BOPropertyValue<BurdenCostElement> CoreGetValue(ResourceAssignmentInfo component)
			{
				return component.GetRateModifierElement();
			}

			protected override void CoreSetValue(ResourceAssignmentInfo component, BOPropertyValue<BurdenCostElement> value)
			{
				// Stores the element's position as a short; a null element clears the modifier.
				component.SetRateModifier((short?)value.Value?.Position);
			}

			static readonly RateModifierProperty sharedDescriptor = new();
		}

		#endregion

		#region ResourceFieldCollection

		public sealed class ResourceFieldCollection : ResourceFieldCollection<ResourceAssignmentInfo>
		{
			internal ResourceFieldCollection(ResourceAssignmentInfo parent)
				: base(parent)
			{
			}

			/// <summary>
			/// Binds the generic collection to the resource-field descriptor;
			/// PrpResourceFieldCollection does the same for proposal fields.
			/// </summary>
			protected override ResourceFieldPropertyDescriptorBase<ResourceAssignmentInfo> GetFieldDescriptor()
			{
				return ResourceFieldProperty.GetDescriptor();
			}
		}

		#endregion

		#region PrpResourceFieldCollection

		public sealed class PrpResourceFieldCollection : PrpResourceFieldCollection<ResourceAssignmentInfo>
		{
			internal PrpResourceFieldCollection(ResourceAssignmentInfo parent)
				: base(parent)
			{
			}

			protected override ResourceFieldPropertyDescriptorBase<ResourceAssignmentInfo> GetFieldDescriptor()
			{
				return PrpResourceFieldProperty.GetDescriptor();
			}
		}

		#endregion

		#region BTLPosition

		internal int GetBTLPosition()
		{
			return GetBTLPosition(GetResource());
		}

		protected int GetBTLPosition(IBaseResource baseResource)
		{
			var resource = baseResource as Resource;
			// Any value that is not a Resource, including null, gives -1.
			if (resource == null)
				return -1;

			return Proposal.GetBTLPosition(resource);
		}
		#endregion

		#region ResourceClass

		internal IResourceRateTableElement GetResourceRateProvider()
		{
			return GetResourceRateProvider(GetResource());
		}

		/// <summary>
		/// Returns null for no resource or a value that is not a Resource. Otherwise it returns the
		/// result of the proposal's direct-rate lookup, which may also find nothing.
		/// </summary>
		protected IResourceRateTableElement GetResourceRateProvider(IBaseResource baseResource)
		{
			var resource = baseResource as Resource;
			if (resource == null)
				return null;

			return Proposal.DirectRateTable.Elements.Find(resource);
		}

		#endregion

		#region BurdenPool

		private BurdenPool GetDerivedBurdenPool()
		{
			return GetResourceRateProvider()?.BurdenPool;
		}

		protected virtual BurdenPool GetDefaultBurdenPool()
		{
			// Reads the pool from the data buffer of the nearest task, or returns null when there
			// is none.
			return GetTask()?.DataBuffer.BurdenPool;
		}

		protected virtual Task GetTask()
		{
			// Walks up from the owner's component through its parents to the first one that
			// provides a task.
			for (CoreObject component = Owner.Component; component != null; component = component.Parent)
			{
				if (component is ITaskInfoProvider task)
					return task.Task;
			}
			return null;
		}

		#endregion

		#region RateBand

		private RateBand GetDerivedRateBand()
		{
			return GetResourceRateProvider().GetRateBand();
		}

		#endregion

		#region RateType

		protected virtual void ApplyRateType(RateType oldValue)
		{
			// Example: from Hours to Cost, the calendar is cleared and the currency is set to the
			// proposal default for the resource and band. From Cost to Hours, the currency is
			// cleared. The calendar is cleared even when the currency is read-only.
			RateType rateType = RateType;
			if ((rateType != RateType.Hours) && (oldValue == RateType.Hours))
				SetCalendarCore(null);

			if (IsCurrencyReadOnly())
				return;

			if ((rateType != RateType.Cost) && (oldValue == RateType.Cost))
				SetCurrencyCore(null);
			else if ((oldValue != RateType.Cost) && (rateType == RateType.Cost))
				SetCurrencyCore(Proposal.GetDefaultCurrency(GetResource(), GetRateBand()));
		}

		private RateType GetRateType()
		{
			// The proposal derives the rate type from both resource and band, so a change to
			// either can change it.
			return Proposal.GetRateType(GetResource(), GetRateBand());
		}

		#endregion

		#region Calendar

		internal AccountingCalendar GetActualCalendar()
		{
			// An explicit calendar wins even when the assignment is not hourly; only the derived
			// fallback checks the rate type.
			return GetCalendar() ?? GetDerivedCalendar();
		}

		private AccountingCalendar GetDerivedCalendar()
		{
			if (GetRateType() != RateType.Hours)
				return null;
			// The direct-rate element's calendar comes first; without an element the resource's
			// own calendar is used.
			var provider = GetResourceRateProvider();
			if (provider != null)
				return provider.Calendar;
			return GetResource()?.Calendar;
		}

		#endregion

		#endregion
	}
}
