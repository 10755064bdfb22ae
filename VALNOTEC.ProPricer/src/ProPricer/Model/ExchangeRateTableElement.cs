/*
 * Models one currency's entry in an exchange rate table: a required currency, a default rate, and
 * a set of rates keyed by TimeFrame in the parent table's internal timescale. UpdateContent and
 * PushContent move data between the DTO and the edit buffer, one part for each data flag: Master
 * carries the currency and default rate, and Detail carries the rates. Public properties and
 * RateCollection read and write the buffer through shared property descriptors. The element
 * collection keeps a currency key index in step with adds and removes, which both Find and the
 * unique-key check use. The indexes are refreshed from pending edits before they are queried.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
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
	/// <summary>
	/// Represents an element of the <see cref="ExchangeRateTable"/> class, which relates
	/// a series of discrete exchange rates to a particular <see
	/// cref="Currency"/>.
	/// </summary>
	/// <remarks>
	/// <see cref="ExchangeRateTableElement"/> objects are used to document the changes in
	/// the exchange rate to the base currency, over time.
	/// </remarks>
	[BODescriptorType(typeof(ExchangeRateTableElement.Descriptor))]
	[BOBaseModelType(typeof(BOBaseModel.Element))]
	[BMDefaultDataFlags(CoreDataFlags.Master | CoreDataFlags.Detail)]
	public sealed partial class ExchangeRateTableElement : BusinessEntity<ExchangeRateTable, ExchangeRateTableElementCollection, ExchangeRateTableElement, ExchangeRateTableElementData, ExchangeRateTableElementDataBuffer, BOEditContext<ExchangeRateTableElementDataBuffer>>.BMObject, ICopyable<ExchangeRateTableElement>, ICopyProcessor<ExchangeRateTableElement, CopyOptions>
	{
		/// <summary>
		/// Groups the data flags for this entity: rate data is loaded with Detail, and All covers
		/// both parts; the private constructor leaves only the constants usable.
		/// </summary>
		internal sealed class DataFlags : BusinessEntity.DataFlags
		{
			internal const CoreDataFlags Rates = CoreDataFlags.Detail;

			internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.Detail;

			private DataFlags()
			{
			}
		}

		#region Private Fields

		/// <summary>
		/// Created lazily by the Rates getter; until then it is null, and OnRatesDataChanged has
		/// nobody to notify.
		/// </summary>
		private RateCollection rates;

		#endregion Private Fields

		#region Internal Fields

		/// <summary>
		/// Slot where the parent collection's currency index keeps this element's entry handle;
		/// only CurrencyIndexController reads and writes it.
		/// </summary>
		internal BOKeyIndex<Currency, ExchangeRateTableElement>.Handle currencyIndexHandle;

		#endregion Internal Fields

		//#################################################################################################
		#region Private Constructors

		private ExchangeRateTableElement()
		{
		}

		#endregion Private Constructors

		//#################################################################################################
		#region Internal Methods

		internal override bool ValidateUniqueKeyRule(BOUniqueKeyRule sender, ref BOValidationRuleError errorInfo)
		{
			// Brings the index up to date with pending edits first, so a currency changed in this
			// edit is found under its new key rather than its old one.
			editContext.Owner.EditManager.UpdateIndexes(ParentCollection);

			// Any sibling with the same currency breaks the rule; the element itself is skipped,
			// and the first other match sets the error and stops the search.
			foreach (ExchangeRateTableElement element in ParentCollection.currencyIndex.FindAll(dataBuffer.Currency))
			{
				if (ReferenceEquals(element, this))
					continue;

				sender.SetErrorInfo(this, ref errorInfo);
				return false;
			}

			return true;
		}

		internal override void UpdateIndexes()
		{
			base.UpdateIndexes();
			// Re-keys this element in the parent's currency index after the base update, so the
			// index follows currency changes.
			ParentCollection.currencyIndex.Update(this);
		}

		#endregion Internal Methods

		//#################################################################################################
		#region ProPricer.Model.Core.EntityModels.BusinessEntity<...> overrides

		protected override string GetComponentTitle()
		{
            return this.Currency.GetNameOrDefault();
		}

		/// <summary>
		/// Fills the buffer only for the parts flagged in the DTO, so a Master-only load leaves the
		/// rates as they were, and the reverse.
		/// </summary>
		protected override void UpdateContent(ExchangeRateTableElementData source)
		{
			if (source.dataFlags[CoreDataFlags.Master])
			{
				// The DTO carries only the currency id; it is resolved against the workspace's
				// currency list.
				this.dataBuffer.Currency = this.ParentWorkspace.Currencies.Resolve(source.CurrencyId);
				this.dataBuffer.DefaultRate = source.DefaultRate;
			}

			if (source.dataFlags[CoreDataFlags.Detail])
			{
				// Read once; each period is converted into this timescale before it is stored, so
				// keys match the converted lookups made by GetRateInternal and RateProperty.
				TimeUnit internalTimescale = this.InternalTimescale;

				// Clearing before refilling drops periods absent from the new data; the capacity
				// is reserved for the incoming count.
				dataBuffer.Rates.Clear();
                dataBuffer.Rates.EnsureCapacity(source.Rates.Count);

				foreach (DiscreteRateData rateData in source.Rates)
				{
					dataBuffer.Rates.Add(rateData.Period.ToTimeFrame(internalTimescale), rateData.Value.Value);
				}

				// Rate listeners get a refresh only if the RateCollection wrapper already exists.
				OnRatesDataChanged();
			}
		}

		/// <summary>
		/// Mirrors UpdateContent: only flagged parts are written, and rates are written with the
		/// keys as stored, that is, already in the internal timescale.
		/// </summary>
		protected override void PushContent(ExchangeRateTableElementData target)
		{
			if (target.dataFlags[CoreDataFlags.Master])
			{
				target.CurrencyId = this.dataBuffer.Currency.Id;
				target.DefaultRate = this.dataBuffer.DefaultRate;
			}

			if (target.dataFlags[CoreDataFlags.Detail])
			{
				DataContainer<DiscreteRateData> rates = new DataContainer<DiscreteRateData>(this.dataBuffer.Rates.Count);

				foreach (var rate in this.dataBuffer.Rates)
				{
					rates.Add(new DiscreteRateData(rate.Key.Value, (rate.Value)));
				}

				target.Rates = rates;
			}
		}

		/// <summary>
		/// Currency is compared with == and the default rate by exact double equality, so any
		/// change to the rate, however small, counts as a modification.
		/// </summary>
		private static bool MasterDataEquals(ExchangeRateTableElementDataBuffer x, ExchangeRateTableElementDataBuffer y)
		{
			return (x.Currency == y.Currency && x.DefaultRate == y.DefaultRate);
		}

		/// <summary>
		/// Both buffers must agree on whether detail data is loaded, and the rates are compared
		/// only when it is. Example: loaded in one and not the other gives false; loaded in neither
		/// gives true.
		/// </summary>
		private static bool RateDataEquals(ExchangeRateTableElementDataBuffer x, ExchangeRateTableElementDataBuffer y)
		{
			return (x.dataFlags[CoreDataFlags.Detail] == y.dataFlags[CoreDataFlags.Detail]
				&& (x.dataFlags[CoreDataFlags.Detail] == false || x.Rates.Equals(y.Rates)));
		}

		/// <summary>
		/// The Master and Detail modification flags are set separately by comparing the live buffer
		/// with the original one, so an edit to the rates alone marks only Detail.
		/// </summary>
		protected override void UpdateModificationFlags()
		{
			EditContext.SetModificationFlags(CoreDataFlags.Master, !MasterDataEquals(dataBuffer, editContext.OriginalDataBuffer));
			EditContext.SetModificationFlags(CoreDataFlags.Detail, !RateDataEquals(dataBuffer, editContext.OriginalDataBuffer));
		}

		/// <summary>
		/// RateCollection reads straight from the buffer, so replacing the buffer also raises a
		/// refresh for rate listeners.
		/// </summary>
		protected override void OnDataBufferChanged()
		{
			base.OnDataBufferChanged();
			OnRatesDataChanged();
		}

		/// <summary>
		/// Returns the shared static rule array; the same instance is used for every element.
		/// </summary>
		protected override ProPricer.Model.General.BOValidationRule[] GetValidationRules()
		{
			return ExchangeRateTableElement.Rules.GetRules();
		}

		protected override string CoreDebugDisplay()
		{
			// Guards against an element whose currency is not yet set.
			string currencyName = dataBuffer.Currency != null ? dataBuffer.Currency.Name : "(none)";
			return "Currency: \"" + currencyName + "\" " + DebugDisplay_State();
		}

		#endregion ProPricer.Model.Core.EntityModels.BusinessEntity<...> overrides

		//#################################################################################################
		#region Public Properties

		public Currency Currency
		{
			// Reads through the shared currency descriptor, the same one the Descriptor class
			// returns for the Currency property id.
			get
			{
				return ExchangeRateTableElement.Properties.CurrencyProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				// Writes through the descriptor, whose EnsureValidValue override rejects the base
				// currency and an element that is in use.
				ExchangeRateTableElement.Properties.CurrencyProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public double DefaultRate
		{
			get
			{
				// The descriptor reports a stored 0.0 as its empty value.
				return ExchangeRateTableElement.Properties.DefaultRateProperty.GetDescriptor().GetValue(this);
			}
			set
			{
				ExchangeRateTableElement.Properties.DefaultRateProperty.GetDescriptor().SetValue(this, value);
			}
		}

		public RateCollection Rates
		{
			get
			{
				// Runs under the workspace synchronization scope and checks that the element is
				// accessible before the lazy field is touched.
				using (Workspace.SynchronizationScope scope = this.OpenSynchronizationScope())
				{
					this.EnsureIsAccessible();

					if (rates == null)
					{
						// Detail data must be available before the wrapper is first created; later
						// calls return the cached instance without checking again.
						this.EnsureDataIsAvailable(DataFlags.Rates);
						rates = new RateCollection(this);
					}

					return rates;
				}
			}
		}

		/// <summary>
		/// Public entry point: it adds the synchronization scope and the accessibility check around
		/// GetRateInternal.
		/// </summary>
		public double GetRate(TimeFrame? period = null)
		{
			using (Workspace.SynchronizationScope scope = this.OpenSynchronizationScope())
			{
				this.EnsureIsAccessible();
				return this.GetRateInternal(period);
			}
		}

		#endregion Public Properties

		//#################################################################################################
		#region Internal Properties

		internal TimeUnit InternalTimescale
		{
			get
			{
				// The timescale belongs to the parent table, so every element in a table keys its
				// rates in the same unit.
				return Parent.InternalTimescale;
			}
		}

		#endregion Internal Properties

		//#################################################################################################
		#region Internal Methods

		private void OnRatesDataChanged()
		{
			// Raises a refresh for rate listeners when the wrapper exists and does nothing
			// otherwise.
			if (this.rates != null)
				rates.OnChanged();
		}

		/// <summary>
		/// The rate entered for the period, in the table's timescale, or else the default rate.
		/// Without a period, or in a table without timescale, the default rate applies.
		/// </summary>
		internal double GetRateInternal(TimeFrame? period)
		{
			if (period.HasValue && InternalTimescale != TimeUnit.Undefined)
			{
				// Converts the requested period into the internal timescale, so the lookup key has
				// the same form as the keys written by UpdateContent and RateProperty.
				Optional<double> rate = dataBuffer.Rates.Find(period.Value.ConvertTo(InternalTimescale));
				if (rate.HasValue)
					return rate.Value;
			}
			return dataBuffer.DefaultRate;
		}

		#endregion Internal Methods

		//#################################################################################################
		#region Public Methods

		public void CopyTo(ExchangeRateTableElement target)
		{
			// Uses CopyOptions.Default; both overloads route through DoCopyTo.
			this.DoCopyTo(target, CopyOptions.Default);
		}

		public void CopyTo(ExchangeRateTableElement target, CopyOptions options)
		{
			this.DoCopyTo(target, options);
		}

		#endregion Public Methods

		//#################################################################################################
		#region ICopyProcessor<ExchangeRateTableElement,CopyOptions> implementation

		void ICopyProcessor<ExchangeRateTableElement, CopyOptions>.CopyTo(ExchangeRateTableElement target, CopyOptions options)
		{
			// Nothing is copied unless the options ask for content.
			if (!options.Content)
				return;

			// Throws before anything is changed, so a refused copy leaves the target untouched.
			EnsureCanOverwrite(target);

			// The target's own currency is saved because importing the source content overwrites
			// it. It is put back afterwards, so a target with a currency keeps it, while a target
			// without one takes the source's currency.
			Currency currency = target.dataBuffer.Currency;
			target.ImportContent(ExportContent(), CoreDataFlags.None);

			// Only user settable properties are considered here:

			if (currency != null)
				target.dataBuffer.Currency = currency;
		}


		private void EnsureCanOverwrite(ExchangeRateTableElement target)
		{
			// A source whose currency equals the target table's base currency cannot be copied;
			// the property setter makes the same check.
			if (dataBuffer.Currency == target.Parent.BaseCurrency)
				throw new ProPricerException(BOPropertyExceptionMessage.ExchangeRateTableElement_SameAsBase);
		}

		#endregion ICopyProcessor<ExchangeRateTableElement,CopyOptions> implementation

		//#################################################################################################
		#region Nested Type: Descriptor

		private sealed class Descriptor : BODescriptor
		{
			/// <summary>
			/// Maps property ids to descriptors in this order: Currency, DefaultRate, then Rate,
			/// either plain or indexed by a TimeFrame. Any other id falls through to the base
			/// descriptor.
			/// </summary>
			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				if (propertyId == PropertyIds.Currency)
					return ExchangeRateTableElement.Properties.CurrencyProperty.GetDescriptor();

				if (propertyId == PropertyIds.DefaultRate)
					return ExchangeRateTableElement.Properties.DefaultRateProperty.GetDescriptor();

				IBOPropertyDescriptor propertyDescriptor;

				if (ExchangeRateTableElement.Properties.RateProperty.TryGetDescriptor(propertyId, out propertyDescriptor))
					return propertyDescriptor;

				return base.GetPropertyDescriptor(propertyId);
			}

		}

		#endregion Nested Type: Descriptor

		//#################################################################################################
		#region Nested Type: Rules

		public abstract class Rules
		{
			internal Rules()
			{
			}

			/// <summary>
			/// Shared by every element. The rules are: the currency is required, the currency is
			/// unique within the table, and the default rate is required.
			/// </summary>
			internal static ProPricer.Model.General.BOValidationRule[] GetRules()
			{
				return ExchangeRateTableElement.Rules.rules;
			}

			private static readonly ProPricer.Model.General.BOValidationRule[] rules = 
			{
				new BORequiredPropertyRule(Properties.CurrencyProperty.GetDescriptor()),
				new BOUniqueKeyRule<Currency>(ExchangeRateTableElement.Properties.CurrencyProperty.GetDescriptor()),
				new BORequiredPropertyRule(Properties.DefaultRateProperty.GetDescriptor())
			};
		}

		#endregion Nested Type: Rules

		//#################################################################################################
		#region Nested Type: Properties

		public sealed class Properties : BusinessObject.Properties
		{
			//#############################################################################################
			#region Constructors

			private Properties()
			{
			}

			#endregion Constructors

			//#############################################################################################
			#region Nested Type: CurrencyProperty

			public sealed class CurrencyProperty : BOCurrencyPropertyDescriptorBase<ExchangeRateTableElement>
			{
				//=========================================================================================
				#region Public Class

				[DebuggerStepThrough]
				public static CurrencyProperty GetDescriptor()
				{
					// One shared, stateless descriptor instance serves all elements.
					return sharedDescriptor;
				}

				#endregion Public Class

				//=========================================================================================
				#region Private Fields

				private static readonly CurrencyProperty sharedDescriptor = new CurrencyProperty();

				#endregion Private Fields
				//=========================================================================================
				#region Private Constructors

				private CurrencyProperty()
					: base(PropertyIds.Currency)
				{
				}

				#endregion Private Constructors

				//=========================================================================================
				#region ProPricer.Model.Core.BOPropertyDescriptor<ExchangeRateTableElement,Currency> overrides

				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					// The currency is required regardless of context.
					return true;
				}

				protected override BOPropertyValue<Currency> CoreGetValue(ExchangeRateTableElement component)
				{
					return component.dataBuffer.Currency;
				}

				protected override void CoreSetValue(ExchangeRateTableElement component, BOPropertyValue<Currency> value)
				{
					component.dataBuffer.Currency = value.Value;
				}

				/// <summary>
				/// After the base checks, this refuses any change while the element is in use, and
				/// it rejects the parent table's base currency as a value.
				/// </summary>
				protected override void EnsureValidValue(ExchangeRateTableElement component, BOPropertyValue<Currency> value)
				{
					base.EnsureValidValue(component, value);
					component.EnsureIsNotUsed();

					if (value.Value == component.Parent.BaseCurrency)
						throw BOPropertyExceptions.InvalidValue(component, this, value.Value, BOPropertyExceptionMessage.ExchangeRateTableElement_SameAsBase);
				}

				#endregion ProPricer.Model.Core.BOPropertyDescriptor<ExchangeRateTableElement,Currency> overrides
			}

			#endregion Nested Type: CurrencyProperty

			//#############################################################################################
			#region Nested Type: DefaultRateProperty

			public sealed class DefaultRateProperty : BOFactorPropertyDescriptor<ExchangeRateTableElement>
			{
				//=========================================================================================
				#region Public Class

				[DebuggerStepThrough]
				public static DefaultRateProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				#endregion Public Class

				//=========================================================================================
				#region Private Fields

				private static readonly DefaultRateProperty sharedDescriptor = new DefaultRateProperty();

				#endregion Private Fields
				//=========================================================================================
				#region Private Constructors

				private DefaultRateProperty()
					: base(PropertyIds.DefaultRate)
				{
				}

				#endregion Private Constructors

				//=========================================================================================
				#region ProPricer.Model.Core.BOPropertyDescriptor<ExchangeRateTableElement,double> overrides

				protected override BOPropertyValue<double> CoreGetValue(ExchangeRateTableElement component)
				{
					// A stored 0.0 reads as empty rather than as a rate of zero.
					double value = component.dataBuffer.DefaultRate;

					return value != 0.0 ? value : EmptyValue;
				}

				protected override void CoreSetValue(ExchangeRateTableElement component, BOPropertyValue<double> value)
				{
					component.dataBuffer.DefaultRate = value.Value;
				}
				#endregion ProPricer.Model.Core.BOPropertyDescriptor<ExchangeRateTableElement,double> overrides
			}

			#endregion Nested Type: DefaultRateProperty

			//#############################################################################################
			#region Nested Type: RateProperty

			public sealed class RateProperty : BODecimalPropertyDescriptor<ExchangeRateTableElement>
			{
				//=========================================================================================
				#region Static

				[DebuggerStepThrough]
				public static RateProperty GetDescriptor()
				{
					// Returns the unindexed descriptor, which stands for the rate property as a
					// whole, for example for validation invalidation; it holds no value.
					return sharedDescriptor;
				}

				[DebuggerStepThrough]
				public static RateProperty GetDescriptor(TimeFrame period)
				{
					// Allocates a new descriptor per call, indexed by the period; nothing is
					// cached.
					return new RateProperty(BaseId.Indexed(period));
				}

				/// <summary>
				/// Succeeds only for the Rate base id. With no index it returns the shared
				/// descriptor, and with a TimeFrame index it returns a new one. Any other index
				/// type, or any other id, yields null and false.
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

						if (propertyId.HasIndexOfType<TimeFrame>())
						{
							value = new RateProperty(propertyId);
							return true;
						}
					}

					value = null;
					return false;
				}

				internal readonly static BOCorePropertyId BaseId = PropertyIds.Rate;
				/// <summary>
				/// Static fields initialize in textual order, so BaseId must be declared above this
				/// line; if the order were swapped, the shared descriptor would be built with a
				/// default id.
				/// </summary>
				private readonly static RateProperty sharedDescriptor = new RateProperty(BaseId);


				#endregion Static

				//=========================================================================================
				#region Constructors

				private RateProperty(BOPropertyId id)
					: base(id)
				{
				}

				#endregion Constructors		

				//=========================================================================================
				#region Public Properties

				public TimeFrame? Period
				{
					get
					{
						// Null for the unindexed descriptor; otherwise it is the period carried in
						// the id.
						return Id.HasIndex ? Id.GetIndexOfType<TimeFrame>() : (TimeFrame?)null;
					}
				}

				#endregion Public Properties

				//=========================================================================================
				#region ProPricer.Model.Core.BODecimalPropertyDescriptor<ExchangeRateTableElement> overrides

				protected override sealed bool CoreSupportsValue()
				{
					// Only indexed descriptors hold a value.
					return Id.HasIndex;
				}

				protected override double? CoreGetEmptySubstitute()
				{
					// An empty rate is substituted by 0.0.
					return 0.0;
				}

				protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
				{
					// Whether a rate is undefined depends on the component, which the overload
					// below decides.
					return BOPropertyAttribute.Dynamic<bool>(true);
				}

				/// <summary>
				/// Undefined when the table has no timescale. An indexed period is also undefined
				/// when it cannot be converted into the timescale, or when the converted period
				/// lies outside the system period for its unit. The unindexed descriptor is never
				/// undefined once a timescale exists.
				/// </summary>
				protected override bool CoreIsUndefined(ExchangeRateTableElement component)
				{
					TimeUnit topDisplayedTimeUnit = component.InternalTimescale;

					if (topDisplayedTimeUnit == TimeUnit.Undefined)
						return true;

					if (Id.HasIndex)
					{
						TimeFrame period;

						if (Period.Value.TryConvertTo(topDisplayedTimeUnit, out period))
							return !component.ParentWorkspace.SystemSettings.GetSystemPeriod(period.Unit).Includes(period);
						else
							return true;
					}
					else
					{
						return false;
					}
				}


				protected override ValueRange<double> CoreGetRange(IComponentContext context)
				{
					// Lower bound 0.0, no upper bound, exclusive bounds: zero and negative rates
					// are out of range.
					return Range(0.0, null, RangeBounds.Exclusive);
				}

				protected override int? CoreGetPrecision(IComponentContext context)
				{
					// Rates carry six decimal places.
					return 6;
				}

				protected override CoreDataFlags CoreDataAvailableFlags
				{
					get
					{
						// Rate values live in the Detail data.
						return CoreDataFlags.Detail;
					}
				}

				protected override void EnsureCanSetValue(ExchangeRateTableElement component)
				{
					base.EnsureCanSetValue(component);
					// Writing a rate also requires detail data to be loaded, not just editability.
					EnsureDataIsAvailable(component);
				}

				protected override BOPropertyValue<double> CoreGetValue(ExchangeRateTableElement component)
				{
					double value;

					// The lookup uses the period converted into the current internal timescale; a
					// missing entry reads as EmptyValue.
					if (!component.dataBuffer.Rates.TryGetValue(GetIndex(component.InternalTimescale), out value))
						return EmptyValue;

					return value;
				}

				protected override void CoreSetValue(ExchangeRateTableElement component, BOPropertyValue<double> value)
				{
					TimeFrame period = GetIndex(component.InternalTimescale);

					// Empty removes the entry, so no zero placeholders are stored; any other value
					// adds or overwrites the entry for that period.
					if (value.IsEmpty)
						component.dataBuffer.Rates.Remove(period);
					else
						component.dataBuffer.Rates[period] = value.Value;

					// Each write refreshes rate listeners and bumps the collection version, which
					// ends any enumeration in progress.
					component.OnRatesDataChanged();
				}

				private TimeFrame GetIndex(TimeUnit periodTimeUnit)
				{
					// Reached only through indexed descriptors; on the unindexed one, Period.Value
					// would throw because the nullable is empty.
					TimeFrame period = Period.Value;
					return period.ConvertTo(periodTimeUnit);
				}

				#endregion ProPricer.Model.Core.BODecimalPropertyDescriptor<ExchangeRateTableElement> overrides
			}

			#endregion Nested Type: RateProperty
		}

		#endregion Nested Type: Properties

		//#################################################################################################
		#region RateCollection

		[DebuggerDisplay("Count = {Count}")]
		public sealed class RateCollection : ICoreObservableCollection, IReadOnlyList<KeyValuePair<TimeFrame, double>>
		{
			#region Internal Constructor

			/// <summary>
			/// Holds no rates of its own: every member reads the parent's current buffer, so the
			/// wrapper follows buffer replacement.
			/// </summary>
			internal RateCollection(ExchangeRateTableElement parent)
			{
				this.parent = parent;
			}

			#endregion Internal Constructor

			#region ICoreObservableCollection Implementation

			public ExchangeRateTableElement Parent
			{
				get
				{
					return parent;
				}
			}

			public int Count
			{
				get
				{
					using (Parent.OpenSynchronizationScope())
					{
						parent.EnsureIsAccessible();
						return parent.DataBuffer.Rates.Count;
					}
				}
			}

			public double? this[TimeFrame period]
			{
				get
				{
					// A fresh indexed descriptor per access means reads and writes go through
					// RateProperty's conversion, range and change notification; null stands for no
					// entry.
					return ExchangeRateTableElement.Properties.RateProperty.GetDescriptor(period).GetNullableValue(parent);
				}
				set
				{
					ExchangeRateTableElement.Properties.RateProperty.GetDescriptor(period).SetNullableValue(parent, value);
				}
			}

			/// <summary>
			/// Gets record at the specified index.
			/// </summary>
			public KeyValuePair<TimeFrame, double> this[int index]
			{
				get
				{
					using (Parent.OpenSynchronizationScope())
					{
						parent.EnsureIsAccessible();
						// Positional access follows the buffer's own order, with no timescale
						// conversion.
						return parent.dataBuffer.Rates.GetAt(index);
					}
				}
			}

			public void Clear()
			{
				using (Parent.OpenSynchronizationScope())
				{
					// Clearing requires edit mode. An already empty collection is a no-op, raising
					// no event and no invalidation.
					parent.EnsureIsEditing();

					if (parent.dataBuffer.Rates.Count != 0)
					{
						parent.dataBuffer.Rates.Clear();
						OnChanged();
						// Invalidating the base id covers validation for every per-period rate at
						// once.
						parent.ValidationManager.Invalidate(ExchangeRateTableElement.Properties.RateProperty.BaseId);
					}
				}
			}

			#endregion ICoreObservableCollection Implementation

			#region Internal Methods

			internal void OnChanged()
			{
				// The version bump makes any live enumerator throw on its next step; the Refresh
				// argument tells listeners to reread everything.
				++version;

				if (Changed != null)
					Changed.SafeInvoke(this, CoreCollectionChangedEventArgs.Refresh);
			}

			#endregion Internal Methods

			#region Private Data Fields

			private ExchangeRateTableElement parent;
			/// <summary>
			/// Compared by GetEnumerator to detect changes made during enumeration.
			/// </summary>
			private int version = 0;

			#endregion Private Data Fields

			#region ICoreObservableCollection Members

			public event CoreCollectionChangedEventHandler Changed;

			#endregion

			#region IEnumerable<KeyValuePair<TimeFrame, double>> Members

			/// <summary>
			/// Iterator body runs lazily, from the first MoveNext onward. The buffer reference and
			/// version are captured at that point. Each step checks that neither has changed.
			/// Example: setting a rate through the indexer mid-loop raises the version, so the next
			/// step throws InvalidOperationException.
			/// </summary>
			public IEnumerator<KeyValuePair<TimeFrame, double>> GetEnumerator()
			{
				parent.EnsureIsAccessible();

				var targetDataBuffer = parent.dataBuffer;
				int targetVersion = version;

				foreach (var element in targetDataBuffer.Rates)
				{
					// We're not sure of what lies within the scope of clients:

					parent.EnsureIsAccessible();

					// At this point, clients are expected to have completed their operations:

					if (targetVersion != version || !ReferenceEquals(targetDataBuffer, parent.dataBuffer))
						throw new InvalidOperationException(AssertionMessage.InvalidEnumerator);

					yield return element;
				}
			}

			#endregion

			#region IEnumerable Members

			IEnumerator IEnumerable.GetEnumerator()
			{
				return GetEnumerator();
			}

			#endregion
		}

		#endregion RateCollection
	}


	public sealed class ExchangeRateTableElementCollection : BusinessEntity<ExchangeRateTable, ExchangeRateTableElementCollection, ExchangeRateTableElement, ExchangeRateTableElementData, ExchangeRateTableElementDataBuffer, BOEditContext<ExchangeRateTableElementDataBuffer>>.BMCollection
	{
		/// <summary>
		/// Created in CoreInitializeItemStorage and kept in step by each override below: add,
		/// remove, clear and dispose.
		/// </summary>
		internal BOKeyIndex<Currency, ExchangeRateTableElement> currencyIndex;

		//#################################################################################################

		private ExchangeRateTableElementCollection()
		{
		}

		protected override void CoreInitializeItemStorage(int capacity)
		{
			base.CoreInitializeItemStorage(capacity);
			currencyIndex = new BOKeyIndex<Currency, ExchangeRateTableElement>(CurrencyIndexController.Instance);
		}

		protected override void CoreClearItemStorage()
		{
			base.CoreClearItemStorage();
			currencyIndex.Clear();
		}

		protected override void CoreDisposeItemStorage()
		{
			base.CoreDisposeItemStorage();
			currencyIndex.TrimToZero();
		}

		protected override void CoreAddItem(ExchangeRateTableElement item)
		{
			base.CoreAddItem(item);
			currencyIndex.Add(item);
		}

		protected override void CoreRemoveItem(ExchangeRateTableElement item)
		{
			base.CoreRemoveItem(item);
			currencyIndex.Remove(item);
		}

		/// <summary>
		/// Indexes are refreshed only while editing, so pending currency changes are visible. The
		/// first element under the currency is returned, or null when there is none.
		/// </summary>
		public ExchangeRateTableElement Find(Currency currency)
		{
			using (this.OpenAccessibleScope())
			{
				if (IsEditing())
				{
					EditManager.UpdateIndexes(this);
				}

				foreach (ExchangeRateTableElement element in currencyIndex.FindAll(currency))
				{
					return element;
				}

				return null;
			}
		}

		//#################################################################################################

		private sealed class CurrencyIndexController : IBOKeyIndexController<Currency, ExchangeRateTableElement>
		{
			/// <summary>
			/// Stateless singleton shared by every collection's index.
			/// </summary>
			public static readonly CurrencyIndexController Instance = new CurrencyIndexController();

			//#############################################################################################

			private CurrencyIndexController()
			{
			}

			/// <summary>
			/// The handle lives on the element itself, so the index can find an item's entry
			/// without searching.
			/// </summary>
			public BOKeyIndex<Currency, ExchangeRateTableElement>.Handle GetHandle(ExchangeRateTableElement item)
			{
				return item.currencyIndexHandle;
			}

			public void SetHandle(ExchangeRateTableElement item, BOKeyIndex<Currency, ExchangeRateTableElement>.Handle value)
			{
				item.currencyIndexHandle = value;
			}

			public Currency GetKey(ExchangeRateTableElement item)
			{
				// An element without a data buffer is indexed under a null key.
				return item.DataBuffer == null ? null : item.DataBuffer.Currency;
			}
		
			public int GetHashCode(Currency key)
			{
				// Null keys hash to 0, so they can be indexed.
				return key == null ? 0 : key.GetHashCode();
			}

			public bool Equals(Currency x, Currency y)
			{
				// Keys match by reference identity only, the same test Equals(Currency, Currency)
				// would give for distinct instances with equal content: they are treated as
				// different.
				return ReferenceEquals(x, y);
			}
		}
	}
}
