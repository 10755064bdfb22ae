/*
 * Groups the breakdown structure, task and alias of a resource estimate with its equivalent-heads
 * flag. The constructor rejects null references.
 */
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class ResourceEstimateAggregateInfo
    {
        public ResourceEstimateAggregateInfo(
            ProposalBreakdownStructure pbs,
            Task task,
            ResourceAlias alias,
            bool isEquivalentHeads)
        {
            PBS = pbs ?? throw new ArgumentNullException(nameof(pbs));

            Task = task ?? throw new ArgumentNullException(nameof(task));

            Alias = alias ?? throw new ArgumentNullException(nameof(alias));

            IsEquivalentHeads = isEquivalentHeads;
        }

        /// <summary>
        /// Unlike the other properties, PBS has a public setter, so it can be replaced later
        /// without the constructor's null check.
        /// </summary>
        public ProposalBreakdownStructure PBS { get; set; }

        public Task Task { get; private set; }

        public ResourceAlias Alias { get; private set; }

        public bool IsEquivalentHeads { get; private set; }
    }
}
