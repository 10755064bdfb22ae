/*
 * Declares the required database server option (-s or --dbserver); the value is checked, then kept
 * in the command context under "DatabaseServerName", which GetDefaultValueCore reads back as the
 * default.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp.Parameters
{
    public sealed class DatabaseServerNameCommandParameter : CommandParameter
    {
        public static readonly string Name = "DatabaseServerName";

        public DatabaseServerNameCommandParameter() : base(
            name: Name,
            displayName: "Database Server Name",
            description: "The EstimatorFLEX Database Server Name (Required).",
            optionTemplate: "-s|--dbserver <servername>")
        {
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
            // This is the same guard as the database name option: the check precedes the store, so
            // a rejected server name never replaces the current context entry.
            ValidationHelpers.EnsureHasValue(value, Name);            
            context.SetContextData(Name, value);
        }
    }
}
