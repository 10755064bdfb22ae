/*
 * Builds or updates an indirect rate table from its sync DTO. Each source element's indirect pool
 * is looked up in the pool library, and its rate infos are converted one by one. The resulting
 * element array either loads a newly created table assigned to the proposal or is passed, with the
 * header fields, to the existing table's Sync.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class SyncIndirectRateTableService : ISyncIndirectRateTableService
    {
        public IndirectRateTable Sync(
            EntityId proposal,
            IndirectRateTable current,
            IndirectRateTableSyncDTO source,
            IndirectPoolLibrary indirectPoolLibrary)
        {
            if (current != null || source != null)
            {
                // Unlike the rate band service, a missing source keeps the existing table and
                // returns it unchanged rather than dropping it. With both null the result is null.
                if (source == null)
                    return current;

                var elements = new IndirectRateTableElement[source.Elements.Count];
                for (var i = 0; i < source.Elements.Count; i++)
                {
                    var indirectPool = indirectPoolLibrary.GetIndirectPoolInfo(source.Elements[i].IndirectPool.Value);
                    // RateInfo is an enumerable, so it is counted first to size the array and then
                    // read by position with ElementAt.
                    var countRI = source.Elements[i].RateInfo.Count();
                    var rateInfos = new IndirectRateInfo[countRI];
                    for (var j = 0; j < countRI; j++)
                    {
                        rateInfos[j] = IndirectRateInfo.Factory.CreateFrom(source.Elements[i].RateInfo.ElementAt(j));
                    }
                    elements[i] = new IndirectRateTableElement(
                    indirectPool: indirectPool,
                    ratesInfo: rateInfos);
                }

                if (current == null)
                {
                    // The new table gets a fresh id and carries every header field from the
                    // source, including AlgorithmData, Timescale, AssetTableName and IsOverride.
                    current = IndirectRateTable.Factory.Create(
                    EntityId.NextId(),
                    source.Name,
                    source.Description,
                    source.AlgorithmData,
                    source.TotalPriceElementName,
                    source.Timescale,
                    source.AssetTableName,
                    source.IsOverride);

                    current.Load(elements);
                    current.AssignTo(proposal);
                }
                else
                {
                    current.Sync(
                    source.Name,
                    source.Description,
                    source.AlgorithmData,
                    source.TotalPriceElementName,
                    source.Timescale,
                    source.AssetTableName,
                    source.IsOverride,
                    elements);
                }
            }
            return current;
        }
    }
}
