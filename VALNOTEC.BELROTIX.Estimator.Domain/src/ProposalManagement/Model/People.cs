/*
 * Wraps a strictly positive 16-bit count as a value object. The constructor validates before
 * assigning, so every instance holds a value of at least 1, and implicit conversions let it move
 * to and from short.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
    public sealed class People : ValueObject<People>
    {
        public People(short value)
        {
            // Validation runs before the assignment, so a rejected value such as 0 or -3 produces
            // no instance at all, even through the implicit short conversion.
            Validate(value);

            Value = value;
        }

        public short Value 
        { 
            get; 
            private set; 
        }

        private void Validate(short value)
        {
            if(value <= 0)  
            {
                throw new ArgumentOutOfRangeException("The value must be greater than 0.");
            }
        }

        protected override IEnumerable<object> GetValueObjectAttributes()
        {  
            return new List<object>{ Value };
        }

        public override string ToString()
        {
            return Value.ToString();
        }

        public static implicit operator short(People value)
        {
            return value.Value;
        }

        public static implicit operator People(short value)
        {
            return new People(value);
        }
    }
}
