/*
 * Builds or updates a proposal's direct rate table from its sync DTO. The indirect rate and rate
 * band sub-tables are synced first through their own services. Each source element then becomes a
 * DirectRateTableElement by resolving its resource, pool, band, calendar and custom fields from
 * the passed libraries, so those libraries must already hold the source data. The resulting
 * element array either seeds a new table assigned to the proposal or replaces the contents of the
 * existing one.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class SyncDirectRateTableService : ISyncDirectRateTableService
    {
        public DirectRateTable Sync(
            EntityId proposal,
            DirectRateTable current,
            DirectRateTableSyncDTO source,
            ResourceLibrary resourceLibrary,
            IndirectPoolLibrary indirectPoolLibrary,
            RateBandLibrary rateBandLibrary,
            ResourceFieldLibrary resourceFieldLibrary,
            AccountingCalendarLibrary accountingCalendarLibrary)
        {
            // When both current and source are null nothing is done and null is returned.
            if (current != null || source != null)
            {
                // A missing source with an existing table marks that table as conflicted and
                // returns it without touching its sub-tables or elements.
                if (source == null)
                {
                    current.Conflict();
                    return current;
                }

                var indirectRateTableService = new SyncIndirectRateTableService();
                var rateBandTableService = new SyncRateBandTableService();

                var indirectRateTable = indirectRateTableService.Sync(proposal, current?.IndirectRateTable, source.IndirectRateTable, indirectPoolLibrary);
                var rateBandTable = rateBandTableService.Sync(proposal, current?.RateBandTable, source.RateBandTable, rateBandLibrary);

                var elements = new DirectRateTableElement[source.Elements.Count];

                for (var i = 0; i < source.Elements.Count; i++)
                {
                    var element = source.Elements[i];
                    var resourceInfo = resourceLibrary.GetResourceInfo(element.Resource);
                    var indirectPoolInfo = element.IndirectPool.HasValue ? indirectPoolLibrary.GetIndirectPoolInfo(element.IndirectPool.Value) : IndirectPoolInfo.Empty;
                    var rateBandInfo = element.RateBand.HasValue ? rateBandLibrary.GetRateBandInfo(element.RateBand.Value) : RateBandInfo.Empty;
                    // A calendar is resolved only when the rate type is "Hours" and a calendar is
                    // set. Any other rate type, or "Hours" with no calendar, gets
                    // AccountingCalendarInfo.Empty.
                    var accountingCalendarInfo = element.RateType.Value == "Hours" && element.AccountingCalendar.HasValue ? accountingCalendarLibrary.GetAccountingCalendarInfoBy(element.AccountingCalendar.Value) : AccountingCalendarInfo.Empty;
                    var rateInfo = RateInfo.Factory.CreateFrom(element.RateInfo);
                    var resourceFields = ResolveResourceFields(element.ResourceFields, resourceFieldLibrary);

                    elements[i] = DirectRateTableElement.Create(resourceInfo, indirectPoolInfo, rateBandInfo, rateInfo, resourceFields, accountingCalendarInfo, element.BTLPosition);
                }

                // A new table gets a fresh id from EntityId.NextId, is loaded with the built
                // elements and is then assigned to the proposal.
                if (current == null)
                {
                    current = DirectRateTable.Factory.Create(
                    EntityId.NextId(),
                    source.Name,
                    source.Description,
                    indirectRateTable,
                    rateBandTable);

                    current.Load(elements);
                    current.AssignTo(proposal);
                }
                else
                {
                    current.Sync(
                    source.Name,
                    source.Description,
                    indirectRateTable,
                    rateBandTable,
                    elements);
                }
            }

            return current;
        }

        /// <summary>
        /// Casts each key/value pair to StandardName and SpecialFieldValueName and resolves it
        /// against the library. Pairs the library resolves to null are dropped, so the result can
        /// be shorter than the input.
        /// </summary>
        private List<ResourceFieldInfo> ResolveResourceFields(Dictionary<string, string> infos, ResourceFieldLibrary library)
        {
            var result = new List<ResourceFieldInfo>();

            foreach (var info in infos)
            {
                var resolvedInfo = library.ResolveResourceFieldInfoBy((StandardName)info.Key, (SpecialFieldValueName)info.Value);
                if (resolvedInfo != null) result.Add(resolvedInfo);
            }

            return result;
        }
    }
}
