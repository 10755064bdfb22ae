/*
 * Records PBS deletions as collaboration activities. It derives from the batch base, whose type
 * arguments are the outer MultiplePBSActivityFeedDeleted event, the per-PBS
 * ProposalBreakdownStructureActivityFeedDeleted event and the data type. The overrides here take
 * the per-PBS event. For such an event, the owning proposal is loaded from the repository and its
 * general info is fetched for PBSName. A ProposalActivityPBSDeleted event is then built.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    /// <summary>
    /// The event handler that handles proposal pbs deleted event
    /// </summary>
    public sealed class OnProposalBreakdownStructureActivityFeedDeleted : ProposalBatchDomainEventHandlerBase<
        MultiplePBSActivityFeedDeleted, 
        ProposalBreakdownStructureActivityFeedDeleted, 
        ProposalBreakdownStructureDeletedData>
    {
        /// <summary>
        /// Constructs new <see cref="OnProposalBreakdownStructureActivityFeedDeleted"/>
        /// </summary>
        /// <param name="provider">The service provider</param>
        public OnProposalBreakdownStructureActivityFeedDeleted(IServiceProvider provider) 
            : base(provider)
        {
        }

        /// <inheritdoc />
        protected override async Task<Proposal> GetSourceAsync(ProposalBreakdownStructureActivityFeedDeleted @event)
        {
            // Unlike the batch copy and import handlers, this one resolves the repository on each
            // call and passes no proposal cache.
            return await Provider.GetService<IProposalRepository>().FindByAsync(@event.PBS.Proposal);
        }
        
        /// <inheritdoc />
        protected override async Task<ProposalBreakdownStructureDeletedData> GetData(Proposal source, ProposalBreakdownStructureActivityFeedDeleted innerEvent)
        {
            // PBSName comes from the proposal's general info, not from the deleted PBS, so it is
            // looked up through source.Id.
            ProposalGeneralInfo proposalGeneralInfo = await GetProposalGeneralInfoAsync(source.Id);

            return new ProposalBreakdownStructureDeletedData
            {
                PBS = innerEvent.PBS.Name.Value,
                PBSName = proposalGeneralInfo.PBSName.Value
            };
        }

        /// <inheritdoc />
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // Argument order matches the created and imported handlers: PBS, user name, event
            // info, then proposal.
            return new ProposalActivityPBSDeleted(
                args.Event.PBS,
                args.User.Name,
                args.EventInfo,
                args.Proposal);
        }
    }
}
