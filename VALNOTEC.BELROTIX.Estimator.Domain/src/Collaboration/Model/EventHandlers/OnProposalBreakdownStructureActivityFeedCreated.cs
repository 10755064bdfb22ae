/*
 * Records the creation of a PBS on a proposal as a collaboration activity. The event only holds
 * the PBS, so GetSourceAsync loads the owning proposal through IProposalRepository, resolved from
 * the service provider on each call. GetData then uses that proposal's id to fetch its general
 * info and stores the PBSName from it next to the PBS name. GetCollaborationEvent builds a
 * ProposalActivityPBSCreated event.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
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
    /// The event handler that handles proposal pbs created event 
    /// </summary>
    public sealed class OnProposalBreakdownStructureActivityFeedCreated : ProposalDomainEventHandlerBase<
        ProposalBreakdownStructureActivityFeedCreated, 
        ProposalBreakdownStructureCreatedData>
    {
        /// <summary>
        /// Constructs new <see cref="OnProposalBreakdownStructureActivityFeedCreated"/>
        /// </summary>
        /// <param name="provider">The service provider</param>
        public OnProposalBreakdownStructureActivityFeedCreated(IServiceProvider provider)
            : base(provider)
        {
        }

        /// <inheritdoc />
        protected override async Task<Proposal> GetSourceAsync(ProposalBreakdownStructureActivityFeedCreated @event)
        {
            // The PBS's Proposal value is handed to FindByAsync to load the owning proposal; no
            // cache is passed here.
            return await Provider.GetService<IProposalRepository>().FindByAsync(@event.PBS.Proposal);
        }

        /// <inheritdoc />
        protected override async Task<ProposalBreakdownStructureCreatedData> GetData(Proposal source, ProposalBreakdownStructureActivityFeedCreated @event)
        {
            // GetProposalGeneralInfoAsync comes from the base handler and is keyed by the proposal
            // id, so source must be set when this runs.
            ProposalGeneralInfo proposalGeneralInfo = await GetProposalGeneralInfoAsync(source.Id);
            
            return new ProposalBreakdownStructureCreatedData
            {
                PBS = @event.PBS.Name.Value,
                PBSName = proposalGeneralInfo.PBSName.Value
            };
        }

        /// <inheritdoc />
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // Unlike the proposal-level handlers, the proposal is passed last, after the user name
            // and event info.
            return new ProposalActivityPBSCreated(
                args.Event.PBS,
                args.User.Name,
                args.EventInfo,
                args.Proposal);
        }
    }
}
