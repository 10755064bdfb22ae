/*
 * Exception with a fixed message asking the user to choose a valid restore file.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Exceptions
{
    public sealed class EstimatorRestoreException : EstimatorException
    {
        public EstimatorRestoreException() : base("Select a valid file to restore and try again.") { }
    }
}
