/*
 * Exception raised when the caller's role lacks permission for a feature; it carries a fixed
 * message.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions
{
    public sealed class EstimatorActivityForbiddenException : EstimatorException
    {
        public EstimatorActivityForbiddenException() : base("Sorry, your role needs permission to use that feature.") { } 
    }
}
