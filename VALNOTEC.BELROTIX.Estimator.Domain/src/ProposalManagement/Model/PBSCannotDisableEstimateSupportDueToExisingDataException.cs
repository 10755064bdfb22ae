/*
 * Exception for turning off estimate support on a PBS that still has estimates; it passes null to
 * its base and supplies fixed message text through GetMessage.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class PBSCannotDisableEstimateSupportDueToExisingDataException : EstimatorException
    {
        public PBSCannotDisableEstimateSupportDueToExisingDataException() : base(null)
        {
        }

        protected override string GetMessage() => $"Unable to perform that action while the PBS has estimates.";
    }
}
