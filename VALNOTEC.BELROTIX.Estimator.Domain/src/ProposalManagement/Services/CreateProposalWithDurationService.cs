/*
 * Creates a new proposal defined by a duration rather than a date period, after rejecting a null
 * name or a name the repository already holds.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.ProPricer.Data;
using System.Threading.Tasks;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public class CreateProposalWithDurationService : ICreateProposalWithDurationService
    {
        private readonly IProposalRepository repository;

        public CreateProposalWithDurationService(IProposalRepository repository)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        /// <summary>
        /// The null check on name runs before the repository lookup, so a null name never reaches
        /// ExistsAsync. The proposal gets a fresh id, no period, and Months as its time unit
        /// whatever timescale is passed.
        /// </summary>
        public async Task<Proposal> CreateAsync(ProposalName name, StandardText description, DurationValue duration, DateTime dueDate, Timescale timescale, FiscalStartMonth fiscalStartMonth, FiscalYearDefinition fiscalYearDefinition)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }
            else if (await repository.ExistsAsync(name))
            {
                throw new DuplicatedProposalException(name);
            }

            return Proposal.Factory.Create(EntityId.NextId(), name, description, duration, period: null, dueDate, timescale, fiscalStartMonth, fiscalYearDefinition, TimeUnit.Months);
        }
    }
}
