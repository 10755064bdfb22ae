/*
 * Scales a proposal's resource estimates by per-line-item factors and records, for each line item,
 * the totals per rate type before and after the change. Process resolves repositories through the
 * service provider, loads the curve library, resource library, direct rate table and general info,
 * and builds the alias and estimate caches and a curve-based spread service. It then runs each
 * line item over the tasks picked by the optional task filter. For each task, the aliases are
 * narrowed by a fixed chain of filters, and each matching estimate is scaled in place. The scaling
 * uses months or fiscal years, depending on the proposal timescale.
 */
namespace VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using VALNOTEC.ProPricer.Data;
    using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
    using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
    using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services;
    using VALNOTEC.BELROTIX.Estimator.Domain.WhatIfs.Services.Results;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.Utils;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

    using Task = VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.Task;

    public sealed class ResourceChangesService : IResourceChangesService
    {
        /// <summary>
        /// The only field; every repository and service used is resolved from it per call, so
        /// nothing else is kept between Process calls.
        /// </summary>
        private readonly IServiceProvider provider;

        public ResourceChangesService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<ResourceChangesProcessResult> Process(Proposal proposal, ResourceChangesParameters parameters)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            if (parameters == null)
            {
                throw new ArgumentNullException(nameof(parameters));
            }

            // An empty line-item list is rejected before any repository is queried.
            if (parameters.LineItems.Count == 0)
            {
                throw new Exception("Nothing to process.");
            }

            var estimateRepository = provider.GetService<IResourceEstimateRepository>();
            var aliasRepository = provider.GetService<IResourceAliasRepository>();
            var curveLibraryRepository = provider.GetService<ICurveLibraryRepository>();
            var curveLibrary = await curveLibraryRepository.FindByProposalAsync(proposal.Id);
            if (curveLibrary == null)
            {
                throw new CurveLibraryDataNotFoundException(proposal.Id);
            }

            // The curve library snapshot is what lets the spread service total and distribute
            // estimates that use curve methods rather than Even or None.
            var spreadService = new SpreadResourceService(new DefaultCurveWeightService(curveLibrary.GetSnapshot()));

            var resourceLibraryRepository =  provider.GetService<IResourceLibraryRepository>();
            var resourceLibrary = await resourceLibraryRepository.FindByProposalAsync(proposal.Id);
            if (resourceLibrary == null)
            {
                throw new ResourceLibraryDataNotFoundException(proposal.Id);
            }

            var directRateTableRepository = provider.GetService<IDirectRateTableRepository>();
            var directRateTable = await directRateTableRepository.FindByProposalAsync(proposal.Id);
            if (directRateTable == null)
            {
                throw new DirectRateTableNotFoundException(proposal.Id);
            }

            var generalInfoRepository = provider.GetService<IProposalGeneralInfoRepository>();
            var generalInfo = await generalInfoRepository.FindByAsync(proposal.Id);
            if (generalInfo == null)
            {
                throw new DirectRateTableNotFoundException(proposal.Id);
            }

            var aliasesCache = new ResourceAliasCache(aliasRepository, resourceLibrary, directRateTable);
            // Bulk loading happens only when every task will be processed; with a task filter
            // nothing is preloaded here, and the later Get calls are made only for the selected
            // tasks and their breakdown structures.
            if (parameters.TaskFilter == null)
            {
                await aliasesCache.Load(proposal.Id);
            }

            var estimateCache = new ResourceEstimateCache(estimateRepository);
            if (parameters.TaskFilter == null)
            {
                await estimateCache.Load(proposal.Id);
            }

            // Tasks are selected once and the same list is reused for every line item.
            var selectedTasks = await GetSelectedTasks(proposal.Id, parameters);
            var result = new ResourceChangesProcessResult(proposal, parameters.StartDate, parameters.EndDate);
            // Line items run one after another, each awaited before the next; ProcessLineItem
            // catches its own exceptions, so one failing item does not stop the rest.
            foreach (var lineItem in parameters.LineItems)
            {
                await ProcessLineItem(lineItem, result, selectedTasks, aliasesCache, estimateCache, spreadService,
                                      parameters, proposal, directRateTable, generalInfo);
            }

            return result;
        }

        /// <summary>
        /// Loads all tasks of the proposal and keeps those the filter accepts, passing it the task
        /// id and breakdown structure id; with no filter, every task is kept. The result is a
        /// materialized list, so iterating it per line item does not rerun the filter.
        /// </summary>
        private async Task<IEnumerable<Task>> GetSelectedTasks(EntityId proposalId, ResourceChangesParameters parameters)
        {
            var taskRepository = provider.GetService<ITaskRepository>();
            var tasks = await taskRepository.FindAllAsync(proposalId);
            var selected = new List<Task>();
            foreach (var task in tasks)
            {
                if (parameters.TaskFilter != null)
                {
                    if (!parameters.TaskFilter(new TaskFilterData {taskId = task.Id, pbsId = task.ProposalBreakdownStructure}))
                    {
                        continue;
                    }
                }

                selected.Add(task);
            }

            return selected;
        }

        /// <summary>
        /// Builds one item result from every selected task and every filtered alias that has an
        /// estimate on that task. Each such estimate adds its old total to the previous amounts and
        /// its possibly new total to the current amounts, keyed by rate type. The item is marked
        /// successful only when at least one estimate total actually changed. Any exception ends
        /// the item early: estimates already scaled stay scaled, the message goes to the item
        /// result, and the result is still added.
        /// </summary>
        private async System.Threading.Tasks.Task ProcessLineItem(ResourceChangesParameterLineItem lineItem,
                                           ResourceChangesProcessResult result,
                                           IEnumerable<Task> selectedTasks,
                                           ResourceAliasCache aliasCache,
                                           ResourceEstimateCache estimateCache,
                                           ISpreadResourceService spreadService,
                                           ResourceChangesParameters parameters,
                                           Proposal proposal,
                                           DirectRateTable directRateTable,
                                           ProposalGeneralInfo generalInfo)
        {
            var lineItemResult = new ResourceChangesItemResult(lineItem);

            var conversionService = provider.GetService<IDurationConverterService>();

            try
            {
                // Computed once per item; null only when the proposal has no period, which also
                // leaves taskPeriod and estimatePeriod null so the factor applies to whole
                // estimates.
                Period periodConstraint = GetPeriodConstraint(proposal, parameters, lineItem);
                foreach (var task in selectedTasks)
                {
                    IEnumerable<ResourceEstimate> estimates = await estimateCache.Get(task.Id);

                    // The task's duration is relative to the proposal period; converting it gives
                    // calendar dates to compare with the constraint and to anchor estimate
                    // durations.
                    Period taskPeriod = periodConstraint != null
                                            ? conversionService.ConvertFrom(task.Duration, proposal.Period)
                                            : null;

                    foreach (ResourceAliasInfo resource in await GetSelectedResources(task, aliasCache, lineItem, directRateTable, generalInfo))
                    {
                        StandardName rateType = resource.GetRateType();

                        // Aliases without an estimate on this task are skipped and add nothing to
                        // either amount.
                        ResourceEstimate estimate =
                            estimates.FirstOrDefault(e => e.Alias == resource.Alias.Id && e.Task == task.Id);
                        if (estimate != null)
                        {
                            SpreadCalculationInfo info =
                                await SpreadCalculationInfoStrategies.Create(provider, estimate)
                                                                     .GetInfoAsync(estimate.IsEquivalentHeads);
                            // The previous total is recorded even when the factor is 1, so
                            // previous and current totals always cover the same estimates.
                            double amount = GetTotalAmount(info, spreadService);
                            double newAmount = amount;
                            lineItemResult.AddPreviousRateTypeAmount(rateType, amount);

                            // With a factor of 1, newAmount stays equal to amount and the estimate
                            // is untouched.
                            if (lineItem.Factor != 1)
                            {
                                // An estimate's duration is relative to its task, so it is
                                // converted against taskPeriod, not the proposal period.
                                Period estimatePeriod = periodConstraint != null
                                                            ? conversionService.ConvertFrom(estimate.Duration, taskPeriod)
                                                            : null;
                                // A monthly proposal works on month positions through ApplyFactor;
                                // any other timescale works on fiscal-year positions through
                                // ApplyAnnualFactor.
                                var applied = proposal.Timescale == Timescale.Monthly
                                                  ? ApplyFactor(estimate, lineItem.Factor, periodConstraint,
                                                                estimatePeriod, taskPeriod, spreadService, conversionService,
                                                                info, proposal)
                                                  : ApplyAnnualFactor(proposal, estimate, lineItem.Factor,
                                                                periodConstraint, estimatePeriod, taskPeriod, spreadService, info);
                                if (applied)
                                {
                                    newAmount = GetTotalAmount(info, spreadService);
                                    // A change that rounds back to the same total is not counted
                                    // and does not add the estimate to the item result.
                                    if (newAmount != amount)
                                    {
                                        lineItemResult.AddResourceEstimate(estimate);
                                        lineItemResult.Success();
                                    }
                                }
                            }

                            // Added for every matched estimate, scaled or not, so unchanged
                            // estimates still appear in the current totals.
                            lineItemResult.AddCurrentRateTypeAmount(rateType, newAmount);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                lineItemResult.Error(e.Message);
            }
            finally
            {
                // Runs on success and on failure, so every line item gets exactly one result in
                // input order.
                result.Add(lineItemResult);
            }
        }

        /// <summary>
        /// Applies the filters in a fixed order and returns as soon as a step leaves nothing. Each
        /// filter returns a deferred query, so each Any call re-runs the chain built so far. The
        /// default pools, rate bands and calendars are resolved only from the aliases that survived
        /// the earlier steps.
        /// </summary>
        private async Task<IEnumerable<ResourceAliasInfo>> GetSelectedResources(Task task, ResourceAliasCache aliasCache,
                                                                                 ResourceChangesParameterLineItem lineItem,
                                                                                 DirectRateTable directRateTable,
                                                                                 ProposalGeneralInfo generalInfo)
        {
            // Candidates come from the task's breakdown structure, so tasks sharing a structure
            // share candidate aliases.
            IEnumerable<ResourceAliasInfo> aliases = await aliasCache.Get(task.ProposalBreakdownStructure);
            if (!aliases.Any())
            {
                return aliases;
            }

            aliases = ResourceFilter(aliases, lineItem);
            if (!aliases.Any())
            {
                return aliases;
            }

            aliases = IndirectPoolFilter(aliases, lineItem, ResolveDefaultIndirectPools(aliases, directRateTable));
            if (!aliases.Any())
            {
                return aliases;
            }

            aliases = ResourceClassFilter(aliases, lineItem);
            if (!aliases.Any())
            {
                return aliases;
            }

            aliases = RateBandFilter(aliases, lineItem, ResolveDefaultRateBands(aliases, directRateTable));
            if (!aliases.Any())
            {
                return aliases;
            }

            aliases = ResourceTypeFilter(aliases, lineItem);
            if (!aliases.Any())
            {
                return aliases;
            }

            aliases = LocalResourceFieldFilter(aliases, lineItem);
            if (!aliases.Any())
            {
                return aliases;
            }

            aliases = ResourceFieldFilter(aliases, lineItem);
            if (!aliases.Any())
            {
                return aliases;
            }

            // The calendar filter is the only one that can fall back to the proposal-wide calendar
            // in generalInfo.
            aliases = AccountingCalendarFilter(aliases, lineItem, ResolveDefaultAccountingCalendars(aliases, directRateTable), generalInfo);
            return aliases;
        }

        /// <summary>
        /// A null Resource means no filtering; a malformed id makes Guid.Parse throw, which
        /// ProcessLineItem records as the item's error.
        /// </summary>
        private IEnumerable<ResourceAliasInfo> ResourceFilter(IEnumerable<ResourceAliasInfo> aliases, ResourceChangesParameterLineItem lineItem)
        {
            if (lineItem.Resource != null)
            {
                var resourceId = new EntityId(Guid.Parse(lineItem.Resource));
                return aliases.Where(a => a.Alias.Identity.Resource.Id.Value == resourceId);
            }

            return aliases;
        }

        /// <summary>
        /// Has three modes. IsAny keeps everything. A non-empty id keeps an alias if its own pool
        /// equals the id, or if it has no pool and its rate-table default equals the id. An empty
        /// value keeps only aliases with neither an own pool nor a default. For example, an alias
        /// with no pool whose resource defaults to pool P passes a filter for P but not a filter
        /// for "no pool".
        /// </summary>
        private IEnumerable<ResourceAliasInfo> IndirectPoolFilter(IEnumerable<ResourceAliasInfo> aliases,
                                                                  ResourceChangesParameterLineItem lineItem,
                                                                  IDictionary<ResourceAlias, EntityId> defaultIndirectPools)
        {
            if (!lineItem.IndirectPool.IsAny)
            {
                if (!string.IsNullOrEmpty(lineItem.IndirectPool.Value))
                {
                    var indirectPoolId = new EntityId(Guid.Parse(lineItem.IndirectPool.Value));
                    return aliases.Where(a => a.Alias.Identity.IndirectPool.Id.Value == indirectPoolId
                           || !a.Alias.Identity.IndirectPool.HasValue
                              && defaultIndirectPools.TryGetValue(a.Alias, out EntityId id) && id == indirectPoolId);
                }
                else
                {
                    return aliases.Where(a => !a.Alias.Identity.IndirectPool.HasValue
                                              && !defaultIndirectPools.TryGetValue(a.Alias, out EntityId idNotUsed));
                }
            }

            return aliases;
        }

        /// <summary>
        /// Maps each alias whose resource is not conflicted to the indirect pool of that resource's
        /// rate-table element. Aliases with a conflicted resource, or whose element has no pool,
        /// are left out; the filters read their absence as "no default". The same alias appearing
        /// twice would make Dictionary.Add throw.
        /// </summary>
        private IDictionary<ResourceAlias, EntityId> ResolveDefaultIndirectPools(IEnumerable<ResourceAliasInfo> aliasItems, DirectRateTable directRateTable)
        {
            var dt = new Dictionary<ResourceAlias, EntityId>();
            foreach (var item in aliasItems)
            {
                if (!item.Alias.Identity.Resource.Conflicted)
                {
                    DirectRateTableElement element = directRateTable.GetElement((EntityId) item.Alias.Identity.Resource.Id.Value);
                    if (element.IndirectPool.HasValue)
                    {
                        dt.Add(item.Alias, (EntityId) element.IndirectPool.Id.Value);
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// Unlike the pool and rate band filters, there is no separate branch for an empty value;
        /// whatever the value is becomes an OptionalName compared with each alias's class.
        /// </summary>
        private IEnumerable<ResourceAliasInfo> ResourceClassFilter(IEnumerable<ResourceAliasInfo> aliases, ResourceChangesParameterLineItem lineItem)
        {
            if (!lineItem.ResourceClass.IsAny)
            {
                var resourceClass = new OptionalName(lineItem.ResourceClass.Value);
                return aliases.Where(a => a.GetResourceClass() == resourceClass);
            }

            return aliases;
        }

        /// <summary>
        /// A null or empty type disables this filter, so there is no way to ask for aliases without
        /// a type.
        /// </summary>
        private IEnumerable<ResourceAliasInfo> ResourceTypeFilter(IEnumerable<ResourceAliasInfo> aliases, ResourceChangesParameterLineItem lineItem)
        {
            if (!string.IsNullOrEmpty(lineItem.ResourceType))
            {
                var resourceType = new StandardName(lineItem.ResourceType);
                return aliases.Where(a => a.GetResourceType() == resourceType);
            }

            return aliases;
        }

        /// <summary>
        /// Uses the same three modes as IndirectPoolFilter, with rate-table default rate bands
        /// standing in for aliases that have no rate band of their own.
        /// </summary>
        private IEnumerable<ResourceAliasInfo> RateBandFilter(IEnumerable<ResourceAliasInfo> aliases,
                                                              ResourceChangesParameterLineItem lineItem,
                                                              IDictionary<ResourceAlias, EntityId> defaultRateBands)
        {
            if (!lineItem.RateBand.IsAny)
            {
                if (!string.IsNullOrEmpty(lineItem.RateBand.Value))
                {
                    var rateBandId = new EntityId(Guid.Parse(lineItem.RateBand.Value));
                    return aliases.Where(a => a.Alias.Identity.RateBand.Id.Value == rateBandId
                           || !a.Alias.Identity.RateBand.HasValue && defaultRateBands.TryGetValue(a.Alias, out EntityId id) && id == rateBandId);
                }
                else
                {
                    return aliases.Where(a => !a.Alias.Identity.RateBand.HasValue && !defaultRateBands.TryGetValue(a.Alias, out EntityId idNotUsed));
                }
            }

            return aliases;
        }

        /// <summary>
        /// A non-empty id matches in three ways: the alias's own calendar equals it; the alias has
        /// none and its rate-table default equals it; or the alias has neither, and the proposal's
        /// general-info calendar equals it. The empty-value branch keeps aliases with neither an
        /// own calendar nor a default, and does not consult the proposal calendar.
        /// </summary>
        private IEnumerable<ResourceAliasInfo> AccountingCalendarFilter(IEnumerable<ResourceAliasInfo> aliases, ResourceChangesParameterLineItem lineItem, IDictionary<ResourceAlias, EntityId> defaultAccountingCalendars, ProposalGeneralInfo generalInfo)
        {
            if (!lineItem.AccountingCalendar.IsAny)
            {
                if (!string.IsNullOrEmpty(lineItem.AccountingCalendar.Value))
                {
                    var calendarId = new EntityId(Guid.Parse(lineItem.AccountingCalendar.Value));
                    // Shared by all evaluations of the lambda. The third clause reads the value
                    // the second clause's TryGetValue just wrote, which is null when no default
                    // exists. Both clauses need the alias to have no own calendar, so TryGetValue
                    // always runs first for the same alias.
                    EntityId defaultAccountingCalendar = null;
                    return aliases.Where(a => a.Alias.Identity.AccountingCalendar.Id.Value == calendarId
                                              || !a.Alias.Identity.AccountingCalendar.HasValue
                                              && defaultAccountingCalendars.TryGetValue(a.Alias, out defaultAccountingCalendar)
                                              && defaultAccountingCalendar == calendarId
                                              || !a.Alias.Identity.AccountingCalendar.HasValue
                                              && defaultAccountingCalendar == null
                                              && generalInfo.AccountingCalendar?.Value == calendarId.Value);
                }
                else
                {
                    return aliases.Where(a => !a.Alias.Identity.AccountingCalendar.HasValue
                                              && !defaultAccountingCalendars.TryGetValue(a.Alias, out EntityId idNotUsed));
                }
            }

            return aliases;
        }

        /// <summary>
        /// Same scheme as ResolveDefaultIndirectPools, taking each non-conflicted resource's rate
        /// band from its rate-table element.
        /// </summary>
        private IDictionary<ResourceAlias, EntityId> ResolveDefaultRateBands(IEnumerable<ResourceAliasInfo> aliasItems, DirectRateTable directRateTable)
        {
            var dt = new Dictionary<ResourceAlias, EntityId>();
            foreach (var item in aliasItems)
            {
                if (!item.Alias.Identity.Resource.Conflicted)
                {
                    DirectRateTableElement element = directRateTable.GetElement((EntityId) item.Alias.Identity.Resource.Id.Value);
                    if (element.RateBand.HasValue)
                    {
                        dt.Add(item.Alias, (EntityId) element.RateBand.Id.Value);
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// Same scheme as ResolveDefaultIndirectPools, taking each non-conflicted resource's
        /// accounting calendar from its rate-table element.
        /// </summary>
        private IDictionary<ResourceAlias, EntityId> ResolveDefaultAccountingCalendars(IEnumerable<ResourceAliasInfo> aliasItems, DirectRateTable directRateTable)
        {
            var dt = new Dictionary<ResourceAlias, EntityId>();
            foreach (var item in aliasItems)
            {
                if (!item.Alias.Identity.Resource.Conflicted)
                {
                    DirectRateTableElement element = directRateTable.GetElement((EntityId) item.Alias.Identity.Resource.Id.Value);
                    if (element.AccountingCalendar.HasValue)
                    {
                        dt.Add(item.Alias, (EntityId) element.AccountingCalendar.Id.Value);
                    }
                }
            }

            return dt;
        }

        /// <summary>
        /// Narrows by each field parameter in order; IsAny entries are skipped. A value keeps
        /// aliases whose local field list has that definition with that value. An empty value keeps
        /// aliases lacking the definition and returns at once, so later field parameters in the
        /// list are not applied.
        /// </summary>
        private IEnumerable<ResourceAliasInfo> LocalResourceFieldFilter(IEnumerable<ResourceAliasInfo> aliases,
                                                                        ResourceChangesParameterLineItem lineItem)
        {
            foreach (ResourceChangesResourceFieldInfoParameter field in lineItem.LocalResourceFields)
            {
                if (!field.Value.IsAny)
                {
                    // Declared inside the loop so each deferred Where captures its own definition
                    // and value; the stacked queries run later, when Any or the caller enumerates
                    // them.
                    var definitionId = new EntityId(Guid.Parse(field.Id));
                    if (!string.IsNullOrEmpty(field.Value.Value))
                    {
                        var fieldValue = new EntityId(Guid.Parse(field.Value.Value));
                        aliases = aliases.Where(a => a.Alias.Identity.GetLocalFieldInfoList().Any(f => f.Definition == definitionId && f.Value == fieldValue));
                        if (!aliases.Any())
                        {
                            return aliases;
                        }
                    }
                    else
                    {
                        return aliases.Where(a => !a.Alias.Identity.GetLocalFieldInfoList().Any(f => f.Definition == definitionId));
                    }
                }
            }

            return aliases;
        }

        /// <summary>
        /// Same procedure as LocalResourceFieldFilter, applied to the alias's resource field list
        /// instead of its local field list.
        /// </summary>
        private IEnumerable<ResourceAliasInfo> ResourceFieldFilter(IEnumerable<ResourceAliasInfo> aliases,
                                                                   ResourceChangesParameterLineItem lineItem)
        {
            foreach (ResourceChangesResourceFieldInfoParameter field in lineItem.ResourceFields)
            {
                if (!field.Value.IsAny)
                {
                    var definitionId = new EntityId(Guid.Parse(field.Id));
                    if (!string.IsNullOrEmpty(field.Value.Value))
                    {
                        var fieldValue = new EntityId(Guid.Parse(field.Value.Value));
                        aliases = aliases.Where(a => a.Alias.Identity.GetResourceFieldInfoList().Any(f => f.Definition == definitionId && f.Value == fieldValue));
                        if (!aliases.Any())
                        {
                            return aliases;
                        }
                    }
                    else
                    {
                        return aliases.Where(a => !a.Alias.Identity.GetResourceFieldInfoList().Any(f => f.Definition == definitionId));
                    }
                }
            }

            return aliases;
        }

        /// <summary>
        /// For Even, the total is the per-period amount times the number of periods. On a monthly
        /// timescale, that count is the duration value. On a yearly timescale, it is the inclusive
        /// year span of the period, or the duration converted to years. For example, a period from
        /// March 2021 to February 2023 gives 2023 - 2021 + 1 = 3, so 100 per year totals 300. For
        /// None, the stored discrete amount is used; any other method is totalled by the spread
        /// service.
        /// </summary>
        private double GetTotalAmount(SpreadCalculationInfo info, ISpreadResourceService spreadService)
        {
            if (info.Spread.Info.Method == SpreadMethod.Even)
            {
                int multiplier = info.Spread.Info.Duration.Value.Value;
                if (info.Timescale == Timescale.Year)
                {
                    multiplier = info.HasPeriod
                                     ? info.Period.EndDate.Year - info.Period.StartDate.Year + 1
                                     : DurationValue.ToAnnual(info.Spread.Info.Duration.Value).Value;
                }

                return multiplier * info.Spread.Info.Amount;
            }

            if (info.Spread.Info.Method == SpreadMethod.None)
            {
                return info.Spread.DiscreteAmount;
            }

            return spreadService.GetTotalSpreadAmount(info);
        }

        /// <summary>
        /// Scales in one of two ways. If the estimate uses a spread method and its period lies
        /// fully inside the constraint, or there is none, only the per-period amount is scaled: 10
        /// with factor 1.5 becomes 15, rounded to the info precision. Otherwise the work is done on
        /// discrete month values. A spread estimate is first turned into discrete values, so only
        /// the months inside the overlap of the estimate and the constraint are scaled. No overlap
        /// returns false without touching the estimate.
        /// </summary>
        private bool ApplyFactor(ResourceEstimate estimate, double factor, Period periodConstraint,
                                 Period estimatePeriod, Period taskPeriod, ISpreadResourceService spreadService,
                                 IDurationConverterService conversionService, SpreadCalculationInfo info, Proposal proposal)
        {
            if (factor == 1)
            {
                return false;
            }

            bool hasChanges = false;
            bool withinConstraint = periodConstraint != null ? periodConstraint.Contains(estimatePeriod) : true;
            if (estimate.Method != SpreadMethod.None && withinConstraint)
            {
                double amountSave = estimate.Amount;
                double newAmount = amountSave * factor;
                newAmount = PPMath.Round(newAmount, info.Precision.Value);
                estimate.SetAmount(newAmount);
                // Reports a change only if rounding left a different amount.
                hasChanges = amountSave != newAmount;
            }
            else
            {
                Duration duration = null;
                if (periodConstraint != null && estimatePeriod != null)
                {
                    Period constrainedPeriod = estimatePeriod.Intersect(periodConstraint);
                    if (constrainedPeriod == null || !constrainedPeriod.HasDuration())
                    {
                        return false;
                    }

                    if (estimate.Method != SpreadMethod.None)
                    {
                        if (estimate.IsEquivalentHeads)
                        {
                            // Equivalent-heads spreads are distributed with three extra decimal
                            // places, for example 2 becomes 5. The raised precision stays on info
                            // and is also used by the TotalRounder below.
                            byte updatedPrecision = (byte) (info.Precision.Value + 3);
                            info.UpdatePrecision(new ProposalResourceDecimalPrecision(updatedPrecision));
                        }

                        var spread = spreadService.GetSpreadDistribution(info);
                        // Replaces the spread with its computed distribution as discrete values,
                        // positioned from the offset GetOffset returns, so single periods can be
                        // scaled below.
                        estimate.AssignNoneMethod(spread, GetOffset(estimate.Duration, taskPeriod, proposal.Timescale));
                    }

                    // Expresses the overlap as an offset and length in task-relative positions,
                    // the same positions the discrete values use.
                    duration = conversionService.ConvertFrom(constrainedPeriod, taskPeriod);
                }
                else
                {
                    // Reached without a constraint only by estimates already using None, so all of
                    // their discrete values are scaled.
                    duration = estimate.Duration;
                }

                // Iterates a copy so SetDiscrete can change the estimate while the loop runs.
                var discreteEntries = new List<SpreadValue>(estimate.GetDiscreteValues());
                var totalRounder = new PPMath.TotalRounder(info.Precision.Value);
                foreach (var item in discreteEntries)
                {
                    // Keeps positions from Offset up to, but not including, Offset + Value: an
                    // offset of 2 and a value of 3 scale positions 2, 3 and 4.
                    if (item.Position >= duration.Offset && item.Position < duration.Value + duration.Offset)
                    {
                        double updatedValue = totalRounder.Round(item.Value * factor);
                        SpreadValue spreadValue = new SpreadValue(item.Position, updatedValue);
                        estimate.SetDiscrete(spreadValue);
                        // Set for any value in the window, even a zero that stays zero; the
                        // caller's comparison of totals decides whether the estimate counts as
                        // changed.
                        hasChanges = true;
                    }
                }
            }

            return hasChanges;
        }

        /// <summary>
        /// Mirrors ApplyFactor on fiscal years. The estimate period becomes fiscal years through
        /// GetAnnualPeriod, and the constraint becomes a year period. The within check uses
        /// Includes, and the discrete window is counted in years from the task's first fiscal year.
        /// </summary>
        private bool ApplyAnnualFactor(Proposal proposal, ResourceEstimate estimate, double factor,
                                       Period periodConstraint, Period estimatePeriod, Period taskPeriod,
                                       ISpreadResourceService spreadService, SpreadCalculationInfo info)
        {
            if (factor == 1)
            {
                return false;
            }

            TimePeriod annualPeriod = GetAnnualPeriod(proposal, estimatePeriod);
            // Undefined when there is no constraint, which makes withinConstraint true below.
            TimePeriod constraintPeriod = periodConstraint != null ? new TimePeriod(TimeUnit.Year, periodConstraint.StartDate, periodConstraint.EndDate) : TimePeriod.Undefined;

            bool hasChanges = false;
            bool withinConstraint = constraintPeriod.IsDefined ? constraintPeriod.Includes(annualPeriod) : true;
            if (estimate.Method != SpreadMethod.None && withinConstraint)
            {
                double amountSave = estimate.Amount;
                double newAmount = amountSave * factor;
                newAmount = PPMath.Round(newAmount, info.Precision.Value);
                estimate.SetAmount(newAmount);
                hasChanges = amountSave != newAmount;
            }
            else
            {
                Duration duration = null;
                if (constraintPeriod.IsDefined && annualPeriod.IsDefined)
                {
                    TimePeriod constrained = annualPeriod.Intersect(constraintPeriod);
                    if (!constrained.IsDefined || !constrained.HasDuration)
                    {
                        return false;
                    }

                    if (estimate.Method != SpreadMethod.None)
                    {
                        if (estimate.IsEquivalentHeads)
                        {
                            byte updatedPrecision = (byte) (info.Precision.Value + 3);
                            info.UpdatePrecision(new ProposalResourceDecimalPrecision(updatedPrecision));
                        }

                        var spread = spreadService.GetSpreadDistribution(info);
                        estimate.AssignNoneMethod(spread, GetOffset(estimate.Duration, taskPeriod, proposal.Timescale));
                    }

                    TimePeriod taskWithinYears = GetAnnualPeriod(proposal, taskPeriod);
                    // The arguments are the constrained year count, the years from the task's
                    // first fiscal year to the constrained start, and the task's year count. For
                    // task years 2020–2024 and constrained years 2022–2023, they are 2, 2 and 5,
                    // so positions 2 and 3 are scaled.
                    duration = new Duration(constrained.End.Value.Year - constrained.Start.Value.Year + 1,
                                            constrained.Start.Value.Year - taskWithinYears.Start.Value.Year,
                                            taskWithinYears.End.Value.Year - taskWithinYears.Start.Value.Year + 1);
                }
                else
                {
                    // Without a constraint, the month duration value and constraint are each
                    // divided by 12 and rounded up: 18 and 30 months become 2 and 3.
                    duration = new Duration((int) Math.Ceiling(estimate.Duration.Value.Value / 12d),
                                            (int) Math.Ceiling(estimate.Duration.Constraint.Value / 12d));
                }

                var entries = new List<SpreadValue>(estimate.GetDiscreteValues());
                var totalRounder = new PPMath.TotalRounder(info.Precision.Value);
                foreach (var item in entries)
                {
                    if (item.Position >= duration.Offset && item.Position < duration.Value + duration.Offset)
                    {
                        double updatedValue = totalRounder.Round(item.Value * factor);
                        SpreadValue spreadValue = new SpreadValue(item.Position, updatedValue);
                        estimate.SetDiscrete(spreadValue);
                        hasChanges = true;
                    }
                }
            }

            return hasChanges;
        }

        /// <summary>
        /// Turns a calendar period into fiscal years, each end stored as January 1 of its fiscal
        /// year; a null period gives TimePeriod.Undefined, which the annual path reads as "no
        /// period".
        /// </summary>
        private TimePeriod GetAnnualPeriod(Proposal proposal, Period period)
        {
            if (period == null)
            {
                return TimePeriod.Undefined;
            }

            // Converts calendar months to fiscal years by shifting each date forward before
            // reading its year. A January fiscal start means no shift. Otherwise the shift is 1 or
            // 13 minus the start month, depending on FiscalYearDefinition. For example, with a
            // FirstMonth definition and a start-month value of 10, the offset is 1 - 10 = -9, so
            // October 2021 moves to January 2021 and counts as fiscal year 2021. With the other
            // definition the offset is 13 - 10 = 3, so October 2021 moves to January 2022 and
            // counts as fiscal year 2022.
            int offset = proposal.FiscalStartMonth == FiscalStartMonth.JanThruDec ? 0 : (proposal.FiscalYearDefinition == FiscalYearDefinition.FirstMonth ? 1 : 13) - (int) proposal.FiscalStartMonth;
            int annualStart = period.StartDate.AddMonths(offset).Year;
            int annualEnd = period.EndDate.AddMonths(offset).Year;

            return new TimePeriod(TimeUnit.Year, new DateTime(annualStart, 1, 1), new DateTime(annualEnd, 1, 1));
        }

        /// <summary>
        /// Returns null when the proposal has no period. Otherwise it starts from the proposal
        /// period, then overrides the ends the run dates give, then the ends the line item gives.
        /// For example, proposal January 2020 to December 2025, run start January 2022 and item end
        /// June 2023 give January 2022 to June 2023. With no dates given anywhere, the constraint
        /// is still the full proposal period.
        /// </summary>
        private Period GetPeriodConstraint(Proposal proposal, ResourceChangesParameters parameters, ResourceChangesParameterLineItem lineItem)
        {
            Period taskPeriod = null;
            if (proposal.HasPeriod)
            {
                taskPeriod = proposal.Period;
                if (parameters.StartDate.HasValue || parameters.EndDate.HasValue)
                {
                    DateTime start = parameters.StartDate.HasValue ? parameters.StartDate.Value : taskPeriod.StartDate;
                    DateTime end = parameters.EndDate.HasValue ? parameters.EndDate.Value : taskPeriod.EndDate;
                    taskPeriod = new Period(start, end, proposal.DateType);
                }

                if (lineItem.StartDate.HasValue || lineItem.EndDate.HasValue)
                {
                    DateTime start = lineItem.StartDate.HasValue ? lineItem.StartDate.Value : taskPeriod.StartDate;
                    DateTime end = lineItem.EndDate.HasValue ? lineItem.EndDate.Value : taskPeriod.EndDate;
                    taskPeriod = new Period(start, end, proposal.DateType);
                }
            }

            return taskPeriod;
        }

        /// <summary>
        /// Returns the duration's own offset when there is no task period or the task is in months.
        /// Otherwise it converts the duration to dates and counts whole months (monthly timescale)
        /// or years from the task start. For example, with the task starting November 2021 and the
        /// estimate February 2022, (2022 - 2021) * 12 + 2 - 11 = 3 months, or 1 year.
        /// </summary>
        private int GetOffset(Duration duration, Period taskPeriod, Timescale timescale)
        {
            if (taskPeriod == null || taskPeriod.DateType == TimeUnit.Month)
            {
                return (int) duration.Offset;
            }

            var service = new DurationConverterService();
            Period newPeriod = service.ConvertFrom(duration, taskPeriod);
            if (timescale == Timescale.Monthly)
            {
                return (newPeriod.StartDate.Year - taskPeriod.StartDate.Year) * 12
                       + newPeriod.StartDate.Month
                       - taskPeriod.StartDate.Month;
            }

            return newPeriod.StartDate.Year - taskPeriod.StartDate.Year;
        }
    }
}
