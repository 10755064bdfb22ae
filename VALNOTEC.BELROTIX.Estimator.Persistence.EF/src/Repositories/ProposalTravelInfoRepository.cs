/*
 * Loads and stores ProposalTravelInfo domain objects through ProposalTravelInfoSet, converting
 * through snapshots in both directions. FindByAsync and Update also consult GetLocalAddedEntry.
 * This lets a travel info passed to Create be found and changed before the context is saved.
 * Delete looks only at saved rows.
 */
namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    using System;
    using System.Linq;
    using System.Threading.Tasks;
    using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
    using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
    using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
    using Microsoft.EntityFrameworkCore;

    public class ProposalTravelInfoRepository : BaseContextProvider, IProposalTravelInfoRepository
    {
        public ProposalTravelInfoRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }

        public virtual async Task<ProposalTravelInfo> FindByAsync(EntityId proposalId)
        {
            if (proposalId == null)
            {
                throw new ArgumentNullException(nameof(proposalId));
            }

            // Returns null rather than throwing when no saved row matches, but more than one row
            // for the proposal still throws.
            var snapshotData = await Context.ProposalTravelInfoSet.SingleOrDefaultAsync(i => i.ProposalDataId == proposalId.Value);
            if (snapshotData == null)
            {
                // A row added through Create but not yet saved is not returned by the database
                // query, so the added entry is checked as a fallback.
                var entry = Context.GetLocalAddedEntry<ProposalTravelInfoData>(f => f.ProposalDataId == proposalId.Value);
                if (entry != null)
                {
                    snapshotData = entry.Entity;
                }
            }

            // If neither the database nor the local added entries hold a row for the proposal,
            // snapshotData stays null here and null is returned.
            if (snapshotData == null)
            {
                return null;
            }

            return ProposalTravelInfo.Factory.CreateFrom(snapshotData.GetSnapshot());
        }

        public virtual void Create(ProposalTravelInfo travelInfo)
        {
            if (travelInfo == null)
            {
                throw new ArgumentNullException(nameof(travelInfo));
            }

            Context.ProposalTravelInfoSet.Add(travelInfo.GetSnapshot().GetData());
        }

        public virtual void Update(ProposalTravelInfo travelInfo)
        {
            if (travelInfo == null)
            {
                throw new ArgumentNullException(nameof(travelInfo));
            }

            // Checked first because Single in the else branch queries the database and would throw
            // for a row that was only added; mapping onto entry.Entity changes the pending insert
            // instead.
            var entry = Context.GetLocalAddedEntry<ProposalTravelInfoData>(f => f.Id == travelInfo.Id.Value);
            if (entry != null)
            {
                entry.Entity.Map(travelInfo.GetSnapshot());
            }
            else
            {
                var data = Context.ProposalTravelInfoSet.Single(i => i.Id == travelInfo.Id.Value);
                data.Map(travelInfo.GetSnapshot());
            }
        }

        public virtual void Delete(ProposalTravelInfo travelInfo)
        {
            if (travelInfo == null)
            {
                throw new ArgumentNullException(nameof(travelInfo));
            }

            // This looks only in the database, so the row must already be saved; Single throws
            // otherwise, even for one just passed to Create.
            var data = Context.ProposalTravelInfoSet.Single(i => i.Id == travelInfo.Id.Value);
            Context.ProposalTravelInfoSet.Remove(data);
        }
    }
}
