/*
 * Keyed cache contract holding ProposalGeneralInfo values by EntityId. It has the same members as
 * the proposal and PBS caches, and IProposalGeneralInfoRepository accepts it as an optional
 * argument to its finders.
 */
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IProposalGeneralInfoCache
    {
        int Count { get; }

        void Clear();

        void Add(EntityId id, ProposalGeneralInfo info);

        void AddRange(IEnumerable<KeyValuePair<EntityId, ProposalGeneralInfo>> collection);

        bool Exists(EntityId id);

        bool Any(System.Func<KeyValuePair<EntityId, ProposalGeneralInfo>, bool> predicate);

        ProposalGeneralInfo Find(System.Func<KeyValuePair<EntityId, ProposalGeneralInfo>, bool> predicate);

        IEnumerable<ProposalGeneralInfo> Elements { get; }

        ProposalGeneralInfo this[EntityId id] { get; }
    }
}
