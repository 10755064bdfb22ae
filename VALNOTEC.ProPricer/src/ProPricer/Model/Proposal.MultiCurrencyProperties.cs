/*
 * Defines proposal property descriptors for multi-currency pricing: one gathers currency data from
 * every rate-bearing item, and two boolean switches turn multi-currency and bid currency on and
 * off. UseMultiCurrency can be edited only once an exchange rate table is set. Turning it off
 * first requires that no item still carries a currency. It then clears UseBidCurrency and calls
 * UseBidCurrencyProperty.OnDisabled, which resets the bid currency settings. UseBidCurrency in
 * turn stays read-only while multi-currency is off, so the two switches form a chain that both
 * reads and writes the proposal's dataBuffer.
 */
using System.Collections.Generic;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;

// ReSharper disable MemberHidesStaticFromOuterClass

namespace VALNOTEC.ProPricer.Model
{
	public sealed partial class Proposal
	{
		public abstract new partial class Properties : BusinessObject.Properties
		{
			/// <summary>
			/// Property descriptor for the ExchangeRateTable property of the Proposal component.
			/// </summary>
			public sealed partial class ExchangeRateTableProperty : BOReferencePropertyDescriptor<Proposal, ExchangeRateTable>
			{
				/// <summary>
				/// Lazily yields one CurrencyInfo per currency-bearing entry, read from the buffers
				/// at the moment of iteration. The order is autogroups, resource allocations, then
				/// for each task its resources, activity resources, travels, formulas, resource
				/// sets and resource groups, and finally materials. Nothing here removes repeats,
				/// so the same currency can appear many times.
				/// </summary>
				private static IEnumerable<CurrencyInfo> EnumerateBufferedRateTables(Proposal component)
				{
					// Autogroup derivative resources count only while ApplyAutogroups is set;
					// otherwise the whole autogroup branch yields nothing.
					if (component.dataBuffer.ApplyAutogroups)
						foreach (var autogroup in component.Autogroups.items)
							foreach (var resource in autogroup.DerivativeResources.items)
								yield return new CurrencyInfo(resource.DataBuffer.Currency, (IBaseResource)resource.DataBuffer.Resource, resource.DataBuffer.RateBand);

					foreach (var allocation in component.ResourceAllocations.items)
						foreach (var item in allocation.Items.items)
							yield return new CurrencyInfo(item.DataBuffer.Info);

					foreach (var task in component.Tasks.items)
					{
						foreach (var resource in task.Resources.items)
						{
							yield return new CurrencyInfo(resource.DataBuffer.Info);
							// A scheduled rate adds a second entry that carries only its currency;
							// resources without one yield a single entry.
							if (resource.DataBuffer.ScheduledRate != null)
								yield return new CurrencyInfo(resource.DataBuffer.ScheduledRate.Currency);
						}

						foreach (var activity in task.Activities.items)
							foreach (var resource in activity.Resources.items)
							{
								yield return new CurrencyInfo(resource.DataBuffer.Info);
								if (resource.DataBuffer.ScheduledRate != null)
									yield return new CurrencyInfo(resource.DataBuffer.ScheduledRate.Currency);
							}

						foreach (var activity in task.Travels.items)
						{
							// A travel yields its own assignment info plus one entry per expense,
							// so a travel with two expenses gives three entries.
							yield return new CurrencyInfo(activity.DataBuffer.ResourceAssignmentInfo);
							foreach (var expense in activity.DataBuffer.Expenses)
								yield return new CurrencyInfo(expense.ResourceAssignmentInfo);
						}

						foreach (var assignment in task.Formulas.items)
							foreach (var resource in assignment.Resources.items)
								yield return new CurrencyInfo(resource.DataBuffer.ResourceAssignmentInfo);

						foreach (var set in task.ResourceSets.items.GetAll())
							foreach (var resource in set.Resources.items)
								yield return new CurrencyInfo(resource.DataBuffer.AssignmentInfo);

						foreach (var group in task.ResourceGroups.items)
							foreach (var resource in group.DerivativeResources.items)
								yield return new CurrencyInfo(resource.DataBuffer.Currency, (IBaseResource)resource.DataBuffer.Resource, resource.DataBuffer.RateBand);
					}

					foreach (var resource in component.Materials.items.GetAll())
					{
						yield return new CurrencyInfo(resource.DataBuffer.ResourceAssignmentInfo);
						foreach (var assignedCost in resource.AssociatedCosts.items)
							yield return new CurrencyInfo(assignedCost.DataBuffer.ResourceAssignmentInfo);
					}
				}
			}

			/// <summary>
			/// Property descriptor for the <see cref="UseMultiCurrency"/> property of the Proposal component.
			/// </summary>
			public sealed class UseMultiCurrencyProperty : BOBooleanPropertyDescriptor<Proposal>
			{
				/// <summary>
				/// The constructor is private, so sharedDescriptor is the only instance and
				/// GetDescriptor always returns it.
				/// </summary>
				private UseMultiCurrencyProperty()
					: base(PropertyIds.UseMultiCurrency)
				{
				}

				/// <summary>
				/// Returns the singleton instance of the <see cref="UseMultiCurrencyProperty"/> property descriptor.
				/// </summary>
				public static UseMultiCurrencyProperty GetDescriptor() => sharedDescriptor;
				private static readonly UseMultiCurrencyProperty sharedDescriptor = new UseMultiCurrencyProperty();

				/// <summary>
				/// Returns a dynamic attribute rather than a fixed answer; the real read-only state
				/// comes from the per-component overload below.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(true);
				}

				protected override bool CoreIsReadOnly(Proposal component)
				{
					// Multi-currency stays locked until the proposal has an exchange rate table.
					return component.dataBuffer.ExchangeRateTable == null;
				}

				protected override BOPropertyValue<bool> CoreGetValue(Proposal component)
				{
					return component.dataBuffer.UseMultiCurrency;
				}

				/// <summary>
				/// Disabling also clears UseBidCurrency directly in the buffer and runs OnDisabled.
				/// This keeps bid currency settings from outliving multi-currency. Enabling touches
				/// nothing else.
				/// </summary>
				protected override void CoreSetValue(Proposal component, BOPropertyValue<bool> value)
				{
					component.dataBuffer.UseMultiCurrency = value.Value;
					if (value.Value == false)
					{
						component.dataBuffer.UseBidCurrency = false;
						UseBidCurrencyProperty.OnDisabled(component);
					}
				}

				/// <summary>
				/// Validates a change by walking the same item categories that
				/// EnumerateBufferedRateTables visits. It throws on the first item that still has a
				/// non-null currency, with a message naming that item's resource.
				/// </summary>
				protected override void EnsureValidValue(Proposal component, BOPropertyValue<bool> value)
				{
					base.EnsureValidValue(component, value);

					// Enabling is always accepted once the base check passes.
					if (value.Value == true) // We only need to check when disabling this.
						return;

					// Unlike the enumerator, this check covers autogroup resources whatever
					// ApplyAutogroups is set to.
					foreach (var autogroup in component.Autogroups.items)
						foreach (var resource in autogroup.DerivativeResources.items)
							if (resource.DataBuffer.Currency != null)
								throw BOPropertyExceptions.InvalidValue(component, this, value.Value, string.Format(BOPropertyExceptionMessage.Proposal_DisableMulticurrencyAutogroup, resource.DataBuffer.Resource.Name));

					// Example: an allocation item whose Info.Currency is set causes
					// Proposal_DisableMulticurrencyResource to be thrown with that resource's
					// name, and no later categories are checked.
					foreach (var allocation in component.ResourceAllocations.items)
						foreach (var item in allocation.Items.items)
							if (item.DataBuffer.Info.Currency != null)
								throw BOPropertyExceptions.InvalidValue(component, this, value.Value, string.Format(BOPropertyExceptionMessage.Proposal_DisableMulticurrencyResource, ((INameProvider)item.DataBuffer.Info.Resource).Name));

					foreach (var task in component.Tasks.items)
					{
						foreach (var assignment in task.Resources.items)
							if (assignment.DataBuffer.Info.Currency != null)
								throw BOPropertyExceptions.InvalidValue(component, this, value.Value, string.Format(BOPropertyExceptionMessage.Proposal_DisableMulticurrencyResource, ((INameProvider)assignment.DataBuffer.Info.Resource).Name));

						foreach (var activity in task.Activities.items)
							foreach (var resource in activity.Resources.items)
								if (resource.DataBuffer.Info.Currency != null)
									throw BOPropertyExceptions.InvalidValue(component, this, value.Value, string.Format(BOPropertyExceptionMessage.Proposal_DisableMulticurrencyActivityResource, ((INameProvider)resource.DataBuffer.Info.Resource).Name));

						foreach (var activity in task.Travels.items)
						{
							if (activity.DataBuffer.ResourceAssignmentInfo.Currency != null)
								throw BOPropertyExceptions.InvalidValue(component, this, value.Value, string.Format(BOPropertyExceptionMessage.Proposal_DisableMulticurrencyTravel, ((INameProvider)activity.DataBuffer.ResourceAssignmentInfo.Resource).Name));

							// An expense with no resource of its own is reported under its
							// travel's resource name.
							foreach (var exp in activity.DataBuffer.Expenses)
								if (exp.ResourceAssignmentInfo.Currency != null)
									throw BOPropertyExceptions.InvalidValue(component, this, value.Value, string.Format(BOPropertyExceptionMessage.Proposal_DisableMulticurrencyTravelExpense, ((INameProvider)(exp.ResourceAssignmentInfo.Resource ?? activity.DataBuffer.ResourceAssignmentInfo.Resource)).Name));
						}

						foreach (var assignment in task.Formulas.items)
							foreach (var resource in assignment.Resources.items)
							{
								if (resource.DataBuffer.ResourceAssignmentInfo.Currency != null)
									throw BOPropertyExceptions.InvalidValue(component, this, value.Value, string.Format(BOPropertyExceptionMessage.Proposal_DisableMulticurrencyFormula, ((INameProvider)resource.DataBuffer.ResourceAssignmentInfo.Resource).Name));
							}

						foreach (var set in task.ResourceSets.items.GetAll())
							foreach (var resource in set.Resources.items)
								if (resource.DataBuffer.AssignmentInfo.Currency != null)
									throw BOPropertyExceptions.InvalidValue(component, this, value.Value, string.Format(BOPropertyExceptionMessage.Proposal_DisableMulticurrencyResourceSet, ((INameProvider)resource.DataBuffer.AssignmentInfo.Resource).Name));

						foreach (var group in task.ResourceGroups.items)
							foreach (var resource in group.DerivativeResources.items)
								if (resource.DataBuffer.Currency != null)
									throw BOPropertyExceptions.InvalidValue(component, this, value.Value, string.Format(BOPropertyExceptionMessage.Proposal_DisableMulticurrencyResourceGroup, resource.DataBuffer.Resource.Name));
					}

					// Material names come from GetNameOrDefault rather than a cast to
					// INameProvider as in the branches above.
					foreach (var resource in component.Materials.items.GetAll())
					{
						if (resource.DataBuffer.ResourceAssignmentInfo.Currency != null)
							throw BOPropertyExceptions.InvalidValue(component, this, value.Value, string.Format(BOPropertyExceptionMessage.Proposal_DisableMulticurrencyMaterial, resource.DataBuffer.ResourceAssignmentInfo.Resource.GetNameOrDefault()));

						foreach (var assignedCost in resource.AssociatedCosts.items)
							if (assignedCost.DataBuffer.ResourceAssignmentInfo.Currency != null)
								throw BOPropertyExceptions.InvalidValue(component, this, value.Value, string.Format(BOPropertyExceptionMessage.Proposal_DisableMulticurrencyMaterialAssociatedCost, assignedCost.DataBuffer.ResourceAssignmentInfo.Resource.GetNameOrDefault()));
					}
				}

				/// <summary>
				/// Both switches share the Proposal_CurrencyInfo security target.
				/// </summary>
				protected override SecurityTarget GetSecurityTarget()
				{
					return SecurityTarget.Proposal_CurrencyInfo;
				}
			}

			/// <summary>
			/// Property descriptor for the <see cref="UseBidCurrency"/> property of the Proposal component.
			/// </summary>
			public sealed class UseBidCurrencyProperty : BOBooleanPropertyDescriptor<Proposal>
			{
				private UseBidCurrencyProperty()
					: base(PropertyIds.UseBidCurrency)
				{
				}

				/// <summary>
				/// Returns the singleton instance of the <see cref="UseBidCurrencyProperty"/> property descriptor.
				/// </summary>
				public static UseBidCurrencyProperty GetDescriptor() => sharedDescriptor;
				private static readonly UseBidCurrencyProperty sharedDescriptor = new UseBidCurrencyProperty();

				/// <summary>
				/// Returns a dynamic attribute; the per-component overload below supplies the
				/// actual read-only state.
				/// </summary>
				protected override BOPropertyAttribute<bool> CoreIsReadOnly(IComponentContext context)
				{
					return BOPropertyAttribute.Dynamic(true);
				}

				protected override bool CoreIsReadOnly(Proposal component)
				{
					// Bid currency can be edited only while multi-currency is on, and
					// UseMultiCurrencyProperty relies on this when it switches multi-currency off.
					return component.dataBuffer.UseMultiCurrency == false;
				}

				protected override BOPropertyValue<bool> CoreGetValue(Proposal component)
				{
					return component.dataBuffer.UseBidCurrency;
				}

				/// <summary>
				/// Turning the switch off resets the dependent bid currency values through
				/// OnDisabled.
				/// </summary>
				protected override void CoreSetValue(Proposal component, BOPropertyValue<bool> value)
				{
					component.dataBuffer.UseBidCurrency = value.Value;
					if (value.Value == false)
						OnDisabled(component);
				}

				/// <summary>
				/// Resets the bid currency to null and its level to DirectCost. It then invalidates
				/// the BidCurrency validation so that earlier results are recomputed. It does not
				/// change UseBidCurrency itself, so each caller sets that flag first. It is
				/// internal so that UseMultiCurrencyProperty can run the same reset.
				/// </summary>
				internal static void OnDisabled(Proposal component)
				{
					component.dataBuffer.BidCurrency = null;
					component.dataBuffer.BidCurrencyLevel = BidCurrencyLevel.DirectCost;
					component.ValidationManager.Invalidate(PropertyIds.BidCurrency);
				}

				protected override SecurityTarget GetSecurityTarget()
				{
					return SecurityTarget.Proposal_CurrencyInfo;
				}
			}
		}
	}
}
