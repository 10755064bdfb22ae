/*
 * Represents one row of a burden rate table: a burden pool, an optional effective date, rates
 * keyed by period and burden cost element position, and caps keyed by year and position.
 * UpdateContent fills the edit buffer from a stored data record, and PushContent writes it back,
 * one data-flag group at a time (Master, Rates, Caps). Nested property descriptors are the get/set
 * path for the pool, the date and every single rate or cap cell. Their setters write the buffer
 * and then notify the lazily created RateCollection or CapCollection. That notification bumps a
 * version, which makes running enumerations fail. Modification flags come from comparing the
 * buffer with the original buffer, group by group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.General.Rules;
using VALNOTEC.ProPricer.Model.Operations;

namespace VALNOTEC.ProPricer.Model
{
	[BODescriptorType(typeof(Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.Element))]
	[BMDefaultDataFlags(CoreDataFlags.Master | CoreDataFlags.Detail | CoreDataFlags.Detail1)]
	public sealed class BurdenRateTableElement
		: BusinessEntity<BurdenRateTable, BurdenRateTableElementCollection, BurdenRateTableElement, BurdenRateTableElementData, BurdenRateTableElementDataBuffer, BOEditContext<BurdenRateTableElementDataBuffer>>.BMObject,
			IEffectiveDateProvider, ICopyProcessor<BurdenRateTableElement, CopyOptions>, ICopyable<BurdenRateTableElement>, ILibraryCurrencyChangeTarget
	{
		/// <summary>
		/// Shared by all instances: the burden pool must be set and must not repeat among sibling
		/// elements.
		/// </summary>
		static readonly BOValidationRule[] rules = new BOValidationRule[]
			{
				new BORequiredPropertyRule(BurdenPoolProperty.GetDescriptor()),
				new BOUniqueKeyRule<BurdenPool>(BurdenPoolProperty.GetDescriptor()),
			};

		/// <summary>
		/// Created lazily on first access to Rates or Caps. While they are null, the change
		/// notifications below do nothing.
		/// </summary>
		RateCollection rates;
		CapCollection caps;

		/// <summary>
		/// This element's handle in the parent collection's burden pool index, kept current by
		/// UpdateIndexes.
		/// </summary>
		internal BOKeyIndex<BurdenPool, BurdenRateTableElement>.Handle burdenPoolIndexHandle;

		/// <summary>
		/// Rates map to CoreDataFlags.Detail and Caps to CoreDataFlags.Detail1, so the Rates and
		/// Caps getters, which pass those core flags directly, use the same groups.
		/// </summary>
		internal new sealed class DataFlags : BusinessEntity.DataFlags
		{
			internal const CoreDataFlags Rates = CoreDataFlags.Detail;
			internal const CoreDataFlags Caps = CoreDataFlags.Detail1;
			internal const CoreDataFlags All = Master | Rates | Caps;

			DataFlags()
			{
				;
			}
		}

		BurdenRateTableElement()
		{
			;
		}

		/// <summary>
		/// Indexes are refreshed first so the lookup sees pending pool edits. The element finding
		/// only itself passes. When two elements share a pool, each of them reports the error.
		/// </summary>
		internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
		{
			EditManager.UpdateIndexes(parentCollection);

			foreach (var item in parentCollection.burdenPoolIndex.FindAll(this.dataBuffer.BurdenPool))
				if (item != this)
				{
					sender.SetErrorInfo(this, ref errorInfo);
					return false;
				}

			return true;
		}

		/// <summary>
		/// Registers the element's current pool in the parent collection's index after the base
		/// indexes are updated.
		/// </summary>
		internal override void UpdateIndexes()
		{
			base.UpdateIndexes();

			parentCollection.burdenPoolIndex.Update(this);
		}

		protected override string GetComponentTitle()
		{
			return this.BurdenPool.GetNameOrDefault();
		}

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();
		}

		/// <summary>
		/// Only the groups whose flag is set on the source are loaded; the other groups in the
		/// buffer stay as they were. Each loaded group is cleared and refilled, so rows missing
		/// from the source don't survive. The wrapper collection is then notified.
		/// </summary>
		protected override void UpdateContent(BurdenRateTableElementData source)
		{
			if (source.GetDataFlags(DataFlags.Master))
			{
				// The stored pool id is resolved against the parent library's burden pools, and
				// the effective date is truncated to a day frame.
				dataBuffer.BurdenPool = ParentLibrary.BurdenPools.Resolve(source.BurdenPoolId);
				dataBuffer.EffectiveDate = source.EffectiveDate.ToTimeFrame(TimeUnit.Day);
			}
			if (source.GetDataFlags(DataFlags.Rates))
			{
				// Rate periods are converted to the parent table's timescale, because rate keys
				// are always held in that timescale.
				var timescale = this.Parent.Timescale;

				dataBuffer.Rates.Clear();
				dataBuffer.Rates.EnsureCapacity(source.Rates.Count);
				foreach (var i in source.Rates)
					dataBuffer.Rates.Add(new TimephasedBurdenCostPosition(i.Period.ToTimeFrame(timescale), i.Position), i.Value);

				OnRatesDataChanged();
			}
			if (source.GetDataFlags(DataFlags.Caps))
			{
				var timescale = this.Parent.Timescale;

				dataBuffer.Caps.Clear();
				dataBuffer.Caps.EnsureCapacity(source.Caps.Count);
				foreach (var i in source.Caps)
					dataBuffer.Caps.Add(new TimephasedBurdenCostPosition(TimeFrame.FromYear(i.Year), i.AlgorithmElement), i.Value);

				OnCapsDataChanged();
			}
		}

		/// <summary>
		/// The reverse of UpdateContent, again limited to the flagged groups. Positions are
		/// narrowed to short; the descriptor constructors keep indexed positions below
		/// Int16.MaxValue. Caps keep only the year of their period.
		/// </summary>
		protected override void PushContent(BurdenRateTableElementData target)
		{
			if (target.GetDataFlags(DataFlags.Master))
			{
				target.BurdenPoolId = dataBuffer.BurdenPool.Id;
				target.EffectiveDate = (DateTime?)dataBuffer.EffectiveDate;
			}
			if (target.GetDataFlags(DataFlags.Rates))
			{
				target.Rates = new DataContainer<BurdenRateTableElementData.Rate>(dataBuffer.Rates.Count);

				foreach (var i in dataBuffer.Rates)
					target.Rates.Add(new BurdenRateTableElementData.Rate((DateTime)i.Key.Period, (short)i.Key.Position, i.Value));
			}
			if (target.GetDataFlags(DataFlags.Caps))
			{
				target.Caps = new DataContainer<BurdenRateTableElementData.Cap>(dataBuffer.Caps.Count);

				foreach (var i in dataBuffer.Caps)
					target.Caps.Add(new BurdenRateTableElementData.Cap(i.Key.Period.Year, (short)i.Key.Position, i.Value));
			}
		}

		/// <summary>
		/// For the rate and cap groups, a buffer that holds the group and one that does not count
		/// as different. Two buffers that both lack the group count as equal without comparing
		/// content.
		/// </summary>
		static bool MasterDataEquals(BurdenRateTableElementDataBuffer x, BurdenRateTableElementDataBuffer y)
		{
			return x.BurdenPool == y.BurdenPool && x.EffectiveDate == y.EffectiveDate;
		}
		static bool RateDataEquals(BurdenRateTableElementDataBuffer x, BurdenRateTableElementDataBuffer y)
		{
			return x.GetDataFlags(DataFlags.Rates) == y.GetDataFlags(DataFlags.Rates) && (!x.GetDataFlags(DataFlags.Rates) || x.Rates.Equals(y.Rates));
		}
		static bool CapDataEquals(BurdenRateTableElementDataBuffer x, BurdenRateTableElementDataBuffer y)
		{
			return x.GetDataFlags(DataFlags.Caps) == y.GetDataFlags(DataFlags.Caps) && (!x.GetDataFlags(DataFlags.Caps) || x.Caps.Equals(y.Caps));
		}

		/// <summary>
		/// Each group's flag is set separately. For example, editing only a cap sets the Caps flag
		/// and leaves Master and Rates clear.
		/// </summary>
		protected override void UpdateModificationFlags()
		{
			editContext.SetModificationFlags(DataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
			editContext.SetModificationFlags(DataFlags.Rates, !RateDataEquals(dataBuffer, editContext.OriginalDataBuffer));
			editContext.SetModificationFlags(DataFlags.Caps, !CapDataEquals(dataBuffer, editContext.OriginalDataBuffer));
		}

		/// <summary>
		/// Both wrappers are notified so their version changes and listeners refresh after the
		/// buffer is replaced.
		/// </summary>
		protected override void OnDataBufferChanged()
		{
			base.OnDataBufferChanged();

			OnRatesDataChanged();
			OnCapsDataChanged();
		}

		/// <summary>
		/// Access tags come from the burden pool. With no buffer the result is null.
		/// </summary>
		protected override BusinessObject GetAccessTagSetProvider()
		{
			return dataBuffer?.BurdenPool;
		}

		protected override BOValidationRule[] GetValidationRules()
		{
			return rules;
		}

		public BurdenPool BurdenPool
		{
			get { return BurdenPoolProperty.GetDescriptor().GetValue(this); }
			set { BurdenPoolProperty.GetDescriptor().SetValue(this, value); }
		}

		public TimeFrame? EffectiveDate
		{
			get { return EffectiveDateProperty.GetDescriptor().GetNullableValue(this); }
			set { EffectiveDateProperty.GetDescriptor().SetNullableValue(this, value); }
		}

		/// <summary>
		/// Runs under the synchronization scope. Before the first creation the Detail data is made
		/// available, and after that the same instance is returned.
		/// </summary>
		public RateCollection Rates
		{
			get
			{
				using (var scope = this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();

					if (rates == null)
					{
						EnsureDataIsAvailable(CoreDataFlags.Detail);
						rates = new RateCollection(this);
					}

					return rates;
				}
			}
		}
		/// <summary>
		/// Same pattern as Rates, using the Detail1 (caps) data.
		/// </summary>
		public CapCollection Caps
		{
			get
			{
				using (var scope = this.OpenSynchronizationScope())
				{
					EnsureIsAccessible();

					if (caps == null)
					{
						EnsureDataIsAvailable(CoreDataFlags.Detail1);
						caps = new CapCollection(this);
					}

					return caps;
				}
			}
		}

		public void CopyTo(BurdenRateTableElement target)
		{
			Core.Extensions.DoCopyTo(this, target, CopyOptions.Default);
		}
		public void CopyTo(BurdenRateTableElement target, CopyOptions options)
		{
			Core.Extensions.DoCopyTo(this, target, options);
		}
		/// <summary>
		/// Does nothing unless content copying is requested. Rate and cap keys are periods in the
		/// parent table's timescale and positions in its algorithm, so both parents must match or
		/// the same keys would name different cells.
		/// </summary>
		void ICopyProcessor<BurdenRateTableElement, CopyOptions>.CopyTo(BurdenRateTableElement target, CopyOptions options)
		{
			if (!options.Content)
				return;

			this.EnsureSameComponentContext(target);

			if (this.Parent.DataBuffer.Timescale != target.Parent.DataBuffer.Timescale
				|| this.Parent.DataBuffer.Algorithm != target.Parent.DataBuffer.Algorithm)
				throw new ProPricerException(BOExceptionMessage.InconsistentParents);

			// The target keeps its own pool when it has one. Only a target with no pool takes the
			// source's pool through the imported content.
			var temp = target.dataBuffer.BurdenPool;

			target.ImportContent(this.ExportContent(), CoreDataFlags.None);

			if (temp != null)
				target.dataBuffer.BurdenPool = temp;
		}

		protected override string CoreDebugDisplay()
		{
			return "Burden Pool: \"" + this.BurdenPool.Name + "\" " + DebugDisplay_State();
		}

		void OnRatesDataChanged()
		{
			if (rates != null)
				rates.OnChanged();
		}
		void OnCapsDataChanged()
		{
			if (caps != null)
				caps.OnChanged();
		}

		/// <summary>
		/// Zeroes the buffer so elements without a rate read 0, then writes each rate for the
		/// period at its element's TypeSetIndex. The buffer must be long enough for every
		/// TypeSetIndex. When two entries map to the same index, the later one wins.
		/// </summary>
		internal void GetRates(TimeFrame period, double[] buffer)
		{
			EnsureDataIsAvailable(CoreDataFlags.Detail);

			// Rate keys are looked up in the parent's internal timescale, so the requested period
			// is converted first.
			period = period.ConvertTo(this.Parent.InternalTimescale);

			var elements = Parent.DataBuffer.Algorithm.burdenCostElements;

			Array.Clear(buffer, 0, buffer.Length);

			foreach (var item in dataBuffer.Rates.FindAll(period))
				buffer[elements[item.Key.Position].TypeSetIndex] = item.Value;
		}
		/// <summary>
		/// Converts the period to a year and yields (position, value) pairs in position order. The
		/// LINQ query is deferred, so it reads the buffer when it is enumerated, not when it is
		/// called.
		/// </summary>
		internal IEnumerable<KeyValuePair<int, double>> GetCaps(TimeFrame period)
		{
			EnsureDataIsAvailable(CoreDataFlags.Detail1);

			period = period.ConvertTo(TimeUnit.Year);

			return dataBuffer.Caps.FindAll(period).OrderBy(item => item.Key.Position).Select(item => KeyValuePair.Create(item.Key.Position, item.Value));
		}

		private protected override void OnAlgorithmChangedCore(BusinessObject sender, AlgorithmChangedContext context)
		{
			// The non-short-circuit | makes both Rates and Caps update even when the first already
			// changed. The element is registered once if either one changed.
			if (dataBuffer.Rates.Update(context) | dataBuffer.Caps.Update(context))
				context.AddChangedObject(this);
		}

		/// <summary>
		/// Only cap values are converted on a currency change, so the element needs a change only
		/// when it has caps.
		/// </summary>
		bool ILibraryCurrencyChangeTarget.NeedsChange()
		{
			return dataBuffer.Caps.Count != 0;
		}
		void ILibraryCurrencyChangeTarget.Change(LibraryCurrencyChangeOperation operation)
		{
			// Each cap is multiplied by the exchange rate and rounded with 14 digits. For example,
			// a cap of 1000 at rate 0.85 becomes 850.
			const int roundDigits = 14;

			for (int i = 0; i < dataBuffer.Caps.Count; i++)
				dataBuffer.Caps.SetValueAt(i, PPMath.Round(dataBuffer.Caps.GetAt(i).Value * operation.GetExchangeRate(), roundDigits));
		}

		#region Descriptor

		sealed class Descriptor : BODescriptor
		{
			/// <summary>
			/// Fixed ids for the pool and the date are checked first. Then indexed or plain rate
			/// and cap ids are matched by their base id, and anything else falls back to the base
			/// descriptor.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.BurdenPool)
					return BurdenPoolProperty.GetDescriptor();
				if (propertyId == PropertyIds.EffectiveDate)
					return EffectiveDateProperty.GetDescriptor();
				{
					IBOPropertyDescriptor value;

					if (RateProperty.TryGetDescriptor(propertyId, out value))
						return value;
					if (CapProperty.TryGetDescriptor(propertyId, out value))
						return value;
				}

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		#endregion

		#region PropertyDescriptors

		#region BurdenPool

		/// <summary>
		/// A single shared descriptor. The pool is always required.
		/// </summary>
		public sealed class BurdenPoolProperty : BOReferencePropertyDescriptor<BurdenRateTableElement, BurdenPool>
		{
			static readonly BurdenPoolProperty sharedDescriptor = new BurdenPoolProperty();

			public static new BurdenPoolProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private BurdenPoolProperty()
				: base(PropertyIds.BurdenPool)
			{
				;
			}

			protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
			{
				return true;
			}

			protected override BOPropertyValue<BurdenPool> CoreGetValue(BurdenRateTableElement component)
			{
				return component.dataBuffer.BurdenPool;
			}

			/// <summary>
			/// Changing the pool fails while the element is in use, before any base value checks
			/// run.
			/// </summary>
			protected override void EnsureValidValue(BurdenRateTableElement component, BOPropertyValue<BurdenPool> value)
			{
				component.EnsureIsNotUsed();
				base.EnsureValidValue(component, value);
			}

			protected override void CoreSetValue(BurdenRateTableElement component, BOPropertyValue<BurdenPool> value)
			{
				component.dataBuffer.BurdenPool = value.Value;
			}
		}

		#endregion

		#region Rate

		/// <summary>
		/// The unindexed shared instance stands for the rate column as a whole. Each (period,
		/// position) overload builds a new indexed instance on every call; these are not cached.
		/// </summary>
		public sealed class RateProperty : BODecimalPropertyDescriptor<BurdenRateTableElement>
		{
			internal static readonly BOCorePropertyId BaseId = PropertyIds.Rate;

			static readonly RateProperty sharedDescriptor = new RateProperty(BaseId);

			public static new RateProperty GetDescriptor()
			{
				return sharedDescriptor;
			}
			public static RateProperty GetDescriptor(TimeFrame period, int position)
			{
				return new RateProperty(BaseId.Indexed(new TimephasedBurdenCostPosition(period, position)));
			}
			public static RateProperty GetDescriptor(TimeFrame period, BurdenCostElement element)
			{
				return GetDescriptor(period, element.Position);
			}

			/// <summary>
			/// An unindexed id gets the shared instance. An id indexed by
			/// TimephasedBurdenCostPosition gets a new instance, and an id with any other index
			/// type is not matched.
			/// </summary>
			internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
			{
				if (propertyId.Base == BaseId)
				{
					if (!propertyId.HasIndex)
					{
						value = GetDescriptor();
						return true;
					}
					if (propertyId.HasIndexOfType<TimephasedBurdenCostPosition>())
					{
						value = new RateProperty(propertyId);
						return true;
					}
				}

				value = null;
				return false;
			}

			/// <summary>
			/// Rejects positions below 0 or at or above Int16.MaxValue, which keeps them within the
			/// short range used by PushContent.
			/// </summary>
			private RateProperty(BOPropertyId id)
				: base(id)
			{
				if (this.Position.HasValue)
					if (this.Position.Value < 0 || this.Position.Value >= Int16.MaxValue)
						throw new IndexOutOfRangeException();
			}

			public int? Position
			{
				get
				{
					if (Id.HasIndex)
						return Id.GetIndexOfType<TimephasedBurdenCostPosition>().Position;

					return null;
				}
			}
			public TimeFrame? Period
			{
				get
				{
					if (Id.HasIndex)
						return Id.GetIndexOfType<TimephasedBurdenCostPosition>().Period;

					return null;
				}
			}

			/// <summary>
			/// Maps the position into the parent algorithm's burden cost elements. An unindexed
			/// descriptor (position -1) or a position past the end gives an empty Optional; for
			/// example, position 3 with 2 elements is empty.
			/// </summary>
			public Optional<BurdenCostElement> GetElement(BurdenRateTableElement component)
			{
				var elements = component.Parent.Algorithm.BurdenCostElements;
				var index = Position ?? -1;

				if (0 <= index && index < elements.Count)
					return elements[index];

				return Null.Value;
			}

			protected sealed override bool CoreSupportsValue()
			{
				return Id.HasIndex;
			}

			protected override double? CoreGetEmptySubstitute()
			{
				return 0;
			}

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic<bool>(false);
			}
			/// <summary>
			/// The unindexed descriptor is never undefined. An indexed cell is defined only if its
			/// period converts to the parent's timescale, lies within the system period for that
			/// unit, and maps to an existing element whose type supports rates. Any failed step
			/// makes it undefined.
			/// </summary>
			protected override bool CoreIsUndefined(BurdenRateTableElement component)
			{
				var element = GetElement(component);

				if (Id.HasIndex)
				{
					TimeFrame period;

					if (Period.Value.TryConvertTo(component.Parent.Timescale, out period))
						if (component.ParentWorkspace.SystemSettings.GetSystemPeriod(period.Unit).Includes(period))
							if (element.HasValue)
								return !element.Value.Type.SupportsRate();

					return true;
				}
				else
				{
					return false;
				}
			}

			protected override int? CoreGetPrecision(IComponentContext context)
			{
				return 6;
			}

			protected override CoreDataFlags CoreDataAvailableFlags
			{
				get { return CoreDataFlags.Detail; }
			}
			/// <summary>
			/// Also makes the Detail data available, so a write never lands in a rate group that
			/// was not loaded.
			/// </summary>
			protected override void EnsureCanSetValue(BurdenRateTableElement component)
			{
				base.EnsureCanSetValue(component);

				EnsureDataIsAvailable(component);
			}

			/// <summary>
			/// The key's period is converted to the parent's timescale. A missing key gives
			/// EmptyValue.
			/// </summary>
			protected override BOPropertyValue<double> CoreGetValue(BurdenRateTableElement component)
			{
				double result;

				if (!component.dataBuffer.Rates.TryGetValue(GetIndex(component.Parent.Timescale), out result))
					return EmptyValue;

				return result;
			}
			/// <summary>
			/// An empty value removes the entry; any other value inserts or replaces it. Either way
			/// the rate wrapper is notified afterwards.
			/// </summary>
			protected override void CoreSetValue(BurdenRateTableElement component, BOPropertyValue<double> value)
			{
				var index = GetIndex(component.Parent.Timescale);

				if (value.IsEmpty)
					component.dataBuffer.Rates.Remove(index);
				else
					component.dataBuffer.Rates[index] = value.Value;

				component.OnRatesDataChanged();
			}

			TimephasedBurdenCostPosition GetIndex(TimeUnit periodTimeUnit)
			{
				return new TimephasedBurdenCostPosition(this.Period.Value.ConvertTo(periodTimeUnit), this.Position.Value);
			}
		}

		#endregion

		#region Cap

		/// <summary>
		/// Mirrors RateProperty for caps, except that periods are always converted to years. Values
		/// may be any number from 0 upward, and GetElement returns null instead of an empty
		/// Optional.
		/// </summary>
		public sealed class CapProperty : BODecimalPropertyDescriptor<BurdenRateTableElement>
		{
			internal static readonly BOCorePropertyId BaseId = PropertyIds.Cap;

			static readonly CapProperty sharedDescriptor = new CapProperty(BaseId);

			public static new CapProperty GetDescriptor()
			{
				return sharedDescriptor;
			}
			public static CapProperty GetDescriptor(TimeFrame period, int position)
			{
				return new CapProperty(BaseId.Indexed(new TimephasedBurdenCostPosition(period, position)));
			}
			public static CapProperty GetDescriptor(TimeFrame period, BurdenCostElement element)
			{
				return GetDescriptor(period, element.Position);
			}

			internal static bool TryGetDescriptor(BOPropertyId propertyId, out IBOPropertyDescriptor value)
			{
				if (propertyId.Base == BaseId)
				{
					if (!propertyId.HasIndex)
					{
						value = GetDescriptor();
						return true;
					}
					if (propertyId.HasIndexOfType<TimephasedBurdenCostPosition>())
					{
						value = new CapProperty(propertyId);
						return true;
					}
				}

				value = null;
				return false;
			}

			private CapProperty(BOPropertyId id)
				: base(id)
			{
				if (this.Position.HasValue)
					if (this.Position.Value < 0 || this.Position.Value >= Int16.MaxValue)
						throw new IndexOutOfRangeException();
			}

			public int? Position
			{
				get
				{
					if (Id.HasIndex)
					{
						return Id.GetIndexOfType<TimephasedBurdenCostPosition>().Position;
					}
					else
						return null;
				}
			}
			public TimeFrame? Period
			{
				get
				{
					if (Id.HasIndex)
					{
						return Id.GetIndexOfType<TimephasedBurdenCostPosition>().Period;
					}
					else
						return null;
				}
			}

			public BurdenCostElement GetElement(BurdenRateTableElement component)
			{
				var elements = component.Parent.Algorithm.BurdenCostElements;
				var index = Position ?? -1;

				if (0 > index || index >= elements.Count)
					return null;

				return elements[index];
			}

			/// <summary>
			/// Lower bound 0 is included and there is no upper bound, so negative caps fall outside
			/// the range.
			/// </summary>
			protected override ValueRange<double> CoreGetRange(IComponentContext context)
			{
				return new ValueRange<double>(0, null, RangeBounds.IncludeMin);
			}
			protected sealed override bool CoreSupportsValue()
			{
				return Id.HasIndex;
			}

			protected override double? CoreGetEmptySubstitute()
			{
				return 0;
			}

			protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
			{
				return BOPropertyAttribute.Dynamic<bool>(false);
			}
			/// <summary>
			/// Same checks as for rates, but the period must convert to a year and the element's
			/// type must support caps.
			/// </summary>
			protected override bool CoreIsUndefined(BurdenRateTableElement component)
			{
				var element = GetElement(component);

				if (Id.HasIndex)
				{
					TimeFrame period;

					if (Period.Value.TryConvertTo(TimeUnit.Year, out period))
						if (component.ParentWorkspace.SystemSettings.GetSystemPeriod(period.Unit).Includes(period))
							if (element != null)
								return !element.Type.SupportsCap();

					return true;
				}
				else
				{
					return false;
				}
			}

			protected override CoreDataFlags CoreDataAvailableFlags
			{
				get { return CoreDataFlags.Detail1; }
			}
			/// <summary>
			/// Makes the Detail1 data available before a cap is written.
			/// </summary>
			protected override void EnsureCanSetValue(BurdenRateTableElement component)
			{
				base.EnsureCanSetValue(component);

				EnsureDataIsAvailable(component);
			}

			protected override BOPropertyValue<double> CoreGetValue(BurdenRateTableElement component)
			{
				double result;

				if (!component.dataBuffer.Caps.TryGetValue(GetIndex(), out result))
					return EmptyValue;

				return result;
			}
			/// <summary>
			/// An empty value removes the cap entry; any other value inserts or replaces it. The
			/// cap wrapper is notified afterwards.
			/// </summary>
			protected override void CoreSetValue(BurdenRateTableElement component, BOPropertyValue<double> value)
			{
				var index = GetIndex();

				if (value.IsEmpty)
					component.dataBuffer.Caps.Remove(index);
				else
					component.dataBuffer.Caps[index] = value.Value;

				component.OnCapsDataChanged();
			}

			TimephasedBurdenCostPosition GetIndex()
			{
				return new TimephasedBurdenCostPosition(this.Period.Value.ConvertTo(TimeUnit.Year), this.Position.Value);
			}
		}

		#endregion

		#region EffectiveDate

		public sealed class EffectiveDateProperty : BOEffectiveDatePropertyDescriptor<BurdenRateTableElement>
		{
			static readonly EffectiveDateProperty sharedDescriptor = new EffectiveDateProperty();

			public static new EffectiveDateProperty GetDescriptor()
			{
				return sharedDescriptor;
			}

			private EffectiveDateProperty()
				: base(null)
			{
				;
			}

			/// <summary>
			/// A null effective date in the buffer maps to an empty property value, and an empty
			/// value is stored back as null.
			/// </summary>
			protected override BOPropertyValue<TimeFrame> CoreGetValue(BurdenRateTableElement component)
			{
				return component.dataBuffer.EffectiveDate.ToPropertyValue();
			}
			protected override void CoreSetValue(BurdenRateTableElement component, BOPropertyValue<TimeFrame> value)
			{
				component.dataBuffer.EffectiveDate = value.ToNullable();
			}
		}

		#endregion

		#endregion PropertyDescriptors

		#region Standalone members

		#region RateCollection

		/// <summary>
		/// A live view over the parent's rate buffer, with no storage of its own apart from a
		/// version counter. Keys are exposed as elements of the parent table's algorithm instead of
		/// raw positions.
		/// </summary>
		[System.Diagnostics.DebuggerDisplay("Count = {Count}")]
		public sealed class RateCollection : ICoreObservableCollection, IReadOnlyList<KeyValuePair<TimephasedBurdenCostElement, double>>
		{
			BurdenRateTableElement parent;
			int version;

			internal RateCollection(BurdenRateTableElement parent)
			{
				this.parent = parent;
			}

			public BurdenRateTableElement Parent
			{
				get { return parent; }
			}

			public int Count
			{
				get
				{
					using (var scope = this.Parent.OpenSynchronizationScope())
					{
						this.parent.EnsureIsAccessible();

						return this.parent.DataBuffer.Rates.Count;
					}
				}
			}

			/// <summary>
			/// Reads and writes go through RateProperty descriptors, so they take the same checks
			/// and change notification as property access.
			/// </summary>
			public double? this[TimeFrame period, BurdenCostElement element]
			{
				get { return RateProperty.GetDescriptor(period, element).GetNullableValue(this.parent); }
				set { RateProperty.GetDescriptor(period, element).SetNullableValue(this.parent, value); }
			}
			public double? this[TimeFrame period, int position]
			{
				get { return RateProperty.GetDescriptor(period, position).GetNullableValue(this.parent); }
				set { RateProperty.GetDescriptor(period, position).SetNullableValue(this.parent, value); }
			}

			/// <summary>
			/// Ordinal access into the buffer, converted to element keys.
			/// </summary>
			public KeyValuePair<TimephasedBurdenCostElement, double> this[int index]
			{
				get
				{
					using (var scope = this.Parent.OpenSynchronizationScope())
					{
						this.parent.EnsureIsAccessible();

						return Convert(this.parent.dataBuffer.Rates.GetAt(index));
					}
				}
			}

			/// <summary>
			/// Requires edit mode. An empty buffer returns without raising Changed. Otherwise the
			/// buffer is cleared, listeners are notified, and validation for every rate id is
			/// invalidated.
			/// </summary>
			public void Clear()
			{
				using (var scope = this.Parent.OpenSynchronizationScope())
				{
					this.parent.EnsureIsEditing();

					if (this.parent.dataBuffer.Rates.Count == 0)
						return;

					this.parent.dataBuffer.Rates.Clear();

					OnChanged();

					this.parent.ValidationManager.Invalidate(RateProperty.BaseId);
				}
			}

			public event CoreCollectionChangedEventHandler Changed;

			/// <summary>
			/// Bumping the version makes any enumeration in progress throw on its next step.
			/// Listeners receive a Refresh notification.
			/// </summary>
			internal void OnChanged()
			{
				this.version++;

				if (Changed != null)
					Changed.SafeInvoke(this, CoreCollectionChangedEventArgs.Refresh);
			}

			/// <summary>
			/// As an iterator, this does its first access check on the first MoveNext. It captures
			/// the buffer and the version, and each step throws if either has changed since then.
			/// </summary>
			public IEnumerator<KeyValuePair<TimephasedBurdenCostElement, double>> GetEnumerator()
			{
				this.parent.EnsureIsAccessible();

				var targetDataBuffer = this.parent.dataBuffer;
				var targetVersion = this.version;

				foreach (var item in targetDataBuffer.Rates)
				{
					this.parent.EnsureIsAccessible();

					if (targetVersion != this.version || targetDataBuffer != this.parent.dataBuffer)
						throw new InvalidOperationException(AssertionMessage.InvalidEnumerator);

					yield return Convert(item);
				}
			}
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			/// <summary>
			/// Turns a stored position into the matching element of the parent table's current
			/// algorithm.
			/// </summary>
			KeyValuePair<TimephasedBurdenCostElement, double> Convert(KeyValuePair<TimephasedBurdenCostPosition, double> item)
			{
				return KeyValuePair.Create(item.Key.ToTimephasedBurdenCostElement(parent.Parent.Algorithm), item.Value);
			}
			static KeyValuePair<TimephasedBurdenCostPosition, double> Convert(KeyValuePair<TimephasedBurdenCostElement, double> item)
			{
				return KeyValuePair.Create(item.Key.ToTimephasedBurdenCostPosition(), item.Value);
			}
		}

		#endregion

		#region CapCollection

		/// <summary>
		/// Same live view as RateCollection, over the parent's cap buffer.
		/// </summary>
		[System.Diagnostics.DebuggerDisplay("Count = {Count}")]
		public sealed class CapCollection : ICoreObservableCollection, IReadOnlyList<KeyValuePair<TimephasedBurdenCostElement, double>>
		{
			BurdenRateTableElement parent;
			int version;

			internal CapCollection(BurdenRateTableElement parent)
			{
				this.parent = parent;
			}

			public BurdenRateTableElement Parent
			{
				get { return parent; }
			}

			public int Count
			{
				get
				{
					using (var scope = this.Parent.OpenSynchronizationScope())
					{
						this.parent.EnsureIsAccessible();

						return this.parent.DataBuffer.Caps.Count;
					}
				}
			}

			public double? this[TimeFrame period, BurdenCostElement element]
			{
				get { return CapProperty.GetDescriptor(period, element).GetNullableValue(this.parent); }
				set { CapProperty.GetDescriptor(period, element).SetNullableValue(this.parent, value); }
			}
			public double? this[TimeFrame period, int position]
			{
				get { return CapProperty.GetDescriptor(period, position).GetNullableValue(this.parent); }
				set { CapProperty.GetDescriptor(period, position).SetNullableValue(this.parent, value); }
			}

			public KeyValuePair<TimephasedBurdenCostElement, double> this[int index]
			{
				get
				{
					using (var scope = this.Parent.OpenSynchronizationScope())
					{
						this.parent.EnsureIsAccessible();

						return Convert(this.parent.dataBuffer.Caps.GetAt(index));
					}
				}
			}

			/// <summary>
			/// Same rules as RateCollection.Clear: edit mode is required, an empty buffer raises
			/// nothing, and cap validation is invalidated after clearing.
			/// </summary>
			public void Clear()
			{
				using (var scope = this.Parent.OpenSynchronizationScope())
				{
					this.parent.EnsureIsEditing();

					if (this.parent.dataBuffer.Caps.Count == 0)
						return;

					this.parent.dataBuffer.Caps.Clear();

					OnChanged();

					this.parent.ValidationManager.Invalidate(CapProperty.BaseId);
				}
			}

			public event CoreCollectionChangedEventHandler Changed;

			internal void OnChanged()
			{
				this.version++;

				if (Changed != null)
					Changed.SafeInvoke(this, CoreCollectionChangedEventArgs.Refresh);
			}

			/// <summary>
			/// Throws on the step after the caps change or the parent's buffer is replaced.
			/// </summary>
			public IEnumerator<KeyValuePair<TimephasedBurdenCostElement, double>> GetEnumerator()
			{
				this.parent.EnsureIsAccessible();

				var targetDataBuffer = this.parent.dataBuffer;
				var targetVersion = this.version;

				foreach (var item in targetDataBuffer.Caps)
				{
					this.parent.EnsureIsAccessible();

					if (targetVersion != this.version || targetDataBuffer != this.parent.dataBuffer)
						throw new InvalidOperationException(AssertionMessage.InvalidEnumerator);

					yield return Convert(item);
				}
			}
			System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			KeyValuePair<TimephasedBurdenCostElement, double> Convert(KeyValuePair<TimephasedBurdenCostPosition, double> item)
			{
				return KeyValuePair.Create(item.Key.ToTimephasedBurdenCostElement(parent.Parent.Algorithm), item.Value);
			}
			static KeyValuePair<TimephasedBurdenCostPosition, double> Convert(KeyValuePair<TimephasedBurdenCostElement, double> item)
			{
				return KeyValuePair.Create(item.Key.ToTimephasedBurdenCostPosition(), item.Value);
			}
		}

		#endregion

		#endregion
	}
}
