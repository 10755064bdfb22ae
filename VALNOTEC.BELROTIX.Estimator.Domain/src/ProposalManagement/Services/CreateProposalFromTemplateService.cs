/*
 * Turns the outcome of creating a proposal from a template into domain events. The public method
 * validates its inputs, returns an empty array when there are no results, and otherwise delegates
 * to a private builder that wraps the target proposal in a single creation event.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Create;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using System.Collections.Generic;
using System.Linq;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateProposalFromTemplateService : ICreateProposalFromTemplateService
    {
        private readonly IServiceProvider provider;

        public CreateProposalFromTemplateService(IServiceProvider provider)
        {
            // Construction fails immediately with ArgumentNullException when no provider is
            // passed.
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// A null proposal or null results throws ArgumentNullException. Count() walks a sequence
        /// that is not a collection in full, so a lazily built results sequence is enumerated here.
        /// </summary>
        public DomainEvent[] GenerateCreationDomainEvents(Proposal targetProposal, IEnumerable<CreateResult> results)
        {
            if (targetProposal == null)
            {
                throw new ArgumentNullException(nameof(targetProposal));
            }
            else if (results == null)
            {
                throw new ArgumentNullException(nameof(results));
            }

            // Results are only checked for being non-empty; their contents never shape the single
            // event produced.
            return results.Count() == 0 ? Array.Empty<DomainEvent>() : InternalGenerateCreationDomainEvents(targetProposal, results);
        }

        /// <summary>
        /// Only ProposalCreated is raised, whatever the results hold.
        /// </summary>
        private DomainEvent[] InternalGenerateCreationDomainEvents(Proposal targetProposal, IEnumerable<CreateResult> results)
        {
            // Callers receive an array of exactly one event whenever results are non-empty.
            var list = new List<DomainEvent>();            
            list.Add(GetProposalCreatedDomainEvent(targetProposal));
            return list.ToArray();
        }

        private ProposalCreated GetProposalCreatedDomainEvent(Proposal targetProposal)
        {
            // fromTemplate is always true for proposals made by this service.
            return new ProposalCreated(targetProposal, fromTemplate: true);
        }
    }
}
