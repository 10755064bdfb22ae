/*
 * Records a batch of `Modification` entries together with flags that say what kinds of data the
 * batch touches: system data, one library, or one proposal (created, info-updated or edited). Each
 * `Add` overload sorts the modification or merged list into those flags, checks the ids through
 * the `Ensure*` methods, and then hands each modification to its `AddTo`, passing this list. The
 * batch may touch at most one library and one proposal. A recorded non-global library id also
 * counts as the proposal id, so a proposal library and its proposal have to agree.
 * `GetModifications` builds filtered copies, and `WriteContent`/`ReadContent` round-trip every
 * field in a fixed order.
 */
namespace VALNOTEC.ProPricer.Data.Core
{
    using ProPricer.Data.Core.DTO;
    using ProPricer.Model;
    using System;
    using System.Diagnostics;

    [Serializable, DebuggerDisplay("Count = {items.Count}")]
    internal sealed class ModificationList : IDataUnit
    {
        static readonly ModificationList Empty = new ModificationList();
        bool containsSystemModifications;
        bool containsLibraryModifications;
        bool containsProposalModifications;
        bool containsProposalCreate;
        bool containsProposalInfoUpdates;
        EntityId modifiedLibraryId;
        EntityId modifiedProposalId;
        DateTime applyDateTime;
        internal VALNOTEC.Core.Collections.DequeBuffer<Modification> items;

        public int Count => items.Count;

        public Modification this[int index] => items[index];

        public VALNOTEC.Core.Collections.DequeBuffer<Modification>.Enumerator GetEnumerator() => items.GetEnumerator();


        public bool ContainsModifications => containsSystemModifications
            || containsLibraryModifications
            || containsProposalModifications
            || containsProposalCreate
            || containsProposalInfoUpdates;

        public bool ContainsSystemModifications => containsSystemModifications;

        public bool ContainsLibraryModifications => containsLibraryModifications;

        public bool ContainsProposalModifications => containsProposalModifications;

        public bool ContainsProposalCreate => containsProposalCreate;

        public bool ContainsProposalInfoUpdates => containsProposalInfoUpdates;

        /// <summary>
        /// A list that creates a proposal never reports proposal updates, even when it also carries
        /// edits or info changes for that proposal.
        /// </summary>
        public bool ContainsProposalUpdates => !containsProposalCreate && (containsProposalInfoUpdates || containsProposalModifications);

        /// <summary>
        /// Any library other than the global one counts as a proposal library. For example, a list
        /// whose `ModifiedLibraryId` is the global id reports global library changes here and false
        /// for this property.
        /// </summary>
        public bool ContainsProposalLibraryModifications => ContainsLibraryModifications && ModifiedLibraryId != DataConstants.GlobalLibraryId;

        public bool ContainsProposalRelatedModifications => ContainsProposalModifications || ContainsProposalLibraryModifications;

        public bool ContainsGlobalLibraryModifications => ContainsLibraryModifications && ModifiedLibraryId == DataConstants.GlobalLibraryId;

        public bool ContainsGlobalModifications => ContainsSystemModifications || ContainsGlobalLibraryModifications;

        public EntityId ModifiedLibraryId => modifiedLibraryId;

        public EntityId ModifiedProposalId => modifiedProposalId;

        public DateTime ApplyDateTime => applyDateTime;

        /// <summary>
        /// Stamps the current UTC time. `WriteResult` and `ReadResult` carry this value back on its
        /// own.
        /// </summary>
        internal void OnApply()
        {
            applyDateTime = DateTime.UtcNow;
        }

        /// <summary>
        /// Returns this list, or a copy without the proposal's own edits and/or the proposal
        /// library's edits. System entries and proposal-create state are always kept.
        /// </summary>
        public ModificationList GetModifications(bool excludeProposal, bool excludeProposalLibrary)
        {
            // A flag stays set only when there is something to drop. For example,
            // `excludeProposalLibrary` on a list whose library is the global one becomes false, so
            // global library edits are never excluded.
            excludeProposal &= ContainsProposalModifications;
            excludeProposalLibrary &= ContainsProposalLibraryModifications;

            if (!excludeProposal && !excludeProposalLibrary)
                return this;

            var result = new ModificationList();

            result.applyDateTime = applyDateTime;
            result.containsSystemModifications = containsSystemModifications;

            if (containsProposalCreate)
            {
                result.containsProposalCreate = true;
                result.modifiedProposalId = modifiedProposalId;
            }
            // When proposal edits are dropped and the proposal is not being created, the copy
            // still marks the proposal as info-updated with the same id. Readers of the copy can
            // therefore still tell that the proposal changed.
            if (containsProposalInfoUpdates || (excludeProposal && !containsProposalCreate && containsProposalModifications))
            {
                result.containsProposalInfoUpdates = true;
                result.modifiedProposalId = modifiedProposalId;
            }
            if (!excludeProposal)
            {
                result.containsProposalModifications = containsProposalModifications;
                result.modifiedProposalId = modifiedProposalId;
            }
            if (!excludeProposalLibrary)
            {
                result.containsLibraryModifications = containsLibraryModifications;
                result.modifiedLibraryId = modifiedLibraryId;
            }

            // Proposal-related items survive only if the copy kept proposal edits, and
            // library-related items only if it kept library edits. Everything else is copied
            // as-is. For example, `GetModifications(true, false)` keeps library and system entries
            // but drops proposal entries.
            foreach (var item in items)
            {
                if (item.IsProposalRelated)
                {
                    if (!result.containsProposalModifications)
                        continue;
                }
                else
                if (item.IsLibraryRelated)
                {
                    if (!result.containsLibraryModifications)
                        continue;
                }

                result.items.Add(item);
            }

            return result;
        }

        /// <summary>
        /// `contextId` is used as the proposal or library id for related modifications. For system
        /// modifications it is ignored, and the id comes from the modification itself.
        /// </summary>
        public void Add(Modification modification, EntityId contextId)
        {
            if (modification.IsProposalRelated)
                OnProposalModification(contextId);
            else
            if (modification.IsLibraryRelated)
                OnLibraryModification(contextId);
            else
                OnSystemModification(modification);

            // Runs after the flags are updated, so a conflicting id throws before `AddTo` is
            // called.
            modification.AddTo(this);
        }

        public void Add(ModificationList other)
        {
            // Both ids of the other list are checked against this list's current state before any
            // flag here is set.
            if (other.containsLibraryModifications) EnsureValidLibraryModification(other.modifiedLibraryId);
            if (other.containsProposalCreate || other.containsProposalInfoUpdates || other.containsProposalModifications) EnsureValidProposalModification(other.modifiedProposalId);

            if (other.containsSystemModifications) OnSystemModification();
            if (other.containsLibraryModifications) OnLibraryModification(other.modifiedLibraryId);
            if (other.containsProposalCreate) OnProposalCreate(other.modifiedProposalId);
            if (other.containsProposalInfoUpdates) OnProposalInfoUpdate(other.modifiedProposalId);
            if (other.containsProposalModifications) OnProposalModification(other.modifiedProposalId);

            // Entries are added through `AddTo` in the other list's order. The flags above are
            // merged separately, not derived from these entries.
            foreach (var modification in other.items)
                modification.AddTo(this);
        }

        private void OnSystemModification(Modification modification)
        {
            OnSystemModification();

            // Creating or updating a proposal record, or changing its locked state, counts as a
            // system change but also marks proposal create or info-update state. The proposal id
            // is taken from the first entry of the data set.
            if (modification is Modification.EntityCreate<Proposal, ProposalData> proposalCreate)
                OnProposalCreate(proposalCreate.dataSet[0].Id);
            else
            if (modification is Modification.EntityUpdate<Proposal, ProposalData> proposalUpdate)
                OnProposalInfoUpdate(proposalUpdate.dataSet[0].Id);
            else
            if (modification is Modification.UpdateProposalLockedState lockedState)
                OnProposalInfoUpdate(lockedState.id);
        }

        private void OnSystemModification()
        {
            containsSystemModifications = true;
        }

        /// <summary>
        /// Only the first library id is stored. Later calls with the same id pass validation and
        /// change nothing, and a different id throws.
        /// </summary>
        private void OnLibraryModification(EntityId libraryId)
        {
            EnsureValidLibraryModification(libraryId);

            if (!containsLibraryModifications)
            {
                containsLibraryModifications = true;

                modifiedLibraryId = libraryId;

                // A proposal library's id is stored as the proposal id too. No proposal flag is
                // set, but `ContainsProposalRelatedModifications` becomes true through the library
                // check.
                if (libraryId != DataConstants.GlobalLibraryId)
                    modifiedProposalId = libraryId;
            }
        }

        private void OnProposalModification(EntityId proposalId)
        {
            EnsureValidProposalModification(proposalId);

            // Only the first proposal id is stored. Repeated calls with the same id are no-ops
            // after validation.
            if (!containsProposalModifications)
            {
                containsProposalModifications = true;

                modifiedProposalId = proposalId;
            }
        }

        private void OnProposalCreate(EntityId proposalId)
        {
            EnsureValidProposalModification(proposalId);

            // Unlike the other `On*` methods, this sets the flag and id on every call. Validation
            // ensures the id is the same as any id already recorded.
            containsProposalCreate = true;

            modifiedProposalId = proposalId;
        }

        private void OnProposalInfoUpdate(EntityId proposalId)
        {
            EnsureValidProposalModification(proposalId);

            if (!containsProposalInfoUpdates)
            {
                containsProposalInfoUpdates = true;

                modifiedProposalId = proposalId;
            }
        }

        private void EnsureValidLibraryModification(EntityId libraryId)
        {
            // A list can touch only one library. A second, different library id throws
            // `InvalidOperationException`.
            if (containsLibraryModifications && modifiedLibraryId != libraryId)
                throw new InvalidOperationException();

            // A proposal library must belong to the proposal already recorded, if any.
            if (libraryId != DataConstants.GlobalLibraryId)
                EnsureValidProposalModification(libraryId);
        }

        private void EnsureValidProposalModification(EntityId proposalId)
        {
            // Once any proposal state or a proposal library is recorded, every further proposal id
            // must match `modifiedProposalId`, or `InvalidOperationException` is thrown.
            if ((containsProposalCreate || containsProposalInfoUpdates || ContainsProposalRelatedModifications) && modifiedProposalId != proposalId)
                throw new InvalidOperationException();
        }

        /// <summary>
        /// The write order must match `ReadContent` field for field, because the reader consumes
        /// values in the same sequence.
        /// </summary>
        public void WriteContent(DataUnitWriter writer)
        {
            writer.Write(containsSystemModifications);
            writer.Write(containsLibraryModifications);
            writer.Write(containsProposalModifications);
            writer.Write(containsProposalCreate);
            writer.Write(containsProposalInfoUpdates);
            writer.Write(modifiedLibraryId);
            writer.Write(modifiedProposalId);
            writer.Write(applyDateTime);
            writer.Write(items, writer.WriteBaseUnit);
          }

        public void ReadContent(DataUnitReader reader)
        {
            reader.Read(out containsSystemModifications);
            reader.Read(out containsLibraryModifications);
            reader.Read(out containsProposalModifications);
            reader.Read(out containsProposalCreate);
            reader.Read(out containsProposalInfoUpdates);
            reader.Read(out modifiedLibraryId);
            reader.Read(out modifiedProposalId);
            reader.Read(out applyDateTime);
            reader.Read(out items, reader.ReadBaseUnit);
        }

        internal void WriteResult(DataUnitWriter writer)
        {
            writer.Write(applyDateTime);
        }

        internal void ReadResult(DataUnitReader reader)
        {
            reader.Read(out applyDateTime);
        }
    }
}
