/*
 * Builds the domain events for a template created from a proposal. When the creation produced at
 * least one result, it returns one ProposalTemplateCreated event with FromProposal set to true.
 * With no results it returns an empty array, and null arguments throw ArgumentNullException.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Create;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Template.Services
{
    public sealed class CreateTemplateFromProposalService
        : ICreateTemplateFromProposalService
    {
        public CreateTemplateFromProposalService() { }

        public DomainEvent[] GenerateCreationDomainEvents(ProposalTemplate targetTemplate, IEnumerable<CreateResult> results)
        {
            if (targetTemplate == null)
            {
                throw new ArgumentNullException(nameof(targetTemplate));
            }

            if (results == null)
            {
                throw new ArgumentNullException(nameof(results));
            }

            // Ignore if originally empty
            if (results.Count() == 0)
            {
                return Array.Empty<DomainEvent>();
            }

            // However many results there are, only one event is returned, for the target template.
            List<DomainEvent> events = new List<DomainEvent>
            {
                GetProposalCreatedDomainEvent(targetTemplate)
            };

            return events.ToArray();
        }

        private ProposalTemplateCreated GetProposalCreatedDomainEvent(ProposalTemplate targetTemplate)
        {
            return new ProposalTemplateCreated(targetTemplate, true);
        }
    }
}
