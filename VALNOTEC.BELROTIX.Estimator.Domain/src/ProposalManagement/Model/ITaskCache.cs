/*
 * Keyed in-memory store of domain Task objects, mirroring IResourceAliasCache, which the caller
 * owns and passes to ITaskRepository.FindByAsync and FindByNameAsync.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface ITaskCache
    {
        int Count { get; }
        void Clear();
        /// <summary>
        /// Task here is the domain type in this namespace, not System.Threading.Tasks.Task.
        /// </summary>
        void Add(EntityId id, Task info);
        void AddRange(IEnumerable<KeyValuePair<EntityId, Task>> collection);
        bool Exists(EntityId id);
        bool Any(Func<KeyValuePair<EntityId, Task>, bool> predicate);
        Task Find(Func<KeyValuePair<EntityId, Task>, bool> predicate);
        IEnumerable<Task> Elements { get; }

        Task this[EntityId id] { get; }
    }
}
