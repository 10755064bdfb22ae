/*
 * Shared base for the id-based info values: it holds a required NullableId, an optional input type
 * and a conflict flag, and each subclass names its kind through InfoType.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public abstract class BaseInfo<TObject> : ValueObject<BaseInfo<TObject>>, IBaseInfo
    {
        #region Constructors

        protected BaseInfo(NullableId id, StandardName inputType, bool conflicted)
        {
            // The id object itself must exist; an absent id is expressed as NullableId.Null, not
            // as null.
            Id = id ?? throw new ArgumentNullException(nameof(id));
            InputType = inputType;
            Conflicted = conflicted;
        }

        #endregion

        #region Properties

        public NullableId Id { get; }

        public StandardName InputType { get; }

        public bool HasValue => !Id.IsNull;

        /// <summary>
        /// IsOverride is just HasValue: any set id counts as an override.
        /// </summary>
        public bool IsOverride => HasValue;

        public bool Conflicted { get; }

        protected abstract InfoType InfoType { get; }

        #endregion

        #region Comparison

        protected sealed override IEnumerable<object> GetValueObjectAttributes()
        {
            return new object[] { Id, Conflicted, InputType, InfoType };
        }

        #endregion
    }
}
