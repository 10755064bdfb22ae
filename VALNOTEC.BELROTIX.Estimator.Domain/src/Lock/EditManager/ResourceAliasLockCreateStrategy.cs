/*
 * Supplies two lock strategies for resource aliases. The create strategy finds locks on the
 * alias's owning breakdown structure and allows the action only when no lock exists there. The
 * edit strategy keeps the standard aggregate behaviour but searches alias locks.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Lock;
using VALNOTEC.BELROTIX.Estimator.Domain.Lock.Model;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.Lock.EditManager
{
    public sealed class ResourceAliasLockCreateStrategy :
        LockEditStrategy<ResourceAlias>
    {
        public ResourceAliasLockCreateStrategy(IServiceProvider provider) : base(provider)
        {
        }

        protected override LockAggregateType GetLockSearchType()
        {
            return LockAggregateType.PBS;
        }

        protected override EntityId[] GetLockSearchParameters(params ResourceAlias[] aggregates)
        {
            // Each alias is mapped to its owning PBS id, so the lookup runs against the parent
            // structure rather than the alias, which is not yet locked when it is being created.
            return aggregates.Select(a => a.ProposalBreakdownStructure).ToArray();
        }
        
        protected override EntityId GetLockInfoFor(ResourceAlias aggregate)
        {
            return aggregate.ProposalBreakdownStructure;
        }
        
        protected override bool CanEditEntityCore(ResourceAlias aggregate, ILockInfo @lock)
        {
            // Any lock found blocks creation, whoever holds it, because the holder is never
            // compared with anyone.
            return @lock == null;
        }        
    }

    public sealed class ResourceAliasLockEditStrategy :
        StandardAggregateLockEditStrategy<ResourceAlias>
    {
        public ResourceAliasLockEditStrategy(IServiceProvider provider) : base(provider)
        {
        }

        protected override LockAggregateType GetLockSearchType()
        {
            // Unlike the create strategy, which searches PBS locks, editing an existing alias
            // looks for locks of the Alias type.
            return LockAggregateType.Alias;
        }
    }
}
