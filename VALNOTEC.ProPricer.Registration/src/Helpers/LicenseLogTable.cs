using System.Data.SQLite;

namespace VALNOTEC.ProPricer.Registration.Helpers
{
    /// <summary>
    /// One record per installation.
    /// </summary>
    internal sealed class LicenseLogTable : LogTable
    {
        public LicenseLogTable(SQLiteConnection dbConnection)
            : base(dbConnection, "LicenseLog", FieldConstraint.PrimaryKey)
        { }
    }
}
