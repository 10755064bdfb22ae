/*
 * Dictionary-like store of User objects keyed by EntityId, with single and bulk adds, predicate
 * search over key-value pairs and an indexer; IUserRepository.FindByIdAsync accepts one as an
 * optional argument.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.UserManagement.Model
{
    public interface IUserCache
    {
        int Count { get; }
        void Clear();
        void Add(EntityId id, User info);
        void AddRange(IEnumerable<KeyValuePair<EntityId, User>> collection);
        bool Exists(EntityId id);
        bool Any(Func<KeyValuePair<EntityId, User>, bool> predicate);
        User Find(Func<KeyValuePair<EntityId, User>, bool> predicate);
        IEnumerable<User> Elements { get; }
        User this[EntityId id] { get; }
    }
}
