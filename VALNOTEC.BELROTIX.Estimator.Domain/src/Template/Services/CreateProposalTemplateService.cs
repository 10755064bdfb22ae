/*
 * Creates a new proposal template after checking that its name is not already used. The repository
 * is asked whether the name exists, and a taken name throws DuplicatedProposalTemplateException.
 * Otherwise the factory builds a template with a fresh id and records its creation event.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Template.Services
{
    public class CreateProposalTemplateService
        : ICreateProposalTemplateService
    {
        private readonly IServiceProvider provider;

        public CreateProposalTemplateService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<ProposalTemplate> CreateAsync(TemplateName name, StandardText description)
        {
            if (name == null)
            {
                throw new ArgumentNullException(nameof(name));
            }

            IProposalTemplateRepository templateRepository = provider.GetService<IProposalTemplateRepository>();

            if (await templateRepository.ExistsAsync(name))
            {
                throw new DuplicatedProposalTemplateException(name);
            }

            // Only builds the template; this method makes no repository write.
            return ProposalTemplate.Factory.Create(EntityId.NextId(), name, description);
        }
    }
}
