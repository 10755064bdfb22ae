/*
 * Records and reads license and connection log entries in a SQLite database through
 * LicenseLogTable and ConnectionLogTable. Each operation builds fresh table wrappers on the shared
 * connection. GetLicenseLogItems and DeleteLicenseLog open and close that connection themselves
 * and report failures in the returned ILogResult instead of throwing, while Log leaves the
 * connection state and any exceptions to its caller.
 */
namespace VALNOTEC.ProPricer.Registration.Helpers
{
    using System.Collections.Generic;
    using System.Data.SQLite;
    using System.Text;
    using VALNOTEC.Core.Collections;
    using VALNOTEC.ProPricer.Registration;
    using VALNOTEC.ProPricer.Registration.Helpers;

    internal sealed class SessionDataLog
    {
        private LogTable licenseLogTable;
        private LogTable connectionLogTable;
        private SQLiteConnection dbConnection;

        public SessionDataLog(SQLiteConnection dbConnection)
        {
            this.dbConnection = dbConnection;
        }

        private void LoadLogTables()
        {
            licenseLogTable = new LicenseLogTable(dbConnection);
            connectionLogTable = new ConnectionLogTable(dbConnection);
            licenseLogTable.EnsureTableExistance();
            connectionLogTable.EnsureTableExistance();
        }

        internal void Log(LogData data)
        {
            // Unlike the two methods below, Log neither opens nor closes dbConnection.
            LoadLogTables();
            // Updates the license row for the installation and appends a new connection row; for
            // an id abc the filter is InstallationID = "abc".
            string where = "InstallationID = \"" + EscapeValue(data.InstallationId) + "\"";
            licenseLogTable.Update(data, where);
            connectionLogTable.Insert(data);
        }

        internal ILogResult GetLicenseLogItems()
        {
            LogResult result = new LogResult(LogAction.RecordSet);

            try
            {
                dbConnection.Open();
                LoadLogTables();
                // SetRecords materializes the lazy GetLicenseData iterator with ToArray here, so
                // the rows are read before finally closes the connection.
                result.SetRecords(GetLicenseData);
            }
            catch (System.Exception ex)
            {
                result.SetError(ex);
            }
            finally
            {
                dbConnection.Close();
            }

            return result;
        }

        /// <summary>
        /// An iterator method, so nothing is read until it is enumerated.
        /// </summary>
        private IEnumerable<LogData> GetLicenseData()
        {
            IEnumerable<LogData> items = licenseLogTable.Read();

            foreach (LogData item in items)
            {
                yield return item;
            }
        }

        internal ILogResult DeleteLicenseLog(string[] ids)
        {
            LogResult result = new LogResult(LogAction.Delete);

            try
            {
                dbConnection.Open();

                // This local LicenseLogTable hides the field, and EnsureTableExistance is not
                // called on this path.
                LicenseLogTable licenseLogTable = new LicenseLogTable(dbConnection);

                StringBuilder sb = new StringBuilder();

                // For ids [a, b] the filter becomes InstallationID = "a" OR InstallationID = "b";
                // an empty array gives an empty filter string.
                for (int i = 0; i < Algorithms.Count(ids); i++)
                {
                    if (i > 0)
                    {
                        sb.Append(" OR ");
                    }

                    sb.Append("InstallationID = \"" + EscapeValue(ids[i]) + "\"");
                }

                licenseLogTable.Delete(sb.ToString());
            }
            catch (System.Exception ex)
            {
                result.SetError(ex);
            }
            finally
            {
                dbConnection.Close();
            }

            return result;
        }

        /// <summary>
        /// Doubles each double quote so the value can sit inside the double-quoted filters, so ab"c
        /// becomes ab""c; a null value converts to an empty string.
        /// </summary>
        private static string EscapeValue(object value)
        {
            string text = System.Convert.ToString(value);
            return text.Replace("\"", "\"\"");
        }

        private class LogResult : ILogResult
        {
            private IEnumerable<LogData> logItems;

            public LogResult(LogAction action)
            {
                Action = action;
            }

            public LogAction Action { get; private set; }

            public bool HasError
            {
                get { return Error != null; }
            }

            public System.Exception Error { get; private set; }

            public void SetError(System.Exception error)
            {
                Error = error;
            }

            public IEnumerable<LogData> LogItems
            { 
                get { return logItems; }
            }

            public void SetRecords(System.Func<IEnumerable<LogData>> GetInfo)
            {
                logItems = Algorithms.ToArray(GetInfo());
            }
        }
    }
}
