/*
 * Declares four asynchronous entry points with one shape: each takes a TravelRateTable, a
 * TravelExpenseLibrary, a target at a different level (ProposalBreakdownStructure, Task, Travel or
 * TravelEstimate) and a sequence of expense EntityId values, and each yields a sequence of
 * DomainEvent objects to the caller.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public interface IUpdateTravelEstimateFromExternalDataService
    {
        Task<IEnumerable<DomainEvent>> UpdateByPBS(TravelRateTable travelRateTable,
            TravelExpenseLibrary expenseLibrary, ProposalBreakdownStructure pbs, IEnumerable<EntityId> expensesFilter);


        /// <summary>
        /// Model.Task is written qualified because System.Threading.Tasks, imported above, also
        /// defines a Task type.
        /// </summary>
        Task<IEnumerable<DomainEvent>> UpdateByTask(TravelRateTable travelRateTable, TravelExpenseLibrary expenseLibrary,
            Model.Task task, IEnumerable<EntityId> expensesFilter);

        Task<IEnumerable<DomainEvent>> UpdateByTravel(TravelRateTable travelRateTable,
            TravelExpenseLibrary expenseLibrary, Travel travelId, IEnumerable<EntityId> expensesFilter);

        Task<IEnumerable<DomainEvent>> UpdateByTravelEstimate(TravelRateTable travelRateTable,
            TravelExpenseLibrary expenseLibrary, TravelEstimate travelEstimate, IEnumerable<EntityId> expensesFilter);
    }
}
