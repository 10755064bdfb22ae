/*
 * Extension checks on strings and Guids that throw the PropertyValueException types, named with
 * the given property. The composite checks run their rules in a fixed order, so the first failed
 * rule decides which exception the caller sees. In every composite check the required test runs
 * first.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public static class ValidationHelpers
    {
        public static bool HasInvalidCharacters(this string value)
        {
            // Only the backslash counts as invalid. For a null string, IndexOfAny yields null, and
            // null >= 0 is false, so null passes.
            return value?.IndexOfAny(new char[] { '\\' }) >= 0;
        }
        public static void EnsureHasValue(this string value, string propertyName)
        {
            value.EnsureHasValue(() => new PropertyValueIsRequiredException(propertyName));
        }
        public static void EnsureMaxLength(this string value, int length, string propertyName)
        {
            value.EnsureMaxLength(length, () => new PropertyValueIsToLongException(propertyName));
        }
        public static void EnsureIsNotContainedWithinParenthesis(this string value, string propertyName)
        {
            value.EnsureIsNotContainedWithinParenthesis(() => new PropertyValueCannotBeWithinParenthesisException(propertyName));
        }
        public static void EnsureAllValidCharacters(this string value, string propertyName)
        {
            if (value.HasInvalidCharacters())
            {
                throw new PropertyValueHasInvalidCharactersException(propertyName);
            }
        }
        public static void EnsureValidEmail(this string value, string propertyName = "Email")
        {
            value.EnsureHasValue(propertyName);
            value.EnsureMaxLength(255, propertyName);
            // The format is checked last, after presence and the 255-character limit.
            if (!value.IsValidEmail())
            {
                throw new PropertyValueIsInvalidException(propertyName);
            }
        }
        public static void EnsureValidUserName(this string value, string propertyName = "User Name")
        {
            value.EnsureHasValue(propertyName);
            value.EnsureMaxLength(255, propertyName);
            value.EnsureAllValidCharacters(propertyName);
            // Rejects text enclosed in parentheses, after the presence, length and backslash
            // checks.
            value.EnsureIsNotContainedWithinParenthesis(propertyName);
        }
        public static void EnsureValidPassword(this string value, string propertyName = "Password")
        {
            value.EnsureHasValue(propertyName);
            value.EnsureMaxLength(255, propertyName);
        }
        public static void EnsureValidFileName(this string value, string propertyName = "FileName")
        {
            value.EnsureHasValue(propertyName);
            // The file-name rule runs only once the value is known to be present.
            value.EnsureValidFileName(() => new PropertyValueIsInvalidException(propertyName));
        }
        public static void EnsureValidId(this Guid id, string propertyName)
        {
            id.EnsureHasValue(() => new PropertyValueIsRequiredException(propertyName));
        }
    }
}
