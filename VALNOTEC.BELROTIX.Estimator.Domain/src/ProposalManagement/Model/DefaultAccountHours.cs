/*
 * Holds a default number of account hours as a value object. Values outside 1 to 744 are rejected
 * when the object is built, and equality depends only on Value.
 */
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications;
using System;
using System.Collections.Generic;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
  public sealed class DefaultAccountHours : ValueObject<DefaultAccountHours>
  {
    public DefaultAccountHours(short value)
    {
      Validate(value);
      Value = value;
    }

    public short Value { get; private set; }

    private void Validate(short value)
    {
      // Validation runs before Value is assigned, so an instance whose value fails the range check
      // is never created.
      if (CommonPropertySpecifications.GetValueIsWithinValidRangeSpecification(1, 744).Not().IsSatisfiedBy(value))
        throw new ArgumentOutOfRangeException("Default Account Hours is out of range (Valid range: [1 - 744]).");
    }

    protected override IEnumerable<object> GetValueObjectAttributes()
    {
      return new List<object> { Value };
    }
  }
}
