/*
 * Resolves a model's runtime parameters from raw values keyed by string; the data context creator
 * calls it first.
 */
using System.Collections.Generic;

using VALNOTEC.BELROTIX.Reports.Model;

namespace VALNOTEC.BELROTIX.Reports.Parameters.Runtime {

    public interface IRuntimeReportParameterService {

        IEnumerable<RuntimeReportParameter> GetParameters(ReportModel reportModel, Dictionary<string, object> parameterValues);

    }

}
