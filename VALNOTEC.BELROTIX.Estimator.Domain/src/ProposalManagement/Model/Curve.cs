using VALNOTEC.BELROTIX.Estimator.Data.Proposal;
using VALNOTEC.BELROTIX.Estimator.SharedKernel;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    /// <summary>
    /// <c>Curve</c> Entity class.
    /// </summary>
    public sealed class Curve : DataBaseEntity
    {
        /// <summary>
        /// <c>Curve</c> description.
        /// </summary>
        private StandardText description;
        /// <summary>
        /// Type can only be set at creation; Sync never changes it.
        /// </summary>
        private CurveType type;
        /// <summary>
        /// Always twelve values once built, one per month, as enforced by WeightValues.
        /// </summary>
        private WeightValues weights;

        /// <summary>
        /// Construct a new instance of <c>Curve</c>
        /// </summary>
        /// <param name="id">Curve identifier.</param>
        /// <param name="name">Curve name.</param>
        /// <param name="description">Curve description.</param>
        /// <param name="type">Curve type.</param>
        /// <param name="weights">Curve weight values.</param>
        /// <exception cref="ArgumentNullException">Some parameters could be null.</exception>
        private Curve(EntityId id
            , StandardName name
            , StandardText description
            , CurveType type
            , WeightValues weights)
            : base(id, name)
        {
            this.description = description;
            this.type = type;
            this.weights = weights;
        }

        /// <summary>
        /// Gets the <c>Curve</c> description
        /// </summary>
        public StandardText Description { get => description; }
        public CurveType Type { get => type; }
        public WeightValues Weights { get => weights; }

        /// <summary>
        /// Sync internal informations
        /// </summary>
        /// <param name="description"></param>
        /// <param name="weights"></param>
        public void Sync(StandardText description, WeightValues weights)
        {
            this.description = description;
            // A null weight set is rejected after the description has been assigned, so the
            // description stays changed when the throw happens.
            this.weights = weights ?? throw new System.InvalidOperationException("Invalid weights");
            RaiseOnChanged();
        }

        /// <summary>
        /// Retrieves a <c>CurveSnapshot</c> containing the persistente informations of this curve.
        /// </summary>
        /// <returns>A <c>CurveSnapshot</c> object.</returns>
        public CurveSnapshot GetSnapshot()
        {
            // Copies the weights into a fresh array, so changing the snapshot cannot change this
            // curve.
            var weights = new Double[this.weights.Count];
            for (int i = 0; i < this.weights.Count; i++)
                weights[i] = this.weights[i];

            return new CurveSnapshot()
            {
                Id = Id.Value,
                Name = Name.Value,
                Description = description?.Value,
                Type = type,
                Weights = weights
            };
        }

        /// <summary>
        /// Defines a factory for <c>Curve</c> objects.
        /// </summary>
        public static class Factory
        {
            /// <summary>
            /// Construct a new instance of <c>Curve</c>.
            /// </summary>
            /// <param name="id">Curve identifier.</param>
            /// <param name="name">Curve name.</param>
            /// <param name="description">Curve description.</param>
            /// <param name="type">Curve type.</param>
            /// <param name="weights">Curve weight values.</param>
            /// <returns>A new instance of <c>Curve</c> entity.</returns>
            /// <exception cref="ArgumentNullException">Some parameters could be null.</exception>
            public static Curve Create(EntityId id
                , StandardName name
                , StandardText description
                , CurveType type
                , WeightValues weights)
            {
                return new Curve(id, name, description, type, weights);
            }

            /// <summary>
            /// Construct a new instance of <c>Curve</c> using pre defined options values.
            /// </summary>
            /// <param name="snapshot">Pre loaded values.</param>
            /// <returns>A new instance of <c>Curve</c> entity.</returns>
            /// <exception cref="ArgumentNullException">Some parameters could be null.</exception>
            public static Curve CreateFrom(CurveSnapshot snapshot)
            {
                if (snapshot == null)
                    throw new ArgumentNullException(nameof(snapshot));

                // Weights reach the constructor through the implicit double[] conversion, which
                // builds a new WeightValues. A snapshot array whose length is not 12, or that is
                // null, throws there.
                return new Curve(snapshot.Id
                    , snapshot.Name
                    , snapshot.Description
                    , snapshot.Type
                    , snapshot.Weights);
            }

            /// <summary>
            /// Construct a new instance of <c>Curve</c> copy of the given source.
            /// </summary>
            /// <param name="source">Source from wich copy.</param>
            /// <param name="relocator">Object for copy operation.</param>
            /// <returns>A new instance of <c>Curve</c> entity.</returns>
            /// <exception cref="ArgumentNullException">Some parameters could be null.</exception>
            public static Curve CopyFrom(Curve source, ProposalRelocator relocator)
            {
                if (source == null)
                    throw new ArgumentNullException(nameof(source));

                if (relocator == null)
                    throw new ArgumentNullException(nameof(relocator));

                // Only the id is remapped. WeightValues is shared with the source, and its Values
                // array is exposed, so writes into that array change both curves.
                return new Curve
                    (new EntityId(relocator.SourceData.Curves.Relocate(source.Id.Value))
                    , source.Name
                    , source.Description
                    , source.Type
                    , source.Weights);
            }
        }
    }

    /// <summary>
    /// Exactly twelve weights. The input array is copied, but the Values property and the implicit
    /// conversion to double[] hand out the inner array itself.
    /// </summary>
    public sealed class WeightValues : ValueObject<WeightValues>
    {
        private double[] values;

        public WeightValues(double[] values)
        {
            if (values == null)
                throw new ArgumentNullException(nameof(values));

            // The exception message is only the parameter name, "values".
            if (values.Length != 12)
                throw new ArgumentException(nameof(values));

            // A defensive copy, so later changes to the caller's array do not reach this object.
            this.values = new double[values.Length];
            values.CopyTo(this.values, 0);
        }

        public int Count { get => values.Length; }
        public double this[int index] { get => values[index]; }
        public double[] Values { get => values; }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new List<object>() { values };
        }

        /// <summary>
        /// Compares element by element using exact double equality. The count of the other object
        /// is not checked, which is only safe because every instance holds twelve values.
        /// </summary>
        public override bool Equals(WeightValues obj)
        {
            if (obj == null)
                return false;

            for (int i = 0; i < values.Length; i++)
                if (values[i] != obj.values[i])
                    return false;

            return true;
        }

        public static implicit operator double[](WeightValues weights)
        {
            return weights.values;
        }

        /// <summary>
        /// Any double[] converts implicitly, so a null or wrongly sized array throws at the point
        /// of conversion.
        /// </summary>
        public static implicit operator WeightValues(double[] weights)
        {
            return new WeightValues(weights);
        }
    }

    public sealed class CurveNotFoundException : SharedKernel.Exceptions.EstimatorException
    {
        public CurveNotFoundException(EntityId id)
            : base(null)
        {
            this.Id = id ?? throw new ArgumentNullException(nameof(id));
        }

        public CurveNotFoundException(StandardName name)
            : base(null)
        {
            this.Name = name ?? throw new ArgumentNullException(nameof(name));
        }

        public EntityId Id { get; private set; } = default!;
        public StandardName Name { get; private set; } = default!;

        protected override string GetMessage()
        {
            return $"Curve Data '{Name?.Value ?? Id.Value.ToString()}' not found.";
        }
    }
}
