/*
 * Clears the rate band of a travel item as a whole by assigning RateBandInfo.Empty. No lookup is
 * made, so Remove runs synchronously and fails only on a null travel.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public sealed class RemoveTravelRateBandService : IRemoveTravelRateBandService
    {
#pragma warning disable IDE0052 // Remove unread private members
        private readonly IServiceProvider provider;
#pragma warning restore IDE0052 // Remove unread private members

        public RemoveTravelRateBandService(IServiceProvider provider)
        {
            this.provider = provider ?? throw new System.ArgumentNullException(nameof(provider));
        }
  
        public void Remove(Model.Travel travel)
        {
            if (travel == null)
            {
                throw new System.ArgumentNullException(nameof(travel));
            }

            // Acts on the travel item itself, not on one of its expenses, since no expense id is
            // given.
            travel.AssignRateBand(Model.RateBandInfo.Empty);
        }
    }
}
