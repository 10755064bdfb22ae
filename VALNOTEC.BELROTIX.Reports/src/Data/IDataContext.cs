/*
 * Defines the context handed to data loaders: the report model, its resolved runtime parameters,
 * string settings, the current runtime data source and arbitrary named data. It also defines the
 * creator that builds such a context.
 */
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Reports.Data.Runtime;
using VALNOTEC.BELROTIX.Reports.Model;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;

namespace VALNOTEC.BELROTIX.Reports.Data {
    
    public interface IDataContext {

        ReportModel ReportModel { get; }

        RuntimeReportParameter GetParameter(string name);

        string GetSetting(string name);

        RuntimeDataSource GetDataSource();
        void SetDataSource(RuntimeDataSource source);

        void AddContextData(string name, object data);
        object GetContextData(string name);

    }

    public interface IDataContextCreator {

        /// <summary>
        /// The parameter values and settings are optional and default to null when omitted.
        /// </summary>
        IDataContext Create(ReportModel model, Dictionary<string, object> parameterValues = null, Dictionary<string, string> settingData = null);

    }

}
