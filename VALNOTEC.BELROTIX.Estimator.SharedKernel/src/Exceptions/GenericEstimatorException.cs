/*
 * Exception whose message is whatever text the caller passes.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions
{
    public sealed class GenericEstimatorException : EstimatorException
    {
        public GenericEstimatorException(string message) : base(message) { }
    }
}
