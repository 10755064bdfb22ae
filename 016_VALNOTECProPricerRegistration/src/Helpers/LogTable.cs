using System.Collections.Generic;
using System.Data.SQLite;

namespace VALNOTEC.ProPricer.Registration.Helpers
{
    internal interface ILogTable
    {
        IEnumerable<LogData> Read();
        void Insert(LogData data);
        /// <summary>
        /// The argument is raw SQL condition text; callers must escape values themselves.
        /// </summary>
        void Delete(string where);
    }

    internal enum LogAction
    {
        Log,
        Delete,
        RecordSet
    }

    internal interface ILogResult
    {
        LogAction Action { get;  }

        bool HasError { get;  }

        System.Exception Error { get; }

        IEnumerable<LogData> LogItems { get; }
    }

    /// <summary>
    /// Column constraints used when a log table defines its schema.
    /// </summary>
    internal enum FieldConstraint
    {
        None,
        PrimaryKey,
        NotNull
    }
}
