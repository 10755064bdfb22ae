/*
 * Models one burden pool override row of an asset table: a burden pool, an optional period in the
 * parent table's timescale, and land, building and equipment shares. Values live in the data
 * buffer. UpdateContent fills the buffer from a BurdenPoolOverride DTO, PushContent writes it
 * back, and DataEquals compares two buffers. Public properties read and write the buffer through
 * shared per-property descriptors. A static rule list checks that the required values are set,
 * that the dates are set together and in order, that same-pool periods don't overlap among
 * siblings, and that the three shares sum to one.
 */
using System;
using System.Diagnostics;
using System.Linq;

using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core.DTO;
using static VALNOTEC.ProPricer.Data.Core.DTO.AssetTableData;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;


namespace VALNOTEC.ProPricer.Model
{
	[BODescriptorType(typeof(AssetBurdenPoolOverride.Descriptor))]
	public sealed class AssetBurdenPoolOverride : ChildEntity<AssetTable, AssetBurdenPoolOverrideCollection, AssetBurdenPoolOverride, BurdenPoolOverride, AssetBurdenPoolOverrideDataBuffer, BOEditContext<AssetBurdenPoolOverrideDataBuffer>>.BMObject, IAssetTableElement, IPeriodProvider
	{
		#region Descriptor

		/// <summary>
		/// Maps this class's property ids to their shared descriptors and passes any other id to
		/// the base descriptor.
		/// </summary>
		sealed class Descriptor: BODescriptor
		{
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.BurdenPool) return BurdenPoolProperty.GetDescriptor();

				if (propertyId == PropertyIds.StartDate) return StartDateProperty.GetDescriptor();
				if (propertyId == PropertyIds.EndDate) return EndDateProperty.GetDescriptor();
				if (propertyId == PropertyIds.Land) return LandProperty.GetDescriptor();
				if (propertyId == PropertyIds.Building) return BuildingProperty.GetDescriptor();
				if (propertyId == PropertyIds.Equipment) return EquipmentProperty.GetDescriptor();

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		#endregion

		#region Constructor

		private AssetBurdenPoolOverride()
		{
		}

		#endregion

		#region Overrides

		protected override string GetComponentTitle()
		{
			return BurdenPool.GetNameOrDefault();
		}

		protected override void OnInitializeNew() 
		{
			base.OnInitializeNew();

			// A new override gets a period built from the parent table's internal timescale, so
			// its unit follows the table.
			this.dataBuffer.Period = new TimePeriod(this.Parent.InternalTimescale);
		}

		#endregion

		#region Business Properties and Methods

		#region Overrides

		protected override void UpdateContent(BurdenPoolOverride source)
		{
			var timescale = Parent.InternalTimescale;

			// The stored pool id is turned into the pool object held by the parent library.
			// DataEquals compares pools by reference, so equal buffers must hold the same resolved
			// instance.
			this.dataBuffer.BurdenPool = this.ParentLibrary.BurdenPools.Resolve(source.BurdenPoolId);
			// The DTO period is read in the parent's timescale, the same one OnInitializeNew uses.
			this.dataBuffer.Period = source.Period.GetContent(timescale);
			this.dataBuffer.Land = source.Land;
			this.dataBuffer.Building = source.Building;
			this.dataBuffer.Equipment = source.Equipment;
		}

		protected override void PushContent(ref BurdenPoolOverride target)
		{
			// This reads the pool's Id and the Value of each nullable share, so the buffer must
			// hold a pool and all three shares when content is pushed. The required-property rules
			// check exactly these four values.
			target.BurdenPoolId = this.dataBuffer.BurdenPool.Id;
			target.Period.SetContent(this.dataBuffer.Period);
			target.Land = this.dataBuffer.Land.Value;
			target.Building = this.dataBuffer.Building.Value;
			target.Equipment = this.dataBuffer.Equipment.Value;
		}

		protected override bool DataEquals(AssetBurdenPoolOverrideDataBuffer x, AssetBurdenPoolOverrideDataBuffer y)
		{
			// The pool is matched by identity, while the period and the three shares are matched
			// by value.
			return object.ReferenceEquals(x.BurdenPool, y.BurdenPool) 
				&& x.Period == y.Period
				&& x.Land == y.Land
				&& x.Building == y.Building
				&& x.Equipment == y.Equipment;
		}
		
		protected override BusinessObject GetAccessTagSetProvider()
		{
			// Access tags come from the assigned pool, and the result is null when there is no
			// buffer.
			return this.dataBuffer?.BurdenPool;
		}

		#endregion

		#region Validation

		/// <summary>
		/// One array is shared by every instance and returned as is by GetValidationRules. The
		/// rules hold no per-object state and receive the object in Validate.
		/// </summary>
		private static readonly BOValidationRule[] rules = new BOValidationRule[]
		{
			new BORequiredPropertyRule(BurdenPoolProperty.GetDescriptor()),
			new BORequiredPropertyRule(LandProperty.GetDescriptor()),
			new BORequiredPropertyRule(BuildingProperty.GetDescriptor()),
			new BORequiredPropertyRule(EquipmentProperty.GetDescriptor()),

			new BORequiredTogetherRule(StartDateProperty.GetDescriptor(), EndDateProperty.GetDescriptor()),
			new BOPeriodRule(StartDateProperty.GetDescriptor(), EndDateProperty.GetDescriptor()),

			new UniqueKeyRule(),
			new LBERule()
		};

		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		/// <summary>
		/// Rejects an override whose pool matches a sibling's pool when the two periods intersect.
		/// </summary>
		public sealed class UniqueKeyRule : BOValidationRule
		{
			internal UniqueKeyRule()
			{
			}

			protected override bool CoreIsDependentOf(BOPropertyId propertyId)
			{
				// The rule is rechecked only when the pool or either date changes.
				return propertyId.IsAnyOf(PropertyIds.BurdenPool, PropertyIds.StartDate, PropertyIds.EndDate);
			}

			internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
			{
				var target = (AssetBurdenPoolOverride)component;

				var burdenPool = target.dataBuffer.BurdenPool;
				var period = target.dataBuffer.Period;

				// The rule scans every other item in the parent collection and stops at the first
				// conflict, so at most one clash is reported.
				foreach (var item in target.parentCollection.items)
					if (item != target)
					{
						if (item.dataBuffer.BurdenPool == burdenPool && item.dataBuffer.Period.Intersect(period))
						{
							// When the target's period has no duration, only the pool is flagged.
							// Otherwise the pool, start and end are all flagged, with a message
							// that names both the pool and the period.
							if (!period.HasDuration)
							{
								errorInfo.InvalidProperties.Add(PropertyIds.BurdenPool, BurdenPoolProperty.GetDescriptor().GetDescription(target), burdenPool);
								errorInfo.Message = ExceptionMessage.Format(BOExceptionMessage.UniquenessViolated, component.ComponentDescription);
								errorInfo.Message = BOExceptionMessage.UniquenessViolated_AssetBurdenPool;
							}
							else
							{
								errorInfo.InvalidProperties.Add(PropertyIds.BurdenPool, BurdenPoolProperty.GetDescriptor().GetDescription(target), burdenPool);
								errorInfo.InvalidProperties.Add(PropertyIds.StartDate, StartDateProperty.GetDescriptor().GetDescription(target), period.Start);
								errorInfo.InvalidProperties.Add(PropertyIds.EndDate, EndDateProperty.GetDescriptor().GetDescription(target), period.End);

								errorInfo.Message = BOExceptionMessage.UniquenessViolated_AssetBurdenPoolAndPeriod;
							}

							return false;
						}
					}

				return true;
			}
		}

		/// <summary>
		/// Requires land, building and equipment to add up to exactly one after rounding.
		/// </summary>
		public sealed class LBERule : BOValidationRule
		{
			internal LBERule()
			{
			}

			protected override bool CoreIsDependentOf(BOPropertyId propertyId)
			{
				// The rule is rechecked only when one of the three shares changes.
				return propertyId.IsAnyOf(PropertyIds.Land, PropertyIds.Building, PropertyIds.Equipment);
			}

			internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
			{
				var target = (AssetBurdenPoolOverride)component;

				// A missing share is left to the required rules, so the sum is checked only
				// when all three shares are set.
				if (!target.dataBuffer.Land.HasValue || !target.dataBuffer.Building.HasValue || !target.dataBuffer.Equipment.HasValue)
					return true;

				var land = target.dataBuffer.Land.Value;
				var building = target.dataBuffer.Building.Value;
				var equipment = target.dataBuffer.Equipment.Value;

				// Rounding to ten decimals absorbs binary fraction error, so a sum such as
				// 0.9999999999999999 counts as 1 and passes. A sum of 0.2 + 0.3 + 0.4 = 0.9 fails.
				if (Math.Round(land + building + equipment, 10) == 1)
					return true;

				// All three shares are marked, since the sum cannot show which one is off.
				errorInfo.InvalidProperties.Add(PropertyIds.Land, LandProperty.GetDescriptor().GetDescription(target), land);
				errorInfo.InvalidProperties.Add(PropertyIds.Building, BuildingProperty.GetDescriptor().GetDescription(target), building);
				errorInfo.InvalidProperties.Add(PropertyIds.Equipment, EquipmentProperty.GetDescriptor().GetDescription(target), equipment);

				errorInfo.Message = BOExceptionMessage.AssetBurdenPoolOverride_LBE;

				return false;
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Reads and writes go through the shared descriptor rather than the buffer, so the
		/// framework's property handling applies.
		/// </summary>
		public BurdenPool BurdenPool
		{
			get { return BurdenPoolProperty.GetDescriptor().GetValue(this); }
			set { BurdenPoolProperty.GetDescriptor().SetValue(this, value); }
		}

		public sealed class BurdenPoolProperty : BOReferencePropertyDescriptor<AssetBurdenPoolOverride, BurdenPool>
		{
			#region Initialization

			/// <summary>
			/// One descriptor instance serves every override. It holds no per-object state and gets
			/// the component in each call.
			/// </summary>
			private static readonly BurdenPoolProperty sharedDescriptor = new BurdenPoolProperty();

			[DebuggerStepThrough]
			public static BurdenPoolProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			BurdenPoolProperty() : base(PropertyIds.BurdenPool)
			{
			}

			#endregion

			#region Overrides

			/// <summary>
			/// A pool is always required, matching the BORequiredPropertyRule in the rule list.
			/// </summary>
			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			protected override BOPropertyValue<BurdenPool> CoreGetValue(AssetBurdenPoolOverride component)
			{
				return component.dataBuffer.BurdenPool;
			}

			protected override void CoreSetValue(AssetBurdenPoolOverride component, BOPropertyValue<BurdenPool> value)
			{
				component.dataBuffer.BurdenPool = value.Value;
			}

			#endregion
		}

		/// <summary>
		/// Null means the period has no start.
		/// </summary>
		public TimeFrame? StartDate
		{
			get { return StartDateProperty.GetDescriptor().GetNullableValue(this); }
			set { StartDateProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		public sealed class StartDateProperty : BOAssetDatePropertyDescriptor<AssetBurdenPoolOverride>
		{
			#region Initialization

			private static readonly StartDateProperty sharedDescriptor = new StartDateProperty();

			[DebuggerStepThrough]
			public static StartDateProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			StartDateProperty() : base(PropertyIds.StartDate)
			{
			}

			#endregion

			#region Overrides

			protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
			{
				return BOPropertyDescription.StartYear.Value;
			}

			protected override BOPropertyValue<TimeFrame> CoreGetValue(AssetBurdenPoolOverride component)
			{
				return component.dataBuffer.Period.Start.ToPropertyValue();
			}

			protected override void CoreSetValue(AssetBurdenPoolOverride component, BOPropertyValue<TimeFrame> value)
			{
				// Setting a start while no end exists copies the start into the end. For example,
				// entering 2025 alone gives 2025 to 2025. The end date's validation is then
				// invalidated, because its value changed without its own setter running.
				component.dataBuffer.Period.Start = value.ToNullable();

				if (component.dataBuffer.Period.HasStart && !component.dataBuffer.Period.HasEnd)
				{
					component.dataBuffer.Period.End = component.dataBuffer.Period.Start;
					component.ValidationManager.Invalidate(PropertyIds.EndDate);
				}
			}

			#endregion
		}

		public TimeFrame? EndDate
		{
			get { return EndDateProperty.GetDescriptor().GetNullableValue(this); }
			set { EndDateProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		public sealed class EndDateProperty : BOAssetDatePropertyDescriptor<AssetBurdenPoolOverride>
		{
			#region Initialization

			private static readonly EndDateProperty sharedDescriptor = new EndDateProperty();

			[DebuggerStepThrough]
			public static EndDateProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			EndDateProperty() : base(PropertyIds.EndDate)
			{
			}

			#endregion

			#region Overrides

			protected override BOPropertyAttribute<string> CoreGetDescription(IComponentContext context)
			{
				return BOPropertyDescription.EndYear.Value;
			}

			protected override BOPropertyValue<TimeFrame> CoreGetValue(AssetBurdenPoolOverride component)
			{
				return component.dataBuffer.Period.End.ToPropertyValue();
			}

			protected override void CoreSetValue(AssetBurdenPoolOverride component, BOPropertyValue<TimeFrame> value)
			{
				// Unlike the start setter, this never touches the other bound, so clearing the end
				// leaves the start in place.
				component.dataBuffer.Period.End = value.ToNullable();
			}

			#endregion
		}

		/// <summary>
		/// The stored period is returned as is, with open bounds left open. Callers that need
		/// concrete bounds use ActualPeriod.
		/// </summary>
		public TimePeriod Period
		{
			get
			{
				EnsureIsAccessible();
				return this.dataBuffer.Period;
			}
		}

		/// <summary>
		/// An override with neither a start nor an end covers the workspace's system period in the
		/// same unit. A period with only one bound set is returned unchanged.
		/// </summary>
		public TimePeriod ActualPeriod
		{
			get
			{
				EnsureIsAccessible();

				if (!this.dataBuffer.Period.HasStart && !this.dataBuffer.Period.HasEnd)
				{
					return ParentWorkspace.SystemSettings.GetSystemPeriod(this.dataBuffer.Period.Unit) ;
				}

				return this.dataBuffer.Period;
			}
		}

		/// <summary>
		/// The land share is one of three shares that LBERule requires to sum to one.
		/// </summary>
		public double Land
		{
			get { return LandProperty.GetDescriptor().GetValue(this); }
			set { LandProperty.GetDescriptor().SetValue(this, value); }
		}

		public sealed class LandProperty : BOAssetLBEPropertyDescriptor<AssetBurdenPoolOverride>
		{
			#region Initialization

			private static readonly LandProperty sharedDescriptor = new LandProperty();

			[DebuggerStepThrough]
			public static LandProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			LandProperty() : base(PropertyIds.Land)
			{
			}

			#endregion

			#region Overrides

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			protected override BOPropertyValue<double> CoreGetValue(AssetBurdenPoolOverride component)
			{
				return component.dataBuffer.Land.ToPropertyValue();
			}

			protected override void CoreSetValue(AssetBurdenPoolOverride component, BOPropertyValue<double> value)
			{
				// The buffer keeps the share as a nullable value, so the required rule can detect
				// a missing share.
				component.dataBuffer.Land = value.Value;
			}

			#endregion
		}

		/// <summary>
		/// The building share follows the same pattern as Land: a descriptor-backed, required
		/// share.
		/// </summary>
		public double Building
		{
			get { return BuildingProperty.GetDescriptor().GetValue(this); }
			set { BuildingProperty.GetDescriptor().SetValue(this, value); }
		}

		public sealed class BuildingProperty : BOAssetLBEPropertyDescriptor<AssetBurdenPoolOverride>
		{
			#region Initialization

			private static readonly BuildingProperty sharedDescriptor = new BuildingProperty();

			[DebuggerStepThrough]
			public static BuildingProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			BuildingProperty() : base(PropertyIds.Building)
			{
			}

			#endregion

			#region Overrides

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			protected override BOPropertyValue<double> CoreGetValue(AssetBurdenPoolOverride component)
			{
				return component.dataBuffer.Building.ToPropertyValue();
			}

			protected override void CoreSetValue(AssetBurdenPoolOverride component, BOPropertyValue<double> value)
			{
				component.dataBuffer.Building = value.Value;
			}

			#endregion
		}

		/// <summary>
		/// The equipment share also follows the Land pattern. It is the third term in LBERule's
		/// sum.
		/// </summary>
		public double Equipment
		{
			get { return EquipmentProperty.GetDescriptor().GetValue(this); }
			set { EquipmentProperty.GetDescriptor().SetValue(this, value); }
		}

		public sealed class EquipmentProperty : BOAssetLBEPropertyDescriptor<AssetBurdenPoolOverride>
		{
			#region Initialization

			private static readonly EquipmentProperty sharedDescriptor = new EquipmentProperty();

			[DebuggerStepThrough]
			public static EquipmentProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			EquipmentProperty() : base(PropertyIds.Equipment)
			{
			}

			#endregion

			#region Overrides

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			protected override BOPropertyValue<double> CoreGetValue(AssetBurdenPoolOverride component)
			{
				return component.dataBuffer.Equipment.ToPropertyValue();
			}

			protected override void CoreSetValue(AssetBurdenPoolOverride component, BOPropertyValue<double> value)
			{
				component.dataBuffer.Equipment = value.Value;
			}

			#endregion
		}
		#endregion

		#endregion
	}
}
