using System;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.ValueObjects
{
    public sealed class StandardText : TextValue<StandardText>
    {
        /// <summary>
        /// Get a <see cref="StandardText"/> with a maximum length of 255 characters
        /// </summary>
        /// <param name="value">Content of the value</param>
        public StandardText(string value) : base(value) { }

        /// <summary>
        /// <see cref="StandardText"/> has a maximum length equals to 255 characters
        /// </summary>
        /// <returns></returns>
        protected override int GetMaxLength() => 255;

        /// <summary>
        /// Casting a <see cref="StandardText"/> to a string value
        /// </summary>
        /// <param name="value">Object to be casted to string</param>
        /// <returns></returns>
        public static implicit operator string(StandardText value) => value == null ? null : value.Value;

        /// <summary>
        /// Casting a string to a <see cref="StandardText"/> value
        /// </summary>
        /// <param name="value">Object string to be casted to <see cref="StandardText"/></param>
        /// <returns></returns>
        public static implicit operator StandardText(string value) => new StandardText(value);
    }
}
