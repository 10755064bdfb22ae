/*
 * Validation exceptions that share one abstract base, so callers can catch all of them together.
 * Each subclass builds its message from the property name it is given, for example "Database name
 * is required." or "Script file name is invalid.". The ValidationHelpers checks create and throw
 * these exceptions.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public abstract class PropertyValueException : Exception
    {
        public PropertyValueException(string message) : base(message)
        {
        }
    }
    /// <summary>
    /// Created by EnsureMaxLength in ValidationHelpers for its length check.
    /// </summary>
    public sealed class PropertyValueIsToLongException : PropertyValueException
    {
        public PropertyValueIsToLongException(string propertyName) : base($"{propertyName} is too long.")
        {
        }
    }
    public sealed class PropertyValueIsRequiredException : PropertyValueException
    {
        public PropertyValueIsRequiredException(string propertyName) : base($"{propertyName} is required.")
        {
        }
    }
    public sealed class PropertyValueIsInvalidException : PropertyValueException
    {
        public PropertyValueIsInvalidException(string propertyName) : base($"{propertyName} is invalid.")
        {
        }
    }
    /// <summary>
    /// Thrown when HasInvalidCharacters finds a backslash.
    /// </summary>
    public sealed class PropertyValueHasInvalidCharactersException : PropertyValueException
    {
        public PropertyValueHasInvalidCharactersException(string propertyName) : base($"{propertyName} has invalid characters.")
        {
        }
    }
    public sealed class PropertyValueCannotBeWithinParenthesisException : PropertyValueException
    {
        public PropertyValueCannotBeWithinParenthesisException(string propertyName) : base($"{propertyName} cannot be text enclosed in parentheses.")
        {
        }
    }
}
