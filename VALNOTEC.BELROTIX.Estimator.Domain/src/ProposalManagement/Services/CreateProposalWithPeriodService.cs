/*
 * Creates a new proposal from a date period, after rejecting a null period or a name the
 * repository already holds. The proposal's duration is derived from the period itself.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.ProPricer.Data;
using System.Threading.Tasks;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public class CreateProposalWithPeriodService : ICreateProposalWithPeriodService
    {
        private readonly IProposalRepository repository;

        public CreateProposalWithPeriodService(IProposalRepository repository)
        {
            this.repository = repository ?? throw new ArgumentNullException(nameof(repository));
        }

        /// <summary>
        /// Unlike the duration variant, the caller picks the time unit through dateType. The
        /// duration handed to the factory is period.GetDuration(), so the duration and the period
        /// come from the same source.
        /// </summary>
        public async Task<Proposal> CreateAsync(ProposalName name, StandardText description, Period period, DateTime dueDate, Timescale timescale, FiscalStartMonth fiscalStartMonth, FiscalYearDefinition fiscalYearDefinition, TimeUnit dateType)
        {
            if (period == null)
            {
                throw new ArgumentNullException(nameof(period));
            }
            else if (await repository.ExistsAsync(name))
            {
                throw new DuplicatedProposalException(name);
            }

            return Proposal.Factory.Create(EntityId.NextId(), name, description, period.GetDuration(), period, dueDate, timescale, fiscalStartMonth, fiscalYearDefinition, dateType);
        }
    }
}
