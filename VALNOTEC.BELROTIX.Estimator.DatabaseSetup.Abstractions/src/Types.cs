/*
 * Enumerations for the database kind, version kind, field type, condition join and comparison
 * operator.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    /// <summary>
    /// SQL Server is also the CommandContext default.
    /// </summary>
    public enum DatabaseType
    {
        SqlServer,
        MySql,
    }
    public enum VersionType
    {
        /// <summary>
        /// Numbered from 1, so a default zero value matches no member, and VersionBaseInfo.Factory
        /// rejects it.
        /// </summary>
        Database = 1,
        StoredProcedure = 2,
    }
    public enum DatabaseFieldType
    {
        Identifier,
        Varchar,
        Int,
        Bit,
        DateTime,
        Binary,
    }
    public enum DatabaseConditionType
    {
        And,
        Or,
    }
    public enum DatabaseConditionComparison
    {
        Equals,
        Different,
        GreaterThan,
        LessThan
    }
}
