/*
 * Keeps domain logs grouped by their runtime type. A log can be read back all at once or by exact
 * type.
 */
using System.Collections.Generic;
using System.Linq;

namespace VALNOTEC.BELROTIX.Estimator.SharedKernel.Logger
{
    public sealed class DomainLogger : IDomainLogger, IDomainLogInfo
    {
        /// <summary>
        /// Keys are exact runtime types, so a subtype gets its own bucket.
        /// </summary>
        private IDictionary<System.Type, List<IDomainLog>> logs;

        public DomainLogger()
        {
            this.logs = new Dictionary<System.Type, List<IDomainLog>>();
        }

        public void Log(IDomainLog log)
        {
            System.Type type = log.GetType();

            if (!this.logs.TryGetValue(type, out List<IDomainLog> logTypes))
            {
                logTypes = new List<IDomainLog>();
                this.logs.Add(type, logTypes);
            }

            // Relies on the log's Equals, so an equal log of the same type is stored once.
            if (!logTypes.Contains(log))
            {
                logTypes.Add(log);
            }
        }

        public IDomainLog[] GetLogs()
            => this.logs.SelectMany(l => l.Value).ToArray();

        /// <summary>
        /// Matches the exact type key only; logs of a derived type do not count.
        /// </summary>
        public bool HasLog<TLog>() where TLog : IDomainLog
            => this.logs.ContainsKey(typeof(TLog));

        public TLog[] GetLogs<TLog>() where TLog : IDomainLog
        {
            System.Type type = typeof(TLog);
            if (!this.logs.TryGetValue(type, out List<IDomainLog> logTypes))
                return System.Array.Empty<TLog>();

            // Every item in the bucket has exactly type TLog, so the cast cannot fail.
            return logTypes.Select(r => (TLog)(object)r).ToArray();
        }
    }
}
