/*
 * Turns copied PBSs into collaboration activities. It derives from the batch base with the outer
 * ProposalBreakdownStructureActivityFeedsCopied event and the per-PBS
 * ProposalBreakdownStructureActivityFeedCopied event, and every override works on the per-PBS
 * event. The repository is resolved once in the constructor, and proposals are loaded with the
 * handler's ProposalCache. The four cache properties call GetService on each access, so whether
 * they share one instance depends on how the provider registers them. GetData stores the original
 * and new PBS names together with the proposal's PBSName.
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
    /// Event handler that handles <see cref="ProposalBreakdownStructureActivityFeedsCopied"/> event
    /// </summary>
    public sealed class OnProposalBreakdownStructureActivityFeedsCopied : ProposalBatchDomainEventHandlerBase<
        ProposalBreakdownStructureActivityFeedsCopied, 
        ProposalBreakdownStructureActivityFeedCopied, 
        ProposalBreakdownStructureCopiedData>
    {
        /// <summary>
        /// Set once in the constructor and reused for every lookup, unlike the single-PBS handlers,
        /// which resolve the repository on each call.
        /// </summary>
        private IProposalRepository proposalRepository;

        /// <summary>
        /// Constructs new <see cref="OnProposalBreakdownStructureActivityFeedsCopied"/>
        /// </summary>
        /// <param name="provider">The service provider</param>
        public OnProposalBreakdownStructureActivityFeedsCopied(IServiceProvider provider) 
            : base(provider)
        {
            // Provider can be used here because the base(provider) constructor runs before this
            // body.
            proposalRepository = Provider.GetService<IProposalRepository>();
        }

        /// <inheritdoc />
        protected override async Task<Proposal> GetSourceAsync(ProposalBreakdownStructureActivityFeedCopied innerEvent)
        {
            // The ProposalCache property is read on each call and handed to FindByAsync together
            // with the PBS's Proposal value.
            return await proposalRepository.FindByAsync(innerEvent.PBS.Proposal, ProposalCache);
        }
        
        /// <inheritdoc />
        protected override async Task<ProposalBreakdownStructureCopiedData> GetData(Proposal source, ProposalBreakdownStructureActivityFeedCopied innerEvent)
        {
            // The general info is keyed by the proposal id, so source must be set; it supplies
            // PBSName.
            ProposalGeneralInfo proposalGeneralInfo = await GetProposalGeneralInfoAsync(source.Id);
            // FromPBS and PBS are both stored as name values, so the payload records the copy's
            // origin and target.
            return new ProposalBreakdownStructureCopiedData
            {
                FromPBS = innerEvent.FromPBS.Name.Value,
                PBS = innerEvent.PBS.Name.Value,
                PBSName = proposalGeneralInfo.PBSName.Value
            };
        }

        /// <inheritdoc />
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // FromPBS precedes PBS; swapping them would reverse the recorded copy direction.
            return new ProposalActivityPBSCopied(
                args.Event.FromPBS,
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
