/*
 * Parses and stores the Windows-authentication choice for SqlServer connections under "DbWinAuth".
 * OnBeforeAssignParameterValue accepts any text that bool.TryParse understands, such as "true" or
 * "FALSE". AssignParameterCore then requires a value and stores the text unchanged. The user and
 * password options compare that text with "False" ignoring case, so "false" makes them supported
 * and "true" does not.
 */
using System;                              
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using VALNOTEC.BELROTIX.DatabaseConfiguration;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp.Parameters
{
    /// <summary>
    /// SqlServer-only option choosing Windows authentication; its stored text drives the user and
    /// password options.
    /// </summary>
    internal class IsTrustedConnectionCommandParameter : CommandParameter
    {
        public static readonly string Name = "DbWinAuth";

        public IsTrustedConnectionCommandParameter() : base(
            name: Name,
            displayName: "Database Windows Authentication",
            description: "Uses a Windows Authentication for SQL Server Connection (True or False).",
            optionTemplate: "-wa|--dbwinauth <true/false>")
        {
        }

        /// <inheritdoc />
        protected override string GetDefaultValueCore(ICommandContext context)
        {
            return context.GetContextData<string>(Name);
        }

        /// <inheritdoc />
        protected override void OnBeforeAssignParameterValue(
            ICommandContext context,
            string value)
        {
            // Null or empty text is not parsed here and falls through to EnsureHasValue during
            // assignment.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            // The parsed bool is discarded; only whether the text parses matters, because the raw
            // string is what gets stored.
            if (bool.TryParse(value, out _))
            {
                return;
            }

            // Any other text, such as "yes" or "1", is rejected, with the display name as the
            // parameter name.
            throw new ArgumentException("Invalid Answer (True or False).", DisplayName);
        }

        /// <inheritdoc />
        protected override bool GetIsSupported(ICommandContext context)
        {
            // Supported only when the stored database type equals "SqlServer" ignoring case; with no
            // type stored, this is false.
            return string.Equals(
                a: context.GetContextData<string>(DatabaseTypeCommandParameter.Name),
                b: DatabaseType.SqlServer.ToString(),
                comparisonType: StringComparison.CurrentCultureIgnoreCase);
        }

        /// <inheritdoc />
        protected override void AssignParameterCore(
            ICommandContext context,
            string value)
        {
            ValidationHelpers.EnsureHasValue(value, Name);               
            context.SetContextData(Name, value);
        }
    }
}
