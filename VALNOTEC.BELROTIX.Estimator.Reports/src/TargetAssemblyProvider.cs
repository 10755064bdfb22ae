using System.Reflection;
using VALNOTEC.BELROTIX.Reports;

namespace VALNOTEC.BELROTIX.Estimator.Reports
{
    /// <summary>
    /// Points at the assembly that holds the report models, by way of ReportModelStore.
    /// </summary>
    public class TargetAssemblyProvider : ITargetAssemblyProvider
    {
        public Assembly GetTargetAssmebly()
            => typeof(VALNOTEC.BELROTIX.Estimator.Reports.ReportModels.ReportModelStore).Assembly;
    }
}
