/*
 * Creates a Proposal entity from an imported proposal record after confirming that no proposal
 * with the same name and version already exists. It then registers the entity with the proposal
 * repository from the service provider.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.ProPricer.Data;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Import.Services
{
    public sealed class ImportProposalInfoService : IImportProposalInfoService
    {
        private readonly IServiceProvider provider;

        public ImportProposalInfoService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(IServiceProvider));
        }

        public async Task<Proposal> ImportAsync(ProposalInfo proposalInfo)
        {
            if (proposalInfo is null)
            {
                throw new ArgumentNullException(nameof(proposalInfo));
            }

            // Name and version together form the ProposalName. source refers to the same value, so
            // the duplicate check and the entity's source use identical data.
            ProposalName name = new ProposalName(proposalInfo.Name, proposalInfo.Version);
            ProposalName source = name;

            IProposalRepository repository = provider.GetService<IProposalRepository>();

            // If the name and version pair is already in the repository, the import stops with
            // DuplicatedProposalException before any entity is created.
            if (await repository.ExistsAsync(source))
            {
                throw new DuplicatedProposalException(source);
            }

            // DateType is cast to TimeUnit twice: once for the Period between StartDate and
            // EndDate, and once as the proposal's own time unit.
            var proposal = Proposal.Factory.Import(
                new EntityId(proposalInfo.Id),
                name,
                new StandardText(proposalInfo.Description),
                new DurationValue(proposalInfo.Duration),
                new Period(proposalInfo.StartDate, proposalInfo.EndDate, (TimeUnit)proposalInfo.DateType),
                proposalInfo.DueDate,
                source,
                proposalInfo.IsLocked,
                (Timescale)proposalInfo.Timescale,
                (FiscalStartMonth)proposalInfo.FiscalStartMonth,
                (FiscalYearDefinition)proposalInfo.FiscalYearDefinition,
                (TimeUnit)proposalInfo.DateType
            );

            repository.Create(proposal);

            return proposal;
        }
    }
}
