/*
 * Holds one rate row of a direct rate table, where rates are either stored locally or taken from a
 * band element of the parent table's BandRateTable when a RateBand is set. One RateDefinition,
 * created in OnPreInitialize, holds the local rates, and every load, push, edit, commit, delete,
 * dispose and save step is forwarded to it. Rate type, effective date, currency, default rate and
 * per-period rates are read from the band element when a band is set, and from the local buffer
 * otherwise. Copying and changing the RateBand property check the target table's band table,
 * burden table and multi-currency setting before any data changes. Clearing a band copies the
 * band's values into the local rates.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.Operations;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Configuration;
using VALNOTEC.ProPricer.Model.Handlers;

namespace VALNOTEC.ProPricer.Model
{
	[BODescriptorType(typeof(Descriptor)), BMDefaultDataFlags(DataFlags.All)]
	public sealed class DirectRateTableElement : ResourceRateTableElement<DirectRateTable, DirectRateTableElementCollection, DirectRateTableElement, DirectRateTableElementData, DirectRateTableElementDataBuffer, BOEditContext<DirectRateTableElementDataBuffer>>.BMObject,
		IStandardRateContainer, ILibraryCurrencyChangeTarget, ICopyable<DirectRateTableElement>, ICopyProcessor<DirectRateTableElement, CopyOptions>, ICoreBaseResourceRateTableElement
	{
		/// <summary>
		/// Local rate store. Per-period rates come from it only while no RateBand is set.
		/// </summary>
		private RateDefinition rates;

		private DirectRateTableElement()
		{ }

		protected override void OnPreInitialize()
		{
			base.OnPreInitialize();
			// Created before any other lifecycle step, because OnInitializeNew, UpdateContent and
			// the edit-context overrides all call into it.
			rates = new RateDefinition(this);
		}

		protected override void OnInitializeNew()
		{
			base.OnInitializeNew();
			rates.InitializeNew();
		}

		protected override void UpdateContent(DirectRateTableElementData source)
		{
			base.UpdateContent(source);

			// The band reference is resolved only when the master flag is set, and a null
			// RateBandId clears it. A detail-only load leaves RateBand unchanged, while the rates
			// still load with the same flags.
			if (source.GetDataFlags(CoreDataFlags.Master))
				dataBuffer.RateBand = (source.RateBandId != null) ? ParentLibrary.RateBands.Resolve(source.RateBandId.Value) : null;

			rates.UpdateContent(source.Rates, source.DataFlags);
		}

		protected override void PushContent(DirectRateTableElementData target)
		{
			base.PushContent(target);

			// RateBandId is written only when master flags are requested and a band is set. With
			// no band, the target's RateBandId is left as it came in.
			if (target.GetDataFlags(CoreDataFlags.Master) && dataBuffer.RateBand != null)
				target.RateBandId = dataBuffer.RateBand.Id;

			rates.PushContent(ref target.Rates, target.DataFlags);
		}

		protected override RateType GetActualRateType()
			=> ActualRateType;

		protected override TimeFrame? GetActualEffectiveDate()
			=> ActualEffectiveDate;

		/// <summary>
		/// Master data counts as equal only when the base fields match and both buffers reference
		/// the same RateBand.
		/// </summary>
		protected override bool MasterDataEquals(DirectRateTableElementDataBuffer x, DirectRateTableElementDataBuffer y)
			=> base.MasterDataEquals(x, y) && x.RateBand == y.RateBand;

		protected override void UpdateModificationFlags()
		{
			base.UpdateModificationFlags();
			rates.UpdateModificationFlags();
		}

		protected override void OnEditCommited()
		{
			rates.OnEditCommited();
		}

		protected override void DeleteChildContent(IUndoContext undoContext)
		{
			// Rates are deleted before the base content, and in DisposeChildContent they are
			// disposed before it as well.
			rates.DeleteContent(undoContext);
			base.DeleteChildContent(undoContext);
		}

		protected override void DisposeChildContent()
		{
			rates.DisposeContent();
			base.DisposeChildContent();
		}

		protected override void InitializeEditContext()
		{
			// The rate definition's edit context is set up before the base one. DisposeEditContext
			// tears down in the same order, with a guard for a null rates field.
			rates.InitializeEditContext();
			base.InitializeEditContext();
		}

		protected override void DisposeEditContext(BOEditOperationResult editResult)
		{
			if (rates != null)
				rates.DisposeEditContext(editResult);

			base.DisposeEditContext(editResult);
		}

		protected override void OnSave(Transaction transaction)
		{
			rates.OnSave(transaction);
			base.OnSave(transaction);
		}

		public RateBand RateBand
		{
			get
			{
				// When the data model has no rate band support, the getter returns null even if
				// the buffer holds a band. The setter goes through the shared RateBandProperty
				// descriptor rather than writing the buffer directly.
				if (!DataModel.SupportsRateBand) return null;
				return dataBuffer.RateBand;
			}
			set => Properties.RateBandProperty.GetDescriptor().SetValue(this, value);
		}

		public RateType ActualRateType
		{
			get
			{
				using (OpenAccessibleScope())
				{
					return CoreGetActualRateType();
				}
			}
		}

		/// <summary>
		/// With a band set, the type comes from the matching element in the parent's BandRateTable;
		/// otherwise the local type is returned. Code in this class calls this directly, without
		/// the accessible scope that ActualRateType opens.
		/// </summary>
		private RateType CoreGetActualRateType()
		{
			if (dataBuffer.RateBand == null)
				return dataBuffer.RateType;
			return Optional.Value(Parent.BandRateTable.Elements.Find(dataBuffer.RateBand)).RateType;
		}

		public TimeFrame? ActualEffectiveDate
		{
			get
			{
				using (OpenAccessibleScope())
				{
					// Same rule as the rate type: the band element's effective date when a band is
					// set, else the local one.
					return (dataBuffer.RateBand != null) ? Optional.Value(Parent.BandRateTable.Elements.Find(dataBuffer.RateBand)).EffectiveDate : dataBuffer.EffectiveDate;
				}
			}
		}

		public RateDefinition Rates
		{
			get
			{
				using (this.OpenSynchronizationScope())
				{
					return rates;
				}
			}
		}

		public void CopyTo(DirectRateTableElement target)
		{
			this.DoCopyTo(target, CopyOptions.Default);
		}

		public void CopyTo(DirectRateTableElement target, CopyOptions options)
		{
			this.DoCopyTo(target, options);
		}

		/// <summary>
		/// Does nothing unless content copying is requested. EnsureCanOverwrite runs before
		/// anything changes, so a rejected copy leaves the target as it was. If the target had a
		/// Resource, it is restored after the import, so copying rates keeps the target's resource.
		/// A currency is dropped from the exported data when the target table is not
		/// multi-currency.
		/// </summary>
		void ICopyProcessor<DirectRateTableElement, CopyOptions>.CopyTo(DirectRateTableElement target, CopyOptions options)
		{
			if (!options.Content) return;

			this.EnsureCanOverwrite(target);

			var preservedReource = target.dataBuffer.Resource;

			var data = ExportContent();
			if (data.CurrencyId != null && !target.Parent.MultiCurrency)
				data.CurrencyId = null;

			target.ImportContent(data, CoreDataFlags.None);

			if (preservedReource != null)
				target.dataBuffer.Resource = preservedReource;
		}

		/// <summary>
		/// Throws unless the copy is allowed. In order, it checks a shared component context, that
		/// the source's burden pool exists in the target's burden table when the two tables differ,
		/// that the source's band exists in the target's band table, and the currency rules for
		/// single-currency targets. Persistent targets also get the currency, hours and band switch
		/// checks that the copy would trigger.
		/// </summary>
		private void EnsureCanOverwrite(DirectRateTableElement target)
		{
			this.EnsureSameComponentContext(target);

			var targetBurdenRateTable = target.Parent.BurdenRateTable;

			if (targetBurdenRateTable != Parent.BurdenRateTable)
			{
				if (dataBuffer.BurdenPool != null && targetBurdenRateTable.Elements.Find(dataBuffer.BurdenPool) == null)
					throw new ProPricerException((string)BOPropertyExceptionMessage.BurdenPool_NotInRateTable);
			}


			BandRateTableElement bandElement = null;

			var rateBand = dataBuffer.RateBand;
			if (rateBand != null)
			{
				var bandRateTable = target.Parent.BandRateTable;

				if (bandRateTable == null)
					throw new ProPricerException((string)BOExceptionMessage.NoBandRateTable);

				bandElement = bandRateTable.Elements.Find(rateBand);

				if (bandElement == null)
					throw new ProPricerException((string)BOPropertyExceptionMessage.RateBand_NotInRateTable);
			}

			if (bandElement != null)
			{
				if (bandElement.HasOwnCurrency && !target.Parent.MultiCurrency)
					throw new ProPricerException((string)BOPropertyExceptionMessage.RateBand_HasCurrencyInDirectTableWithDisabledMulticurrency);
			}
			else if (dataBuffer.Currency != null && !target.Parent.MultiCurrency)
			{
				// Without a band, a local currency may go to a single-currency target only for a
				// cost rate whose currency equals the target library's currency. A cost rate in a
				// different currency throws, and so does any non-cost rate with a currency.
				if (!dataBuffer.RateType.IsCostRate() || dataBuffer.Currency != target.GetLibrary().Currency)
					throw new ProPricerException((string)BOExceptionMessage.Currency_CannotCopyToMultiDisabled);
			}


			if (target.IsPersistent())
			{
				// Currency the target will have: the band's RateCurrency when a band is set.
				// Otherwise, for cost rates, the local currency or the library currency when none
				// is set; for non-cost rates, null. A null result is checked through
				// EnsureCanSwitchToRateTypeCost.
				var targetCurrency = (bandElement == null) ? (dataBuffer.RateType.IsCostRate()) ? (dataBuffer.Currency ?? target.GetLibrary().Currency) : null : bandElement.RateCurrency;

				if (targetCurrency != target.RateCurrency)
				{
					if (targetCurrency != null)
						ResourceRateTableElement.EnsureCanSwitchToCurrency(target, targetCurrency);
					else
						ResourceRateTableElement.EnsureCanSwitchToRateTypeCost(target);
				}

				// Checked only when the target is currently Hours and the incoming type, whether
				// from the band or local, is not.
				if (((bandElement != null) ? bandElement.RateType : dataBuffer.RateType) != RateType.Hours && target.CoreGetActualRateType() == RateType.Hours)
					ResourceRateTableElement.EnsureCanSwitchFromHours(target);

				if (dataBuffer.RateBand != target.dataBuffer.RateBand)
					ResourceRateTableElement.EnsureCanSwitchRateBand(target, dataBuffer.RateBand);
			}
		}

		protected override BOValidationRule[] GetValidationRules()
			=> rules;

		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		StandardRateDefinition IStandardRateProvider.StandardRates
			=> Rates;

		/// <summary>
		/// With a band, the band element decides. Otherwise multi-currency can be disabled only
		/// when no local currency is set.
		/// </summary>
		bool ICoreBaseResourceRateTableElement.CanDisableMultiCurrency()
			=> (dataBuffer.RateBand != null) ? Optional.Value(Parent.BandRateTable.Elements.Find(dataBuffer.RateBand)).CanDisableMultiCurrency() : dataBuffer.Currency == null;

		internal TimeUnit InternalTimescale => Parent.InternalTimescale;
		/// <summary>
		/// Decimal places come from the workspace system settings, not from the table.
		/// </summary>
		internal int InternalRatePrecision => ParentWorkspace.SystemSettings.DirectRateDecimals;

		/// <summary>
		/// A per-period rate comes from the local rates without a band, and from the band element's
		/// GetRate for the same period with one.
		/// </summary>
		internal override Rate InternalGetRate(TimeFrame period)
			=> (dataBuffer.RateBand == null) ? rates.GetRateInternal(period) : Optional.Value(Parent.BandRateTable.Elements.Find(dataBuffer.RateBand)).GetRate(period);

		/// <summary>
		/// A library currency change applies only to elements with no own currency, a cost rate
		/// type, and rates that report they need the change.
		/// </summary>
		bool ILibraryCurrencyChangeTarget.NeedsChange()
			=> dataBuffer.Currency == null && dataBuffer.RateType.IsCostRate() && rates.NeedsLibraryCurrencyChange();

		void ILibraryCurrencyChangeTarget.Change(LibraryCurrencyChangeOperation operation)
			=> rates.LibraryCurrencyChange(operation);

		/// <summary>
		/// Built once for the type from the element rules plus the standard rate definition rules.
		/// GetValidationRules hands this same array to every instance.
		/// </summary>
		private static readonly BOValidationRule[] rules = ArrayHelper.Combine<BOValidationRule>(ResourceRateTableElement<DirectRateTableElement>.Rules.GetRules(), StandardRateDefinition.Rules.GetRules());

		public sealed class RateDefinition : StandardRateDefinition<DirectRateTableElement>, IActualDefaultRateProvider
		{
			internal RateDefinition(DirectRateTableElement parent) : base(parent)
			{
			}
			internal override TimeUnit InternalTimescale => Parent.InternalTimescale;
			internal override int? InternalRatePrecision => Parent.InternalRatePrecision;

			/// <summary>
			/// The local definition counts as undefined whenever the owning element points at a
			/// band.
			/// </summary>
			internal override bool CoreIsUndefined() => (Parent.dataBuffer.RateBand != null);

			public double? ActualDefaultRate
			{
				get
				{
					using (OpenAccessibleScope())
					{
						// With a band, only a Direct band element supplies a default rate; any
						// other band type gives null.
						if (Parent.dataBuffer.RateBand == null)
							return this.dataBuffer.DefaultRate;

						var rateBandElement = Optional.Value(Parent.Parent.BandRateTable.Elements.Find(Parent.dataBuffer.RateBand));
						return (rateBandElement.Type == BandRateTableElementType.Direct) ? rateBandElement.DirectRates.DefaultRate : null;
					}
				}
			}
		}

		internal sealed class DataFlags : ResourceRateTableElement<DirectRateTable, DirectRateTableElementCollection, DirectRateTableElement, DirectRateTableElementData, DirectRateTableElementDataBuffer, BOEditContext<DirectRateTableElementDataBuffer>>.BMObject.DataFlags
		{
			/// <summary>
			/// Discrete rates and escalations map onto Detail1 and Detail2. All adds them to the
			/// master and resource fields and serves as the default flags named on the class
			/// attribute.
			/// </summary>
			internal const CoreDataFlags DiscreteRates = CoreDataFlags.Detail1;
			internal const CoreDataFlags Escalations = CoreDataFlags.Detail2;
			internal const CoreDataFlags All = CoreDataFlags.Master | CoreDataFlags.ResourceFields | DiscreteRates | Escalations;

			private DataFlags()
			{
			}
		}

		private sealed class Descriptor : ResourceRateTableElement<DirectRateTable, DirectRateTableElementCollection, DirectRateTableElement, DirectRateTableElementData, DirectRateTableElementDataBuffer, BOEditContext<DirectRateTableElementDataBuffer>>.BMObject.Descriptor
		{
			private Descriptor()
			{ }

			public override IBOPropertyDescriptor GetPropertyDescriptor(BOPropertyId propertyId)
			{
				// RateBand is resolved here, standard rate definition properties are tried next,
				// and only then the base descriptor.
				if (propertyId ==  PropertyIds.RateBand)
					return Properties.RateBandProperty.GetDescriptor();

				IBOPropertyDescriptor descriptor;

				if ((descriptor = StandardRateDefinition.Properties.TryGetDescriptor(propertyId)) != null)
					return descriptor;

				return base.GetPropertyDescriptor(propertyId);
			}
		}

		public sealed class Properties : ResourceRateTableElement<DirectRateTable, DirectRateTableElementCollection, DirectRateTableElement, DirectRateTableElementData, DirectRateTableElementDataBuffer, BOEditContext<DirectRateTableElementDataBuffer>>.BMObject.Properties
		{
			private Properties()
			{ }

			public sealed class RateBandProperty : BOReferencePropertyDescriptor<DirectRateTableElement, RateBand>
			{
				// Static

				private static readonly RateBandProperty sharedDescriptor = new RateBandProperty();

				/// <summary>
				/// Returns one shared instance, so every RateBand read and write uses the same
				/// descriptor.
				/// </summary>
				public static RateBandProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				// Instance

				private RateBandProperty() : base(PropertyIds.RateBand)
				{ }

				/// <summary>
				/// Always undefined when the data model lacks rate band support. Otherwise it is
				/// decided per element: undefined when the parent table has no band table.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
				{
					if (!DataModel.SupportsRateBand)
						return BOPropertyAttribute.Fixed(true);

					return BOPropertyAttribute.Dynamic(false);
				}

				protected override bool CoreIsUndefined(DirectRateTableElement component)
				{
					return (component.Parent.BandRateTable == null);
				}

				/// <summary>
				/// A non-null band must exist in the parent's band table and, for a single-currency
				/// table, must not carry its own currency. New elements stop there. For others, the
				/// currency change and any move away from Hours that the band causes are checked.
				/// Persistent elements then get EnsureCanSwitchRateBand, also when the value is
				/// null.
				/// </summary>
				protected override void EnsureValidValue(DirectRateTableElement component, BOPropertyValue<RateBand> value)
				{
					base.EnsureValidValue(component, value);

					if (value.HasValue)
					{
						var element = component.Parent.BandRateTable.Elements.Find(value.Value);

						if (element == null)
							throw BOPropertyExceptions.InvalidValue(component, this, value.Value, (string)BOPropertyExceptionMessage.RateBand_NotInRateTable);

						if (!component.Parent.MultiCurrency && element.HasOwnCurrency)
							throw BOPropertyExceptions.InvalidValue(component, this, value.Value, (string)BOPropertyExceptionMessage.RateBand_HasCurrencyInDirectTableWithDisabledMulticurrency);

						// validate property effects

						if (component.IsNew())
							return;

						var bandRateCurreny = element.RateCurrency;

						if (bandRateCurreny != component.RateCurrency)
						{
							if (bandRateCurreny != null)
								ResourceRateTableElement.EnsureCanSwitchToCurrency(component, bandRateCurreny);
							else
								ResourceRateTableElement.EnsureCanSwitchToRateTypeCost(component);
						}

						if (component.CoreGetActualRateType() == RateType.Hours && element.RateType != RateType.Hours)
							ResourceRateTableElement.EnsureCanSwitchFromHours(component);
					}

					if (component.IsPersistent())
					{
						ResourceRateTableElement.EnsureCanSwitchRateBand(component, value.Value);
					}

				}

				protected override BOPropertyValue<RateBand> CoreGetValue(DirectRateTableElement component)
				{
					return component.dataBuffer.RateBand;
				}

				/// <summary>
				/// Going from no band to a band first clears the local rates, type, currency and
				/// effective date, since the band supplies them. Going from a band to none copies
				/// the band element's type, currency, effective date and rates into local data, so
				/// the values seen before stay the same. Band to band only swaps the reference.
				/// </summary>
				protected override void CoreSetValue(DirectRateTableElement component, BOPropertyValue<RateBand> value)
				{
					var oldValue = component.dataBuffer.RateBand;
					var newValue = value.Value;

					// clear local values

					if (oldValue == null)
					{
						component.rates.Clear();

						component.dataBuffer.RateType = RateType.Undefined;
						component.dataBuffer.Currency = null;
						component.dataBuffer.EffectiveDate = null;

						component.ValidationManager.Invalidate(PropertyIds.RateType);
						component.ValidationManager.Invalidate(PropertyIds.Currency);
					}


					component.dataBuffer.RateBand = newValue;

					if (newValue == null)
					{
						var bandElement = Optional.Value(component.Parent.BandRateTable.Elements.Find(oldValue));

						// The band's type is copied into the buffer, and a calendar is kept only
						// when that type is Hours.
						if ((component.dataBuffer.RateType = bandElement.RateType) != RateType.Hours)
							component.dataBuffer.Calendar = null;

						component.dataBuffer.Currency = bandElement.DataBuffer.Currency;
						component.dataBuffer.EffectiveDate = bandElement.EffectiveDate;

						// copy stardard rates

						if (bandElement.Type == BandRateTableElementType.Direct)
						{
							var bandRates = bandElement.DirectRates;

							component.rates.DefaultRate = bandRates.DefaultRate;

							// Each escalation is added, filled and committed with EndEdit. On any
							// failure the new escalation is cancelled and the exception rethrown,
							// so no half-filled entry remains.
							foreach (var escalation in bandRates.Escalations.items)
							{
								var newEscalation = component.rates.Escalations.AddNew(null);

								try
								{
									newEscalation.BaseDate = escalation.BaseDate;
									newEscalation.Extend = escalation.Extend;
									newEscalation.BaseRate = escalation.BaseRate;
									newEscalation.Factor = escalation.Factor;
									newEscalation.Step = escalation.Step;
									newEscalation.EndEdit(null);
								}
								catch
								{
									newEscalation.CancelEdit(null);
									throw;
								}
							}

							foreach (var discreteRate in bandRates.DiscreteRates)
							{
								component.rates.DiscreteRates[discreteRate.Key] = discreteRate.Value;
							}
						}
						else
						{
							var compositeRates = bandElement.CompositeRates;

							TimeFrame dateFrom = compositeRates.BaseDate;

							// A composite band is flattened into discrete rates, one per period
							// starting at BaseDate and running for Extend periods. For example,
							// BaseDate P with Extend 3 writes rates at P, P+1 and P+2, each taken
							// from GetRate for that period.
							for (int ct = compositeRates.Extend, i = 0; i < ct; i++)
							{
								var period = dateFrom + i;

								component.rates.DiscreteRates[period] = compositeRates.GetRate(period).Value;
							}
						}
					}

					// Final step for every path, including band to band: a remaining calendar is
					// dropped when the resulting actual type is not Hours.
					if (component.dataBuffer.Calendar != null && component.CoreGetActualRateType() != RateType.Hours)
						component.dataBuffer.Calendar = null;
				}
			}

			public sealed class RateTypeProperty : ResourceRateTableElement<DirectRateTableElement>.Properties.RateTypeProperty
			{
				internal RateTypeProperty()
				{ }

				protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(false);
				}

				protected override bool CoreIsUndefined(DirectRateTableElement component)
				{
					// Rate type is not editable while a band supplies it.
					return (component.dataBuffer.RateBand != null);
				}
			}

			public sealed class CurrencyProperty : ResourceRateTableElement<DirectRateTableElement>.Properties.CurrencyProperty
			{
				internal CurrencyProperty()
				{ }

				protected override bool CoreIsUndefined(DirectRateTableElement component)
				{
					// Currency is undefined while a band is set, or whenever the base rules say
					// so.
					return (component.dataBuffer.RateBand != null) || base.CoreIsUndefined(component);
				}

				protected override Currency GetActualValueCore(DirectRateTableElement component)
				{
					// With a band, the band element's currency is reported instead of the local
					// one.
					if (component.dataBuffer.RateBand != null)
						return Optional.Value(component.Parent.BandRateTable.Elements.Find(component.dataBuffer.RateBand)).Currency;
					return base.GetActualValueCore(component);
				}

				protected override void CoreSetValue(DirectRateTableElement component, BOPropertyValue<Currency> value)
				{
					// Existing values are converted before the buffer is overwritten, using the
					// old currency read from it.
					UpdateCurrencyValues(component, component.dataBuffer.Currency, value.Value);
					component.dataBuffer.Currency = value.Value;
				}

				private void UpdateCurrencyValues(DirectRateTableElement component, Currency oldValue, Currency newValue)
				{
					// Values are converted only when the edit context supplies a change handler,
					// the rate is a cost rate, the effective currencies differ, the rates need
					// updating and an exchange rate is returned. A null currency means the library
					// currency, so going from null to the library currency converts nothing. If
					// any step fails, the values stay as they are, but CoreSetValue still stores
					// the new currency.
					if (!component.editContext.GetCurrencyChangeHandler(out var changeHandler)) return;

					if (!component.dataBuffer.RateType.IsCostRate()) return;

					var library = component.GetLibrary();

					var oldCurrency = oldValue ?? library.Currency;
					var newCurrency = newValue ?? library.Currency;

					if (newCurrency == oldCurrency) return;

					if (!component.rates.NeedsUpdateCurrencyValues()) return;

					if (!changeHandler.GetExchangeRate(oldCurrency, newCurrency, out var exchangeRate)) return;

					component.rates.UpdateCurrencyValues(component.editContext, exchangeRate);
				}
			}

			public class EffectiveDateProperty : ResourceRateTableElement<DirectRateTableElement>.Properties.EffectiveDateProperty
			{
				protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(false);
				}

				protected override bool CoreIsUndefined(DirectRateTableElement component)
				{
					// The effective date is undefined while a band supplies it.
					return (component.dataBuffer.RateBand != null);
				}

				protected override BOPropertyValue<TimeFrame> CoreGetValue(DirectRateTableElement component)
				{
					var data = component.DataBuffer;

					// With a band, the band element's effective date is returned as the property
					// value.
					if (data.RateBand != null)
					{
						return ((TimeFrame?)(Optional.Value(component.Parent.BandRateTable.Elements.Find(data.RateBand)).EffectiveDate)).ToPropertyValue();
					}

					return base.CoreGetValue(component);
				}
			}


		}

	}

}
