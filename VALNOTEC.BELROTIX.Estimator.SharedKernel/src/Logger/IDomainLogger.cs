/*
 * Accepts one domain log entry at a time for recording.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Logger
{
    public interface IDomainLogger
    {
        void Log(IDomainLog log);
    }
}
