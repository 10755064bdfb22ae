/*
 * Builds data contexts in two steps. The injected parameter service first turns the raw values
 * into runtime parameters, then the model, those parameters and the settings are wrapped in a
 * DataContext.
 */
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Reports.Model;
using VALNOTEC.BELROTIX.Reports.Parameters.Runtime;

namespace VALNOTEC.BELROTIX.Reports.Data.Runtime {

    public class DefaultDataContextCreator : IDataContextCreator {

        private readonly IRuntimeReportParameterService parameterService;

        public DefaultDataContextCreator(IRuntimeReportParameterService parameterService) {
            this.parameterService = parameterService;
        }

        /// <summary>
        /// Called through the interface, omitted values and settings arrive as null, and settings
        /// is passed on unchanged.
        /// </summary>
        public IDataContext Create(ReportModel model, Dictionary<string, object> parameterValues, Dictionary<string, string> settings) {
            var parameters = parameterService.GetParameters(model, parameterValues);
            return new DataContext(model, parameters, settings);
        }

    }

}
