/*
 * TravelExpenseDefinition defines a travel expense by name, position, type and default quantity
 * formula. Its nested Factory builds instances from explicit values, from a snapshot, as a
 * relocated copy, or from a sync DTO. GetSnapshot produces the flat form that
 * Factory.CreateFrom(snapshot) reads back. The name and id handling come from DataBaseEntity.
 */
using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.Data.Proposal.Sync;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class TravelExpenseDefinition : DataBaseEntity
    {
        private Position position;
        /// <summary>
        /// The type is set only at construction; Sync does not change it.
        /// </summary>
        private TravelExpenseType type;
        private TravelExpenseQtyFormula defaultQuantityFormula;

        private TravelExpenseDefinition(EntityId id, StandardName name, Position position, TravelExpenseType type, TravelExpenseQtyFormula defaultQuantityFormula)
            : base(id, name)
        {
            this.position = position;
            this.type = type;
            this.defaultQuantityFormula = defaultQuantityFormula;
        }

        public Position Position { get { return position; } }

        public TravelExpenseType Type { get { return type; } }

        public TravelExpenseQtyFormula DefaultQuantityFormula { get { return defaultQuantityFormula; } }

        /// <summary>
        /// Only the position and the default formula can be re-synced, and the change is raised
        /// even when neither value differs.
        /// </summary>
        public void Sync(Position position, TravelExpenseQtyFormula defaultQuantityFormula)
        {
            this.position = position;
            this.defaultQuantityFormula = defaultQuantityFormula;
            RaiseOnChanged();
        }

        public TravelExpenseDefinitionSnapshot GetSnapshot()
        {
            TravelExpenseDefinitionSnapshot snapshot = new TravelExpenseDefinitionSnapshot();
            snapshot.Id = id.Value;
            snapshot.Name = Name.Value;
            // Unlike ResourceFieldValue's description, the position is read without a null check,
            // so a snapshot needs a non-null position.
            snapshot.Position = position.Value;
            snapshot.Type = type;
            // The type and the formula are stored as they are, while the name, id and position are
            // reduced to their underlying values.
            snapshot.DefaultQuantityFormula = defaultQuantityFormula;
            return snapshot;
        }

        public static class Factory
        {
            public static TravelExpenseDefinition Create(EntityId id, StandardName name, Position position, TravelExpenseType type, TravelExpenseQtyFormula defaultQuantityFormula)
                => new TravelExpenseDefinition(id, name, position, type, defaultQuantityFormula);

            public static TravelExpenseDefinition CreateFrom(TravelExpenseDefinitionSnapshot snapshot)
            {
                if (snapshot == null)
                {
                    throw new ArgumentNullException(nameof(snapshot));
                }
                // The snapshot's flat values are passed straight back into the same constructor
                // that GetSnapshot's fields came from.
                return new TravelExpenseDefinition(snapshot.Id, snapshot.Name, snapshot.Position, snapshot.Type, snapshot.DefaultQuantityFormula);
            }

            public static TravelExpenseDefinition CopyFrom(TravelExpenseDefinition source, ProposalRelocator relocator)
            {
                if (source == null)
                {
                    throw new ArgumentNullException(nameof(source));
                }
                if (relocator == null)
                {
                    throw new ArgumentNullException(nameof(relocator));
                }
                // The new id comes from the relocator's travel-expense map, applied to the source
                // id; every other field is copied by reference.
                return new TravelExpenseDefinition(new EntityId(relocator.SourceData.TravelExpenses.Relocate(source.Id.Value)), source.Name, source.Position, source.Type, source.DefaultQuantityFormula);
            }

            public static TravelExpenseDefinition CreateFrom(TravelExpenseDefinitionSyncDTO dto)
            {
                if (dto == null)
                {
                    throw new ArgumentNullException(nameof(dto));
                }
                // A fresh id is generated here, so the DTO's own identity is not carried over.
                return new TravelExpenseDefinition(EntityId.NextId(), dto.Name, dto.Position, dto.Type, dto.DefaultQuantityFormula);
            }
        }
    }
}
