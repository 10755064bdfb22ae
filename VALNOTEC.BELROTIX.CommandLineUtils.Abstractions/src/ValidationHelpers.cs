/*
 * Extension methods that check strings and Guids and throw a PropertyValueException subclass
 * naming the property; each composite Ensure method runs its checks in order, so the first failing
 * check decides which exception is thrown.
 */
using System;

namespace VALNOTEC.BELROTIX.CommandLineUtils.Abstractions
{
    public static class ValidationHelpers
    {
        public static bool HasInvalidCharacters(this string value)
        {
            char[] invalidArgumentValueCharacters = new char[] { '\\' };

            // For a null value the lifted comparison of a null int? is false, so null counts as
            // having no invalid characters; "a\b" gives index 1 and true.
            return value?.IndexOfAny(invalidArgumentValueCharacters) >= 0;
        }

        public static void EnsureHasValue(this string value, string propertyName)
        {
            // Passes an overload a factory that builds PropertyValueIsRequiredException for this
            // property.
            value.EnsureHasValue(() => new PropertyValueIsRequiredException(propertyName));
        }

        public static void EnsureMaxLength(this string value, int length, string propertyName)
        {
            value.EnsureMaxLength(length, () => new PropertyValueIsToLongException(propertyName));
        }

        public static void EnsureIsNotContainedInParentheses(this string value, string propertyName)
        {
            value.EnsureIsNotContainedWithinParenthesis(() => new PropertyValueCannotBeEnclosedInParenthesesException(propertyName));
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
            // Presence is checked first, then the 255 length limit, then the email format.
            value.EnsureHasValue(propertyName);

            value.EnsureMaxLength(255, propertyName);

            if (value.IsValidEmail() == false)
            {
                throw new PropertyValueIsInvalidException(propertyName);
            }
        }

        public static void EnsureValidUserName(this string value, string propertyName = "User Name")
        {
            value.EnsureHasValue(propertyName);

            value.EnsureMaxLength(255, propertyName);

            // User names are checked for presence, length up to 255, no backslash and not wrapped
            // in parentheses, in that order.
            value.EnsureAllValidCharacters(propertyName);

            value.EnsureIsNotContainedInParentheses(propertyName);
        }

        public static void EnsureValidPassword(this string value, string propertyName = "Password")
        {
            value.EnsureHasValue(propertyName);

            // Passwords get only presence and the 255 limit, with no character checks.
            value.EnsureMaxLength(255, propertyName);
        }

        public static void EnsureValidFileName(this string value, string propertyName = "FileName")
        {
            value.EnsureHasValue(propertyName);

            // Presence is checked before format, so a failure there throws the required exception
            // rather than the invalid one.
            value.EnsureValidFileName(() => new PropertyValueIsInvalidException(propertyName));
        }

        public static void EnsureValidId(this Guid id, string propertyName)
        {
            // A failed Guid check is reported as required, through the Guid overload that takes an
            // exception factory.
            id.EnsureHasValue(() => new PropertyValueIsRequiredException(propertyName));
        }

        public static void EnsureValidUrl(this string value, string propertyName = "URL")
        {
            value.EnsureHasValue(propertyName);

            value.EnsureValidUrl(() => new PropertyValueIsInvalidException(propertyName));
        }
    }
}
