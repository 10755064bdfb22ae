/*
 * Turns a completed full proposal import into a collaboration activity for the imported proposal.
 * The handler fills in three overrides of ProposalDomainEventHandlerBase. GetSourceAsync names the
 * proposal the activity belongs to. GetData builds the payload of proposal names and the report
 * id, and GetCollaborationEvent builds a ProposalActivityImportCompleted event. Every value comes
 * from the event itself, so no repository or cache is consulted.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    /// <summary>
    /// The event handler that handles full proposal import completion event
    /// </summary>
    public sealed class OnFullProposalImportCompleted : ProposalDomainEventHandlerBase<FullProposalImportCompleted, FullProposalImportCompletedData>
    {
        /// <summary>
        /// Constructs new <see cref="OnFullProposalImportCompleted"/>
        /// </summary>
        /// <param name="provider">The service provider</param>
        public OnFullProposalImportCompleted(IServiceProvider provider)
            : base(provider)
        {
        }

        /// <inheritdoc />
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // The whole report object is passed here, while GetData keeps only its id value; the
            // proposal and user name come from the prepared args rather than from the event.
            return new ProposalActivityImportCompleted(
                args.Proposal, 
                args.Event.Report,
                args.User.Name, 
                args.EventInfo);
        }

        /// <inheritdoc />
        protected override Task<FullProposalImportCompletedData> GetData(Proposal source, FullProposalImportCompleted @event)
        {
            // Proposal is read through its Name object (Name.Name, Name.Version), while
            // FromProposal exposes Name and Version directly, so the two blocks are not
            // interchangeable.
            return Task.FromResult(new FullProposalImportCompletedData
            {
                Proposal = new ProposalNameData
                {
                    Name = @event.Proposal.Name.Name,
                    Version = @event.Proposal.Name.Version
                },
                FromProposal = new ProposalNameData
                {
                    Name = @event.FromProposal.Name,
                    Version = @event.FromProposal.Version
                },
                Report = @event.Report.Id.Value
            });
        }

        /// <inheritdoc />
        protected override Task<Proposal> GetSourceAsync(FullProposalImportCompleted @event)
        {
            // No lookup is needed because the event already carries the target proposal; a
            // completed task is returned.
            return Task.FromResult(@event.Proposal);
        }
    }
}
