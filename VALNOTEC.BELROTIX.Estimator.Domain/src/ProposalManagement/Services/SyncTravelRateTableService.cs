/*
 * Builds or updates a proposal's travel rate table from a sync DTO. With no source, an existing
 * table is only marked as in conflict. Otherwise each source element is converted into a
 * DestinationElement by resolving its destination, resource, resource fields and expenses through
 * the given libraries. The method then either creates a new table with those elements and assigns
 * it to the proposal, or syncs the existing table's settings and elements. Whatever table results,
 * or null, is returned for the caller to store.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class SyncTravelRateTableService : ISyncTravelRateTableService
    {
        #region Public Methods

        public TravelRateTable Sync(EntityId proposal,
                                    TravelRateTable current,
                                    TravelRateTableSyncDTO source,
                                    DestinationLibrary destinationLibrary,
                                    ResourceLibrary resourceLibrary,
                                    ResourceFieldLibrary resourceFieldLibrary,
                                    TravelExpenseLibrary expenseLibrary)
        {
            // A missing source does not delete anything: an existing table gets Conflict called on
            // it and is returned, and when there is no table the result stays null.
            if (source == null)
            {
                if (current != null)
                {
                    current.Conflict();
                }
            }
            else
            {
                // The output array matches the source elements one to one and keeps their order,
                // so elements[i] always comes from source.Elements[i].
                var elements = new DestinationElement[source.Elements.Count];

                for (var i = 0; i < elements.Length; i++)
                {
                    var destination = destinationLibrary.GetDestinationInfo(source.Elements[i].TravelName);
                    var resource = resourceLibrary.GetTravelResourceInfo(source.Elements[i].ResourceName);
                    var resourceFieldInfos = ResolveResourceFields(source.Elements[i].ResourceFields, resourceFieldLibrary);

                    // Each element's expenses are converted in the same way, and the source order
                    // is kept.
                    var expenses = new ElementExpense[source.Elements[i].Expenses.Length];
                    for (var j = 0; j < expenses.Length; j++)
                    {
                        var expense = source.Elements[i].Expenses.ElementAt(j);

                        var expenseInfo = expenseLibrary.ResolveIdBy(expense.ExpenseName);
                        // An expense without a resource name gets ResourceInfo.Empty instead of a
                        // lookup.
                        var expenseResource = expense.ResourceName.HasValue ? resourceLibrary.GetTravelResourceInfo((StandardName)expense.ResourceName.Value) : ResourceInfo.Empty;
                        // Expense-level resource fields are resolved separately from the element's
                        // own resource fields, using the same helper.
                        var expenseResourceFieldInfos = ResolveResourceFields(expense.ResourceFields, resourceFieldLibrary);

                        // The three rate DTOs are converted independently, and each has its own
                        // override flag in the ElementExpense.
                        var rate1 = RateInfo.Factory.CreateFrom(expense.RateInfo);
                        var rate2 = RateInfo.Factory.CreateFrom(expense.RateInfo2);
                        var rate3 = RateInfo.Factory.CreateFrom(expense.RateInfo3);

                        expenses[j] = new ElementExpense(expenseInfo,
                                                         rate1,
                                                         rate2,
                                                         rate3,
                                                         expense.IsDefaultRateOverride,
                                                         expense.IsDefaultRate2Override,
                                                         expense.IsDefaultRate3Override,
                                                         expenseResource,
                                                         expenseResourceFieldInfos);
                    }

                    elements[i] = new DestinationElement(destination,
                                                         resource,
                                                         resourceFieldInfos,
                                                         source.Elements[i].Comments,
                                                         expenses);
                }

                // A new table gets a fresh id and the source settings. It is then loaded with the
                // elements and assigned to the proposal, so it belongs to that proposal from the
                // moment it is returned.
                if (current == null)
                {
                    current = TravelRateTable.Factory.Create(EntityId.NextId(),
                                                             source.Name,
                                                             source.Description,
                                                             source.EnableWeeklyRentalCarRate,
                                                             source.EnableWeeklyRentalCarQty,
                                                             source.DaysPerWeek,
                                                             source.EnableMonthlyRentalCarRate,
                                                             source.EnableMonthlyRentalCarQty,
                                                             source.DaysPerMonth,
                                                             source.Timescale);

                    current.Load(elements);
                    current.AssignTo(proposal);
                }
                else
                {
                    // An existing table keeps its identity and proposal; only its name,
                    // description, rental car settings, days per week or month, timescale and
                    // elements are updated from the source.
                    current.Sync(source.Name,
                                 source.Description,
                                 source.EnableWeeklyRentalCarRate,
                                 source.EnableWeeklyRentalCarQty,
                                 source.DaysPerWeek,
                                 source.EnableMonthlyRentalCarRate,
                                 source.EnableMonthlyRentalCarQty,
                                 source.DaysPerMonth,
                                 elements,
                                 source.Timescale);
                }
            }

            // The caller must store this value, because on the create path it is a new object
            // rather than the one passed in.
            return current;
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Turns a map of resource field name to special field value name into resolved infos,
        /// skipping any pair the library returns null for. Example: for {A: x, B: y} where B does
        /// not resolve, the list holds only the info for A; an empty map gives an empty list.
        /// </summary>
        private List<ResourceFieldInfo> ResolveResourceFields(Dictionary<string, string> infos, ResourceFieldLibrary library)
        {
            var results = new List<ResourceFieldInfo>();

            foreach (var info in infos)
            {
                var result = library.ResolveResourceFieldInfoBy((StandardName)info.Key, (SpecialFieldValueName)info.Value);
                if (result != null)
                {
                    results.Add(result);
                }
            }

            return results;
        }

        #endregion
    }
}
