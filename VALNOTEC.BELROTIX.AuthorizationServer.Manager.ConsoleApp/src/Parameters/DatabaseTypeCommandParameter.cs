/*
 * Declares the required database type option (-t or --dbtype), whose stored text decides which
 * other database options apply. OnBeforeAssignParameterValue checks that non-empty text parses as
 * a DatabaseType, and AssignParameterCore requires a value and stores it under "DatabaseType". The
 * trusted-connection, user and password options read that entry through this class's Name field.
 */
using System;
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;
using VALNOTEC.BELROTIX.DatabaseConfiguration;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp.Parameters
{
    public sealed class DatabaseTypeCommandParameter : CommandParameter
    {
        public static readonly string Name = "DatabaseType";

        public DatabaseTypeCommandParameter() : base(
            name: Name,
            displayName: "Database Type",
            description: $"The EstimatorFLEX Database Type ({DatabaseType.SqlServer} or {DatabaseType.MySql}) (Required).",
            optionTemplate: "-t|--dbtype <databasetype>")
        {
        }

        /// <inheritdoc />
        protected override void OnBeforeAssignParameterValue(            
            ICommandContext context,
            string value)
        {
            // Null or empty input skips parsing; the required-value check in AssignParameterCore
            // handles it instead.
            if (string.IsNullOrEmpty(value))
            {
                return;
            }

            var type = DatabaseType.SqlServer;
            // Accepts any enum name case-insensitively, so "mysql" and "SqlServer" both pass, and
            // the raw text, not the parsed enum, is stored.
            if (Enum.TryParse(
                    value: value,
                    ignoreCase: true,
                    result: out type))
            {
                return;
            }

            // Reached only when non-empty text fails Enum.TryParse; the display name "Database
            // Type" is reported as the parameter name.
            throw new ArgumentException("Invalid database type.", DisplayName);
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
            ValidationHelpers.EnsureHasValue(value, Name);               
            context.SetContextData(Name, value);
        }
    }
}
