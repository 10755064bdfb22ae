/*
 * Builds cache keys for runtime report data sources that also carry the current session id.
 * Because of this, the same report and data source name in two sessions map to separate cache
 * entries.
 */
using System;
using VALNOTEC.BELROTIX.Reports.Data.Runtime;

namespace VALNOTEC.BELROTIX.Reports.Web.Processing
{
    public class ReportRuntimeDataSourceCacheKeyGenerator : IReportRuntimeDataSourceCacheKeyGenerator
    {
        private readonly ISessionProvider sessionProvider;

        public ReportRuntimeDataSourceCacheKeyGenerator(ISessionProvider sessionProvider)
        {
            this.sessionProvider = sessionProvider ?? throw new ArgumentNullException(nameof(sessionProvider));
        }

        public ReportRuntimeDataSourceCacheKey GenerateKey(string reportName, string dataSourceName)
        {
            // The session id is read when each key is made, so keys follow the session that is
            // current at that call.
            return new WebReportRuntimeDataSourceCacheKey(sessionProvider.GetSessionId(), reportName, dataSourceName);
        }
    }

    public class WebReportRuntimeDataSourceCacheKey : ReportRuntimeDataSourceCacheKey, IEquatable<WebReportRuntimeDataSourceCacheKey>
    {
        public WebReportRuntimeDataSourceCacheKey(string session, string reportName, string dataSourceName) : base(reportName, dataSourceName)
        {
            // A null session throws, so Equals and GetHashCode can use Session without checking
            // it.
            Session = session ?? throw new ArgumentNullException(nameof(session));
        }

        public string Session { get; }

        public bool Equals(WebReportRuntimeDataSourceCacheKey other)
        {
            // Both the session (compared with IsMatch) and the base report and data source names
            // must match. A key of the base type alone never equals this type, because the cast in
            // Equals(object) gives null.
            return other != null && Session.IsMatch(other.Session) && base.Equals(other);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as WebReportRuntimeDataSourceCacheKey);
        }

        public override int GetHashCode()
        {
            return HashHelper.Combine(Session.GetHashCode(), base.GetHashCode());
        }
    }

}
