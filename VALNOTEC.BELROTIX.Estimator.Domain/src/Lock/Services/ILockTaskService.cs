/*
 * Declares locking of one proposal Task. The name is qualified because System.Threading.Tasks is
 * also imported and has its own Task type.
 */
using System.Threading.Tasks;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services
{
    public interface ILockTaskService
    {
        Task<IDomainEventRecorder> LockAsync(ProposalManagement.Model.Task task);
    }
}
