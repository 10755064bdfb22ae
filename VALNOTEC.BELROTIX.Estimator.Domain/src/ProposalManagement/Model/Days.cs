/*
 * Wraps a strictly positive double as a value object, supplies Value as its only equality
 * attribute to the ValueObject base, and converts implicitly to and from double.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class Days : ValueObject<Days>
    {
        public Days(double value)
        {
            this.Validate(value);
            this.Value = value;
        }

        public double Value { get; private set; }

        private void Validate(double value)
        {
            if (value <= 0d)
            {
                throw new ArgumentOutOfRangeException("The value must be greater than 0.");
            }
        }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {
            return new List<object>()
            {
                this.Value
            };
        }

        public override string ToString()
        {
            return this.Value.ToString();
        }

        public static implicit operator double(Days value)
        {
            return value.Value;
        }

        /// <summary>
        /// Converting from double runs the same validation, so assigning 0 or a negative number to
        /// a Days variable throws ArgumentOutOfRangeException.
        /// </summary>
        public static implicit operator Days(double value)
        {
            return new Days(value);
        }
    }
}
