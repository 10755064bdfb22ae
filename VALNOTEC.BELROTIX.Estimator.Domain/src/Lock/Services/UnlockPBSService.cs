/*
 * Removes the PBS lock of a single proposal breakdown structure, if there is one, and returns the
 * event recorder the caller should use.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Events;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Threading.Tasks;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.Services
{
    public sealed class UnlockPBSService : IUnlockPBSService
    {
        private readonly IServiceProvider provider;

        public UnlockPBSService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new ArgumentNullException(nameof(provider));
        }

        public async Task<IDomainEventRecorder> UnlockAsync(ProposalBreakdownStructure pbs)
        {
            var repository = provider.GetService<ILockRepository>();
            // The lock is looked up with the PBS id as root and the PBS aggregate type.
            var @lock = await repository.FindByRootAsync(pbs.Id, LockAggregateType.PBS);

            if (@lock == null)
            {
                // No lock means nothing to delete; the shared empty recorder is returned so the
                // result is never null.
                return EmptyEventRecorder.Instance;
            }

            // The delete goes through EntityLock.DeleteAsync, with the repository delete as the
            // callback.
            await EntityLock.DeleteAsync(@lock, async l =>
            {
                await repository.DeleteAsync(l);
            });

            // The deleted lock itself is returned as the recorder.
            return @lock;
        }
    }
}
