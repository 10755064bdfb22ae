/*
 * Exception derived from EstimatorException that always carries the fixed message "Only Rental Car
 * can have weekly values."
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class OnlyRentalCarCanHaveWeeklyValuesException : EstimatorException
    {

        public OnlyRentalCarCanHaveWeeklyValuesException()
            : base("Only Rental Car can have weekly values.")
        {
        }
    }

}
