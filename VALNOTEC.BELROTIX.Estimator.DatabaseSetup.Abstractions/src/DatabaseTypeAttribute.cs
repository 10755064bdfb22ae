/*
 * Attribute that tags a class with the DatabaseType it belongs to.
 */
using System;

namespace VALNOTEC.BELROTIX.Estimator.DatabaseSetup.Abstractions
{
    public sealed class DatabaseTypeAttribute : Attribute
    {
        public DatabaseTypeAttribute(DatabaseType type)
        {
            DbType = type;
        }
        public DatabaseType DbType { get; private set; }
    }
}
