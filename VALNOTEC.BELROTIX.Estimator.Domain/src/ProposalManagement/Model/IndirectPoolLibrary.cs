/*
 * Keeps a proposal's indirect pools in two sets keyed by entity id: active elements and conflicted
 * elements. Sync matches incoming source rows to pools by name, ignoring case. Matching active
 * pools get the new description, and matching conflicted pools become active again under the same
 * id. Unknown names become new pools, and active pools missing from the source move to the
 * conflicted set. Import only appends, and the Factory builds a library new, from a snapshot that
 * GetSnapshot produces, or as a copy moved to another proposal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;


namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class IndirectPoolLibrary : AggregateRoot
    {
        private EntityId proposal;
        private IDictionary<EntityId, IndirectPool> elements;
        /// <summary>
        /// Holds pools that no longer appear in the source data. They are kept apart from active
        /// ones so that GetIndirectPoolInfo can report them as conflicted and a later Sync can
        /// bring them back.
        /// </summary>
        private IDictionary<EntityId, IndirectPool> conflictedElements;
        /// <summary>
        /// Stays null until UpdateSync runs or a snapshot or copy supplies a value.
        /// </summary>
        private DateTime? lastSync;


        private IndirectPoolLibrary(EntityId id, EntityId proposal) : base(id)
        {
            this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));

            this.elements = new Dictionary<EntityId, IndirectPool>();
            this.conflictedElements = new Dictionary<EntityId, IndirectPool>();
        }


        public EntityId Proposal { get { return this.proposal; } }
        public DateTime? LastSync { get { return this.lastSync; } }

        /// <summary>
        /// default(DateTime) works as a marker for "now": calling with no argument, or with
        /// DateTime.MinValue, stores the current UTC time. Any other value is stored unchanged.
        /// </summary>
        public void UpdateSync(DateTime sync = default(DateTime))
        {
            this.lastSync = sync == default(DateTime) ? DateTime.UtcNow : sync;
        }

        /// <summary>
        /// Each change notification also refreshes lastSync, so it records when the library was
        /// last modified, not only when it was last synced.
        /// </summary>
        protected override void OnChanged()
        {
            base.OnChanged();

            this.UpdateSync();
        }

        /// <summary>
        /// Active elements are searched first, so if both sets hold a pool with this name the
        /// active one wins. When neither set has it, the result is IndirectPoolInfo.Empty.
        /// </summary>
        public IndirectPoolInfo GetIndirectPoolInfo(StandardName name)
        {
            var d = this.GetElementBy(name);
            if (d != null)
            {
                return IndirectPoolInfo.Create(d.Id, conflicted: false);
            }

            d = this.GetConflictedElementBy(name);
            if (d != null)
            {
                return IndirectPoolInfo.Create(d.Id, conflicted: true);
            }

            return IndirectPoolInfo.Empty;
        }

        public bool HasElements { get { return this.elements.Count > 0; } }

        public IEnumerable<IndirectPool> GetElements()
        {
            return this.elements.Values;
        }

        /// <summary>
        /// Returns null for an unknown id instead of throwing.
        /// </summary>
        public IndirectPool GetElementBy(EntityId id)
        {
            IndirectPool d;
            if(!this.elements.TryGetValue(id, out d))
            {
                return null;
            }

            return d;
        }

        /// <summary>
        /// Scans every value and returns the first one whose name matches under invariant,
        /// case-insensitive comparison, so "Overhead" finds "OVERHEAD".
        /// </summary>
        public IndirectPool GetElementBy(StandardName name)
        {
            return this.elements.Values.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.InvariantCultureIgnoreCase));
        }

        public bool HasConflictedElements { get { return this.conflictedElements.Count > 0; } }

        public IEnumerable<IndirectPool> GetConflictedElements()
        {
            return this.conflictedElements.Values;
        }

        public IndirectPool GetConflictedElementBy(EntityId id)
        {
            IndirectPool d;
            if (!this.conflictedElements.TryGetValue(id, out d))
            {
                return null;
            }

            return d;
        }

        public IndirectPool GetConflictedElementBy(StandardName name)
        {
            return this.conflictedElements.Values.FirstOrDefault(e => string.Equals(e.Name, name, StringComparison.InvariantCultureIgnoreCase));
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if a pool with the same id is already
        /// conflicted.
        /// </summary>
        public void AddConflictedElement(IndirectPool data)
        {
            this.conflictedElements.Add(data.Id, data);
        }

        /// <summary>
        /// Ids that are not present are ignored, because Dictionary.Remove just returns false for
        /// them.
        /// </summary>
        public void RemoveConflictedElements(IEnumerable<EntityId> unusedIds)
        {
            foreach (var id in unusedIds)
            {
                this.conflictedElements.Remove(id);
            }
        }

        public void Sync(IEnumerable<IndirectRateElementSyncDTO> sourceData)
        {
            // A null source is treated as empty. The first loop then does nothing, and the second
            // pass moves every active element to the conflicted set.
            sourceData = sourceData ?? Enumerable.Empty<IndirectRateElementSyncDTO>();

            foreach (var source in sourceData)
            {
                // Example: source rows "A" and "B", with active "a", conflicted "b" and active
                // "c". "a" takes A's description, "b" is rebuilt as active under its old id, and
                // "c" is absent from the source, so the second pass moves it to the conflicted
                // set.
                var matchedElement = this.GetElementBy(source.IndirectPool);
                if (matchedElement != null)
                {
                    matchedElement.Sync(source.Description);
                    continue;
                }

                var matchedConflictedElement = this.GetConflictedElementBy(source.IndirectPool);
                if (matchedConflictedElement != null)
                {
                    // A fresh pool is built from the source name and description, but it reuses
                    // the conflicted pool's id so that references by id stay valid.
                    this.elements.Add(matchedConflictedElement.Id, IndirectPool.Factory.Create(matchedConflictedElement.Id, source.IndirectPool, source.Description));
                    this.conflictedElements.Remove(matchedConflictedElement.Id);

                    continue;
                }

                // If two source rows share a name, the first creates the pool. The second then
                // finds it through GetElementBy and only updates its description.
                var newElement = IndirectPool.Factory.Create(EntityId.NextId(), source.IndirectPool, source.Description);
                this.elements.Add(newElement.Id, newElement);
            }

            // This runs after the first loop, so pools that were just added or restored are
            // checked too. Those always match, because they came from the source rows.
            foreach (var data in this.GetNewConflictedData(sourceData))
            {
                this.conflictedElements.Add(data.Id, data);
                this.elements.Remove(data.Id);
            }

            this.RaiseOnChanged();

            // The event is recorded whenever any conflicts remain after the sync, including
            // conflicts left over from earlier syncs.
            if (this.HasConflictedElements)
            {
                this.Record(new IndirectPoolLibraryWithConflictedSynced(this));
            }
        }

        /// <summary>
        /// The results are collected into a list first, because the caller adds to and removes from
        /// the dictionaries while iterating.
        /// </summary>
        private List<IndirectPool> GetNewConflictedData(IEnumerable<IndirectRateElementSyncDTO> sourceData)
        {
            var newConflictData = new List<IndirectPool>();

            foreach (var element in this.elements.Values)
            {
                // Compares names ignoring case, the same way as the name lookups in the first loop.
                if (!sourceData.Any(d => string.Equals(d.IndirectPool, element.Name, StringComparison.InvariantCultureIgnoreCase)))
                {
                    newConflictData.Add(element);
                }
            }

            return newConflictData;
        }

        /// <summary>
        /// Names are not checked against existing pools: every row becomes a new pool with a new
        /// id, so importing the same rows twice duplicates names. Null or empty input returns
        /// before RaiseOnChanged, so lastSync is left unchanged.
        /// </summary>
        public void Import(IEnumerable<IndirectRateElementSyncDTO> sourceData)
        {
            if(sourceData == null || sourceData.Count() == 0)
            {
                return;
            }

            foreach (var source in sourceData)
            {
                var newElement = IndirectPool.Factory.Create(EntityId.NextId(), source.IndirectPool, source.Description);
                this.elements.Add(newElement.Id, newElement);
            }

            this.RaiseOnChanged();
        }


        /// <summary>
        /// The snapshot holds raw id values and lists of pool snapshots, and it is the input that
        /// Factory.CreateFrom expects.
        /// </summary>
        public IndirectPoolLibrarySnapshot GetSnapshot()
        {
            return new IndirectPoolLibrarySnapshot
            {
                Id = this.id.Value,

                ProposalId = this.proposal.Value,

                LastSync = this.lastSync,

                IndirectPools = this.elements.Values.Select(r => r.GetSnapshot()).ToList(),

                ConflictedIndirectPools = this.conflictedElements.Values.Select(r => r.GetSnapshot()).ToList()
            };
        }



        #region Factory
        public static class Factory
        {
            public static IndirectPoolLibrary Create(EntityId id, EntityId proposal)
            {
                return new IndirectPoolLibrary(id, proposal);
            }

            /// <summary>
            /// lastSync is assigned directly rather than through UpdateSync, so the stored time
            /// survives the restore. ToDictionary throws if a snapshot list repeats an id.
            /// </summary>
            public static IndirectPoolLibrary CreateFrom(IndirectPoolLibrarySnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }

                return new IndirectPoolLibrary(snapshot.Id, snapshot.ProposalId)
                {
                    elements = snapshot.IndirectPools.Select(e => IndirectPool.Factory.CreateFrom(e)).ToDictionary(e => e.Id),

                    conflictedElements = snapshot.ConflictedIndirectPools.Select(e => IndirectPool.Factory.CreateFrom(e)).ToDictionary(e => e.Id),

                    lastSync = snapshot.LastSync,
                };
            }

            /// <summary>
            /// The new library's id, its pools and its proposal all come from the relocator.
            /// Copying onto the proposal the source already belongs to is rejected, and lastSync is
            /// carried over unchanged.
            /// </summary>
            public static IndirectPoolLibrary CopyFrom(IndirectPoolLibrary source, ProposalRelocator relocator)
            {
                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source));
                }

                if (relocator == null)
                {
                    throw new ArgumentNullException(nameof(relocator));
                }

                var RelocatedProposal = relocator.Resolve(source.Proposal.Value);
                if (source.Proposal == RelocatedProposal)
                {
                    throw new InvalidOperationException("Cannot copy Indirect Pool Library Data to same proposal.");
                }

                var library = new IndirectPoolLibrary(
                                    new EntityId(relocator.SourceData.IndirectPools.Relocate(source.Id.Value)),

                                    RelocatedProposal)
                {
                    elements = source.GetElements().Select(e => IndirectPool.Factory.CopyFrom(e, relocator)).ToDictionary(e => e.Id),

                    conflictedElements = source.GetConflictedElements().Select(e => IndirectPool.Factory.CopyFrom(e, relocator)).ToDictionary(e => e.Id),

                    lastSync = source.LastSync,
                };

                return library;
            }
        }
        #endregion
    }

    /// <summary>
    /// Passes null to the base constructor; GetMessage builds the text from the missing id instead.
    /// </summary>
    public sealed class IndirectPoolLibraryDataNotFoundException : Estimator.SharedKernel.Exceptions.EstimatorException
    {
        public IndirectPoolLibraryDataNotFoundException(EntityId id) : base(null)
        {
            this.Id = id ?? throw new ArgumentNullException(nameof(id));
        }


        public EntityId Id { get; private set; }


        protected override string GetMessage()
        {
            return $"Indirect Pool Library Data '{this.Id.Value}' not found.";
        }
    }
}
