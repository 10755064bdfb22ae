/*
 * Describes the registration key option. Its default is the key already in the context, and
 * assignment accepts only text in the expected key shape, storing it under "RegistrationKey".
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using System;

namespace VALNOTEC.BELROTIX.PP9WebAPI.Configuration.ConsoleApp
{
    public sealed class RegistrationKeyCommandParameter : CommandParameter
    {
        public RegistrationKeyCommandParameter()
            : base(Name, "Registration Key", "BELROTIX 9 Web API registration key.", "-k|--key <registrationkey>")
        {
        }

        protected override string GetDefaultValueCore(ICommandContext context)
        {
            return context.GetContextData<string>(Name);
        }

        protected override void AssignParameterCore(ICommandContext context, string value)
        {
            ValidationHelpers.EnsureHasValue(value, Name);
            if (!IsValidRegistrationKey(value))
                throw new ArgumentException("Invalid " + this.DisplayName + ".");
            context.SetContextData<string>(Name, value);
        }

        static bool IsValidRegistrationKey(string value)
        {
            return BelroTixKeyFormat.IsFormatValid(value);
        }

        public static readonly string Name = "RegistrationKey";

        /// <summary>
        /// Checks shape only, never content: the key must be 32 characters long and split on '-'
        /// into five groups of 5, 6, 6, 5 and 6 characters.
        /// </summary>
        public sealed class BelroTixKeyFormat
        {
            public static readonly int BelroTixKeyLength = 32;

            public static bool IsFormatValid(string key)
            {
                // Five groups totalling 28 characters plus four dashes make 32, so a 32-character
                // key with a different dash layout still fails the group checks.
                if (key.Length != BelroTixKeyLength)
                    return false;
                var parts = key.Split('-');
                return parts.Length == 5 &&
                    parts[0].Length == 5 && // xxxxx
                    parts[1].Length == 6 && // xxxxxx
                    parts[2].Length == 6 && // xxxxxx
                    parts[3].Length == 5 && // xxxxx
                    parts[4].Length == 6;   // xxxxxx
            }
        }

    }
}
