using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;

using VALNOTEC.Core;
using VALNOTEC.Core.Collections;

using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.DataBuffers;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;

using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Data.Core;
using VALNOTEC.ProPricer.Data.Core.DTO;

namespace VALNOTEC.ProPricer.Model
{
	using Operations;

	/// <summary>
	/// Represents a complete set of business objects and all associated data that together form a proposal. The proposal is the prime object that contains information about the customer and the project and ties it all together.    
	/// </summary>
	/// <remarks>
	/// Aside from the various collection properties such as <see cref="Targets" />, <see cref="Tasks" />, and <see cref="Autogroups" />, the object also has a set of tables that are referenced - both specified as input via the public API and implicitly assigned.
	/// The jobsite property allows the use of a different set of <see cref="Phase" /> objects.  In addition to the input tables, the proposal also contains a set of calculated tables which can be exported for reporting purposes. 
	/// </remarks>
	public sealed partial class Proposal : NamedEntity<Workspace, ProposalCollection, Proposal, ProposalData, ProposalDataBuffer, BOEditContext<ProposalDataBuffer>>.BMObject, IComponentContext, INameProvider, ITimescaleProvider, IConstrainingPeriodProvider, ITimescaledConstrainingPeriodProvider, ITimescaledPeriodProvider, IAccountingHoursProvider, ICurrencyProvider, IFlexShiftTarget
	{
		#region Properties

		#region Inner Types

		/// <summary>
		/// Specifies the namespace of all persisted properties of the <see cref="Proposal">Proposal</see> class.
		/// </summary>
		public abstract new partial class Properties : BusinessObject.Properties
		{
			/// <summary>
			/// Represents the concrete property descriptor type <see cref="ExchangeRateTableProperty" />.
			/// </summary>
			public sealed partial class ExchangeRateTableProperty : BOReferencePropertyDescriptor<Proposal, ExchangeRateTable>
			{
				private static readonly ExchangeRateTableProperty sharedDescriptor = new ExchangeRateTableProperty();

				/// <summary>
				/// Provides access to the descriptor of the property.
				/// </summary>
				/// <returns>The descriptor of the property.</returns>
				[System.Diagnostics.DebuggerStepThrough]
				public static ExchangeRateTableProperty GetDescriptor()
				{
					return sharedDescriptor;
				}

				private ExchangeRateTableProperty()
					: base(PropertyIds.ExchangeRateTable)
				{ }

				/// <summary>
				/// Provides access to customization of the the <see cref="CoreDataAvailableFlags" /> data package required to load this property.
				/// </summary>
				protected override CoreDataFlags CoreDataAvailableFlags => CoreDataFlags.Master1;

				/// <summary>
				/// Provides access to customization of the <see cref="BOPropertyDescriptorBase{TComponent,TValue}.IsRequired(IComponentContext)" /> method used for dynamic determination of whether the property is required or not.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsRequired(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(false);
				}

				/// <summary>
				/// Provides access to customization of the <see cref="BOPropertyDescriptorBase{TComponent,TValue}.IsRequired(TComponent)" /> method used for dynamic determination of whether the property is required or not.
				/// </summary>
				protected override bool CoreIsRequired(Proposal component)
				{
					// Required only in multi-currency mode. The context overload above reports
					// not-required, because it cannot see the buffer.
					return component.dataBuffer.UseMultiCurrency;
				}

				/// <summary>
				/// Provides access to customization of the <see cref="BOPropertyDescriptorBase{TComponent,TValue}.GetValue(TComponent)" /> method to return the value of the property with non default behavior.
				/// </summary>
				/// <remarks>
				/// This method is only called if the property is non static.
				/// </remarks>
				protected override BOPropertyValue<ExchangeRateTable> CoreGetValue(Proposal component)
				{
					return component.dataBuffer.ExchangeRateTable;
				}

				/// <summary>
				/// Provides access to customization of the <see cref="BOPropertyDescriptorBase{TComponent,TValue}.SetValue(TComponent,BOPropertyValue{TValue})" /> method to set the value of the property with non default behavior.
				/// </summary>
				/// <remarks>
				/// This method is only called if the property is not readonly and non static.
				/// </remarks>
				protected override void CoreSetValue(Proposal component, BOPropertyValue<ExchangeRateTable> value)
				{
					ExchangeRateTable oldRate = component.dataBuffer.ExchangeRateTable;
					ExchangeRateTable newRate = value.Value;

					// Overrides are cleared only when some exist. The flags depend on what
					// changed. A null table clears everything. A new base currency passes true in
					// the third argument. A new timescale passes true in the fourth, but only when
					// the old table had a timescale. Otherwise the new table is passed with both
					// flags false.
					if (component.ExchangeRateOverrides.Count > 0)
					{
						if (newRate == null)
							RemoveOverridesHelper.RemoveExchangeRateOverrides(component, null, false, false);
						else
						if (newRate.BaseCurrency != oldRate.BaseCurrency)
							RemoveOverridesHelper.RemoveExchangeRateOverrides(component, newRate, true, false);
						else
						if (newRate.Timescale != oldRate.Timescale && oldRate.Timescale != TimeUnit.None)
							RemoveOverridesHelper.RemoveExchangeRateOverrides(component, newRate, false, true);
						else
							RemoveOverridesHelper.RemoveExchangeRateOverrides(component, newRate, false, false);
					}

					// The new table is stored only after the overrides have been reconciled
					// against it, so that step still sees the old table in the buffer.
					component.dataBuffer.ExchangeRateTable = newRate;
				}

				/// <summary>
				/// Provides access to customization of the <see cref="BOPropertyDescriptorBase{TComponent,TValue}.EnsureValidValue(TComponent,BOPropertyValue{TValue})" /> method to enforce specific rules in addition to all default rules (for instance comparing values of two properties).
				/// </summary> 
				/// <remarks>
				/// This method is only called if the property is not readonly and not null.
				/// </remarks>
				protected override void EnsureValidValue(Proposal component, BOPropertyValue<ExchangeRateTable> value)
				{
					base.EnsureValidValue(component, value);

					ExchangeRateTable oldTable = component.dataBuffer.ExchangeRateTable;
					ExchangeRateTable newTable = value.Value;

					Currency proposalCurrency = component.dataBuffer.Currency;
					SetBuffer<Currency> tableCurrencies = default(SetBuffer<Currency>);

					if (newTable != null)
					{
						// Elements are read between Open and Close. The finally block closes the
						// table even if building the set throws.
						newTable.Open();

						try
						{
							// The base currency is added to the element currencies, so a table
							// whose base is the proposal currency passes even when no element
							// lists that currency.
							tableCurrencies = new SetBuffer<Currency>(Algorithms.Concat(newTable.Elements.items.Select(e => e.Currency), newTable.BaseCurrency));
						}
						finally
						{
							newTable.Close();
						}

						if (!tableCurrencies.Contains(proposalCurrency))
							throw BOPropertyExceptions.InvalidValue(component, this, newTable, BOPropertyExceptionMessage.ExchangeRateTableHasNotProposalCurrency);

						if (component.dataBuffer.BidCurrency != null && !tableCurrencies.Contains(component.dataBuffer.BidCurrency))
							throw BOPropertyExceptions.InvalidValue(component, this, newTable, BOPropertyExceptionMessage.ExchangeRateTableHasNotBidCurrency);
					}

					// The usage checks below run only when a table was already set. When a table
					// is first assigned, only the proposal and bid currency checks above apply.
					if (oldTable == null)
						return;

					#region Additional rules for baked travel rate table

					TravelRateTable travelRateTable = component.dataBuffer.TravelRateTable;

					// Travel expense currencies are checked only when the travel rate table has a
					// timescale set. The travel set ensures each Travel is looked up once, even if
					// several tasks use it.
					if (travelRateTable != null && travelRateTable.InternalTimescale != TimeUnit.None)
					{
						// A capacity of 0 still grows through Put, which returns true only the
						// first time an item is added.
						SetBuffer<Travel> travelSet = new SetBuffer<Travel>(0);

						foreach (Task task in component.Tasks.items)
						{
							foreach (TravelAssignment item in task.Travels.items)
							{
								Travel travel = item.DataBuffer.Travel;

								if (travel != null && travelSet.Put(travel))
								{
									// Value() assumes the travel rate table has an element for
									// every travel that is in use.
									foreach (TravelRateTableElement.Expense expense in travelRateTable.Elements.Find(travel).Value().Expenses)
										CheckCurrency(expense.Currency);
								}
							}
						}
					}

					#endregion

					#region Additional rules for baked resource rate tables

					IResourceRateTable directRateTable = component.dataBuffer.DirectRateTable;

					SetBuffer<Resource> resourceSet = new SetBuffer<Resource>(0);
					SetBuffer<RateBand> rateBandSet = new SetBuffer<RateBand>(0);

					// Every currency in use is checked. A rate band's currency is checked once per
					// band, and a direct resource rate's currency once per resource. Entries from
					// non-Resource IBaseResource values only have their own currency checked.
					foreach (CurrencyInfo info in EnumerateBufferedRateTables(component))
					{
						CheckCurrency(info.Currency);

						RateBand rateBand = info.RateBand;
						if (rateBand != null)
						{
							// If an item has a rate band, the band's rate currency is checked and
							// the resource's direct rate is not, which matches GetCurrency below.
							if (rateBandSet.Put(rateBand))
								CheckCurrency(GetElement(rateBand).RateCurrency);
						}
						else
						{
							Resource resource = info.Resource as Resource;
							if (resource != null && directRateTable != null && resourceSet.Put(resource))
								CheckCurrency(GetCurrency(resource));
						}
					}

					// A resource whose direct rate element points to a rate band takes its
					// currency from the band element. Otherwise the currency comes from the
					// element itself.
					Currency GetCurrency(Resource resource)
					{
						// there is no check that exactly one rate element is present, but this should be ensured by other rules
						RateBand rateBand = directRateTable.Elements.Find(resource).Value().GetRateBand();

						if (rateBand == null)
							return directRateTable.Elements.Find(resource).Value().RateCurrency;
						else
							return GetElement(rateBand).RateCurrency;
					}

					void CheckCurrency(Currency currency)
					{
						// A currency passes when it is null, equals the proposal currency, or
						// appears in the new table's currencies. With no new table, any other
						// currency fails with the "table needed" message; with a table, the "not
						// equivalent" message names the missing currency.
						if (currency != null && currency != proposalCurrency && (newTable == null || !tableCurrencies.Contains(currency)))
							throw BOPropertyExceptions.InvalidValue(component, this, newTable, string.Format((newTable != null ? BOPropertyExceptionMessage.ExchangeRateTableNotEquivalent : BOPropertyExceptionMessage.ExchangeRateTableNeeded), currency.Name, currency.Description));
					}

					BandRateTableElement GetElement(RateBand rateBand)
					{
						// The actual band table takes precedence; the default band table is used
						// when the band is not found there.
						return component.dataBuffer.ActualBandRateTable.Elements.FindInternal(rateBand) ?? component.dataBuffer.DefaultBandRateTable.Elements.FindInternal(rateBand).Value();
					}

					#endregion
				}

				/// <summary>
				/// CurrencyInfo pairs a currency with the resource and rate band it came from, so
				/// rate currencies can be checked as well. Entries built from a currency alone
				/// leave Resource and RateBand null.
				/// </summary>
				private struct CurrencyInfo
				{
					public Currency Currency;
					public IBaseResource Resource;
					public RateBand RateBand;

					public CurrencyInfo(Currency currency)
						: this(currency, null, null)
					{ }

					public CurrencyInfo(ResourceAssignmentInfoBuffer info)
						: this(info.Currency, info.Resource, info.RateBand)
					{ }

					public CurrencyInfo(Currency currency, IBaseResource resource, RateBand rateBand)
					{
						Currency = currency;
						Resource = resource;
						RateBand = rateBand;
					}
				}

				/// <summary>
				/// Provides access to customization of the <see cref="BOPropertyDescriptorBase{TComponent,TValue}.GetSecurityTarget()" /> method used for dynamic determination of the security target associated with this property.
				/// </summary>
				protected override SecurityTarget GetSecurityTarget()
				{
					return SecurityTarget.Proposal_CurrencyInfo;
				}
			}

			/// <summary>
			/// Represents the concrete property descriptor type <see cref="CurrencyProperty" />.
			/// </summary>
			public sealed partial class CurrencyProperty : BOCurrencyPropertyDescriptorBase<Proposal>
			{
				private static readonly CurrencyProperty sharedDescriptor = new CurrencyProperty();

				/// <summary>
				/// Provides access to customization of the <see cref="BOPropertyDescriptorBase{TComponent,TValue}.GetSecurityTarget()" /> method used for dynamic determination of the security target associated with this property.
				/// </summary>
				protected override SecurityTarget GetSecurityTarget()
				{
					return SecurityTarget.Proposal_CurrencyInfo;
				}

				/// <summary>
				/// UniqueKeyRulesValidator returns false when switching the proposal to the new
				/// currency would make two resource assignments in one collection identical.
				/// </summary>
				private struct UniqueKeyRulesValidator
				{
					private Currency value;

					private SetBuffer<Resource> resourceSet;
					private SetBuffer<RateBand> rateBandSet;

					private DequeBuffer<ResourceAssignmentIdentityBuffer> resourceKeySet;
					private DequeBuffer<ResourceGroupAssignmentDefinitionDataBuffer.DerivativeResource> groupResourceKeySet;
					
					public bool Validate(Proposal component, Currency value)
					{
						IResourceRateTable rateTable = component.dataBuffer.DirectRateTable;
						// Without a direct rate table, no assignment can resolve its currency
						// through a rate, so there is nothing to compare.
						if (rateTable == null)
							return true;

						#region Cache destinction of rates used for the old currency

						BandRateTable bandRateTable = component.dataBuffer.ActualBandRateTable;

						if (bandRateTable != null)
						{
							var costBands = bandRateTable.Elements.items
								.Where(item => item.RateType == RateType.Cost)
								.Select(item => item.RateBand);

							rateBandSet = new SetBuffer<RateBand>(costBands);
						}

						resourceSet = new SetBuffer<Resource>(rateTable.Elements.Count);

						foreach (IResourceRateTableElement rate in rateTable.Elements.ItemsCore())
						{
							RateBand rateBand = rate.GetRateBand();

							// A resource with a rate band is included only if that band has a
							// cost-type element in the actual band table. A resource without a
							// band is included if its own rate is a cost rate. If there is no
							// actual band table, the band set stays default, and band-linked rates
							// rely on the default set's Contains behavior.
							if (rateBand != null ? rateBandSet.Contains(rateBand) : rate.RateType == RateType.Cost)
								resourceSet.Add(rate.Resource);
						}

						#endregion

						// The currency is stored in a field so that the Validate overloads can
						// compare against it.
						this.value = value;
						
						// Autogroups and resource groups are checked through the group-definition
						// overload. It compares derivative resources across all groups in the
						// collection, using KeyDataEquals.
						if (!Validate(component.Autogroups))
							return false;

						foreach (Task task in component.Tasks.items)
						{	
							if (!Validate(task.Resources.items, item => item.DataBuffer.Info.Identity))
								return false;

							foreach (Activity activity in task.Activities.items)
							{
								if (!Validate(activity.Resources.items, item => item.DataBuffer.Info.Identity))
									return false;
							}

							foreach (FormulaAssignment formula in task.Formulas.items)
							{
								if (!Validate(formula.Resources.items, item => item.DataBuffer.ResourceAssignmentInfo.Identity))
									return false;
							}

							foreach (ResourceSetAssignment resourceSetAssignment in task.ResourceSets.items.GetAll())
							{
								if (!Validate(resourceSetAssignment.Resources.items, item => item.DataBuffer.AssignmentInfo.Identity))
									return false;
							}

							if (!Validate(task.ResourceGroups))
								return false;
						}

						return true;
					}

					private bool SupportsCurrency(Resource resource, RateBand rateBand)
					{
						if (rateBand == null)
							return resourceSet.Contains(resource);
						else
							return rateBandSet.Contains(rateBand);
					}

					private bool Validate<T>(IEnumerable<T> collection, Func<T, ResourceAssignmentIdentityBuffer> keySelector)
					{
						// The key set is a struct field reused across calls. Clearing it here
						// limits duplicate detection to one collection, so identical assignments
						// on different tasks or activities are not compared.
						resourceKeySet.Clear();

						foreach (T item in collection)
						{
							var resourceIdentity = keySelector(item);

							// An explicit currency on the assignment counts only if it equals the
							// new currency. With no currency, the assignment follows its rate
							// source and counts if the resource's direct rate or its rate band is
							// a cost rate. Only counted assignments are compared for duplicates.
							if (resourceIdentity.Currency != null ? resourceIdentity.Currency == value : SupportsCurrency(resourceIdentity.Resource as Resource, resourceIdentity.RateBand))
							{
								foreach (var other in resourceKeySet)
								{
									// Identities are compared with CurrencyComparison.None, so two
									// assignments that differ only by currency are equal here. If
									// both would resolve to the new currency, they would become
									// duplicates, and the change is refused.
									if (other.Equals(resourceIdentity, CurrencyComparison.None))
										return false;
								}

								resourceKeySet.Add(resourceIdentity);
							}
						}

						return true;
					}

					private bool Validate(IResourceGroupAssignmentDefinitionCollection<IResourceGroupAssignmentDefinition> collection)
					{
						// As above, clearing here limits comparison to one group collection,
						// whether the autogroups or a single task's resource groups.
						groupResourceKeySet.Clear();

						foreach (IResourceGroupAssignmentDefinition group in collection.ItemsCore())
						{
							foreach (IResourceGroupAssignmentDerivativeResourceDefinition derivativeResource in group.DerivativeResources.ItemsCore())
							{
								ResourceGroupAssignmentDefinitionDataBuffer.DerivativeResource derivativeResourceData = derivativeResource.GetDataBuffer();

								if (derivativeResourceData.Currency != null ? derivativeResourceData.Currency == value : SupportsCurrency(derivativeResourceData.Resource, derivativeResourceData.RateBand))
								{
									foreach (var other in groupResourceKeySet)
									{
										if (other.KeyDataEquals(derivativeResourceData, CurrencyComparison.None))
											return false;
									}

									groupResourceKeySet.Add(derivativeResourceData);
								}
							}
						}

						return true;
					}
				}
			}
		}

		#endregion

		#endregion
	}
}
