/*
 * Records a single PBS import on a proposal. It follows the same three steps as the created
 * handler. First it loads the owning proposal from IProposalRepository by the PBS's Proposal
 * value. Then it fetches that proposal's general info for PBSName and builds a
 * ProposalActivityPBSImported event. The batch import handler below uses this same per-PBS event
 * type and data type as its inner event and payload.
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
    /// The event handler that handles proposal pbs imported event
    /// </summary>
    public sealed class OnProposalBreakdownStructureActivityFeedImported : ProposalDomainEventHandlerBase<
        ProposalBreakdownStructureActivityFeedImported, 
        ProposalBreakdownStructureImportedData>
    {
        /// <summary>
        /// Constructs new <see cref="OnProposalBreakdownStructureActivityFeedImported"/>
        /// </summary>
        /// <param name="provider">The service provider</param>
        public OnProposalBreakdownStructureActivityFeedImported(IServiceProvider provider)
            : base(provider)
        {
        }

        /// <inheritdoc />
        protected override async Task<Proposal> GetSourceAsync(ProposalBreakdownStructureActivityFeedImported @event)
        {
            // The repository is resolved from the provider on every call, and FindByAsync is
            // called without a cache argument.
            return await Provider.GetService<IProposalRepository>().FindByAsync(@event.PBS.Proposal);
        }

        /// <inheritdoc />
        protected override async Task<ProposalBreakdownStructureImportedData> GetData(Proposal source, ProposalBreakdownStructureActivityFeedImported @event)
        {
            // source.Id is read here, so the proposal passed in must be set; the general info
            // supplies PBSName.
            ProposalGeneralInfo proposalGeneralInfo = await GetProposalGeneralInfoAsync(source.Id);
            
            // PBS holds the imported PBS's name value, and PBSName holds the value from the
            // proposal's general info.
            return new ProposalBreakdownStructureImportedData
            {
                PBS = @event.PBS.Name.Value,
                PBSName = proposalGeneralInfo.PBSName.Value
            };
        }

        /// <inheritdoc />
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // Same shape as the created and deleted handlers, with the proposal passed last.
            return new ProposalActivityPBSImported(
                args.Event.PBS,
                args.User.Name,
                args.EventInfo,
                args.Proposal);
        }
    }
}
