/*
 * Defines singleton property descriptors that read and write a proposal's travel rate, work
 * schedule, CER and resource set table references in its data buffer. Before a new travel, work
 * schedule or CER table is stored, its EnsureValidValue scans the proposal's tasks and related
 * items for every entry that uses the current table. It rejects the change if a used entry has no
 * match in the new table, or if the table is cleared while anything still uses it. New tables are
 * opened before their elements are read and closed in a finally block. Each descriptor names the
 * security target that governs it.
 */
using System;
using System.Diagnostics;
using VALNOTEC.Core;
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.Core.EntityModels;
using VALNOTEC.ProPricer.Model.General;
using VALNOTEC.ProPricer.Model.Operations;
using System.Linq;
using System.Collections.Generic;

namespace VALNOTEC.ProPricer.Model
{
    public sealed partial class Proposal : NamedEntity<Workspace, ProposalCollection, Proposal, Data.Core.DTO.ProposalData, Core.DataBuffers.ProposalDataBuffer, BOEditContext<Core.DataBuffers.ProposalDataBuffer>>.BMObject, IComponentContext, IFolderItem, IBusinessObject, ICoreEditableObject, ICoreObject, ICoreComponent, ITrackableComponent, ISecureComponent, IBOComponent, Data.INameProvider, Data.ITimescaleProvider, Data.ITimescaledPeriodProvider, Data.IPeriodProvider, Data.ITimescaledConstrainingPeriodProvider, Data.IConstrainingPeriodProvider, IAccountingHoursProvider, ICurrencyProvider, IFlexShiftTarget, IAccessTagTarget, IAccessTagNode
    {
        public abstract partial class Properties : BusinessObject.Properties
        {
            public sealed partial class FactorRateTableProperty : BOReferencePropertyDescriptor<Proposal, FactorRateTable>
            {
            }
            /// <summary>
            /// Descriptor for the proposal's travel rate table, checked against the travel
            /// assignments on the proposal's tasks.
            /// </summary>
            public sealed class TravelRateTableProperty : BOReferencePropertyDescriptor<Proposal, TravelRateTable>
            {
                /// <summary>
                /// The only instance, because the constructor is private; GetDescriptor hands out
                /// this same object on every call.
                /// </summary>
                private static readonly TravelRateTableProperty sharedDescriptor = new TravelRateTableProperty();

                [DebuggerStepThrough]
                public static TravelRateTableProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private TravelRateTableProperty()
                    : base(PropertyIds.TravelRateTable)
                {
                }

                protected override Data.Core.CoreDataFlags CoreDataAvailableFlags
                {
                    get { return Data.Core.CoreDataFlags.Master1; }
                }

                protected override BOPropertyValue<TravelRateTable> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.TravelRateTable;
                }

                /// <summary>
                /// Existing travel rate overrides are pruned against the new table before the
                /// buffer field is replaced, so the helper runs while the buffer still holds the
                /// old table. The helper is skipped when there are no overrides.
                /// </summary>
                protected override void CoreSetValue(Proposal component, BOPropertyValue<TravelRateTable> value)
                {
                    var newValue = value.Value;

                    if (component.TravelRateOverrides.Count > 0)
                        RemoveOverridesHelper.RemoveTravelRateOverrides(component, newValue);

                    component.dataBuffer.TravelRateTable = newValue;
                }

                /// <summary>
                /// Throws BOPropertyException when the proposed table cannot serve the travels
                /// already in use. When the proposal has no current table, the usage checks are
                /// skipped and any value, including null, is accepted.
                /// </summary>
                protected override void EnsureValidValue(Proposal component, BOPropertyValue<TravelRateTable> value)
                {
                    base.EnsureValidValue(component, value);

                    if (component.dataBuffer.TravelRateTable == null)
                        return;

                    TravelRateTable newValue = value.Value;
                    if (newValue == null)
                    {
                        // Only the first used travel is needed, because its destination and name
                        // go into the error message for clearing the table.
                        var usedTravel = GetUsedTravels(component).FirstOrDefault();

                        if (usedTravel != null)
                            throw new BOPropertyException(component, this, string.Format(BOPropertyExceptionMessage.TravelRateTableNotEmpty, usedTravel.Destination.Name, usedTravel.Name));
                    }
                    else
                    {
                        // The enumerator is driven by hand so the new table is opened only when at
                        // least one used travel exists. The do/while below then starts from the
                        // item that MoveNext has already reached, rather than skipping it.
                        using (var usedTravelsE = GetUsedTravels(component).GetEnumerator())
                        {
                            if (usedTravelsE.MoveNext())
                            {
                                newValue.Open();
                                try
                                {
                                    // Currency rules apply only when the table's internal
                                    // timescale is not Day; day-based tables skip every currency
                                    // check.
                                    var checkCurrency = (newValue.InternalTimescale != TimeUnit.Day);

                                    // The supported currencies are the proposal's currency, plus
                                    // the exchange rate table's base currency and each of its
                                    // element currencies when an exchange table is set. For
                                    // example, proposal USD with an exchange table based on EUR
                                    // that lists GBP gives {USD, EUR, GBP}.
                                    SetBuffer<Currency> supportedCurrencies = new SetBuffer<Currency>(0);
                                    if (checkCurrency)
                                    {
                                        supportedCurrencies.Add(component.dataBuffer.Currency);
                                        var exchangeRateTable  = component.dataBuffer.ExchangeRateTable;
                                        if(exchangeRateTable != null)
                                        {
                                            supportedCurrencies.Put(exchangeRateTable.BaseCurrency);
                                            supportedCurrencies.Put(exchangeRateTable.Elements.items.Select(e => e.Currency));
                                        }                                    

                                        // A single-currency table must have its own currency in
                                        // the supported set; for example, a JPY table against
                                        // {USD, EUR, GBP} is rejected. After that passes, the
                                        // per-expense check is switched off. Multi-currency tables
                                        // instead have each expense currency checked for every
                                        // used travel.
                                        if (!newValue.MultiCurrency)
                                        {
                                            if (!supportedCurrencies.Contains(newValue.Currency))
                                                throw new BOPropertyException(component, this, BOPropertyExceptionMessage.TravelRateTableNotEquivalent_UnsupportedCurrency);

                                            checkCurrency = false;
                                        }
                                    }

                                    // One travel can be assigned on several tasks. The branch
                                    // below runs for a travel only when Put reports it as newly
                                    // added, so each distinct travel is looked up once, and the
                                    // error reports the first assignment that used it.
                                    var checkedTravels = new SetBuffer<Travel>(0);
                                    do
                                    {
                                        var usedTravelInfo = usedTravelsE.Current;
                                        var travel = usedTravelInfo.DataBuffer.Travel;
                                        if(checkedTravels.Put(travel))
                                        {
                                            // Every used travel needs an element in the new table;
                                            // if one is missing, the change is rejected with the
                                            // travel and assignment names.
                                            var travelRateTableElement = newValue.Elements.Find(travel);
                                            if (travelRateTableElement == null)
                                                throw new BOPropertyException(component, this, string.Format(BOPropertyExceptionMessage.TravelRateTableNotEquivalent, travel.Name, usedTravelInfo.Name));

                                            if(checkCurrency)
                                                foreach (var expense in travelRateTableElement.Expenses)
                                                    if (!supportedCurrencies.Contains(expense.Currency))
                                                        throw new BOPropertyException(component, this, string.Format(BOPropertyExceptionMessage.TravelRateTableNotEquivalent_UnsupportedItemCurrency, travel.Name, usedTravelInfo.Name));
                                        }
                                    }
                                    while (usedTravelsE.MoveNext());
                                }
                                finally
                                {
                                    // Closing in finally keeps the table's Open/Close balanced
                                    // even when a check above throws.
                                    newValue.Close();
                                }
                            }
                        }
                    }
                }

                /// <summary>
                /// Lazily yields every travel assignment with a non-null travel across all tasks,
                /// in task order; the same travel can appear more than once.
                /// </summary>
                private static IEnumerable<TravelAssignment> GetUsedTravels(Proposal target)
                {
                    return target.Tasks.items
                        .SelectMany(t => t.Travels.items.Where(item => item.DataBuffer.Travel != null));
                }

                /// <summary>
                /// Travel rate table changes are governed by the proposal's pricing-info security
                /// target.
                /// </summary>
                protected override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_PricingInfo;
                }
            }
            /// <summary>
            /// Descriptor for the proposal's work schedule table, checked against the burden rate
            /// algorithm and against the schedules and rate modifiers used by resources.
            /// </summary>
            public sealed class WorkScheduleTableProperty : BOReferencePropertyDescriptor<Proposal, WorkScheduleTable>
            {
                private static readonly WorkScheduleTableProperty sharedDescriptor = new WorkScheduleTableProperty();

                public static WorkScheduleTableProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private WorkScheduleTableProperty()
                    : base(PropertyIds.WorkScheduleTable)
                {
                }

                protected override Data.Core.CoreDataFlags CoreDataAvailableFlags
                {
                    get { return Data.Core.CoreDataFlags.Master1; }
                }

                /// <summary>
                /// The property is reported as undefined whenever the data model does not support
                /// work schedules.
                /// </summary>
                protected override BOPropertyAttribute<bool> CoreIsUndefined(IComponentContext context)
                {
                    return !Data.DataModel.SupportsWorkSchedule;
                }

                protected override BOPropertyValue<WorkScheduleTable> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.WorkScheduleTable;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<WorkScheduleTable> value)
                {
                    component.dataBuffer.WorkScheduleTable = value.Value;
                }

                /// <summary>
                /// The algorithm check runs first and applies even when no table is currently set;
                /// the usage checks below need an existing table.
                /// </summary>
                protected override void EnsureValidValue(Proposal component, BOPropertyValue<WorkScheduleTable> value)
                {
                    base.EnsureValidValue(component, value);

                    WorkScheduleTable newValue = value.Value;

                    if(newValue != null)
                    {
                        // The proposal's own burden rate table is preferred; if it has none, the
                        // burden rate table of its direct rate table is used. If neither exists,
                        // no algorithm check is made.
                        var burdenRateTable = component.dataBuffer.BurdenRateTable ?? component.dataBuffer.DirectRateTable?.BurdenRateTable;
                        if (burdenRateTable != null && newValue.Algorithm != burdenRateTable.Algorithm)
                            throw new BOPropertyException(component, this, string.Format(BOPropertyExceptionMessage.WorkScheduleTableAlgorithmNotEqualToBurdenRateTableAlgorithm, newValue.Name, burdenRateTable.Name));
                    }

                    if (component.dataBuffer.WorkScheduleTable == null)
                        return;

                    if (newValue == null)
                    {
                        // FirstOrDefault on a value tuple returns a default tuple whose items are
                        // null, so a null Item1 means no resource uses a work schedule.
                        var usedWorkSchedule = GetUsedWorkSchedulesInResources(component).FirstOrDefault();

                        if (usedWorkSchedule.Item1 != null)
                            throw new BOPropertyException(component, this, string.Format(BOPropertyExceptionMessage.WorkScheduleTableNotEmpty_Resource, usedWorkSchedule.Item2.Name, usedWorkSchedule.Item1.Name));
                    }
                    else
                    {
                        // The lookup from the new table is built on the first used schedule only,
                        // so the table is never opened when no resource uses a schedule.
                        MapBuffer<WorkSchedule, SetBuffer<BurdenCostElement>> newTableData = new MapBuffer<WorkSchedule, SetBuffer<BurdenCostElement>>();
                        var newTableValuesCreated = false;

                        foreach (var usedWorkScheduleInResource in GetUsedWorkSchedulesInResources(component))
                        {
                            if (!newTableValuesCreated)
                            {
                                newTableData = GetNewTableData(newValue);
                                newTableValuesCreated = true;
                            }

                            // A resource's schedule must exist in the new table. If it does, its
                            // rate modifier must be null or listed for that schedule. For example,
                            // if schedule A lists only M1, a resource on A with M2 is rejected,
                            // while a resource on A with no modifier passes.
                            if (!newTableData.TryGetValue(usedWorkScheduleInResource.Item2, out var rateModifiers))
                                throw new BOPropertyException(component, this, string.Format(BOPropertyExceptionMessage.WorkScheduleTableNotEquivalent_Resource, usedWorkScheduleInResource.Item2.Name, usedWorkScheduleInResource.Item1.Name));

                            var usedRateModifier = usedWorkScheduleInResource.Item3;

                            if (usedRateModifier != null && !rateModifiers.Contains(usedRateModifier))
                                throw new BOPropertyException(component, this, string.Format(BOPropertyExceptionMessage.WorkScheduleTableNotEquivalent_RateModifier, usedRateModifier.Name, usedWorkScheduleInResource.Item1.Name));
                        }
                    }
                }

                /// <summary>
                /// Gathers resources assigned directly to tasks, resources inside each task's
                /// resource sets, and resources on each task's activities. Only assignments that
                /// have a work schedule are returned, as (resource, schedule, rate modifier).
                /// </summary>
                private static IEnumerable<(IBaseResource, WorkSchedule, BurdenCostElement)> GetUsedWorkSchedulesInResources(Proposal target)
                {
                    return target.Tasks.items
                        .SelectMany(task =>
                        {
                            var resourcesOnTask = Iterators.AsType<IResourceAssignmentInfoContainer>(task.Resources.items)
                                .Concat(task.ResourceSets.items.GetAll().SelectMany(resourceSet => resourceSet.Resources.items));

                            var resourcesInTaskInActivity = task.Activities.items
                                .SelectMany(activity => activity.Resources.items);

                            return resourcesOnTask.Concat(resourcesInTaskInActivity)
                                .Select(item => item.ResourceAssignmentInfo)
                                .Where(info => info.WorkSchedule != null)
                                .Select(info => (info.Resource, info.WorkSchedule, info.RateModifier));
                        });
                }

                /// <summary>
                /// Maps each work schedule in the new table to the set of rate modifiers its
                /// element lists, reading the elements between Open and Close.
                /// </summary>
                private static MapBuffer<WorkSchedule, SetBuffer<BurdenCostElement>> GetNewTableData(WorkScheduleTable newTable)
                {
                    var newTableData = new MapBuffer<WorkSchedule, SetBuffer<BurdenCostElement>>(0);
                    newTable.Open();
                    try
                    {
                        foreach (var element in newTable.Elements.items)
                        {
                            var rateModifiers = new SetBuffer<BurdenCostElement>(0);
                            foreach (var rateModifier in element.RateModifiers.items)
                                rateModifiers.Add(rateModifier.RateModifier);

                            newTableData.Add(element.WorkSchedule, rateModifiers);
                        }                            
                    }
                    finally
                    {
                        newTable.Close();
                    }

                    return newTableData;
                }

                /// <summary>
                /// Work schedule table changes are governed by the proposal's calendar-info
                /// security target.
                /// </summary>
                protected override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_CalendarInfo;
                }
            }
            /// <summary>
            /// Descriptor for the proposal's CER table, checked against the resource groups used on
            /// tasks and in autogroups.
            /// </summary>
            public sealed class CerTableProperty : BOReferencePropertyDescriptor<Proposal, CerTable>
            {
                private static readonly CerTableProperty sharedDescriptor = new CerTableProperty();

                [DebuggerStepThrough]
                public static CerTableProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private CerTableProperty()
                    : base(PropertyIds.CerTable)
                {
                }

                protected override Data.Core.CoreDataFlags CoreDataAvailableFlags
                {
                    get { return Data.Core.CoreDataFlags.Master1; }
                }

                /// <summary>
                /// Rejects clearing the table while any resource group is used. Rejects a new table
                /// that lacks any used group. With no current table, any value is accepted.
                /// </summary>
                protected override void EnsureValidValue(Proposal component, BOPropertyValue<CerTable> value)
                {
                    base.EnsureValidValue(component, value);

                    if (component.dataBuffer.CerTable == null)
                        return;

                    CerTable newValue = value.Value;
                    if (newValue == null)
                    {
                        var usedCer = GetUsedCers(component).FirstOrDefault();
                        if (usedCer != null)
                            throw new BOPropertyException(component, this, string.Format(BOPropertyExceptionMessage.CerTableCannotBeBlank, usedCer.Name));
                    }
                    else
                    {
                        // The new table's resource groups are collected once, on the first used
                        // group, so a proposal with no used groups never opens the table.
                        SetBuffer<ResourceGroup> cers = new SetBuffer<ResourceGroup>();
                        var newTableCersCreated = false;
                        foreach(var cer in GetUsedCers(component))
                        {
                            if(!newTableCersCreated)
                            {
                                newValue.Open();
                                try
                                {
                                    cers = newValue.Elements.items.Select(e => e.ResourceGroup).ToSetBuffer();
                                }
                                finally
                                {
                                    newValue.Close();
                                }

                                newTableCersCreated = true;
                            }

                            if (!cers.Contains(cer))
                                throw new BOPropertyException(component, this, string.Format(BOPropertyExceptionMessage.CerTableNotEquivalent, cer.Name));
                        }
                            
                    }
                }

                protected override BOPropertyValue<CerTable> CoreGetValue(Proposal component)
                {
                    return component.dataBuffer.CerTable;
                }

                protected override void CoreSetValue(Proposal component, BOPropertyValue<CerTable> value)
                {
                    component.dataBuffer.CerTable = value.Value;
                }

                /// <summary>
                /// Distinct resource groups from every task, unioned with the groups of the
                /// proposal's autogroups; Union also removes duplicates between the two sources.
                /// </summary>
                private static IEnumerable<ResourceGroup> GetUsedCers(Proposal target)
                {
                    return target.Tasks.items.SelectMany(t => t.ResourceGroups.items)
                        .Select(item => item.ResourceGroup)
                        .Distinct()
                        .Union(target.Autogroups.items.Select(item => item.ResourceGroup));
                }

                /// <summary>
                /// CER table changes fall under the pricing-info security target, the same as the
                /// travel rate table.
                /// </summary>
                protected override SecurityTarget GetSecurityTarget()
                {
                    return SecurityTarget.Proposal_PricingInfo;
                }
            }
            public sealed partial class ResourceSetTableProperty : BOReferencePropertyDescriptor<Proposal, ResourceSetTable>
            {
                #region Methods

                /// <summary>
                /// Returns the same shared descriptor instance on every call, as the other table
                /// descriptors do.
                /// </summary>
                [DebuggerStepThrough]
                public static ResourceSetTableProperty GetDescriptor()
                {
                    return sharedDescriptor;
                }

                private ResourceSetTableProperty()
                    : base(PropertyIds.ResourceSetTable)
                {
                }

                protected override Data.Core.CoreDataFlags CoreDataAvailableFlags
                {
                    get { return Data.Core.CoreDataFlags.Master1; }
                }

                #endregion//Methods
            }
        }
    }
}
