/*
 * Loads and stores ProposalText domain objects through the context's ProposalTextSet, converting
 * in both directions through snapshots. Reads build a domain object from a row's snapshot, Create
 * adds the snapshot's data row, and Update copies a snapshot onto the tracked row. No method here
 * saves, so changes reach the database only when the context is saved.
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

    public class ProposalTextRepository : BaseContextProvider, IProposalTextRepository
    {
        public ProposalTextRepository(EstimatorDatabaseContext context)
            : base(context)
        {
        }

        public virtual async Task<ProposalText> FindByAsync(EntityId proposal)
        {
            if (proposal == null)
            {
                throw new ArgumentNullException(nameof(proposal));
            }

            // SingleAsync throws when no row, or more than one row, belongs to this proposal, so
            // callers must know the text exists; FindByIdAsync is the lookup that returns null
            // instead.
            var data = await Context.ProposalTextSet.SingleAsync(i => i.ProposalDataId == proposal.Value); 

            return ProposalText.Factory.CreateFrom(data.GetSnapshot());
        }

        public virtual async Task<ProposalText> FindByIdAsync(EntityId id)
        {
            if (id == null)
            {
                throw new ArgumentNullException(nameof(id));
            }

            var value = await Context.ProposalTextSet.SingleOrDefaultAsync(i => i.Id == id.Value); 

            return value == null ? null : ProposalText.Factory.CreateFrom(value.GetSnapshot());
        }

        public virtual void Create(ProposalText proposalText)
        {
            if (proposalText == null)
            {
                throw new ArgumentNullException(nameof(proposalText));
            }

            Context.ProposalTextSet.Add(proposalText.GetSnapshot().GetData());
        }

        public virtual void Update(ProposalText proposalText)
        {
            if (proposalText == null)
            {
                throw new ArgumentNullException(nameof(proposalText));
            }

            var data = Context.ProposalTextSet.Single(i => i.Id == proposalText.Id.Value);
            // Map writes the snapshot onto the entity the context already tracks, so the change is
            // picked up on save without calling Update on the set; Single throws if no saved row
            // has this Id.
            data.Map(proposalText.GetSnapshot());
        }

        public virtual void Delete(ProposalText proposalText)
        {
            if (proposalText == null)
            {
                throw new ArgumentNullException(nameof(proposalText));
            }

            var data = Context.ProposalTextSet.Single(i => i.Id == proposalText.Id.Value);
            // Remove marks the loaded row for deletion, which takes effect when the context is
            // next saved.
            Context.ProposalTextSet.Remove(data);
        }
    }
}
