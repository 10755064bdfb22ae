/*
 * Specializes the shared entity-mismatch exception for proposals by forwarding both ids to the
 * base and supplying fixed message text.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class ProposalMismatchException : EntityMismatchException
    {
        public ProposalMismatchException(EntityId expected, EntityId recevied)
            : base(expected, recevied) { }
        /// <summary>
        /// The returned text leaves out both ids.
        /// </summary>
        protected override string GetMessage()
        {
            return "Proposal Mismatch";
        }
    }
}
