/*
 * Maps proposal notes between ProposalNotesData rows in the EF Core context and ProposalNotes
 * domain objects, using DataHelper snapshots in both directions. All lookups query the database
 * only, so notes that were added but not yet saved are not found. No method saves the context.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Persistence.EF.DataModel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using Microsoft.EntityFrameworkCore;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Persistence.EF.Repositories
{
    public class ProposalNotesRepository : BaseContextProvider, IProposalNotesRepository
    {
        public ProposalNotesRepository(EstimatorDatabaseContext context)
            : base(context)
        {

        }

        public virtual async Task<ProposalNotes> FindByAsync(EntityId proposal)
        {

            if (proposal == null)
                throw new ArgumentNullException("proposal");

            // SingleAsync throws InvalidOperationException when the proposal has no notes row or
            // more than one. FindByIdAsync, by contrast, returns null for a missing row.
            var dataRead = 
            await Context.ProposalNotesSet
                .SingleAsync(i => i.ProposalDataId == proposal.Value);

            return ProposalNotes.Factory.CreateFrom(DataHelper.GetSnapshot(dataRead));
        }

        public virtual async Task<ProposalNotes> FindByIdAsync(EntityId id)
        {

            if (id == null)
                throw new ArgumentNullException("id");

            var data = await Context.ProposalNotesSet
                .SingleOrDefaultAsync(i => i.Id == id.Value);

            if (data == null)
            {
                return null;
            }

            return ProposalNotes.Factory.CreateFrom(DataHelper.GetSnapshot(data));
        }

        public virtual void Create(ProposalNotes proposalNotes)
        {

            if (proposalNotes == null)
                throw new ArgumentNullException("proposalNotes");

            // Add only marks the new row as Added; the insert happens when the context is saved.
            Context.ProposalNotesSet.Add(DataHelper.GetData(proposalNotes.GetSnapshot()));

        }

        public virtual void Update(ProposalNotes proposalNotes)
        {

            if (proposalNotes == null)
                throw new ArgumentNullException("proposalNotes");

            // Single throws if no saved row has this id. The row it finds is tracked, so Map's
            // changes to it are saved along with the context.
            var data = Context.ProposalNotesSet.Single(i => i.Id == proposalNotes.Id.Value);

            DataHelper.Map(data, proposalNotes.GetSnapshot());
        }

        public virtual void Delete(ProposalNotes proposalNotes)
        {

            if (proposalNotes == null)
                throw new ArgumentNullException("proposalNotes");

            // As in Update, Single throws when no saved row matches. Remove then marks the row for
            // deletion at the next save.
            var data = Context.ProposalNotesSet.Single(i => i.Id == proposalNotes.Id.Value);

            Context.ProposalNotesSet.Remove(data);
        }
    }
}
