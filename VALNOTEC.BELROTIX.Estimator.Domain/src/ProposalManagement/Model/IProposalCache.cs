/*
 * Keyed cache contract holding Proposal values by EntityId, with the same shape as the PBS cache:
 * add, bulk add, clear, an existence check, predicate search, a values view and an indexer.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IProposalCache
    {
        int Count { get; }

        void Clear();

        void Add(EntityId id, Proposal info);

        void AddRange(IEnumerable<KeyValuePair<EntityId, Proposal>> collection);

        bool Exists(EntityId id);

        bool Any(System.Func<KeyValuePair<EntityId, Proposal>, bool> predicate);

        Proposal Find(System.Func<KeyValuePair<EntityId, Proposal>, bool> predicate);

        IEnumerable<Proposal> Elements { get; }

        Proposal this[EntityId id] { get; }
    }
}
