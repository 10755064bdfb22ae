/*
 * Reads back recorded domain logs, either all of them or only one log type.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Logger
{
    public interface IDomainLogInfo
    {
        IDomainLog[] GetLogs();

        bool HasLog<TLog>() where TLog: IDomainLog;

        TLog[] GetLogs<TLog>() where TLog: IDomainLog;
    }
}
