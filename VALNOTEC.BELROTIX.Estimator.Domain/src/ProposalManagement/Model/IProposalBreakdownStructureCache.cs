/*
 * In-memory map contract from EntityId to ProposalBreakdownStructure. It offers single and bulk
 * add, clear, an existence check, predicate queries over key-value pairs, a values view and an id
 * indexer. The PBS repository's finders take it as a parameter.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IProposalBreakdownStructureCache
    {
        int Count { get; }

        void Clear();

        void Add(EntityId id, ProposalBreakdownStructure info);

        void AddRange(IEnumerable<KeyValuePair<EntityId, ProposalBreakdownStructure>> collection);

        bool Exists(EntityId id);

        bool Any(System.Func<KeyValuePair<EntityId, ProposalBreakdownStructure>, bool> predicate);

        ProposalBreakdownStructure Find(System.Func<KeyValuePair<EntityId, ProposalBreakdownStructure>, bool> predicate);

        IEnumerable<ProposalBreakdownStructure> Elements { get; }

        ProposalBreakdownStructure this[EntityId id] { get; }
    }
}
