/*
 * Domain event for a renamed ProposalBreakdownStructure. It stores the structure and the
 * ElementName it had before.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalBreakdownStructureRenamed : DomainEvent
    {
        public ProposalBreakdownStructureRenamed(ProposalBreakdownStructure pbs, ElementName previous)
        {
            PBS = pbs;
            Previous = previous;
        }
        public ProposalBreakdownStructure PBS { get; private set; }
        /// <summary>
        /// Name is read live from PBS, so it shows the structure's name at read time, not a copy
        /// taken when the event was built.
        /// </summary>
        public ElementName Name => PBS.Name;
        public ElementName Previous { get; private set; }
    }
}
