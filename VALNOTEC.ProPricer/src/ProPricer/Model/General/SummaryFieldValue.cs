/*
 * Holds one summary field value as a single object: null, a list value, text, a number or a date,
 * with typed views of it. Construction normalizes input: empty text becomes no value, and dates
 * are converted to day units. Equality compares the stored objects, and Equals also accepts raw
 * values by wrapping them first. Implicit conversions build values from each supported kind.
 */
using VALNOTEC.Core;
using VALNOTEC.ProPricer.Data;
using System;

namespace VALNOTEC.ProPricer.Model.General
{
	[System.Diagnostics.DebuggerStepThrough]
	public struct SummaryFieldValue : IEquatable<SummaryFieldValue>
	{
		#region Fields

		private object value;

		#endregion


		#region Constructors

		public SummaryFieldValue(ISummaryFieldValue value)
			: this()
		{
			Initialize(value);
		}

		public SummaryFieldValue(string value)
			: this()
		{
			Initialize(value);
		}

		public SummaryFieldValue(double value)
			: this()
		{
			Initialize(value);
		}

		public SummaryFieldValue(TimeFrame value)
			: this()
		{
			Initialize(value);
		}

		/// <summary>
		/// Checks the runtime type in the same order as the typed constructors; null leaves an
		/// empty value and any other type throws InvalidCastException.
		/// </summary>
		public SummaryFieldValue(object value)
			: this()
		{
			if (value == null)
				return;

			var x1 = value as ISummaryFieldValue;
			if (x1 != null)
			{
				Initialize(x1);
				return;
			}

			var x2 = value as string;
			if (x2 != null)
			{
				Initialize(x2);
				return;
			}

			if (value is double)
			{
				var x3 = (double)value;
				Initialize(x3);
				return;
			}

			if (value is TimeFrame)
			{
				var x4 = (TimeFrame)value;
				Initialize(x4);
				return;
			}

			throw new InvalidCastException();
		}

		private void Initialize(ISummaryFieldValue value)
		{
			this.value = value;
		}

		private void Initialize(string value)
		{
			// Empty text is stored as null, so HasValue is false and Type reports Empty.
			this.value = (value != string.Empty) ? value : null;
		}

		private void Initialize(double value)
		{
			this.value = value;
		}

		private void Initialize(TimeFrame value)
		{
			// Dates are stored after conversion to day units, so Date returns the converted
			// TimeFrame.
			this.value = value.ConvertTo(TimeUnit.Day);
		}

		#endregion


		#region Specific Properties

		public Title Title
		{
			get { return value as Title; }
		}

		public SummaryFieldStandardValue StandardValue
		{
			get { return value as SummaryFieldStandardValue; }
		}

		public ISummaryFieldValue ListValue
		{
			get { return value as ISummaryFieldValue; }
		}

		public string Text
		{
			get { return value as string; }
		}

		public double? Number
		{
			// The as-cast yields null unless the stored object is a boxed double.
			get { return value as double?; }
		}

		public TimeFrame? Date
		{
			get { return value as TimeFrame?; }
		}

		public SummaryFieldValueType Type
		{
			// Tests run from null through Title, standard value, text and number; any stored
			// object matching none of them is reported as Date.
			get
			{
				if (value == null)
					return SummaryFieldValueType.Empty;

				if (value is Title)
					return SummaryFieldValueType.Title;

				if (value is SummaryFieldStandardValue)
					return SummaryFieldValueType.StandardValue;

				if (value is string)
					return SummaryFieldValueType.Text;

				if (value is double)
					return SummaryFieldValueType.Number;

				return SummaryFieldValueType.Date;
			}
		}

		public bool HasValue
		{
			get { return value != null; }
		}

		public object Value
		{
			get { return value; }
		}

		public string Description
		{
			// Only list values carry a description; text, numbers and dates give null.
			get { return ListValue?.Description; }
		}

		public static readonly SummaryFieldValue Empty = new SummaryFieldValue();

		#endregion


		#region Overridden Methods

		public override string ToString()
		{
			// List values print their Value string, and numbers use the current culture's double
			// formatting.
			if (value == null)
				return string.Empty;

			var x1 = value as ISummaryFieldValue;
			if (x1 != null)
				return x1.Value;

			var x2 = value as string;
			if (x2 != null)
				return x2;

			double x3;
			object temp = value;
			if (temp is double)
			{
				x3 = (double)temp;
				return x3.ToString();
			}

			return ((TimeFrame)value).ToString();
		}

		#endregion


		#region Comparison

		public override int GetHashCode()
		{
			return HashHelper.GetHashCode(value);
		}

		public override bool Equals(object obj)
		{
			// A null argument equals only an empty value.
			if (obj == null)
				return value == null;

			if (obj is SummaryFieldValue)
			{
				var x = (SummaryFieldValue)obj;
				return Equals(x);
			}

			// Raw values are wrapped so they get the same normalization, e.g. comparing Empty with
			// "" is true because "" is stored as null.
			var x1 = obj as ISummaryFieldValue;
			if (x1 != null)
				return Equals(new SummaryFieldValue(x1));

			var x2 = obj as string;
			if (x2 != null)
				return Equals(new SummaryFieldValue(x2));

			double x3;
			TimeFrame x4;
			object temp = obj;
			if (temp is double)
			{
				x3 = (double)temp;
				return Equals(new SummaryFieldValue(x3));
			}

			temp = obj;
			if (temp is TimeFrame)
			{
				x4 = (TimeFrame)temp;
				return Equals(new SummaryFieldValue(x4));
			}

			return false;
		}

		public bool Equals(SummaryFieldValue other)
		{
			// Reference equality covers two empty values; otherwise the stored object's own Equals
			// decides, so a number never equals text.
			if (value == other.value)
				return true;

			if (value == null || other.value == null)
				return false;

			return value.Equals(other.value);
		}

		public static bool operator ==(SummaryFieldValue x, SummaryFieldValue y)
		{
			return x.Equals(y);
		}

		public static bool operator !=(SummaryFieldValue x, SummaryFieldValue y)
		{
			return !(x.Equals(y));
		}

		public static implicit operator SummaryFieldValue(Title x)
		{
			return new SummaryFieldValue((ISummaryFieldValue)x);
		}

		public static implicit operator SummaryFieldValue(SummaryFieldStandardValue x)
		{
			return new SummaryFieldValue((ISummaryFieldValue)x);
		}

		public static implicit operator SummaryFieldValue(string x)
		{
			return new SummaryFieldValue(x);
		}

		public static implicit operator SummaryFieldValue(double x)
		{
			return new SummaryFieldValue(x);
		}

		public static implicit operator SummaryFieldValue(TimeFrame x)
		{
			return new SummaryFieldValue(x);
		}

		#endregion
	}
}
