/*
 * Keeps access tags keyed by entity id, with single and bulk insertion, membership and predicate
 * lookups, enumeration and an indexer; the tag repository accepts one as an optional cache.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.AccessTags.Model
{
    public interface IAccessTagCache
    {
        int Count { get; }
        void Clear();
        void Add(EntityId id, AccessTag info);
        void AddRange(IEnumerable<KeyValuePair<EntityId, AccessTag>> collection);
        bool Exists(EntityId id);
        bool Any(Func<KeyValuePair<EntityId, AccessTag>, bool> predicate);
        /// <summary>
        /// The predicate sees each id and tag pair, so callers can search by either.
        /// </summary>
        AccessTag Find(Func<KeyValuePair<EntityId, AccessTag>, bool> predicate);
        IEnumerable<AccessTag> Elements { get; }
        AccessTag this[EntityId id] { get; }
    }
}
