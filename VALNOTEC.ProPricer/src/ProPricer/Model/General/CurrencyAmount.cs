using System;
using System.Diagnostics;
using VALNOTEC.Core;

namespace VALNOTEC.ProPricer.Model.General
{
    /// <summary>
    /// Represents a value of an amount based on a specific currency.
    /// 
    /// The structure provides a basic precision for strongly typed money-related quantities.
    /// </summary>
    [DebuggerDisplay("{ToString(),nq}")]
    public struct CurrencyAmount : IEquatable<CurrencyAmount>
    {
        /// <summary>
        /// The default value has no currency, so HasValue is false. Since the constructor rejects a
        /// null currency, only default instances are undefined.
        /// </summary>
        public static readonly CurrencyAmount Null = default(CurrencyAmount);

        //! Declarations !//

        private double value;
        private Currency currency;

        //! Class Interface Methods !//

        /// <summary>
        /// Initializes a new instance of the <see cref="CurrencyAmount"/> class.
        /// </summary>
        /// <param name="value">A value of the amount.</param>
        /// <param name="currency">The currency instance.</param>
        public CurrencyAmount(double value, Currency currency)
        {
            // A null currency would make the amount indistinguishable from Null, so it is rejected
            // here.
            if (currency == null)
            {
                throw new ArgumentNullException(nameof(currency));
            }
            this.value = value;
            this.currency = currency;
        }

        /// <summary>
        /// Gets a value indicating whether the instance has a defined value and currency.
        /// </summary>
        public bool HasValue => this.currency != null;

        /// <summary>
        /// Gets the value of the amount.
        /// </summary>
        /// <exception cref="InvalidOperationException">
        /// The <see cref="HasValue"/> property is <c>false</c>.
        /// </exception>
        public double Value
        {
            get
            {
                // Reading Value on Null throws instead of returning 0, so check HasValue first.
                if (!this.HasValue)
                {
                    throw new InvalidOperationException("Value is undefined.");
                }
                return this.value;
            }
        }

        /// <summary>
        /// Gets the <see cref="Currency"/> instance.
        /// </summary>
        public Currency Currency => this.currency;

        /// <summary>
        /// Returns the hash code for this instance.
        /// </summary>
        /// <returns>A 32-bit signed integer that is the hash code for this instance.</returns>
        public override int GetHashCode()
        {
            // Undefined amounts all hash to 0, which matches Equals: any two default instances
            // compare equal.
            if (!this.HasValue)
            {
                return 0;
            }

            return HashHelper.Combine(
                this.value.GetHashCode(),
                this.currency.GetHashCode()
            );
        }

        /// <summary>
        /// Indicates whether this instance and a specified object are equal.
        /// </summary>
        /// <param name="obj">The object to compare with the current instance.</param>
        /// <returns>
        /// true if obj and this instance are the same type and represent the same value;
        /// otherwise, false.
        /// </returns>
        public override bool Equals(object obj)
        {
            return obj is CurrencyAmount && this.Equals((CurrencyAmount)obj);
        }

        /// <summary>
        /// Indicates whether the current object is equal to another object of the same type.
        /// </summary>
        /// <param name="other">The object to compare with the current instance.</param>
        /// <returns>
        /// true if the current object is equal to the other parameter; otherwise, false.
        /// </returns>
        public bool Equals(CurrencyAmount other)
        {
            // Both parts must match, so 10 in one currency never equals 10 in another.
            return this.currency == other.currency && this.value == other.value;
        }

        /// <summary>
        /// Determines whether two specified instances of <see cref="CurrencyAmount"/>
        /// are equal.
        /// </summary>
        /// <param name="x">The first <see cref="CurrencyAmount"/>.</param>
        /// <param name="y">The second <see cref="CurrencyAmount"/>.</param>
        /// <returns>True if left and right are equal; otherwise, false.</returns>
        public static bool operator ==(CurrencyAmount x, CurrencyAmount y) => x.Equals(y);

        /// <summary>
        /// Determines whether two specified instances of <see cref="CurrencyAmount"/> 
        /// are not equal.
        /// </summary>
        /// <param name="x">The first <see cref="CurrencyAmount"/>.</param>
        /// <param name="y">The second <see cref="CurrencyAmount"/>.</param>
        /// <returns>True if left and right are not equal; otherwise, false.</returns>
        public static bool operator !=(CurrencyAmount x, CurrencyAmount y) => !x.Equals(y);

        /// <summary>
        /// Defines an implicit conversion from a <see cref="DBNull"/> value.
        /// </summary>
        public static implicit operator CurrencyAmount(DBNull x)
        {
            // Lets a database null be assigned directly, yielding Null.
            return CurrencyAmount.Null;
        }

        /// <summary>
        /// Compares the specified <see cref="CurrencyAmount"/> with the specified
        /// <see cref="DBNull"/>.
        /// </summary>
        /// <returns>
        /// true if both are null references; otherwise, false.
        /// </returns>
        public static bool operator ==(CurrencyAmount x, DBNull y) => !x.HasValue;

        /// <summary>
        /// Compares the specified <see cref="CurrencyAmount"/> with the specified
        /// <see cref="DBNull"/>.
        /// </summary>
        /// <returns>
        /// true if both are not null references; otherwise, false.
        /// </returns>
        public static bool operator !=(CurrencyAmount x, DBNull y) => x.HasValue;

        /// <summary>
        /// Returns a string representation of the current <see cref="CurrencyAmount"/>.
        /// </summary>
        /// <returns>
        /// A string that represents the current object.
        /// </returns>
        public override string ToString()
        {
            if (!this.HasValue)
            {
                // Undefined amounts give null, not an empty string, so callers must handle a null
                // result.
                return null;
            }
            // The double is formatted with the current culture. For example, 12.5 with a currency
            // named EUR gives "12.5 EUR", or "12,5 EUR" under a comma-decimal culture.
            return this.value + " " + this.currency.Name;
        }
    }
}
