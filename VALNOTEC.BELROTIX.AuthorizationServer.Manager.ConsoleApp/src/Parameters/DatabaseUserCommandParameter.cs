/*
 * Declares the database user option (-u or --dbuser), which applies only to connections that log
 * in with a user name. GetIsSupported reads the entries stored by the database type and
 * trusted-connection options, and a valid name is stored under "DbUser" and read back as the
 * default. For example, type "SqlServer" with trusted connection "true" leaves the option
 * unsupported. Type "mysql" makes it supported whatever the trusted-connection entry holds.
 */
using System;
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using VALNOTEC.BELROTIX.DatabaseConfiguration;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp.Parameters
{
    public sealed class DatabaseUserCommandParameter : CommandParameter
    {
        public static readonly string Name = "DbUser";

        public DatabaseUserCommandParameter() : base(
            name: Name,
            displayName: "Database User",
            description: "The EstimatorFLEX Database user login (Required if not Trusted Connection).",
            optionTemplate: "-u|--dbuser <username>")
        {
        }

        /// <inheritdoc />
        protected override bool GetIsSupported(
            ICommandContext context)
        {
            // Supported for MySql, or for SqlServer when the trusted-connection entry holds the
            // text "False"; if that entry is missing, the option stays unsupported. This depends
            // on the type and trusted-connection options being assigned first.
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
            return context.GetContextData<string>(Name);
        }

        /// <inheritdoc />
        protected override void AssignParameterCore(
            ICommandContext context,
            string value)
        {
            // EnsureValidUserName runs before SetContextData, with "DbUser" as the property name
            // for any report.
            ValidationHelpers.EnsureValidUserName(
                value: value,
                propertyName: Name);               
            context.SetContextData(Name, value);
        }
    }
}
