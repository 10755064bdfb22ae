/*
 * AssetDistribution is one row of an AssetTable's distribution collection: a time period, an
 * interest rate and optional land, building and equipment shares, all held in a data buffer.
 * UpdateContent copies a Distribution into the buffer and PushContent writes it back, converting
 * the period against the parent table's InternalTimescale. Public properties do not touch the
 * buffer directly; they go through static, single-instance property descriptors whose CoreGetValue
 * and CoreSetValue read and write it. A shared rule set requires the dates and rate, checks the
 * period, forbids overlap with sibling rows, and requires the three shares to be either all unset
 * or all set and summing to 1.
 */
namespace VALNOTEC.ProPricer.Model
{
	#region Using Directives

	using System;
	using System.Diagnostics;
	using Core.DataBuffers;
	using Core.EntityModels;
	using VALNOTEC.ProPricer.Data;
	using static VALNOTEC.ProPricer.Data.Core.DTO.AssetTableData;
	using General;
	using General.Rules;
	using VALNOTEC.ProPricer.Model.Core;

	#endregion

	/// <summary>
	/// The attribute names the nested Descriptor class, which maps property ids to the descriptors
	/// declared below.
	/// </summary>
	[BODescriptorType(typeof(AssetDistribution.Descriptor))]
	public sealed class AssetDistribution : ChildEntity<AssetTable, AssetDistributionCollection, AssetDistribution, Distribution, AssetDistributionDataBuffer, BOEditContext<AssetDistributionDataBuffer>>.BMObject, IAssetTableElement
	{
		#region Instantiation

		private AssetDistribution() { }

		#endregion
		
		#region Class Fields

		/// <summary>
		/// A single static array shared by every instance and handed out by GetValidationRules. The
		/// rules read descriptors through GetDescriptor, so each nested descriptor type is
		/// initialised before this array is built.
		/// </summary>
		private static readonly BOValidationRule[] rules =
		{
            new BORequiredPropertyRule(StartDateProperty.GetDescriptor()),
            new BORequiredPropertyRule(EndDateProperty.GetDescriptor()),
            new BORequiredPropertyRule(InterestRateProperty.GetDescriptor()),
            new BOPeriodRule(StartDateProperty.GetDescriptor(), EndDateProperty.GetDescriptor()),
            new UniqueKeyRule(),
            new LBERule()
		};
		
		#endregion

	    #region Overridden Methods

        /// <summary>
        /// The base initialisation runs first, and then the new item gets a period with no start
        /// and no end on the parent's InternalTimescale, the same timescale UpdateContent uses when
        /// reading a source period.
        /// </summary>
        protected override void OnInitializeNew()
        {
            base.OnInitializeNew();
            this.dataBuffer.Period = new TimePeriod(this.Parent.InternalTimescale, null, null);
        }

		/// <summary>
		/// Source to buffer: the period is converted with GetContent against the parent's
		/// timescale, and the rate and the three nullable shares are copied as they are.
		/// </summary>
		protected override void UpdateContent(Distribution source)
		{
            this.dataBuffer.Period = source.Period.GetContent(this.Parent.InternalTimescale);
			this.dataBuffer.InterestRate = source.InterestRate;
			this.dataBuffer.Land = source.Land;
			this.dataBuffer.Building = source.Building;
            this.dataBuffer.Equipment = source.Equipment;
		}
		
		/// <summary>
		/// Buffer to target, the mirror of UpdateContent: the period is written with SetContent
		/// into the target's existing Period, and the other four values are assigned directly.
		/// </summary>
		protected override void PushContent(ref Distribution target)
		{
            target.Period.SetContent(this.dataBuffer.Period);
			target.InterestRate = this.dataBuffer.InterestRate;
			target.Land = this.dataBuffer.Land;
			target.Building = this.dataBuffer.Building;
            target.Equipment = this.dataBuffer.Equipment;
		}
		
		/// <summary>
		/// Two buffers are equal only when all five fields match; for the nullable shares, null
		/// equals only null.
		/// </summary>
		protected override bool DataEquals(AssetDistributionDataBuffer x, AssetDistributionDataBuffer y)
		{
			return x.Period == y.Period && x.InterestRate == y.InterestRate &&
				   x.Land == y.Land && x.Building == y.Building && x.Equipment == y.Equipment;
		}
		
		protected override BOValidationRule[] GetValidationRules() { return AssetDistribution.rules; }
		
		#endregion

        #region Properties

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

        /// <summary>
        /// Read-only: EnsureIsAccessible runs before the buffer's period is returned. The period's
        /// ends are changed through StartDate and EndDate, whose descriptors also handle
        /// revalidation.
        /// </summary>
        public TimePeriod Period
        {
            get
            {
                this.EnsureIsAccessible();
                return this.dataBuffer.Period;
            }
        }

        /// <summary>
        /// Reads go through InterestRateProperty, which reports a stored 0 as empty.
        /// </summary>
        public double InterestRate
        {
            get { return InterestRateProperty.GetDescriptor().GetValue(this); }
            set { InterestRateProperty.GetDescriptor().SetValue(this, value); }
        }

        /// <summary>
        /// Null means the share is not set; LBERule accepts null only when building and equipment
        /// are null as well.
        /// </summary>
        public double? Land
        {
            get { return LandProperty.GetDescriptor().GetNullableValue(this); }
            set { LandProperty.GetDescriptor().SetNullableValue(this, value); }
        }

        public double? Building
        {
            get { return BuildingProperty.GetDescriptor().GetNullableValue(this); }
            set { BuildingProperty.GetDescriptor().SetNullableValue(this, value); }
        }

        public double? Equipment
        {
            get { return EquipmentProperty.GetDescriptor().GetNullableValue(this); }
            set { EquipmentProperty.GetDescriptor().SetNullableValue(this, value); }
        }

        #endregion
        
	    #region Descriptor

	    /// <summary>
	    /// Resolves the six ids this class defines to its own shared descriptors and passes any
	    /// other id to the base descriptor.
	    /// </summary>
	    private sealed class Descriptor : BODescriptor
        {
            public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
            {
                if (propertyId == PropertyIds.StartDate) return AssetDistribution.StartDateProperty.GetDescriptor();
                if (propertyId == PropertyIds.EndDate) return AssetDistribution.EndDateProperty.GetDescriptor();
                if (propertyId == PropertyIds.Interest) return AssetDistribution.InterestRateProperty.GetDescriptor();
                if (propertyId == PropertyIds.Land) return LandProperty.GetDescriptor();
                if (propertyId == PropertyIds.Building) return BuildingProperty.GetDescriptor();
                if (propertyId == PropertyIds.Equipment) return EquipmentProperty.GetDescriptor();

                return base.GetPropertyDescriptor(propertyId);
            }
        }
      
        #endregion

        #region UniqueKeyRule [Validation Rule]

	    /// <summary>
	    /// Forbids a distribution whose period overlaps the period of any other item in the same
	    /// parent collection.
	    /// </summary>
	    public sealed class UniqueKeyRule : BOValidationRule
	    {
	        internal UniqueKeyRule()
	        {
	        }

            /// <summary>
            /// The rule is re-evaluated only when the start or end date changes.
            /// </summary>
            protected override bool CoreIsDependentOf(BOPropertyId propertyId)
            {
                return propertyId.IsAnyOf(PropertyIds.StartDate, PropertyIds.EndDate);
            }

	        /// <summary>
	        /// Walks every item in the parent collection and skips this one by reference. It fails
	        /// on the first sibling whose period intersects this period, flagging both date
	        /// properties with their current values, so no later siblings are examined.
	        /// </summary>
	        internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
	        {
                var distribution = (AssetDistribution)component;
                var period = distribution.dataBuffer.Period;

                foreach (var other in distribution.parentCollection.items)
                {
                    if (other == distribution) continue;

                    if ((bool) other.Period.Intersect(period))
                    {
                        errorInfo.InvalidProperties.Add(PropertyIds.StartDate, AssetDistribution.StartDateProperty.GetDescriptor().GetDescription(distribution), period.Start);
                        errorInfo.InvalidProperties.Add(PropertyIds.EndDate, AssetDistribution.EndDateProperty.GetDescriptor().GetDescription(distribution), period.End);

                        errorInfo.Message = BOExceptionMessage.UniquenessViolated_AssetPeriod;
                        return false;
                    }
                }

                return true;
            }
        }

	    #endregion

        #region LBERule (Land, Building, Equipment Rule) [Validation Rule]

        /// <summary>
        /// Requires the three shares to be all null or all set with a total of 1.
        /// </summary>
        public sealed class LBERule : BOValidationRule
        {
            internal LBERule()
            {
            }

            protected override bool CoreIsDependentOf(BOPropertyId propertyId)
            {
                return propertyId.IsAnyOf(PropertyIds.Land, PropertyIds.Building, PropertyIds.Equipment);
            }

            internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
            {
                var distribution = (AssetDistribution)component;

                var land = distribution.dataBuffer.Land;
                var building = distribution.dataBuffer.Building;
                var equipment = distribution.dataBuffer.Equipment;

                // valid when everything has been set to null
                if (land == null && building == null && equipment == null)
                    return true;

                // Lifted nullable addition gives null if any share is null, so a partial entry
                // such as 0.5, 0.5, null gets a null sum, misses both valid cases and fails.
                var sum = land + building + equipment;

                // valid when everything has been set and the sum is equal to 1
                if (land != null && building != null && equipment != null && Math.Round(sum.Value, 10) == 1)
                    return true;

                // All three shares are flagged together, nulls included, because the error belongs
                // to the combination and not to any single value.
                errorInfo.InvalidProperties.Add(PropertyIds.Land, LandProperty.GetDescriptor().GetDescription(distribution), land);
                errorInfo.InvalidProperties.Add(PropertyIds.Building, BuildingProperty.GetDescriptor().GetDescription(distribution), building);
                errorInfo.InvalidProperties.Add(PropertyIds.Equipment, EquipmentProperty.GetDescriptor().GetDescription(distribution), equipment);

                errorInfo.Message = BOExceptionMessage.AssetDistribution_LBE;               
                return false;
            }
        }

        #endregion

        #region StartDateProperty [Date Property]

        /// <summary>
        /// Descriptor for the start of the period. It is a singleton: the constructor is private
        /// and GetDescriptor returns the one static instance.
        /// </summary>
        public sealed class StartDateProperty : BOAssetDatePropertyDescriptor<AssetDistribution>
	    {
	        [DebuggerStepThrough]
	        public static StartDateProperty GetDescriptor()
	        {
	            return StartDateProperty.sharedDescriptor;
	        }
	
	        private StartDateProperty() : base(PropertyIds.StartDate)
	        {
	        }
	
	        protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
	        {
	            return BOPropertyDescription.StartYear.Value;
	        }
	
	        protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
	        {
	            return true;
	        }
	
	        /// <summary>
	        /// The value comes straight from the buffer's Period.Start.
	        /// </summary>
	        protected override BOPropertyValue<TimeFrame> CoreGetValue(AssetDistribution component)
	        {
                return component.dataBuffer.Period.Start.ToPropertyValue();
	        }
	
	        /// <summary>
	        /// Sets the start. If the period has no end yet, the end is made equal to the new
	        /// start, so setting S on a fresh item yields the period S to S.
	        /// </summary>
	        protected override void CoreSetValue(AssetDistribution component, BOPropertyValue<TimeFrame> value)
	        {
                component.dataBuffer.Period.Start = value.Value;

                if (!component.dataBuffer.Period.HasEnd)
                {
                    component.dataBuffer.Period.End = component.dataBuffer.Period.Start;
                    // End was changed without going through its own setter, so its dependent rules
                    // (required, period and UniqueKeyRule) are invalidated so they run again.
                    component.ValidationManager.Invalidate(PropertyIds.EndDate);
                }
	        }
	
	        /// <summary>
	        /// Created once during type initialisation; every GetDescriptor call returns this same
	        /// instance.
	        /// </summary>
	        private static readonly StartDateProperty sharedDescriptor = new StartDateProperty();
	    }

	    #endregion
        
        #region EndDateProperty [Date Property]

        /// <summary>
        /// Singleton descriptor for the end of the period, built the same way as StartDateProperty.
        /// </summary>
        public sealed class EndDateProperty : BOAssetDatePropertyDescriptor<AssetDistribution>
        {
            [DebuggerStepThrough]
            public static EndDateProperty GetDescriptor()
            {
                return EndDateProperty.sharedDescriptor;
            }
    
            private EndDateProperty() : base(PropertyIds.EndDate)
            {
            }
    
            protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
            {
                return BOPropertyDescription.EndYear.Value;
            }
    
            protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
            {
                return true;
            }
    
            protected override BOPropertyValue<TimeFrame> CoreGetValue(AssetDistribution component)
            {
                return component.dataBuffer.Period.End.ToPropertyValue();
            }
    
            /// <summary>
            /// Only the end is written; unlike the start setter, it never adjusts the other end,
            /// and the order of the two ends is left to the validation rules.
            /// </summary>
            protected override void CoreSetValue(AssetDistribution component, BOPropertyValue<TimeFrame> value)
            {
                component.dataBuffer.Period.End = value.Value;
            }
    
            private static readonly EndDateProperty sharedDescriptor = new EndDateProperty();
        }

        #endregion

        #region InterestRateProperty [Decimal Property]

        /// <summary>
        /// Singleton descriptor for the rate: it is required, limited to a 0 to 100 range with
        /// exclusive bounds, and has 5 decimal places of precision.
        /// </summary>
        public sealed class InterestRateProperty : BODecimalPropertyDescriptor<AssetDistribution>
	    {
	        [DebuggerStepThrough]
	        public static InterestRateProperty GetDescriptor()
	        {
	            return InterestRateProperty.sharedDescriptor;
	        }
	
	        private InterestRateProperty() : base(PropertyIds.Interest)
	        {
	        }
	
	        protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
	        {
	            return true;
	        }
	
	        protected override ValueRange<double> CoreGetRange(IComponentContext context)
	        {
	            return BORangeBoundValueTypePropertyDescriptor<AssetDistribution, double>.Range(0, 100, RangeBounds.Exclusive);
	        }
	
	        protected override int? CoreGetPrecision(IComponentContext context)
	        {
	            return 5;
	        }
	
	        /// <summary>
	        /// A stored 0 is returned as EmptyValue rather than as 0, so a zero rate reads the same
	        /// as an unset one.
	        /// </summary>
	        protected override BOPropertyValue<double> CoreGetValue(AssetDistribution component)
	        {
	            if (component.dataBuffer.InterestRate == 0)
	                return AssetDistribution.InterestRateProperty.EmptyValue;
	
	            return component.dataBuffer.InterestRate;
	        }
	
	        /// <summary>
	        /// value.Value is stored as it is; reading it back maps 0 to empty.
	        /// </summary>
	        protected override void CoreSetValue(AssetDistribution component, BOPropertyValue<double> value)
	        {
	            component.dataBuffer.InterestRate = value.Value;
	        }
	
	        private static readonly InterestRateProperty sharedDescriptor = new InterestRateProperty();
	    }

	    #endregion

        #region LandProperty [Nullable Decimal Property]

        /// <summary>
        /// Singleton descriptor for the land share. The buffer keeps a nullable double, converted
        /// through ToPropertyValue on read and ToNullable on write.
        /// </summary>
        public sealed class LandProperty : BOAssetLBEPropertyDescriptor<AssetDistribution>
        {
            [DebuggerStepThrough]
            public static LandProperty GetDescriptor()
            {
                return LandProperty.sharedDescriptor;
            }

            private LandProperty() : base(PropertyIds.Land)
            {
            }

            protected override BOPropertyValue<double> CoreGetValue(AssetDistribution component)
            {
                return component.dataBuffer.Land.ToPropertyValue();
            }

            /// <summary>
            /// ToNullable turns the property value into the buffer's double? form, and LBERule then
            /// checks the three shares together.
            /// </summary>
            protected override void CoreSetValue(AssetDistribution component, BOPropertyValue<double> value)
            {
                component.dataBuffer.Land = value.ToNullable();
            }

            private static readonly LandProperty sharedDescriptor = new LandProperty();
        }

        #endregion
        
        #region BuildingProperty [Nullable Decimal Property]

        /// <summary>
        /// Singleton descriptor for the building share, with the same nullable storage as
        /// LandProperty.
        /// </summary>
        public sealed class BuildingProperty : BOAssetLBEPropertyDescriptor<AssetDistribution>
        {
            [DebuggerStepThrough]
            public static BuildingProperty GetDescriptor()
            {
                return BuildingProperty.sharedDescriptor;
            }

            private BuildingProperty() : base(PropertyIds.Building)
            {
            }

            protected override BOPropertyValue<double> CoreGetValue(AssetDistribution component)
            {
                return component.dataBuffer.Building.ToPropertyValue();
            }

            /// <summary>
            /// Stores the share as a nullable; a change here triggers LBERule, which depends on
            /// Building.
            /// </summary>
            protected override void CoreSetValue(AssetDistribution component, BOPropertyValue<double> value)
            {
                component.dataBuffer.Building = value.ToNullable();
            }

            private static readonly BuildingProperty sharedDescriptor = new BuildingProperty();
        }

        #endregion

        #region EquipmentProperty [Nullable Decimal Property]

        /// <summary>
        /// Singleton descriptor for the equipment share, the third value that LBERule adds up.
        /// </summary>
        public sealed class EquipmentProperty : BOAssetLBEPropertyDescriptor<AssetDistribution>
        {
            [DebuggerStepThrough]
            public static EquipmentProperty GetDescriptor()
            {
                return EquipmentProperty.sharedDescriptor;
            }

            private EquipmentProperty() : base(PropertyIds.Equipment)
            {
            }

            protected override BOPropertyValue<double> CoreGetValue(AssetDistribution component)
            {
                return component.dataBuffer.Equipment.ToPropertyValue();
            }

            /// <summary>
            /// Stores the share as a nullable, using the same conversion as the land and building
            /// setters.
            /// </summary>
            protected override void CoreSetValue(AssetDistribution component, BOPropertyValue<double> value)
            {
                component.dataBuffer.Equipment = value.ToNullable();
            }

            private static readonly EquipmentProperty sharedDescriptor = new EquipmentProperty();
        }

        #endregion
	}
}
