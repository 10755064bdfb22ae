/*
 * Models a proposal's direct rate table as an aggregate root that holds one element per resource,
 * a required indirect rate table and an optional rate band table. Tables are made through the
 * nested Factory: Create builds a new table and records a creation event, CreateFrom rebuilds one
 * from a persisted snapshot, and CopyFrom clones one into another proposal through a relocator
 * that maps every referenced id. Sync overwrites the content from incoming data and clears the
 * conflict flag, while Conflict sets the flag and empties the elements. Both raise a change
 * notification and record a domain event, and GetSnapshot turns the current state back into the
 * persisted shape.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model.DomainEvents;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class DirectRateTable : AggregateRoot
    {
        /// <summary>
        /// Owning proposal id. It stays null until AssignTo is called, and GetSnapshot reads its
        /// Value, so a table must be assigned before it is snapshotted.
        /// </summary>
        private EntityId proposal;
        private StandardName name;
        private StandardText description;
        private IndirectRateTable indirectRateTable;
        private RateBandTable rateBandTable;
        /// <summary>
        /// Elements are keyed by the id of each element's resource, so a table holds at most one
        /// element per resource.
        /// </summary>
        private IDictionary<EntityId, DirectRateTableElement> elements;
        /// <summary>
        /// Conflict sets this and Sync clears it; snapshot restore and copy take the stored value
        /// as it is.
        /// </summary>
        private bool isConflicted;
        /// <summary>
        /// UTC timestamp written by UpdateSync.
        /// </summary>
        private DateTime lastSync;

        private DirectRateTable(
            EntityId id,
            StandardName name,
            StandardText description,
            IndirectRateTable indirectRateTable,
            RateBandTable rateBandTable)
            : base(id)
        {
            // Name and indirect rate table are required. Description and rate band table may be
            // null, and the band table's absence is reported through HasRateBandTable.
            this.name = name
                ?? throw new ArgumentNullException(nameof(name));
            this.indirectRateTable = indirectRateTable
                ?? throw new ArgumentNullException(nameof(indirectRateTable));
            this.description = description;
            this.rateBandTable = rateBandTable;
            this.elements = new Dictionary<EntityId, DirectRateTableElement>();
            // Stamps the current UTC time; CreateFrom and CopyFrom later overwrite it in their
            // object initializers.
            this.UpdateSync();
        }

        public EntityId Proposal
            => this.proposal;

        public StandardName Name
            => this.name;

        public StandardText Description
            => this.description;

        public IndirectRateTable IndirectRateTable
            => this.indirectRateTable;

        public RateBandTable RateBandTable
            => this.rateBandTable;

        public bool HasRateBandTable
            => this.RateBandTable != null;

        public bool IsConflicted
            => this.isConflicted;

        public DateTime LastSync
            => this.lastSync;

        /// <summary>
        /// A default DateTime means now: UpdateSync() stores DateTime.UtcNow, while UpdateSync(t)
        /// stores t unchanged. Passing DateTime.MinValue also yields now, because it equals
        /// default.
        /// </summary>
        public void UpdateSync(DateTime sync = default)
            => this.lastSync = (sync == default ? DateTime.UtcNow : sync);

        public void AssignTo(EntityId proposal)
            => this.proposal = proposal ?? throw new ArgumentNullException(nameof(proposal));

        /// <summary>
        /// Each change notification also refreshes lastSync to the current time after the base
        /// handling.
        /// </summary>
        protected override void OnChanged()
        {
            base.OnChanged();
            this.UpdateSync();
        }

        /// <summary>
        /// Overwrites the table's content from incoming values, clears the conflict flag, raises a
        /// change notification and records a synced event. The incoming indirect table must not be
        /// null, because its members are read to sync the existing table in place.
        /// </summary>
        public void Sync(StandardName name, StandardText description, IndirectRateTable indirectRateTable, RateBandTable rateBandTable, IEnumerable<DirectRateTableElement> elements)
        {
            this.name = name
                ?? throw new ArgumentNullException(nameof(name));
            this.description = description;
            this.indirectRateTable.Sync(indirectRateTable.Name, indirectRateTable.Description, indirectRateTable.AlgorithmData, indirectRateTable.TotalPriceElementName, indirectRateTable.Timescale, indirectRateTable.AssetTable, indirectRateTable.IsOverride, indirectRateTable.GetElements());
            // When either side has no band table, the reference is simply replaced, so a null
            // argument drops the table and a first band table is adopted as given. Only when both
            // exist is the current one synced in place.
            if (this.rateBandTable == null || rateBandTable == null)
            {
                this.rateBandTable = rateBandTable;
            }
            else
            {
                this.rateBandTable.Sync(rateBandTable.Name, rateBandTable.Description, rateBandTable.IsOverride, rateBandTable.GetElements());
            }
            // A null element list empties the table. Duplicate resource ids among the incoming
            // elements make ToDictionary throw before the elements are replaced, but by then the
            // name, description and linked tables have already been updated.
            elements = elements ?? new List<DirectRateTableElement>();
            this.elements = elements.ToDictionary(e => new EntityId(e.Resource.Id.Value));
            this.isConflicted = false;
            this.RaiseOnChanged();
            this.Record(new DirectRateTableSynced(this));
        }

        public void Conflict()
        {
            this.isConflicted = true;
            // The values are copied into an array before Clear, because Values is a live view of
            // the dictionary; the event then carries the elements that were dropped.
            var removedElements = this.elements.Values.ToArray();
            this.elements.Clear();
            this.RaiseOnChanged();
            this.Record(new DirectRateTableConflicted(this, removedElements));
        }

        public IEnumerable<DirectRateTableElement> GetElements()
            => this.elements.Values;

        /// <summary>
        /// Returns null rather than throwing when no element exists for the resource.
        /// </summary>
        public DirectRateTableElement GetElement(EntityId resource)
        {
            if (this.elements.TryGetValue(resource, out var element))
            {
                return element;
            }

            return null;
        }

        /// <summary>
        /// Replaces all elements, keyed by resource id. A lazy sequence is enumerated here once,
        /// and a repeated resource id throws.
        /// </summary>
        public void Load(IEnumerable<DirectRateTableElement> elements)
            => this.elements = elements.ToDictionary(e => new EntityId(e.Resource.Id.Value));

        /// <summary>
        /// Description and rate band table are optional and map to null, while the proposal must
        /// already be assigned.
        /// </summary>
        public DirectRateTableSnapshot GetSnapshot()
            => new DirectRateTableSnapshot
            {
                Id = this.id.Value,
                ProposalId = this.proposal.Value,
                Name = this.Name.Value,
                LastSync = this.lastSync,
                Description = this.description?.Value,
                IndirectRateTable = this.indirectRateTable.GetSnapshot(),
                RateBandTable = this.rateBandTable?.GetSnapshot(),
                IsConflicted = this.isConflicted,
                Elements = this.elements.Values.Select(e => e.GetSnapshot()).ToList()
            };

        /// <summary>
        /// The optional onDelete callback runs before the deletion event is recorded, so an
        /// exception from it leaves no event.
        /// </summary>
        public static void Delete(DirectRateTable table, Action<DirectRateTable> onDelete)
        {
            if (table == null)
            {
                throw new ArgumentNullException(nameof(table));
            }
            if (onDelete != null)
            {
                onDelete(table);
            }
            table.Record(new DirectRateTableDelete(table));
        }

        public static class Factory
        {
            public static DirectRateTable Create(
            EntityId id,
            StandardName name,
            StandardText description,
            IndirectRateTable indirectRateTable,
            RateBandTable rateBandTable)
            {
                var domainTable = new DirectRateTable(id, name, description, indirectRateTable, rateBandTable);
                // Only newly created tables record a creation event; CreateFrom and CopyFrom do
                // not.
                domainTable.Record(new DirectRateTableCreated(domainTable));
                return domainTable;
            }

            public static DirectRateTable CreateFrom(DirectRateTableSnapshot snapshot)
            {
                if (snapshot is null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }
                // Linked tables are rebuilt first, and a missing rate band snapshot yields a table
                // without one.
                var indirectRateTable = IndirectRateTable.Factory.CreateFrom(snapshot.IndirectRateTable);
                var rateBandTable = snapshot.RateBandTable != null ? RateBandTable.Factory.CreateFrom(snapshot.RateBandTable) : null;
                var elements = snapshot.Elements.Select(e => DirectRateTableElement.CreateFrom(e));
                // The initializer runs after the constructor, so the stored conflict flag and sync
                // time replace the constructor's defaults, including its current-time stamp.
                var table = new DirectRateTable(snapshot.Id, snapshot.Name, snapshot.Description, indirectRateTable, rateBandTable)
                {
                    isConflicted = snapshot.IsConflicted,
                    lastSync = snapshot.LastSync
                };

                // Load enumerates the lazy element projection here, so errors while rebuilding
                // elements surface at this point.
                table.Load(elements);
                table.AssignTo(snapshot.ProposalId);
                return table;
            }

            public static DirectRateTable CopyFrom(DirectRateTable source, ProposalRelocator relocator)
            {
                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source));
                }

                if (relocator == null)
                {
                    throw new ArgumentNullException(nameof(relocator));
                }

                // The relocator maps the source proposal id to the target proposal, and copying
                // onto the same proposal is refused.
                var proposal = relocator.Resolve(source.Proposal.Value);
                if(source.Proposal.Value == proposal)
                {
                    throw new InvalidOperationException("Cannot copy Direct Rate Table to same proposal.");
                }

                // Linked tables are copied through the same relocator, so their ids follow the
                // target proposal.
                var indirectRateTable = IndirectRateTable.Factory.CopyFrom(source.IndirectRateTable, relocator);
                var rateBandTable = source.HasRateBandTable ? RateBandTable.Factory.CopyFrom(source.RateBandTable, relocator) : null;
                var table = new DirectRateTable(
                    new EntityId(relocator.SourceData.DirectRateTable.Relocate(source.Id.Value, null)),
                    source.Name,
                    source.Description,
                    indirectRateTable,
                    rateBandTable)
                {
                    // Conflict state and last sync time carry over from the source rather than
                    // being reset.
                    isConflicted = source.IsConflicted,
                    lastSync = source.LastSync
                };

                // Each element is rebuilt with every referenced id resolved through the relocator.
                // Optional parts without a value stay Empty, while rates and BTL position are
                // copied unchanged.
                var elements = source.GetElements().Select(
                        e => DirectRateTableElement.Create
                        (
                            ResourceInfo.Create(
                                relocator.SourceData.Resources.Resolve(e.Resource.Id.Value),
                                e.Resource.InputType,
                                e.Resource.Conflicted
                            ),

                            e.IndirectPool.HasValue ? IndirectPoolInfo.Create(
                                relocator.SourceData.IndirectPools.Resolve(e.IndirectPool.Id.Value),
                                e.IndirectPool.Conflicted
                            ) : IndirectPoolInfo.Empty,

                            e.RateBand.HasValue ? RateBandInfo.Create(
                                relocator.SourceData.RateBands.Resolve(e.RateBand.Id.Value),
                                e.RateBand.InputType,
                                e.RateBand.Conflicted
                            ) : RateBandInfo.Empty,

                            e.RatesInfo,

                            e.GetDefaultResourceFieldsInfo().Select(info => ResourceFieldInfo.Create(
                                relocator.SourceData.ResourceFields.Resolve(info.Definition),
                                relocator.SourceData.ResourceFields.Values.Resolve(info.Value),
                                info.Conflicted
                            )),

                            e.AccountingCalendar.HasValue ? AccountingCalendarInfo.Create(
                                relocator.SourceData.AccountingCalendars.Resolve(e.AccountingCalendar.Id.Value),
                                e.AccountingCalendar.Conflicted
                            ) : AccountingCalendarInfo.Empty,

                            e.BTLPosition
                        )
                );
                // Elements are keyed by the resolved resource ids, so two source resources that
                // map to the same target id would throw here.
                table.Load(elements);
                table.AssignTo(proposal);
                return table;
            }
        }
    }
}
