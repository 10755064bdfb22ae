/*
 * Maps a synchronization type to the strategy object that carries it out, and passes the same
 * service provider to each strategy.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Services
{
    public static class SyncDataStrategies
    {
        #region Public Methods

        public static ISyncDataStrategy Create(SyncDataStrategyType type,
                                               IServiceProvider provider)
        {
            switch (type)
            {
                case SyncDataStrategyType.All: return new SyncAllDataStrategy(provider);
                case SyncDataStrategyType.DRT: return new SyncDRTStrategy(provider);
                case SyncDataStrategyType.TRT: return new SyncTRTStrategy(provider);
                // Any type without a case here, including undefined enum values, throws
                // InvalidOperationException rather than returning null.
                default: throw new InvalidOperationException("Invalid syncronization type option.");
            }
        }

        #endregion
    }
}
