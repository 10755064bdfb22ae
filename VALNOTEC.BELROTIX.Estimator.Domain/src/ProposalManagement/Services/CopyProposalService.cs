/*
 * Builds the domain events that describe copying one proposal into another from a set of copy
 * results. The public method checks its inputs and returns an empty array when there are no
 * results. Otherwise the private builder emits events in a fixed order: an optional
 * activity-feed-copied event, then the events from CopyProposalBreakdownStructureService, and
 * finally one ProposalCopied event. The injected service provider is only passed on to the
 * breakdown structure service.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using System.Collections.Generic;
using System.Linq;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public class CopyProposalService : ICopyProposalService
    {
        /// <summary>
        /// Kept only so that a CopyProposalBreakdownStructureService can be built on each call that
        /// has results.
        /// </summary>
        private readonly IServiceProvider provider;

        public CopyProposalService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        /// <summary>
        /// The user is read only when a ProposalActivityFeed result is present. An empty results
        /// sequence returns an empty array, so no ProposalCopied event is raised in that case.
        /// </summary>
        public DomainEvent[] GenerateCopyDomainEvents(User user, Proposal sourceProposal, Proposal targetProposal, IEnumerable<CopyResult> results)
        {
            if (sourceProposal == null)
            {
                throw new ArgumentNullException(nameof(sourceProposal));
            }
            else if (targetProposal == null)
            {
                throw new ArgumentNullException(nameof(targetProposal));
            }
            else if (results == null)
            {
                throw new ArgumentNullException(nameof(results));
            }

            return results.Count() == 0 ? Array.Empty<DomainEvent>() : InternalGenerateCopyDomainEvents(user, sourceProposal, targetProposal, results);
        }

        private DomainEvent[] InternalGenerateCopyDomainEvents(User user, Proposal sourceProposal, Proposal targetProposal, IEnumerable<CopyResult> results)
        {            
            // A new breakdown structure service is built on every call, from the same provider.
            var createBreakdownStructureService = new CopyProposalBreakdownStructureService(provider);
            var list = new List<DomainEvent>();
            
            if (TryGetProposalActivityFeedCopiedDomainEvent(user, sourceProposal, targetProposal, results, out var activityFeedCopied))
            {
                list.Add(activityFeedCopied);
            }

            list.AddRange(createBreakdownStructureService.GenerateCopyDomainEvents(user, sourceProposal, targetProposal, results));            
            // ProposalCopied goes last, after the feed event and the breakdown structure events.
            list.Add(GetProposalCopiedDomainEvent(sourceProposal, targetProposal));
            
            return list.ToArray(); 
        }

        private bool TryGetProposalActivityFeedCopiedDomainEvent(User user, Proposal sourceProposal, Proposal targetProposal, IEnumerable<CopyResult> results, out ProposalActivityFeedCopied @event)
        {
            @event = null;
            // SingleOrDefault throws InvalidOperationException if more than one result has the
            // ProposalActivityFeed type. If none has it, no feed event is produced.
            var result = results.SingleOrDefault(r => r.ResultType == CopyResultType.ProposalActivityFeed);

            if (result == null)
            {
                return false;
            }
            
            // The copied feed uses the result's NewId as its identifier and starts with the
            // copying user as its only follower.
            var activityFeed = ProposalActivityFeed.Factory.CopyFrom(result.NewId, sourceProposal, targetProposal, new Follower[] { new Follower(user.Id, user.Name) });
            @event = new ProposalActivityFeedCopied(activityFeed, sourceProposal, targetProposal);
            
            return true;
        }

        private ProposalCopied GetProposalCopiedDomainEvent(Proposal sourceProposal, Proposal targetProposal)
        {
            return new ProposalCopied(sourceProposal, targetProposal);
        }        
    }
}
