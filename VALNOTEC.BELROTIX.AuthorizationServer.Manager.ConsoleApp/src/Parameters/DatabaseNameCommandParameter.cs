/*
 * Declares the required database name option (-d or --dbname); it is stored in the command context
 * under "DatabaseName" and read back from there as its default value.
 */
using VALNOTEC.BELROTIX.CommandLineUtils.Abstractions;

namespace VALNOTEC.BELROTIX.AuthorizationServer.Manager.ConsoleApp.Parameters
{
    public sealed class DatabaseNameCommandParameter : CommandParameter
    {
        public static readonly string Name = "DatabaseName";

        public DatabaseNameCommandParameter() : base(
            name: Name,
            displayName: "Database Name",
            description: "The EstimatorFLEX Database Name (Required).",
            optionTemplate: "-d|--dbname <databasename>")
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
            // The check comes before SetContextData, so a value EnsureHasValue rejects leaves the
            // existing entry untouched; Name is passed as the property name to report.
            ValidationHelpers.EnsureHasValue(value, Name);               
            context.SetContextData(Name, value);
        }
    }
}
