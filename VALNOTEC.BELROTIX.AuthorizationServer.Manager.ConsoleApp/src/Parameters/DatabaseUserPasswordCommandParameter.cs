/*
 * Declares the database password option (-p or --dbpass), offered under the same conditions as the
 * user option and decided from the same type and trusted-connection entries. Besides being
 * validated and stored under "DbPassword", its value is marked as secure, and it supplies a
 * warning about passing passwords on the command line. Among these parameters it is the only one
 * that overrides either of those two hooks.
 */
using System;               
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using VALNOTEC.BELROTIX.DatabaseConfiguration;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp.Parameters
{
    public sealed class DatabaseUserPasswordCommandParameter : CommandParameter
    {
        public static readonly string Name = "DbPassword";

        public DatabaseUserPasswordCommandParameter() : base(
            name: Name,
            displayName: "Database Password",
            description: "The EstimatorFLEX Database user password (Required if not Trusted Connection).",
            optionTemplate: "-p|--dbpass <password>")
        {
        }

        /// <inheritdoc />
        protected override string GetSecurityWarningMessage()
        {
            return $"Using a password on the command line interface can be insecure.";
        }

        /// <inheritdoc />
        protected override bool GetIsSecureValue()
        {
            // Returns true unconditionally, so every assigned password is flagged as secure,
            // whatever the database type or trusted-connection setting.
            return true;
        }

        /// <inheritdoc />
        protected override bool GetIsSupported(
            ICommandContext context)
        {
            // Same condition as the user option: MySql, or a trusted-connection value of
            // "False". Keep both in step so a user is never asked for without a password.
            return string.Equals(
                       a: context.GetContextData<string>(
                           DatabaseTypeCommandParameter.Name),
                       b: DatabaseType.MySql.ToString(),
                       comparisonType:StringComparison.CurrentCultureIgnoreCase) ||
                   string.Equals(
                       a: context.GetContextData<string>(
                           IsTrustedConnectionCommandParameter.Name),
                       b: bool.FalseString,
                       comparisonType:StringComparison.CurrentCultureIgnoreCase);
        }

        /// <inheritdoc />
        protected override string GetDefaultValueCore(ICommandContext context)
        {
            // A previously stored password is read back as the default, as the other options do
            // with their own entries.
            return context.GetContextData<string>(Name);
        }

        /// <inheritdoc />
        protected override void AssignParameterCore(
            ICommandContext context,
            string value)
        {
            // EnsureValidPassword runs before SetContextData, so the "DbPassword" entry is only
            // written with text that passed it.
            ValidationHelpers.EnsureValidPassword(
                value: value,
                propertyName: Name);               
            context.SetContextData(Name, value);
        }
    }
}
