/*
 * Domain event for a copied ProposalBreakdownStructure. It pairs the Source structure with the
 * Target structure, and both references are stored unchecked.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    /// <summary>
    /// The Obsolete mark makes any code that still references this type raise a build warning.
    /// </summary>
    [Obsolete]
    public sealed class ProposalBreakdownStructureCopied : DomainEvent
    {
        public ProposalBreakdownStructureCopied(ProposalBreakdownStructure source, ProposalBreakdownStructure target)
        {
            Source = source;
            Target = target;
        }
        public ProposalBreakdownStructure Source { get; private set; }
        public ProposalBreakdownStructure Target { get; private set; }
    }
}
