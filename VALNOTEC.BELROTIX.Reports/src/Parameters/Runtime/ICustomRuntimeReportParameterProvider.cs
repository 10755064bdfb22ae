/*
 * Turns one report parameter definition into its runtime parameter.
 */
using VALNOTEC.BELROTIX.Reports.Parameters;

namespace VALNOTEC.BELROTIX.Reports.Parameters.Runtime {

    public interface ICustomRuntimeReportParameterProvider {

        RuntimeReportParameter GetParameter(ReportParameterDefinition definition);

    }

}
