/*
 * Turns imported PBSs into collaboration activities. It derives from the batch base with the outer
 * ProposalBreakdownStructureActivityFeedsImported event and the per-PBS
 * ProposalBreakdownStructureActivityFeedImported event, the same per-PBS event the single import
 * handler takes. The repository is resolved once in the constructor, and proposals are loaded with
 * the handler's ProposalCache. The cache properties call GetService on each access. GetData and
 * GetCollaborationEvent build the same payload and ProposalActivityPBSImported event as the single
 * import handler.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    /// <summary>
    /// Event handler that handles <see cref="ProposalBreakdownStructureActivityFeedsImported"/> event
    /// </summary>
    public sealed class OnProposalBreakdownStructureActivityFeedsImported : ProposalBatchDomainEventHandlerBase<
        ProposalBreakdownStructureActivityFeedsImported, 
        ProposalBreakdownStructureActivityFeedImported, 
        ProposalBreakdownStructureImportedData>
    {
        /// <summary>
        /// Set once in the constructor and reused for every lookup, unlike the single import
        /// handler, which resolves the repository on each call.
        /// </summary>
        private IProposalRepository proposalRepository;

        /// <summary>
        /// Constructs new <see cref="OnProposalBreakdownStructureActivityFeedsImported"/>
        /// </summary>
        /// <param name="provider">The service provider</param>
        public OnProposalBreakdownStructureActivityFeedsImported(IServiceProvider provider) 
            : base(provider)
        {
            // Provider can be used here because the base(provider) constructor runs before this
            // body.
            proposalRepository = Provider.GetService<IProposalRepository>();
        }

        /// <inheritdoc />
        protected override async Task<Proposal> GetSourceAsync(ProposalBreakdownStructureActivityFeedImported innerEvent)
        {
            // The ProposalCache property is read on each call and passed to FindByAsync along with
            // the PBS's Proposal value.
            return await proposalRepository.FindByAsync(innerEvent.PBS.Proposal, ProposalCache);
        }
        
        /// <inheritdoc />
        protected override async Task<ProposalBreakdownStructureImportedData> GetData(Proposal source, ProposalBreakdownStructureActivityFeedImported innerEvent)
        {
            // The general info is keyed by the proposal id, so source must be set; it supplies
            // PBSName.
            ProposalGeneralInfo proposalGeneralInfo = await GetProposalGeneralInfoAsync(source.Id);
            // Same fields as the single import handler's payload: the PBS name value and the
            // proposal's PBSName.
            return new ProposalBreakdownStructureImportedData
            {
                PBS = innerEvent.PBS.Name.Value,
                PBSName = proposalGeneralInfo.PBSName.Value
            };
        }

        /// <inheritdoc />
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // Same argument order as the other PBS handlers: PBS, user name, event info, then
            // proposal.
            return new ProposalActivityPBSImported(
                args.Event.PBS,
                args.User.Name,
                args.EventInfo,
                args.Proposal);
        }

        /// <inheritdoc />
        protected override IProposalCache ProposalCache => Provider.GetService<IProposalCache>();

        /// <inheritdoc />
        protected override IProposalGeneralInfoCache ProposalGeneralInfoCache => Provider.GetService<IProposalGeneralInfoCache>();

        /// <inheritdoc />
        protected override IProposalActivityFeedCache ProposalActivityFeedCache => Provider.GetService<IProposalActivityFeedCache>();

        /// <inheritdoc />
        protected override IUserCache UserCache => Provider.GetService<IUserCache>();
    }
}
