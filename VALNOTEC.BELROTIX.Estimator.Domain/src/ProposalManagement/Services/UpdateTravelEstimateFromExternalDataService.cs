/*
 * Refreshes expense rates on travel estimates from a travel rate table and an expense library, at
 * four scopes: a whole proposal breakdown structure, one task, one travel or one estimate. Each
 * public entry point loads its travels and estimates from the repositories and hands them to
 * UpdateTravelEstimates. That method applies the destination's filtered expense rates, saves the
 * estimates that changed and collects their domain events. UpdateByPBS calls UpdateByTravel for
 * each travel, so entry points nest. The depth counter and task set shared through InitializeCache
 * and ClearCache let one outermost call add at most one TaskTravelUpdated event per task, as long
 * as every InitializeCache is matched by a ClearCache.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class UpdateTravelEstimateFromExternalDataService : IUpdateTravelEstimateFromExternalDataService
    {
        private readonly ITravelRepository travelRepository;
        private readonly ITravelEstimateRepository travelEstimateRepository;
        private readonly ITaskRepository taskRepository;
        /// <summary>
        /// Depth of public calls now running on this instance; 0 means none is active.
        /// </summary>
        private int cacheInitialized;
        /// <summary>
        /// Ids of tasks that have already produced a TaskTravelUpdated event during the current
        /// outermost call.
        /// </summary>
        private HashSet<Guid> taskEventCache = new HashSet<Guid>();

        public UpdateTravelEstimateFromExternalDataService(
            ITravelRepository travelRepository,
            ITravelEstimateRepository travelEstimateRepository,
            ITaskRepository taskRepository)
        {
            this.travelRepository = travelRepository ?? throw new ArgumentNullException(nameof(travelRepository));
            this.travelEstimateRepository = travelEstimateRepository ?? throw new ArgumentNullException(nameof(travelEstimateRepository));
            this.taskRepository = taskRepository ?? throw new ArgumentNullException(nameof(taskRepository));
        }

        /// <summary>
        /// Only the outermost call (depth 0 to 1) starts a fresh set. A nested call, such as
        /// UpdateByTravel inside UpdateByPBS, only raises the depth and keeps adding to its
        /// caller's set.
        /// </summary>
        private void InitializeCache()
        {
            if (this.cacheInitialized == 0)
            {
                this.taskEventCache = new HashSet<Guid>();
            }

            ++this.cacheInitialized;
        }

        /// <summary>
        /// Example: UpdateByPBS goes to depth 1, and each UpdateByTravel it runs goes to 2 and back
        /// to 1. Its own ClearCache then drops the depth to 0 and resets the set, so a later
        /// independent call can report the same tasks again.
        /// </summary>
        private void ClearCache()
        {
            --this.cacheInitialized;

            if (this.cacheInitialized == 0)
            {
                this.taskEventCache = new HashSet<Guid>();
            }
        }

        public async Task<IEnumerable<DomainEvent>> UpdateByPBS(
            TravelRateTable travelRateTable,
            TravelExpenseLibrary expenseLibrary,
            ProposalBreakdownStructure pbs,
            IEnumerable<EntityId> expensesFilter)
        {
            if (travelRateTable == null)
            {
                throw new ArgumentNullException(nameof(travelRateTable));
            }

            if (expenseLibrary == null)
            {
                throw new ArgumentNullException(nameof(expenseLibrary));
            }

            if (pbs == null)
            {
                throw new ArgumentNullException(nameof(pbs));
            }

            this.InitializeCache();
            // Each travel goes through the public UpdateByTravel, which runs inside this call's
            // cache scope.
            var travelList = await this.travelRepository.FindByPBSAsync(pbs.Id);
            var result = new List<DomainEvent>();

            foreach (var travel in travelList)
            {
                result.AddRange(await this.UpdateByTravel(travelRateTable, expenseLibrary, travel, expensesFilter));
            }

            this.ClearCache();
            return result;
        }

        public async Task<IEnumerable<DomainEvent>> UpdateByTask(
            TravelRateTable travelRateTable,
            TravelExpenseLibrary expenseLibrary,
            Model.Task task,
            IEnumerable<EntityId> expensesFilter)
        {
            if (travelRateTable == null)
            {
                throw new ArgumentNullException(nameof(travelRateTable));
            }

            if (expenseLibrary == null)
            {
                throw new ArgumentNullException(nameof(expenseLibrary));
            }

            if (task == null)
            {
                throw new ArgumentNullException(nameof(task));
            }

            var events = new List<DomainEvent>();
            this.InitializeCache();
            // Travels come from the task's proposal breakdown structure, while estimates come from
            // the task itself. Each travel then receives only the estimates whose Travel matches
            // its id.
            var travels = await this.travelRepository.FindByPBSAsync(task.ProposalBreakdownStructure);

            // Both early returns call ClearCache so the depth stays balanced with the
            // InitializeCache above.
            if (!travels.Any())
            {
                this.ClearCache();
                return events;
            }

            var estimateList = await this.travelEstimateRepository.FindByTaskAsync(task.Id);

            if (!estimateList.Any())
            {
                this.ClearCache();
                return events;
            }

            foreach (var travel in travels)
            {
                events.AddRange(
                    await this.UpdateTravelEstimates(
                        travelRateTable,
                        expenseLibrary,
                        travel,
                        expensesFilter,
                        estimateList.Where(e => e.Travel == travel.Id)));
            }

            this.ClearCache();
            return events;
        }

        public async Task<IEnumerable<DomainEvent>> UpdateByTravel(
            TravelRateTable travelRateTable,
            TravelExpenseLibrary expenseLibrary,
            Travel travel,
            IEnumerable<EntityId> expensesFilter)
        {
            this.InitializeCache();

            var estimateList = await this.travelEstimateRepository.FindByTravelAsync(travel.Id);
            var result = await this.UpdateTravelEstimates(travelRateTable, expenseLibrary, travel, expensesFilter, estimateList);

            this.ClearCache();
            return result;
        }

        public async Task<IEnumerable<DomainEvent>> UpdateByTravelEstimate(
            TravelRateTable travelRateTable,
            TravelExpenseLibrary expenseLibrary,
            TravelEstimate travelEstimate,
            IEnumerable<EntityId> expensesFilter)
        {
            this.InitializeCache();
            // The rates come from the estimate's travel destination, so the travel must be found
            // even though only this one estimate is updated.
            var travel = await this.travelRepository.FindByAsync(travelEstimate.Travel);

            if (travel == null)
            {
                throw new TravelNotFoundException(travelEstimate.Travel);
            }

            var result = await this.UpdateTravelEstimates(travelRateTable, expenseLibrary, travel, expensesFilter, new[] { travelEstimate });
            this.ClearCache();
            return result;
        }

        private async Task<IEnumerable<DomainEvent>> UpdateTravelEstimates(
            TravelRateTable travelRateTable,
            TravelExpenseLibrary expenseLibrary,
            Travel travel,
            IEnumerable<EntityId> expensesFilter,
            IEnumerable<TravelEstimate> estimateList)
        {
            var events = new List<DomainEvent>();
            // Estimates of a travel whose destination is not in the rate table are left unchanged
            // and yield no events.
            var destination = travelRateTable.GetDestination((EntityId)travel.Destination.Id.Value);

            if (destination == null)
            {
                return events;
            }

            // This is a deferred query, so it is re-run for each estimate. Only expenses whose id
            // is in expensesFilter are considered.
            var expenses = destination
                .GetElementExpenses()
                .Where(e => expensesFilter.Contains(e.Expense));

            foreach (var estimate in estimateList)
            {
                bool updated = false;

                foreach (var sourceElement in expenses)
                {
                    var expenseDefinition = expenseLibrary.GetExpenseDefinitionBy(sourceElement.Expense);
                    var rowUpdated = false;

                    if (travelRateTable.Timescale == VALNOTEC.ProPricer.Data.TimeUnit.Monthly)
                    {
                        // Each rate is attempted for the expense, whether or not an earlier one
                        // reported a change. Rates 2 and 3 apply only to
                        // rental-car expenses.
                        rowUpdated = estimate.UpdateExpenseRate(sourceElement.Expense, sourceElement.RatesInfo.DefaultRate) |
                            (expenseDefinition.Type.IsRentalCar() && estimate.UpdateExpenseRate2(sourceElement.Expense, sourceElement.RatesInfo2.DefaultRate)) |
                            (expenseDefinition.Type.IsRentalCar() && estimate.UpdateExpenseRate3(sourceElement.Expense, sourceElement.RatesInfo3.DefaultRate));
                    }
                    else
                    {
                        // This uses the same combination as the monthly branch, but through
                        // overloads that take no rate from the table.
                        rowUpdated = estimate.UpdateExpenseRate(sourceElement.Expense) |
                            (expenseDefinition.Type.IsRentalCar() && estimate.UpdateExpenseRate2(sourceElement.Expense)) |
                            (expenseDefinition.Type.IsRentalCar() && estimate.UpdateExpenseRate3(sourceElement.Expense));
                    }

                    // An estimate counts as changed if any one of its filtered expenses changed.
                    updated |= rowUpdated;
                }

                if (updated)
                {
                    // Events are taken before the estimate is saved. Estimates with no change are
                    // neither saved nor reported.
                    events.AddRange(estimate.GetEvents());
                    await this.travelEstimateRepository.UpdateAsync(estimate);

                    // Only the first changed estimate of a task in the current outermost call adds
                    // TaskTravelUpdated. Example: under one UpdateByPBS, estimates of task T in
                    // travels A and B both change; each adds its own events, but T gets a single
                    // TaskTravelUpdated.
                    if (!this.taskEventCache.Contains((Guid)estimate.Task))
                    {
                        var task = await this.taskRepository.FindByAsync(estimate.Task);
                        events.Add(new TaskTravelUpdated(task));
                        this.taskEventCache.Add((Guid)estimate.Task);
                    }
                }
            }

            return events;
        }
    }
}
