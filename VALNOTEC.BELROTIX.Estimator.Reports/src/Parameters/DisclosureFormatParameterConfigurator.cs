/*
 * Sets up the "DisclosureFormat" report parameter as a string lookup over the "DisclosureCostList"
 * data source, with each entry showing DisclosureCostName, storing DisclosureCostLevel, and sorted
 * by level in ascending order. If that source is absent, the parameter is left as it is.
 */
using DevExpress.Data;
using DevExpress.XtraReports.Parameters;
using VALNOTEC.BELROTIX.Estimator.Reports.Data.Model;
using VALNOTEC.BELROTIX.Reports.Parameters;
using Task = System.Threading.Tasks.Task;

namespace VALNOTEC.BELROTIX.Estimator.Reports.Parameters
{
    [ParameterName("DisclosureFormat")]
    public class DisclosureFormatParameterConfigurator : IParameterConfigurator
    {
        public string Name => "DisclosureFormat";

        public async Task Configure(Parameter parameter, ParameterConfigurationContext context)
        {
            var sources = context.Sources;
            if (sources.ContainsKey("DisclosureCostList"))
            {
                var source = sources["DisclosureCostList"];
                var data = await context.GetDataSource(source.Name);
                var parameterSettings = new DynamicListLookUpSettings
                {
                    DataSource = data,
                    DisplayMember = "DisclosureCostName",
                    ValueMember = "DisclosureCostLevel",
                    SortMember = "DisclosureCostLevel",
                    SortOrder = ColumnSortOrder.Ascending
                };

                parameter.Type = typeof(string);
                parameter.LookUpSettings = parameterSettings;

                var disclosureCostLevelField = data.Data.Data.Group.GetField("DisclosureCostLevel");
                // The search key is a byte 1. When no row has that level, the value becomes the
                // integer Cost level. The processor later parses this value with int.Parse on its
                // ToString.
                if (data.Data.Data.GetBy(disclosureCostLevelField, (byte)1) == null)
                {
                    parameter.Value = (int)DisclosureFormatLevel.Cost;
                }
            }
        }
    }
}
