/*
 * In-memory lookup of ResourceAlias objects keyed by EntityId, which the caller owns and passes to
 * IResourceAliasRepository.FindByAsync and FindByPBSAsync. It supports adds, existence checks,
 * predicate searches over id-alias pairs, enumeration and indexed access.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public interface IResourceAliasCache 
    {
        int Count { get; }
        void Clear();
        void Add(EntityId id, ResourceAlias info);
        void AddRange(IEnumerable<KeyValuePair<EntityId, ResourceAlias>> collection);
        bool Exists(EntityId id);
        bool Any(Func<KeyValuePair<EntityId, ResourceAlias>, bool> predicate);
        ResourceAlias Find(Func<KeyValuePair<EntityId, ResourceAlias>, bool> predicate);
        IEnumerable<ResourceAlias> Elements { get; }

        /// <summary>
        /// The contract does not state what an unknown id yields, so call Exists first when an id
        /// may be absent.
        /// </summary>
        ResourceAlias this[EntityId id] { get; }
    }
}
