/*
 * Holds the decimal precision used for equivalent head values as a byte value object. Values
 * outside 0 to 12 are rejected when the object is built, and equality depends only on Value.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
  public sealed class EquivalentHeadDecimalPrecision : ValueObject<EquivalentHeadDecimalPrecision>
  {
    public EquivalentHeadDecimalPrecision(byte value)
    {
      Validate(value);
      Value = value;
    }

    public byte Value { get; private set; }

    private void Validate(byte value)
    {
      if (CommonPropertySpecifications.GetValueIsWithinValidRangeSpecification(0, 12).Not().IsSatisfiedBy(value))
        throw new ArgumentOutOfRangeException("Equivalent Head Decimal Precision is out of range (Valid range: [0 - 12]).");
    }

    protected override IEnumerable<object> GetValueObjectAttributes()
    {
      return new List<object> { Value };
    }

    /// <summary>
    /// Lets an instance be passed wherever a byte is expected, by reading its Value.
    /// </summary>
    public static implicit operator byte(EquivalentHeadDecimalPrecision value)
    {
      return value.Value;
    }

    /// <summary>
    /// Conversion from a byte goes through the constructor, so assigning 13 throws instead of
    /// producing an instance.
    /// </summary>
    public static implicit operator EquivalentHeadDecimalPrecision(byte value)
    {
      return new EquivalentHeadDecimalPrecision(value);
    }
  }
}
