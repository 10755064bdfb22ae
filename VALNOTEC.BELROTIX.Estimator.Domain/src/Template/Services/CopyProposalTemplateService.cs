/*
 * Builds the domain events for copying one proposal template to another. GenerateCopyDomainEvents
 * checks its inputs and returns a single ProposalTemplateCopied event when the copy produced any
 * results, or an empty array when it produced none. It does not change either template.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Template.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Template.Services
{
    public sealed class CopyProposalTemplateService
        : ICopyProposalTemplateService
    {
        private readonly System.IServiceProvider provider;

        public CopyProposalTemplateService(System.IServiceProvider provider)
        {
            this.provider = provider ?? throw new System.ArgumentNullException(nameof(provider));
        }

        public DomainEvent[] GenerateCopyDomainEvents(User user, ProposalTemplate sourceProposal, ProposalTemplate targetProposal, IEnumerable<CopyTemplateResult> results)
        {
            if (sourceProposal == null)
            {
                throw new System.ArgumentNullException(nameof(sourceProposal));
            }
            if (targetProposal == null)
            {
                throw new System.ArgumentNullException(nameof(targetProposal));
            }
            if (results == null)
            {
                throw new System.ArgumentNullException(nameof(results));
            }

            // Ignore if originally empty
            if (results.Count() == 0)
            {
                // Returns an empty array rather than null, so the result can be looped over
                // without a null check.
                return System.Array.Empty<DomainEvent>();
            }

            // The number of results does not change the output. For example, three results still
            // yield one event in a one-element array.
            List<DomainEvent> events = new List<DomainEvent>
            {
                GetProposalCopiedDomainEvent(sourceProposal, targetProposal)
            };

            return events.ToArray();
        }

        private ProposalTemplateCopied GetProposalCopiedDomainEvent(ProposalTemplate sourceProposal, ProposalTemplate targetProposal)
        {
            return new ProposalTemplateCopied(sourceProposal, targetProposal);
        }
    }
}
