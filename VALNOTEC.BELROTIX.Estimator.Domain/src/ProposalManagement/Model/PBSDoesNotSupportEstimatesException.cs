/*
 * Exception for a PBS element that does not allow estimates; it passes null to its base and
 * returns fixed message text.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class PBSDoesNotSupportEstimatesException : EstimatorException
    {
        public PBSDoesNotSupportEstimatesException() : base(null)
        {
        }

        protected override string GetMessage() => "PBS Element does not allow estimates.";
    }
}
