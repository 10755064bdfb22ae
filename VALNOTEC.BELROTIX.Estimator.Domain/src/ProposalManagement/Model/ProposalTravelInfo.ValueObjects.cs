/*
 * Defines two validated value objects used by the travel settings: a people-per-car count held as
 * a byte and a per-diem rate factor held as a double. Each one checks its range in the
 * constructor, compares by its single Value, and converts implicitly in both directions. Because
 * of that, assigning an out-of-range number to either type through the implicit conversion throws.
 */
using System;
using System.Collections.Generic;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications;
using VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects;

namespace VALNOTEC.BELROTIX.Estimator.Domain.ProposalManagement.Model
{
	public sealed class TravelInfoPeoplePerCar : ValueObject<TravelInfoPeoplePerCar>
	{
		public TravelInfoPeoplePerCar(byte value)
		{
			Validate(value);
			Value = value;
		}

		public byte Value { get; private set; }

		private void Validate(byte value)
		{
			// The range specification is negated, so IsSatisfiedBy is true for values outside 1 to
			// 5. For example, 0 or 6 throws, while 3 passes.
			var criteria = CommonPropertySpecifications.GetValueIsWithinValidRangeSpecification(1, 5).Not();
			if (criteria.IsSatisfiedBy(value))
				throw new ArgumentOutOfRangeException("People Per Car is out of range (Valid range: [1 - 5]).");
		}

		protected override IEnumerable<object> GetValueObjectAttributes()
		{
			return new List<object> {Value};
		}

		public static implicit operator byte(TravelInfoPeoplePerCar value)
		{
			return value.Value;
		}

		/// <summary>
		/// Runs the constructor, so the range check applies to every implicit byte assignment.
		/// </summary>
		public static implicit operator TravelInfoPeoplePerCar(byte value)
		{
			return new TravelInfoPeoplePerCar(value);
		}
	}

	public sealed class PerDiemRateFactor : ValueObject<PerDiemRateFactor>
	{
		public PerDiemRateFactor(double value)
		{
			Validate(value);
			Value = value;
		}

		public double Value { get; private set; }

		private void Validate(double value)
		{
			// Uses the same negated pattern for doubles, so a value outside 0.0 to 1.0, such as
			// 1.5, throws.
			var criteria = CommonPropertySpecifications.GetFloatingPointValueIsWithinValidRangeSpecification(0.0, 1.0).Not();
			if (criteria.IsSatisfiedBy(value))
				throw new ArgumentOutOfRangeException("Value is out of range (Valid range: [0 - 1]).");
		}

		protected override IEnumerable<object> GetValueObjectAttributes()
		{
			return new List<object> {Value};
		}

		public static implicit operator double(PerDiemRateFactor value)
		{
			return value.Value;
		}

		public static implicit operator PerDiemRateFactor(double value)
		{
			return new PerDiemRateFactor(value);
		}
	}
}
