/*
 * Records the completion of a proposal import as a proposal activity. The proposal is taken
 * directly from the completion event, so no lookup is awaited. The stored payload keeps the
 * proposal name and version together with the import report's raw id. The collaboration event
 * carries the whole report, the proposal from the arguments, the acting user's name and the event
 * info.
 */
using System.Threading.Tasks;
using Task = System.Threading.Tasks.Task;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Common;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.Data;
using VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.Import.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Collaboration.Model.EventHandlers
{
    /// <summary>
    /// Proposal import complete domain event handler
    /// </summary>
    public sealed class OnProposalImportCompleted : ProposalDomainEventHandlerBase<ProposalImportCompleted, ProposalImportCompletedData>, IDomainEventHandler<ProposalImportCompleted>
    {
        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}(IServiceProvider)" />
        public OnProposalImportCompleted(global::System.IServiceProvider provider) : base(provider) { }

        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}.GetCollaborationEvent" />
        protected override CollaborationEvent GetCollaborationEvent(CollaborationEventArgs args)
        {
            // Passes args.Proposal and the full report; only the payload reduces the report to its
            // id.
            return new ProposalActivityImportCompleted(args.Proposal, args.Event.Report, args.User.Name, args.EventInfo);
        }

        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}.GetData" />
        protected override Task<ProposalImportCompletedData> GetData(Proposal source, ProposalImportCompleted @event)
        {
            // The source parameter is not used. Name, version and report id all come from the
            // event, and the report is kept only by its id value.
            return Task.FromResult(new ProposalImportCompletedData
            {
                Proposal = new ProposalNameData {Name = @event.Proposal.Name.Name, Version = @event.Proposal.Name.Version},
                Report = @event.Report.Id.Value
            });
        }

        /// <see cref="ProposalDomainEventHandlerBase{TEvent,TData}.GetSourceAsync{TEvent}" />
        protected override Task<Proposal> GetSourceAsync(ProposalImportCompleted @event) { return Task.FromResult(@event.Proposal); }
    }
}
