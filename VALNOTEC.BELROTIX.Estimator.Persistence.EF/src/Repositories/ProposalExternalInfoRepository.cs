/*
 * Loads, adds, updates and removes proposal integration info through the EF Core context. Each
 * ProposalIntegrationInfoData row is turned into a ProposalIntegrationInfo domain object through a
 * DataHelper snapshot, and each domain object is turned back into a row the same way. The
 * find-by-proposal lookup and the lookup used by Update query the database first. When nothing is
 * found, they fall back to entries the change tracker holds as Added, so objects created in this
 * context before saving can still be found. Writes reach the database only when the context is
 * saved, which no method here does.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using Microsoft.EntityFrameworkCore;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class ProposalExternalInfoRepository : BaseContextProvider, IProposalIntegrationInfoRepository
    {
        public ProposalExternalInfoRepository(EstimatorDatabaseContext context)
            : base(context)
        {

        }

        public virtual async Task<ProposalIntegrationInfo> FindByProposalAsync(EntityId proposal)
        {

            if (proposal == null)
                throw new ArgumentNullException("proposal");

            var dataRead = await Context.ProposalIntegrationInfoSet
                .SingleOrDefaultAsync(i => i.ProposalDataId == proposal.Value);

            if (dataRead == null)
            {
                // A database query does not see rows that were added but not yet saved, so the
                // tracked Added entries are searched instead. SingleOrDefault throws if more than
                // one Added entry has this proposal id.
                dataRead = this.Context.ChangeTracker.Entries<ProposalIntegrationInfoData>().Where(e =>
                {
                    return e.State == EntityState.Added && e.Entity.ProposalDataId == proposal.Value;

                })?.SingleOrDefault()?.Entity;
            }

            return Create(dataRead);

        }

        public virtual async Task<ProposalIntegrationInfo> FindByIdAsync(EntityId id)
        {

            if (id == null)
                throw new ArgumentNullException("id");

            var data = await Context.ProposalIntegrationInfoSet
                .SingleOrDefaultAsync(i => i.Id == id.Value);

            return Create(data);
        }

        /// <summary>
        /// Both finds use this. Null data gives null; otherwise the row becomes a snapshot and then
        /// a domain object.
        /// </summary>
        private ProposalIntegrationInfo Create(ProposalIntegrationInfoData dto)
        {
            if (dto == null)
                return null;

            return ProposalIntegrationInfo.Factory.CreateFrom(DataHelper.GetSnapshot(dto));
        }

        public virtual void Create(ProposalIntegrationInfo externalInfo)
        {

            if (externalInfo == null)
                throw new ArgumentNullException("externalInfo");


            Context.ProposalIntegrationInfoSet.Add(DataHelper.GetData(externalInfo.GetSnapshot()));
        }

        public virtual void Update(ProposalIntegrationInfo externalInfo)
        {

            if (externalInfo == null)
                throw new ArgumentNullException("externalInfo");

            var data = GetProposalExternalInfoData(externalInfo.Id.Value);

            // The row found is tracked by the context, so changes Map makes to it are picked up
            // when the context is saved. No Update call on the set is made.
            DataHelper.Map(data, externalInfo.GetSnapshot());
        }

        public virtual void Delete(ProposalIntegrationInfo externalInfo)
        {

            if (externalInfo == null)
                throw new ArgumentNullException("externalInfo");

            // Single queries only the database, so it throws when no saved row has this id,
            // including a row that was only added in this context.
            var data = Context.ProposalIntegrationInfoSet.Single(i => i.Id == externalInfo.Id.Value);

            Context.ProposalIntegrationInfoSet.Remove(data);
        }


        /// <summary>
        /// Uses the same database-then-Added-entries search as FindByProposalAsync, keyed on the
        /// row id. Returns null when neither has the row.
        /// </summary>
        private ProposalIntegrationInfoData GetProposalExternalInfoData(Guid id)
        {
            var data = Context.ProposalIntegrationInfoSet.SingleOrDefault(i => i.Id == id);

            if (data == null)
            {
                data = this.Context.ChangeTracker.Entries<ProposalIntegrationInfoData>().Where(e =>
                {
                    return e.State == EntityState.Added && e.Entity.Id == id;

                })?.SingleOrDefault()?.Entity;

                if (data == null)
                    return null;
            }

            return data;
        }
    }
}
