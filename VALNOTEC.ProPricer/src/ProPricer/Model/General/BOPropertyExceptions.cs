/*
 * Factory methods that build property exceptions with their standard messages, so callers throw a
 * consistent type and text for each kind of rule breach. Value-related failures produce a
 * BOPropertyValueException, which keeps the offending value. Read-only and item-equivalence
 * failures produce a plain BOPropertyException.
 */
namespace VALNOTEC.ProPricer.Model.General
{
	using VALNOTEC.ProPricer.General;
	using VALNOTEC.ProPricer.Model.Core;

	internal static class BOPropertyExceptions
	{
		public static BOPropertyException ReadOnly(IBOComponent component, IBOPropertyDescriptor property)
		{
			return new BOPropertyException(component, property, BOPropertyExceptionMessage.ReadOnly);
		}

		/// <summary>
		/// Only this factory passes isComponentRelated through; every other factory here leaves it
		/// false.
		/// </summary>
		public static BOPropertyValueException InvalidValue(IBOComponent component, IBOPropertyDescriptor property, object value, string message, bool isComponentRelated = false)
		{
			return new BOPropertyValueException(component, property, value, message, null, isComponentRelated);
		}

		public static BOPropertyValueRequiredException ValueRequired(IBOComponent component, IBOPropertyDescriptor property)
		{
			return new BOPropertyValueRequiredException(component, property);
		}

		public static BOPropertyException ValueOutOfRange(IBOComponent component, IBOPropertyDescriptor property, object value, string range)
		{
			// The range text is inserted into the message template. The declared return type is
			// the base class, but the object is a BOPropertyValueException, so a catch or cast can
			// still reach Value.
			return new BOPropertyValueException(component, property, value, ExceptionMessage.Format(BOPropertyExceptionMessage.ValueOutOfRange, new object[]
			{
				range
			}), null, false);
		}

		/// <summary>
		/// The given bound is formatted into the message, while the rejected value travels
		/// separately on the exception's Value.
		/// </summary>
		public static BOPropertyException ValueGreaterThan(IBOComponent component, IBOPropertyDescriptor property, object value, object minValue)
		{
			return new BOPropertyValueException(component, property, value, ExceptionMessage.Format(BOPropertyExceptionMessage.ValueGreaterThan, new object[]
			{
				minValue
			}), null, false);
		}

		public static BOPropertyException ValueGreaterThanOrEqual(IBOComponent component, IBOPropertyDescriptor property, object value, object minValue)
		{
			return new BOPropertyValueException(component, property, value, ExceptionMessage.Format(BOPropertyExceptionMessage.ValueGreaterThanOrEqual, new object[]
			{
				minValue
			}), null, false);
		}

		public static BOPropertyException ValueLessThan(IBOComponent component, IBOPropertyDescriptor property, object value, object maxValue)
		{
			return new BOPropertyValueException(component, property, value, ExceptionMessage.Format(BOPropertyExceptionMessage.ValueLessThan, new object[]
			{
				maxValue
			}), null, false);
		}

		public static BOPropertyException ValueLessThanOrEqual(IBOComponent component, IBOPropertyDescriptor property, object value, object maxValue)
		{
			return new BOPropertyValueException(component, property, value, ExceptionMessage.Format(BOPropertyExceptionMessage.ValueLessThanOrEqual, new object[]
			{
				maxValue
			}), null, false);
		}

		public static BOPropertyException ItemsNotEquivalent(IBOComponent component, IBOPropertyDescriptor property, object value)
		{
			// The value appears only inside the message text, because this builds a plain
			// BOPropertyException, which has no Value property.
			return new BOPropertyException(component, property, ExceptionMessage.Format(BOPropertyExceptionMessage.ItemsNotEquivalent, new object[]
			{
				value
			}));
		}
	}
}
