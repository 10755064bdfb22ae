/*
 * Checks that a property value is unique among the objects of the same parent collection. The
 * abstract base passes both validation and invalidation to the business object, with the rule
 * itself as the argument. The generic subclass supplies the sibling scan in DefaultValidate and
 * fills in the error details. The name subclass compares strings case-insensitively and reports a
 * fixed message.
 */
using System;
using System.Collections.Generic;

using VALNOTEC.ProPricer.General;
using VALNOTEC.ProPricer.Model.Core;
using VALNOTEC.Core.Collections;

namespace VALNOTEC.ProPricer.Model.General.Rules
{
	public abstract class BOUniqueKeyRule : BOValidationRule
	{
		#region Constructors

		internal BOUniqueKeyRule()
        {
		}

		#endregion Constructors

		#region Abstract members

		internal abstract void SetErrorInfo(BusinessObject component, ref BOValidationRuleError errorInfo, string errorMessage);

		#endregion Abstract members

		/// <summary>
		/// Invalidation and validation both go to the business object with this rule as the
		/// argument, so the object, not the rule, decides how and when the check runs.
		/// </summary>
		internal override void Invalidate(BusinessObject component)
		{
			component.InvalidateUniqueKeyRule(this);
		}

		sealed internal override bool Validate(BusinessObject component, ref BOValidationRuleError errorInfo)
		{
			return component.ValidateUniqueKeyRule(this, ref errorInfo);
		}

		internal abstract bool DefaultValidate(BusinessObject component, ref BOValidationRuleError errorInfo);

		// Utility method
		internal void SetErrorInfo(BusinessObject component, ref BOValidationRuleError errorInfo)
		{
			// The message comes from the virtual GetErrorMessage, so a subclass such as the name
			// rule changes the text while the invalid-property entry stays the same.
			SetErrorInfo(component, ref errorInfo, GetErrorMessage(component));
		}

		protected virtual string GetErrorMessage(BusinessObject component)
		{
			return ExceptionMessage.Format(BOExceptionMessage.UniquenessViolated, component.ComponentDescription);
		}
	}

	/// <summary>
	///	Provides a validation rule for tracking the uniqueness of a BO property value.
	/// </summary>
	/// <typeparam name="TValue">The type of the value for the BO property.</typeparam>
	/// <requirement id="PPWCF2-3688"/>
	public class BOUniqueKeyRule<TValue> : BOUniqueKeyRule
	{
		#region Constructors

		internal BOUniqueKeyRule(IBOPropertyDescriptor<TValue> property)
			: this(property, null)
		{
		}

		internal BOUniqueKeyRule(IBOPropertyDescriptor<TValue> property, IEqualityComparer<TValue> comparer)
		{
			Property = property;
			// A null comparer falls back to the default equality of TValue, so every instance has
			// a comparer to use.
			this.comparer = (comparer == null) ? EqualityComparer<TValue>.Default : comparer;
		}

		#endregion Constructors

		#region Fields

		public readonly IBOPropertyDescriptor<TValue> Property;
		protected IEqualityComparer<TValue> comparer;

		#endregion Fields

		#region Overrides of BOValidationRule

		protected override bool CoreIsDependentOf(BOPropertyId propertyId)
		{
			return propertyId.IsAnyOf(Property.Id);
		}

		#endregion

		internal override bool DefaultValidate(BusinessObject component, ref BOValidationRuleError errorInfo)
		{
			if (Property.IsUndefined(component))
				return true;

			var value = Property.GetPropertyValue(component);
			// Compares this object's value with every other member of the parent collection,
			// skipping itself by reference so it never matches its own value. The first match ends
			// the scan. Under the name rule, "Alpha" and "alpha" in one collection each fail when
			// validated, and the work per object grows with the collection's size.
			var enumerator = component.ParentCollection.GetInternalIterator().GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					var other = enumerator.Current;
					if (!ReferenceEquals(other, component))
					{
						if (value.Equals(Property.GetPropertyValue(other), comparer))
						{
							SetErrorInfo(component, ref errorInfo);
							return false;
						}
					}
				}
			}
			finally
			{
				// This also runs on the early return, so the iterator is released whether or not a
				// duplicate was found.
				enumerator.Dispose();
			}

			return true;
		}

		internal override void SetErrorInfo(BusinessObject component, ref BOValidationRuleError errorInfo, string errorMessage)
		{
			errorInfo.InvalidProperties.Add(Property.Id,
				Property.GetDescription(component),
				Property.GetGenericValue(component),
				null, null);
			errorInfo.Message = errorMessage;
		}
	}

	/// <summary>
	///	Provides a validation rule for tracking the uniqueness of a BO property value.
	/// </summary>
	/// <requirement id="PPWCF2-3688"/>
	public class BOUniqueNameRule : BOUniqueKeyRule<string>
	{
		#region Constructors

		/// <summary>
		/// Names are compared with ordinal, case-insensitive rules, and the fixed message does not
		/// include the component description.
		/// </summary>
		internal BOUniqueNameRule(IBOPropertyDescriptor<string> nameProperty)
			: base(nameProperty, StringComparer.OrdinalIgnoreCase)
		{
		}

		#endregion Constructors

		protected override string GetErrorMessage(BusinessObject component)
		{
			return BOExceptionMessage.UniquenessViolated_Name;
		}
	}
}
