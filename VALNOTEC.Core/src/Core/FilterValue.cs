/*
 * Represents a filter criterion that holds either one concrete non-null value or the wildcard Any,
 * which matches everything. A default struct has hasValue false, so an uninitialised
 * FilterValue<T> is Any, and only the constructor sets a value. Two Any instances are equal to
 * each other and to the Any.Value object. Comparing with == against a plain T is a match test
 * rather than equality. The static FilterValue class adds extensions over FilterValue<T>?, where
 * null means no filter at all, which is distinct from Any.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace VALNOTEC.Core
{
	[DebuggerDisplay("{ToString(),nq}")]
	public struct FilterValue<T> : IEquatable<FilterValue<T>>
	{
		/// <summary>
		/// Runs once per closed type on first use, and an exception here surfaces as a
		/// TypeInitializationException, so FilterValue&lt;int?&gt; fails as soon as it is touched.
		/// </summary>
		static FilterValue()
		{
			Type t = typeof(T);

			if (t.IsValueType && t.IsGenericType)
			{
				Type genericType = t.GetGenericTypeDefinition();

				if (genericType == typeof(Nullable<>))
				{
					throw new ArgumentException("Type may not be Nullable.");
				}
				else if (genericType == typeof(Optional<>))
				{
					throw new ArgumentException("Type may not be Optional.");
				}
			}
		}

		/// <summary>
		/// Rejecting null means hasValue is true only alongside a non-null value for reference
		/// types; for value types the check never fires.
		/// </summary>
		public FilterValue(T value)
		{
			if (value == null) throw new ArgumentNullException("value");
			this.hasValue = true;
			this.value = value;
		}
			
		private bool hasValue;
		private T value;

		public bool IsAny { get { return !this.hasValue; } }
		public T Value
		{
			get
			{
				if (!this.hasValue) throw new InvalidOperationException("Value is undefined.");
				return this.value;
			}
		}

		public T ToValue(T anySubstitute)
		{
			if (!this.hasValue)
				return anySubstitute;

			return this.value;
		}

		/// <summary>
		/// The double cast through object compiles for any T but throws InvalidCastException at run
		/// time when the value is not a U; Any maps to Any without a cast.
		/// </summary>
		public FilterValue<U> To<U>()
			where U : class
		{
			if (!this.hasValue)
				return FilterValue<U>.Any;

			return new FilterValue<U>((U)(object)this.value);
		}

		public bool Equals(FilterValue<T> other)
		{
			if (this.hasValue)
				return other.hasValue && EqualityComparer<T>.Default.Equals(this.value, other.value);
			else
				return !other.hasValue;
		}
		public override bool Equals(object obj)
		{
			if (obj is FilterValue<T>)
				return this.Equals((FilterValue<T>)obj);
			else
				return obj == (object)VALNOTEC.Core.Any.Value && this.IsAny;
		}

		public override int GetHashCode()
		{
			return (this.IsAny == false)
				? HashHelper.GetHashCode<T>(this.value)
				: VALNOTEC.Core.Any.Value.GetHashCode();
		}

		public static bool operator ==(FilterValue<T> x, FilterValue<T> y) { return x.Equals(y); }
		public static bool operator !=(FilterValue<T> x, FilterValue<T> y) { return !x.Equals(y); }


		public bool Matches(T value)
		{
			return this.IsAny || EqualityComparer<T>.Default.Equals(this.value, value);
		}

		/// <summary>
		/// Unlike the FilterValue overloads, this is a match test: Any == 5 is true, and a filter
		/// on 3 == 5 is false.
		/// </summary>
		public static bool operator ==(FilterValue<T> x, T y) { return x.Matches(y); }
		public static bool operator !=(FilterValue<T> x, T y) { return !x.Matches(y); }

		public static implicit operator FilterValue<T>(Any x) { return Any; }
		public static FilterValue<T> Any { get { return new FilterValue<T>(); } }

		public override string ToString()
		{
			if (this.IsAny == false)
				return (this.value == null) ? null : this.value.ToString();
			else
				return "(Any)";
		}

	}

	public static class FilterValue
	{
		public static bool IsAny<T>(this FilterValue<T>? value)
		{
			return (value == null) ? false : value.Value.IsAny;
		}
		public static bool IsValue<T>(this FilterValue<T>? value)
		{
			return (value == null) ? false : !value.Value.IsAny;
		}
		public static T GetValue<T>(this FilterValue<T>? value)
		{
			return value.Value.Value;
		}
		public static FilterValue<T>? ToFilterValue<T>(this T value)
		{
			return (value == null) ? default(FilterValue<T>?) : (FilterValue<T>?)new FilterValue<T>(value);
		}
		public static FilterValue<T>? ToFilterValue<T>(this T? value)
			where T : struct
		{
			return (value == null) ? default(FilterValue<T>?) : (FilterValue<T>?)new FilterValue<T>(value.Value);
		}

		/// <summary>
		/// anySubstitute is a sentinel that is turned into Any. With 0 as the sentinel, 0 gives
		/// Any, 5 gives a filter on 5, and null gives no filter.
		/// </summary>
		public static FilterValue<T>? ToFilterValue<T>(this T value, T anySubstitute)
		{
			if (value == null)
				return null;

			if (EqualityComparer<T>.Default.Equals(value, anySubstitute))
				return Any.Value;

			return new FilterValue<T>(value);
		}

		public static FilterValue<T>? ToFilterValue<T>(this T? value, T anySubstitute)
			where T : struct
		{
			if (value == null)
				return null;

			if (EqualityComparer<T>.Default.Equals(value.Value, anySubstitute))
				return Any.Value;

			return new FilterValue<T>(value.Value);
		}
	}
}
