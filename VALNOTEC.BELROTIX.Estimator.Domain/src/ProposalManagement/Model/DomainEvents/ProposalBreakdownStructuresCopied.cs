/*
 * Domain event for a copy of proposal breakdown structures. It lists the CopyResult values
 * together with the proposal EntityId.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Copy;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents
{
    public sealed class ProposalBreakdownStructuresCopied : DomainEvent
    {
        public ProposalBreakdownStructuresCopied(IEnumerable<CopyResult> copiedResults, EntityId proposal)
        {
            CopiedResults = copiedResults;
            Proposal = proposal;
        }
        /// <summary>
        /// The sequence is stored as passed and is not materialized, so a lazy query would run
        /// again on every enumeration.
        /// </summary>
        public IEnumerable<CopyResult> CopiedResults { get; private set; }
        public EntityId Proposal { get; private set; }
    }
}
