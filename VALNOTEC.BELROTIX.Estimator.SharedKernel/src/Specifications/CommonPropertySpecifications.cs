/*
 * Offers factory methods for the shared property specifications, so callers can build and combine
 * checks with And, Or and Not. Some specs are true when a value is bad: max length reached,
 * invalid characters, less than zero, max length exceeded or at most zero. Others are true when it
 * is good: the ranges, email format, array membership, period order and minimum.
 */
namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Specifications
{
	using System;

	public static class CommonPropertySpecifications
	{
		/// <summary>
		/// A Guid cannot be null, so this spec is true only for Guid.Empty.
		/// </summary>
		public static IdValueIsEmptySpecification GetIdValueIsNullOrEmptySpecification() =>
			new IdValueIsEmptySpecification();

		/// <summary>
		/// The byte parameter caps the limit at 255.
		/// </summary>
		public static NameHasReachedMaxLengthSpecification GetNameHasReachedMaxLengthSpecification(byte maxLength) =>
			new NameHasReachedMaxLengthSpecification(maxLength);

		public static TextValueIsNullOrEmptySpecification GetTextValueIsNullOrEmptySpecification() =>
			new TextValueIsNullOrEmptySpecification();

		public static TextHasReachedMaxLengthSpecification GetTextHasReachedMaxLengthSpecification(int maxLength) =>
			new TextHasReachedMaxLengthSpecification(maxLength);

		public static TextHasInvalidCharactersSpecification GetTextHasInvalidCharactersSpecification() =>
			new TextHasInvalidCharactersSpecification();

		public static TextIsContainedWithinParentesisSpecification GetTextIsContainedWithinParentesisSpecification() =>
			new TextIsContainedWithinParentesisSpecification();

		/// <summary>
		/// Both limits are inclusive: with 1 and 10, the values 1 and 10 pass and 11 fails.
		/// </summary>
		public static ValueIsWithinValidRangeSpecification GetValueIsWithinValidRangeSpecification(int minimumLimit, int maximumLimit) =>
			new ValueIsWithinValidRangeSpecification(minimumLimit, maximumLimit);

		public static FloatingPointValueIsWithinValidRangeSpecification GetFloatingPointValueIsWithinValidRangeSpecification(double minimumLimit, double maximumLimit) =>
			new FloatingPointValueIsWithinValidRangeSpecification(minimumLimit, maximumLimit);

		public static MaxLengthValueExceededItsLimitSpecification GetMaxLengthValueExceededSpecification(int maximumLimit) =>
			new MaxLengthValueExceededItsLimitSpecification(maximumLimit);

		public static MaxLengthValueIsLessEqualsZeroSpecification GetMaxLengthValueIsLessEqualsZeroSpecification() =>
			new MaxLengthValueIsLessEqualsZeroSpecification();

		/// <summary>
		/// Fixes the end date now; the spec is later called with a start date.
		/// </summary>
		public static PeriodStartDateIsEarlierThanOrEqualToEndDate GetPeriodStartDateIsEarlierThanOrEqualToEndDate(DateTime endDate) =>
			new PeriodStartDateIsEarlierThanOrEqualToEndDate(endDate);

		/// <summary>
		/// Fixes the start date now; the spec is later called with an end date.
		/// </summary>
		public static PeriodEndDateIsLaterThanOrEqualToStartDate GetPeriodEndDateIsLaterThanOrEqualToStartDate(DateTime startDate) =>
			new PeriodEndDateIsLaterThanOrEqualToStartDate(startDate);

		/// <summary>
		/// Throws ArgumentNullException for a null array.
		/// </summary>
		public static StringValueIsContainedWithinArray GetStringValueIsContainedWithinArray(string[] array) =>
			new StringValueIsContainedWithinArray(array);

		public static ValidEmailFormat GetValidEmailFormatSpecification() => new ValidEmailFormat();

		public static ValueIsLessZeroSpecification GetValueIsLessZeroSpecification() => new ValueIsLessZeroSpecification();

        public static ValuesIsGreaterThanOrEqualToMinimumSpecification GetValuesIsGreaterThanOrEqualToMinimum(int minimum) => new ValuesIsGreaterThanOrEqualToMinimumSpecification(minimum);
    }
}
