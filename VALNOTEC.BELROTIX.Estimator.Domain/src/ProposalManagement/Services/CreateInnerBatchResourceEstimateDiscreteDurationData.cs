/*
 * Holds one row of a discrete-duration batch. Its task and alias are names that the batch service
 * resolves, and its spreads are positions checked against the task duration.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Results;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class CreateInnerBatchResourceEstimateDiscreteDurationData
    {
        /// <summary>
        /// Every value is set here once; the private setters keep the row unchanged afterwards.
        /// </summary>
        public CreateInnerBatchResourceEstimateDiscreteDurationData(EntityId id, StandardName task, StandardName alias, SpreadValue[] spreads, bool isEquivalentHeads, double? fee)
        {
            Id = id;
            Task = task;
            Alias = alias;
            Spreads = spreads;
            IsEquivalentHeads = isEquivalentHeads;
            Fee = fee;
        }

        public EntityId Id { get; private set; }
        public StandardName Task { get; private set; }
        public StandardName Alias { get; private set; }
        public SpreadValue[] Spreads { get; private set; }
        /// <summary>
        /// The service keeps this flag only when the alias's input type is "Hours".
        /// </summary>
        public bool IsEquivalentHeads { get; private set; }
        /// <summary>
        /// Passed to the created estimate's Update; a null fee is forwarded as it is.
        /// </summary>
        public double? Fee { get; private set; }
    }
}
