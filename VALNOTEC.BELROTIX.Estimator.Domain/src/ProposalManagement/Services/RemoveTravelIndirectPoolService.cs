/*
 * Clears the indirect pool of a travel item as a whole by assigning IndirectPoolInfo.Empty. Unlike
 * the per-expense services, it makes no library lookup, so Remove runs synchronously and only
 * rejects a null travel.
 */
using System;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class RemoveTravelIndirectPoolService : IRemoveTravelIndirectPoolService
    {
#pragma warning disable IDE0052 // Remove unread private members
        private readonly IServiceProvider provider;
#pragma warning restore IDE0052 // Remove unread private members

        public RemoveTravelIndirectPoolService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new System.ArgumentNullException(nameof(provider));
        }
  
        public void Remove(Model.Travel travel)
        {
            if (travel == null)
            {
                throw new System.ArgumentNullException(nameof(travel));
            }

            // This overload takes no expense id, so it acts on the travel item itself rather than
            // on one expense.
            travel.AssignIndirectPool(Model.IndirectPoolInfo.Empty);
        }
    }
}
