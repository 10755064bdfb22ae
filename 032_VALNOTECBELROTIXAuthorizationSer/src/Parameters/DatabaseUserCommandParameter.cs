using System;
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using VALNOTEC.BELROTIX.DatabaseConfiguration;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp.Parameters
{
    /// <summary>
    /// Database user option, offered only when a password login applies.
    /// </summary>
    public sealed class DatabaseUserCommandParameter : CommandParameter
    {
        public static readonly string Name = "DbUser";

        public DatabaseUserCommandParameter() : base(
            commandParameterName: Name,
            cmdDisplayName: "Database User",
            cmdInfoContent: "The EstimatorFLEX Database user login (Required if not Trusted Connection).",
            cmdOptionTemplate: "-u|--dbuser <username>")
        {
        }

        /// <inheritdoc />
        protected override bool GetIsSupported(
            ICommandContext context)
        {
            // Supported for Firebird, or for MSSQL when the trusted-connection entry holds the
            // text "False"; if that entry is missing, the option stays unsupported. This depends
            // on the type and trusted-connection options being assigned first.
            return string.Equals(
                       a: context.GetContextData<string>(
                           DatabaseTypeCommandParameter.Name),
                       b: DatabaseType.Firebird.ToString(),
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
            return context.GetContextData<string>(Name);
        }

        /// <inheritdoc />
        protected override void AssignParameterCore(
            ICommandContext context,
            string value)
        {
            // User name rules are applied before the value is stored.
            ValidationHelpers.EnsureValidUserName(
                value: value,
                valueName: Name);               
            context.SetContextData(Name, value);
        }
    }
}
