/*
 * Batch domain event for a set of ProposalBreakdownStructureImported events, each for one imported
 * structure.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalBreakdownStructuresImported : BatchDomainEvent
    {
        public ProposalBreakdownStructuresImported(IEnumerable<ProposalBreakdownStructureImported> innerEvents)
            : base(innerEvents)
        { }
        /// <summary>
        /// This hides the base InnerEvents with a typed view. The cast throws InvalidCastException
        /// if the base value is not that sequence type.
        /// </summary>
        public new IEnumerable<ProposalBreakdownStructureImported> InnerEvents =>
            (IEnumerable<ProposalBreakdownStructureImported>) base.InnerEvents;
    }
}
