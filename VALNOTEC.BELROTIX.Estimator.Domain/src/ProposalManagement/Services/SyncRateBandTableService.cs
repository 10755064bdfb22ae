/*
 * Builds or updates a rate band table from its sync DTO. Each source element's rate band is looked
 * up in the library and combined with its band type and converted rate info. The elements then
 * either load a new table assigned to the proposal or replace the existing table's contents
 * through Sync.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class SyncRateBandTableService : ISyncRateBandTableService
    {
        public RateBandTable Sync(
            EntityId proposal,
            RateBandTable current,
            RateBandTableSyncDTO source,
            RateBandLibrary rateBandLibrary)
        {
            if (current != null || source != null)
            {
                // A missing source returns null even when a current table exists, so the caller's
                // rate band table is dropped. With both null the result is also null.
                if (source == null) return null;

                var elements = new RateBandTableElement[source.Elements.Count];
                for (var i = 0; i < source.Elements.Count; i++)
                {
                    var rateBand = rateBandLibrary.GetRateBandInfo(source.Elements[i].RateBand.Value);
                    var rateInfo = RateInfo.Factory.CreateFrom(source.Elements[i].RateInfo);

                    elements[i] = new RateBandTableElement(
                        rateBand: rateBand,
                        bandType: source.Elements[i].BandType,
                        ratesInfo: rateInfo);
                }

                if (current == null)
                {
                    // A new table takes a fresh id from EntityId.NextId.
                    current = RateBandTable.Factory.Create(
                        EntityId.NextId(),
                        source.Name,
                        source.Description,
                        source.IsOverride);

                    current.Load(elements);
                    current.AssignTo(proposal);
                }
                else
                {
                    current.Sync(
                    source.Name,
                    source.Description,
                    source.IsOverride,
                    elements);
                }
            }
            return current;
        }
    }
}
