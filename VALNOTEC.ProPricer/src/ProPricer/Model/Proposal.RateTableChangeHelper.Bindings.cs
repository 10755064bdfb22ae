/*
 * Determines whether a proposal or project item can accept a rate table change, and lists every
 * element of a proposal that binds to rate tables. SupportsCurrency compares a currency with the
 * proposal's own currency and its exchange rate table. The IsValidFor overloads walk the parent
 * project's resource and cost element mappings for the item, and they reject a source that lacks a
 * mapped resource or has no printable burden at a mapped position. GetBindings lazily yields one
 * RateTableBindingInfo per binding element, and IsValid filters those records. Each project lookup
 * opens the item's parent inside an OpenScope, which the using block disposes even on an early
 * return.
 */
using VALNOTEC.Core.Collections;
using VALNOTEC.ProPricer.Data.Core.DTO;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.ProPricer.Model.General;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.ProPricer.Model
{
    partial class Proposal
    {
        private static partial class RateTableChangeHelper
        {
            /// <summary>
            /// Passes when the currency equals the proposal's own currency, or when an exchange
            /// rate table exists and reports support for it. Without an exchange rate table, only
            /// the proposal's own currency passes.
            /// </summary>
            private static bool SupportsCurrency(Proposal target, Currency currency)
            {
                return currency == target.dataBuffer.Currency ||
                    (target.dataBuffer.ExchangeRateTable != null && target.dataBuffer.ExchangeRateTable.Supports(currency));
            }

            /// <summary>
            /// Returns at the first resource or cost element of the parent project whose mappings
            /// are keyed by this item. A project with no such mapping, or with no resources or cost
            /// elements, gives false.
            /// </summary>
            private static bool ContainsResourceOrCostElementMappings(ProjectItem target)
            {
                using (OpenScope scope = new OpenScope())
                {
                    Project project = scope.Open(target.Parent);

                    foreach (ProjectResource resource in project.Resources.items)
                        if (resource.DataBuffer.Mappings.ContainsKey(target))
                            return true;

                    foreach (ProjectCostElement ce in project.CostElements.items)
                        if (ce.DataBuffer.Mappings.ContainsKey(target))
                            return true;

                    return false;
                }
            }

            /// <summary>
            /// Each project resource with a mapping for the target must have every mapped resource
            /// present in the source's elements. Resources whose GetMapping returns null are
            /// skipped, so a project with no mappings for the target counts as valid.
            /// </summary>
            private static bool IsValidFor(IResourceRateTable source, ProjectItem target)
            {
                using (OpenScope scope = new OpenScope())
                {
                    Project project = scope.Open(target.Parent);

                    foreach (ProjectResource projectResource in project.Resources.items)
                    {
                        Set<Resource> mapping = projectResource.GetMapping(target);

                        if (mapping != null)
                        {
                            foreach (Resource resource in mapping)
                                if (source.Elements.Find(resource) == null)
                                    return false;
                        }
                    }

                    return true;
                }
            }

            /// <summary>
            /// A mapped burden's Position indexes the algorithm's burden list. For example,
            /// Position 3 against 3 burdens fails the bounds check. An in-range burden still fails
            /// if that algorithm element is not printable. The Count test runs first, so the
            /// indexer is never reached out of range.
            /// </summary>
            private static bool IsValidFor(Algorithm source, ProjectItem target)
            {
                using (OpenScope scope = new OpenScope())
                {
                    Project project = scope.Open(target.Parent);

                    foreach (ProjectCostElement projectCostElement in project.CostElements.items)
                    {
                        Set<BurdenCostElement> mapping = projectCostElement.GetMapping(target);

                        if (mapping != null)
                        {
                            foreach (BurdenCostElement burden in mapping)
                                if (burden.Position >= source.BurdenCostElements.Count || !source.BurdenCostElements[burden.Position].IsPrintable)
                                    return false;
                        }
                    }

                    return true;
                }
            }

            /// <summary>
            /// Records which lookups one binding element needs, such as resource, burden pool, rate
            /// band, work schedule and calendar. Every constructor chains to this(), so fields it
            /// does not set stay null or false.
            /// </summary>
            struct RateTableBindingInfo
            {
                public object Source;
                public Resource Resource;
                public BurdenPool BurdenPool;
                public RateBand RateBand;
                public WorkSchedule WorkSchedule;
                public AccountingCalendar Calendar;
                public bool IsActive;

                /// <summary>
                /// A source that does not implement ICostActualsContainer gives null here, and null
                /// compares unequal to true, so the result is false.
                /// </summary>
                public bool HasBurdenActuals { get { return (Source as ICostActualsContainer)?.CostActuals.AnyBurden() == true; } }
                public bool IsRateCardEelement { get { return Source is RateCardElement; } }
                public bool IsRateCardPeriodBase { get { return Source is RateCardPeriodBase; } }

                /// <summary>
                /// A task binding carries only its burden pool. Resource, rate band, work schedule
                /// and calendar stay null.
                /// </summary>
                public RateTableBindingInfo(Task source)
                    : this()
                {
                    Source = source;
                    BurdenPool = source.BurdenPool;
                    IsActive = true;
                }

                /// <summary>
                /// The two flags decide whether the rate band and work schedule are copied. When a
                /// flag is false, that field stays null even if the assignment info holds a value.
                /// The resource is read through an as-cast, so a resource of another type becomes
                /// null.
                /// </summary>
                public RateTableBindingInfo(IResourceAssignmentInfoContainer source, bool rateBandDefined, bool workScheduleDefined = false)
                    : this()
                {
                    Source = source;

                    ResourceAssignmentInfo ai = source.ResourceAssignmentInfo;

                    Resource = ai.Resource as Resource;
                    BurdenPool = ai.BurdenPool;
                    RateBand = rateBandDefined ? ai.RateBand : null;
                    WorkSchedule = workScheduleDefined ? ai.WorkSchedule : null;
                    Calendar = ai.Calendar;
                    IsActive = true;
                }

                public RateTableBindingInfo(RateCardElement source)
                    : this()
                {
                    Source = source;
                    Resource = source.Resource;
                    BurdenPool = source.BurdenPool;
                    IsActive = true;
                }

                public RateTableBindingInfo(RateCardPeriodBase source)
                    : this()
                {
                    Source = source;
                    Resource = source.Resource;
                    BurdenPool = source.BurdenPool;
                    IsActive = true;
                }

                /// <summary>
                /// isActive defaults to true. Autogroup callers pass the proposal's ApplyAutogroups
                /// setting instead.
                /// </summary>
                public RateTableBindingInfo(IResourceGroupAssignmentDerivativeResourceDefinition source, bool rateBandDefined, bool isActive = true)
                    : this()
                {
                    Source = source;
                    Resource = source.Resource;
                    BurdenPool = source.BurdenPool;
                    RateBand = rateBandDefined ? source.RateBand : null;
                    Calendar = source.Calendar;
                    IsActive = isActive;
                }
            }

            /// <summary>
            /// Yields nothing when the proposal has no direct rate table. Otherwise it yields in
            /// this order: autogroups, allocations, each task with its nested assignments,
            /// materials, then rate card elements. Collections are read only as the caller
            /// iterates.
            /// </summary>
            private static IEnumerable<RateTableBindingInfo> GetBindings(Proposal target)
            {
                if (target.dataBuffer.DirectRateTable == null)
                    yield break;

                // Read once before iterating. These flags decide whether every binding copies its
                // rate band and, where allowed, its work schedule.
                bool hasActualBandRateTable = target.ActualBandRateTable != null;
                bool hasWorkScheduleTable = target.dataBuffer.WorkScheduleTable != null;

                // Autogroup derivative resources are marked inactive when ApplyAutogroups is
                // false.
                foreach (Autogroup autogroup in target.Autogroups.items)
                    foreach (AutogroupDerivativeResource derivativeResource in autogroup.DerivativeResources.items)
                        yield return new RateTableBindingInfo(derivativeResource, hasActualBandRateTable, target.dataBuffer.ApplyAutogroups);

                // Allocation items, travel expenses and formula resources pass false, so they
                // never carry a work schedule.
                foreach (ResourceAllocation allocation in target.ResourceAllocations.items)
                    foreach (ResourceAllocationItem allocationItem in allocation.Items.items)
                        yield return new RateTableBindingInfo(allocationItem, hasActualBandRateTable, false);

                foreach (Task task in target.Tasks.items)
                {
                    yield return new RateTableBindingInfo(task);

                    foreach (ResourceAssignment assignment in task.Resources.items)
                        yield return new RateTableBindingInfo(assignment, hasActualBandRateTable, hasWorkScheduleTable);

                    foreach (Activity activity in task.Activities.items)
                        foreach (ActivityResource resource in activity.Resources.items)
                            yield return new RateTableBindingInfo(resource, hasActualBandRateTable, hasWorkScheduleTable);

                    foreach (TravelAssignment travel in task.Travels.items)
                        foreach (TravelAssignment.Expense expense in travel.Expenses.items)
                            yield return new RateTableBindingInfo(expense, hasActualBandRateTable, false);

                    foreach (FormulaAssignment formula in task.Formulas.items)
                        foreach (FormulaAssignmentResource resource in formula.Resources.items)
                            yield return new RateTableBindingInfo(resource, hasActualBandRateTable, false);

                    foreach (ResourceSetAssignment resourceSet in task.ResourceSets.items.GetAll())
                        foreach (ResourceSetAssignmentResource resource in resourceSet.Resources.items)
                            yield return new RateTableBindingInfo(resource, hasActualBandRateTable, hasWorkScheduleTable);

                    // Only the rate band flag is passed here, so these derivative resources keep
                    // the default active state.
                    foreach (ResourceGroupAssignment resourceGroup in task.ResourceGroups.items)
                        foreach (ResourceGroupAssignmentDerivativeResource derivativeResource in resourceGroup.DerivativeResources.items)
                            yield return new RateTableBindingInfo(derivativeResource, hasActualBandRateTable);
                }

                foreach (MaterialAssignment material in target.Materials.items.GetAll())
                {
                    yield return new RateTableBindingInfo(material, hasActualBandRateTable);

                    foreach (MaterialAssignmentAssociatedCost associatedCost in material.AssociatedCosts.items)
                        yield return new RateTableBindingInfo(associatedCost, hasActualBandRateTable);
                }

                foreach (RateCardElement re in target.RateCardElements.items)
                {
                    // A rate card element yields its own binding only when it has a resource. Its
                    // period bases, flattened across all periods, are yielded regardless.
                    if (re.Resource != null)
                        yield return new RateTableBindingInfo(re);

                    foreach (RateCardPeriodBase base_item in re.Periods.items.SelectMany(p => p.Bases.items))
                        yield return new RateTableBindingInfo(base_item);
                }
            }

            private static bool IsValid(RateTableBindingInfo item)
            {
                // Because && binds tighter than ||, any binding with a rate band is valid even
                // when it is inactive or has no resource or burden pool. An inactive autogroup
                // resource with a rate band passes, for example. Otherwise the binding must be
                // active and hold a resource or a burden pool.
                return item.IsActive && (item.Resource != null || item.BurdenPool != null) || item.RateBand != null;
            }

        }
    }
}
