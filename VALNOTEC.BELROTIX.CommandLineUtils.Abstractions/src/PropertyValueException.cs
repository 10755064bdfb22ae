/*
 * Validation failures share the abstract base so that one catch handles them all; each sealed
 * subclass builds its message by appending fixed text to the property name, e.g. "Email" gives
 * "Email is required."
 */
using System;

namespace VALNOTEC.BELROTIX.CommandLineUtils.Abstractions
{
    public abstract class PropertyValueException : Exception
    {
        public PropertyValueException(string message) : base(message)
        {
        }
    }

    public sealed class PropertyValueIsToLongException : PropertyValueException
    {
        public PropertyValueIsToLongException(string propertyName)
            : base(propertyName + " is too long.")
        {

        }
    }

    public sealed class PropertyValueIsRequiredException : PropertyValueException
    {
        public PropertyValueIsRequiredException(string propertyName)
            : base(propertyName + " is required.")
        {

        }
    }

    /// <summary>
    /// ValidationHelpers throws this when an email, file name or URL check fails.
    /// </summary>
    public sealed class PropertyValueIsInvalidException : PropertyValueException
    {
        public PropertyValueIsInvalidException(string propertyName)
            : base(propertyName + " is invalid.")
        {

        }
    }

    /// <summary>
    /// Thrown by EnsureAllValidCharacters, where a backslash is the only rejected character.
    /// </summary>
    public sealed class PropertyValueHasInvalidCharactersException : PropertyValueException
    {
        public PropertyValueHasInvalidCharactersException(string propertyName)
            : base(propertyName + " has invalid characters.")
        {

        }
    }

    /// <summary>
    /// Thrown by EnsureIsNotContainedInParentheses, which is part of the user name checks.
    /// </summary>
    public sealed class PropertyValueCannotBeEnclosedInParenthesesException : PropertyValueException
    {
        public PropertyValueCannotBeEnclosedInParenthesesException(string propertyName)
            : base(propertyName + " cannot be text enclosed in parentheses.")
        {

        }
    }
}
