/*
 * Synchronously turns a target ProposalTemplate and the CreateResult sequence that
 * IProposalTemplateRepository.CreateFromProposal yields into a DomainEvent array.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Create;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Template.Services
{
    public interface ICreateTemplateFromProposalService
    {
        DomainEvent[] GenerateCreationDomainEvents(ProposalTemplate targetTemplate,
            IEnumerable<CreateResult> results);
    }
}
